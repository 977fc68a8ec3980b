/*
 * Runs each USB-camera job end to end: the fixture plugs in a fresh camera, a test calls the
 * DPBClass or DPBCamera method the program uses, then checks the result two ways, through the
 * library's answer and through the camera state file the fixture reads back. Cameras are fetched
 * again with usb.Camera(uuid) after a lock, reboot or reset, because GetCameras is what builds the
 * objects whose fields these tests check. Firmware supplies checksum-valid images and reaches the
 * library's private image checks by reflection, so images are tested with the same code the
 * upgrade path uses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static DriveProBody.DPBClass;

namespace DriveProBody.Tests.Usb
{
    /// <summary>
    /// The USB-camera jobs of the program, each through the DPBClass/DPBCamera calls the program
    /// makes, against the stand-in camera (stubs/NvUSB) on drive E.
    /// </summary>
    [Collection(UsbCameraCollection.Name)]
    public class UsbCameraJobTests : IClassFixture<UsbCameraFixture>
    {
        private readonly UsbCameraFixture usb;

        /// <summary>
        /// xUnit passes the same fixture to every test in this class, so each test starts with Plug
        /// to replace whatever camera an earlier test left behind.
        /// </summary>
        public UsbCameraJobTests(UsbCameraFixture usb)
        {
            this.usb = usb;
        }

        [Fact]
        public void GetCamerasFindsThePluggedCameraWithItsIdentityAndSettings()
        {
            // Text values such as label and zone are stored hex-encoded, so they go through Hex
            // here and come back decoded as userlabel and settings.TIME_ZONE.
            var uuid = usb.Plug(new Dictionary<string, string>
            {
                ["label"] = UsbCameraFixture.Hex("Patrol-7"),
                ["s.00"] = "1",               // resolution 720P
                ["s.2f"] = "1",               // LED on
                ["zone"] = UsbCameraFixture.Hex("+05:30"),
            });

            var cameras = GetCameras();

            var cam = Assert.Single(cameras);
            Assert.Equal(uuid, cam.uuid);
            Assert.Equal("DPB60A", cam.model);
            Assert.Equal("1.3.2", cam.version);
            Assert.Equal("E", cam.diskletter);
            Assert.Equal("Patrol-7", cam.userlabel);
            Assert.Equal((int)RESOLUTION.RES_720P, cam.settings.RESOLUTION);
            Assert.Equal(1, cam.settings.LED);
            Assert.Equal((int)TIME_ZONE.P_05_30, cam.settings.TIME_ZONE);
            // The model has no EIS command, so the setting reads as -1 rather than 0 or 1.
            Assert.Equal(-1, cam.settings.EIS);      // this camera has no EIS command
            Assert.False(cam.islock);
            Assert.True(cam.passwordRemovable);
            Assert.True(cam.isSupportWebcamMode);
            Assert.True(cam.diskStatus);
        }

        [Fact]
        public void SetResolutionIsWrittenToTheCameraAndReadBackAfterAReboot()
        {
            var uuid = usb.Plug();
            var cam = usb.Camera(uuid);

            // The camera stores 480P as 2 under s.00, while 720P is 1 as written at Plug.
            Assert.True(cam.SetResolution(RESOLUTION.RES_480P));
            Assert.Equal(2, usb.StateInt("s.00"));

            Assert.True(cam.Reboot());
            // Fetching the camera again after Reboot rebuilds its settings from the camera, so
            // this checks the stored value and not only the object the setter changed.
            Assert.Equal((int)RESOLUTION.RES_480P, usb.Camera(uuid).settings.RESOLUTION);
        }

        [Fact]
        public void PasswordTurnedOnConfirmedChangedAndTurnedOffAndStorageShownAndHidden()
        {
            var uuid = usb.Plug();
            var cam = usb.Camera(uuid);

            Assert.True(cam.TurnPasswordOn("first-secret"));
            Assert.True(usb.Camera(uuid).islock);
            // Locking hides storage straight away, so the camera needs no reboot before diskStatus
            // turns false.
            Assert.False(usb.Camera(uuid).diskStatus);        // locking hides the storage

            Assert.False(cam.ConfirmPassword("wrong-secret"));
            Assert.True(cam.ConfirmPassword("first-secret"));

            Assert.True(cam.ChangePassword("first-secret", "second-secret"));
            Assert.False(cam.ConfirmPassword("first-secret"));
            Assert.True(cam.ConfirmPassword("second-secret"));

            // The old password stops working once ChangePassword succeeds, even for showing the
            // storage.
            Assert.False(cam.SetDiskVisible("first-secret"));
            Assert.True(cam.SetDiskVisible("second-secret", writable: true));
            Assert.True(cam.diskStatus);
            Assert.Equal(0, usb.StateInt("readonly"));
            Assert.True(cam.SetDiskHidden("second-secret"));
            Assert.False(cam.diskStatus);

            Assert.False(cam.TurnPasswordOff("first-secret"));
            Assert.True(cam.TurnPasswordOff("second-secret"));
            var after = usb.Camera(uuid);
            Assert.False(after.islock);
            Assert.True(after.diskStatus);
        }

        [Fact]
        public void FormatDiskResetSettingsAndResetToFactory()
        {
            var uuid = usb.Plug(new Dictionary<string, string> { ["label"] = UsbCameraFixture.Hex("Unit-3") });
            var cam = usb.Camera(uuid);
            Assert.NotEmpty(usb.MediaFiles());

            Assert.True(cam.FormatDisk());
            Assert.Empty(usb.MediaFiles());
            Assert.Equal(1, usb.StateInt("formats"));

            // Fetch the camera again after formatting, so the next calls work on current state.
            cam = usb.Camera(uuid);
            Assert.True(cam.SetVideoLength(VIDEOLENGTH.Minutes_10));
            Assert.True(cam.ResetCameraSettings());
            Assert.Equal((int)VIDEOLENGTH.Minutes_3, usb.Camera(uuid).settings.VIDEOLENGTH);
            // ResetCameraSettings puts the video length back to its default of 3 minutes but
            // leaves the label alone; ResetToFactory below clears the label, the lock and the
            // media too.
            Assert.Equal("Unit-3", usb.Camera(uuid).userlabel);   // settings only

            cam = usb.Camera(uuid);
            Assert.True(cam.TurnPasswordOn("forgotten-pw"));
            File.WriteAllText(Path.Combine(usb.DiskDir, "VIDEO", "kept.MP4"), "v");
            Assert.True(cam.ResetToFactory());
            var after = usb.Camera(uuid);
            Assert.False(after.islock);
            Assert.Equal("", after.userlabel);
            Assert.Empty(usb.MediaFiles());
        }

        [Fact]
        public void FirmwareZipPassesTheImageChecksAndIsFlashedByTheCamera()
        {
            var uuid = usb.Plug();
            var work = Path.Combine(usb.Root, "fw-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            // A 1024-byte image gives payload 1008 (0x3F0), stored as 00 00 03 F0 at 0xC.
            var image = Firmware.Image("DPB60A firmware 1.4.0", 1024);
            var bin = Path.Combine(work, "FWDPB60A.bin");
            File.WriteAllBytes(bin, image);
            var bad = Path.Combine(work, "bad.bin");
            var corrupt = (byte[])image.Clone();
            // Byte 100 lies in the zero padding after the text, so flipping it to 0x5A changes the
            // word sum and the checksum no longer adds up to zero.
            corrupt[100] ^= 0x5A;
            File.WriteAllBytes(bad, corrupt);

            Assert.True(Firmware.IsChecksumCorrect(bin));
            Assert.True(Firmware.ContainModel(bin, "DPB60A"));
            Assert.False(Firmware.IsChecksumCorrect(bad));
            Assert.False(Firmware.ContainModel(bin, "DB5070"));

            var zip = Path.Combine(work, "FWDPB60A.zip");
            using (var z = new Ionic.Zip.ZipFile())
            {
                z.Password = "ZIP_PASSWORD_PLACEHOLDER";
                z.AddFile(bin, "");
                z.Save(zip);
            }

            var broken = Path.Combine(work, "broken.zip");
            // This file has a .zip name but holds raw image bytes, so the upgrade must refuse it
            // before the camera flashes anything, which leaves upgrades at 0.
            File.WriteAllBytes(broken, image);
            Assert.False(usb.Camera(uuid).UpgradeFirmwareZip(broken));
            Assert.Equal(0, usb.StateInt("upgrades"));

            Assert.True(usb.Camera(uuid).UpgradeFirmwareZip(zip));
            Assert.Equal(1, usb.StateInt("upgrades"));
            // upgrade_size equal to the image length (1024) shows the whole .bin came out of the
            // zip; the next line checks it is not left on the camera's storage.
            Assert.Equal(image.Length, usb.StateInt("upgrade_size"));
            Assert.False(File.Exists(Path.Combine(usb.DiskDir, "FWDPB60A.bin")));
            Assert.NotNull(usb.Camera(uuid));
        }

        [Fact]
        public void SetDateTimeWithTimeZoneSetsTheCameraClockAndZone()
        {
            var uuid = usb.Plug();
            var cam = usb.Camera(uuid);
            // Ten seconds before midnight on a leap day, so a read taken within 5 seconds still
            // falls on 29 February.
            var when = new DateTime(2024, 2, 29, 23, 59, 50);

            Assert.True(cam.SetDateTime(when, TIME_ZONE.N_03_30));

            // getDateTime returns the camera clock as yyyyMMddHHmmss; a 0 to 5 second window
            // allows for the clock running on between set and read.
            var read = DateTime.ParseExact(cam.getDateTime(), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            Assert.InRange((read - when).TotalSeconds, 0, 5);
            Assert.Equal("-03:30", usb.StateText("zone"));
            Assert.True(cam.Reboot());
            Assert.Equal((int)TIME_ZONE.N_03_30, usb.Camera(uuid).settings.TIME_ZONE);
        }

        [Fact]
        public void SetWebcamModeSwitchesTheCameraAndWaitsUntilItIsBack()
        {
            var uuid = usb.Plug();
            var cam = usb.Camera(uuid);

            // SetWebcamMode blocks until the camera comes back, so it runs on a task while the
            // test plays the user.
            var switching = Task.Run(() => cam.SetWebcamMode());
            Assert.True(SpinWait.SpinUntil(() => usb.StateInt("webcam") == 1, TimeSpan.FromSeconds(10)));
            // After the camera enters webcam mode, a wait of 1.5 seconds shows the call is still
            // waiting rather than returning as soon as the camera leaves the disks.
            Thread.Sleep(1500);
            Assert.False(switching.IsCompleted);                 // gone from the disks, still waited for

            // SetState swaps the whole state file in one rename, so the camera never reads a
            // half-written file.
            usb.SetState("webcam", "0");                        // the user leaves webcam mode
            Assert.True(switching.Wait(TimeSpan.FromSeconds(30)));
            Assert.True(switching.Result);
            Assert.NotNull(usb.Camera(uuid));
        }
    }

    /// <summary>
    /// Firmware image helpers: an image in the layout isChecksumCorrect reads (big-endian size
    /// at 0xC, 16-bit little-endian word sum plus position term = 0), and the library's own
    /// checks, which sit in the private Methods class.
    /// </summary>
    internal static class Firmware
    {
        /// <summary>
        /// The text starts at 0x20. The last two bytes hold a correction word: with size 1024 there
        /// are 512 words, the position term is 512*511/2 = 130816, and the correction makes the low
        /// 16 bits of the total zero.
        /// </summary>
        public static byte[] Image(string text, int size)
        {
            var data = new byte[size];
            System.Text.Encoding.ASCII.GetBytes("FWIMAGE").CopyTo(data, 0);
            uint payload = (uint)size - 0x10;
            data[0xC] = (byte)(payload >> 24);
            data[0xD] = (byte)(payload >> 16);
            data[0xE] = (byte)(payload >> 8);
            data[0xF] = (byte)payload;
            System.Text.Encoding.ASCII.GetBytes(text).CopyTo(data, 0x20);
            uint total = 0;
            for (int i = 0; i < size - 2; i += 2) total += BitConverter.ToUInt16(data, i);
            uint half = (uint)size >> 1;
            total += (half * (half - 1)) >> 1;
            ushort fix = (ushort)((0x10000 - (total & 0xFFFF)) & 0xFFFF);
            BitConverter.GetBytes(fix).CopyTo(data, size - 2);
            return data;
        }

        /// <summary>
        /// Each call builds a new Methods instance; nonPublic allows a constructor that is not
        /// public.
        /// </summary>
        private static object methods()
        {
            var t = typeof(DPBClass).GetNestedType("Methods", BindingFlags.NonPublic);
            return Activator.CreateInstance(t, nonPublic: true);
        }

        /// <summary>
        /// If the method name is not found, GetMethod returns null and the call throws instead of
        /// returning false.
        /// </summary>
        private static bool call(string name, params object[] args)
        {
            var m = methods();
            return (bool)m.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m, args);
        }

        public static bool IsChecksumCorrect(string file) => call("isChecksumCorrect", file);

        public static bool ContainModel(string file, string model) => call("containModel", file, model);
    }
}

/*
 * Checks the guards the USB-camera jobs depend on. A call must fail without changing the camera
 * when the model is not supported, the password is too short, the lock state is wrong, the
 * password is wrong or the camera lacks the setting. It also checks that a setter sends no command
 * when the value has not changed, that battery and charging are read the way this model reports
 * them, and that an image with a backup block passes only when both blocks check out.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static DriveProBody.DPBClass;

namespace DriveProBody.Tests.Usb
{
    /// <summary>
    /// Rules and refusal paths the USB-camera jobs rest on.
    /// </summary>
    [Collection(UsbCameraCollection.Name)]
    public class UsbCameraRuleTests : IClassFixture<UsbCameraFixture>
    {
        private readonly UsbCameraFixture usb;

        public UsbCameraRuleTests(UsbCameraFixture usb)
        {
            this.usb = usb;
        }

        [Fact]
        public void OnlySupportedModelsAreListed()
        {
            usb.Plug(new Dictionary<string, string> { ["model"] = "XYZ99" });
            Assert.Empty(GetCameras());

            // Once unplugged, the camera is dropped from the cache and the list stays empty.
            usb.Unplug();
            Assert.Empty(GetCameras());
        }

        [Fact]
        public void PasswordsUnderEightCharactersAndWrongLockStatesAreRefusedWithoutTouchingTheCamera()
        {
            var uuid = usb.Plug();
            var cam = usb.Camera(uuid);

            // "short" has 5 characters, below the minimum of 8.
            Assert.False(cam.TurnPasswordOn("short"));
            Assert.False(cam.TurnPasswordOff("long-enough"));   // not locked
            // locked still 0 shows the refused calls never reached the camera.
            Assert.Equal(0, usb.StateInt("locked"));

            Assert.True(cam.TurnPasswordOn("long-enough"));
            Assert.False(cam.TurnPasswordOn("another-one"));    // already locked
            // The new password is checked for length too, and the old one stays valid afterwards.
            Assert.False(cam.ChangePassword("long-enough", "short"));
            Assert.True(cam.ConfirmPassword("long-enough"));
        }

        [Fact]
        public void LockedCameraIsNotFormattedOrResetWithoutTheRightPassword()
        {
            // s.02 starts at 2, so the check at the end shows no reset took effect.
            var uuid = usb.Plug(new Dictionary<string, string> { ["s.02"] = "2" });
            var cam = usb.Camera(uuid);
            Assert.True(cam.TurnPasswordOn("right-password"));
            cam = usb.Camera(uuid);

            Assert.False(cam.FormatDisk());
            Assert.False(cam.FormatDisk("wrong-password"));
            Assert.False(cam.ResetCameraSettings());
            Assert.False(cam.ResetCameraSettings("wrong-password"));

            Assert.NotEmpty(usb.MediaFiles());
            Assert.Equal(0, usb.StateInt("formats"));
            Assert.Equal(2, usb.StateInt("s.02"));
        }

        [Fact]
        public void SettingsTheCameraLacksAreRefusedAndUnchangedValuesAreNotSent()
        {
            var uuid = usb.Plug(new Dictionary<string, string> { ["s.00"] = "1" });
            var cam = usb.Camera(uuid);

            Assert.False(cam.SetEIS(IsEnableStatement.ENABLE));          // no EIS command on this camera

            // With the camera gone, any command that is sent must fail.
            usb.Unplug();                                                // nothing can reach the camera now
            // 720P matches the value read at Plug (s.00 = 1), so the setter returns true without
            // sending anything.
            Assert.True(cam.SetResolution(RESOLUTION.RES_720P));         // same as read: not sent
            Assert.False(cam.SetResolution(RESOLUTION.RES_1080P));
            // The failed setter leaves the cached setting at the value last read.
            Assert.Equal((int)RESOLUTION.RES_720P, cam.settings.RESOLUTION);
        }

        [Fact]
        public void BatteryIsReadAsCapacityAndChargingAsOneOnThisModel()
        {
            var uuid = usb.Plug(new Dictionary<string, string> { ["battery"] = "57", ["charging"] = "1" });
            var cam = usb.Camera(uuid);

            Assert.True(cam.GetBatteryStatus(out var level, out var capacity));
            // This model reports a capacity in percent, so the level enum stays NONE.
            Assert.Equal(BATTERYLEVEL.NONE, level);
            Assert.Equal(57, capacity);
            Assert.True(cam.chargingStatus);

            usb.SetState("charging", "0");
            // chargingStatus follows the change made on the camera, so it is read again on each
            // access.
            Assert.False(cam.chargingStatus);
        }

        [Fact]
        public void FirmwareImageWithAChecksumBackupBlockNeedsBothBlocksRight()
        {
            var dir = Path.Combine(usb.Root, "fw-backup");
            Directory.CreateDirectory(dir);
            var block = Firmware.Image("DPB60A firmware 1.4.0", 256);
            // The second image starts after 256 + 40 bytes, so the whole file is 424 bytes long.
            var good = block.Concat(new byte[0x28]).Concat(Firmware.Image("DPB60A backup", 128)).ToArray();
            var badBackup = (byte[])good.Clone();
            // Index 424 - 40 = 384 is byte 88 of the backup image, so only the backup block's
            // checksum breaks.
            badBackup[good.Length - 40] ^= 0x01;
            File.WriteAllBytes(Path.Combine(dir, "good.bin"), good);
            File.WriteAllBytes(Path.Combine(dir, "bad.bin"), badBackup);

            Assert.True(Firmware.IsChecksumCorrect(Path.Combine(dir, "good.bin")));
            Assert.False(Firmware.IsChecksumCorrect(Path.Combine(dir, "bad.bin")));
        }
    }
}

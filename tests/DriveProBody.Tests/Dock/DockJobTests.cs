using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DriveProBody.AlraTia;
using Xunit;
using static DriveProBody.Tests.Dock.DockStandIn;

namespace DriveProBody.Tests.Dock
{
    /// <summary>One test per dock job, through the library calls the program's handlers make.</summary>
    [Collection(DockCollection.Name)]
    public class DockJobTests
    {
        [DockFact]
        public void ConnectReadsTheDockAndRefreshFindsItsPortsAndDockedCamera()
        {
            Fresh();
            // Disconnecting everything first lets the first Connect start from an empty list, so
            // it returns true.
            AlraTia.AlraTia.DisConnectAll();

            Assert.True(AlraTia.AlraTia.Connect(IP));
            Assert.False(AlraTia.AlraTia.Connect(IP));          // already in the list
            DockInfo info = TheDock().DockInfo;
            Assert.Equal("DPD6N-Test", info.DockHostName);
            Assert.Equal("1.12.0", info.DockingVersion);
            Assert.Equal("127.0.0.1", info.ConnectServerIP);
            Assert.Equal("dock-server", info.ConnectServerHostName);
            Assert.True(info.ControlCenterSupported);
            Assert.True(info.UseStaticIP);
            Assert.Equal("255.0.0.0", info.DockingMask);
            Assert.Equal("02:00:00:00:D6:01", info.DockingMACAddress);
            Assert.True(info.DockingAutoNTP);
            // The expected password is the MD5 of the ASCII bytes of "dockadmin", written as
            // uppercase hex with two digits per byte.
            string md5;
            using (var h = MD5.Create())
                md5 = string.Concat(h.ComputeHash(Encoding.ASCII.GetBytes("dockadmin")).Select(b => b.ToString("X2")));
            Assert.Equal(md5, info.DockingEncryptedPassword);

            // Ports and docked cameras are only known after a refresh. Only "Port_0" of "Port_0"
            // to "Port_5" is occupied, so the five other camera slots hold an empty UUID.
            AlraTia.AlraTia.RefreshDPD6Ns(IP);
            DPD6N dock = TheDock();
            Assert.Equal(new[] { true, false, false, false, false, false }, Enumerable.Range(0, 6).Select(i => dock.PortStatus["Port_" + i]));
            Camera cam = Cam();
            Assert.Equal(Uuid, cam.UUID);
            Assert.Equal("DPB60A", cam.Model);
            Assert.Equal("DPB60A", cam.ProductName);
            Assert.Equal("1.3.05", cam.Version);
            Assert.Equal("Cam-01", cam.UserLabel);
            Assert.False(cam.IsLock);
            Assert.Equal("80", cam.cameraInfo.batterylevel);
            Assert.Equal(1, dock.ConnectedCamerasCount);
            Assert.True(dock.DPBs.Skip(1).All(c => c.UUID == ""));
        }

        [DockFact]
        public void ACameraSettingIsWrittenAndReadBack()
        {
            Fresh(readSettings: true);
            Camera cam = Cam();
            Assert.Equal(0, cam.settings.RESOLUTION);

            // RES_480P is stored as 2, both in cam.settings and as the text "2" under the camera
            // key "s_0".
            Assert.True(cam.SetResolution(DPBClass.RESOLUTION.RES_480P));
            Assert.Equal(2, cam.settings.RESOLUTION);
            Assert.Equal("2", ReadCam("s_0"));

            WriteCam("s_0", "1");                             // changed on the camera itself
            // Reading the single RESOLUTION setting picks up the value written directly on the
            // camera, so 2 becomes 1.
            Assert.True(cam.GetSettings(DPBClass.EnumSettings.RESOLUTION));
            Assert.Equal(1, cam.settings.RESOLUTION);
        }

        [DockFact]
        public void TurningThePasswordOnLocksTheCameraAndOnlyThatPasswordIsConfirmed()
        {
            Fresh();
            Assert.True(Cam().TurnPasswordOn("Secret-123"));

            Assert.Equal("Secret-123", ReadCam("pw"));
            Camera cam = Cam();                               // the camera came back after re-enumerating
            // A password locks the camera and hides its storage (diskStatus false). Only the
            // password that was set is accepted.
            Assert.True(cam.IsLock);
            Assert.False(cam.diskStatus);
            Assert.False(cam.ConfirmPassword("Wrong-pass"));
            Assert.True(cam.ConfirmPassword("Secret-123"));
        }

        [DockFact]
        public void ChangingThePasswordNeedsTheOldOne()
        {
            // With a camera password set in Fresh, the camera starts locked, so the old password
            // is needed to change it.
            Fresh(cameraPassword: "Old-pass1");
            Assert.True(Cam().ChangePassword("Old-pass1", "New-pass2"));

            Assert.Equal("New-pass2", ReadCam("pw"));
            Assert.True(Cam().ConfirmPassword("New-pass2"));
        }

        [DockFact]
        public void RemovingThePasswordUnlocksTheCamera()
        {
            Fresh(cameraPassword: "Old-pass1");
            Assert.True(Cam().IsLock);

            Assert.True(Cam().TurnPasswordOff("Old-pass1"));

            // Turning the password off removes the "pw" key entirely, rather than leaving an empty
            // value, and shows the storage again.
            Assert.Null(ReadCam("pw"));
            Assert.False(Cam().IsLock);
            Assert.True(Cam().diskStatus);
        }

        [DockFact]
        public void UnlockingShowsTheStorageOfALockedCamera()
        {
            Fresh(cameraPassword: "Old-pass1");
            Camera cam = Cam();
            Assert.False(cam.diskStatus);

            Assert.True(cam.ConfirmPassword("Old-pass1"));   // PasswordConfirmAndShowStorageDialog
            Assert.True(cam.SetDiskVisible("Old-pass1"));

            // Showing the storage does not unlock the camera: IsLock stays true while diskStatus
            // becomes true.
            Assert.True(Cam().IsLock);
            Assert.True(Cam().diskStatus);
        }

        [DockFact]
        public void LabelTeamSyncGroupAndBleHostAreWrittenToTheCamera()
        {
            Fresh(readSettings: true);
            Camera cam = Cam();

            Assert.True(cam.SetUserlabel("Patrol-7"));
            Assert.True(cam.SetBLETriggerHost(DPBClass.IsEnableStatement.ENABLE));   // SetTeamGroupNumber's order
            Assert.True(cam.SetTeamSync(DPBClass.IsEnableStatement.ENABLE));
            Assert.True(cam.SetTeamSyncGroup(12));
            // Each call writes its own key: "s_8" for the label, "s_42" for the BLE host, "s_36"
            // for team sync and "s_37" for the group number.
            Assert.Equal("Patrol-7", ReadCam("s_8"));
            Assert.Equal("1", ReadCam("s_42"));
            Assert.Equal("1", ReadCam("s_36"));
            Assert.Equal("12", ReadCam("s_37"));

            cam.needUpdate = true;                            // read back as the next poll does
            AlraTia.AlraTia.RefreshDPD6Ns(IP);
            Assert.Equal("Patrol-7", Cam().UserLabel);
            Assert.Equal(12, Cam().TeamSyncGroup);
            Assert.Equal(1, Cam().settings.BLE_TRIGGER_HOST);
        }

        [DockFact]
        public void TheCameraClockAndTimeZoneAreSetFromThePc()
        {
            Fresh(readSettings: true);
            Camera cam = Cam();

            Assert.True(cam.SetDateTime(new DateTime(2024, 1, 3, 10, 20, 30), DPBClass.TIME_ZONE.P_08_00));

            Assert.Equal("+08:00", ReadCam("s_30"));
            Assert.Equal((int)DPBClass.TIME_ZONE.P_08_00, cam.settings.TIME_ZONE);
            // The zone is stored as "+08:00". Only the yyyyMMddHHmm prefix of the camera time is
            // compared, for example "202401031020", so seconds that tick by do not matter.
            Assert.StartsWith("202401031020", cam.GetDateTime());
        }

        [DockFact]
        public void FormattingEmptiesTheCameraDiskAndRebootsIt()
        {
            Fresh();
            Assert.True(File.Exists(DockPath("mnt/sda1/DCIM/V0001.MP4")));

            Assert.True(Cam().FormatDisk());

            // Formatting leaves nothing under mnt/sda1 and records a reboot, and afterwards the
            // camera is still found with the same UUID.
            Assert.Empty(Directory.GetFileSystemEntries(DockPath("mnt/sda1")));
            Assert.NotNull(ReadCam("reboots"));
            Assert.Equal(Uuid, Cam().UUID);
        }

        [DockFact]
        public void ResettingSettingsRestoresTheirDefaultsButKeepsTheLabel()
        {
            Fresh();
            WriteCam("s_0", "2");
            WriteCam("s_8", "Patrol-7");

            Assert.True(Cam().ResetCameraSettings());

            // Resetting the settings removes the "s_0" key instead of writing a default value,
            // while "s_8" keeps the label.
            Assert.Null(ReadCam("s_0"));
            Assert.Equal("Patrol-7", ReadCam("s_8"));
            Assert.NotNull(ReadCam("reboots"));
        }

        [DockFact]
        public void ResettingAllErasesSettingsLabelAndDisk()
        {
            Fresh();
            WriteCam("s_0", "2");
            WriteCam("s_8", "Patrol-7");

            // Unlike the settings reset, a factory reset also removes "s_8" and empties the disk.
            // The label read afterwards is "Cam-01", the same one a freshly prepared camera shows.
            Assert.True(Cam().ResetToFactory());

            Assert.Null(ReadCam("s_0"));
            Assert.Null(ReadCam("s_8"));
            Assert.Empty(Directory.GetFileSystemEntries(DockPath("mnt/sda1")));
            Assert.Equal("Cam-01", Cam().UserLabel);
        }

        /// <summary>
        /// Forgot password (ForgotPassword.ForgotPasswordFlow): a reset-all of a locked camera, which
        /// keeps its password as "12345678"; the library then removes it, so the camera ends unlocked.
        /// </summary>
        [DockFact]
        public void ResettingAllALockedCameraLeavesItUnlocked()
        {
            Fresh(cameraPassword: "forgotten-pw");
            Assert.True(Cam().IsLock);

            Assert.True(Cam().ResetToFactory());

            Assert.Null(ReadCam("pw"));
            Assert.False(Cam().IsLock);
            Assert.Empty(Directory.GetFileSystemEntries(DockPath("mnt/sda1")));
        }

        [DockFact]
        public void TheDockHostNameIsChanged()
        {
            DPD6N dock = Fresh();

            Assert.True(dock.SetDockingHostName("Dock-North"));

            Assert.Equal("Dock-North", dock.DockHostName);
            // The new host name is written into the dock's system config as a line "option
            // hostname Dock-North".
            Assert.Contains("option hostname Dock-North", ReadDock("etc/config/system"));
        }

        [DockFact]
        public void TheDockTimeZoneAndClockAreSet()
        {
            DPD6N dock = Fresh();
            // Time zones are passed as indexes into DPD6N.timeZoneList, and the same index is
            // saved to the dock's settings file as "TimeZone=" plus the index.
            int taipei = DPD6N.timeZoneList.IndexOf("UTC+08:00 Asia/Taipei");

            Assert.True(dock.SetDockingTimeAndZone(taipei, "2024-01-03 10:20:30"));

            Assert.Equal(TimeSpan.FromHours(8), dock.DockInfo.DockingTimeZone.BaseUtcOffset);
            string system = ReadDock("etc/config/system");
            Assert.Contains("option zonename Asia/Taipei", system);
            Assert.Contains("option timezone +08:00", system);
            Assert.Contains("TimeZone=" + taipei, ReadDock("home/date_time_setting.txt"));
            dock.RefreshDockDateTime();
            // The dock clock keeps running after it is set, so any reading up to 90 seconds after
            // 10:20:30 is accepted.
            Assert.InRange(dock.DockInfo.DockingDateTime, new DateTime(2024, 1, 3, 10, 20, 30), new DateTime(2024, 1, 3, 10, 22, 0));
            Assert.Equal(ReadDock("var/dock/clock"), ReadDock("var/dock/rtc"));   // hwclock -w

            // Setting only the zone, without a clock value, changes the offset from +8 to -5
            // hours.
            Assert.True(dock.SetDockingTimeZone(DPD6N.timeZoneList.IndexOf("UTC-05:00 US/Eastern")));
            Assert.Equal(TimeSpan.FromHours(-5), dock.DockInfo.DockingTimeZone.BaseUtcOffset);
        }

        [DockFact]
        public void TheDockNtpSettingIsChangedAndTheDockReboots()
        {
            DPD6N dock = Fresh();
            var servers = new System.Collections.Generic.List<string>();
            // GetNTPServer fills the list passed by reference with the dock's servers, in their
            // order.
            Assert.True(dock.GetNTPServer(ref servers));
            Assert.Equal(new[] { "pool.ntp.org", "time.nist.gov" }, servers);

            // Turning automatic NTP off is saved as "DockingSyncTimeWithNTP=0".
            Assert.True(dock.SetDockingAutoNTP(false));
            Assert.Contains("DockingSyncTimeWithNTP=0", ReadDock("home/date_time_setting.txt"));

            dock.Reboot();
            Assert.Contains("reboot -f", ReadDock("var/dock/reboots"));
        }

        [DockFact]
        public void RemovingTheDockDropsItAndItsCameras()
        {
            Fresh();
            Camera cam = Cam();

            Assert.True(AlraTia.AlraTia.DisConnect(IP));

            Assert.DoesNotContain(AlraTia.AlraTia.DPD6Ns, d => d.DockInfo.DockingIP == IP);
            // After the dock is removed, a second DisConnect finds nothing and returns false.
            Assert.False(AlraTia.AlraTia.DisConnect(IP));
            // A camera object fetched before the disconnect can no longer write, so "s_8" keeps
            // "Cam-01".
            Assert.False(cam.SetUserlabel("Patrol-7"));       // the camera is no longer reachable
            Assert.Equal("Cam-01", ReadCam("s_8"));
        }
    }
}

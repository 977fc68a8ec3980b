using System;
using System.IO;
using DriveProBody.AlraTia;
using Xunit;
using static DriveProBody.Tests.Dock.DockStandIn;

namespace DriveProBody.Tests.Dock
{
    /// <summary>Rules and error paths the dock jobs rest on.</summary>
    [Collection(DockCollection.Name)]
    public class DockRuleTests
    {
        [DockFact]
        public void ASettingWriteTheCameraRefusesReportsFailureAndKeepsTheCachedValue()
        {
            // readSettings makes the refresh read the camera's settings, so the cached RESOLUTION
            // starts from what the camera holds.
            Fresh(readSettings: true);
            Camera cam = Cam();
            Assert.True(cam.SetResolution(DPBClass.RESOLUTION.RES_720P));

            // 99 is no declared RESOLUTION member, and the camera refuses it.
            Assert.False(cam.SetResolution((DPBClass.RESOLUTION)99));

            // Both the cache and the camera's s_0 still hold the value from the accepted 720P
            // write.
            Assert.Equal(1, cam.settings.RESOLUTION);
            Assert.Equal("1", ReadCam("s_0"));
        }

        [DockFact]
        public void ConnectForAServerRefusesADockBoundElsewhereOrWithoutControlCenter()
        {
            Fresh();
            // Fresh has connected, so disconnecting is needed before Connect can return anything
            // but Online.
            AlraTia.AlraTia.DisConnectAll();

            Assert.Equal(SSH_Connect.NotMatchIP, AlraTia.AlraTia.Connect(IP, "other-server"));
            // A refused connect must not add a dock to DPD6Ns.
            Assert.Empty(AlraTia.AlraTia.DPD6Ns);

            File.WriteAllText(DockPath("home/start.sh"), "#!/bin/sh\n/home/docking &\n");
            Assert.Equal(SSH_Connect.NotControlCenter, AlraTia.AlraTia.Connect(IP, IP));
            Assert.Empty(AlraTia.AlraTia.DPD6Ns);

            // The reset restores start.sh; Fresh reconnects, so DisConnectAll must follow it.
            Fresh();
            AlraTia.AlraTia.DisConnectAll();
            Assert.Equal(SSH_Connect.Success, AlraTia.AlraTia.Connect(IP, IP));
            // A second connect to a dock already held returns Online.
            Assert.Equal(SSH_Connect.Online, AlraTia.AlraTia.Connect(IP, IP));
        }

        [DockFact]
        public void PasswordChangesAreRefusedWithoutTheRightPasswordOrWithAShortOne()
        {
            Fresh(cameraPassword: "Old-pass1");
            Camera cam = Cam();

            // The right old password does not save a new password this short.
            Assert.False(cam.ChangePassword("Old-pass1", "short"));
            Assert.False(cam.ChangePassword("Wrong-pass", "New-pass2"));
            Assert.False(cam.TurnPasswordOff("Wrong-pass"));
            // Turning the password on is refused while one is already set.
            Assert.False(cam.TurnPasswordOn("New-pass2"));     // already locked

            Assert.Equal("Old-pass1", ReadCam("pw"));
            // Cam() is looked up again, so the lock state comes from the refreshed camera.
            Assert.True(Cam().IsLock);
        }

        [DockFact]
        public void ALockedCameraIsFormattedOnlyWithItsPassword()
        {
            Fresh(cameraPassword: "Old-pass1");

            Assert.False(Cam().FormatDisk());
            Assert.False(Cam().FormatDisk("Wrong-pass"));

            // The video still exists and no reboot was recorded, so no format started.
            Assert.True(File.Exists(DockPath("mnt/sda1/DCIM/V0001.MP4")));
            Assert.Null(ReadCam("reboots"));
        }

        [DockFact]
        public void AFirmwareZipThatCannotBeOpenedIsRefused()
        {
            Fresh();
            MapFwShare();
            string zip = Path.Combine(Path.GetTempPath(), "dock-fw-" + Guid.NewGuid() + ".zip");
            try
            {
                using (var z = new Ionic.Zip.ZipFile())
                {
                    // Any password other than ZipPassword leaves the entry unreadable.
                    z.Password = "not-the-firmware-password";
                    z.AddEntry("FWDPB60A.bin", System.Text.Encoding.ASCII.GetBytes("version=1.3.07\n"));
                    z.Save(zip);
                }
                Assert.False(Cam().UpgradeFWByZip(zip));

                File.WriteAllText(zip, "not a zip");
                Assert.False(Cam().UpgradeFWByZip(zip));

                // A refused zip leaves nothing in the share and the camera's firmware stays as it
                // was.
                Assert.Empty(Directory.GetFileSystemEntries(DockPath("tmp/DPBFW")));
                Assert.Equal("1.3.05", ReadCam("fw"));
            }
            finally { File.Delete(zip); UnmapFwShare(); }
        }

        [DockFact]
        public void TheFirmwareShareKeepsAFileWithTheSameMd5AndReplacesADifferentOne()
        {
            Fresh();
            string share = MapFwShare();
            string zip = Path.Combine(Path.GetTempPath(), "dock-fw-" + Guid.NewGuid() + ".zip");
            try
            {
                using (var z = new Ionic.Zip.ZipFile())
                {
                    z.Password = ZipPassword;
                    z.AddEntry("FWDPB60A.bin", System.Text.Encoding.ASCII.GetBytes("version=1.3.07\n"));
                    z.AddEntry("notes.txt", System.Text.Encoding.ASCII.GetBytes("release notes\n"));
                    z.Save(zip);
                }
                string same = DockPath("tmp/DPBFW/FWDPB60A.bin"), other = DockPath("tmp/DPBFW/notes.txt");
                File.WriteAllText(same, "version=1.3.07\n");
                // Only the letter case differs, so size alone cannot tell the files apart.
                File.WriteAllText(other, "release NOTES\n");               // same size, other MD5
                // Old timestamps show whether a file was rewritten.
                var old = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                File.SetLastWriteTimeUtc(same, old);
                File.SetLastWriteTimeUtc(other, old);

                Assert.True(DockSshCommand.DecompressFWZipWithPwd(Uuid, zip));

                // The file with matching MD5 keeps its timestamp; the other is replaced with the
                // zip's content.
                Assert.Equal(old, File.GetLastWriteTimeUtc(same));
                Assert.Equal("release notes\n", File.ReadAllText(other));
                Assert.True(Directory.Exists(share));
            }
            finally { File.Delete(zip); UnmapFwShare(); }
        }

        [DockFact]
        public void ADockHostNameLongerThan16IsRefused()
        {
            DPD6N dock = Fresh();

            // "Dock-North-Gate-17" has 18 characters.
            Assert.False(dock.SetDockingHostName("Dock-North-Gate-17"));

            Assert.Contains("option hostname DPD6N-Test", ReadDock("etc/config/system"));
        }

        [DockFact]
        public void TheBackupStatusIsReadAsTheCamerasNumber()
        {
            Fresh();
            // WriteCam also reruns mkinfo, so the dock reports the new value.
            WriteCam("s_16", "2");      // DPB_STATUS of this camera

            Assert.True(Cam().GetBackupStatus(out DPBClass.BackupStatus status));

            Assert.Equal(DPBClass.BackupStatus.Finished, status);
        }

        [DockFact]
        public void AMissingDockFolderIsReportedMissing()
        {
            DPD6N dock = Fresh();
            using (var client = new Renci.SshNet.SshClient(dock.connectionInfo))
            {
                Assert.True(DockSshCommand.CheckFolderExist(client, "/home/admin"));
                Assert.False(DockSshCommand.CheckFolderExist(client, "/home/no-such-folder"));
            }
        }

        [DockFact]
        public void ADockFirmwareImageTheShareCannotTakeIsNotInstalled()
        {
            DPD6N dock = Fresh();
            string image = Path.GetTempFileName();
            // On Mono the UNC-like string is a relative name, so it lands in the working
            // directory.
            string share = Path.Combine(Environment.CurrentDirectory, @"\\" + IP + @"\fw\install.img");
            try
            {
                File.WriteAllText(image, "version=1.13.0\n");
                Directory.Delete(DockPath("tmp/DPBFW"));            // the share's folder is gone
                Run("/bin/ln", "-sfn", DockPath("tmp/DPBFW/install.img"), share);

                Assert.False(dock.DockingFirmwareUpgrade(image));

                // The dock's firmware version is unchanged after the failed upgrade.
                Assert.Equal("v1.12.0", ReadDock("home/fw"));
            }
            finally { File.Delete(image); File.Delete(share); }
        }
    }
}

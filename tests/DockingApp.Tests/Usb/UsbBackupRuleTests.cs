using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DockingApp.BackUpProc;
using DriveProBody;
using Xunit;

namespace DockingApp.Tests.Usb
{
    /// <summary>
    /// Rules the USB backup rests on (USBCamera.Backup, Backup_Thread), one branch each.
    /// </summary>
    [Collection(UsbBackupCollection.Name)]
    public class UsbBackupRuleTests : UsbBackupTestBase
    {
        /// <summary>
        /// A camera with nothing to copy ends as NoFile: the backup is over, the LED shows Finished
        /// and no row is written.
        /// </summary>
        [Fact]
        public void CameraWithoutMediaEndsAsNoFileWithFinishedLed()
        {
            string uuid = Plug();
            USBCamera.DPBInfo info = Scan(uuid);

            StartBackup(info);
            RunTimer(info, () => !info.status.isDoingBackup);

            Assert.Equal(BackupProcStatus.BackUpProc_NoFile, info.status.CurrentBackupProcStatus);
            Assert.Equal(DPBClass.BackupStatus.Finished, CameraLed);
            Assert.Empty(Rows());
        }

        /// <summary>
        /// A locked camera whose storage is hidden is not backed up: Backup starts no job and leaves
        /// the LED alone, and the timer's GPS copy skips locked cameras too.
        /// </summary>
        [Fact]
        public void LockedCameraWithHiddenStorageIsSkipped()
        {
            CameraFile("VIDEO", "2026_0303_090000_001.MOV", Mov("A", "C"));
            string uuid = Plug(new Dictionary<string, string> { ["locked"] = "1", ["hidden"] = "1", ["readonly"] = "1", ["password"] = Hex("12345678") });
            USBCamera.DPBInfo info = Scan(uuid);
            Assert.True(info.camera.islock);

            StartBackup(info);
            TimerTick();

            Assert.Null(Job(uuid));
            Assert.True(info.status.isDoingBackup);
            Assert.Null(CameraState("backup_status"));
            Assert.False(File.Exists(PcFile(uuid, "VIDEO", "2026_0303_090000_001.MOV")));
            Assert.False(info.status.HasGPSOfflineData);
        }

        /// <summary>
        /// With the folder preference other than "0" the backup folder is named by the camera's user
        /// label instead of its uuid.
        /// </summary>
        [Fact]
        public void FolderIsNamedByUserLabelWhenThePreferenceSaysSo()
        {
            global_var.backupFolderType = "1";
            CameraFile("VIDEO", "2026_0404_100000_001.MP4", Mov("A", "C"));
            string uuid = Plug(new Dictionary<string, string> { ["label"] = Hex("Unit 12") });
            USBCamera.DPBInfo info = Scan(uuid);

            StartBackup(info);
            RunTimer(info, () => !info.status.isDoingBackup);

            Assert.True(File.Exists(PcFile("Unit 12", "VIDEO", "2026_0404_100000_001.MP4")));
            Assert.False(File.Exists(PcFile(uuid, "VIDEO", "2026_0404_100000_001.MP4")));
            Assert.Equal(uuid, Rows().Single().Camera);
        }

        /// <summary>
        /// With the encryption preference on, the backup goes into a folder of the Windows user
        /// under BackupPath (BackupPath\user\uuid\VIDEO), and the rows name it there. (The folder is
        /// EFS-encrypted on Windows; Mono has no EFS, the failure is reported and the backup goes on.)
        /// </summary>
        [Fact]
        public void EncryptedBackupGoesIntoTheUsersFolder()
        {
            global_var.DataEncrypt = true;
            CameraFile("VIDEO", "2026_0404_100500_001.MOV", Mov("A", "C"));
            string uuid = Plug();
            USBCamera.DPBInfo info = Scan(uuid);

            StartBackup(info);
            RunTimer(info, () => !info.status.isDoingBackup);

            string file = PcFile(Environment.UserName + @"\" + uuid, "VIDEO", "2026_0404_100500_001.MOV");
            Assert.Equal(BackupProcStatus.BackUpProc_Cmplt, info.status.CurrentBackupProcStatus);
            Assert.True(File.Exists(file));
            Assert.Equal(file, Rows().Single().URL);
        }

        /// <summary>
        /// Which camera files are taken: videos (.MOV/.MP4, also from subfolders), photos and audio
        /// from the top folder only; hidden files and other extensions are left out. A video from a
        /// subfolder lands directly in VIDEO.
        /// </summary>
        [Fact]
        public void OnlyVisibleMediaFilesAreTaken()
        {
            CameraFile("VIDEO", "2026_0505_110000_001.MOV", Mov("A", "C"));
            CameraFile(Path.Combine("VIDEO", "100"), "2026_0505_110100_002.MP4", Mov("A", "C"));
            CameraFile("VIDEO", "2026_0505_110200_003.TXT", new byte[] { 1 });
            CameraFile("VIDEO", ".2026_0505_110300_004.MOV", Mov("A", "C"));      // hidden (dot file under Mono)
            CameraFile("PHOTO", "2026_0505_110400_005.jpg", new byte[] { 2 });
            CameraFile(Path.Combine("PHOTO", "100"), "2026_0505_110500_006.jpg", new byte[] { 3 });
            string uuid = Plug();
            USBCamera.DPBInfo info = Scan(uuid);

            StartBackup(info);
            RunTimer(info, () => !info.status.isDoingBackup);

            Assert.Equal(BackupProcStatus.BackUpProc_Cmplt, info.status.CurrentBackupProcStatus);
            Assert.Equal(new[] { "2026_0505_110000_001", "2026_0505_110100_002", "2026_0505_110400_005" },
                Rows().Select(r => r.FileName).OrderBy(n => n));
            Assert.True(File.Exists(PcFile(uuid, "VIDEO", "2026_0505_110100_002.MP4")));
        }

        /// <summary>
        /// Backing up the same camera again skips a file that is on the PC and has its row, but
        /// copies again a file whose row is missing (and writes the row).
        /// </summary>
        [Fact]
        public void SecondBackupSkipsRecordedFilesAndRecopiesUnrecordedOnes()
        {
            byte[] first = Mov("A", "C", 10), second = Mov("B", "D", 20);
            CameraFile("VIDEO", "2026_0606_120000_001.MOV", first);
            CameraFile("VIDEO", "2026_0606_120100_002.MOV", second);
            string uuid = Plug();
            USBCamera.DPBInfo info = Scan(uuid);
            StartBackup(info);
            RunTimer(info, () => !info.status.isDoingBackup);
            Assert.Equal(2, Rows().Count);

            // The row of the second file is lost; the PC copy of the first is marked so a copy
            // over it would show.
            new DatabaseStructure().SQLiteCmdExecution(Path.Combine(Work, Backup_Thread.DB_FILE_NAME), "DELETE FROM DATA WHERE FileName = '2026_0606_120100_002'");
            File.WriteAllText(PcFile(uuid, "VIDEO", "2026_0606_120000_001.MOV"), "kept");
            File.WriteAllText(PcFile(uuid, "VIDEO", "2026_0606_120100_002.MOV"), "stale");

            StartBackup(info);
            RunTimer(info, () => !info.status.isDoingBackup);

            Assert.Equal(BackupProcStatus.BackUpProc_Cmplt, info.status.CurrentBackupProcStatus);
            Assert.Equal("kept", File.ReadAllText(PcFile(uuid, "VIDEO", "2026_0606_120000_001.MOV")));
            Assert.Equal(second, File.ReadAllBytes(PcFile(uuid, "VIDEO", "2026_0606_120100_002.MOV")));
            Assert.Equal(new[] { "2026_0606_120000_001", "2026_0606_120100_002" }, Rows().Select(r => r.FileName));
        }
    }
}

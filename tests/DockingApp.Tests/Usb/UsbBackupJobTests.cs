using System;
using System.IO;
using System.Linq;
using System.Threading;
using DockingApp.BackUpProc;
using DriveProBody;
using Xunit;

namespace DockingApp.Tests.Usb
{
    /// <summary>
    /// Backing up a camera's files to the PC (with stop and format after backup) and copying GPS
    /// assistance files to the camera's SYSTEM folder, each run the way the program joins it:
    /// USB arrival → USBCamera.CheckUSBCamerasStatus → BackupDialog.BackupStart → USBCamera.Backup on
    /// every timer tick → Backup_Thread.ThreadBackupInit / ThreadBackup → files, data.db rows, LED.
    /// </summary>
    [Collection(UsbBackupCollection.Name)]
    public class UsbBackupJobTests : UsbBackupTestBase
    {
        /// <summary>
        /// Backup: the camera's video, photo and audio files are copied to
        /// BackupPath\uuid\VIDEO|PHOTO|AUDIO, each gets a DATA row (name without extension, camera
        /// uuid, metadata from the file, destination URL, SHA-256 of the file), the camera's LED goes
        /// to Finished, and with the format preference off the camera keeps its files.
        /// </summary>
        [Fact]
        public void BackupCopiesTheCameraFilesAndRecordsThem()
        {
            byte[] video = Mov("AGENT-7", "Traffic");
            byte[] photo = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 };
            byte[] audio = { (byte)'R', (byte)'I', (byte)'F', (byte)'F', 9, 9 };
            CameraFile("VIDEO", "2026_0101_120000_001.MOV", video);
            // Photos and audio are listed with "*.jpg" / "*.wav", which Windows matches in any case
            // but Mono only in lower case, so the test's camera names them in lower case.
            CameraFile("PHOTO", "2026_0101_120100_002.jpg", photo);
            CameraFile("AUDIO", "2026_0101_120200_003.wav", audio);
            string uuid = Plug();

            USBCamera.DPBInfo info = Scan(uuid);
            StartBackup(info);
            RunTimer(info, () => !info.status.isDoingBackup && CameraLed == DPBClass.BackupStatus.Finished);

            Assert.Equal(BackupProcStatus.BackUpProc_Cmplt, info.status.CurrentBackupProcStatus);
            Assert.Equal(100, info.status.BackupProgress);
            Assert.Equal(video, File.ReadAllBytes(PcFile(uuid, "VIDEO", "2026_0101_120000_001.MOV")));
            Assert.Equal(photo, File.ReadAllBytes(PcFile(uuid, "PHOTO", "2026_0101_120100_002.jpg")));
            Assert.Equal(audio, File.ReadAllBytes(PcFile(uuid, "AUDIO", "2026_0101_120200_003.wav")));

            var rows = Rows();
            Assert.Equal(new[] { "2026_0101_120000_001", "2026_0101_120100_002", "2026_0101_120200_003" }, rows.Select(r => r.FileName));
            Assert.All(rows, r => Assert.Equal(uuid, r.Camera));
            Assert.Equal(new[] { PcFile(uuid, "VIDEO", "2026_0101_120000_001.MOV"), PcFile(uuid, "PHOTO", "2026_0101_120100_002.jpg"), PcFile(uuid, "AUDIO", "2026_0101_120200_003.wav") },
                rows.Select(r => r.URL));
            Assert.Equal(new[] { Sha256(video), Sha256(photo), Sha256(audio) }, rows.Select(r => r.SHA2));
            Assert.Equal(new[] { "AGENT-7", "", "" }, rows.Select(r => r.AgentID));
            Assert.Equal(new[] { "Traffic", "", "" }, rows.Select(r => r.Category));

            Assert.False(info.status.hasFormated);
            Assert.Null(CameraState("formats"));
            Assert.True(File.Exists(Path.Combine(Disk, CameraRoot, "VIDEO", "2026_0101_120000_001.MOV")));
        }

        /// <summary>
        /// Stop (BackupDialog's Stop → Backup_Thread.Stop2Backup): a backup stopped while it
        /// copies ends as Stop after the file in hand (its copy and row are kept); the files after it
        /// are not copied and get no row, and the timer stops calling Backup.
        /// The copy is held after its first file by holding Backup_Thread.lockerForSqliteCmd, the
        /// lock the copy takes to write each row, so the stop lands while the job is working.
        /// </summary>
        [Fact]
        public void StopEndsARunningBackupAfterTheFileInHand()
        {
            for (int i = 1; i <= 3; i++)
                CameraFile("VIDEO", "2026_0101_12000" + i + "_00" + i + ".MP4", Mov("A", "C", 100 * i));
            string uuid = Plug();
            USBCamera.DPBInfo info = Scan(uuid);

            Monitor.Enter(Backup_Thread.lockerForSqliteCmd);
            try
            {
                StartBackup(info);
                RunTimer(info, () => Job(uuid)?.Status == BackupProcStatus.BackUpProc_DoWork && Job(uuid).CompleteFileNum == 1);
                USBCamera.Backup(info);                                   // the next timer tick
                Assert.Equal(BackupProcStatus.BackUpProc_DoWork, info.status.CurrentBackupProcStatus);
                Assert.Equal(DPBClass.BackupStatus.Copying, CameraLed);

                Assert.True(Backup_Thread.Stop2Backup(uuid, out BackupProcStatus stopStatus));
                Assert.Equal(BackupProcStatus.BackUpProc_WaitStop, stopStatus);
                info.status.CurrentBackupProcStatus = stopStatus;     // what BtnBackupStop_Click does
            }
            finally
            {
                Monitor.Exit(Backup_Thread.lockerForSqliteCmd);
            }
            RunTimer(info, () => Job(uuid).Status == BackupProcStatus.BackUpProc_Stop);

            Assert.False(info.status.isDoingBackup);
            Assert.True(File.Exists(PcFile(uuid, "VIDEO", "2026_0101_120001_001.MP4")));
            Assert.False(File.Exists(PcFile(uuid, "VIDEO", "2026_0101_120002_002.MP4")));
            Assert.False(File.Exists(PcFile(uuid, "VIDEO", "2026_0101_120003_003.MP4")));
            Assert.Equal(new[] { "2026_0101_120001_001" }, Rows().Select(r => r.FileName));
        }

        /// <summary>
        /// Format after backup (preference BackupAndFormat): once the backup is complete the
        /// camera is formatted (USBCamera.AutoFormat → FormatDisk(null, isCompleteFormat: true)); its
        /// files are gone, the PC copies and rows stay, the camera is busy while formatting and the
        /// GPS files are marked for copying again.
        /// </summary>
        [Fact]
        public void BackupAndFormatFormatsTheCameraAfterACompleteBackup()
        {
            global_var.BackupAndFormat = true;
            byte[] video = Mov("B", "D");
            CameraFile("VIDEO", "2026_0202_080000_010.MOV", video);
            string uuid = Plug();
            USBCamera.DPBInfo info = Scan(uuid);
            info.status.HasGPSOfflineData = true;

            StartBackup(info);
            RunTimer(info, () => info.status.CurrentBackupProcStatus == BackupProcStatus.BackUpProc_Cmplt && info.status.isbusy);
            // AutoFormat keeps the camera busy until 5 s after FormatDisk has returned, i.e. after
            // the library has seen the camera come back from the format and from the reboot.
            RunTimer(info, () => !info.status.isbusy, 40);

            Assert.Equal("1", CameraState("formats"));
            Assert.Equal("1", CameraState("reboots"));
            Assert.True(info.status.hasFormated);
            Assert.False(info.status.HasGPSOfflineData);
            Assert.Contains(DPBClass.GetCameras(), c => c.uuid == uuid);
            Assert.Empty(Directory.GetFiles(Path.Combine(Disk, CameraRoot), "*", SearchOption.AllDirectories));
            Assert.Equal(video, File.ReadAllBytes(PcFile(uuid, "VIDEO", "2026_0202_080000_010.MOV")));
            Assert.Single(Rows());
        }

        /// <summary>
        /// GPS assistance: on a timer tick an unlocked DPB60A camera that is not backing up gets the u-blox
        /// AssistNow set copied into its SYSTEM folder (copyAssistFilesToDPB(diskletter,
        /// UBloxAssistNow)), once: the next tick copies nothing.
        /// The program keeps the set in AppPath + @"\download\AssistNow\SYSTEM"; under Mono that is
        /// one folder in the exe's folder with backslashes in its name, and the test puts a current
        /// set inside it (a day file for today + 35 days, so nothing is downloaded). The camera's
        /// folder is "E" + @":\SYSTEM", the working directory's link into the camera's storage.
        /// </summary>
        [Fact]
        public void AssistNowFilesAreCopiedToTheCameraSystemFolderOnce()
        {
            string store = FirmwareManager.AppPath + @"\download\AssistNow\SYSTEM";
            bool storeExisted = Directory.Exists(store);
            string dayFile = "OFF_ANO_" + DateTime.Now.AddDays(35).ToString("yyMMdd") + ".ubx";
            Directory.CreateDirectory(store);
            File.WriteAllBytes(Path.Combine(store, "OFF_ALM.ubx"), new byte[] { 0xB5, 0x62, 1 });
            File.WriteAllBytes(Path.Combine(store, dayFile), new byte[] { 0xB5, 0x62, 2 });
            try
            {
                string uuid = Plug();
                USBCamera.DPBInfo info = Scan(uuid);

                TimerTick();

                string system = Path.Combine(Disk, "SYSTEM");
                Assert.True(info.status.HasGPSOfflineData);
                Assert.Equal(new[] { "OFF_ALM.ubx", dayFile }, Directory.GetFiles(system).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal(new byte[] { 0xB5, 0x62, 2 }, File.ReadAllBytes(Path.Combine(system, dayFile)));

                File.Delete(Path.Combine(system, "OFF_ALM.ubx"));
                TimerTick();
                Assert.False(File.Exists(Path.Combine(system, "OFF_ALM.ubx")));
            }
            finally
            {
                File.Delete(Path.Combine(store, "OFF_ALM.ubx"));
                File.Delete(Path.Combine(store, dayFile));
                if (!storeExisted)
                    Directory.Delete(store);
            }
        }
    }
}

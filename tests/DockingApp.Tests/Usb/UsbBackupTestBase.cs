using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using DockingApp.BackUpProc;
using DriveProBody;
using Xunit;

namespace DockingApp.Tests.Usb
{
    /// <summary>
    /// The backup tests change the process's working directory, NVUSB_STANDIN_DIR, global_var
    /// (BackupPath, preferences, waiting list), USBCamera.CamerasList, Backup_Thread's job table and
    /// DriveProBody's device cache, so they run alone, one at a time.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class UsbBackupCollection
    {
        public const string Name = "USB camera backup (stand-in camera)";
    }

    /// <summary>
    /// One stand-in camera (stubs/NvUSB, model DPB60A) on drive E for each test, and the places the
    /// program's Windows paths reach under Mono, where a backslash is an ordinary character:
    /// <list type="bullet">
    /// <item>The camera's folders are named "E:" + @"\DPB60\VIDEO" (Backup_Thread.ThreadBackupInit),
    /// i.e. one entry of the working directory literally named <c>E:\DPB60\VIDEO</c>. The test's
    /// working directory (Work) holds such entries as symlinks into the camera's storage
    /// (<c>E:\DPB60\VIDEO</c>, <c>...\PHOTO</c>, <c>...\AUDIO</c>, <c>E:\SYSTEM</c> for the GPS files,
    /// and <c>E:\</c> itself as the USB fixture of the library tests has it).</item>
    /// <item>A backed-up file is named BackupPath + @"\uuid\VIDEO\name": with BackupPath =
    /// PcDir + "/Backup" that is one file in PcDir whose name starts with <c>Backup\</c> (PcFile).</item>
    /// <item>Backup_Thread keeps its rows in "data.db", relative to the working directory: Work/data.db.</item>
    /// </list>
    /// </summary>
    public abstract class UsbBackupTestBase : IDisposable
    {
        protected const string CameraRoot = "DPB60";      // Backup_Thread's folder for product DPB60A
        protected const char Drive = 'E';

        protected readonly string Temp;
        protected readonly string CameraDir;
        protected readonly string Disk;
        protected readonly string Work;
        protected readonly string PcDir;
        protected readonly string BackupPath;

        private readonly string camerasDir;
        private readonly List<string> links = new List<string>();
        private readonly string savedCwd = Directory.GetCurrentDirectory();
        private readonly string savedStandInDir = Environment.GetEnvironmentVariable("NVUSB_STANDIN_DIR");
        private readonly string savedBackupPath = global_var.BackupPath;
        private readonly string savedFolderType = global_var.backupFolderType;
        private readonly bool savedEncrypt = global_var.DataEncrypt;
        private readonly bool savedBackupAndFormat = global_var.BackupAndFormat;
        private readonly bool savedSyncTime = global_var.AutoSyncTime;
        private readonly bool savedNetwork = global_var.NetWorkStatus;
        private readonly GoogleTracker savedTracker = global_var.Gtracker;
        private readonly List<string> savedWaitingList = global_var.deviceWaitingList.ToList();

        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkpath);

        [DllImport("libc")]
        private static extern int unlink(string path);

        protected UsbBackupTestBase()
        {
            Temp = Path.Combine(Path.GetTempPath(), "usbbackup-" + Guid.NewGuid().ToString("N"));
            camerasDir = Path.Combine(Temp, "cameras");
            CameraDir = Path.Combine(camerasDir, Drive.ToString());
            Disk = Path.Combine(CameraDir, "disk");
            Work = Path.Combine(Temp, "work");
            PcDir = Path.Combine(Temp, "pc");
            BackupPath = Path.Combine(PcDir, "Backup");
            foreach (string folder in new[] { "VIDEO", "PHOTO", "AUDIO" })
                Directory.CreateDirectory(Path.Combine(Disk, CameraRoot, folder));
            Directory.CreateDirectory(Path.Combine(Disk, "SYSTEM"));
            Directory.CreateDirectory(Work);
            Directory.CreateDirectory(PcDir);

            Environment.SetEnvironmentVariable("NVUSB_STANDIN_DIR", camerasDir);
            Directory.SetCurrentDirectory(Work);
            Link(Disk, Drive + @":\");
            foreach (string folder in new[] { "VIDEO", "PHOTO", "AUDIO" })
                Link(Path.Combine(Disk, CameraRoot, folder), Drive + @":\" + CameraRoot + @"\" + folder);
            Link(Path.Combine(Disk, "SYSTEM"), Drive + @":\SYSTEM");

            // The preferences MainWindow reads from the registry at start (first-run values), the
            // backup folder, and no network: nothing is fetched (GPS assistance data).
            global_var.BackupPath = BackupPath;
            global_var.backupFolderType = "0";
            global_var.DataEncrypt = false;
            global_var.BackupAndFormat = false;
            global_var.AutoSyncTime = false;
            global_var.NetWorkStatus = false;
            global_var.Gtracker = new GoogleTracker();
            global_var.deviceWaitingList.Clear();
            USBCamera.CamerasList.Clear();
            Backup_Thread.macAddressToDeviceInfo.Clear();
        }

        private void Link(string target, string name)
        {
            string path = Path.Combine(Work, name);
            if (symlink(target, path) != 0)
                throw new IOException("cannot create " + path + " (errno " + Marshal.GetLastWin32Error() + ")");
            links.Add(path);
        }

        public virtual void Dispose()
        {
            try { Unplug(); DPBClass.GetCameras(); } catch { }   // the library drops the camera from its cache
            USBCamera.CamerasList.Clear();
            Backup_Thread.macAddressToDeviceInfo.Clear();
            global_var.deviceWaitingList.Clear();
            global_var.deviceWaitingList.AddRange(savedWaitingList);
            global_var.BackupPath = savedBackupPath;
            global_var.backupFolderType = savedFolderType;
            global_var.DataEncrypt = savedEncrypt;
            global_var.BackupAndFormat = savedBackupAndFormat;
            global_var.AutoSyncTime = savedSyncTime;
            global_var.NetWorkStatus = savedNetwork;
            global_var.Gtracker = savedTracker;
            Directory.SetCurrentDirectory(savedCwd);
            Environment.SetEnvironmentVariable("NVUSB_STANDIN_DIR", savedStandInDir);
            foreach (string link in links)
                unlink(link);                      // the links only, before the folders they point into
            try { Directory.Delete(Temp, true); } catch (IOException) { }
        }

        #region camera

        /// <summary>Plugs in the camera with a new uuid and the given extra state; returns the uuid.</summary>
        protected string Plug(IDictionary<string, string> state = null)
        {
            string uuid = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            var all = new Dictionary<string, string> { ["model"] = "DPB60A", ["version"] = "1.3.2", ["uuid"] = uuid };
            if (state != null)
                foreach (var kv in state) all[kv.Key] = kv.Value;
            File.WriteAllLines(Path.Combine(CameraDir, "camera.state"), all.Select(kv => kv.Key + "=" + kv.Value));
            return uuid;
        }

        protected void Unplug()
        {
            if (Directory.Exists(CameraDir))
                Directory.Delete(CameraDir, true);
        }

        protected string CameraState(string key)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(CameraDir, "camera.state")))
                if (line.StartsWith(key + "="))
                    return line.Substring(key.Length + 1);
            return null;
        }

        /// <summary>The backup LED value the camera keeps (DPB_STATUS; DPBClass.BackupStatus numbers).</summary>
        protected DPBClass.BackupStatus CameraLed => (DPBClass.BackupStatus)int.Parse(CameraState("backup_status") ?? "0");

        protected static string Hex(string text) => string.Concat(Encoding.UTF8.GetBytes(text).Select(b => b.ToString("x2")));

        /// <summary>A file on the camera, under disk/DPB60/&lt;folder&gt;.</summary>
        protected string CameraFile(string folder, string name, byte[] content)
        {
            string path = Path.Combine(Disk, CameraRoot, folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>
        /// A camera MOV whose user data holds the user id ('©aut') and category ('catg') the
        /// metadata reader returns as AgentID and Category.
        /// </summary>
        protected static byte[] Mov(string agentId, string category, int payloadBytes = 64)
        {
            byte[] ftyp = Box("ftyp", Encoding.ASCII.GetBytes("qt  "), BE32(0), Encoding.ASCII.GetBytes("qt  "));
            byte[] moov = Box("moov", Box("udta", TextItem("\u00A9aut", agentId), TextItem("catg", category)));
            return ftyp.Concat(moov).Concat(Box("mdat", new byte[payloadBytes])).ToArray();
        }

        private static byte[] BE32(long value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

        private static byte[] Box(string type, params byte[][] parts)
        {
            byte[] body = parts.SelectMany(p => p).ToArray();
            return BE32(8 + body.Length).Concat(Encoding.GetEncoding("ISO-8859-1").GetBytes(type)).Concat(body).ToArray();
        }

        private static byte[] TextItem(string type, string text)
        {
            byte[] utf8 = Encoding.UTF8.GetBytes(text);
            return Box(type, new[] { (byte)(utf8.Length >> 8), (byte)utf8.Length, (byte)0, (byte)0 }, utf8);
        }

        #endregion

        #region the program's steps

        /// <summary>
        /// USB arrival: what USBCamera.CheckUSBCamerasStatus does for the backup, i.e. its non-WPF
        /// steps in order. (The method itself ends by setting the Refresh flags of three WPF pages,
        /// NewSettings, NewTools and WebCamTool, so Mono cannot compile it: PresentationFramework
        /// does not exist here.) The scan is DPBClass.GetCameras(); a camera keeps the DPBStatus of
        /// its uuid from the last scan, an idle camera that is gone is dropped together with its
        /// Backup_Thread job, and the entry holds the freshly scanned camera handle.
        /// Returns the entry of the camera with the given uuid.
        /// </summary>
        protected static USBCamera.DPBInfo Scan(string uuid)
        {
            DPBClass.DPBCamera[] cameras = DPBClass.GetCameras();
            foreach (USBCamera.DPBInfo gone in USBCamera.CamerasList.Where(i => cameras.All(c => c.uuid != i.camera.uuid) && !i.status.isbusy).ToList())
            {
                global_var.deviceWaitingList.Remove(gone.camera.uuid);
                Backup_Thread.RemoveDeviceInfo(gone.camera.uuid);
                USBCamera.CamerasList.Remove(gone);
            }
            foreach (DPBClass.DPBCamera camera in cameras)
            {
                USBCamera.DPBInfo known = USBCamera.CamerasList.FirstOrDefault(i => i.camera.uuid == camera.uuid);
                USBCamera.CamerasList.Remove(known);
                USBCamera.CamerasList.Add(new USBCamera.DPBInfo { camera = camera, status = known?.status ?? new USBCamera.DPBStatus() });
            }
            return USBCamera.CamerasList.Single(c => c.camera.uuid == uuid);
        }

        /// <summary>
        /// What BackupDialog.BackupStart (Pages/Status/BackupDialog.xaml.cs) does for the camera
        /// MainWindow opened the dialog for, after its folder checks: the backup folder is made if
        /// missing, the camera leaves the waiting list and Backup_Thread, isDoingBackup is set and
        /// USBCamera.Backup is called.
        /// </summary>
        protected static void StartBackup(USBCamera.DPBInfo info)
        {
            if (!Directory.Exists(global_var.BackupPath))
                Directory.CreateDirectory(global_var.BackupPath);
            global_var.deviceWaitingList.Remove(info.camera.uuid);
            Backup_Thread.RemoveDeviceInfo(info.camera.uuid);
            info.status.isDoingBackup = true;
            USBCamera.Backup(info);
        }

        /// <summary>
        /// The backup part of USBCamera's 5 s timer (OnTimedEvent, private), run every 100 ms until
        /// <paramref name="done"/>: a camera that is not busy, not locked-and-hidden and has
        /// isDoingBackup set gets USBCamera.Backup, which starts the job once and then refreshes the
        /// status and the LED.
        /// </summary>
        protected static void RunTimer(USBCamera.DPBInfo info, Func<bool> done, int timeoutSeconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(timeoutSeconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for the backup; status " + info.status.CurrentBackupProcStatus
                    + ", isDoingBackup " + info.status.isDoingBackup + ", LED " + info.status.BackupLEDStatus + ", busy " + info.status.isbusy);
                DriveProBody.DPBClass.DPBCamera dpb = info.camera;
                if (!info.status.isbusy && !(dpb.islock && !dpb.diskStatus) && info.status.isDoingBackup)
                    USBCamera.Backup(info);
                Thread.Sleep(100);
            }
        }

        /// <summary>One tick of USBCamera's timer, the private OnTimedEvent (backup and GPS copy).</summary>
        protected static void TimerTick()
        {
            typeof(USBCamera).GetMethod("OnTimedEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Invoke(null, new object[] { null, null });
        }

        protected static BackUp_DeviceInfo Job(string uuid) =>
            Backup_Thread.macAddressToDeviceInfo.TryGetValue(uuid, out BackUp_DeviceInfo job) ? job : null;

        #endregion

        #region results on the PC

        /// <summary>
        /// The name the program gives a backed-up file, BackupPath + @"\folder\TYPE\name"; under Mono
        /// one file in PcDir (the backslashes are part of its name).
        /// </summary>
        protected string PcFile(string folder, string type, string name) => BackupPath + @"\" + folder + @"\" + type + @"\" + name;

        protected class Row
        {
            public string FileName, Camera, AgentID, Category, URL, SHA2, UploadDate, CreateDate;
        }

        /// <summary>The DATA rows Backup_Thread wrote (Work/data.db), in insertion order.</summary>
        protected List<Row> Rows()
        {
            var rows = new List<Row>();
            string db = Path.Combine(Work, Backup_Thread.DB_FILE_NAME);
            if (!File.Exists(db))
                return rows;
            using (var connection = new SQLiteConnection("Data Source=" + db))
            {
                connection.Open();
                using (var command = new SQLiteCommand("SELECT FileName, Camera, AgentID, Category, URL, SHA2, UploadDate, CreateDate FROM DATA ORDER BY ID", connection))
                using (SQLiteDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(new Row
                        {
                            FileName = reader["FileName"] as string, Camera = reader["Camera"] as string,
                            AgentID = reader["AgentID"] as string, Category = reader["Category"] as string,
                            URL = reader["URL"] as string, SHA2 = reader["SHA2"] as string,
                            UploadDate = reader["UploadDate"] as string, CreateDate = reader["CreateDate"] as string,
                        });
            }
            return rows;
        }

        protected static string Sha256(byte[] content)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(content)).Replace("-", "");
        }

        #endregion
    }
}

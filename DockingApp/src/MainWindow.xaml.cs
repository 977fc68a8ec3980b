/*
 * At start-up the window writes a default for each preference missing from the registry, copies
 * all of them into global_var, switches the resource language, migrates the database and fills the
 * owner and category lists. It then moves firmware information and the first camera scan to worker
 * threads and runs a one-second UI timer that keeps one backup panel per plugged-in camera uuid in
 * step with USBCamera.CamerasList. The title-link handlers open modal dialogs and set the
 * global_var flags that guard them.
 */
using DockingApp.Pages.Preference;
using DockingApp.Pages.Status;
using DockingApp.Pages.Titlelink;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace DockingApp
{
    /// <summary>
    /// The program's window: the tab list (Status, Setting, Tools), the title links and a backup
    /// panel per plugged-in camera. It sets going what the pages rely on at start.
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        /// <summary>Registry values the pages read with ToString(), and their first-run values.</summary>
        private static readonly Dictionary<string, object> defaultPreferences = new Dictionary<string, object>
        {
            { Constants_.AutoBackUp, "1" }, { Constants_.BackupAndFormat, "0" }, { Constants_.DataEncrypt, "0" },
            { Constants_.BackupFolderType, "0" }, { Constants_.AutoSyncTime, "0" }, { Constants_.UseDefaultPwd, "0" },
            { Constants_.Password, "" }, { Constants_.PlateDetect, "False" }, { "RunAtStartup", "0" }, { "MinimizeOnStartup", "0" },
            { Constants_.BackUpPath, Environment.GetFolderPath(Environment.SpecialFolder.MyVideos) },
            { Constants_.UserLanguage, CultureInfo.CurrentUICulture.Name },
        };
        /// <summary>
        /// Keyed by camera uuid and only read or written from the timer tick on the UI thread; an
        /// entry lives until its uuid is gone from CamerasList.
        /// </summary>
        private readonly Dictionary<string, BackupDialog> backupDialogs = new Dictionary<string, BackupDialog>();

        public MainWindow()
        {
            InitializeComponent();
            var common = new Common.Common_Function();
            // Only missing values are written, so values the user already set are kept.
            foreach (var preference in defaultPreferences)
            {
                if (common.getRegistryValue(preference.Key) == null)
                    common.setRegistryValue(preference.Key, preference.Value);
            }
            // Read depends on the loop above: getRegistryValue gives null for an unset value, and
            // ToString() on null would throw.
            string Read(string name) => common.getRegistryValue(name).ToString();
            global_var.AutoBackUp = Read(Constants_.AutoBackUp) == "1";
            global_var.BackupAndFormat = Read(Constants_.BackupAndFormat) == "1";
            global_var.DataEncrypt = Read(Constants_.DataEncrypt) == "1";
            global_var.AutoSyncTime = Read(Constants_.AutoSyncTime) == "1";
            global_var.UseDefaultPwd = Read(Constants_.UseDefaultPwd) == "1";
            // bool.Parse takes "True" or "False" in any letter case and throws on any other text,
            // such as "1".
            global_var.PlateDetect = bool.Parse(Read(Constants_.PlateDetect));
            global_var.backupFolderType = Read(Constants_.BackupFolderType);
            global_var.BackupPath = Read(Constants_.BackUpPath);
            global_var.UserLanguage = Read(Constants_.UserLanguage);
            // new CultureInfo throws for a name it does not know.
            CulturesHelper.ChangeCulture(new CultureInfo(global_var.UserLanguage));
            if (Read("MinimizeOnStartup") == "1")
                WindowState = WindowState.Minimized;

            global_var.GA4tracker = new GoogleTracker_GA4();
            global_var.Gtracker = new GoogleTracker();
            // Runs before the owner and category reads below, so they read the migrated database.
            DatabaseMethod.migrationDataBase();
            // Appended after entry 0, the empty-value entry that global_var puts first.
            global_var.totalOwnerQueryItemList.AddRange(DatabaseMethod.getOwner().Select(name => new ComboBoxQueryItem { ItemName = name }));
            global_var.totalCategoryQueryItemList.AddRange(DatabaseMethod.getCategory().Select(name => new ComboBoxQueryItem { ItemName = name }));
            // The three firmware steps run in this order on one thread-pool thread, so the window
            // does not wait for them.
            Task.Run(() => { FirmwareManager.GetAWSIniData(); FirmwareManager.AWSdataDownloadConfirm(); FirmwareManager.ParseReleaseNoteIniData(); });
            new ServiceFinder();

            USBCamera.USBEventWatcher();
            Task.Run(() => USBCamera.CheckUSBCamerasStatus());
            USBCamera.CheckBackUpStatus();
            // DispatcherTimer ticks on the UI thread, so ShowBackups can change BackupFrames and
            // backupDialogs without marshalling.
            var backupTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            backupTimer.Tick += (s, e) => ShowBackups();
            backupTimer.Start();
        }

        /// <summary>
        /// Opens a backup panel for each newly plugged-in camera (and starts its backup when the
        /// auto-backup preference is on), redraws each panel from its camera's backup status, and
        /// drops the panels of unplugged cameras.
        /// </summary>
        private void ShowBackups()
        {
            // Copied once, so both loops in this tick see the same set of cameras.
            var cameras = USBCamera.CamerasList.ToList();
            foreach (var dpbInfo in cameras)
            {
                string uuid = dpbInfo.camera.uuid;
                if (!backupDialogs.TryGetValue(uuid, out BackupDialog dialog))
                {
                    // A skipped camera is checked again on each tick, so turning AutoBackUp on
                    // later still opens a panel for a camera that is already plugged in.
                    if (!global_var.AutoBackUp || string.IsNullOrEmpty(uuid) || dpbInfo.camera.isWebcamMode)
                        continue;
                    dialog = new BackupDialog { DriveSNInfo = uuid };
                    BackupFrames.Children.Add(new ModernFrame { Content = dialog });
                    backupDialogs.Add(uuid, dialog);
                    dialog.BackupStartClick();
                    // A new panel gets its first status on the next tick.
                    continue;
                }
                // A stopped panel keeps its entry, so it is neither updated nor created again
                // while its camera stays plugged in.
                if (dialog.isBackupStopClick)
                    continue;
                dialog.BackupProcProgress = (int)dpbInfo.status.BackupProgress;
                dialog.BackupFileName = dpbInfo.status.BackupFileName;
                dialog.CurrentCount = dpbInfo.status.CurrentCount;
                dialog.UpdateBackupUI = dpbInfo.status.CurrentBackupProcStatus;
            }
            // Keys are copied with ToList because removing from a dictionary while enumerating it
            // throws; e.g. panels for A and B with only A plugged in removes B.
            foreach (string uuid in backupDialogs.Keys.Where(id => cameras.All(c => c.camera.uuid != id)).ToList())
            {
                // The parent is the ModernFrame that wraps the panel when it is created.
                BackupFrames.Children.Remove(backupDialogs[uuid].Parent as UIElement);
                backupDialogs.Remove(uuid);
            }
        }

        private void RefreshLink_Click(object sender, RoutedEventArgs e)
        {
            if (global_var.refreshIsShow)
                return;
            global_var.refreshIsShow = true;
            // Only a confirmed dialog (ShowDialog true) resets the dock list and rescans the
            // cameras.
            if (new RefreshDialog { Title = DockingApp.Resources.Resources.strRefresh, Owner = this }.ShowDialog() == true)
            {
                global_var.resetAllDockingList = true;
                Helper.ConnectAllDockingStations();
                Task.Run(() => USBCamera.CheckUSBCamerasStatus());
            }
        }

        private void WebCamLink_Click(object sender, RoutedEventArgs e)
        {
            // FirstOrDefault gives null when no camera is plugged in, and that null goes to
            // WebCamTool.
            var webCamTool = new WebCamTool(USBCamera.CamerasList.FirstOrDefault());
            var dialog = new ModernDialog { Title = DockingApp.Resources.Resources.strWebCam, Content = webCamTool, Owner = this };
            webCamTool.CloseButton.Click += (s, args) => dialog.Close();
            // Disposing on Closed covers every way the dialog can close, not just CloseButton.
            dialog.Closed += (s, args) => webCamTool.Dispose();
            dialog.ShowDialog();
        }

        private void PreferenceLink_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new ModernDialog { Title = DockingApp.Resources.Resources.strPreference, Content = new PreferenceContent(), Owner = this };
            dialog.Buttons = new[] { dialog.CloseButton };
            // ShowDialog blocks until the dialog closes, so the flag is true only while the dialog
            // is open.
            global_var.settingIsShow = true;
            dialog.ShowDialog();
            global_var.settingIsShow = false;
        }

        private void AboutLink_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new ModernDialog { Title = DockingApp.Resources.Resources.strAbout, Content = new About(FirmwareManager.WebToolBoxInfo.version, FirmwareManager.WebToolBoxInfo.checksum), Owner = this };
            dialog.Buttons = new[] { dialog.OkButton };
            dialog.ShowDialog();
        }
    }
}

/*
 * A WPF tile that shows one dock-connected camera and starts actions on it. RefreshUI copies
 * fields from the held Camera into properties whose setters update the XAML elements: serial text,
 * battery text and icon, lock icon, status colour and new-firmware icon. Clicking the tile queues
 * either a password unlock dialog or the camera info dialog, depending on the stored unlocked
 * state. Firmware upgrades and password changes run the blocking camera call on a separate thread
 * with a timeout. While that call runs, a shared overlay grid is shown through IsUpgrading or
 * IsSetting on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using System.Linq;
using DockingApp.Resources;
using FirstFloor.ModernUI.Windows.Controls;
using static DriveProBody.DPBClass;
using FirstFloor.ModernUI.Windows;
using DriveProBody;
using DriveProBody.AlraTia;

namespace DockingApp.Pages.DockingConnect
{
    /// <summary>
    /// DeviceInfo.xaml 的互動邏輯
    /// </summary>
    public partial class DeviceInfo : UserControl
    {
        private Camera networkCamera;
        /// <summary>
        /// Static, so one lock is shared by every tile; it keeps the firmware file check and the
        /// zip path lookup in LANUpgrade from running for two tiles at once.
        /// </summary>
        private static object lockEntity = new object();
        /// <summary>
        /// The setter only stores the reference; nothing on screen changes until RefreshUI reads
        /// from it.
        /// </summary>
        public Camera Camera
        {
            get { return this.networkCamera; }
            set { this.networkCamera = value; }
        }

        /// <summary>
        /// Read only by the USB branch of FirmwareUpgrade and replaced through the write-only
        /// CameraInfo property.
        /// </summary>
        private USBCamera.DPBInfo usbCamera = new USBCamera.DPBInfo();

        public USBCamera.DPBInfo CameraInfo
        {
            set { this.usbCamera = value; }
        }

        int groupNumber;
        public int GroupNumber
        {
            get
            {
                return this.groupNumber;
            }
            set
            {
                this.groupNumber = value;
            }
        }
        /// <summary>
        /// Stays -1 until RefreshUI copies BLE_TRIGGER_HOST from the camera settings.
        /// </summary>
        int bleTriggerHost = -1;
        public int BleTriggerHost
        {
            get
            {
                return this.bleTriggerHost;
            }
            set
            {
                this.bleTriggerHost = value;
            }
        }
        string dvcSN = "";
        private bool hasPassword;

        /// <summary>
        /// Hidden rather than Collapsed keeps the icon's layout space, so the tile does not shift
        /// when the lock flag changes.
        /// </summary>
        public bool HasPassword {
            get
            {
                return this.hasPassword;
            }
            set
            {
                hasPassword = value;
                if (value)
                {
                    LockedIcon.Visibility = Visibility.Visible;
                }
                else
                {
                    LockedIcon.Visibility = Visibility.Hidden;
                }
            }
        }
        public string DeviceSNInfo
        {
            get { return dvcSN; }
            set {
                // An empty string is ignored, so the last serial stays shown. Null is not equal to
                // "", so it passes and is written to both the text and the field.
                if (value != "")
                {
                    this.SN.Text = value;
                    this.dvcSN = value;
                }
            }
        }
        string dvcBackupProgress = "";
        DPBClass.BackupStatus dvcBackupStatus;
        public DPBClass.BackupStatus DeviceBackupStatus
        {
            get
            {
                return dvcBackupStatus;
            }
            set
            {
                dvcBackupStatus = value;
            }
        }

        /// <summary>
        /// A value such as "45" is stored and shown as "45%". An empty value leaves both the field
        /// and the text unchanged.
        /// </summary>
        public string DeviceBackupProgress
        {
            get { return dvcBackupProgress; }
            set
            {
                if (value != "")
                {
                    dvcBackupProgress = value;
                    BackupProgress.Text = dvcBackupProgress + "%";
                }
            }
        }
        
        string dvcBatteryStatus = "";

        public string DeviceBatteryStatusInfo
        {
            get
            {
                return dvcBatteryStatus;
            }
            set
            {
                // An empty value shows the placeholder but keeps the old stored level. The icon
                // call below then still uses that level: after "80" then "", the text reads "– –%"
                // while the icon stays on the charging shape.
                if (value != "")
                {
                    this.dvcBatteryStatus = value;
                    BatteryStatus.Text = dvcBatteryStatus + "%";
                }else
                {
                    BatteryStatus.Text = "– –%";
                }
                ChangeBatteryIconStatus(dvcBatteryStatus);
            }
        }
        /// <summary>
        /// Write-only. True paints the status dot green and false paints it orange; RefreshUI
        /// decides which.
        /// </summary>
        public bool DeviceStatusColor
        {
            set
            {
                if (value)
                {
                    StatusColor.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6CD9A3"));
                }
                else
                {
                    StatusColor.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF6921E"));
                }
            }
        }
        /// <summary>
        /// RefreshUI stores "1" or "0" here from the camera's charging flag; no element is updated.
        /// </summary>
        private string dvChargingStatus;
        public string ChargingStatus
        {
            get { return dvChargingStatus; }
            set { dvChargingStatus = value; }
        }
        private string dvFWVer = "";
        /// <summary>
        /// The new-firmware icon depends on deviceModel, so DeviceModel must be assigned before
        /// this setter runs, as RefreshUI does. A null model returns right after storing the
        /// version. A model that is not a key in ModelFWDataDic leaves the icon as it was.
        /// Otherwise UpdateVersionCompare gets the available version and the current one and
        /// decides whether the icon shows.
        /// </summary>
        public string DeviceFWVer
        {
            get { return dvFWVer; }
            set
            {
                dvFWVer = value;
                if (this.deviceModel == null)
                {
                    return;
                }

                if (FirmwareManager.ModelFWDataDic.TryGetValue(this.deviceModel, out FirmwareManager.VersionInfo vInfo))
                {
                    if (FirmwareManager.UpdateVersionCompare(vInfo.version, dvFWVer))
                    {
                        NewFWIcon.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        NewFWIcon.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
        bool dvcUnlockedStatus = false;
        /// <summary>
        /// Both path geometries are parsed on every set. False shows the closed lock and true shows
        /// the open one. DeviceBtn_Click reads the same field to choose between the unlock dialog
        /// and the info dialog.
        /// </summary>
        public bool DeviceUnlockedStatus
        {
            get { return dvcUnlockedStatus; }
            set
            {
                dvcUnlockedStatus = value;
                var pathLock = Geometry.Parse(@"M25.25,12.34H24a9,9,0,0,0-18,0H4.75a1,1,0,0,0-1,1v13a1,1,0,0,0,1,1h20.5a1,1,0,0,0,1-1v-13A1,1,0,0,0,25.25,12.34ZM15.9,20.93v3.41H14.1V20.93a2.75,2.75,0,1,1,1.8,0ZM8.5,12.34a6.5,6.5,0,0,1,13,0Z");
                var pathUnlock = Geometry.Parse(@"M18,8A2,2 0 0,1 20,10V20A2,2 0 0,1 18,22H6C4.89,22 4,21.1 4,20V10A2,2 0 0,1 6,8H15V6A3,3 0 0,0 12,3A3,3 0 0,0 9,6H7A5,5 0 0,1 12,1A5,5 0 0,1 17,6V8H18M12,17A2,2 0 0,0 14,15A2,2 0 0,0 12,13A2,2 0 0,0 10,15A2,2 0 0,0 12,17Z");
                if (!dvcUnlockedStatus)
                {
                    LockIconPath.Data = pathLock;
                }
                else
                {
                    LockIconPath.Data = pathUnlock;
                }
            }
        }
        public string deviceModel = string.Empty;
        public string DeviceModel
        {
            get { return deviceModel; }
            set { deviceModel = value; }
        }
        public string deviceProductName = string.Empty;
        public string DeviceProductName
        {
            get { return deviceProductName; }
            set
            {
                deviceProductName = value;
                this.ProductNameText.Text = deviceProductName;
            }
        }
        public string deviceUserLabel = string.Empty;
        public string DeviceUserLabel
        {
            get { return deviceUserLabel; }
            set
            {
                deviceUserLabel = value;
                this.UserLabelText.Text = deviceUserLabel;
            }
        }

        public Dictionary<string, string> DicInfo = new Dictionary<string, string>();
        private int dvcNum;
        /// <summary>
        /// CreateUnlockDialog uses UUID and IPAddress together to find the camera again after an
        /// unlock. The dock is matched on DockingIP and the camera on UUID.
        /// </summary>
        public string UUID = string.Empty;
        public string PathOnDock = string.Empty;
        public string IPAddress = string.Empty;

        public int DeviceNum
        {
            get { return dvcNum; }
            set { dvcNum = value; }
        }
        /// <summary>
        /// upgradeRequested is set before the background work starts and isUpgrading only once the
        /// overlay is shown. FirmwareUpgrade checks both, so a second click in between is also
        /// refused.
        /// </summary>
        private bool isUpgrading;
        private bool upgradeRequested;
        private bool isSetting;

        public bool IsUpgrading
        {
            get
            {
                return this.isUpgrading;
            }
            set
            {
                // This touches UI elements, so it must run on the UI thread; LANUpgrade sets it
                // through Dispatcher.Invoke.
                if (value)
                {
                    UpdateGrid.Visibility = Visibility.Visible;
                    statusText.Text = DockingApp.Resources.Resources.strFwUpdate;
                }
                else
                {
                    UpdateGrid.Visibility = Visibility.Hidden;
                }
                this.isUpgrading = value;
            }
        }
        /// <summary>
        /// Shares UpdateGrid and statusText with IsUpgrading. Clearing either flag hides the grid
        /// even if the other is still true.
        /// </summary>
        public bool IsSetting
        {
            get { return isSetting; }
            set
            {
                if (value)
                {
                    UpdateGrid.Visibility = Visibility.Visible;
                    statusText.Text = DockingApp.Resources.Resources.Msg_Wait;
                }
                else
                {
                    UpdateGrid.Visibility = Visibility.Hidden;
                }
                this.isSetting = value;
            }
        }

        private Dictionary<string, int> SettingsValue = new Dictionary<string, int>()
        {
            { "ENABLE", 0 },
            { "RESOLUTION", -1 },
            { "BUFFERLENGTH", 1 },
            { "VIDEOLENGTH", -1 },
            { "VIDEOLOOPRECORD", -1 },
            { "VIDEOSTAMP", -1 },
            { "WARTERMARK", -1 },
            { "EIS", -1 },
            { "TIMEFORMAT", -1 },
            { "DATEFORMAT", -1 },
            { "IRSWITCH", -1 },
            { "MICROPHONE", -1 },
            { "LIGHTFREQ", -1 },
            { "BUZZERSWITCH", -1 },
            { "LED", -1 },
            { "STEALTH", 0 },
            { "BOOTANDREC", -1 },
        };
        public DeviceInfo()
        {
            InitializeComponent();
        }
        private object _refreshLock = new object();
        /// <summary>
        /// Copies every camera field into the tile under _refreshLock, so two refreshes never
        /// interleave. The setters write to WPF elements, so this must run on the UI thread. An
        /// exception from any step is swallowed, and the assignments made before it stay applied.
        /// Nothing happens while networkCamera is null.
        /// </summary>
        public void RefreshUI()
        {
            lock (_refreshLock)
            {
                try
                {
                    if (networkCamera != null)
                    {
                        UUID = networkCamera.cameraInfo.uuid;
                        DeviceUserLabel = networkCamera.cameraInfo.userlabel;
                        PathOnDock = networkCamera.DiskPath;
                        // The serial text is filled from the camera's uuid, the same value stored
                        // in UUID.
                        DeviceSNInfo = networkCamera.cameraInfo.uuid;
                        DeviceModel = networkCamera.cameraInfo.model;
                        DeviceProductName = networkCamera.cameraInfo.productname;
                        // Runs after DeviceModel so the firmware comparison sees the current
                        // model.
                        DeviceFWVer = networkCamera.cameraInfo.version;
                        ChargingStatus = networkCamera.cameraInfo.chargingStatus ? "1" : "0";
                        DeviceUnlockedStatus = networkCamera.cameraInfo.diskStatus;
                        HasPassword = networkCamera.cameraInfo.islock;
                        GroupNumber = networkCamera.cameraInfo.TEAMSYNC_GROUP;
                        BleTriggerHost = networkCamera.settings.BLE_TRIGGER_HOST;

                        // This setter also refreshes the battery icon through
                        // ChangeBatteryIconStatus.
                        DeviceBatteryStatusInfo = networkCamera.cameraInfo.batterylevel;
                        DeviceBackupStatus = networkCamera.cameraInfo.backupStatus;

                        bool bStatusOK = true;
                        // Copying shows the camera's live progress, Finished shows 100 and any
                        // other state shows 0. Only Finished can lead to the green status.
                        switch (DeviceBackupStatus)
                        {
                            case BackupStatus.Copying:
                                {
                                    DeviceBackupProgress = networkCamera.cameraInfo.backupprogress;
                                    bStatusOK = false;
                                    break;
                                }
                            case BackupStatus.Finished:
                                {
                                    DeviceBackupProgress = "100";
                                    // Finished is the only case that leaves bStatusOK at its
                                    // initial true.
                                    bStatusOK = bStatusOK;
                                    break;
                                }
                            case BackupStatus.Standby:
                            default:
                                {
                                    DeviceBackupProgress = "0";
                                    bStatusOK = false;
                                    break;
                                }
                        }
                        // && binds tighter than ?:, so this reads (bStatusOK && level == "100") ?
                        // true : false. The tile is green only after a finished backup and with
                        // battery text exactly "100". Finished at "99" stays orange, and so does
                        // "100" while a backup is still running.
                        bStatusOK = bStatusOK && (networkCamera.cameraInfo.batterylevel == "100") ? true : false;
                        DeviceStatusColor = bStatusOK;
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        bool isUSBDevice = false;
        public bool IsUSBDevice
        {
            set { this.isUSBDevice = value; }
        }
        private delegate void SetDataDelegate(int cmd, byte[] value);
        private delegate void clickDelegate();

        private delegate void FWUpgardeDelegate();
        private void DeviceBtn_Click(object sender, RoutedEventArgs e)
        {
            // BeginInvoke at ContextIdle queues the dialog and returns at once, so the modal
            // dialog opens after the click has been handled.
            if (!dvcUnlockedStatus)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new clickDelegate(CreateUnlockDialog));
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new clickDelegate(CreateCameraInfoDialog));
            }
        }
        /// <summary>
        /// Replaced on each CreateCameraInfoDialog call, so CloseDialog closes the most recently
        /// created info dialog.
        /// </summary>
        public ModernDialog dialog = new ModernDialog();
        private void CreateCameraInfoDialog()
        {
            dialog = new ModernDialog();
            // The tab gets both the camera and this tile, so it can use the tile's public members.
            CameraInfoTab content = new CameraInfoTab(networkCamera, this);
            dialog.Content = content;
            dialog.Title = DockingApp.Resources.Resources.strCameraInfo;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;

            // FindResource throws if no "PawButton" style is in scope. The new Style is based on
            // it, so it inherits that style's setters.
            Button btnCancel = new Button() { Content = DockingApp.Resources.Resources.strClose, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style), IsEnabled = true };
            dialog.Buttons = (new Button[] { btnCancel });
            btnCancel.Click += ((ss, ee) =>
            {
                dialog.Close();
            });
            // ShowDialog blocks until the Close button handler closes the dialog.
            dialog.ShowDialog();
        }

        private void CloseDialog(object ss, RoutedEventArgs ee)
        {
            this.dialog.Close();
        }

        /// <summary>
        /// Builds the password dialog: a PasswordEnter body, OK and Cancel buttons, and a
        /// forgot-password link. The lambdas share isClickForgotPwd and the dialog variable. After
        /// ShowDialog returns true, the code either starts the forgot-password flow or reloads the
        /// lock state.
        /// </summary>
        private void CreateUnlockDialog()
        {
            bool isClickForgotPwd = false;
            PasswordEnter PWDEnter = new PasswordEnter();

            ModernDialog dialogPWDcheck = new ModernDialog()
            {
                Title = DockingApp.Resources.Resources.strUnlockDevice,
                Content = PWDEnter,
                SizeToContent = SizeToContent.WidthAndHeight,
            };

            Button btn_OK = new Button() { Content = DockingApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };

            Button btn_Cancel = new Button() { Content = DockingApp.Resources.Resources.strCancel, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };

            TextBlock txt_ForgotPwd = new TextBlock()
            {
                Text = DockingApp.Resources.Resources.strForgotPwd,
                Cursor = System.Windows.Input.Cursors.Hand,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007AFF"))
            };

            // Once the camera's error count has reached the maximum, the link is shown and
            // PasswordEnter is told to block further entry.
            if (networkCamera.cameraInfo.passwordErrorCnt >= global_var.passwordErrorMaximumTimes)
            {
                txt_ForgotPwd.Visibility = Visibility.Visible;
                btn_OK.IsEnabled = false;
                PWDEnter.ReachPasswordErrorMaximum();
            }
            else
            {
                txt_ForgotPwd.Visibility = Visibility.Hidden;
            }
            // OK starts disabled in every case. Only the PasswordChanged handler enables it, at 8
            // or more characters: 7 characters keep it off, 8 turn it on.
            btn_OK.IsEnabled = false;

            PWDEnter.PasswordBox.PasswordChanged += ((ss, ee) =>
            {
                btn_Cancel.IsEnabled = true;
                if (PWDEnter.PasswordBox.Password.ToString().Length < 8)
                {
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    btn_OK.IsEnabled = true;
                }
                return;
            });

            // Setting DialogResult to true makes ShowDialog return true. isClickForgotPwd then
            // sends the flow to ForgotPasswordFlow instead of reloading the lock state.
            txt_ForgotPwd.MouseLeftButtonUp += ((ss, ee) =>
            {
                isClickForgotPwd = true;
                dialogPWDcheck.DialogResult = true;
                dialogPWDcheck.Close();
            });

            // All three controls are disabled while the camera check is awaited, so it cannot be
            // started twice. On failure, Cancel and the link are enabled again. When the error
            // count equals the maximum exactly, the link is shown and OK stays off. When
            // FinishResult is set, the dialog closes without DialogResult, so ShowDialog does not
            // return true and no reload follows.
            btn_OK.Click += (async (ss, ee) =>
            {
                txt_ForgotPwd.IsEnabled = false;
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                bool isSettingDone = await PWDEnter.PasswordConfirmAndShowStorageDialog(this.networkCamera);
                if (isSettingDone)
                {
                    dialogPWDcheck.DialogResult = true;
                    dialogPWDcheck.Close();
                }
                else
                {
                    if (networkCamera.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                    {
                        txt_ForgotPwd.Visibility = Visibility.Visible;
                        btn_OK.IsEnabled = false;
                    }
                    txt_ForgotPwd.IsEnabled = true;
                    btn_Cancel.IsEnabled = true;
                    if (PWDEnter.FinishResult)
                    {
                        dialogPWDcheck.Close();
                    };
                }
                return;
            });

            btn_Cancel.Click += (ss, ee) =>
            {
                dialogPWDcheck.DialogResult = false;
                dialogPWDcheck.Close();
                return;
            };

            // Enter repeats the OK path only while OK is enabled. Short passwords and a blocked
            // state therefore ignore Enter. Unlike the click handler, this path does not change
            // the link.
            PWDEnter.PasswordBox.KeyDown += new KeyEventHandler(async delegate (object ss, KeyEventArgs ee)
            {
                if ((ee.Key == Key.Return) && (btn_OK.IsEnabled))
                {
                    btn_OK.IsEnabled = false;
                    btn_Cancel.IsEnabled = false;
                    bool isSettingDone = await PWDEnter.PasswordConfirmAndShowStorageDialog(this.networkCamera);
                    if (isSettingDone)
                    {
                        dialogPWDcheck.DialogResult = true;
                        dialogPWDcheck.Close();
                    }
                    else
                    {
                        btn_Cancel.IsEnabled = true;
                        if (PWDEnter.FinishResult)
                        {
                            dialogPWDcheck.Close();
                        };
                    }
                }
                return;
            });
            Grid PasswordGrid = new Grid();

            PasswordGrid.Children.Add(txt_ForgotPwd);
            dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialogPWDcheck.Grids = new Grid[] { PasswordGrid };

            // ShowDialog blocks here until one of the handlers closes the dialog.
            if (dialogPWDcheck.ShowDialog() == true)
            {
                if (isClickForgotPwd)
                {
                    DockingApp.Pages.NewTools.ForgotPassword.ForgotPasswordFlow(this.networkCamera);
                }
                else
                {
                    // The camera object is fetched again from the dock that matches IPAddress,
                    // then by UUID, and the lock state is read from that fresh object. If no
                    // camera with this UUID is found, networkCamera keeps its previous object and
                    // the tile keeps its old lock state.
                    DPD6N tempDpd6n = DriveProBody.AlraTia.AlraTia.DPD6Ns.Find(x => x.DockInfo.DockingIP == this.IPAddress);
                    if (tempDpd6n != null)
                    {
                        Camera foundCamera = tempDpd6n.DPBs.FirstOrDefault(dpb => (dpb.UUID == this.UUID));
                        if (foundCamera != null)
                        {
                            this.networkCamera = foundCamera;
                            // The lock icon is set from the found camera's diskStatus.
                            DeviceUnlockedStatus = networkCamera.diskStatus;
                        }
                    }
                }
            }
        }

        private void FWUpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            // Queued at ContextIdle like the tile click, so the upgrade starts after the click has
            // been handled.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new FWUpgardeDelegate(FirmwareUpgrade));
        }
        /// <summary>
        /// The USB branch only raises usbCamera.status.isUpgrading for about two seconds (two 1000
        /// ms delays). The LAN branch returns while an upgrade is running or requested. It runs
        /// through the dispatcher, so the check and the set happen on the UI thread. LANUpgrade
        /// then runs on a pool thread, and finally clears upgradeRequested even if it throws.
        /// </summary>
        public async void FirmwareUpgrade()
        {
            if (isUSBDevice)
            {
                usbCamera.status.isUpgrading = true;
                await Task.Delay(1000);
                await Task.Delay(1000);
                usbCamera.status.isUpgrading = false;
            }
            else
            {
                if (this.IsUpgrading || this.upgradeRequested) { return; }
                this.upgradeRequested = true;
                try
                {
                    await Task.Factory.StartNew(() =>
                    {
                        LANUpgrade();
                    });
                }
                finally
                {
                    this.upgradeRequested = false;
                }
            }
        }

        /// <summary>
        /// Under the shared lockEntity, the firmware archive is checked and the zip path resolved;
        /// if either fails, it returns before the overlay appears. The overlay is then shown
        /// through Invoke, and UpgradeFWByZip runs on its own thread. Join waits up to 180000 ms,
        /// which is 3 minutes, and the overlay is hidden after that whether or not the thread has
        /// finished.
        /// </summary>
        private void LANUpgrade()
        {
            bool result = false;
            string fwFilePath = string.Empty;
            lock (lockEntity)
            {
                if (!FirmwareManager.IsCompressFileGood(this.networkCamera))
                {
                    return;
                }
                fwFilePath = FirmwareManager.GetFirmwareZipPath(this.networkCamera.cameraInfo.model);
                if (fwFilePath == null)
                {
                    {
                        return;
                    }
                }
            }

            // Invoke is synchronous, so the overlay is on before the upgrade thread starts.
            Application.Current.Dispatcher.Invoke(new Action(() => { IsUpgrading = true; }));
            Thread da = new Thread(
                  new ThreadStart(() =>
                  {
                      result = networkCamera.UpgradeFWByZip(fwFilePath);
                  }));
            da.Start();
            da.Join(180000);

            Application.Current.Dispatcher.Invoke(new Action(() => { IsUpgrading = false; }));
        }

        /// <summary>
        /// An empty level leaves the icon unchanged. Only the exact text "100" gives the full icon;
        /// "99", "100.0" or any other text gives the charging icon.
        /// </summary>
        public void ChangeBatteryIconStatus(string batterylevel)
        {
            if (batterylevel.Length == 0)
            {
                return;
            }
            else
            {
                if (batterylevel.Equals("100"))
                {
                    this.batteryIcon.Data = this.FindResource("Battery_Icon_Full") as StreamGeometry;
                }
                else
                {
                    this.batteryIcon.Data = this.FindResource("Battery_Icon_Charging") as StreamGeometry;
                }
            }
        }

        /// <summary>
        /// Passes straight to the camera; unlike the calls below, it shows no overlay and starts no
        /// thread.
        /// </summary>
        public bool ConfirmPassword(string pass)
        {
            return networkCamera.ConfirmPassword(pass);
        }
        /// <summary>
        /// The same pattern as LANUpgrade with a 120000 ms (2 minute) limit. Dispatcher.Invoke is
        /// synchronous and Join blocks the caller, so the calling thread waits for the whole call.
        /// After the timeout, IsSetting is cleared even if TurnPasswordOn has not returned.
        /// </summary>
        public void DoSetPassword(string pass)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => { IsSetting = true; }));
            Thread da = new Thread(
                  new ThreadStart(() =>
                  {
                      this.networkCamera.TurnPasswordOn(pass);
                  }));

            da.Start();
            da.Join(120000);

            Application.Current.Dispatcher.Invoke(new Action(() => { IsSetting = false; }));
        }

        /// <summary>
        /// Same overlay, thread and 2 minute wait as DoSetPassword, but calls TurnPasswordOff with
        /// the given password.
        /// </summary>
        public void DoDisablePassword(string pass)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => { IsSetting = true; }));
            Thread da = new Thread(
                  new ThreadStart(() =>
                  {
                      this.networkCamera.TurnPasswordOff(pass);
                  }));

            da.Start();
            da.Join(120000);

            Application.Current.Dispatcher.Invoke(new Action(() => { IsSetting = false; }));
        }

        /// <summary>
        /// Same pattern again. Both the old and the new password go to the camera's ChangePassword,
        /// and the overlay clears after it returns or after 2 minutes.
        /// </summary>
        public void DoChangePassword(string oriPass, string newPass)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => { IsSetting = true; }));
            Thread da = new Thread(
                  new ThreadStart(() =>
                  {
                      this.networkCamera.ChangePassword(oriPass, newPass);
                  }));

            da.Start();
            da.Join(120000);

            Application.Current.Dispatcher.Invoke(new Action(() => { IsSetting = false; }));
        }
    }
}

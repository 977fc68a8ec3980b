/*
 * Displays one camera's status as a selectable tile and runs its unlock, firmware-upgrade and
 * password operations. Assigning a Camera starts a 15-second DispatcherTimer. Each tick re-fetches
 * the camera by UUID from global_var.selectDocking.DPBs and then calls RefreshUI, which copies
 * cameraInfo fields into the display properties. Most of those setters marshal onto the UI thread
 * with Dispatcher.Invoke and update named XAML elements. Every operation works on the shared
 * networkCamera reference, so each one needs it to be non-null. Firmware upgrades and password
 * changes run the camera call on a separate thread and bracket it with the IsUpgrading or
 * IsSetting flag.
 */
using DockingApp.Pages.NewTools;
using DockingApp.Resources;
using DriveProBody;
using DriveProBody.AlraTia;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DockingApp.Pages.DockingConnect
{
    /// <summary>
    /// DeviceSelectInfo.xaml 的互動邏輯
    /// </summary>
    public partial class DeviceSelectInfo : UserControl
    {
        /// <summary>
        /// A non-null camera starts the 15-second refresh timer and null stops it; CleanUp relies
        /// on this to halt refreshing.
        /// </summary>
        public Camera Camera
        {
            get => networkCamera;
            set
            {
                networkCamera = value;
                if (networkCamera != null)
                {
                    updateTimer.Start();
                }
                else
                    updateTimer.Stop();
            }
        }
        Camera networkCamera;
        public int GroupNumber { get => groupNumber; set => groupNumber = value; }
        public int BleTriggerHost { get => bleTriggerHost; set => bleTriggerHost = value; }
        /// <summary>
        /// The setter stores the flag, then shows LockedIcon for true and collapses it for false;
        /// Dispatcher.Invoke lets callers on any thread set it.
        /// </summary>
        public bool HasPassword
        {
            get => hasPassword;
            set
            {
                hasPassword = value;
                this.Dispatcher.Invoke(() =>
                {
                    if(value)
                    {
                        LockedIcon.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        LockedIcon.Visibility = Visibility.Collapsed;
                    }
                });
            }
        }
        /// <summary>
        /// These write-only inputs are read only by the USB branch of FirmwareUpgrade.
        /// </summary>
        public USBCamera.DPBInfo CameraInfo { set => usbCamera = value; }
        public bool IsUSBDevice { set => isUSBDevice = value; }
        public Dictionary<string, string> DicInfo = new Dictionary<string, string>();
        public string UUID = string.Empty;
        public string deviceUserLabel = string.Empty;
        public string deviceModel = string.Empty;
        public string deviceProductName = string.Empty;
        public string PathOnDock = string.Empty;
        public string IPAddress = string.Empty;

        int groupNumber;
        int bleTriggerHost = -1;

        USBCamera.DPBInfo usbCamera = new USBCamera.DPBInfo();
        bool isUSBDevice;

        private delegate void FWUpgardeDelegate();

        private string dvcSN = "";
        /// <summary>
        /// An empty value is ignored, so SN keeps its previous text. The backing field is assigned
        /// inside the UI-thread callback, which Dispatcher.Invoke finishes before the setter
        /// returns.
        /// </summary>
        public string DeviceSNInfo
        {
            get => dvcSN;
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (value != "")
                    {
                        SN.Text = value;
                        dvcSN = value;
                    }
                });
            }
        }

        private string dvcBackupProgress = "";
        /// <summary>
        /// Empty values are dropped; any other value is shown with a percent sign, e.g. "42"
        /// displays as "42%".
        /// </summary>
        public string DeviceBackupStatusInfo
        {
            get => dvcBackupProgress;
            set
            {
                if (value != "")
                {
                    dvcBackupProgress = value;
                    this.Dispatcher.Invoke(() =>
                    {
                        BackupProgress.Text = dvcBackupProgress + "%";
                    });
                }
            }
        }

        private string dvcBatteryStatus = "";
        DPBClass.BackupStatus dvcBackupStatus = DPBClass.BackupStatus.None;
        /// <summary>
        /// A non-empty level is stored and shown with "%". An empty one shows the dash placeholder
        /// but leaves the stored level unchanged, so the icon update below uses the last non-empty
        /// level, or does nothing if none was ever set.
        /// </summary>
        public string DeviceBatteryStatusInfo
        {
            get => dvcBatteryStatus;
            set
            {
                if (value != "")
                {
                    dvcBatteryStatus = value;
                    this.Dispatcher.Invoke(() =>
                    {
                        BatteryStatus.Text = dvcBatteryStatus + "%";
                    });

                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        BatteryStatus.Text = "– –%";
                    });
                }
                ChangeBatteryIconStatus(dvcBatteryStatus);
            }
        }

        public DPBClass.BackupStatus DeviceBackupStatus { get => dvcBackupStatus; set => dvcBackupStatus = value; }

        //Color for Green or Yellow
        public bool DeviceStatusColor
        {
            // True fills StatusColor with the first brush and false with the second; RefreshUI
            // passes its combined backup-and-battery check here.
            set {
                this.Dispatcher.Invoke(() =>
                {
                    if (value)
                    {
                        StatusColor.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF6CD9A3"));
                    }
                    else
                    {
                        StatusColor.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF6921E"));
                    }
                });

            }
        }

        public string ChargingStatus { get => dvChargingStatus; set => dvChargingStatus = value; }

        string dvFWVer = "";
        public string DeviceFWVer
        {
            get => dvFWVer;
            set
            {
                dvFWVer = value;
            }

        }
        string dvChargingStatus;
        bool dvcUnlockedStatus;
        int dvcNum;

        /// <summary>
        /// False selects the first lock geometry and true the second, parsed again on every set, on
        /// the UI thread.
        /// </summary>
        public bool DeviceUnlockedStatus
        {
            get => dvcUnlockedStatus;
            set
            {
                dvcUnlockedStatus = value;

                this.Dispatcher.Invoke(() =>
                {
                    if(!dvcUnlockedStatus)
                    {
                        LockIconPath.Data = Geometry.Parse("M25.25,12.34H24a9,9,0,0,0-18,0H4.75a1,1,0,0,0-1,1v13a1,1,0,0,0,1,1h20.5a1,1,0,0,0,1-1v-13A1,1,0,0,0,25.25,12.34ZM15.9,20.93v3.41H14.1V20.93a2.75,2.75,0,1,1,1.8,0ZM8.5,12.34a6.5,6.5,0,0,1,13,0Z");
                    }
                    else
                    {
                        LockIconPath.Data = Geometry.Parse("M18,8A2,2 0 0,1 20,10V20A2,2 0 0,1 18,22H6C4.89,22 4,21.1 4,20V10A2,2 0 0,1 6,8H15V6A3,3 0 0,0 12,3A3,3 0 0,0 9,6H7A5,5 0 0,1 12,1A5,5 0 0,1 17,6V8H18M12,17A2,2 0 0,0 14,15A2,2 0 0,0 12,13A2,2 0 0,0 10,15A2,2 0 0,0 12,17Z");
                    }
                    

                });
            }
        }

        public string DeviceModel { get => deviceModel; set => deviceModel = value; }

        /// <summary>
        /// The value is stored and then mirrored into ProductNameText through Dispatcher.Invoke;
        /// DeviceUserLabel below follows the same pattern with UserLabelText.
        /// </summary>
        public string DeviceProductName
        {
            get => deviceProductName;
            set
            {
                deviceProductName = value;
                this.Dispatcher.Invoke(() =>
                {
                    ProductNameText.Text = deviceProductName;
                });
            }
        }
        public string DeviceUserLabel
        {
            get => deviceUserLabel;
            set
            {
                deviceUserLabel = value;
                this.Dispatcher.Invoke(() =>
                {
                    UserLabelText.Text = deviceUserLabel;
                });
            }
        }

        public int DeviceNum { get => dvcNum; set => dvcNum = value; }

        /// <summary>
        /// This lock is static, so all instances share it and only one LANUpgrade at a time runs
        /// the firmware-file check and path lookup.
        /// </summary>
        private static readonly object lockEntity = new object();
        //Firmware update
        private bool isUpgrading;
        public bool IsUpgrading { get => isUpgrading; set => isUpgrading = value; }
        private bool isSetting;
        public bool IsSetting { get => isSetting; set => isSetting = value; }
        bool hasPassword = false;

        delegate void SetDataDelegate(int cmd, byte[] value);

        private Action _customAction;
        /// <summary>
        /// A null assignment is ignored, so once set, the action cannot be cleared through this
        /// property; DeviceBtn_Click invokes it.
        /// </summary>
        public Action CustomAction
        {
            get => _customAction;
            set
            {
                if (value != null)
                {
                    _customAction = value;
                }
            }
        }
        private delegate void clickDelegate();


        private Dictionary<string, int> SettingsValue = new Dictionary<string, int>()
        {
            { "ENABLE", 0 },   //Record for 1st resolution is enable or not
            { "RESOLUTION", -1 },  //Record for which 1st res is chosen.
            { "BUFFERLENGTH", 1 },
            { "VIDEOLENGTH", -1 },
            { "VIDEOLOOPRECORD", -1 },
            { "VIDEOSTAMP", -1 },
            { "WARTERMARK", -1 },
            { "EIS", -1 },
            { "TIMEFORMAT" , -1 },
            { "DATEFORMAT" , -1 },
            { "IRSWITCH" , -1 },
            { "MICROPHONE" , -1 },
            { "LIGHTFREQ" , -1 },
            { "BUZZERSWITCH" , -1 },
            { "LED" , -1 },
            { "STEALTH" , 0 },
            { "BOOTANDREC" , -1 }
        };

        //created a lock object. By using lock, we can prevent the control invoking back ground thread.
        private object _refreshLock = new object();

        public ModernDialog dialog = new ModernDialog();
        System.Windows.Threading.DispatcherTimer updateTimer;
        /// <summary>
        /// The constructor only sets up the 15-second timer; the timer starts when Camera is
        /// assigned.
        /// </summary>
        public DeviceSelectInfo()
        {
            InitializeComponent();
            updateTimer = new System.Windows.Threading.DispatcherTimer();
            updateTimer.Tick += new EventHandler(OnTimedEvent);
            updateTimer.Interval = new TimeSpan(0, 0, 15);
        }
        /// <summary>
        /// As a DispatcherTimer handler this runs on the UI thread; the camera is re-fetched first
        /// so the display reflects the current object in the docking list.
        /// </summary>
        void OnTimedEvent(object sender, EventArgs e)
        {
            if (networkCamera != null)
            {
                UpdateCamera();
                RefreshUI();
            }
        }
        /// <summary>
        /// Clearing Camera through its setter also stops the timer.
        /// </summary>
        public void CleanUp()
        {
            if (Camera != null)
            {
                Camera = null;
            }
        }
        /// <summary>
        /// Copies the camera's current info into the display properties under _refreshLock, so a
        /// timer tick and another caller cannot interleave. The setters called here block on
        /// Dispatcher.Invoke, so a thread holding the lock waits for the UI thread. An exception
        /// thrown during the copy is caught and dropped, and any properties already set keep their
        /// new values.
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
                        // The serial-number text is filled from the UUID.
                        DeviceSNInfo = networkCamera.cameraInfo.uuid;

                        DeviceModel = networkCamera.cameraInfo.model;
                        DeviceProductName = networkCamera.cameraInfo.productname;
                        DeviceFWVer = networkCamera.cameraInfo.version;
                        // Charging is stored as the string "1" or "0".
                        ChargingStatus = networkCamera.cameraInfo.chargingStatus ? "1" : "0";
                        DeviceUnlockedStatus = networkCamera.cameraInfo.diskStatus;
                        HasPassword = networkCamera.cameraInfo.islock;
                        GroupNumber = networkCamera.cameraInfo.TEAMSYNC_GROUP;
                        BleTriggerHost = networkCamera.settings.BLE_TRIGGER_HOST;
                        // This goes through the battery setter, which also updates the battery
                        // icon.
                        DeviceBatteryStatusInfo = networkCamera.cameraInfo.batterylevel;
                        DeviceBackupStatus = networkCamera.cameraInfo.backupStatus;

                        // The status is green only when the backup is Finished and the battery
                        // reads exactly "100". For example, Finished with "100" is green, Finished
                        // with "95" is orange, and Copying or None is always orange.
                        bool isDeviceStateOK = true;

                        switch (DeviceBackupStatus)
                        {
                            case DPBClass.BackupStatus.Copying:
                                // While copying, the progress text comes from backupprogress and
                                // the status can never get the OK color.
                                DeviceBackupStatusInfo = networkCamera.cameraInfo.backupprogress;
                                isDeviceStateOK = false;
                                break;
                            case DPBClass.BackupStatus.Finished:
                                DeviceBackupStatusInfo = "100";
                                isDeviceStateOK &= true;
                                break;
                            case DPBClass.BackupStatus.None:
                            default:
                                DeviceBackupStatusInfo = "0";
                                isDeviceStateOK &= false;
                                break;
                        }

                        // This is a string comparison, so only the exact text "100" counts;
                        // "100.0" or " 100" would not.
                        isDeviceStateOK &= (networkCamera.cameraInfo.batterylevel == "100") ? true : false;
                        DeviceStatusColor = isDeviceStateOK;
                    }
                }
                catch (Exception)
                {
                    
                }
            }
        }

        /// <summary>
        /// Replaces networkCamera with the entry in the selected dock's DPBs that has the same
        /// uuid. If none matches, it becomes null, so RefreshUI and later ticks skip their work.
        /// </summary>
        void UpdateCamera()
        {
            if (networkCamera != null)
                networkCamera = global_var.selectDocking.DPBs.FirstOrDefault(x => x.cameraInfo.uuid == networkCamera.cameraInfo.uuid);
        }
        /// <summary>
        /// Runs whatever CustomAction holds; nothing happens if it was never set.
        /// </summary>
        private void DeviceBtn_Click(object sender, RoutedEventArgs e)
        {
            _customAction?.Invoke();
        }

        /// <summary>
        /// Builds and shows a modal unlock dialog for networkCamera, with a password box, Confirm
        /// and Cancel buttons and a forgot-password link, then acts on how the dialog closed.
        /// </summary>
        private void CreateUnlockDialog()
        {
            // The forgot-password link sets this so the code after ShowDialog can tell that exit
            // apart from a successful unlock, since both set DialogResult to true.
            bool isClickForgotPwd = false;
            #region Password Check
            PasswordEnter PWDEnter = new PasswordEnter();
            ModernDialog dialogPWDcheck = new ModernDialog
            {
                Title = DockingApp.Resources.Resources.strUnlockDevice,
                Content = PWDEnter,
                SizeToContent = SizeToContent.WidthAndHeight,
            };

            // Add custom buttons
            Button btn_OK = new Button
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)              
            };
            Button btn_Cancel = new Button
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            TextBlock txt_ForgotPwd = new TextBlock()
            {
                Text = DockingApp.Resources.Resources.strForgotPwd,
                Cursor = Cursors.Hand,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007AFF"))
            };

            // Once the camera's error count has reached the maximum, the link is shown and the
            // entry is switched to its maximum-reached state.
            if (networkCamera.cameraInfo.passwordErrorCnt >= global_var.passwordErrorMaximumTimes)
            {
                txt_ForgotPwd.Visibility = Visibility.Visible;
                btn_OK.IsEnabled = false;
                PWDEnter.ReachPasswordErrorMaximum();
            }
            else
            {
                txt_ForgotPwd.Visibility = Visibility.Collapsed;
            }

            // Confirm starts disabled in every case, and only the handler below enables it, once
            // the password has at least 8 characters; e.g. 7 characters keeps it disabled and 8
            // enables it.
            btn_OK.IsEnabled = false;

            PWDEnter.PasswordBox.PasswordChanged += (ss, ee) =>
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
            };

            txt_ForgotPwd.MouseLeftButtonUp += (ss, ee) =>
            {
                isClickForgotPwd = true;
                dialogPWDcheck.DialogResult = true;
                dialogPWDcheck.Close();
            };

            // All controls are disabled while the async check runs, so a second click cannot start
            // another check. On failure, an error count exactly equal to the maximum reveals the
            // link and keeps Confirm off. If PWDEnter reports FinishResult, the dialog closes
            // without setting DialogResult, so ShowDialog does not return true.
            btn_OK.Click += async (ss, ee) =>
            {
                txt_ForgotPwd.IsEnabled = false;
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                if (await PWDEnter.PasswordConfirmAndShowStorageDialog(networkCamera))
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
                    }
                }

            };

            btn_Cancel.Click += (ss, ee) =>
            {
                dialogPWDcheck.DialogResult = false;
                dialogPWDcheck.Close();
            };

            // Add Enter key event
            PWDEnter.PasswordBox.KeyDown += async (ss, ee) =>
            {
                // Enter acts only while Confirm is enabled, so it follows the same 8-character and
                // error-limit rules; unlike the button, it leaves the forgot-password link
                // untouched.
                if (ee.Key == Key.Enter && btn_OK.IsEnabled)
                {
                    btn_OK.IsEnabled = false;
                    btn_Cancel.IsEnabled = false;
                    if (await PWDEnter.PasswordConfirmAndShowStorageDialog(networkCamera))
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
                        }
                    }
                }

            };

            Grid grid = new Grid();
            grid.Children.Add(txt_ForgotPwd);

            dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };

            dialogPWDcheck.Grids = new Grid[] { grid };

            #endregion

            // After a confirmed close, the forgot-password path comes first. Otherwise the camera
            // is looked up again, first the dock whose DockingIP equals IPAddress and then the DPB
            // with the same UUID, so the lock icon reflects its refreshed disk status. If either
            // lookup fails, the icon is left as it was.
            if (dialogPWDcheck.ShowDialog() == true)
            {
                if (isClickForgotPwd)
                {
                    ForgotPassword.ForgotPasswordFlow(networkCamera);
                    return;
                }
                DPD6N dPD6N = AlraTia.DPD6Ns.Find(x => x.DockInfo.DockingIP == IPAddress);
                if (dPD6N != null)
                {
                    networkCamera = dPD6N.DPBs.FirstOrDefault(dpb => dpb.UUID == UUID);
                    if (networkCamera != null)
                    {
                        DeviceUnlockedStatus = networkCamera.diskStatus;
                    }
                }
            }
        }

        /// <summary>
        /// Queues FirmwareUpgrade at ContextIdle priority, so the click returns at once and the
        /// upgrade starts only after the dispatcher has finished higher-priority work.
        /// </summary>
        private void FWUpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            var updateFW = new FWUpgardeDelegate(FirmwareUpgrade);
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, updateFW);
        }

        //Force Upgrade firmware from local
        public async void FirmwareUpgrade()
        {
            
            // For a USB device, usbCamera's upgrading flag is raised across two one-second delays
            // and then cleared. For a network camera, IsUpgrading prevents a second upgrade from
            // starting while one is running, and the finally clears it even if LANUpgrade throws.
            if (isUSBDevice)
            {
                usbCamera.status.isUpgrading = true;

                await Task.Delay(1000);
                await Task.Delay(1000);

                usbCamera.status.isUpgrading = false;
            }
            else
            {
                if (IsUpgrading)
                    return;

                IsUpgrading = true;
                try
                {
                    // LANUpgrade can block for up to three minutes, so it runs on a pool thread to
                    // keep the UI responsive.
                    await Task.Factory.StartNew(() => LANUpgrade());
                }
                finally
                {
                    IsUpgrading = false;
                }
            }
        }

        /// <summary>
        /// Checks the firmware archive and resolves its path under the shared static lock,
        /// returning early if either step fails, then runs the camera's zip upgrade on a dedicated
        /// thread.
        /// </summary>
        private void LANUpgrade()
        {
            bool isUpgradeSuccessed = false;
            string fwFilePath = string.Empty;

            lock (lockEntity)
            {
                if (!FirmwareManager.IsCompressFileGood(networkCamera))
                {
                    return;
                }

                fwFilePath = FirmwareManager.GetFirmwareZipPath(networkCamera.cameraInfo.model);
                if (fwFilePath == null)
                    return;
            }

            // Invoke blocks this worker until the UI thread has set the flag.
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsUpgrading = true;
            });
            Thread upgradeThread = new Thread(new ThreadStart(() => { isUpgradeSuccessed = networkCamera.UpgradeFWByZip(fwFilePath); }));
            upgradeThread.Start();
            // Join waits at most 180000 ms, three minutes; after that the method returns and
            // clears IsUpgrading even if the upgrade thread is still running.
            upgradeThread.Join(180000);
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsUpgrading = false;
            });
        }


        /// <summary>
        /// An empty level leaves the icon unchanged. Only the exact string "100" selects the full
        /// icon, and any other value, e.g. "95", selects the charging icon; FindResource throws if
        /// a key is missing.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("WpfAnalyzers.StreamGeometry", "WPF0073:StreamGeometry does not support Commands.", Justification = "<待處理>")]
        public void ChangeBatteryIconStatus(string batterylevel)
        {

            if (batterylevel.Length == 0)
            {
                return;
            }

            if (batterylevel.Equals("100"))
            {
                batteryIcon.Data = this.FindResource("Battery_Icon_Full") as StreamGeometry;
            }
            else
            {
                batteryIcon.Data = this.FindResource("Battery_Icon_Charging") as StreamGeometry;
            }

        }

        /// <summary>
        /// The check passes straight to the camera, so networkCamera must be set.
        /// </summary>
        public bool ConfirmPassword(string pass)
        {
            return networkCamera.ConfirmPassword(pass);
        }

        /// <summary>
        /// This call blocks. It runs TurnPasswordOn on a new thread and waits up to 120000 ms (two
        /// minutes), with IsSetting raised and cleared on the UI thread around the wait. If the
        /// wait times out, IsSetting is cleared while the camera call may still be running.
        /// </summary>
        public void DoSetPassword(string pass)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsSetting = true;
            });
            Thread turnOnThread = new Thread(new ThreadStart(() => { networkCamera.TurnPasswordOn(pass); }));
            turnOnThread.Start();
            turnOnThread.Join(120000);
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsSetting = false;
            });
        }

        /// <summary>
        /// Same pattern as DoSetPassword, calling TurnPasswordOff with the same two-minute limit.
        /// </summary>
        public void DoDisablePassword(string pass)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsSetting = true;
            });
            Thread turnOnThread = new Thread(new ThreadStart(() => { networkCamera.TurnPasswordOff(pass); }));
            turnOnThread.Start();
            turnOnThread.Join(120000);
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsSetting = false;
            });
        }

        /// <summary>
        /// Same pattern as DoSetPassword, passing both the current and the new password to
        /// ChangePassword.
        /// </summary>
        public void DoChangePassword(string oriPass, string newPass)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsSetting = true;
            });
            Thread turnOnThread = new Thread(new ThreadStart(() => { networkCamera.ChangePassword(oriPass, newPass); }));
            turnOnThread.Start();
            turnOnThread.Join(120000);
            Application.Current.Dispatcher.Invoke(() =>
            {
                IsSetting = false;
            });
        }
    }
}

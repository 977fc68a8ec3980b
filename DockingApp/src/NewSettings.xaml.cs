/*
 * Drives a settings screen that lists docking units with connected cameras, then the cameras of
 * the chosen dock, and shows or withholds the settings panel according to each camera's lock
 * state. Loading fills DockCombo. Its selection rebuilds DeviceCombo and the port slots, whose
 * drawing runs on worker threads that marshal back through the dispatcher. A DeviceCombo selection
 * stores the camera in global_var and runs DiskList_SelectionChanged, which picks the Hidden, Lock
 * or Unlock UI. The chosen dock and camera live in global_var and are matched again by IP and uuid
 * after each rebuild, while static flags shared by all instances let Refresh request a full reload
 * on a later layout pass, held back while the unlock dialog is open.
 */
using DriveProBody.AlraTia;
using DockingApp.Pages.DockingConnect;
using DockingApp.Pages.FileManage;
using DockingApp.Pages.Titlelink;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DockingApp
{
    /// <summary>
    /// Interaction logic for NewSettings.xaml
    /// </summary>
    public partial class NewSettings : UserControl
    {
        /// <summary>
        /// Hosted in FrameSettingsPanel and owned by this instance, unlike the static flags below,
        /// which all instances share.
        /// </summary>
        private Pages.NewSettings.SettingPanel settingPanel = new Pages.NewSettings.SettingPanel();
        /// <summary>
        /// Set by the constructor and never cleared, so Refresh requests are ignored until some
        /// NewSettings has been constructed.
        /// </summary>
        private static bool bInitial;
        /// <summary>
        /// True while the unlock dialog is open; it holds off the layout-driven reload so the lists
        /// are not rebuilt under the dialog.
        /// </summary>
        private static bool bUnlocking;
        /// <summary>
        /// Pending-reload flag consumed by UserControl_LayoutUpdated_1, which clears it before
        /// reloading.
        /// </summary>
        private static bool bRefresh;

        public static bool Refresh
        {
            // A true value sticks only after construction: Refresh = true before any instance
            // exists leaves bRefresh false.
            set => bRefresh = value && bInitial;
        }

        public NewSettings()
        {
            InitializeComponent();

            FrameSettingsPanel.Content = settingPanel;
            Loaded += OnLoaded;
            bInitial = true;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Both lists are rebuilt from scratch; clearing DockCombo drops its selection until
            // one is set below.
            DockCombo.Items.Clear();
            DeviceCombo.Items.Clear();

            foreach (DPD6N ele in AlraTia.DPD6Ns)
            {
                if (ele.ConnectedCamerasCount > 0)
                {
                    DockCombo.Items.Add(ele);
                }
            }

            //Keep selected device and port
            if (DockCombo.Items.Count > 0)
            {
                List<DPD6N> dockingDevsList = DockCombo.Items.Cast<DPD6N>().ToList();

                if (global_var.selectDocking == null)
                {
                    global_var.selectDocking = dockingDevsList.FirstOrDefault();
                }

                // Matching by DockingIP rather than by reference keeps the user's dock even if the
                // list holds different DPD6N objects; a dock still present at the same IP is
                // reselected, otherwise index 0 is chosen.
                DPD6N firstMatchingDevice = dockingDevsList.FirstOrDefault(d => d.DockInfo.DockingIP == global_var.selectDocking.DockInfo.DockingIP);

                if (firstMatchingDevice != null)
                {
                    DockCombo.SelectedItem = firstMatchingDevice;
                }
                else
                {
                    DockCombo.SelectedIndex = 0;
                }

                Console.WriteLine(DockCombo.SelectedItem);
                DockCombo.IsEnabled = true;
            }

            else
            {
                DockCombo.SelectedIndex = -1;
                DockCombo.IsEnabled = false;
                SettingsPanel.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns a UIType value as an int: 1 (LockUI) for a locked camera, 2 (UnlockUI) for an
        /// unlocked one or when no camera is selected. A locked camera with diskStatus false gets a
        /// clickable lock icon; with diskStatus true it gets a disabled unlock icon. Both camera
        /// paths wait one second, so the HiddenUI progress state stays up at least that long.
        /// </summary>
        private async Task<int> RefreshLockButton()
        {
            if (global_var.selectCamera == null)
            {
                return 2;
            }

            Camera dpbInfo = global_var.selectCamera;

            if (dpbInfo.cameraInfo.islock == true)
            {

                if (dpbInfo.cameraInfo.diskStatus == false)
                {
                    lockBtn.IconData = Geometry.Parse(global_var.LockIconData);
                    lockBtn.IsEnabled = true;
                }
                else
                {
                    lockBtn.IconData = Geometry.Parse(global_var.UnLockIconData);
                    lockBtn.IsEnabled = false;
                }

                await Task.Delay(1000);
                return 1;
            };

            await Task.Delay(1000);
            return 2;
        }

        /// <summary>
        /// Switches to the busy HiddenUI state, gets the lock state from RefreshLockButton and
        /// applies it; the int maps by enum order (0 Hidden, 1 Lock, 2 Unlock).
        /// </summary>
        private async void DiskList_SelectionChanged()
        {
            RefreshUI(UIType.HiddenUI);
            int status = 0;

            //If not device selected, display no device.
            if (DeviceCombo.SelectedIndex < 0)
            {
                // With no camera selected, status 2 yields UnlockUI, which shows the settings
                // panel without the lock button.
                status = 2;
            }

            //Displays a device with a status.
            else
            {
                RefreshUI(UIType.HiddenUI);
                // Dispatcher.Invoke runs RefreshLockButton on the UI thread, where it touches
                // lockBtn, and hands back its Task, which is awaited for the status.
                status = await this.Dispatcher.Invoke(RefreshLockButton, DispatcherPriority.Normal);
                RefreshSelectedBorder();
            }

            //Result
            RefreshUI((UIType)status);

            // The device, video and feature refresh flags are raised after every evaluation,
            // whatever the status.
            global_var.isRefreshDeviceSettings = true;
            global_var.isRefreshVideoSettings = true;
            global_var.isRefreshFeatureSettings = true;
        }

        /// <summary>
        /// Shows a modal password dialog for the selected camera. After it closes, this either
        /// starts the forgot-password flow or reads the camera again and re-evaluates its lock
        /// state. The buttons and the link are built here and wired through lambdas that share
        /// isClickForgotPwd, dpbInfo and the dialog.
        /// </summary>
        private void lockBtn_Click(object sender, RoutedEventArgs e)
        {
            // This is critical to ensure the unlock flow is intended, otherwise all unlock settings will not be updated
            bool isClickForgotPwd = false;
            // Suppresses layout-triggered reloads until the flow ends at the bottom of this
            // method.
            bUnlocking = true;
            Camera dpbInfo = global_var.selectCamera;
            var dialogPWDcheck = new PasswordDialog();
            PasswordEnter PWDEnter = new PasswordEnter();

            dialogPWDcheck.Title = DockingApp.Resources.Resources.strUnlockDevice;
            dialogPWDcheck.Content = PWDEnter;
            dialogPWDcheck.SizeToContent = SizeToContent.WidthAndHeight;

            Button btn_OK = new Button()
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };

            Button btn_Cancel = new Button()
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };

            var txt_ForgotPwd = new TextBlock()
            {
                Text = DockingApp.Resources.Resources.strForgotPwd,
                Cursor = Cursors.Hand,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007AFF"))
            };

            // Once the stored error count has reached the maximum, the forgot-password link is
            // offered and confirmation starts blocked.
            if (dpbInfo.cameraInfo.passwordErrorCnt >= global_var.passwordErrorMaximumTimes)
            {
                txt_ForgotPwd.Visibility = Visibility.Visible;
                btn_OK.IsEnabled = false;
                PWDEnter.ReachPasswordErrorMaximum();
            }

            else
            {
                txt_ForgotPwd.Visibility = Visibility.Collapsed;
            }

            // Confirm starts disabled in every case; only the PasswordChanged handler below
            // enables it.
            btn_OK.IsEnabled = false;

            PWDEnter.PasswordBox.PasswordChanged += (ss, ee) =>
            {
                btn_Cancel.IsEnabled = true;
                // A 7-character entry keeps Confirm disabled; the 8th character enables it.
                if (PWDEnter.PasswordBox.Password.ToString().Length < 8)
                {
                    btn_OK.IsEnabled = false;
                    return;
                }
                btn_OK.IsEnabled = true;
                return;
            };

            txt_ForgotPwd.MouseLeftButtonUp += (ss, ee) =>
            {
                // Recorded so the code after ShowDialog can branch to the forgot-password flow
                // once the dialog has closed.
                isClickForgotPwd = true;
                dialogPWDcheck.DialogResult = true;
                dialogPWDcheck.Close();

                return;
            };

            btn_OK.Click += async (ss, ee) =>
            {
                // All three controls stay disabled while the asynchronous check runs, so a second
                // confirm or a cancel cannot start during it.
                txt_ForgotPwd.IsEnabled = false;
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;

                if ((await (PWDEnter.PasswordConfirmAndShowStorageDialog(dpbInfo))))
                {
                    dialogPWDcheck.DialogResult = true;
                    dialogPWDcheck.Close();
                }
                else
                {
                    // A failed attempt that brings the error count to the maximum reveals the link
                    // and blocks Confirm again.
                    if (dpbInfo.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                    {
                        txt_ForgotPwd.Visibility = Visibility.Visible;
                        btn_OK.IsEnabled = false;
                    }

                    txt_ForgotPwd.IsEnabled = true;
                    btn_Cancel.IsEnabled = true;

                    // When PWDEnter reports FinishResult, the dialog closes even though the
                    // password check returned false.
                    if (PWDEnter.FinishResult)
                    {
                        dialogPWDcheck.Close();
                    }
                }
                return;
            };

            btn_Cancel.Click += (ss, ee) =>
            {
                dialogPWDcheck.DialogResult = false;
                dialogPWDcheck.Close();
                return;
            };

            var panel = new System.Windows.Controls.Grid();
            panel.Children.Add(txt_ForgotPwd);

            dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialogPWDcheck.Grids = new Grid[] { panel };
            // Blocks until the dialog closes; everything below runs afterwards.
            dialogPWDcheck.ShowDialog();

            if (isClickForgotPwd)
            {
                Pages.NewTools.ForgotPassword.ForgotPasswordFlow(dpbInfo);
            }

            else
            {
                // Restore selectCamera after decrypt password and then toggle the settings based on if the password was wrong
                UpdateselectCamera();
                DiskList_SelectionChanged();
            }

            // Unlock flow is done
            bUnlocking = false;
            // Set directly rather than through Refresh, so the next layout pass reloads the lists
            // now that bUnlocking is false.
            bRefresh = true;
        }

        private void UpdateselectCamera()
        {
            if (global_var.selectDocking != null && global_var.selectCamera != null)
            {
                // If no camera in the selected dock has the same uuid, selectCamera becomes null,
                // and RefreshLockButton then returns 2 (UnlockUI).
                global_var.selectCamera = global_var.selectDocking.DPBs.FirstOrDefault(x => x.cameraInfo.uuid == global_var.selectCamera.cameraInfo.uuid);
            }
        }

        public delegate void ButtonDelegate();

        /// <summary>
        /// Values are cast from RefreshLockButton's int results, so their order (0, 1, 2) must stay
        /// as declared.
        /// </summary>
        private enum UIType
        {
            HiddenUI,
            LockUI,
            UnlockUI
        }

        /// <summary>
        /// HiddenUI is the busy state: progress ring on, settings and lock button hidden,
        /// DeviceCombo disabled so the camera can't change mid-check. LockUI and UnlockUI both stop
        /// the ring and show settings, differing only in the lock button's visibility.
        /// </summary>
        private void RefreshUI(UIType style)
        {
            switch (style)
            {
                case UIType.HiddenUI:
                    {
                        lockBtn.Visibility = Visibility.Hidden;
                        ProgressRing.IsActive = true;
                        StatusFrame.Visibility = Visibility.Visible;
                        SettingsPanel.Visibility = Visibility.Hidden;

                        lockBtn.IsEnabled = false;
                        DeviceCombo.IsEnabled = false;
                        SettingsPanel.IsEnabled = true;
                    }
                    break;
                case UIType.LockUI:
                    {
                        ProgressRing.IsActive = false;
                        StatusFrame.Visibility = Visibility.Hidden;
                        SettingsPanel.Visibility = Visibility.Visible;
                        lockBtn.Visibility = Visibility.Visible;

                        DeviceCombo.IsEnabled = true;
                    }
                    break;
                case UIType.UnlockUI:
                    {
                        ProgressRing.IsActive = false;
                        StatusFrame.Visibility = Visibility.Hidden;
                        SettingsPanel.Visibility = Visibility.Visible;
                        lockBtn.Visibility = Visibility.Hidden;

                        DeviceCombo.IsEnabled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows the border only on the PortInfo_ slot whose camera uuid matches the global camera.
        /// The index stays -1 when nothing is selected or matched, which collapses every border.
        /// One PortInfo_i control is expected per entry of the dock's DPBs.
        /// </summary>
        private void RefreshSelectedBorder()
        {
            DPD6N docmking = DockCombo.SelectedItem as DPD6N;
            int index = -1;

            if (global_var.selectDocking != null && global_var.selectCamera != null)
            {
                index = Array.FindIndex(docmking.DPBs, x => x.cameraInfo.uuid == global_var.selectCamera.cameraInfo.uuid);
            }

            for (int i = 0; i < docmking.DPBs.Length; i++)
            {
                DeviceSelectInfo element = DeviceInfoPanel.FindName("PortInfo_" + i) as DeviceSelectInfo;

                if (i == index)
                {
                    element.SelectedBorder.Visibility = Visibility.Visible;
                    continue;
                }

                element.SelectedBorder.Visibility = Visibility.Collapsed;
            }
        }

        private void DockCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no dock selected, all six slots show the no-device placeholder.
            if (DockCombo.SelectedIndex == -1)
            {
                for (int i = 0; i < 6; i++)
                {
                    DeviceInfoInit init = DeviceInfoPanel.FindName("Init_" + i) as DeviceInfoInit;
                    DeviceSelectInfo info = DeviceInfoPanel.FindName("PortInfo_" + i) as DeviceSelectInfo;

                    init.Visibility = Visibility.Visible;
                    init.NoDevice.Visibility = Visibility.Visible;
                    init.LoadDevice.Visibility = Visibility.Collapsed;
                    info.Visibility = Visibility.Collapsed;
                }
                return;
            }

            DPD6N docking = DockCombo.SelectedItem as DPD6N;

            if (docking == null)
            {
                return;
            }

            // The chosen dock becomes the global dock used by UpdateselectCamera and
            // RefreshSelectedBorder.
            global_var.selectDocking = docking;
            DeviceCombo.Items.Clear();

            // Loading information in UI and DeviceCombo
            for (int portIndex = 0; portIndex < docking.DPBs.Length; portIndex++)
            {
                Camera dpbInfo = docking.DPBs[portIndex];
                // Copied because a for loop's variable is shared across iterations; capturing
                // portIndex in the thread lambda could draw the wrong slot.
                int port = portIndex;
                DeviceInfoInit init = DeviceInfoPanel.FindName("Init_" + portIndex) as DeviceInfoInit;
                DeviceSelectInfo info = DeviceInfoPanel.FindName("PortInfo_" + portIndex) as DeviceSelectInfo;

                info.SelectedBorder.Visibility = Visibility.Collapsed;

                // Only cameras with settings are listed; one with settings but an empty uuid is
                // listed, yet its slot's visibility is left unchanged.
                if (dpbInfo.dicSettings != null)
                {
                    DeviceCombo.Items.Add(dpbInfo);

                    //Put data into a controller and update UI panel
                    if (string.IsNullOrEmpty(dpbInfo.cameraInfo.uuid) == false)
                    {
                        if (dpbInfo.dicSettings != null)
                        {
                            // DrawDPB runs on a background thread that does not keep the process
                            // alive, while the slot switches to its detail view right away on the
                            // UI thread.
                            new Thread(new ThreadStart(() =>
                            {
                                Thread.CurrentThread.IsBackground = true;
                                DrawDPB(docking, dpbInfo, port);
                            })).Start();

                            Thread.Sleep(10);
                            init.Visibility = Visibility.Collapsed;
                            info.Visibility = Visibility.Visible;
                        }

                        else
                        {
                            init.Visibility = Visibility.Visible;
                            init.NoDevice.Visibility = Visibility.Collapsed;
                            init.LoadDevice.Visibility = Visibility.Visible;
                            info.Visibility = Visibility.Collapsed;
                        }
                    }

                    continue;
                }

                // A port without settings shows the no-device placeholder and clears its detail
                // control.
                init.Visibility = Visibility.Visible;
                init.NoDevice.Visibility = Visibility.Visible;
                init.LoadDevice.Visibility = Visibility.Collapsed;
                info.Visibility = Visibility.Collapsed;
                info.CleanUp();
            }

            //Initial select
            if (DeviceCombo.Items.Count > 0)
            {
                List<Camera> dpbList = DeviceCombo.Items.Cast<Camera>().ToList();

                if (global_var.selectCamera == null)
                {
                    //select first
                    global_var.selectCamera = dpbList.FirstOrDefault();
                }
                ;

                //find if contains
                Camera dpb = dpbList.FirstOrDefault(d => d.UUID == global_var.selectCamera.UUID);
                if (dpb != null)
                {
                    DeviceCombo.SelectedItem = dpb;

                    int index = Array.FindIndex(docking.DPBs,
                        x => x.cameraInfo.uuid == global_var.selectCamera.cameraInfo.uuid);

                    DeviceSelectInfo element = DeviceInfoPanel.FindName("PortInfo_" + index) as DeviceSelectInfo;
                    element.SelectedBorder.Visibility = Visibility.Visible;
                }
                else
                {
                    DeviceCombo.SelectedIndex = 0;
                }

                DeviceCombo.IsEnabled = true;
            }

            else
            {
                DeviceCombo.SelectedIndex = -1;
                DeviceCombo.IsEnabled = false;
                SettingsPanel.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Stores the chosen camera globally and re-evaluates its lock state; with no selection it
        /// only raises the refresh flags.
        /// </summary>
        private void DeviceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DeviceCombo.SelectedIndex == -1)
            {
                //reset
                global_var.isRefreshDeviceSettings = true;
                global_var.isRefreshVideoSettings = true;
                global_var.isRefreshFeatureSettings = true;
                return;
            }
            global_var.selectCamera = DeviceCombo.SelectedItem as Camera;
            DiskList_SelectionChanged();

            //reset
            global_var.isRefreshDeviceSettings = true;
            global_var.isRefreshVideoSettings = true;
            global_var.isRefreshFeatureSettings = true;
        }

        /// <summary>
        /// Called from the worker threads started in DockCombo_SelectionChanged. Dispatcher.Invoke
        /// blocks the caller until the UI thread has given the PortInfo_ control the camera, the
        /// dock's IP and an action that selects this camera in DeviceCombo. Exceptions are caught
        /// and dropped, so a failure does not surface on the worker thread.
        /// </summary>
        public void DrawDPB(DPD6N docking, Camera dpbInfo, int portIndex)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    DeviceSelectInfo element = DeviceInfoPanel.FindName("PortInfo_" + portIndex) as DeviceSelectInfo;

                    if (element == null)
                    {
                        return;
                    }

                    element.Camera = dpbInfo;
                    element.IPAddress = docking.DockInfo.DockingIP;
                    element.CustomAction = new Action(() => { DeviceCombo.SelectedItem = dpbInfo; return; });
                    element.RefreshUI();
                }));
            }

            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reloads through OnLoaded on the first layout pass after a refresh request, unless
        /// unlocking is in progress.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            if (bRefresh && !bUnlocking)
            {
                // Cleared before OnLoaded, whose UI changes raise further layout passes, so each
                // request reloads only once.
                bRefresh = false;
                OnLoaded(null, null);
            }
        }
    }
}

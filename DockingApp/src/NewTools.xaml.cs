/*
 * Lists the docks that have cameras attached, lets the user pick a dock and one of its cameras,
 * and switches the tools panel to a layout that suits that camera. OnLoaded fills the dock combo
 * and selects a dock. DockCombo_SelectionChanged then fills the port tiles and the device combo,
 * and picking a device runs DiskList_SelectionChanged, which shows a spinner, gets a layout code
 * from UIRefreshIndex and passes it to RefreshUI. The chosen dock and camera are kept in
 * global_var, so a reload restores them by IP and UUID. While a camera is copying a backup, a stop
 * overlay stays up until a polling task sees the copy end and the layout is worked out again.
 */
using System;
using System.Windows.Controls;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Text;
using System.Windows.Interop;
using FirstFloor.ModernUI.Windows.Dialogs;
using DriveProBody.AlraTia;
using static DriveProBody.DPBClass;



namespace DockingApp
{
    public partial class NewTools : System.Windows.Controls.UserControl
    {
        public delegate void ButtonDelegate();

        public static bool Refresh
        {
            // A request is kept only once a NewTools has been constructed, since bInitial turns
            // true in the constructor; before that, setting true still leaves bRefresh false.
            set { bRefresh = value & bInitial; }
        }
        /// <summary>
        /// While true, LayoutUpdated holds back pending refresh requests; nothing in this class
        /// sets it.
        /// </summary>
        public static bool Executing
        {
            get { return bExecuting; }
            set { bExecuting = value; }
        }

        /// <summary>
        /// Copied from the camera's pwdremoveable flag in UIRefreshIndex; it picks Lock_UI when the
        /// firmware isn't customized.
        /// </summary>
        private bool isLock = false;
        /// <summary>
        /// Static, so it stays true once any instance has been built.
        /// </summary>
        private static bool bInitial = false;
        /// <summary>
        /// Pending reload request, consumed by the LayoutUpdated handler.
        /// </summary>
        private static bool bRefresh = false;
        private static bool bExecuting = false;
        /// <summary>
        /// This one instance is hosted in FrameToolsPanel, and RefreshUI and isEnableUI switch its
        /// four panels; it is not the ToolsPanel element that OnLoaded and
        /// DockCombo_SelectionChanged hide and show.
        /// </summary>
        private Pages.NewTools.ToolsPanel toolsPanel = new Pages.NewTools.ToolsPanel();
        /// <summary>
        /// Replaced each time the backup overlay starts, and cancelled once the copy ends to
        /// release the endless delay task.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Layout codes for RefreshUI. UIRefreshIndex also returns -1 while a backup is copying,
        /// and RefreshUI ignores that value.
        /// </summary>
        private const int HiddenUI = 0;
        private const int DPB10_Old_UI = 1;
        private const int Lock_UI = 2;
        private const int Normal_UI = 3;
        private const int Customized_UI = 4;
        public NewTools()
        {
            this.InitializeComponent();

            // The overlay starts hidden because Backup_RefreshUI only shows it when it finds it
            // hidden.
            BackupBusy.Visibility = Visibility.Hidden;
            FrameToolsPanel.Content = toolsPanel;

            this.Loaded += OnLoaded;
            // From here on the static Refresh setter accepts requests.
            bInitial = true;
        }
        /// <summary>
        /// Also run from LayoutUpdated as a reload with null arguments, which it never reads.
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Clearing both combos resets their selections to -1, so the dock selection made
                // below is always a change and rebuilds the device combo.
                DockCombo.Items.Clear();
                DeviceCombo.Items.Clear();

                foreach (var dpd6n in AlraTia.DPD6Ns)
                {
                    // Docks with no connected camera are left out of the combo.
                    if (dpd6n.ConnectedCamerasCount > 0)
                        DockCombo.Items.Add(dpd6n);
                }


                if (DockCombo.Items.Count > 0)
                {
                    var dockList = DockCombo.Items.Cast<DPD6N>().ToList();
                    // Matched by DockingIP rather than by object identity, so an equal dock held
                    // in another instance still matches; if no listed dock has that IP, the first
                    // one is selected.
                    if (global_var.selectDocking == null)
                        global_var.selectDocking = dockList.FirstOrDefault();
                    DPD6N target = dockList.FirstOrDefault(d => d.DockInfo.DockingIP == global_var.selectDocking.DockInfo.DockingIP);
                    if (target != null)
                        DockCombo.SelectedItem = target;
                    else
                        DockCombo.SelectedIndex = 0;

                    Console.WriteLine(DockCombo.SelectedItem);
                    // SelectionChanged already hooked — no need to call again
                    DockCombo.IsEnabled = true;
                }
                else
                {
                    DockCombo.SelectedIndex = -1;
                    DockCombo.IsEnabled = false;
                    ToolsPanel.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                // Failures go to App Center and Sentry at Warning level, with the message also
                // attached as Info.txt; the control is left as far as it got.
                string errorMessage = ex.Message;
                var attachment = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                Crashes.TrackError(ex, errorAttachments: attachment);
                Sentry.SentrySdk.CaptureMessage(ex.Message, configureScope =>
                {
                    configureScope.Level = Sentry.SentryLevel.Warning;

                    byte[] contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(contentBytes, "Info.txt");
                });
            }
        }

        /// <summary>
        /// async void so selection handlers can start it without waiting. It returns at its first
        /// await and finishes about a second later. Backup_RefreshUI also calls it to choose the
        /// layout again after a backup ends.
        /// </summary>
        private async void DiskList_SelectionChanged()
        {
            if (DeviceCombo.SelectedIndex < 0) return;

            global_var.selectCamera = DeviceCombo.SelectedItem as Camera;
            if (global_var.selectCamera == null)
            {
                RefreshUI(HiddenUI);
                return;
            }
            CameraInfo dpbInfo = global_var.selectCamera.cameraInfo;
            // Shows the spinner and collapses every panel while the layout is worked out.
            RefreshUI(HiddenUI);
            // A result of -1 (backup copying) makes RefreshUI return at once, which leaves the
            // stop overlay from Backup_RefreshUI on screen.
            int UIIdx = await UIRefreshIndex(dpbInfo);
            RefreshSelectedBorder();
            global_var.isRefreshResetTools = true;
            RefreshUI(UIIdx);
        }

        /// <summary>
        /// Checks run in order: old DPB10 first, which returns after only the 10 ms delay; then an
        /// active backup, customized firmware and the lock flag. Example: a camera that is not old,
        /// not copying, customized and pwdremoveable gives Customized_UI (4), because customized is
        /// tested before the lock.
        /// </summary>
        private async Task<int> UIRefreshIndex(CameraInfo dpbInfo)
        {
            var camera = dpbInfo;
            // Yields to the dispatcher once before the camera fields are read.
            await Task.Delay(10);
            int UIIdx = Normal_UI;
            try
            {
                if (camera.isOldDPB10 == true)
                    return DPB10_Old_UI;
                // Not updated for an old DPB10, which returned above.
                isLock = camera.pwdremoveable;
                if (camera.backupStatus == BackupStatus.Copying)
                {
                    // Starts the overlay without waiting for the backup, since Backup_RefreshUI
                    // returns at its first await.
                    Backup_RefreshUI(true);
                    UIIdx = -1;
                }
                else
                {
                    if (camera.isCustomizedFW == true)
                    {
                        UIIdx = Customized_UI;
                    }
                    else if (isLock == true)
                    {
                        UIIdx = Lock_UI;
                    }
                    else
                    {
                        UIIdx = Normal_UI;
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the device combo is emptied and the panels are disabled. UIIdx keeps
                // its value, which is Normal_UI unless a branch set it before the exception.
                string errorMessage = "DiskList_SelectionChanged exception.\n" + ex.Message;
                var attachment = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                Crashes.TrackError(ex, errorAttachments: attachment);
                Sentry.SentrySdk.CaptureMessage(ex.Message, configureScope =>
                {
                    configureScope.Level = Sentry.SentryLevel.Warning;

                    byte[] contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(contentBytes, "Info.txt");
                });
                DeviceCombo.Items.Clear();
                DeviceCombo.IsEnabled = false;
                toolsPanel.FWupgardPanel.IsEnabled = false;
                toolsPanel.PWDchangePanel.IsEnabled = false;
                toolsPanel.FormatPanel.IsEnabled = false;
                toolsPanel.ResetPanel.IsEnabled = false;

            }

            // Every path except the old DPB10 one waits this extra second, so the spinner stays up
            // at least that long.
            await Task.Delay(1000);
            return UIIdx;
        }


        private void DockCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (DockCombo.SelectedIndex == -1)
            {
                // No dock is selected, so each of the six port slots shows its empty-device tile.
                for (int i = 0; i < 6; i++)
                {
                    // The names are swapped in this branch: dpbPortInfo holds the Init_ tile and
                    // dpbPortInfo_Init the PortInfo_ tile.
                    var dpbPortInfo = DeviceInfoPanel.FindName("Init_" + i) as Pages.DockingConnect.DeviceInfoInit;
                    var dpbPortInfo_Init = DeviceInfoPanel.FindName("PortInfo_" + i) as Pages.DockingConnect.DeviceSelectInfo;
                    dpbPortInfo.Visibility = Visibility.Visible;
                    dpbPortInfo.NoDevice.Visibility = Visibility.Visible;
                    dpbPortInfo.LoadDevice.Visibility = Visibility.Collapsed;
                    dpbPortInfo_Init.Visibility = Visibility.Collapsed;
                }
                return;
            }

            DPD6N docking = DockCombo.SelectedItem as DPD6N;
            if (docking == null) return;
            // Stored globally so OnLoaded can select this dock again by IP after a reload.
            global_var.selectDocking = docking;

            DeviceCombo.Items.Clear();

            for (int i = 0; i < docking.DPBs.Length; i++)
            {
                Camera camera = docking.DPBs[i];
                // The thread's lambda needs its own copy, because a for loop shares i across
                // iterations and i will have moved on by the time the thread runs.
                int portIndex = i;

                var dpbPortInfo_Init = DeviceInfoPanel.FindName("Init_" + i) as Pages.DockingConnect.DeviceInfoInit;
                var dpbPortInfo = DeviceInfoPanel.FindName("PortInfo_" + i) as Pages.DockingConnect.DeviceSelectInfo;

                // reset params
                dpbPortInfo.SelectedBorder.Visibility = Visibility.Collapsed;

                // Ports whose camera has settings are listed in the device combo. The others show
                // the no-device tile and have their select tile cleaned up. A listed camera with
                // an empty uuid keeps whatever tile visibility it had before.
                if (camera.dicSettings != null)
                {
                    DeviceCombo.Items.Add(camera);

                    if (!String.IsNullOrEmpty(camera.cameraInfo.uuid))
                    {
                        if (camera.dicSettings != null)
                        {
                            // DrawDPB runs on a background thread but does its work through
                            // Dispatcher.Invoke, so the tile is filled only once the UI thread has
                            // finished this handler; it is made visible right away.
                            new Thread(() =>
                            {

                                Thread.CurrentThread.IsBackground = true;
                                DrawDPB(docking, camera, portIndex);

                            }).Start();
                            Thread.Sleep(10);
                            dpbPortInfo_Init.Visibility = Visibility.Collapsed;
                            dpbPortInfo.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            dpbPortInfo_Init.Visibility = Visibility.Visible;
                            dpbPortInfo_Init.NoDevice.Visibility = Visibility.Collapsed;
                            dpbPortInfo_Init.LoadDevice.Visibility = Visibility.Visible;
                            dpbPortInfo.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    dpbPortInfo_Init.Visibility = Visibility.Visible;
                    dpbPortInfo_Init.NoDevice.Visibility = Visibility.Visible;
                    dpbPortInfo_Init.LoadDevice.Visibility = Visibility.Collapsed;
                    dpbPortInfo.Visibility = Visibility.Collapsed;
                    dpbPortInfo.CleanUp();
                }
            }

            if (DeviceCombo.Items.Count > 0)
            {
                // Restores the saved camera by UUID if it sits on this dock, otherwise selects the
                // first one. Setting SelectedItem raises DeviceCombo_SelectionChanged, which works
                // out the layout.
                var deviceList = DeviceCombo.Items.Cast<Camera>().ToList();
                if (global_var.selectCamera == null)
                    global_var.selectCamera = deviceList.FirstOrDefault();
                Camera target = deviceList.FirstOrDefault(d => d.UUID == global_var.selectCamera.UUID);
                if (target != null)
                {
                    DeviceCombo.SelectedItem = target;

                    // border highlight
                    int targetIdx = Array.FindIndex(docking.DPBs, x => x.cameraInfo.uuid == global_var.selectCamera.cameraInfo.uuid);
                    // The port is found by cameraInfo.uuid, while the combo match above uses the
                    // UUID property.
                    var dpbPortInfo = DeviceInfoPanel.FindName("PortInfo_" + targetIdx) as Pages.DockingConnect.DeviceSelectInfo;
                    dpbPortInfo.SelectedBorder.Visibility = Visibility.Visible;
                }
                else
                    DeviceCombo.SelectedIndex = 0;
                // SelectionChanged already hooked — no need to call again
                DeviceCombo.IsEnabled = true;
                ToolsPanel.Visibility = Visibility.Visible;
                return;
            }
            // No camera on this dock has settings, so the tools are hidden and the combo is
            // disabled.
            DeviceCombo.SelectedIndex = -1;
            RefreshUI(HiddenUI);
            DeviceCombo.IsEnabled = false;
            ToolsPanel.Visibility = Visibility.Hidden;
        }




        private void DeviceCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // An index of -1 comes from clearing the combo during a rebuild, and those changes are
            // ignored.
            if (DeviceCombo.SelectedIndex < 0) return;

            global_var.selectCamera = DeviceCombo.SelectedItem as Camera;
            // Not awaited, so the two Refresh flags below are set before the new layout is
            // applied.
            DiskList_SelectionChanged();

            Pages.NewTools.NewFWUpgrade.Refresh = true;
            Pages.NewSettings.NewPwdSettings.Refresh = true;
        }

        /// <summary>
        /// Can be called from any thread. It fills the PortInfo_ tile for portIndex with the camera
        /// and the dock's IP, and sets the tile's CustomAction to select that camera in the device
        /// combo, which then takes the same path as picking it from the list. Exceptions are only
        /// written to debug output.
        /// </summary>
        public void DrawDPB(DPD6N docking, Camera dpbInfo, int portIndex)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var dpbInfoControl = DeviceInfoPanel.FindName("PortInfo_" + portIndex) as Pages.DockingConnect.DeviceSelectInfo;
                    if (dpbInfoControl == null) return;

                    dpbInfoControl.Camera = dpbInfo;
                    dpbInfoControl.IPAddress = docking.DockInfo.DockingIP;
                    dpbInfoControl.CustomAction = () =>
                    {
                        DeviceCombo.SelectedItem = dpbInfo;
                    };
                    dpbInfoControl.RefreshUI();
                });
            }
            catch (Exception ex)
            {
                // 确保在Debug模式下你可以看到这个异常被捕获到了
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// LayoutUpdated fires on every layout pass, so the enabled state is applied again and
        /// again. While a tool is busy or no device is listed, everything is disabled; otherwise
        /// all four panels are enabled, whatever IsEnabled values RefreshUI set for the current
        /// style.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            if (global_var.isDPBToolBusy || DeviceCombo.Items.Count == 0)
                isEnableUI(false);
            else
                isEnableUI(true);

            if (bRefresh && !bExecuting)
            {
                // Cleared before OnLoaded runs because the reload changes layout and raises this
                // handler again. A request made while Executing is true waits for a later pass
                // after it turns false.
                bRefresh = false;
                OnLoaded(null, null);
            }
        }

        /// <summary>
        /// Switches the device combo and all four tool panels together.
        /// </summary>
        private void isEnableUI(bool isEnable)
        {
            if (isEnable)
            {
                DeviceCombo.IsEnabled = true;
                toolsPanel.FWupgardPanel.IsEnabled = true;
                toolsPanel.PWDchangePanel.IsEnabled = true;
                toolsPanel.FormatPanel.IsEnabled = true;
                toolsPanel.ResetPanel.IsEnabled = true;
            }
            else
            {
                DeviceCombo.IsEnabled = false;
                toolsPanel.FWupgardPanel.IsEnabled = false;
                toolsPanel.PWDchangePanel.IsEnabled = false;
                toolsPanel.FormatPanel.IsEnabled = false;
                toolsPanel.ResetPanel.IsEnabled = false;
            }
        }

        /// <summary>
        /// Negative codes return before the last line, so the backup overlay stays up. Every other
        /// code, including one that matches no case, ends by hiding it.
        /// </summary>
        private void RefreshUI(int style)
        {
            if (style < 0)
                return;

            switch (style)
            {
                // Spinner and status frame on, every tool panel collapsed, and the device combo
                // locked until a real layout follows.
                case HiddenUI:    // Initializing 
                    ProgressRing.IsActive = true;
                    // has no device hide the device list and tools panel
                    StatusFrame.Visibility = Visibility.Visible;
                    toolsPanel.Visibility = Visibility.Hidden;
                    BackupBusy.Visibility = Visibility.Hidden;
                    DeviceCombo.IsEnabled = false;
                    toolsPanel.IsEnabled = false;

                    toolsPanel.FWupgardPanel.Visibility = Visibility.Collapsed;
                    toolsPanel.PWDchangePanel.Visibility = Visibility.Collapsed;
                    toolsPanel.FormatPanel.Visibility = Visibility.Collapsed;
                    toolsPanel.ResetPanel.Visibility = Visibility.Collapsed;

                    break;
                case Normal_UI: // Normal
                    ProgressRing.IsActive = false;
                    StatusFrame.Visibility = Visibility.Hidden;
                    toolsPanel.Visibility = Visibility.Visible;
                    DeviceCombo.IsEnabled = true;
                    toolsPanel.IsEnabled = true;
                    toolsPanel.FWupgardPanel.IsEnabled = true;
                    // The password panel is both disabled and collapsed in this layout.
                    toolsPanel.PWDchangePanel.IsEnabled = false;
                    toolsPanel.FormatPanel.IsEnabled = true;
                    toolsPanel.ResetPanel.IsEnabled = true;

                    toolsPanel.FWupgardPanel.Visibility = Visibility.Visible;
                    toolsPanel.PWDchangePanel.Visibility = Visibility.Collapsed;
                    toolsPanel.FormatPanel.Visibility = Visibility.Visible;
                    toolsPanel.ResetPanel.Visibility = Visibility.Visible;

                    // Three visible panels use these heights. Lock_UI also shows the password
                    // panel and uses smaller ones (86, 86 and 142 instead of 105, 105 and 182).
                    toolsPanel.FWupgardPanel.Height = 105;
                    toolsPanel.FormatPanel.Height = 105;
                    toolsPanel.ResetPanel.Height = 182;

                    break;
                case Lock_UI: // DPB v1.1 (lock)
                    ProgressRing.IsActive = false;
                    StatusFrame.Visibility = Visibility.Hidden;
                    toolsPanel.Visibility = Visibility.Visible;
                    DeviceCombo.IsEnabled = true;
                    toolsPanel.IsEnabled = true;
                    toolsPanel.FWupgardPanel.IsEnabled = true;
                    toolsPanel.PWDchangePanel.IsEnabled = true;
                    toolsPanel.FormatPanel.IsEnabled = true;
                    toolsPanel.ResetPanel.IsEnabled = true;

                    toolsPanel.FWupgardPanel.Visibility = Visibility.Visible;
                    toolsPanel.PWDchangePanel.Visibility = Visibility.Visible;
                    toolsPanel.FormatPanel.Visibility = Visibility.Visible;
                    toolsPanel.ResetPanel.Visibility = Visibility.Visible;

                    toolsPanel.FWupgardPanel.Height = 86;
                    toolsPanel.FormatPanel.Height = 86;
                    toolsPanel.ResetPanel.Height = 142;

                    break;
                // Only firmware upgrade is offered; the other three panels are collapsed and
                // disabled.
                case DPB10_Old_UI: // DPB v1.0 (lock)
                    ProgressRing.IsActive = false;
                    StatusFrame.Visibility = Visibility.Hidden;
                    toolsPanel.Visibility = Visibility.Visible;
                    toolsPanel.IsEnabled = true;
                    toolsPanel.FWupgardPanel.IsEnabled = true;
                    toolsPanel.PWDchangePanel.IsEnabled = false;
                    toolsPanel.FormatPanel.IsEnabled = false;
                    toolsPanel.ResetPanel.IsEnabled = false;

                    toolsPanel.FWupgardPanel.Visibility = Visibility.Visible;
                    toolsPanel.PWDchangePanel.Visibility = Visibility.Collapsed;
                    toolsPanel.FormatPanel.Visibility = Visibility.Collapsed;
                    toolsPanel.ResetPanel.Visibility = Visibility.Collapsed;

                    DeviceCombo.IsEnabled = true;

                    break;
                // Sets no heights, so the panels keep those of the last layout that set them; the
                // firmware panel is collapsed.
                case Customized_UI: // Customized
                    ProgressRing.IsActive = false;
                    StatusFrame.Visibility = Visibility.Hidden;
                    toolsPanel.Visibility = Visibility.Visible;
                    DeviceCombo.IsEnabled = true;
                    toolsPanel.IsEnabled = true;
                    toolsPanel.FWupgardPanel.IsEnabled = true;
                    toolsPanel.PWDchangePanel.IsEnabled = true;
                    toolsPanel.FormatPanel.IsEnabled = true;
                    toolsPanel.ResetPanel.IsEnabled = true;

                    toolsPanel.FWupgardPanel.Visibility = Visibility.Collapsed;
                    toolsPanel.PWDchangePanel.Visibility = Visibility.Visible;
                    toolsPanel.FormatPanel.Visibility = Visibility.Visible;
                    toolsPanel.ResetPanel.Visibility = Visibility.Visible;

                    break;
            }

            BackupBusy.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Called with true while the overlay is hidden, it shows the stop overlay and waits, with
        /// no time limit, for checkStop to see the copy end. It then cancels cts and calls itself
        /// with false, which hides the overlay and reruns DiskList_SelectionChanged. A call that
        /// finds the overlay already in the requested state does nothing.
        /// </summary>
        private async void Backup_RefreshUI(bool isBusy)
        {

            if (isBusy == true && BackupBusy.Visibility == Visibility.Hidden)
            {
                ProgressRing.IsActive = false;
                StatusFrame.Visibility = Visibility.Hidden;

                var stop = new Pages.DPBTools.StopBackup();
                stop.HorizontalAlignment = HorizontalAlignment.Center;
                stop.VerticalAlignment = VerticalAlignment.Center;

                BackupBusy.Children.Clear();
                BackupBusy.Children.Add(stop);
                BackupBusy.Visibility = Visibility.Visible;



                // A fresh source is needed because a cancelled one can't be reset, and the delay
                // below must start uncancelled.
                cts = new CancellationTokenSource();
                // Create a task to wait for ReplyAck to become false
                Task WaitTask = checkStop(cts);
                // Create a timeout task
                Task timeoutTask = Task.Delay(-1, cts.Token);                    // no time limited  

                // Wait for either the task to complete or the timeout
                if (await Task.WhenAny(WaitTask, timeoutTask) == WaitTask)
                {
                    // Cancelling ends the Task.Delay(-1), which would otherwise never complete.
                    cts.Cancel();
                    // Task completed within timeout
                    Backup_RefreshUI(false);
                }
            }
            else if (isBusy == false && BackupBusy.Visibility == Visibility.Visible)
            {
                // Hiding first lets a later true call show the overlay again.
                BackupBusy.Visibility = Visibility.Hidden;
                DiskList_SelectionChanged();
            }
        }

        /// <summary>
        /// Shows the selection border only on the port whose camera matches the selected camera's
        /// uuid; with no match every border is collapsed. It needs global_var.selectCamera to be
        /// non-null.
        /// </summary>
        private void RefreshSelectedBorder()
        {
            DPD6N docking = DockCombo.SelectedItem as DPD6N;
            if (docking == null) return;
            int targetIdx = Array.FindIndex(docking.DPBs, x => x.cameraInfo.uuid == global_var.selectCamera.cameraInfo.uuid);

            for (int i = 0; i < docking.DPBs.Length; i++)
            {
                var dpbPortInfo = DeviceInfoPanel.FindName("PortInfo_" + i) as Pages.DockingConnect.DeviceSelectInfo;

                if (i == targetIdx)
                    dpbPortInfo.SelectedBorder.Visibility = Visibility.Visible;
                else
                    dpbPortInfo.SelectedBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Follows the cameraInfo of the camera selected when it starts, so a later selection
        /// change doesn't change which backup it watches. It checks every 500 ms.
        /// </summary>
        private async Task checkStop(CancellationTokenSource cts)
        {
            var camera = global_var.selectCamera.cameraInfo;
            while (true)
            {
                // If cancellation was requested elsewhere, the method returns. When the backup
                // stops it returns without cancelling, so the caller sees this task finish first.
                if (cts.IsCancellationRequested == true)
                {
                    return;
                }
                if (camera.backupStatus != BackupStatus.Copying)
                {
                    break;
                }
                await Task.Delay(500);
            }
        }
    }
}

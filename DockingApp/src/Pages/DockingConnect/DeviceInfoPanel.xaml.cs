/*
 * A WPF panel that shows one dock's host name and IP address and offers three actions: a settings
 * dialog, a firmware upgrade for the cameras on the dock's ports, and removal of the dock. The
 * SetDemo setter switches between a demo layout and a normal layout, and it reads setAdminBtn to
 * decide which admin buttons to show, so SetAdminBtn must be assigned before SetDemo. The upgrade
 * handler walks Dock.DPBs and looks up a matching PortInfo_i control for each port. Removal first
 * asks for confirmation, then disconnects the dock, drops it from Helper.dockingList and saves
 * that list to file.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.AppCenter.Crashes;
using DockingApp.Pages.NewTools;
using DriveProBody.AlraTia;
using static DriveProBody.DPBClass;

namespace DockingApp.Pages.DockingConnect
{
    /// <summary>
    /// DeviceInfoPanel.xaml 的互動邏輯
    /// </summary>
    public partial class DeviceInfoPanel : UserControl
    {
        /// <summary>
        /// Once set, this dock also supplies the value that the DockName getter returns.
        /// </summary>
        private DriveProBody.AlraTia.DPD6N dock;
        private string dockIP = "";
        private bool setDemo;
        /// <summary>
        /// Starts as true and is read only inside the SetDemo setter, so a change takes effect on
        /// the next SetDemo assignment.
        /// </summary>
        private bool setAdminBtn = true;
        private string dockName = "";
        /// <summary>
        /// Replaced with a new dialog on each settings click, so it refers to the most recently
        /// opened settings dialog.
        /// </summary>
        public ModernDialog dialog = new ModernDialog();

        public DeviceInfoPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Get or set Is display demo panel
        /// Set true -> Panel back ground transparent, and set visibility 
        ///              demo panel : visible
        ///              Setting button, host name, divider : hidden
        ///              remove button : visible for admin, otherwise hidden
        /// Set false -> Panel back ground white, and set visibility 
        ///              demo panel : hidden
        ///              Setting button : visible for admin, otherwise hidden
        /// </summary>
        public bool SetDemo
        {
            get { return setDemo; }

            set
            {
                setDemo = value;
                // The demo branch hides HostName and Divider, but the normal branch does not touch
                // them or RemoveDockBtn, so those keep whatever visibility they had before.
                if (setDemo)
                {
                    PanelBorder.Background = System.Windows.Media.Brushes.Transparent;
                    DemoPanel.Visibility = Visibility.Visible;
                    DockSettings.Visibility = Visibility.Hidden;
                    HostName.Visibility = Visibility.Hidden;
                    Divider.Visibility = Visibility.Hidden;
                    if (setAdminBtn)
                        RemoveDockBtn.Visibility = Visibility.Visible;
                    else
                        RemoveDockBtn.Visibility = Visibility.Hidden;
                }
                else
                {
                    PanelBorder.Background = System.Windows.Media.Brushes.White;
                    DemoPanel.Visibility = Visibility.Hidden;
                    if (setAdminBtn)
                        DockSettings.Visibility = Visibility.Visible;
                    else
                        DockSettings.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Set admin button to visibility if set: True
        /// </summary>
        public bool SetAdminBtn
        {
            get { return setAdminBtn; }

            set
            {
                // Only stores the flag; no visibility changes here until SetDemo is set again.
                setAdminBtn = value;
            }
        }

        /// <summary>
        /// Set IP address to display ,if set
        /// </summary>
        public string DockIP
        {
            get { return dockIP; }

            set
            {
                dockIP = value;
                // Keeps the displayed IP text in step with the stored value.
                IPAddress.Text = dockIP;
            }
        }

        /// <summary>
        /// Set Dock device to display ,if set
        /// </summary>
        public DriveProBody.AlraTia.DPD6N Dock
        {
            get { return dock; }

            set
            {
                // Assigning a dock does not refresh any displayed text.
                dock = value;
            }
        }

        /// <summary>
        /// Set Docking host name to display ,if set
        /// </summary>
        public string DockName
        {
            get
            {
                // With a dock assigned, the dock's own host name wins over any name given through
                // the setter, even though HostName shows the setter's value.
                if (dock != null)
                    return dock.DockInfo.DockHostName;

                return dockName;
            }

            set
            {
                dockName = value;
                // Only the setter writes HostName.Text, so this label shows the last value
                // assigned here.
                HostName.Text = dockName;
            }
        }

        /// <summary>
        /// Dock device setting button event
        /// </summary>
        private void DockSettings_Click(object sender, RoutedEventArgs e)
        {
            dialog = new ModernDialog();

            // The tab receives both the dock and this panel.
            DockingInfoTab Tab = new DockingInfoTab(Dock, this);

            dialog.Content = Tab;

            dialog.Title = DockingApp.Resources.Resources.strDockingInfo;

            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            // The close button is styled by deriving from the PawButton resource found from this
            // control.
            Button btn_OK = new Button()
            {
                Content = DockingApp.Resources.Resources.strClose,
                Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style),
                IsEnabled = true
            };

            dialog.Buttons = new Button[] { btn_OK };
            btn_OK.Click += (ss, ee) =>
            {
                dialog.Close();
            };
            // ShowDialog blocks until the close button or the window closes the dialog.
            dialog.ShowDialog();
        }

        /// <summary>
        /// Button DPB firmware upgrade event
        /// </summary>
        private void DPBUpgrade_Click(object sender, RoutedEventArgs e)
        {
            /* disable system button to avoid double click */
            DPBUpgrade.IsEnabled = false;
            bool IsNeedUpdate = false;
            int lockCount = 0;
            int backupCount = 0;
            // Counts ports held back from upgrading, once per port even when a port is both locked
            // and copying.
            int notLockCount = 0;

            if (Dock == null)
                return;

            // The index i also picks the DeviceInfo control for the port, so port order must match
            // the PortInfo_ names in the XAML.
            for (int i = 0; i < Dock.DPBs.Length; i++)
            {
                if (Dock.DPBs[i].cameraInfo != null)
                {
                    // Ports without a camera uuid or without settings are skipped and are not
                    // counted as needing an update.
                    if (!string.IsNullOrEmpty(Dock.DPBs[i].cameraInfo.uuid) && Dock.DPBs[i].dicSettings != null)
                    {
                        // For example, i = 2 looks up the element named "PortInfo_2"; the model
                        // and version then come from that control's Camera rather than from the
                        // DPB entry.
                        DeviceInfo DevInfo = FindName("PortInfo_" + i.ToString()) as DeviceInfo;
                        DriveProBody.AlraTia.Camera camera = DevInfo.Camera;
                        FirmwareManager.VersionInfo versionInfo;
                        // Camera models with no entry in the firmware table are skipped silently.
                        if (FirmwareManager.ModelFWDataDic.TryGetValue(camera.Model, out versionInfo))
                        {
                            // A true result marks the port as needing an update, whether or not it
                            // can be upgraded right now.
                            if (FirmwareManager.UpdateVersionCompare(versionInfo.version, camera.Version))
                            {
                                IsNeedUpdate = true;
                                // Example: a port that is locked and also copying gives lockCount
                                // 1, backupCount 1 and notLockCount 1, and it is not upgraded.
                                if (Dock.DPBs[i].IsLock || Dock.DPBs[i].backupStatus == BackupStatus.Copying)
                                {
                                    if (Dock.DPBs[i].IsLock)
                                        lockCount++;

                                    if (Dock.DPBs[i].backupStatus == BackupStatus.Copying)
                                        backupCount++;

                                    notLockCount++;
                                }
                                else
                                    DevInfo.FirmwareUpgrade();
                            }
                        }
                    }
                }
            }

            // No port needed an update, so the button is re-enabled and a warning is shown.
            if (IsNeedUpdate == false)
            {
                DPBUpgrade.IsEnabled = true;
                ModernDialog dialog = GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strUpgrade, GeneralDialog.ResultStatus.Warning, DockingApp.Resources.Resources.MsgNoNeedUpdate);
                dialog.ShowDialog();
                return;
            }

            /* if have any unsupport update message */
            if (notLockCount > 0)
            {
                // The button is enabled again when some cameras were held back, so the user can
                // retry once they are unlocked or done backing up.
                DPBUpgrade.IsEnabled = true;
                string msg = string.Empty;
                // Each held-back port raised lockCount or backupCount, so one of these three
                // branches always sets msg.
                if (lockCount > 0 && backupCount > 0)
                    msg = DockingApp.Resources.Resources.MsgBackupLockNotAllowUpdate;
                else if (lockCount > 0 && backupCount == 0)
                    msg = DockingApp.Resources.Resources.strUpgradeTip;
                else if (lockCount == 0 && backupCount > 0)
                    msg = DockingApp.Resources.Resources.MsgBackupNotAllowUpdate;

                // Shown only when some ports were held back; if every port needing an update was
                // started, no dialog appears here and the button stays disabled.
                ModernDialog dialog = GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strUpgrade, GeneralDialog.ResultStatus.Warning, msg);
                dialog.ShowDialog();
            }
        }

        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Remove Dock member button event
        /// </summary>
        private void RemoveDockBtn_Click(object sender, RoutedEventArgs e)
        {
            // Written by the confirm handler and read after ShowDialog returns.
            bool result = false;
            ModernDialog dialog = new ModernDialog();
            MsgDialog MsgTab = new MsgDialog();
            // Adds two spaces after a non-empty name, so the text reads "Dock-A  IP:" followed by
            // the IP, or just "IP:" and the IP when there is no name.
            string name = string.IsNullOrEmpty(DockName) ? string.Empty : DockName + "  ";
            MsgTab.MsgText.Text = DockingApp.Resources.Resources.msgAskRemoveDock + "\n" + name + "IP:" + DockIP;

            dialog.Title = DockingApp.Resources.Resources.str_Message;

            dialog.SizeToContent = SizeToContent.WidthAndHeight;

            dialog.Content = MsgTab;

            Button btn_OK = new Button()
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style)
            };

            Button btn_Cancel = new Button()
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style)
            };

            // The handler has no await, so the removal runs on the UI thread before DialogResult
            // is set.
            btn_OK.Click += async (ss, ee) =>
            {
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                MsgTab.MsgText.Text = DockingApp.Resources.Resources.Msg_Wait;
                MsgTab.waitingButton_Click();

                result = RemoveDockingInfoMember(DockIP);
                // Setting DialogResult to true closes the modal dialog and makes ShowDialog return
                // true.
                dialog.DialogResult = true;

            };

            btn_Cancel.Click += (ss, ee) =>
            {
                // Setting DialogResult already closes the dialog; ShowDialog then returns false
                // and no result dialog appears.
                dialog.DialogResult = false;
                dialog.Close();
            };

            dialog.Buttons = new Button[] { btn_OK, btn_Cancel };

            // Only the confirm path gets here; closing from the title bar gives a non-true result
            // and skips the result dialog.
            if (dialog.ShowDialog() == true)
            {
                ModernDialog ResultDialog = new ModernDialog();

                Button btn_OK_ResultDialog = new Button()
                {
                    Content = DockingApp.Resources.Resources.strConfirm,
                    Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style)
                };

                ResultDialog.Buttons = new Button[] { btn_OK_ResultDialog };

                ResultDialog.Title = DockingApp.Resources.Resources.str_Message;
                MsgDialog MsgTab_ResultDialog = new MsgDialog();
                // Starts as the failure text and is replaced with the success text below when
                // result is true.
                MsgTab_ResultDialog.MsgText.Text = DockingApp.Resources.Resources.strFail;
                MsgTab_ResultDialog.setResultIcon(result);
                MsgTab_ResultDialog.finishButton_Click();
                ResultDialog.Content = MsgTab_ResultDialog;

                ResultDialog.SizeToContent = SizeToContent.WidthAndHeight;

                btn_OK_ResultDialog.Click += (ss, ee) =>
                {
                    ResultDialog.Close();
                };

                if (result == true)
                {
                    MsgTab_ResultDialog.MsgText.Text = DockingApp.Resources.Resources.strSuccess;
                    // The docking list is saved to file only after a successful removal.
                    Helper.SaveDockingListToFile(global_var.DockingListFile);
                }

                ResultDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Remove Dock member function
        /// </summary>
        /// <param name="IPAddr"></param>
        /// <returns></returns>
        private bool RemoveDockingInfoMember(string IPAddr)
        {
            bool result;
            // Searches the currently known docks for the first one with this IP.
            var ret = DriveProBody.AlraTia.AlraTia.DPD6Ns.FirstOrDefault(x => x.DockInfo.DockingIP == IPAddr);
            // If no known dock has this IP, DisConnect is never called and the entry is still
            // removed; if one does, DisConnect must return true.
            if (ret == null || DriveProBody.AlraTia.AlraTia.DisConnect(IPAddr) == true)
            {
                // Removes every list entry with this IP, duplicates included, and returns true
                // even when nothing matched.
                Helper.dockingList.RemoveAll(d => d.IP == IPAddr);
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }
    }
}

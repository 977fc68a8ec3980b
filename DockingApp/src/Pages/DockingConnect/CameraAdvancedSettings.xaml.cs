/*
 * Backs the camera's advanced-settings panel, where the user edits the user label, the team-sync
 * group and BLE trigger host, sets or changes the password, assigns an ID, and starts a firmware
 * upgrade. The constructor takes the camera and device info from CameraInfoTab's static
 * properties, so that tab must be constructed first. The click handlers disable the panel and the
 * dialog's Close button, run the camera calls off the UI thread, and then re-enable everything or
 * show an error dialog. DPBClass.TryGetDeviceCmd decides whether the BLE-trigger-host option
 * applies to a given model and version.
 */
using System;
using System.Linq;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using DockingApp.Resources;
using DriveProBody;
using DriveProBody.AlraTia;
using FirstFloor.ModernUI.Windows.Controls;
using LibVLCSharp.Shared;
using static DriveProBody.DPBClass;

namespace DockingApp.Pages.DockingConnect
{
    /// <summary>
    /// CameraAdvancedSettings.xaml 的互動邏輯
    /// </summary>
    public partial class CameraAdvancedSettings : System.Windows.Controls.UserControl
    {
        private Camera networkCamera;
        private static object lockEntity = new object();
        private DeviceInfo deviceInfo;
        public Camera CurrCamera
        {
            get { return networkCamera; }
            set
            {
                networkCamera = value;
                // Assigning a camera refreshes only the firmware version and update button; the
                // other controls keep the values InitUI set.
                UpdateDialogContent();
            }
        }
        public CameraAdvancedSettings()
        {
            InitializeComponent();
            // Uses the field rather than CurrCamera so the setter's refresh doesn't run before
            // InitUI.
            this.networkCamera = CameraInfoTab.InfoTabCamera;
            this.deviceInfo = CameraInfoTab.InfoTabDeviceInfo;
            UserLabelContent.MaxLength = 20;
            InitUI();
        }

        private void ConfigHostCheckBox()
        {
            int channel = 0;
            string DPBItem = string.Concat("DPB_", EnumSettings.BLE_TRIGGER_HOST);
            // This product always hides the host checkbox, even when its command table has the
            // host entry.
            if (CurrCamera.ProductName == "DPB40A")
            {
                SetHostCBox.Visibility = Visibility.Hidden;
                return;
            }
            // Shows the checkbox only when the model and version have a command for the BLE
            // trigger host setting.
            if (DPBClass.TryGetDeviceCmd(CurrCamera.Model, CurrCamera.Version, DPBItem, out channel) == false)
            {
                SetHostCBox.Visibility = Visibility.Hidden;
            }
            else
            {
                SetHostCBox.Visibility = Visibility.Visible;
            }
        }
        private void InitUI()
        {
            UserLabelContent.Text = networkCamera.UserLabel;
            FWVer.Text = networkCamera.Version;
            ConfigHostCheckBox();
            // Index 0 is the no-group choice, so the host checkbox is hidden even if
            // ConfigHostCheckBox just showed it.
            Groupnumber.SelectedIndex = networkCamera.TeamSyncGroup;
            SetHostCBox.IsChecked = networkCamera.settings.BLE_TRIGGER_HOST == 1;
            if (Groupnumber.SelectedIndex == 0)
            {
                SetHostCBox.Visibility = Visibility.Hidden;
            }
            FirmwareManager.VersionInfo value;
            // If the model has no firmware entry, FWUpdateBtn keeps its XAML visibility.
            if (FirmwareManager.ModelFWDataDic.TryGetValue(networkCamera.Model, out value))
            {
                if (FirmwareManager.UpdateVersionCompare(value.version, networkCamera.Version))
                {
                    FWUpdateBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    FWUpdateBtn.Visibility = Visibility.Hidden;
                }
            }
        }

        private void SetHostOnCheck(object sender, RoutedEventArgs e)
        {
            SetGroupNumber.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs in order: BLE trigger host (only if the device supports it), a 1 s pause, then team
        /// sync on or off, another pause, then the group number. For number 2 that means: host per
        /// the checkbox, team sync ENABLE, group 2. For number 0 the host is forced off and the
        /// checkbox cleared, team sync is disabled and group 0 is written. The group is set only if
        /// the preceding team-sync call succeeded.
        /// </summary>
        async Task<bool> SetTeamGroupNumber(int number)
        {
            bool bRt = true;
            EnumSettings DPBItem = EnumSettings.BLE_TRIGGER_HOST;
            string key = "DPB_" + DPBItem;
            int channel = 0;

            if (DPBClass.TryGetDeviceCmd(CurrCamera.Model, CurrCamera.Version, key, out channel) == false)
            {
                bRt = false;
            }
            else
            {
                if (SetHostCBox.IsChecked == true)
                {
                    bRt &= await Task.Factory.StartNew(() =>
                            networkCamera.SetBLETriggerHost(IsEnableStatement.ENABLE)
                    );
                }
                else
                {
                    bRt &= await Task.Factory.StartNew(() =>
                        networkCamera.SetBLETriggerHost(IsEnableStatement.DISABLE)
                    );
                }
            }
            await Task.Delay(1000);
            if (number > 0)
            {
                // Plain assignment, so the host result from above does not carry into the returned
                // value.
                bRt = await Task.Factory.StartNew(() =>
                        networkCamera.SetTeamSync(IsEnableStatement.ENABLE)
                );
                await Task.Delay(1000);
                if (bRt)
                {
                    bRt &= await Task.Factory.StartNew(() =>
                            networkCamera.SetTeamSyncGroup(number)
                    );
                }
            }
            else
            {
                if (DPBClass.TryGetDeviceCmd(CurrCamera.Model, CurrCamera.Version, key, out channel))
                {
                    SetHostCBox.IsChecked = false;
                    bRt = await Task.Factory.StartNew(() =>
                        networkCamera.SetBLETriggerHost(IsEnableStatement.DISABLE)
                    );
                }
                bRt = await Task.Factory.StartNew(() =>
                        networkCamera.SetTeamSync(IsEnableStatement.DISABLE)
                );
                await Task.Delay(1000);
                if (bRt)
                {
                    bRt &= await Task.Factory.StartNew(() =>
                            networkCamera.SetTeamSyncGroup(number)
                    );
                }
            }


            return bRt;
        }

        /// <summary>
        /// Blocks the caller for up to 120 s while the password call runs on its own thread.
        /// IsSetting is set on the UI thread before and cleared after, even if the thread is still
        /// running when the wait times out.
        /// </summary>
        public void DoSetPassword(string pass)
        {
            Application.Current.Dispatcher.Invoke(() => {
                deviceInfo.IsSetting = true;
            });
            Thread setThread = new Thread(() => {
                networkCamera.TurnPasswordOn(pass);
            });
            setThread.Start();
            setThread.Join(120000);

            Application.Current.Dispatcher.Invoke(() => {
                deviceInfo.IsSetting = false;
            });
        }

        public void DoChangePassword(string oriPass, string newPass)
        {
            Application.Current.Dispatcher.Invoke(() => {
                deviceInfo.IsSetting = true;
            });
            Thread setThread = new Thread(() => {
                networkCamera.ChangePassword(oriPass, newPass);
            });
            setThread.Start();
            setThread.Join(120000);

            Application.Current.Dispatcher.Invoke(() => {
                deviceInfo.IsSetting = false;
            });
        }

        /// <summary>
        /// Tries the HTTP variant first and falls back to the other call when it returns false, for
        /// both the user ID and FindDevice. The returned value is only the result of
        /// FindDeviceByHTTP; the fallback results are discarded.
        /// </summary>
        public async Task<bool> DoAssignID(string identifyNum)
        {
            bool bRt = false;
            bRt = await Task.Factory.StartNew(() =>
                networkCamera.SetMetaDataUserIDByHTTP(identifyNum)
            );
            if (bRt == false)
            {
                await Task.Factory.StartNew(() =>
                    networkCamera.SetMetaDataUserID(identifyNum)
                );
            }
            bRt = await Task.Factory.StartNew(() =>
                networkCamera.FindDeviceByHTTP()
            );
            if (bRt == false)
            {
                await Task.Factory.StartNew(() =>
                    networkCamera.FindDevice()
                );
            }
            return bRt;
        }

        private void UpdateDialogContent()
        {
            FWVer.Text = networkCamera.Version;
            FirmwareManager.VersionInfo value;
            if (FirmwareManager.ModelFWDataDic.TryGetValue(networkCamera.Model, out value))
            {
                if (FirmwareManager.UpdateVersionCompare(value.version, networkCamera.Version))
                {
                    FWUpdateBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    FWUpdateBtn.Visibility = Visibility.Hidden;
                }
            }
        }

        private async void SetTeamSyncOnClick(object sender, RoutedEventArgs e)
        {
            // Finds the Close button by its localized caption and disables it so the dialog can't
            // be closed mid-write. First throws if no button carries that caption.
            System.Windows.Controls.Button closeButton = deviceInfo.dialog.Buttons.First(x => x.Content.ToString() == DockingApp.Resources.Resources.strClose);
            closeButton.IsEnabled = false;
            try
            {
                ProgrssRing.Visibility = Visibility.Visible;
                AdvancedSettingsGrid.IsEnabled = false;
                int number = Groupnumber.SelectedIndex;
                // SelectedIndex is passed straight through as the group number, so the combo box
                // order must match the device's group numbering.
                if (await SetTeamGroupNumber(number))
                {
                    CameraOverview.RefreshUI = true;
                }
                else
                {
                    GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strErr, GeneralDialog.ResultStatus.Fail, "").ShowDialog();
                }
                // Keeps the panel disabled for one more second after the device calls finish.
                await Task.Delay(1000);
                AdvancedSettingsGrid.IsEnabled = true;
                ProgrssRing.Visibility = Visibility.Hidden;
                closeButton.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                AdvancedSettingsGrid.IsEnabled = true;
                ProgrssRing.Visibility = Visibility.Hidden;
                closeButton.IsEnabled = true;
            }
        }

        public async void FirmwareUpgrade()
        {
            deviceInfo.FirmwareUpgrade();
        }

        private delegate void FWUpgardeDelegate();
        private void FirmwareUpgradeOnClick(object sender, RoutedEventArgs e)
        {
            // ContextIdle defers the upgrade until after the dialog close below has been
            // processed.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Delegate)new FWUpgardeDelegate(FirmwareUpgrade));
            deviceInfo.dialog.Close();

        }

        private async void UserLabelChangeBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button closeButton = deviceInfo.dialog.Buttons.First(x => x.Content.ToString() == DockingApp.Resources.Resources.strClose);
            closeButton.IsEnabled = false;
            try
            {
                ProgrssRing.Visibility = Visibility.Visible;
                AdvancedSettingsGrid.IsEnabled = false;
                string newUserLabel = UserLabelContent.Text;
                // The label is copied to a local before the task starts, so the worker thread
                // never reads the TextBox.
                if (await Task<bool>.Run(() => networkCamera.SetUserlabel(newUserLabel)))
                {
                    // Takes the label back from the camera object, not from the TextBox, so the
                    // device-info view shows what the camera now holds.
                    Dispatcher.Invoke(() => {deviceInfo.DeviceUserLabel = networkCamera.UserLabel; });
                    CameraOverview.RefreshUI = true;
                }
                else
                {
                    GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strErr, GeneralDialog.ResultStatus.Fail, "").ShowDialog();
                }
                AdvancedSettingsGrid.IsEnabled = true;
                ProgrssRing.Visibility = Visibility.Hidden;
                closeButton.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                AdvancedSettingsGrid.IsEnabled = true;
                ProgrssRing.Visibility = Visibility.Hidden;
                closeButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// Returns true when the text is not acceptable as a user label, including when the camera
        /// is null or its Russian-support flag can't be read. Without Russian support only Latin
        /// letters, digits and space pass otherCharMatch, but any whitespace is rejected by
        /// CheckChinese. With it, underscore and Cyrillic are allowed too. Example: "Cam_01" is
        /// rejected without Russian support and accepted with it; "Cam 01" is rejected either way.
        /// </summary>
        private static bool CheckInputCharacters(string inputString, Camera dpbInfo)
        {
            Regex Symbols = new Regex("[~!@#$%^&*()=+\\[\\]{}'\";:/?.,><`|！·￥…—（）\\-、；：。，》《\\\\]");
            Regex otherChar = new Regex(@"[^A-Za-z0-9 ]");
            // The Russian variant includes no space, so a space is rejected here as well.
            Regex otherCharRussian = new Regex(@"[^A-Za-z0-9_А-Яа-яЁё]");

            //防止中文、天城文等输入法空格输入       \p{Zs}能匹配所有的unicode空格
            Regex CheckChinese = new Regex(@"\s|\p{Zs}");

            if (dpbInfo == null)
                return true;

            bool isSupportRussian = false;
            try
            {
                isSupportRussian = dpbInfo.cameraInfo.isSupportRussian;
            }
            catch (Exception e)
            {
                Console.WriteLine($"DeviceLabelName_TextChanged get intance fail\n{e.Message}");
                return true;
            }
            bool IsErrorFormat = false;
            if (!isSupportRussian)
            {
                IsErrorFormat = otherChar.IsMatch(inputString) || Symbols.IsMatch(inputString) || CheckChinese.IsMatch(inputString)
                || string.IsNullOrEmpty(inputString) || string.IsNullOrWhiteSpace(inputString);
            }
            else
            {
                IsErrorFormat = otherCharRussian.IsMatch(inputString) || Symbols.IsMatch(inputString) || CheckChinese.IsMatch(inputString)
                || string.IsNullOrEmpty(inputString) || string.IsNullOrWhiteSpace(inputString);
            }
            return IsErrorFormat;

        }
        private void UserLabelContent_TextChanged(object sender, RoutedEventArgs e)
        {
            // A red border and a disabled change button mark a rejected label; the 20-character
            // limit is set in the constructor.
            if (CheckInputCharacters(UserLabelContent.Text, networkCamera))
            {
                UserLabelContent.BorderBrush = Brushes.Red;
                UserLabelChangeBtn.IsEnabled = false;
            }
            else
            {
                UserLabelContent.BorderBrush = Brushes.Gray;
                UserLabelChangeBtn.IsEnabled= true;
            }
        }

        private void Groupnumber_DropDownClosed(object sender, EventArgs e)
        {
            // Closing the dropdown always shows the apply button, even if the selection didn't
            // change.
            SetGroupNumber.Visibility = Visibility.Visible;
            if (Groupnumber.SelectedIndex == 0)
            {
                SetHostCBox.Visibility = Visibility.Hidden;
            }
            else
            {
                // Non-zero groups re-run the model and product check instead of just showing the
                // host checkbox.
                ConfigHostCheckBox();
            }
        }
    }
}

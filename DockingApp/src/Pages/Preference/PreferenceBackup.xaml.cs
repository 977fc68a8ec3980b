/*
 * Backs the backup preferences page: when the page loads, it reads each setting from the registry
 * through Common_Function and shows it as a check icon, a folder-naming radio choice or a path
 * text. Each click handler then flips or replaces one setting. Every change is written both to the
 * registry and to the matching global_var field, and is reported to two trackers, Gtracker and
 * GA4tracker. The static isUpdate flag links the two halves: the load handler clears it while
 * setting the controls and sets it again at the end, and each handler returns early while it is
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Renci.SshNet;
using Newtonsoft.Json;
using System.Security.Cryptography;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using System.Configuration;
using System.Windows.Threading;
using System.Diagnostics.Eventing;
using System.Windows.Controls.Primitives;
using System.Data;
using Window = System.Windows.Window;
using MessageBox = System.Windows.MessageBox;
using System.Management;
using System.Data.OleDb;
using System.Data.SQLite;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Sentry;

namespace DockingApp.Pages.Preference
{
    /// <summary>
    /// PreferenceBackup.xaml 的互動邏輯
    /// </summary>
    public partial class PreferenceBackup : UserControl
    {
        /// <summary>
        /// Helper used for every registry read and write on this page.
        /// </summary>
        Common.Common_Function common = new Common.Common_Function();
        /// <summary>
        /// Static, so it is shared by every instance of this page; it stays false from the start of
        /// a load until all controls have been set.
        /// </summary>
        private static Boolean isUpdate = false;
        public PreferenceBackup()
        {
            InitializeComponent();
        }

        #region Use Function

        // Change Icon
        private void ChangeIcon(ModernButton btn, Boolean isChecked)
        {
            // Shows a setting as on, with the checked icon in blue (#007AFF), or as off, with the
            // unchecked icon in grey (#8e8e93); only the button's look changes and nothing is
            // stored.
            if (isChecked)
            {
                btn.IconData = Geometry.Parse(global_var.CheckedIconData);
                var color = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#007AFF");
                btn.Foreground = new SolidColorBrush(color);
            }
            else
            {
                btn.IconData = Geometry.Parse(global_var.UnCheckMarkIconData);
                var color = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#8e8e93");
                btn.Foreground = new SolidColorBrush(color);
            }
        }

        #endregion

        #region Load setting information
        ///<summary>
        ///setting information
        ///</summary>
        private void AppSettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared first so that setting IsChecked on the folder-name options below, which can
            // raise their Checked handler, does not write the registry or send tracking events.
            isUpdate = false;
            //自動備份
            if (common.getRegistryValue("AutoBackUp").ToString() == "1")
                ChangeIcon(autoBackupBtn, true);
            else
                ChangeIcon(autoBackupBtn, false);

            //備份前刪除檔案
            if (common.getRegistryValue("BackupAndFormat").ToString() == "1")
                ChangeIcon(backupDeleteBtn, true);
            else
                ChangeIcon(backupDeleteBtn, false);

            //備份資料加密
            if (common.getRegistryValue("DataEncrypt").ToString() == "1")
                ChangeIcon(encryptBtn3, true);
            else
                ChangeIcon(encryptBtn3, false);

            // A stored "0" selects naming by ID, and any other value selects naming by label.
            if (common.getRegistryValue("BackupFolderType").ToString() == "0")
            {
                FolderName_ID.IsChecked = true;
            }
            else
            {
                FolderName_Label.IsChecked = true;
            }

            //是否可以更改 備份路徑設定
            if (USBCamera.CamerasList != null && USBCamera.CamerasList.Any(dpb => dpb.status.isDoingBackup))
            {
                // While any listed camera reports a backup in progress, the naming options and the
                // path button are disabled so the backup destination cannot change; a null list
                // counts as no backup.
                FolderName_ID.IsEnabled = false;
                FolderName_Label.IsEnabled = false;
                pathChangeBtn.IsEnabled = false;
            }
            else
            {
                FolderName_ID.IsEnabled = true;
                FolderName_Label.IsEnabled = true;
                pathChangeBtn.IsEnabled = true;
            }
            //備份路徑
            object value = common.getRegistryValue("BackupPath");
            // A missing BackupPath value shows as an empty path instead of failing on ToString.
            pathText.Text = value == null ? string.Empty : value.ToString();
            // Only from this point may the handlers act on user input.
            isUpdate = true;
        }
        #endregion

        #region Modify setting information
        #region 自動備份
        private void autobackup_BntClick(object sender, RoutedEventArgs e)
        {
            if (!isUpdate)
                return;

            // Filled with ON or OFF in whichever branch runs and sent once to GA4 at the end,
            // while Gtracker gets its own event inside each branch.
            Dictionary<string, object> ga4EventParameters = new Dictionary<string, object>();
            // The current registry value, not the icon, decides the direction: "1" turns the
            // setting off and anything else turns it on, so the registry, global_var.AutoBackUp
            // and the icon stay in step.
            if (common.getRegistryValue("AutoBackUp").ToString() == "1")
            {
                common.setRegistryValue("AutoBackUp", 0);
                global_var.AutoBackUp = false;
                ChangeIcon(autoBackupBtn, false);
                //Google Tracker - Start
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_AutoBackup, " OFF");
                ga4EventParameters[TrackingClasses_GA4.EventParameter.AutoBackup] = TrackingClasses_GA4.Setting.OFF;
                //Google Tracker - End
            }
            else
            {
                common.setRegistryValue("AutoBackUp", 1);
                global_var.AutoBackUp = true;
                ChangeIcon(autoBackupBtn, true);
                //Google Tracker - Start
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_AutoBackup, " ON");
                ga4EventParameters[TrackingClasses_GA4.EventParameter.AutoBackup] = TrackingClasses_GA4.Setting.ON;
                //Google Tracker - End
            }
            global_var.GA4tracker.trackEventAsync(ga4EventParameters, TrackingClasses_GA4.EventName.Preference);
        }
        #endregion

        #region 備份並刪除資料
        private void backupAndFormat_BntClick(object sender, RoutedEventArgs e)
        {
            // Same toggle pattern as auto backup, applied to BackupAndFormat and the delete-files
            // tracking action.
            if (!isUpdate)
                return;

            Dictionary<string, object> ga4EventParameters = new Dictionary<string, object>();
            if (common.getRegistryValue("BackupAndFormat").ToString() == "1")
            {
                common.setRegistryValue("BackupAndFormat", 0);
                global_var.BackupAndFormat = false;
                ChangeIcon(backupDeleteBtn, false);
                //Google Tracker - Start
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_DeleteFiles, " OFF");
                ga4EventParameters[TrackingClasses_GA4.EventParameter.BackupAndFormat] = TrackingClasses_GA4.Setting.OFF;
                //Google Tracker - End
            }
            else
            {
                common.setRegistryValue("BackupAndFormat", 1);
                global_var.BackupAndFormat = true;
                ChangeIcon(backupDeleteBtn, true);
                //Google Tracker - Start
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_DeleteFiles, " ON");
                ga4EventParameters[TrackingClasses_GA4.EventParameter.BackupAndFormat] = TrackingClasses_GA4.Setting.ON;
                //Google Tracker - End
            }
            global_var.GA4tracker.trackEventAsync(ga4EventParameters, TrackingClasses_GA4.EventName.Preference);
        }
        #endregion

        #region 加密
        private void encrypt_BntClick(object sender, RoutedEventArgs e)
        {
            // Same toggle pattern for DataEncrypt, tracked as the secure-data setting.
            if (!isUpdate)
                return;
            Dictionary<string, object> ga4EventParameters = new Dictionary<string, object>();
            if (common.getRegistryValue("DataEncrypt").ToString() == "1")
            {
                common.setRegistryValue("DataEncrypt", 0);
                global_var.DataEncrypt = false;
                ChangeIcon(encryptBtn3, false);
                //Google Tracker - Start
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_Secure, " OFF");
                ga4EventParameters[TrackingClasses_GA4.EventParameter.SecureData] = TrackingClasses_GA4.Setting.OFF;
                //Google Tracker - End
            }
            else
            {
                common.setRegistryValue("DataEncrypt", 1);
                global_var.DataEncrypt = true;
                ChangeIcon(encryptBtn3, true);
                //Google Tracker - Start
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_Secure, " ON");
                ga4EventParameters[TrackingClasses_GA4.EventParameter.SecureData] = TrackingClasses_GA4.Setting.ON;
                //Google Tracker - End
            }
            global_var.GA4tracker.trackEventAsync(ga4EventParameters, TrackingClasses_GA4.EventName.Preference);
        }
        #endregion

        #region 路徑更改
        private void pathChangeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!isUpdate)
                return;

            // Uses the WinForms folder picker, which starts at the current path when one is shown.
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = DockingApp.Resources.Resources.Msg_SelectBackupPath;

            if (!string.IsNullOrEmpty(pathText.Text))
            {
                dlg.SelectedPath = pathText.Text;
            }

            // Cancelling leaves the registry, global_var.BackupPath and the text unchanged; on OK
            // the chosen folder is written to all three before tracking.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                global_var.BackupPath = dlg.SelectedPath;
                common.setRegistryValue("BackupPath", global_var.BackupPath);
                pathText.Text = global_var.BackupPath;
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_Path);
                //Google Tracker - Start
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { [TrackingClasses_GA4.EventParameter.Click] = TrackingClasses_GA4.Click.PathofBackup }, TrackingClasses_GA4.EventName.Preference);
                //Google Tracker - End
            }
        }
        #endregion

        #region 備份目錄自訂 checkbox
        private void BackupFolder_Checked(object sender, RoutedEventArgs e)
        {
            // Declared outside the try so the catch can include it in its reports.
            int value = 0;
            try
            {
                // This early return is inside the try, so the catch only handles failures from the
                // work below it.
                if (!isUpdate)
                {
                    return;
                }
                // Only a clean one-of-two selection sets the value: ID alone gives 0, label alone
                // gives 1, and any other mix of states leaves the default 0.
                if (FolderName_ID.IsChecked == true && FolderName_Label.IsChecked == false)
                {
                    value = 0;
                }
                else if (FolderName_ID.IsChecked == false && FolderName_Label.IsChecked == true)
                {
                    value = 1;
                }

                // Stored as the string "0" or "1" in global_var and as the number in the registry,
                // matching the "0" check in the load handler.
                global_var.backupFolderType = value.ToString();
                common.setRegistryValue("BackupFolderType", value);

                //Google Tracker - Start
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_ResetUsingFunctionButtons + " " + value.ToString(), "");
                // The value is cast through ushort to NamingMethodSetting and the enum member's
                // name is sent; for example, 1 sends the name of that enum's member with value 1.
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { [TrackingClasses_GA4.EventParameter.NamingMethod] = ((TrackingClasses_GA4.NamingMethodSetting)(ushort)value).ToString() }, TrackingClasses_GA4.EventName.Preference);
            }
            catch (Exception ex)
            {
                var errorMessage = "Set HWReset Exception.\n" + ex.Message;
                // A failure is reported to App Center and to Sentry as a warning, each with the
                // message attached as Info.txt, and then to both trackers under their exception
                // categories; nothing is shown to the user.
                Crashes.TrackError(ex, null, new ErrorAttachmentLog[] {
                    ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                });
                SentrySdk.CaptureMessage(ex.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    byte[] Data2 = Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(Data2, "Info.txt");
                });

                //Google Tracker
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_ResetUsingFunctionButtons + " " + value.ToString(), "");
                // value here is whatever had been set before the failure, or 0 if the failure came
                // before the choice was made.
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { [TrackingClasses_GA4.EventParameter.ExcPreference] = TrackingClasses_GA4.ExcPreference.NamingMethod + " " + ((TrackingClasses_GA4.NamingMethodSetting)(ushort)value).ToString() + " " + errorMessage }
                , TrackingClasses_GA4.EventName.Exception);
            }
        }
        #endregion
        #endregion
    }
}

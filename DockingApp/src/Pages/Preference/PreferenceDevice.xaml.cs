/*
 * Backs the device preferences page: the load handler shows the time-sync and default-password
 * settings from the registry, and the click handlers flip them or edit the stored password. The
 * password box shows the value stored in the "Words" registry entry. Modify, Save and Cancel only
 * switch the box between read-only and editable, and Save alone writes to the registry. Time-sync
 * changes are mirrored into global_var and tracked, but the password settings are not tracked.
 */
using System;
using System.Collections.Generic;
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
using Window = System.Windows.Window;
using MessageBox = System.Windows.MessageBox;
using System.Management;
using System.Data.OleDb;
using System.Data.SQLite;
using Microsoft.Web.WebView2.Core;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace DockingApp.Pages.Preference
{
    /// <summary>
    /// PreferenceDevice.xaml 的互動邏輯
    /// </summary>
    public partial class PreferenceDevice : UserControl
    {
        /// <summary>
        /// Helper for every registry read and write on this page.
        /// </summary>
        Common.Common_Function common = new Common.Common_Function();
        public PreferenceDevice()
        {
            InitializeComponent();
            // The auto-unlock panel is hidden whenever the page is created.
            this.AutoUnlockPanel.Visibility = Visibility.Collapsed;
        }
        #region Use Function

        // Change Icon
        private void ChangeIcon(ModernButton btn, Boolean isChecked)
        {
            // Same icon rule as the backup page: a blue checked icon for on and a grey unchecked
            // icon for off.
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
            //自動對時
            if (common.getRegistryValue("AutoSyncTime").ToString() == "1")
                ChangeIcon(timeSyncBtn, true);
            else
                ChangeIcon(timeSyncBtn, false);

            // A stored "1" shows the password panel, but the check below can still undo this.
            if (common.getRegistryValue("DefaultPassword").ToString() == "1")
            {
                PwdBoxPanel.Visibility = Visibility.Visible;
                ChangeIcon(BtnDefaultPWD, true);
            }
            else
            {
                PwdBoxPanel.Visibility = Visibility.Collapsed;
                ChangeIcon(BtnDefaultPWD, false);
            }

            // Runs after the flag check and overrides it: with no stored password, or only
            // whitespace, the box is cleared, the panel is hidden and DefaultPassword is reset to
            // 0 in the registry, so the option is also off on the next load.
            if (string.IsNullOrEmpty(common.getRegistryValue("Words").ToString()) || string.IsNullOrWhiteSpace(common.getRegistryValue("Words").ToString()))
            {
                PwdBoxText.Password = "";
                PwdBoxPanel.Visibility = Visibility.Collapsed;
                common.setRegistryValue("DefaultPassword", 0);
                ChangeIcon(BtnDefaultPWD, false);
            }
            else
            {
                // The box receives the stored string, which is the DeviceMgt.Encrypt output written
                // by Save, not the typed text.
                PwdBoxText.Password = common.getRegistryValue("Words").ToString();
            }
        }
        #endregion

        #region Modify setting information

        #region 自動對時
        private void synctime_BntClick(object sender, RoutedEventArgs e)
        {
            // The registry value decides the direction; global_var.AutoSyncTime, the icon and both
            // trackers follow it.
            if (common.getRegistryValue("AutoSyncTime").ToString() == "1")
            {
                common.setRegistryValue("AutoSyncTime", 0);
                global_var.AutoSyncTime = false;
                ChangeIcon(timeSyncBtn, false);
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_AutoSync, " OFF");
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { [TrackingClasses_GA4.EventParameter.AutoSync] = TrackingClasses_GA4.Setting.OFF }, TrackingClasses_GA4.EventName.Preference);
            }
            else
            {
                common.setRegistryValue("AutoSyncTime", 1);
                global_var.AutoSyncTime = true;
                ChangeIcon(timeSyncBtn, true);
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_AutoSync, " ON");
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { [TrackingClasses_GA4.EventParameter.AutoSync] = TrackingClasses_GA4.Setting.ON }, TrackingClasses_GA4.EventName.Preference);
            }
        }
        #endregion

        #region 設定頁面開機密碼
        private void BtnDefaultPWD_Click(object sender, RoutedEventArgs e)
        {
            // Turning the option off also erases the stored password and empties the box.
            if (common.getRegistryValue("DefaultPassword").ToString() == "1")
            {
                PwdBoxText.Password = "";
                common.setRegistryValue("Words", "");
                common.setRegistryValue("DefaultPassword", 0);
                PwdBoxPanel.Visibility = Visibility.Collapsed;
                global_var.UseDefaultPwd = false;
                ChangeIcon(BtnDefaultPWD, false);
            }
            else
            {
                // Turning it on only sets the flag and shows the panel; unless a password is
                // saved, the next load finds an empty Words entry and switches the option back
                // off.
                common.setRegistryValue("DefaultPassword", 1);
                PwdBoxPanel.Visibility = Visibility.Visible;
                global_var.UseDefaultPwd = true;
                ChangeIcon(BtnDefaultPWD, true);
            }
        }

        private void BtnPwdModify_Click(object sender, RoutedEventArgs e)
        {
            // Enters edit mode: the box is enabled with its text selected, and Save and Cancel
            // replace Modify.
            BtnPwdModify.Visibility = Visibility.Hidden;
            PwdBoxText.IsEnabled = true;
            PwdBoxText.Focus();
            PwdBoxText.SelectAll();
            BtnPwdSave.Visibility = Visibility.Visible;
            BtnPwdCancel.Visibility = Visibility.Visible;
        }
        private void BtnPwdSave_Click(object sender, RoutedEventArgs e)
        {
            BtnPwdSave.Visibility = Visibility.Hidden;
            BtnPwdCancel.Visibility = Visibility.Hidden;
            BtnPwdModify.Visibility = Visibility.Visible;
            PwdBoxText.IsEnabled = false;
            // An untouched box still holds the stored string from the load handler, so it matches
            // and nothing is written; a changed box is stored as DeviceMgt.Encrypt output, or
            // cleared when blank.
            if (PwdBoxText.Password != common.getRegistryValue("Words").ToString())
            {
                // Blank or whitespace-only input clears the entry instead of being passed to
                // Encrypt, which makes the next load turn the default-password option off.
                if (string.IsNullOrWhiteSpace(PwdBoxText.Password) || string.IsNullOrEmpty(PwdBoxText.Password))
                {
                    common.setRegistryValue("Words", "");
                }
                else
                {
                    common.setRegistryValue("Words", DeviceMgt.Encrypt(PwdBoxText.Password));
                }
            }
        }
        private void BtnPwdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves edit mode without touching the registry; any text typed stays in the box.
            BtnPwdSave.Visibility = Visibility.Hidden;
            BtnPwdCancel.Visibility = Visibility.Hidden;
            BtnPwdModify.Visibility = Visibility.Visible;
            PwdBoxText.IsEnabled = false;
        }
        #endregion

        #endregion
    }
}

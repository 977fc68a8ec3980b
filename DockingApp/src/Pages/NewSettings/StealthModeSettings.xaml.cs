/*
 * A settings panel that shows a camera's stealth, buzzer, LED and vibrator switches and writes any
 * change back to the device. On construction, UpdateItems loads the global selected camera's
 * settings into four combo boxes. It hides rows whose value is negative and disables empty combos,
 * and while stealth is on it forces the other three to 0 and locks them. Each DropDownClosed
 * handler compares the new selection with the stored setting. If they differ, it shows a wait
 * overlay over the host dialog's buttons, runs the device setter on a worker thread and logs an
 * analytics event. Failures are reported to analytics, AppCenter Crashes and Sentry. The isUpdate
 * flag makes every handler do nothing until UpdateItems has finished.
 */
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows;
using DriveProBody;
using DriveProBody.AlraTia;

namespace DockingApp.Pages.NewSettings
{
    /// <summary>
    /// Interaction logic for StealthModeSettings.xaml
    /// </summary>
    public partial class StealthModeSettings : UserControl
    {
        /// <summary>
        /// Camera handed in by the host; every device setter is called on it, while UpdateItems
        /// reads its values from global_var.selectCamera instead.
        /// </summary>
        private Camera DpbInfo;
        /// <summary>
        /// False while UpdateItems repopulates the controls and true afterwards; each
        /// DropDownClosed handler returns at once while it is false.
        /// </summary>
        private bool isUpdate;
        /// <summary>
        /// Buttons belonging to the host dialog; ShowWaitGrid disables every one of them while a
        /// device write is running.
        /// </summary>
        private Button[] dialogBtn;

        public StealthModeSettings(Camera dpbInfo, Button[] btn)
        {
            InitializeComponent();
            this.DpbInfo = dpbInfo;
            this.dialogBtn = btn;
            // Must follow InitializeComponent, because UpdateItems reads and sets the named XAML
            // controls.
            UpdateItems();
        }
        /// <summary>
        /// 初始化所有設定頁面狀態
        /// </summary>
        private void InitAllChecked()
        {
            // Index -1 clears the selection; together with the collapsed panels below, every row
            // starts hidden and empty until a camera's values are loaded.
            this.DeviceBuzzer.SelectedIndex = -1;
            this.DeviceLED.SelectedIndex = -1;
            this.DeviceVibrator.SelectedIndex = -1;
            this.DeviceStealth.SelectedIndex = -1;
            BuzzerPanel.Visibility = Visibility.Collapsed;
            LedPanel.Visibility = Visibility.Collapsed;
            VibratorPanel.Visibility = Visibility.Collapsed;
            StealthPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Ties a combo's enabled state to whether it has a selection, e.g. a setting of -1 gives
        /// SelectedIndex -1 and a disabled combo, while 0 or 1 enables it.
        /// </summary>
        private void UpdateComboBox(ComboBox comboBox)
        {
            if (comboBox.SelectedIndex == -1)
            {
                comboBox.IsEnabled = false;
            }
            else
            {
                comboBox.IsEnabled = true;
            }
        }

        /// <summary>
        /// 更新所有settings顯示狀態
        /// </summary>
        private void UpdateItems()
        {
            // Lowered first so the handlers ignore anything raised while the controls are being
            // reset and refilled; raised again only at the end.
            isUpdate = false;
            InitAllChecked();
            // With no docking or no camera selected, the cleared and hidden state from
            // InitAllChecked is left as it is.
            if ((global_var.selectDocking != null) && (global_var.selectCamera != null))
            {
                //取得所有DPB設定值

                DriveProBody.AlraTia.CameraSettings camSettings = global_var.selectCamera.settings;

                //更新介面設定值
                DeviceBuzzer.SelectedIndex = camSettings.BUZZERSWITCH;
                // Each stored integer is used directly as the item index, so 0 picks the first
                // item and 1 the second.
                DeviceLED.SelectedIndex = camSettings.LED;
                DeviceVibrator.SelectedIndex = camSettings.VIBRATOR;
                DeviceStealth.SelectedIndex = camSettings.STEALTH;
                // Run after all four indexes are set, so each combo is enabled exactly when its
                // loaded value gave it a selection.
                UpdateComboBox(DeviceStealth);
                UpdateComboBox(DeviceBuzzer);
                UpdateComboBox(DeviceLED);
                UpdateComboBox(DeviceVibrator);

                // A negative value collapses the whole row; zero or above shows it.
                if (camSettings.STEALTH < 0)
                {
                    StealthPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    StealthPanel.Visibility = Visibility.Visible;
                }

                if (camSettings.BUZZERSWITCH < 0)
                {
                    BuzzerPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    BuzzerPanel.Visibility = Visibility.Visible;
                }

                if (camSettings.LED < 0)
                {
                    LedPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    LedPanel.Visibility = Visibility.Visible;
                }

                if (camSettings.VIBRATOR < 0)
                {
                    VibratorPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    VibratorPanel.Visibility = Visibility.Visible;
                }

                // While stealth is on (index 1), the other three combos are shown as index 0 and
                // locked, overriding the values just loaded; nothing is written to the device
                // here.
                if (DeviceStealth.SelectedIndex == 1)
                {
                    this.DeviceLED.SelectedIndex = 0;
                    this.DeviceBuzzer.SelectedIndex = 0;
                    this.DeviceVibrator.SelectedIndex = 0;
                    this.DeviceLED.IsEnabled = false;
                    this.DeviceBuzzer.IsEnabled = false;
                    this.DeviceVibrator.IsEnabled = false;
                }
            }
            // From here on, the DropDownClosed handlers act on user choices.
            isUpdate = true;
        }

        /// <summary>
        /// Called in pairs: true before a device write and false after it, both on success and in
        /// each catch block, so a failed write does not leave the overlay up and the dialog buttons
        /// disabled.
        /// </summary>
        private void ShowWaitGrid(bool open)
        {
            if (open == true)
            {
                this.WaitGrid.Visibility = Visibility.Visible;
                foreach (Button btn in this.dialogBtn)
                {
                    btn.IsEnabled = false;
                }
            }
            else
            {
                this.WaitGrid.Visibility = Visibility.Collapsed;
                foreach (Button btn in this.dialogBtn)
                {
                    btn.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// 設置DPB StealthMode 開關設定值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void DeviceStealth_DropDownClosed(object sender, EventArgs e)
        {
            // Read before the try so the catch block can still report which value was being set.
            int value = DeviceStealth.SelectedIndex;

            try
            {
                if (isUpdate == false)
                {
                    return;
                }
                // Writes only when the choice differs from the stealth value held by DpbInfo, so
                // reopening the list and picking the same item does nothing.
                if (DpbInfo.settings.STEALTH != value)
                {
                    this.ShowWaitGrid(true);
                    // The device call runs on a worker thread to keep the UI responsive; the await
                    // resumes on the UI thread, which allows the control updates that follow.
                    await Task.Run(() =>
                    {
                        // The selected index is cast to IsEnableStatement, so the item order in
                        // the XAML must match that enum's values.
                        DpbInfo.SetStealthMode((DPBClass.IsEnableStatement)value);
                    });
                    this.ShowWaitGrid(false);
                    // The analytics event is sent only after the device write returns without
                    // throwing, with the enum name as the parameter value.
                    global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.StealthMode, ((DPBClass.IsEnableStatement)value).ToString() } }, TrackingClasses_GA4.EventName.DeviceSettings, global_var.selectCamera.Model);
                    // Index 0 turns stealth off: the three other switches get back the values held
                    // in global_var.selectCamera.settings and are unlocked. Any other index forces
                    // them to 0 and locks them, as UpdateItems does for index 1.
                    if (DeviceStealth.SelectedIndex == 0)
                    {
                        this.DeviceLED.SelectedIndex = global_var.selectCamera.settings.LED;
                        this.DeviceBuzzer.SelectedIndex = global_var.selectCamera.settings.BUZZERSWITCH;
                        this.DeviceVibrator.SelectedIndex = global_var.selectCamera.settings.VIBRATOR;
                        this.DeviceLED.IsEnabled = true;
                        this.DeviceBuzzer.IsEnabled = true;
                        this.DeviceVibrator.IsEnabled = true;
                    }
                    else
                    {
                        this.DeviceLED.SelectedIndex = 0;
                        this.DeviceBuzzer.SelectedIndex = 0;
                        this.DeviceVibrator.SelectedIndex = 0;
                        this.DeviceLED.IsEnabled = false;
                        this.DeviceBuzzer.IsEnabled = false;
                        this.DeviceVibrator.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The overlay is hidden first so the dialog stays usable. The failure is then sent
                // to the tracker, AppCenter and Sentry, and the exception is not rethrown out of
                // this async void handler.
                this.ShowWaitGrid(false);
                // The exception event's action is the stealth action name followed by the
                // attempted enum value, e.g. the action text plus " " and the value's name.
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_StealthMode + $" { ((DPBClass.IsEnableStatement)value).ToString() }", global_var.selectCamera.Model, null);

                // One message is built and sent both as AppCenter's Info.txt attachment and as the
                // Sentry warning's attachment, encoded as UTF-8 bytes.
                var errorMessage = "Set DeviceStealth Exception\n" + ex.Message;
                var attach = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                Crashes.TrackError(ex, null, attach);
                SentrySdk.CaptureMessage(ex.Message, scope =>
                {
                    scope.Level = SentryLevel.Warning;
                    var sentryAttachment = Encoding.UTF8.GetBytes(errorMessage);
                    scope.AddAttachment(sentryAttachment, "Info.txt");
                });
            }
        }

        /// <summary>
        /// 設置DPB LED 開關設定值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void DeviceLED_DropDownClosed(object sender, EventArgs e)
        {
            // Same flow as the stealth handler, without any effect on the other combos.
            int value = DeviceLED.SelectedIndex;

            try
            {
                if (isUpdate == false)
                {
                    return;
                }
                // Compared against the LED value in global_var.selectCamera.settings; an unchanged
                // choice writes nothing.
                if (global_var.selectCamera.settings.LED != value)
                {
                    this.ShowWaitGrid(true);
                    await Task.Run(() =>
                    {
                        // The index is cast to IsEnableStatement in the same way, so the LED list
                        // must use the same item order.
                        DpbInfo.SetLEDStatus((DPBClass.IsEnableStatement)value);
                    });
                    this.ShowWaitGrid(false);
                    global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.LEDIndicator, ((DPBClass.IsEnableStatement)value).ToString() } }, TrackingClasses_GA4.EventName.DeviceSettings, global_var.selectCamera.Model);
                }
            }
            catch (Exception ex)
            {
                this.ShowWaitGrid(false);
                // The LED exception event goes through Gtracker with the LED action name and the
                // attempted value.
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_LEDIndicator + $" { ((DPBClass.IsEnableStatement)value).ToString() }", global_var.selectCamera.Model, null);
                var errorMessage = "Set DeviceLED Exception\n" + ex.Message;
                var attach = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                Crashes.TrackError(ex, null, attach);
                SentrySdk.CaptureMessage(ex.Message, scope =>
                {
                    scope.Level = SentryLevel.Warning;
                    var sentryAttachment = Encoding.UTF8.GetBytes(errorMessage);
                    scope.AddAttachment(sentryAttachment, "Info.txt");
                });
            }
        }

        /// <summary>
        /// 設置DPB Buzzer 開關設定值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void DeviceBuzzer_DropDownClosed(object sender, EventArgs e)
        {
            // Same flow as the LED handler, applied to the buzzer setting.
            int value = DeviceBuzzer.SelectedIndex;

            try
            {
                if (isUpdate == false)
                {
                    return;
                }
                // Compared against BUZZERSWITCH, the same field UpdateItems used to select the
                // initial item.
                if (global_var.selectCamera.settings.BUZZERSWITCH != value)
                {
                    this.ShowWaitGrid(true);
                    await Task.Run(() =>
                    {
                        DpbInfo.SetBuzzerStatus((DPBClass.IsEnableStatement)value);
                    });
                    this.ShowWaitGrid(false);
                    global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.Buzzer, ((DPBClass.IsEnableStatement)value).ToString() } }, TrackingClasses_GA4.EventName.DeviceSettings, global_var.selectCamera.Model);
                }
            }
            catch (Exception ex)
            {
                this.ShowWaitGrid(false);
                // Unlike the stealth and LED handlers, the exception event goes through GA4tracker
                // under the Exception event name, with the buzzer label and attempted value as one
                // parameter.
                global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.ExcDeviceSettings, TrackingClasses_GA4.ExcDeviceSettings.Buzzer + $" { ((DPBClass.IsEnableStatement)value).ToString() }" } }, TrackingClasses_GA4.EventName.Exception, global_var.selectCamera.Model);
                var errorMessage = "Set DeviceBuzzer Exception\n" + ex.Message;
                var attach = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                Crashes.TrackError(ex, null, attach);
                SentrySdk.CaptureMessage(ex.Message, scope =>
                {
                    scope.Level = SentryLevel.Warning;
                    var sentryAttachment = Encoding.UTF8.GetBytes(errorMessage);
                    scope.AddAttachment(sentryAttachment, "Info.txt");
                });
            }
        }

        /// <summary>
        /// 設置DPB Vibrator 開關設定值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void DeviceVibrator_DropDownClosed(object sender, EventArgs e)
        {
            // Same flow as the buzzer handler, applied to the vibrator setting.
            int value = DeviceVibrator.SelectedIndex;

            try
            {
                if (isUpdate == false)
                {
                    return;
                }
                // Compared against the VIBRATOR value in global_var.selectCamera.settings, so a
                // repeated choice makes no device call.
                if (global_var.selectCamera.settings.VIBRATOR != value)
                {
                    this.ShowWaitGrid(true);
                    await Task.Run(() =>
                    {
                        DpbInfo.SetVibratorStatus((DPBClass.IsEnableStatement)value);
                    });
                    this.ShowWaitGrid(false);
                    global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.Vibrator, ((DPBClass.IsEnableStatement)value).ToString() } }, TrackingClasses_GA4.EventName.DeviceSettings, global_var.selectCamera.Model);
                }
            }
            catch (Exception ex)
            {
                this.ShowWaitGrid(false);
                // Reported through GA4tracker like the buzzer failure, using the vibrator label
                // and the attempted value.
                global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.ExcDeviceSettings, TrackingClasses_GA4.ExcDeviceSettings.Vibrator + $" { ((DPBClass.IsEnableStatement)value).ToString() }" } }, TrackingClasses_GA4.EventName.Exception, global_var.selectCamera.Model);
                var errorMessage = "Set DeviceVibrator Exception\n" + ex.Message;
                var attach = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                Crashes.TrackError(ex, null, attach);
                SentrySdk.CaptureMessage(ex.Message, scope =>
                {
                    scope.Level = SentryLevel.Warning;
                    var sentryAttachment = Encoding.UTF8.GetBytes(errorMessage);
                    scope.AddAttachment(sentryAttachment, "Info.txt");
                });
            }
        }
    }
}

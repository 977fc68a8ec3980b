/*
 * Shows the selected camera's device settings as combo boxes, radio buttons and panels, and sends
 * each change the user makes back to the camera. UpdateItems copies
 * global_var.selectCamera.settings into the controls and hides the rows whose stored value is
 * negative; it runs when a layout pass finds the shared refresh flag set. Each drop-down handler
 * compares the chosen index with the stored value, shows a wait overlay taken from the parent
 * visual tree, runs the camera call on a worker thread and hides the overlay again; most also send
 * an analytics event. The static isUpdate flag is cleared while UpdateItems fills the controls, so
 * those writes are not sent back to the camera. Failures in the setting handlers are reported to
 * App Center Crashes and Sentry with a text attachment.
 */
using DriveProBody.AlraTia;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static DockingApp.TrackingClasses_GA4;

namespace DockingApp.Pages.NewSettings
{
    /// <summary>
    /// NewDeviceSettings.xaml 的互動邏輯
    /// </summary>
    public partial class NewDeviceSettings : UserControl
    {
        /// <summary>
        /// Static, so one flag is shared by every instance of this control. It starts false, so no
        /// handler sends anything until the first UpdateItems has finished. UpdateItems sets it
        /// false while it writes the controls and true at the end. Every handler except
        /// SynTime_Click returns early while it is false.
        /// </summary>
        static bool isUpdate = false;

        /// <summary>
        /// Only the XAML tree is built here. The controls keep their XAML defaults until
        /// UpdateItems runs from the layout handler.
        /// </summary>
        public NewDeviceSettings()
        {
            InitializeComponent();
            RefershSettings();
        }

        /// <summary>
        /// Starts as a Grid that sits in no visual tree, so showing it before Loaded has no visible
        /// effect. Once Loaded has run it holds the overlay from the parent panel, or null if that
        /// overlay was not found. Every use checks it for null.
        /// </summary>
        Grid settingWaitGrid = new Grid();
        /// <summary>
        /// The search runs on Loaded rather than in the constructor because the visual parent is
        /// null until the control has been placed in the tree.
        /// </summary>
        private void NewDeviceSettings_Loaded(object sender, RoutedEventArgs e)
        {
            settingWaitGrid = FindSettingWaitGrid(this);
        }
        private void RefershSettings()
        {
            
        }
        /// <summary>
        /// Walks up the visual parents until it reaches a Grid named NewSettingsPanel. It then
        /// searches that Grid's direct children for a Grid named NewSettingsWaitGrid. It returns
        /// null when either name is not found, and deeper descendants are never examined.
        /// </summary>
        private Grid FindSettingWaitGrid(DependencyObject curr)
        {
            DependencyObject p = VisualTreeHelper.GetParent(curr);
            while (p != null)
            {
                var mainGrid = p as Grid;
                if(mainGrid != null && mainGrid.Name == "NewSettingsPanel")
                {
                    break;
                }
                p = VisualTreeHelper.GetParent(p);

            }

            // The loop ends with p null only when no ancestor matched, because the break leaves p
            // on the matching Grid.
            if(p == null)
            {
                return null;
            }
            // Only the first level of children is scanned. A NewSettingsWaitGrid nested inside
            // another child is not found.
            var count = VisualTreeHelper.GetChildrenCount(p);
            for(int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(p, i);
                var g = child as Grid;
                if (g != null && g.Name == "NewSettingsWaitGrid")
                {
                    return g;
                }
            }
            return null;

        }

        /// <summary>
        /// LayoutUpdated fires on many layout passes. The body acts only when the shared
        /// global_var.isRefreshDeviceSettings flag is set, so a refresh happens once per time that
        /// flag is raised.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            if (global_var.isRefreshDeviceSettings)
            {
                // The flag is cleared before the refresh. Control changes made by UpdateItems can
                // trigger further layout passes, and with the flag already false those passes do
                // nothing.
                global_var.isRefreshDeviceSettings = false;
                RefershSettings();
                UpdateItems();
            }
        }

        /// <summary>
        /// Clears the combo selections and collapses the optional panels, so that a setting the
        /// current camera lacks does not keep a row visible from the previous camera. UpdateItems
        /// then shows only the rows its checks allow. DeviceLightFreq and TimeZonePanel are not
        /// touched here; UpdateItems sets both directly.
        /// </summary>
        private void InitAllChecked()
        {
            DeviceTimeZone.SelectedIndex = -1;
            DeviceIR.SelectedIndex = -1;
            DeviceSnapShot_WIFI.SelectedIndex = -1;
            DeviceSnapShot_IR.SelectedIndex = -1;
            DeviceSampleRate.SelectedIndex = -1;
            DeviceGPS.SelectedIndex = -1;
            DeviceBlueTooth.SelectedIndex = -1;
            SnapShotPanel_WIFI.Visibility = Visibility.Collapsed;
            SnapShotPanel_IR.Visibility = Visibility.Collapsed;
            SampleratePanel.Visibility = Visibility.Collapsed;
            HWKeyResetPanel.Visibility = Visibility.Collapsed;
            IRPanel.Visibility = Visibility.Collapsed;
            StealthPanel.Visibility = Visibility.Collapsed;
            FreqPanel.Visibility = Visibility.Collapsed;
            GPSPanel.Visibility= Visibility.Collapsed;
            BlueToothPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// An index of -1 means no item is selected, and the combo is then disabled. Example: a
        /// stored GPS value of -1 becomes SelectedIndex -1, so DeviceGPS is disabled. Any index of
        /// 0 or above enables it.
        /// </summary>
        void UpdateComboBox(ComboBox comboBox)
        {
            if(comboBox.SelectedIndex == -1)
            {
                comboBox.IsEnabled = false;
            }
            else
            {
                comboBox.IsEnabled = true;
            }
        }
        /// <summary>
        /// Rebuilds the whole panel from global_var.selectCamera.settings. Stored values are used
        /// directly as combo indexes. A negative value hides that setting's row, and a value of 0
        /// or above shows it. Which snapshot combo and which IR and sample-rate rows appear also
        /// depends on the camera model.
        /// </summary>
        private void UpdateItems()
        {
            // Setting HWResetOFF or HWResetON below raises their Checked event. Because isUpdate
            // is false at that point, HWReset_Checked returns before it calls the camera, so
            // loading the stored value does not write it back.
            isUpdate = false;
            
            InitAllChecked();
            // Both a docking selection and a camera selection are needed. If either is null, only
            // the two rules are hidden, and the panels stay as InitAllChecked left them.
            if (global_var.selectDocking != null && global_var.selectCamera != null)
            {
                HRule.Visibility = Visibility.Visible;
                HRule1.Visibility = Visibility.Visible;
                Camera curr = global_var.selectCamera;
                var settings = curr.settings;
                // Both snapshot combos receive the same stored VOICE_RECORDING value. The model
                // switch further down decides which of the two panels is visible.
                DeviceSnapShot_WIFI.SelectedIndex = settings.VOICE_RECORDING;
                DeviceSnapShot_IR.SelectedIndex = settings.VOICE_RECORDING;
                DeviceSampleRate.SelectedIndex = settings.VOICE_SAMPLERATE;
                DeviceLightFreq.SelectedIndex = settings.LIGHTFREQ;
                DeviceTimeZone.SelectedIndex = settings.TIME_ZONE;
                DeviceIR.SelectedIndex = settings.IRSWITCH;
                DeviceGPS.SelectedIndex = settings.GPS;
                DeviceBlueTooth.SelectedIndex = settings.BLUETOOTH;
                UpdateComboBox(DeviceSampleRate);
                UpdateComboBox(DeviceIR);
                UpdateComboBox(DeviceTimeZone);
                UpdateComboBox(DeviceGPS);
                UpdateComboBox(DeviceBlueTooth);
                UpdateComboBox(DeviceLightFreq);
                
                // The stealth row is hidden only when all four values are negative. Example:
                // STEALTH -1, BUZZERSWITCH -1, LED 0, VIBRATOR -1 still shows the row, because LED
                // is 0.
                if (settings.STEALTH < 0 && settings.BUZZERSWITCH < 0 && settings.LED < 0 && settings.VIBRATOR < 0)
                {
                    StealthPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    StealthPanel.Visibility = Visibility.Visible;
                    
                }

                if (settings.LIGHTFREQ < 0)
                {
                    FreqPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    FreqPanel.Visibility = Visibility.Visible;
                    
                }

                if(settings.GPS < 0)
                {
                    GPSPanel.Visibility = Visibility.Collapsed;

                }
                else
                {
                    GPSPanel.Visibility = Visibility.Visible;
                }

                if (settings.BLUETOOTH < 0)
                {
                    BlueToothPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    BlueToothPanel.Visibility = Visibility.Visible;
                }

                if(settings.TIME_ZONE < 0)
                {
                    TimeZonePanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    TimeZonePanel.Visibility = Visibility.Visible;
                    HRule.Visibility = Visibility.Visible;
                }
                
                // VOICE_RECORDING of 0 or above selects a layout by model. DPB20 and DPB52 use the
                // WIFI snapshot combo, and IR visibility follows IRSWITCH. Every other model uses
                // the IR snapshot combo, and IR visibility follows the chosen mode.
                if (settings.VOICE_RECORDING >= 0)
                {
                    switch (curr.Model)
                    {
                        case DriveProBody.Constants.MODEL_DPB20:
                        case DriveProBody.Constants.MODEL_DPB52:
                            SnapShotPanel_WIFI.Visibility = Visibility.Visible;
                            SnapShotPanel_IR.Visibility = Visibility.Collapsed;
                            // A stored value that matches neither WIFI nor VOICE leaves
                            // SampleratePanel collapsed, as InitAllChecked set it.
                            if(settings.VOICE_RECORDING == (int)DriveProBody.DPBClass.VOICE_RECORDING.WIFI)
                            {
                                SampleratePanel.Visibility = Visibility.Collapsed;
                            }
                            else if(settings.VOICE_RECORDING == (int)DriveProBody.DPBClass.VOICE_RECORDING.VOICE)
                            {
                                SampleratePanel.Visibility = Visibility.Visible;
                            }
                            // For these models the IR row depends only on whether IRSWITCH is
                            // negative, whatever snapshot mode is chosen.
                            if (settings.IRSWITCH < 0)
                            {
                                IRPanel.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                IRPanel.Visibility = Visibility.Visible;
                            }
                            UpdateComboBox(DeviceSnapShot_WIFI);
                            break;
                        default:
                            SnapShotPanel_WIFI.Visibility = Visibility.Collapsed;
                            SnapShotPanel_IR.Visibility = Visibility.Visible;
                            // For other models IR mode shows the IR row and hides the sample rate,
                            // and VOICE mode does the reverse. Any other value leaves both rows
                            // collapsed.
                            if (settings.VOICE_RECORDING == (int)DriveProBody.DPBClass.VOICE_RECORDING.IR)
                            {
                                IRPanel.Visibility = Visibility.Visible;
                                SampleratePanel.Visibility = Visibility.Collapsed;
                            }
                            else if (settings.VOICE_RECORDING == (int)DriveProBody.DPBClass.VOICE_RECORDING.VOICE)
                            {
                                IRPanel.Visibility = Visibility.Collapsed;
                                SampleratePanel.Visibility = Visibility.Visible;
                            }
                            UpdateComboBox(DeviceSnapShot_IR);
                            break;
                    }

                }
                else
                {
                    // When the camera reports no snapshot mode, the IR row and the sample-rate row
                    // are each shown from their own stored values, with no model check.
                    if (settings.IRSWITCH < 0)
                    {
                        IRPanel.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        IRPanel.Visibility = Visibility.Visible;
                    }

                    if(settings.VOICE_SAMPLERATE < 0)
                    {
                        SampleratePanel.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        SampleratePanel.Visibility = Visibility.Visible;
                    }
                }

                // A value of 0 selects OFF. Any positive value selects ON; for example, 2 also
                // checks HWResetON. Negative values check neither button and hide the row below.
                if(settings.HWKEY_RESET >= 0)
                {
                    if(settings.HWKEY_RESET == 0)
                    {
                        HWResetOFF.IsChecked = true;
                    }
                    else
                    {
                        HWResetON.IsChecked = true;
                    }
                }
                if(settings.HWKEY_RESET < 0)
                {
                    HWKeyResetPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    HWKeyResetPanel.Visibility = Visibility.Visible;
                }
                // When the camera's diskStatus is false, the whole control is disabled, so none of
                // the handlers can be triggered from the UI.
                if (!curr.diskStatus)
                    this.IsEnabled = false;
                else
                    this.IsEnabled = true;
            }
            else
            {
                HRule.Visibility = Visibility.Collapsed;
                HRule1.Visibility = Visibility.Collapsed;
            }
            // Set last, so the values written by the steps above have all been applied before the
            // handlers start sending changes.
            isUpdate = true;
        }

        /// <summary>
        /// Sends a new time zone when the chosen index differs from the stored TIME_ZONE. This
        /// handler is also called directly by SynTime_Click after that method sets the index in
        /// code. It sends no analytics event.
        /// </summary>
        private async void DeviceTimeZone_DropDownClosed(object sender, EventArgs e)
        {
            // The index is read before the isUpdate check. If the combo has no selection, value is
            // -1.
            int value = DeviceTimeZone.SelectedIndex;
            try
            {
                if (!isUpdate)
                    return;
                // When the index equals the stored value, the camera is not called and the overlay
                // is never shown.
                if(global_var.selectCamera.settings.TIME_ZONE != value)
                {
                    
                    if(settingWaitGrid != null)
                    {
                        settingWaitGrid.Visibility = Visibility.Visible;
                    }
                    // The device call runs on a worker thread so the UI stays responsive while the
                    // wait overlay is shown. The overlay is hidden again after the call returns or
                    // fails.
                    await Task.Run(() =>
                    {
                        // The combo index is used as the numeric TIME_ZONE value, through a ushort
                        // cast. Index 0 therefore becomes enum value 0.
                        global_var.selectCamera.SetTimeZone((DriveProBody.DPBClass.TIME_ZONE)(ushort)value);
                    });
                    if (settingWaitGrid != null)
                    {
                        settingWaitGrid.Visibility = Visibility.Collapsed;
                    }
                }
                
            }
            catch (Exception exc)
            {
                // An exception thrown inside Task.Run is rethrown at the await inside the try
                // block, so it lands here. Hiding the overlay here keeps it from staying on screen
                // after a failure.
                if (settingWaitGrid != null)
                {
                    settingWaitGrid.Visibility = Visibility.Collapsed;
                }
                // The same text is sent to both reporting services as an Info.txt attachment.
                string errorMessage = "Set DeviceTimeZone Exception\n" + exc.Message;
                ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[]
                {
                    ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                };
                // Sent to App Center Crashes as a handled error, with no extra properties and with
                // the text attachment.
                Crashes.TrackError(exc, null, attachments);
                // Sentry receives the exception message as a Warning-level event. Its scope
                // carries the same text as UTF-8 bytes, attached under the same file name.
                SentrySdk.CaptureMessage(exc.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    byte[] utf8bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(utf8bytes, "Info.txt");

                });
            }
        }


        /// <summary>
        /// The snapshot combo that is read depends on the model, and the same split is used by
        /// UpdateItems. For DPB20 and DPB52 the choices are WIFI or VOICE; for other models they
        /// are IR or VOICE. Both branches follow the same steps: compare, adjust panels, call the
        /// camera, track.
        /// </summary>
        private async void DeviceSnapShot_DropDownClosed(object sender, EventArgs e)
        {
            int value = -1;
            // global_var.selectCamera is read before any isUpdate check, so this handler expects a
            // camera to be selected.
            switch (global_var.selectCamera.Model)
            {
                case DriveProBody.Constants.MODEL_DPB20:
                case DriveProBody.Constants.MODEL_DPB52:
                    value = DeviceSnapShot_WIFI.SelectedIndex;
                    try
                    {
                        Dictionary<string, object> parameters = null;
                        // A matching value does nothing. When it differs, a new parameters
                        // dictionary is built for the analytics event.
                        if (global_var.selectCamera.settings.VOICE_RECORDING != value)
                        {
                            parameters = new Dictionary<string, object>();
                            if(value == (int)DriveProBody.DPBClass.VOICE_RECORDING.WIFI)
                            {
                                SampleratePanel.Visibility = Visibility.Collapsed;
                                // The label is the mode text followed by the VOICE_SAMPLERATE enum
                                // text for the same index. Enum ToString gives the member name, or
                                // the plain number when no member has that value. A value matching
                                // neither branch leaves the dictionary empty.
                                parameters[EventParameter.Snapshot] = "WIFI" + (DriveProBody.DPBClass.VOICE_SAMPLERATE)(ushort)value;
                            }
                            else if(value == (int)DriveProBody.DPBClass.VOICE_RECORDING.VOICE)
                            {
                                SampleratePanel.Visibility = Visibility.Visible;
                                parameters[EventParameter.Snapshot] = "Voice" + (DriveProBody.DPBClass.VOICE_SAMPLERATE)(ushort)value;
                            }

                            // The panel visibility above has already changed by the time isUpdate
                            // is checked. When isUpdate is false, the panels switch but the camera
                            // is not called.
                            if (!isUpdate)
                                return;
                            if(settingWaitGrid != null)
                            {
                                settingWaitGrid.Visibility = Visibility.Visible;
                            }
                            // The snapshot index is passed to SetVoiceRecording after a cast to
                            // IsEnableStatement through ushort. The cast keeps the number and only
                            // changes the type.
                            await Task.Run(() =>
                            {
                                global_var.selectCamera.SetVoiceRecording((DriveProBody.DPBClass.IsEnableStatement)(ushort)value);
                            });
                            if (settingWaitGrid != null)
                            {
                                settingWaitGrid.Visibility = Visibility.Collapsed;
                            }
                            // Tracking runs on the UI thread once the camera call has returned. It
                            // is skipped when that call throws, because control jumps to the
                            // catch.
                            global_var.GA4tracker.trackEventAsync(parameters, EventName.DeviceSettings, global_var.selectCamera.Model);
                            parameters = null;
                        }
                    }
                    catch (Exception exc)
                    {
                        if (settingWaitGrid != null)
                        {
                            settingWaitGrid.Visibility = Visibility.Collapsed;
                        }
                        string errorMessage = "Set DeviceSnapShot Exception\n" + exc.Message;
                        ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[]
                          {
                            ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                          };
                        Crashes.TrackError(exc, null, attachments);
                        SentrySdk.CaptureMessage(exc.Message, configureScope =>
                        {
                            configureScope.Level = SentryLevel.Warning;
                            byte[] utf8bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                            configureScope.AddAttachment(utf8bytes, "Info.txt");

                        });
                    }
                    break;
                default:
                    // Non-WIFI models use the IR combo. Here choosing IR shows the IR row, and
                    // VOICE shows the sample-rate row instead.
                    value = DeviceSnapShot_IR.SelectedIndex;
                    try
                    {
                        Dictionary<string, object> parameters = null;
                        if (global_var.selectCamera.settings.VOICE_RECORDING != value)
                        {
                            parameters = new Dictionary<string, object>();
                            if (value == (int)DriveProBody.DPBClass.VOICE_RECORDING.IR)
                            {
                                IRPanel.Visibility = Visibility.Visible;
                                SampleratePanel.Visibility = Visibility.Collapsed;
                                parameters[EventParameter.Snapshot] = "IR" + (DriveProBody.DPBClass.VOICE_SAMPLERATE)(ushort)value;
                            }
                            else if (value == (int)DriveProBody.DPBClass.VOICE_RECORDING.VOICE)
                            {
                                IRPanel.Visibility = Visibility.Collapsed;
                                SampleratePanel.Visibility = Visibility.Visible;
                                parameters[EventParameter.Snapshot] = "Voice" + (DriveProBody.DPBClass.VOICE_SAMPLERATE)(ushort)value;
                            }

                            if (!isUpdate)
                                return;
                            if (settingWaitGrid != null)
                            {
                                settingWaitGrid.Visibility = Visibility.Visible;
                            }
                            await Task.Run(() =>
                            {
                                global_var.selectCamera.SetVoiceRecording((DriveProBody.DPBClass.IsEnableStatement)(ushort)value);
                            });
                            if (settingWaitGrid != null)
                            {
                                settingWaitGrid.Visibility = Visibility.Collapsed;
                            }
                            global_var.GA4tracker.trackEventAsync(parameters, EventName.DeviceSettings, global_var.selectCamera.Model);
                            parameters = null;
                        }
                    }
                    catch (Exception exc)
                    {
                        if (settingWaitGrid != null)
                        {
                            settingWaitGrid.Visibility = Visibility.Collapsed;
                        }
                        string errorMessage = "Set DeviceSnapShot Exception\n" + exc.Message;
                        // Only this branch also sends a legacy Gtracker exception event, tagged
                        // with the snapshot-button action and the camera model.
                        global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_SnapshotButton, global_var.selectCamera.Model);
                        ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[]
                          {
                            ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                          };
                        Crashes.TrackError(exc, null, attachments);
                        SentrySdk.CaptureMessage(exc.Message, configureScope =>
                        {
                            configureScope.Level = SentryLevel.Warning;
                            byte[] utf8bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                            configureScope.AddAttachment(utf8bytes, "Info.txt");

                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends a new voice sample rate when the index differs from the stored VOICE_SAMPLERATE.
        /// The index is cast through ushort to VOICE_SAMPLERATE.
        /// </summary>
        private async void DeviceSampleRate_DropDownClosed(object sender, EventArgs e)
        {
            int value = DeviceSampleRate.SelectedIndex;
            try
            {
                if (!isUpdate)
                    return;
                if(global_var.selectCamera.settings.VOICE_SAMPLERATE != value)
                {
                    
                    if(settingWaitGrid != null)
                    {
                        settingWaitGrid.Visibility = Visibility.Visible;
                    }
                    await Task.Run(() =>
                    {
                        global_var.selectCamera.SetVoiceRecordingSR((DriveProBody.DPBClass.VOICE_SAMPLERATE)(ushort)value);
                        // The analytics call runs on the worker thread after SetVoiceRecordingSR.
                        // It is skipped when that call throws. The parameter is the sample-rate
                        // enum text.
                        global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                    {
                        {EventParameter.AudioSampleRate, ((DriveProBody.DPBClass.VOICE_SAMPLERATE)(ushort)value).ToString()}
                    }, EventName.DeviceSettings, global_var.selectCamera.Model);
                    });
                    if (settingWaitGrid != null)
                    {
                        settingWaitGrid.Visibility = Visibility.Collapsed;
                    }
                }
                
            }
            catch (Exception exc)
            {
                if (settingWaitGrid != null)
                {
                    settingWaitGrid.Visibility = Visibility.Collapsed;
                }
                string errorMessage = "Set DeviceSampleRate Exception\n" + exc.Message;
                ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[]
                {
                ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                };
                Crashes.TrackError(exc, null, attachments);
                SentrySdk.CaptureMessage(exc.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    byte[] utf8bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(utf8bytes, "Info.txt");

                });
            }
        }

        /// <summary>
        /// Reads the two radio buttons and sends 0 for OFF or 1 for ON. Unlike the drop-down
        /// handlers, it does not compare with the stored HWKEY_RESET, so every Checked event sends
        /// a value while isUpdate is true.
        /// </summary>
        private async void HWReset_Checked(object sender, RoutedEventArgs e)
        {
            // Declared outside the try so the catch can put the same value into its tracking
            // label.
            int value = 0;
            try
            {
                if (!isUpdate)
                    return;
                // IsChecked is a nullable bool, so it is compared with true and false explicitly.
                // Any other combination, such as both buttons unchecked, keeps the value at 0.
                if(HWResetOFF.IsChecked == true && HWResetON.IsChecked == false)
                {
                    value = 0;
                }
                else if(HWResetOFF.IsChecked == false && HWResetON.IsChecked == true)
                {
                    value = 1;
                }

                // There is no stored-value check here. Re-checking the current option still calls
                // SetResetFunctionButton.
                if (settingWaitGrid != null)
                {
                    settingWaitGrid.Visibility = Visibility.Visible;
                }
                await Task.Run(() =>
                {
                    global_var.selectCamera.SetResetFunctionButton((DriveProBody.DPBClass.IsEnableStatement)(ushort)value);
                });
                if (settingWaitGrid != null)
                {
                    settingWaitGrid.Visibility = Visibility.Collapsed;
                }
                // Runs only after the camera call succeeds. The parameter is the IsEnableStatement
                // text for 0 or 1.
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                    {
                        {EventParameter.HWReset, ((DriveProBody.DPBClass.IsEnableStatement)(ushort)value).ToString()}
                    }, EventName.DeviceSettings, global_var.selectCamera.Model);
            }
            catch (Exception exc)
            {
                if (settingWaitGrid != null)
                {
                    settingWaitGrid.Visibility = Visibility.Collapsed;
                }
                string errorMessage = "Set HWReset Exception\n" + exc.Message;
                // The legacy exception event label is the action name, a space, then the
                // IsEnableStatement text of the value that failed.
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_ResetUsingFunctionButtons + " "+((DriveProBody.DPBClass.IsEnableStatement)(ushort)value).ToString(), global_var.selectCamera.Model, null);
                ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[]
                      {
                        ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                      };
                Crashes.TrackError(exc, null, attachments);
                SentrySdk.CaptureMessage(exc.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    byte[] utf8bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(utf8bytes, "Info.txt");

                });
            }
        }

        /// <summary>
        /// Sends a new IR switch state when the index differs from the stored IRSWITCH. The index
        /// is cast through ushort to IRSWITCH, and the analytics event is sent on the worker after
        /// the camera call.
        /// </summary>
        private async void DeviceIR_DropDownClosed(object sender, EventArgs e)
        {
            int value = DeviceIR.SelectedIndex;
            try
            {
                if (!isUpdate)
                    return;
                if(global_var.selectCamera.settings.IRSWITCH != value)
                {
                    
                    if(settingWaitGrid != null)
                    {
                        settingWaitGrid.Visibility = Visibility.Visible;
                    }
                    await Task.Run(() =>
                    {
                        global_var.selectCamera.SetIRStatus((DriveProBody.DPBClass.IRSWITCH)(ushort)value);
                        global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                    {
                        {EventParameter.InfraredLED, ((DriveProBody.DPBClass.IRSWITCH)(ushort)value).ToString()}
                    }, EventName.DeviceSettings, global_var.selectCamera.Model);
                    });
                    if (settingWaitGrid != null)
                    {
                        settingWaitGrid.Visibility = Visibility.Collapsed;
                    }
                }
                
                
            }
            catch (Exception exc)
            {
                if (settingWaitGrid != null)
                {
                    settingWaitGrid.Visibility = Visibility.Collapsed;
                }
                string errorMessage = "Set DeviceIR Exception\n" + exc.Message;
                ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[]
                      {
                        ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                      };
                Crashes.TrackError(exc, null, attachments);
                SentrySdk.CaptureMessage(exc.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    byte[] utf8bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(utf8bytes, "Info.txt");

                });
            }
        }
        /// <summary>
        /// Sets the camera clock to the PC time on a worker thread, then aligns the time zone combo
        /// and shows a result dialog. This handler has no try/catch and does not check isUpdate.
        /// </summary>
        private async void SynTime_Click(object sender, RoutedEventArgs e)
        {
            bool res = false;
            if(settingWaitGrid != null)
            {
                settingWaitGrid.Visibility= Visibility.Visible;
            }
            // res is assigned inside the lambda. It is read only after the await, when the worker
            // has finished.
            await Task.Run(() => {
                res = SyncTime(global_var.selectCamera);
            });
            if (settingWaitGrid != null)
            {
                settingWaitGrid.Visibility = Visibility.Collapsed;
            }

            ModernDialog dialog = new ModernDialog();
            if (res)
            {
                // The current offset's TimeSpan text is parsed into a TIME_ZONE, and its numeric
                // value becomes the combo index. For example, an offset of eight hours gives the
                // text 08:00:00, and a negative five-hour offset gives -05:00:00.
                TimeSpan ts = TimeZoneHelper.getCurrentTimeSpan();
                var time_zone = TimeZoneHelper.ParseIntoTIME_ZONE(ts.ToString());
                DeviceTimeZone.SelectedIndex = (int)time_zone;
                // Called directly, and not awaited. It sends the time zone only if the new index
                // differs from the stored TIME_ZONE and isUpdate is true. The method returns at
                // its first await, and the rest of this handler continues.
                DeviceTimeZone_DropDownClosed(sender, e);
                // GetDateTime must return exactly 14 digits in the yyyyMMddHHmmss form. A null
                // provider means the current culture is used, and AllowWhiteSpaces accepts
                // surrounding spaces.
                DateTime c = DateTime.ParseExact(global_var.selectCamera.GetDateTime(),
                                        "yyyyMMddHHmmss",
                                        null,
                                        System.Globalization.DateTimeStyles.AllowWhiteSpaces);
                // Reformatted for the success message. The seconds are dropped.
                string cFormat = c.ToString("yyyy/MM/dd HH:mm");
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                    {
                        {EventParameter.Click, Click.SynTime}
                    }, EventName.DeviceSettings, global_var.selectCamera.Model);
                dialog = MyDialog(dialog, DockingApp.Resources.Resources.strSyncPCTime + "\r\n" + cFormat, DockingApp.Resources.Resources.strSuccess, res);
            }
            else {
                // On failure, an Exception analytics event is sent instead of the click event, and
                // the dialog shows the fail icon and title.
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                    {
                        {EventParameter.ExcDeviceSettings, ExcDeviceSettings.SynTime}
                    }, EventName.Exception, global_var.selectCamera.Model);
                dialog = MyDialog(dialog, DockingApp.Resources.Resources.strSyncPCTime + DockingApp.Resources.Resources.strFail, DockingApp.Resources.Resources.strFail, res);
            }
            dialog.ShowDialog();
        }
        /// <summary>
        /// Takes the local time and the offset at the moment of the call and passes both to
        /// SetDateTime. Its bool is the result. The caller runs it on a worker thread.
        /// </summary>
        public bool SyncTime(DriveProBody.AlraTia.Camera dpbInfo)
        {
            DateTime pcDate = DateTime.Now;
            TimeSpan offset = TimeZoneHelper.getCurrentTimeSpan();
            DriveProBody.DPBClass.TIME_ZONE time_zone = TimeZoneHelper.ParseIntoTIME_ZONE(offset.ToString());
            return dpbInfo.SetDateTime(pcDate, time_zone);
        }

        /// <summary>
        /// Sends a new GPS state when the index differs from the stored GPS. The index is cast
        /// through ushort to IsEnableStatement, and the analytics event is sent on the worker after
        /// the camera call.
        /// </summary>
        private async void DeviceGPS_DropDownClosed(object sender, EventArgs e)
        {
            int value = DeviceGPS.SelectedIndex;
            try
            {
                if (!isUpdate)
                    return;
                if(global_var.selectCamera.settings.GPS != value)
                {
                    
                    if(settingWaitGrid != null)
                    {
                        settingWaitGrid.Visibility = Visibility.Visible;
                    }
                    await Task.Run(() =>
                    {
                        global_var.selectCamera.SetGPSStatus((DriveProBody.DPBClass.IsEnableStatement)(ushort)value);
                        global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                    {
                        {EventParameter.GPS, ((DriveProBody.DPBClass.IsEnableStatement)(ushort)value).ToString()}
                    }, EventName.DeviceSettings, global_var.selectCamera.Model);
                    });
                    if (settingWaitGrid != null)
                    {
                        settingWaitGrid.Visibility = Visibility.Collapsed;
                    }
                }
                
            }
            catch (Exception exc)
            {
                if (settingWaitGrid != null)
                {
                    settingWaitGrid.Visibility = Visibility.Collapsed;
                }
                string errorMessage = "Set DeviceIR Exception\n" + exc.Message;
                ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[]
                      {
                        ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                      };
                Crashes.TrackError(exc, null, attachments);
                SentrySdk.CaptureMessage(exc.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    byte[] utf8bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(utf8bytes, "Info.txt");

                });
            }
        }

        /// <summary>
        /// Sends a new Bluetooth state when the index differs from the stored BLUETOOTH value. It
        /// uses the same cast and worker-thread tracking as the GPS handler.
        /// </summary>
        private async void DeviceBlueTooth_DropDownClosed(object sender, EventArgs e)
        {
            int value = DeviceBlueTooth.SelectedIndex;
            try
            {
                if (!isUpdate)
                    return;
                if(global_var.selectCamera.settings.BLUETOOTH != value)
                {
                    
                    if(settingWaitGrid != null)
                    {
                        settingWaitGrid.Visibility = Visibility.Visible;
                    }
                    await Task.Run(() =>
                    {
                        global_var.selectCamera.SetBlueToothStatus((DriveProBody.DPBClass.IsEnableStatement)(ushort)value);
                        global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                    {
                        {EventParameter.BlueTooth, ((DriveProBody.DPBClass.IsEnableStatement)(ushort)value).ToString()}
                    }, EventName.DeviceSettings, global_var.selectCamera.Model);
                    });
                    if (settingWaitGrid != null)
                    {
                        settingWaitGrid.Visibility = Visibility.Collapsed;
                    }
                }
                
            }
            catch (Exception exc)
            {
                if (settingWaitGrid != null)
                {
                    settingWaitGrid.Visibility = Visibility.Collapsed;
                }
                string errorMessage = "Set DeviceIR Exception\n" + exc.Message;
                ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[]
                      {
                        ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                      };
                Crashes.TrackError(exc, null, attachments);
                SentrySdk.CaptureMessage(exc.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    byte[] utf8bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(utf8bytes, "Info.txt");

                });
            }
        }
        

        /// <summary>
        /// Sends a new light frequency when the index differs from the stored LIGHTFREQ. The index
        /// is cast through ushort to LIGHTFREQ. This event is tracked under VideoSettings rather
        /// than DeviceSettings.
        /// </summary>
        private async void DeviceLightFreq_DropDownClosed(object sender, EventArgs e)
        {
            int value = DeviceLightFreq.SelectedIndex;
            try
            {
                if (!isUpdate)
                    return;
                if(global_var.selectCamera.settings.LIGHTFREQ != value)
                {
                    
                    if(settingWaitGrid != null)
                    {
                        settingWaitGrid.Visibility = Visibility.Visible;
                    }
                    await Task.Run(() =>
                    {
                        global_var.selectCamera.SetLightFrequency((DriveProBody.DPBClass.LIGHTFREQ)(ushort)value);
                        global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                        {
                            {EventParameter.LightFrequency, ((DriveProBody.DPBClass.LIGHTFREQ)(ushort)value).ToString()}
                        }, EventName.VideoSettings, global_var.selectCamera.Model);
                    });
                    if (settingWaitGrid != null)
                    {
                        settingWaitGrid.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception exc)
            {
                if (settingWaitGrid != null)
                {
                    settingWaitGrid.Visibility = Visibility.Collapsed;
                }
                string errorMessage = "Set DeviceLightFreq Exception\n" + exc.Message;
                ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[]
                      {
                        ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                      };
                Crashes.TrackError(exc, null, attachments);
                SentrySdk.CaptureMessage(exc.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    byte[] utf8bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(utf8bytes, "Info.txt");

                });
            }
        }

        /// <summary>
        /// Fills the dialog that is passed in and returns that same dialog. Its content is a
        /// message control whose icon depends on result, and it has a single confirm button that
        /// closes it. The caller still has to call ShowDialog.
        /// </summary>
        private ModernDialog MyDialog(ModernDialog dialog, string text, string title, bool result)
        {
            DockingApp.Pages.NewTools.MsgDialog message = new DockingApp.Pages.NewTools.MsgDialog();
            message.setResultIcon(result);
            // The button style is based on the PawButton resource. FindResource throws when that
            // key is not found in scope.
            Button button = new Button() { Content = DockingApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
            dialog.Buttons = new Button[] { button };
            dialog.Title = title;
            dialog.Content = message;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            message.MsgText.Text = text;
            // The lambda captures this dialog, so the button always closes the window it was built
            // for.
            button.Click += (ss, ee) => { dialog.Close(); };
            return dialog;
        }
        /// <summary>
        /// The HWReset popup stays open only while the pointer is over the button, and the matching
        /// MouseLeave closes it.
        /// </summary>
        private void BtnNotifiy_MouseEnter(object sender, MouseEventArgs e)
        {
            HWResetPopup.IsOpen = true;
        }

        private void BtnNotifiy_MouseLeave(object sender, MouseEventArgs e)
        {
            HWResetPopup.IsOpen = false;
        }

        /// <summary>
        /// Opens a fixed-size 400 by 250 modal dialog whose content edits the selected camera's
        /// alert settings. ShowDialog blocks until the confirm button or the window closes it.
        /// </summary>
        private void StealthSetting_Click(object sender, RoutedEventArgs e)
        {
            Button btnConfirm = new Button() { Content = DockingApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
            ModernDialog dialogStealthModeSettings = new ModernDialog()
            {
                Title = DockingApp.Resources.Resources.strDeviceAlerts,
                Buttons = new Button[] { btnConfirm },
                Width = 400,
                Height = 250,
            };


            // The confirm button is passed to the content as well as placed on the dialog, so the
            // content can refer to the same button.
            StealthModeSettings content = new StealthModeSettings(global_var.selectCamera,new Button[] { btnConfirm });
            dialogStealthModeSettings.Content = content;

            // Setting DialogResult to true records that the dialog was confirmed before it closes.
            btnConfirm.Click += (ss, ee) =>
            {
                dialogStealthModeSettings.DialogResult = true;
                dialogStealthModeSettings.Close();
            };
            dialogStealthModeSettings.ShowDialog();
        }
    }
}

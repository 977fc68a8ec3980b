/*
 * Resets the selected device either to its default settings or by erasing all of its data. Both
 * buttons go through ResetClickStart, which stores the chosen mode in bEraseData. If the device is
 * locked it asks for a password, and offers the forgot-password flow once failures reach the
 * limit. It then opens the modal confirmation built by MyDialog, whose OK handler runs
 * DoResetAndFormat on a background task and writes 1 or -1 into formatResult. After the modal
 * returns, ResetClickStart reads that value to report the outcome, while a global flag checked on
 * layout updates decides whether the reset controls are shown.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Sentry;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static DockingApp.USBCamera;

namespace DockingApp.Pages.NewTools
{
    /// <summary>
    /// NewDeviceReset.xaml 的互動邏輯
    /// </summary>
    public partial class NewDeviceReset : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Holds the most recent confirmation dialog; each reset run replaces it with a fresh one
        /// from MyDialog.
        /// </summary>
        private ModernDialog startDialog = new ModernDialog();
        /// <summary>
        /// Carries the reset outcome from the dialog's OK handler back to ResetClickStart: 1 means
        /// success, -1 means failure, and 0 means cancelled or not yet run. It is set back to 0
        /// after each run.
        /// </summary>
        private int formatResult = 0;
        /// <summary>
        /// Chooses between erasing all data and resetting only the settings. ResetClickStart must
        /// set it before MyDialog and DoResetAndFormat read it.
        /// </summary>
        private bool bEraseData;

        public NewDeviceReset()
        {
            InitializeComponent();
            // The reset text and button stay hidden until UserControl_LayoutUpdated_1 finds a
            // selected device that reports itself resetable.
            ResetMsg.Visibility = System.Windows.Visibility.Collapsed;
            ResetMsg1.Visibility = System.Windows.Visibility.Collapsed;
            ResetBtn.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void ResetAllBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetClickStart(true);
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetClickStart(false);
        }

        /// <summary>
        /// The method is async void because it is a UI event continuation, but every dialog it
        /// opens is modal. Each ShowDialog call blocks here, so the steps run in strict order:
        /// password, confirmation, then result.
        /// </summary>
        private async void ResetClickStart(bool bEraseAllData)
        {
            DriveProBody.AlraTia.Camera dpbInfo = global_var.selectCamera;
            string password = null;
            bool bIsDB5013 = false;

            // Marks the tools as busy for the whole flow. Both the early return after a cancelled
            // password and the final line clear it again.
            DockingApp.NewTools.Executing = true;
            bEraseData = bEraseAllData;

            // The reset flow runs only for devices whose isBindingSW is false; bound devices fall
            // through to the warning dialog at the end.
            if (dpbInfo.cameraInfo.isBindingSW) bIsDB5013 = false;
            else bIsDB5013 = true;
            if (bIsDB5013)
            {
                bool isClickForgotPwd = false;
                // An unlocked device skips the password prompt, so password stays null and
                // isClickForgotPwd stays false.
                if (dpbInfo.cameraInfo.islock)
                {
                    var dialogPWDcheck = new ModernDialog();
                    PasswordEnter PWDEnter = new PasswordEnter();

                    dialogPWDcheck.Title = DockingApp.Resources.Resources.strUnlockDevice;
                    dialogPWDcheck.Content = PWDEnter;
                    dialogPWDcheck.SizeToContent = SizeToContent.WidthAndHeight;

                    Button btn_OK = new Button
                    {
                        Content = DockingApp.Resources.Resources.strConfirm,
                        Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
                    };

                    Button btn_Cancel = new Button
                    {
                        Content = DockingApp.Resources.Resources.strCancel,
                        Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
                    };
                    TextBlock txt_ForgotPwd = new TextBlock
                    {
                        Text = DockingApp.Resources.Resources.strForgotPwd,
                        Cursor = System.Windows.Input.Cursors.Hand,
                        Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#007AFF"))
                    };
                    // If earlier attempts already reached the limit, the forgot-password link is
                    // shown and the password box is put into its maximum-error state.
                    if (dpbInfo.cameraInfo.passwordErrorCnt >= global_var.passwordErrorMaximumTimes)
                    {
                        // Show ForgotPwd 
                        txt_ForgotPwd.Visibility = Visibility.Visible;
                        btn_OK.IsEnabled = false;
                        PWDEnter.ReachPasswordErrorMaximum();
                    }
                    else
                    {
                        // Hide ForgotPwd
                        txt_ForgotPwd.Visibility = Visibility.Collapsed;
                    }
                    // OK starts disabled in every case. The PasswordChanged handler below enables
                    // it only once at least 8 characters are typed, so for example a 7-character
                    // entry keeps it off.
                    btn_OK.IsEnabled = false;
                    PWDEnter.PasswordBox.PasswordChanged += delegate (object ss, RoutedEventArgs ee)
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
                    // Closing with DialogResult true lets the check after ShowDialog pass. The
                    // flag then routes the flow to ForgotPasswordFlow instead of the reset.
                    txt_ForgotPwd.MouseLeftButtonUp += delegate (object ss, MouseButtonEventArgs ee)
                    {
                        isClickForgotPwd = true;
                        dialogPWDcheck.DialogResult = true;
                        dialogPWDcheck.Close();
                    };
                    // All three controls are disabled while the password is verified
                    // asynchronously, so a second click cannot start another check before the
                    // first one finishes.
                    btn_OK.Click += async delegate (object ss, RoutedEventArgs ee)
                    {
                        txt_ForgotPwd.IsEnabled = false;
                        btn_OK.IsEnabled = false;
                        btn_Cancel.IsEnabled = false;
                        // Check the password if it is correct.
                        var bPasswordConfirm = await PWDEnter.PasswordConfirmDialog(dpbInfo);
                        if (bPasswordConfirm)
                        {
                            dialogPWDcheck.DialogResult = true;
                            // The password is kept only after it has been confirmed; it is later
                            // passed on to ResetCameraSettings.
                            password = PWDEnter.PasswordBox.Password.ToString();
                            dialogPWDcheck.Close();
                        }
                        else
                        {
                            // The link appears on the exact failure that makes the error count
                            // equal the limit, and OK is disabled again.
                            if (dpbInfo.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                            {
                                // Show ForgotPwd 
                                txt_ForgotPwd.Visibility = Visibility.Visible;
                                btn_OK.IsEnabled = false;
                            }
                            txt_ForgotPwd.IsEnabled = true;
                            btn_Cancel.IsEnabled = true;
                            // When the password control reports that it has finished, the dialog
                            // closes without DialogResult being set to true.
                            if (PWDEnter.FinishResult == true)
                            {
                                dialogPWDcheck.Close();
                            }
                        }
                    };

                    btn_Cancel.Click += delegate (object ss, RoutedEventArgs ee)
                    {
                        dialogPWDcheck.DialogResult = false;

                        dialogPWDcheck.Close();
                    };
                    Grid g = new Grid();

                    g.Children.Add(txt_ForgotPwd);

                    dialogPWDcheck.Buttons = new[] { btn_OK, btn_Cancel };
                    // The forgot-password link sits in a separate grid of the dialog, beside the
                    // OK and Cancel buttons.
                    dialogPWDcheck.Grids = new[] { g };

                    dialogPWDcheck.ShowDialog();
                    // Only a true result continues. Cancel sets false, which ends the flow here
                    // and clears the busy flag.
                    if (dialogPWDcheck.DialogResult.Value != true)
                    {
                        DockingApp.NewTools.Executing = false;
                        return;
                    }
                }

                if (isClickForgotPwd == true)
                {
                    ForgotPassword.ForgotPasswordFlow(dpbInfo);
                }
                else
                {
                    try
                    {
                        string tmpMsg = "";

                        // In this branch isBindingSW is always false, so the message depends only
                        // on bEraseData: a settings-only reset shows Msg_ResetDefault, and a full
                        // erase shows Msg_Reset_Query.
                        if (dpbInfo.cameraInfo.isBindingSW || bEraseData == false)
                        {
                            tmpMsg = DockingApp.Resources.Resources.Msg_ResetDefault + " \r" + DockingApp.Resources.Resources.Msg_BackupCont_Query;
                        }
                        else
                        {
                            tmpMsg = DockingApp.Resources.Resources.Msg_Reset_Query + " \r" + DockingApp.Resources.Resources.Msg_BackupCont_Query;
                        }

                        startDialog = MyDialog(tmpMsg, DockingApp.Resources.Resources.strResetDevice, dpbInfo, password);
                        startDialog.SizeToContent = SizeToContent.WidthAndHeight;
                        // ShowDialog blocks until the confirmation closes. By then the OK handler
                        // inside MyDialog has awaited DoResetAndFormat and stored its outcome in
                        // formatResult, or Cancel has stored 0.
                        startDialog.ShowDialog();

                        if (formatResult > 0)
                        {
                            // After a successful reset the device clock is set again from the PC's
                            // local time and time zone.
                            bool bTimeSetResult = SyncTime(dpbInfo);

                            ModernDialog dialog = GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strResetDevice, GeneralDialog.ResultStatus.Success, "");
                            dialog.ShowDialog();

                            //Refresh firmware info and show the function entry.
                            DockingApp.NewTools.Refresh = true;
                        }
                        else if (formatResult < 0)
                        {
                            string tmpmsg = DockingApp.Resources.Resources.strFail + "\n" + DockingApp.Resources.Resources.strRetryFormat;
                            ModernDialog dialog = GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strResetDevice, GeneralDialog.ResultStatus.Fail, tmpmsg);
                            dialog.ShowDialog();
                        }
                        // formatResult is cleared so the next run starts from 0 and a cancelled
                        // run shows no result dialog.
                        formatResult = 0;
                    }
                    catch (Exception ee)
                    {
                        // The same error text goes to App Center as a tracked error and to Sentry
                        // as a warning message, each with an Info.txt attachment. A failure dialog
                        // is shown afterwards.
                        string errorMessage = "DoResetAndFormat Exception.\n" + ee.Message;
                        var attachment = Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ee, null, attachment);
                        SentrySdk.CaptureMessage(ee.Message, delegate (Scope configureScope)
                        {
                            configureScope.Level = SentryLevel.Warning;

                            byte[] newLog = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                            configureScope.AddAttachment(newLog, "Info.txt");
                        });
                        ModernDialog dialog = GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strResetDevice, GeneralDialog.ResultStatus.Fail, "");
                        dialog.ShowDialog();
                        formatResult = 0;
                    }
                }
            }
            else
            {
                // Devices that report isBindingSW get only a warning dialog with a single OK
                // button, and no reset is attempted.
                var dialog = new ModernDialog();
                MsgDialog msgDialog = new MsgDialog();
                Button btn_OK = new Button
                {
                    Content = DockingApp.Resources.Resources.strConfirm
                };

                dialog.Buttons = new[] { btn_OK };

                dialog.Title = DockingApp.Resources.Resources.strWarning;
                dialog.Content = msgDialog;
                msgDialog.MsgText.Text = "Not support";

                btn_OK.Click += delegate (object ss, RoutedEventArgs ee)
                {
                    dialog.Close();
                };
                dialog.ShowDialog();
            }
            DockingApp.NewTools.Executing = false;
        }

        /// <summary>
        /// Reads the PC's local time and its current offset, converts the offset's string form into
        /// the device's TIME_ZONE type, and returns whatever SetDateTime reports.
        /// </summary>
        bool SyncTime(DriveProBody.AlraTia.Camera dpbInfo)
        {
            DateTime dt = DateTime.Now;
            TimeSpan timespan = TimeZoneHelper.getCurrentTimeSpan();
            DriveProBody.DPBClass.TIME_ZONE tz = TimeZoneHelper.ParseIntoTIME_ZONE(timespan.ToString());
            bool result = dpbInfo.SetDateTime(dt, tz);
            return result;
        }

        /// <summary>
        /// bEraseData picks the operation: a factory reset honouring isCompleteFormat, or a
        /// settings reset that uses the password. The blocking device call runs on a separate task
        /// so the UI thread stays free while the wait text is shown. Success returns 1 and failure
        /// returns -1, and each outcome sends its own analytics event.
        /// </summary>
        private async Task<int> DoResetAndFormat(DPBInfo dpbInfo, string password, bool isCompleteFormat = true)
        {
            bool result = false;
            if (bEraseData)
            {
                // isCompleteFormat defaults to true. It becomes false only when the quick-format
                // option is offered and ticked.
                result = await Task.Factory.StartNew(() => { return dpbInfo.camera.ResetToFactory(isCompleteFormat); });
            }
            else
            {
                result = await Task.Factory.StartNew(() => { return dpbInfo.camera.ResetCameraSettings(password); });
            }
            if (result)
            {
                DateTime dt = DateTime.Now;
                TimeSpan timespan = TimeZoneHelper.getCurrentTimeSpan();
                DriveProBody.DPBClass.TIME_ZONE tz = TimeZoneHelper.ParseIntoTIME_ZONE(timespan.ToString());
                dpbInfo.camera.SetDateTime(dt, tz);
                // Once the device is reset, its cached GPS offline data no longer exists, so the
                // status flag is cleared.
                dpbInfo.status.HasGPSOfflineData = false;
                // Tracking Analytics
                var GAeventInfo = new Dictionary<string, object> { };
                if (bEraseData == true)
                {
                    // Success is reported to both the older tracker and GA4, tagged with the
                    // device model and the reset kind.
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Tools, TrackingClasses.Action.Tools_ResetAll, dpbInfo.camera.model, null);
                    GAeventInfo.Add(TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.ResetAll);
                }
                else
                {
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Tools, TrackingClasses.Action.Tools_ResetToDefault, dpbInfo.camera.model, null);
                    GAeventInfo.Add(TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.ResetToDefault);
                }
                global_var.GA4tracker.trackEventAsync(GAeventInfo, TrackingClasses_GA4.EventName.Tools, dpbInfo.camera.model);
                return 1;
            }
            else
            {
                var GAeventInfo = new Dictionary<string, object> { };
                if (bEraseData == true)
                {
                    GAeventInfo.Add(TrackingClasses_GA4.EventParameter.ExcTools, TrackingClasses_GA4.ExcTools.ResetAll);
                }
                else
                {
                    GAeventInfo.Add(TrackingClasses_GA4.EventParameter.ExcTools, TrackingClasses_GA4.ExcTools.ResetToDefault);
                }

                // A failure is sent as a GA4 exception event that names which reset was attempted.
                global_var.GA4tracker.trackEventAsync(GAeventInfo, TrackingClasses_GA4.EventName.Exception, dpbInfo.camera.model);

                return -1;
            }
        }

        /// <summary>
        /// This overload is the one the confirm dialog calls, since it passes a AlraTia.Camera.
        /// </summary>
        private async Task<int> DoResetAndFormat(DriveProBody.AlraTia.Camera dpbInfo, string password, bool isCompleteFormat = true)
        {
            // Works like the DPBInfo overload, except that it calls the camera object directly. On
            // success it neither clears the GPS offline flag nor sends the older tracker event.
            bool result = false;
            if (bEraseData)
            {
                result = await Task.Factory.StartNew(() => { return dpbInfo.ResetToFactory(isCompleteFormat); });
            }
            else
            {
                result = await Task.Factory.StartNew(() => { return dpbInfo.ResetCameraSettings(password); });
            }
            if (result)
            {
                DateTime dt = DateTime.Now;
                TimeSpan timespan = TimeZoneHelper.getCurrentTimeSpan();
                DriveProBody.DPBClass.TIME_ZONE tz = TimeZoneHelper.ParseIntoTIME_ZONE(timespan.ToString());
                // The device clock is resynced right after the reset; its result is not checked
                // here.
                dpbInfo.SetDateTime(dt, tz);
                // Tracking Analytics
                var GAeventInfo = new Dictionary<string, object> { };
                if (bEraseData == true)
                {
                    GAeventInfo.Add(TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.ResetAll);
                }
                else
                {
                    GAeventInfo.Add(TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.ResetToDefault);
                }
                global_var.GA4tracker.trackEventAsync(GAeventInfo, TrackingClasses_GA4.EventName.Tools, dpbInfo.cameraInfo.model);
                
                return 1;
            }
            else
            {
                var GAeventInfo = new Dictionary<string, object> { };
                if (bEraseData == true)
                {
                    GAeventInfo.Add(TrackingClasses_GA4.EventParameter.ExcTools, TrackingClasses_GA4.ExcTools.ResetAll);
                }
                else
                {
                    GAeventInfo.Add(TrackingClasses_GA4.EventParameter.ExcTools, TrackingClasses_GA4.ExcTools.ResetToDefault);
                }

                global_var.GA4tracker.trackEventAsync(GAeventInfo, TrackingClasses_GA4.EventName.Exception, dpbInfo.cameraInfo.model);

                return -1;
            }
        }

        /// <summary>
        /// LayoutUpdated fires often, so the work is gated by a global flag. The flag is cleared
        /// before anything else, so each request is handled once even if an exception follows. When
        /// no camera is selected, the visibility is left as it was.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            if (global_var.isRefreshResetTools == true)
            {
                global_var.isRefreshResetTools = false;
                try
                {
                    if (global_var.selectCamera != null)
                    {
                        DriveProBody.AlraTia.Camera dpbInfo = global_var.selectCamera;
                        // A uuid that is null, empty or only whitespace is treated as having no
                        // usable device, so the reset controls are hidden.
                        if (string.IsNullOrEmpty(dpbInfo.cameraInfo.uuid) || string.IsNullOrWhiteSpace(dpbInfo.cameraInfo.uuid))
                        {
                            ResetMsg.Visibility = System.Windows.Visibility.Collapsed;
                            ResetMsg1.Visibility = System.Windows.Visibility.Collapsed;
                            ResetBtn.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            // The device's own resetable flag decides whether the text and button
                            // are shown.
                            bool bResetable = dpbInfo.cameraInfo.resetable;
                            if (!bResetable)
                            {
                                ResetMsg.Visibility = System.Windows.Visibility.Collapsed;
                                ResetMsg1.Visibility = System.Windows.Visibility.Collapsed;
                                ResetBtn.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            else
                            {
                                ResetMsg.Visibility = System.Windows.Visibility.Visible;
                                ResetMsg1.Visibility = System.Windows.Visibility.Visible;
                                ResetBtn.Visibility = System.Windows.Visibility.Visible;
                            }
                        }
                    }
                }
                catch (Exception r_ex)
                {
                    // On any error the controls are hidden before the error is reported to App
                    // Center and Sentry.
                    ResetMsg.Visibility = System.Windows.Visibility.Collapsed;
                    ResetMsg1.Visibility = System.Windows.Visibility.Collapsed;
                    ResetBtn.Visibility = System.Windows.Visibility.Collapsed;
                    string errorMessage = r_ex.Message;
                    var attachment = Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(r_ex, null, attachment);
                    SentrySdk.CaptureMessage(r_ex.Message, delegate (Scope scope)
                    {
                        scope.Level = SentryLevel.Warning;

                        byte[] newLog = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                        scope.AddAttachment(newLog, "Info.txt");
                    });
                }
            }
        }

        /// <summary>
        /// Builds one of two dialogs. With a device it builds the confirmation that performs the
        /// reset; with a null device it builds a result dialog with only OK. The caller must show
        /// the returned dialog itself.
        /// </summary>
        private ModernDialog MyDialog(string text, string title, DriveProBody.AlraTia.Camera dpbInfo = null, string password = null)
        {
            var dialog = new ModernDialog();
            MsgDialog msgDialog = new MsgDialog();
            Grid txtGrid = new Grid();
            // The quick-format checkbox starts unticked. It is added to the dialog only when the
            // fast-format conditions below hold.
            ModernButtonCheckBox quickformatCheckBox = new ModernButtonCheckBox()
            {
                CheckBoxContent = DockingApp.Resources.Resources.strQuickFormat,
                SettingCheckboxTag = false,
            };
            txtGrid.Children.Add(quickformatCheckBox);
            Button btn_OK = new Button
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };

            Button btn_Cancel = new Button
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };

            //to detect that the user call this dialog or call this dialog by system.
            if (dpbInfo != null)
            {
                bool isFastFormatAvailable = false;
                // Fast format is offered only for a full erase, on model "DB5013", when
                // FirmwareManager.UpdateVersionCompare returns true for the device version against
                // "1.1.99".
                if (bEraseData && (dpbInfo.cameraInfo.model == "DB5013") && FirmwareManager.UpdateVersionCompare(dpbInfo.cameraInfo.version, "1.1.99") == true)
                {
                    isFastFormatAvailable = true;
                    dialog.Grids = new[] { txtGrid };
                }
                dialog.Buttons = new[] { btn_OK, btn_Cancel };
                dialog.Title = title;
                dialog.Content = msgDialog;
                msgDialog.MsgText.Text = text;
                btn_Cancel.Click += delegate (object ss, RoutedEventArgs ee)
                {
                    dialog.DialogResult = false;
                    // Cancel stores 0, so ResetClickStart shows no success or failure dialog.
                    formatResult = 0;
                    dialog.Close();
                };

                btn_OK.Click += async delegate (object ss, RoutedEventArgs ee)
                {
                    bool bIsCompleteFormat = true;
                    if (isFastFormatAvailable == true)
                    {
                        // A ticked box gives a tag of true, so bIsCompleteFormat becomes false and
                        // ResetToFactory(false) is called. Unticked, or when fast format is not
                        // offered, the value stays true.
                        bIsCompleteFormat = !Convert.ToBoolean(quickformatCheckBox.SettingCheckboxTag);
                    }
                    // The checkbox and both buttons are hidden and disabled, so the dialog cannot
                    // be closed or confirmed again during the reset.
                    txtGrid.Visibility = Visibility.Hidden;
                    btn_OK.IsEnabled = false;
                    btn_OK.Visibility = Visibility.Hidden;

                    btn_Cancel.IsEnabled = false;
                    btn_Cancel.Visibility = Visibility.Hidden;
                    
                    //adjust dialog's position while size changed.
                    dialog.SizeChanged += delegate (object o, SizeChangedEventArgs e)
                    {
                        // The dialog is centred horizontally as it resizes. For example, a screen
                        // width of 1920 and a dialog width of 600 give a Left of 660.
                        dialog.Left = (System.Windows.SystemParameters.PrimaryScreenWidth - dialog.Width) / 2;
                    };
                    //wait for resetting and format finish with process bar.
                    msgDialog.MsgText.Text = DockingApp.Resources.Resources.Msg_Wait;
                    // The wait text and the progress display stay up until the awaited reset
                    // returns; the dialog then closes and control goes back to ResetClickStart.
                    msgDialog.waitingButton_Click();

                    // The awaited result is written to the shared field before Close, so
                    // ResetClickStart sees it as soon as ShowDialog returns.
                    formatResult = await DoResetAndFormat(dpbInfo, password, bIsCompleteFormat);
                    dialog.Close();
                };
            }
            else
            {

                dialog.Buttons = new[] { btn_OK };

                // The success icon is chosen by exact text match with strSuccess; any other text
                // shows the failure icon.
                bool isSuccess = (text == (DockingApp.Resources.Resources.strSuccess));
                msgDialog.setResultIcon(isSuccess);
                msgDialog.finishButton_Click();
                dialog.Title = title;
                dialog.Content = msgDialog;
                msgDialog.MsgText.Text = text;
                btn_OK.Click += delegate (object ss, RoutedEventArgs ee)
                {
                    btn_Cancel.IsEnabled = true;
                    dialog.Close();
                };

            }
            // In the confirmation mode, the dialog's handlers hold dpbInfo and password until it
            // closes.
            return dialog;
        }
    }
}

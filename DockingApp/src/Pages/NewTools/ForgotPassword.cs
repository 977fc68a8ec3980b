/*
 * Runs a modal factory-reset dialog for a connected Camera and reports the outcome. The OK handler
 * runs ResetToFactory on a background task and stores 1 or -1 in the captured resetResult before
 * closing the dialog. Once ShowDialog returns, that value chooses what happens next. On 1 the
 * device clock is synced and success is shown, on -1 failure is shown, and on 0 (cancelled)
 * nothing is shown. NewTools.Executing is raised for the whole flow, and Refresh is set only after
 * a successful reset.
 */
using DriveProBody;
using static DriveProBody.DPBClass;
using DriveProBody.AlraTia;
using DockingApp.Resources;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DockingApp.Pages.NewTools
{
    class ForgotPassword
    {
        public static void ForgotPasswordFlow(Camera dpbInfo)
        {
            DockingApp.NewTools.Executing = true;
            // Stays 0 when the dialog closes without a reset attempt; the click handler writes 1
            // or -1, and the code after ShowDialog reads it.
            int resetResult = 0;
            try
            {
                ModernDialog dialog = new ModernDialog();
                MsgDialog msgDialog = new MsgDialog();
                bool isFastFormatAvailable = false;
                // Shared with the Closing handler so the dialog cannot be closed while the reset
                // task is in progress.
                bool resetRunning = false;

                Grid txtGrid = new Grid();
                ModernButtonCheckBox quickformatCheckBox = new ModernButtonCheckBox()
                {
                    CheckBoxContent = DockingApp.Resources.Resources.strQuickFormat, 
                    SettingCheckboxTag = false
                };
                txtGrid.Children.Add(quickformatCheckBox);

                // The quick-format checkbox is attached to the dialog only for this model and only
                // when the firmware version check passes. Otherwise the grid is built but never
                // shown, and completeFormat stays true.
                if (dpbInfo.cameraInfo.model == "DB5013" && FirmwareManager.UpdateVersionCompare(dpbInfo.cameraInfo.version, "1.1.99"))
                {
                    isFastFormatAvailable = true;
                    dialog.Grids = new Grid[] { txtGrid };
                }


                Button btn_OK = new Button()
                {
                    Content = DockingApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), Application.Current.Resources["PawButton"] as Style)
                };

                Button btn_Cancel = new Button()
                {
                    Content = DockingApp.Resources.Resources.strCancel,
                    Style = new Style(typeof(Button), Application.Current.Resources["PawButton"] as Style)
                };

                dialog.Buttons = new Button[] { btn_OK, btn_Cancel };

                dialog.Title = DockingApp.Resources.Resources.strResetDevice;

                dialog.Content = msgDialog;

                dialog.SizeToContent = SizeToContent.WidthAndHeight;

                msgDialog.MsgText.Text = DockingApp.Resources.Resources.Msg_Reset_Query + " \r" + DockingApp.Resources.Resources.Msg_BackupCont_Query;


                btn_Cancel.Click += (object ss, RoutedEventArgs ee) =>
                {
                    dialog.DialogResult = false;
                    dialog.Close();
                };

                dialog.Closing += (s, e) =>
                {
                    if (resetRunning)
                    {
                        // Blocks any close request, such as the title-bar button, during the
                        // reset; the OK handler clears the flag before its own Close call so that
                        // call goes through.
                        e.Cancel = true;
                    }
                };

                btn_OK.Click += async (object ss, RoutedEventArgs ee) =>
                {
                    resetRunning = true;
                    // Hiding the buttons and checkbox keeps the reset from being started twice or
                    // the option from changing mid-run.
                    btn_OK.IsEnabled = false;
                    btn_OK.Visibility = Visibility.Hidden;
                    btn_Cancel.IsEnabled = false;
                    btn_Cancel.Visibility = Visibility.Hidden;
                    txtGrid.Visibility = Visibility.Hidden;
                    msgDialog.MsgText.Text = DockingApp.Resources.Resources.Msg_Wait;
                    msgDialog.waitingButton_Click();

                    bool completeFormat = true;
                    if (isFastFormatAvailable)
                    {
                        // A checked quick-format box means a non-complete format; the tag starts
                        // as false, so an untouched box keeps the complete format.
                        completeFormat = !Convert.ToBoolean(quickformatCheckBox.SettingCheckboxTag);
                    }

                    // ResetToFactory runs on a thread-pool task so the UI thread keeps processing
                    // the modal loop; the rest of the handler resumes on the UI thread.
                    if (await Task.Factory.StartNew(() => { return dpbInfo.ResetToFactory(completeFormat); }))
                    {

                        resetResult = 1;
                    }
                    else
                    {
                        resetResult = -1;
                    }

                    // Leaves the wait message visible for one second before the dialog closes.
                    await Task.Delay(1000);
                    resetRunning = false;

                    dialog.Close();
                };

                // Blocks until the dialog closes; the async OK handler runs inside this modal
                // loop, so resetResult is final when it returns.
                dialog.ShowDialog();

                if (resetResult > 0)
                {
                    // The boolean result of the clock sync is ignored, so success is reported even
                    // if it fails.
                    SyncTime(dpbInfo);
                    GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strResetDevice, GeneralDialog.ResultStatus.Success, "").ShowDialog();
                    DockingApp.NewTools.Refresh = true;
                }
                else if (resetResult < 0)
                {
                    GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strResetDevice, GeneralDialog.ResultStatus.Fail, "").ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // The same text goes to App Center as an attachment on the tracked error and to
                // Sentry as a warning-level message with the same attachment.
                string errorMessage = "ForgotPassword Exception.\n" + ex.Message;
                ErrorAttachmentLog[] attachment = new ErrorAttachmentLog[] { ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt") };
                Crashes.TrackError(ex, null, attachment);

                SentrySdk.CaptureMessage(ex.Message,
                                delegate (Scope configureScope)
                                {
                                    configureScope.Level = SentryLevel.Warning;
                                    byte[] bytes = Encoding.UTF8.GetBytes(errorMessage);
                                    configureScope.AddAttachment(bytes, "Info.txt");
                                });

                GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strResetDevice, GeneralDialog.ResultStatus.Fail, "").ShowDialog();
            }
            // Reached after both normal completion and a caught exception, since the catch does
            // not rethrow.
            DockingApp.NewTools.Executing = false;
        }

        /// <summary>
        /// Sets the device clock to local time and the current zone offset, returning SetDateTime's
        /// result.
        /// </summary>
        private static bool SyncTime(Camera dpbInfo)
        {
            DateTime dateTime = DateTime.Now;
            TimeSpan zone = TimeZoneHelper.getCurrentTimeSpan();
            // The offset is passed as its TimeSpan string, for example an eight-hour offset gives
            // "08:00:00", which the helper parses into a TIME_ZONE.
            TIME_ZONE param_time_zone = TimeZoneHelper.ParseIntoTIME_ZONE(zone.ToString());
            return dpbInfo.SetDateTime(dateTime, param_time_zone);
        }
    }
}

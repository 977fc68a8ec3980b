/*
 * Runs the disk-format flow for the camera held in global_var.selectCamera. A camera whose
 * isBindingSW is false may first get a password dialog if it is locked, and then goes to
 * FormatDeviceDialog. A camera whose isBindingSW is true gets only a "Not support" message.
 * FormatDeviceDialog asks for confirmation and runs FormatDisk on a background task. It passes the
 * outcome through the formatResult field to the code after ShowDialog, which shows a success or
 * failure dialog and sends tracking events. DockingApp.NewTools.Executing is true while the
 * dialogs run and false afterwards, and NewTools.Refresh is set after a format dialog.
 */
using DriveProBody.AlraTia;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using _Resources = DockingApp.Resources;
using DockingApp.Pages.NewTools;
using Task = System.Threading.Tasks.Task;
using static DockingApp.TrackingClasses;
using static DockingApp.TrackingClasses_GA4;
namespace DockingApp.Pages.NewTools
{
    /// <summary>
    /// Interaction logic for NewDiskFormat.xaml
    /// </summary>
    public partial class NewDiskFormat : UserControl
    {
        /// <summary>
        /// Holds the format outcome: 1 for success, -1 for failure and 0 after Cancel. Only the
        /// button handlers in FormatDeviceDialog write it, and the code after that dialog's
        /// ShowDialog reads it.
        /// </summary>
        private int formatResult=0;
        private ModernDialog startDialog = new ModernDialog();
        public NewDiskFormat()
        {
            InitializeComponent();
        }

        private async void FormatBtn_Click(object sender, RoutedEventArgs e)
        {
            Camera dpbInfo = global_var.selectCamera;
            bool isDeviceBinding = false;
            // isDeviceBinding is the inverse of isBindingSW. A camera with isBindingSW false takes
            // the password and format path, and one with true gets the unsupported message.
            if (dpbInfo.cameraInfo.isBindingSW)
            {
                isDeviceBinding =false;
            }
            else
            {
                isDeviceBinding = true;
            }

            // Set before any dialog opens and cleared at the end of this handler, after every
            // modal dialog has returned.
            DockingApp.NewTools.Executing = true;
            if (isDeviceBinding)
            {
                string password = null;
                var isClickForgotPwd = false;
                // Only locked cameras are asked for a password. Unlocked ones go straight to
                // FormatDeviceDialog with a null password.
                if (dpbInfo.cameraInfo.islock)
                {
                    var PWDEnter = new PasswordEnter();
                    var dialogPWDcheck = new ModernDialog()
                    {
                        Title = _Resources.Resources.strUnlockDevice,
                        Content = PWDEnter,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };
                    var btn_OK = new Button()
                    {
                        Content = _Resources.Resources.strConfirm,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };
                    var btn_Cancel = new Button()
                    {
                        Content = _Resources.Resources.strCancel,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };
                    var txt_ForgotPwd = new TextBlock()
                    {
                        Text = _Resources.Resources.strForgotPwd,
                        Cursor = Cursors.Hand,
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007AFF"))

                    };
                    // Once the stored error count has reached the limit, the dialog opens with the
                    // forgot-password link shown, OK disabled and PWDEnter switched to its limit
                    // state.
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
                    // OK starts disabled in both branches. The PasswordChanged handler enables it
                    // once the password has at least 8 characters: 7 characters keeps it off and 8
                    // turns it on.
                    btn_OK.IsEnabled = false;
                    PWDEnter.PasswordBox.PasswordChanged += (ss, ee) =>
                    {
                        //PasswordConfirm//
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
                    // The forgot-password link closes the dialog with DialogResult true but sets
                    // isClickForgotPwd. That flag is checked first after ShowDialog, so this route
                    // leads to ForgotPasswordFlow and not to a format.
                    txt_ForgotPwd.MouseLeftButtonUp += (ss, ee) =>
                    {
                        //進到ForgotPassword//

                        isClickForgotPwd = true;
                        dialogPWDcheck.DialogResult = true;
                        dialogPWDcheck.Close();
                    };
                    // All inputs are disabled while PasswordConfirmDialog is awaited. On success
                    // the typed password is kept for FormatDeviceDialog and the dialog closes as
                    // accepted. On failure Cancel and the link are enabled again. If the error
                    // count now equals the limit, the link appears and OK stays disabled. If
                    // PWDEnter.FinishResult is set, the dialog closes without being marked
                    // accepted.
                    btn_OK.Click += async (ss, ee) =>
                    {
                        //密碼輸入窗PR上按下OK//

                        txt_ForgotPwd.IsEnabled = false;
                        btn_OK.IsEnabled = false;
                        btn_Cancel.IsEnabled = false;
                        var result = await PWDEnter.PasswordConfirmDialog(dpbInfo);
                        if (result)
                        {
                            dialogPWDcheck.DialogResult = true;
                            password = PWDEnter.PasswordBox.Password.ToString();

                            dialogPWDcheck.Close();
                        }
                        else
                        {
                            if (dpbInfo.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                            {
                                txt_ForgotPwd.Visibility = Visibility.Visible;
                                btn_OK.IsEnabled = false;

                            }
                            txt_ForgotPwd.IsEnabled = true;
                            btn_Cancel.IsEnabled = true;
                            if (PWDEnter.FinishResult)
                            {
                                dialogPWDcheck.Close();
                            }

                        }
                    };
                    // Enter repeats the OK logic only while OK is enabled, that is, once at least
                    // 8 characters are typed. Unlike the button handler, it does not disable the
                    // link or check the error limit.
                    PWDEnter.PasswordBox.KeyDown += async (ss, ee) =>
                    {
                        if (ee.Key == Key.Return)
                        {
                            if (btn_OK.IsEnabled)
                            {
                                //密碼輸入窗PR上按下OK//
                                //自動檢查密碼是否為8碼 鍵盤輸入時要觸發//
                                btn_OK.IsEnabled = false;
                                btn_Cancel.IsEnabled = false;
                                var result = await PWDEnter.PasswordConfirmDialog(dpbInfo);
                                if (result)
                                {
                                    dialogPWDcheck.DialogResult = true;
                                    password = PWDEnter.PasswordBox.Password.ToString();
                                    dialogPWDcheck.Close();
                                }
                                else
                                {
                                    btn_Cancel.IsEnabled = true;
                                    if (PWDEnter.FinishResult)
                                    {
                                        dialogPWDcheck.Close();
                                    }

                                }
                            }
                                //keydown ENTER
                        }
                    };
                    // Closing with false means neither the forgot-password flow nor the format
                    // step runs.
                    btn_Cancel.Click += (ss, ee) =>
                    {
                        //密碼輸入窗PR上按下cancel//
                        dialogPWDcheck.DialogResult = false;
                        dialogPWDcheck.Close();
                    };

                    var txtGrid = new Grid();
                    txtGrid.Children.Add(txt_ForgotPwd);
                    dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };
                    dialogPWDcheck.Grids = new Grid[] { txtGrid };
                    // Blocks until one of the handlers above closes the dialog. By then the
                    // captured password and isClickForgotPwd hold their final values.
                    dialogPWDcheck.ShowDialog();
                    if (isClickForgotPwd)
                    {
                        ForgotPassword.ForgotPasswordFlow(dpbInfo);
                    }
                    else
                    {

                        if (dialogPWDcheck.DialogResult.Value)
                        {
                            FormatDeviceDialog(dpbInfo, password);
                        }
                    }

                }
                else
                {
                    FormatDeviceDialog(dpbInfo);

                }
            }
            else
            {
                //New Dialog

                ModernDialog dialog = new ModernDialog();
                // The unsupported path shows a one-button message and then clears
                // global_var.isDPBToolBusy.
                MsgDialog msgDialog = new MsgDialog();
                Button dialogBtn_OK = new Button()
                {
                    Content = _Resources.Resources.strConfirm
                };
                dialog.Buttons = new Button[] { dialogBtn_OK };
                dialog.Title = _Resources.Resources.strWarning;
                dialog.Content = msgDialog;
                msgDialog.MsgText.Text = "Not support";
                dialogBtn_OK.Click += (ss, ee) =>
                {
                    dialog.Close();
                };
                dialog.ShowDialog();
                global_var.isDPBToolBusy = false;

            }
            DockingApp.NewTools.Executing = false;

        }
        /// <summary>
        /// The password is passed through to FormatDisk: null for unlocked cameras, or the value
        /// confirmed in the unlock dialog.
        /// </summary>
        private void FormatDeviceDialog(Camera dpbInfo,string password=null)
        {
            var isFastFormatAvailable = false;
            DockingApp.NewTools.Executing = true;
            ModernDialog dialog = new ModernDialog();
            MsgDialog msgDialog = new MsgDialog();
            var txtGrid = new Grid();
            ModernButtonCheckBox quickformatCheckBox = new ModernButtonCheckBox
            {
                CheckBoxContent=_Resources.Resources.strQuickFormat,
                SettingCheckboxTag = false
            };
            txtGrid.Children.Add(quickformatCheckBox);
            // The quick-format checkbox is added to the dialog only for model DB5013 when the
            // version check against "1.1.99" passes. Otherwise isFastFormatAvailable stays false
            // and a full format is always requested.
            if (dpbInfo.cameraInfo.model== "DB5013"&& FirmwareManager.UpdateVersionCompare(dpbInfo.cameraInfo.version, "1.1.99"))
            {
                isFastFormatAvailable = true;
                dialog.Grids = new Grid[] { txtGrid };
            }
            Button dialogBtn_OK = new Button()
            {
                Content = _Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            Button dialogBtn_Cancel = new Button()
            {
                Content = _Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            dialog.Buttons = new Button[] { dialogBtn_OK, dialogBtn_Cancel};
            dialog.Title = _Resources.Resources.strFmtDisk;
            dialog.Content = msgDialog;
            dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            msgDialog.MsgText.Text = (_Resources.Resources.Msg_Reset_Query + "\r\n" + _Resources.Resources.Msg_BackupCont_Query);

            // Sets formatResult to 0 so that the code after ShowDialog shows no result dialog.
            dialogBtn_Cancel.Click += (ss, ee) =>
            {
                formatResult = 0;
                dialog.DialogResult = false;
                dialog.Close();
            };
            // Hides both buttons and the checkbox so the format cannot be started twice or
            // cancelled mid-run, then shows MsgDialog's waiting layout with the wait message.
            dialogBtn_OK.Click += async (ss, ee) =>
            {
                dialogBtn_OK.IsEnabled = false;
                dialogBtn_OK.Visibility = Visibility.Hidden;
                dialogBtn_Cancel.IsEnabled = false;
                dialogBtn_Cancel.Visibility = Visibility.Hidden;
                txtGrid.Visibility = Visibility.Hidden;
                msgDialog.MsgText.Text=(_Resources.Resources.Msg_Wait);
                msgDialog.waitingButton_Click();
                var completeFormat = true;
                if (isFastFormatAvailable)
                {
                    // The flag is the inverse of the checkbox: checked means a quick format, so
                    // completeFormat is false. The tag starts as false, which gives a full format
                    // unless the user checks the box.
                    completeFormat = !Convert.ToBoolean(quickformatCheckBox.SettingCheckboxTag);
                }
                // FormatDisk runs on a thread-pool task so the dialog stays responsive. The await
                // resumes on the UI thread, which the following writes to the dialog need.
                if (await Task.Factory.StartNew(() =>
                {
                    return dpbInfo.FormatDisk(password, completeFormat);
                }))
                {
                    formatResult = 1;
                }
                else
                {
                    formatResult = -1;
                }
                // Keeps the waiting view up for one more second. ConfigureAwait(true) keeps the
                // continuation on the UI thread for dialog.Close.
                await Task.Delay(1000).ConfigureAwait(true);
                dialog.Close();
            };
            dialog.ShowDialog();
            // Success shows a state dialog and sends an event to both trackers. Failure shows a
            // retry message and only a GA4 exception event. A result of 0 (Cancel) shows nothing.
            if (formatResult>0)
            {
                var GDialog = GeneralDialog.ShowStateDialog(_Resources.Resources.strFmtDisk, GeneralDialog.ResultStatus.Success);
                GDialog.ShowDialog();

                global_var.Gtracker.trackEventAsync(Category.Tools, TrackingClasses.Action.Tools_Format, dpbInfo.cameraInfo.model);
                global_var.GA4tracker.trackEventAsync(
                new Dictionary<string, object>() { { EventParameter.Click, Click.Format } },
                EventName.Tools,
                dpbInfo.cameraInfo.model
                );
            }

            else if (formatResult<0)
            {
                string msg = _Resources.Resources.strFail + "\n" + _Resources.Resources.strRetryFormat;
                ModernDialog dialogErr = GeneralDialog.ShowStateDialog(_Resources.Resources.strFmtDisk, GeneralDialog.ResultStatus.Fail, msg);
                dialogErr.ShowDialog();
                global_var.GA4tracker.trackEventAsync(
                    new Dictionary<string, object>() { { EventParameter.ExcTools, ExcTools.Format } },
                        EventName.Exception,
                        dpbInfo.cameraInfo.model
                    );
            }
            // Runs on every outcome, including Cancel, so the tools page is marked for refresh
            // even when nothing was formatted.
            DockingApp.NewTools.Executing = false;
            DockingApp.NewTools.Refresh = true;
        }
    }
}

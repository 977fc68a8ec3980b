/*
 * Code-behind for a settings panel that sets, changes or disables the password of the camera held
 * in global_var.selectCamera. Each button handler builds a ModernDialog around a PasswordChange or
 * PasswordEnter control, wires its input events to enable the Confirm button, and shows it
 * modally. When the dialog closes, the handler either starts ForgotPassword.ForgotPasswordFlow or
 * raises refresh flags. The static bRefresh flag is consumed by the LayoutUpdated handler, which
 * rebuilds the panel's label and button visibility from cameraInfo.islock.
 */
using DockingApp.Pages.NewTools;
using DockingApp.Pages.Settings;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DriveProBody.AlraTia;

namespace DockingApp.Pages.NewSettings
{
    /// <summary>
    /// NewPwdSettings.xaml 的互動邏輯
    /// </summary>
    public partial class NewPwdSettings : UserControl
    {
        /// <summary>
        /// Static, so it is shared by every instance; it becomes true once any instance has been
        /// constructed and gates the Refresh setter.
        /// </summary>
        private static bool bInitial = false;
        /// <summary>
        /// Pending-refresh flag; it is set after a dialog closes and read and cleared by
        /// UserControl_LayoutUpdated_1.
        /// </summary>
        private static bool bRefresh = false;

        /// <summary>
        /// Write-only. A request made before any instance exists is dropped, because value
        /// &amp;&amp; bInitial stores false (Refresh = true with bInitial false leaves bRefresh
        /// false). Setting false always clears a pending refresh.
        /// </summary>
        public static bool Refresh
        {
            set { bRefresh = value && bInitial; }
        }

        public NewPwdSettings()
        {
            InitializeComponent();

            // Set after InitializeComponent, so Refresh requests are accepted from here on.
            bInitial = true;
        }

        /// <summary>
        /// Change-password flow: the user enters the old, new and confirm passwords, and
        /// OkButton_Click on the PasswordChange control performs the change on dpbInfo.
        /// </summary>
        private void PWDChangeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Captured by the forgot-password lambda and read only after ShowDialog returns, so
            // the forgot flow starts once the modal dialog is gone.
            bool isClickForgotPwd = false;
            var dpbInfo = global_var.selectCamera;
            // The set-password handler constructs this control with false instead of true.
            PasswordChange PWDChange = new PasswordChange(true);
            var dialogPWDcheck = new ModernDialog
            {
                Title = DockingApp.Resources.Resources.strChangePwd,
                Content = PWDChange,
                SizeToContent = SizeToContent.WidthAndHeight
            };

            // Starts disabled; only the PasswordChanged handlers below can enable it.
            var btn_OK = new Button
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                IsEnabled = false,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            var btn_Cancel = new Button
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            var txt_ForgotPwd = new TextBlock
            {
                Text = DockingApp.Resources.Resources.strForgotPwd,
                Cursor = Cursors.Hand,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007AFF"))
            };

            // If the camera's error count has already reached the maximum (for example a maximum
            // of 5 and a count of 5), the forgot link is shown and the control is told through
            // ReachPasswordErrorMaximum; otherwise the link is collapsed.
            if (dpbInfo.cameraInfo.passwordErrorCnt >= global_var.passwordErrorMaximumTimes)
            {
                txt_ForgotPwd.Visibility = Visibility.Visible;
                btn_OK.IsEnabled = false;
                PWDChange.ReachPasswordErrorMaximum();
            }
            else
                txt_ForgotPwd.Visibility = Visibility.Collapsed;

            // Neutral border colour restored when a box passes checkPassword.
            Color CanClickColor = (Color)ColorConverter.ConvertFromString("#FFCCCCCC");

            // Each of the three box handlers works the same way. A checkPassword result of -1
            // paints that box red and disables OK. Otherwise the border is reset and OK takes the
            // value of IsObeyPWDRule, which judges the whole form. The last edit therefore decides
            // the button's state.
            PWDChange.OriginPWD.PasswordChanged += (ss, ee) =>
            {
                if (PasswordChange.checkPassword(PWDChange.OriginPWD.Password) == -1)
                {
                    PWDChange.OriginPWD.BorderBrush = Brushes.Red;
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    PWDChange.OriginPWD.BorderBrush = new SolidColorBrush(CanClickColor);
                    btn_OK.IsEnabled = PWDChange.IsObeyPWDRule();
                }
            };

            PWDChange.NewPWD.PasswordChanged += (ss, ee) =>
            {
                if (PasswordChange.checkPassword(PWDChange.NewPWD.Password) == -1)
                {
                    PWDChange.NewPWD.BorderBrush = Brushes.Red;
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    PWDChange.NewPWD.BorderBrush = new SolidColorBrush(CanClickColor);
                    btn_OK.IsEnabled = PWDChange.IsObeyPWDRule();
                }
            };

            PWDChange.ConfirmPWD.PasswordChanged += (ss, ee) =>
            {
                if (PasswordChange.checkPassword(PWDChange.ConfirmPWD.Password) == -1)
                {
                    PWDChange.ConfirmPWD.BorderBrush = Brushes.Red;
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    PWDChange.ConfirmPWD.BorderBrush = new SolidColorBrush(CanClickColor);
                    btn_OK.IsEnabled = PWDChange.IsObeyPWDRule();
                }
            };


            // The forgot link closes the dialog with DialogResult true and sets the flag; the
            // forgot flow itself runs after ShowDialog returns.
            txt_ForgotPwd.MouseLeftButtonUp += (ss, ee) =>
            {
                isClickForgotPwd = true;
                dialogPWDcheck.DialogResult = true;
                dialogPWDcheck.Close();
            };

            // Borders are reset, and the link and both buttons are disabled, so no second submit
            // or cancel can start while the await is pending.
            btn_OK.Click += async (ss, ee) =>
            {
                PWDChange.NewPWD.BorderBrush = Brushes.White;
                PWDChange.ConfirmPWD.BorderBrush = Brushes.White;
                PWDChange.OriginPWD.BorderBrush = Brushes.White;
                txt_ForgotPwd.IsEnabled = false;

                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;

                // When the control reports an earlier password error, BlankFrame is shown and
                // MsgFrame hidden before the new attempt.
                if (PWDChange.isPasswordErrorBefore)
                {
                    PWDChange.BlankFrame.Visibility = Visibility.Visible;
                    PWDChange.MsgFrame.Visibility = Visibility.Collapsed;
                }

                // A true result means the change succeeded: a GA4 click event is sent with the
                // camera model and the dialog closes.
                if (await PWDChange.OkButton_Click(dpbInfo, DockingApp.Resources.Resources.strChangePwd))
                {
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.ChangePassword } }, TrackingClasses_GA4.EventName.Tools, dpbInfo.cameraInfo.model);

                    dialogPWDcheck.Close();
                }
                else
                {
                    // Equality means this failure is the one that reached the limit, so the forgot
                    // link appears and OK stays disabled. Counts already past the limit were
                    // handled when the dialog opened.
                    if (dpbInfo.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                    {
                        txt_ForgotPwd.Visibility = Visibility.Visible;
                        btn_OK.IsEnabled = false;
                    }

                    txt_ForgotPwd.IsEnabled = true;
                    btn_Cancel.IsEnabled = true;
                    // The dialog is made visible again before the controls are handed back to the
                    // user.
                    dialogPWDcheck.Visibility = Visibility.Visible;

                    // FinishResult set by the control closes the dialog even though the attempt
                    // failed.
                    if (PWDChange.FinishResult)
                        dialogPWDcheck.Close();
                }
            };

            btn_Cancel.Click += (ss, ee) =>
            {
                dialogPWDcheck.Close();
            };

            var c = new Grid();
            c.Children.Add(txt_ForgotPwd);

            // Buttons and Grids are filled in before ShowDialog; the extra grid hosts the forgot
            // link.
            dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialogPWDcheck.Grids = new Grid[] { c };

            // Blocks until the dialog closes through any path: OK, Cancel, the forgot link or the
            // window itself.
            dialogPWDcheck.ShowDialog();

            if (isClickForgotPwd)
            {
                ForgotPassword.ForgotPasswordFlow(dpbInfo);
            }
            else
            {
                // Goes through the Refresh setter. bInitial is already true once this instance
                // exists, so the effect matches the direct bRefresh writes in the other handlers.
                Refresh = true;
            }
        }

        /// <summary>
        /// Set-password flow for a camera without a password. NewTools.Executing stays true from
        /// here until the dialog has closed.
        /// </summary>
        private void PWDEnableBtn_Click(object sender, RoutedEventArgs e)
        {
            DockingApp.NewTools.Executing = true;
            var dpbInfo = global_var.selectCamera;
            // Only NewPWD and ConfirmPWD are wired below; no original-password check applies when
            // setting a first password.
            var PWDChange = new PasswordChange(false);
            var dialogPWDcheck = new ModernDialog
            {
                Title = DockingApp.Resources.Resources.strSetaPwd,
                Content = PWDChange,
                SizeToContent = SizeToContent.WidthAndHeight
            };

            var btn_OK = new Button
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                IsEnabled = false,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            var btn_Cancel = new Button
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            Color CanClickColor = (Color)ColorConverter.ConvertFromString("#FFCCCCCC");

            // Same validation rule as the change flow: -1 from checkPassword paints red and
            // disables OK, otherwise IsObeyPWDRule decides.
            PWDChange.NewPWD.PasswordChanged += (ss, ee) =>
            {
                if (PasswordChange.checkPassword(PWDChange.NewPWD.Password) == -1)
                {
                    PWDChange.NewPWD.BorderBrush = Brushes.Red;
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    PWDChange.NewPWD.BorderBrush = new SolidColorBrush(CanClickColor);
                    btn_OK.IsEnabled = PWDChange.IsObeyPWDRule();
                }
            };

            PWDChange.ConfirmPWD.PasswordChanged += (ss, ee) =>
            {
                if (PasswordChange.checkPassword(PWDChange.ConfirmPWD.Password) == -1)
                {
                    PWDChange.ConfirmPWD.BorderBrush = Brushes.Red;
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    PWDChange.ConfirmPWD.BorderBrush = new SolidColorBrush(CanClickColor);
                    btn_OK.IsEnabled = PWDChange.IsObeyPWDRule();
                }
            };


            // Inputs are disabled for the duration of the await so the request cannot be sent
            // twice.
            btn_OK.Click += async (ss, ee) =>
            {
                PWDChange.NewPWD.BorderBrush = Brushes.White;
                PWDChange.ConfirmPWD.BorderBrush = Brushes.White;
                PWDChange.OriginPWD.BorderBrush = Brushes.White;
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;

                // A true result means the password was set on dpbInfo.
                if (await PWDChange.OkButton_Click(dpbInfo, DockingApp.Resources.Resources.strSetaPwd))
                {
                    try
                    {
                        // Swaps global_var.selectCamera for the matching entry from the docking
                        // list. An exception is only written to the console, so the success path
                        // still tracks the event and closes.
                        UpdateselectCamera();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }

                    // dpbInfo is the reference captured when the handler started, so the model
                    // comes from that object, not from the refreshed selectCamera.
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.SetPassword } }, TrackingClasses_GA4.EventName.Tools, dpbInfo.cameraInfo.model);

                    dialogPWDcheck.Close();
                }
                else
                {
                    // Only Cancel is re-enabled; OK waits for the next password edit to re-enable
                    // it.
                    btn_Cancel.IsEnabled = true;
                    dialogPWDcheck.Visibility = Visibility.Visible;

                    // A failed set is reported as a GA4 exception event, unlike the change flow.
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.ExcTools, TrackingClasses_GA4.ExcTools.SetPassword } }, TrackingClasses_GA4.EventName.Exception, dpbInfo.cameraInfo.model);


                    if (PWDChange.FinishResult)
                        dialogPWDcheck.Close();
                }
            };

            btn_Cancel.Click += (ss, ee) =>
            {
                dialogPWDcheck.Close();
            };

            dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };

            dialogPWDcheck.ShowDialog();

            // Written directly and regardless of how the dialog closed, so the panel refreshes
            // after a cancel too.
            bRefresh = true;

            DockingApp.NewTools.Executing = false;
            DockingApp.NewTools.Refresh = true;
        }

        /// <summary>
        /// Disable flow: a single PasswordEnter box verifies the current password before encryption
        /// is turned off.
        /// </summary>
        private void PWDDisableBtn_Click(object sender, RoutedEventArgs e)
        {
            bool isClickForgotPwd = false;
            DockingApp.NewTools.Executing = true;

            var dpbInfo = global_var.selectCamera;
            PasswordEnter PWDEnter = new PasswordEnter();
            var dialogPWDcheck = new ModernDialog
            {
                Title = DockingApp.Resources.Resources.strDisablePwd,
                Content = PWDEnter,
                SizeToContent = SizeToContent.WidthAndHeight
            };

            var btn_OK = new Button
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            var btn_Cancel = new Button
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            var txt_ForgotPwd = new TextBlock
            {
                Text = DockingApp.Resources.Resources.strForgotPwd,
                Cursor = Cursors.Hand,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007AFF"))
            };

            if (dpbInfo.cameraInfo.passwordErrorCnt >= global_var.passwordErrorMaximumTimes)
            {
                txt_ForgotPwd.Visibility = Visibility.Visible;
                btn_OK.IsEnabled = false;
                PWDEnter.ReachPasswordErrorMaximum();
            }
            else
                txt_ForgotPwd.Visibility = Visibility.Collapsed;

            // Forces OK disabled whichever branch ran above; only the PasswordChanged handler
            // enables it.
            btn_OK.IsEnabled = false;

            PWDEnter.PasswordBox.PasswordChanged += (ss, ee) =>
            {
                btn_Cancel.IsEnabled = true;

                // The only gate here is length: 7 characters leaves OK disabled, 8 or more enables
                // it.
                if (PWDEnter.PasswordBox.Password.ToString().Length < 8)
                    btn_OK.IsEnabled = false;
                else
                    btn_OK.IsEnabled = true;
            };

            txt_ForgotPwd.MouseLeftButtonUp += (ss, ee) =>
            {
                isClickForgotPwd = true;
                dialogPWDcheck.DialogResult = true;
                dialogPWDcheck.Close();
            };

            btn_OK.Click += async (ss, ee) =>
            {
                txt_ForgotPwd.IsEnabled = false;
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;

                // disableEncrypt returns true when the password was accepted and protection was
                // removed from dpbInfo.
                if (await PWDEnter.disableEncrypt(dpbInfo))
                {
                    try
                    {
                        UpdateselectCamera();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }

                    // DialogResult is set before Close, unlike the other two flows.
                    dialogPWDcheck.DialogResult = true;
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.DisablePassword } }, TrackingClasses_GA4.EventName.Tools, dpbInfo.cameraInfo.model);

                    dialogPWDcheck.Close();
                }
                else
                {
                    // As in the change flow, equality catches the failure that reaches the limit
                    // and reveals the forgot link.
                    if (dpbInfo.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                    {
                        txt_ForgotPwd.Visibility = Visibility.Visible;
                        btn_OK.IsEnabled = false;
                    }

                    txt_ForgotPwd.IsEnabled = true;
                    btn_Cancel.IsEnabled = true;

                    // FinishResult from the control ends the dialog even on failure.
                    if (PWDEnter.FinishResult)
                        dialogPWDcheck.Close();
                }
            };

            btn_Cancel.Click += (ss, ee) =>
            {
                // Cancel records DialogResult false before closing.
                dialogPWDcheck.DialogResult = false;
                dialogPWDcheck.Close();
            };

            var c = new Grid();
            c.Children.Add(txt_ForgotPwd);

            dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialogPWDcheck.Grids = new Grid[] { c };

            dialogPWDcheck.ShowDialog();

            // The forgot flow and the refresh path exclude each other: only the non-forgot path
            // raises bRefresh and clears NewTools.Executing.
            if (isClickForgotPwd)
            {
                ForgotPassword.ForgotPasswordFlow(dpbInfo);
            }
            else
            {
                bRefresh = true;
                DockingApp.NewTools.Executing = false;
                DockingApp.NewTools.Refresh = true;
            }
        }

        /// <summary>
        /// Replaces global_var.selectCamera with the entry of selectDocking.DPBs that has the same
        /// uuid. Because FirstOrDefault is used, no match sets selectCamera to null. Both globals
        /// must be non-null for anything to change.
        /// </summary>
        private void UpdateselectCamera()
        {
            if (global_var.selectDocking != null && global_var.selectCamera != null)
            {
                //選擇的dpb update成下載完的cameraInfo資訊 
                global_var.selectCamera = global_var.selectDocking.DPBs.FirstOrDefault(x => x.cameraInfo.uuid == global_var.selectCamera.cameraInfo.uuid);
            }
        }

        /// <summary>
        /// LayoutUpdated fires often; the bRefresh flag makes the rebuild run once per request.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            if (bRefresh == false)
            {
                return;
            }

            // Cleared before the work, so an exception below will not repeat the rebuild on every
            // layout pass.
            bRefresh = false;

            var cameraInfo = global_var.selectCamera;
            // With no selected camera the flag is still consumed and the panel keeps its previous
            // state.
            if (cameraInfo != null)
            {
                // Locked camera: the label combines the change and disable strings through
                // MultiBindingConverter. Disable and Change are shown and Enable is hidden.
                if (cameraInfo.cameraInfo.islock)
                {

                    Binding strChangePwd = new Binding { Path = new PropertyPath("strChangePwd"), Source = this.FindResource("Resources") };
                    Binding strDisablePwd = new Binding { Path = new PropertyPath("strDisablePwd"), Source = this.FindResource("Resources") };
                    MultiBinding PWD_res = new MultiBinding { Converter = new MultiBindingConverter() };
                    PWD_res.Bindings.Add(strChangePwd);
                    PWD_res.Bindings.Add(strDisablePwd);
                    BindingOperations.SetBinding(pwd_content, TextBlock.TextProperty, PWD_res);

                    PWDEnableBtn.Visibility = Visibility.Collapsed;
                    PWDDisbaleBtn.Visibility = Visibility.Visible;
                    PWDChangeBtn.Visibility = Visibility.Visible;

                    // Both branches ask NewFWUpgrade to refresh after the lock state is applied.
                    NewFWUpgrade.Refresh = true;
                }
                else
                {
                    // Unlocked camera: the label binds only strSetaPwd, and only the Enable button
                    // is shown.
                    Binding strSetaPwd = new Binding { Path = new PropertyPath("strSetaPwd"), Source = this.FindResource("Resources") };
                    BindingOperations.SetBinding(pwd_content, TextBlock.TextProperty, strSetaPwd);

                    PWDEnableBtn.Visibility = Visibility.Visible;
                    PWDDisbaleBtn.Visibility = Visibility.Collapsed;
                    PWDChangeBtn.Visibility = Visibility.Collapsed;

                    NewFWUpgrade.Refresh = true;
                }


            }
        }
    }
}

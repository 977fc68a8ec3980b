/*
 * Drives a password form with original, new and confirm fields, and applies the new password to
 * one of two camera types. The constructor decides whether the original password must be verified.
 * An OkButton_Click overload then verifies it on a background task, checks that the new and
 * confirm entries match through unmanaged copies, and calls the camera to change or enable the
 * password. It reports progress and results in ModernDialog windows and in inline message
 * controls. Key, paste and text filters keep every field limited to ASCII letters and digits. The
 * isPasswordErrorBefore flag and the camera's error counter persist between calls.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using FirstFloor.ModernUI.Windows.Controls;
using DockingApp.Pages.NewTools;
using Label = System.Windows.Controls.Label;
using Button = System.Windows.Controls.Button;
using System.Windows.Media.Animation;
namespace DockingApp.Pages.Settings
{
    /// <summary>
    /// PasswordChange.xaml 的互動邏輯
    /// </summary>
    public partial class PasswordChange : UserControl
    {
        public delegate void SetPWD_Delegate();
        public bool FinishResult=false;
        /// <summary>
        /// Set only by the constructor, as the inverse of isShowOri; when true, OkButton_Click
        /// treats verification as passed and calls TurnPasswordOn instead of ChangePassword.
        /// </summary>
        bool isEnableDecrypt = false;    //if Decrypt is enable, no need to use original, like new camera
        /// <summary>
        /// Read by PWDChanged so that a short original password only counts as an error when the
        /// original field is visible.
        /// </summary>
        bool isShowOriPwd = false;      

        /// <summary>
        /// Set after a failed verification; the next successful verification only clears the error
        /// display and does not change the password, so the user must confirm once more.
        /// </summary>
        public bool isPasswordErrorBefore = false;
        /// <summary>
        /// The Tick handler stops the timer, so each Start yields a single tick ten seconds later
        /// that closes dialog2.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10), };
        ModernDialog dialog2 = new ModernDialog();
        public PasswordChange(bool isShowOri)
        {
            InitializeComponent();
            isShowOriPwd = isShowOri;
            // With isShowOri true the original field is shown and must be verified; with false it
            // is collapsed and the camera's password is turned on directly from the new entry.
            if (isShowOri)
            {
                original_title.Visibility = Visibility.Visible;
                OriginPWD.Visibility = Visibility.Visible;
                isEnableDecrypt = false;
                NewPwd_Text.Text = DockingApp.Resources.Resources.strPwdNew;
            }
            else
            {
                original_title.Visibility = Visibility.Collapsed;
                OriginPWD.Visibility = Visibility.Collapsed;
                NewPwd_Text.Text = DockingApp.Resources.Resources.strPwdTitle;
                isEnableDecrypt = true;
            }
            // Focus is set in Loaded rather than here because the box cannot take keyboard focus
            // before it is part of a loaded visual tree.
            this.Loaded += OnLoaded;
            timer.Tick += new EventHandler(timer_Tick);
        }
        void OnLoaded(object sender, RoutedEventArgs e)
        {         
            Keyboard.Focus(OriginPWD);
        }

        void timer_Tick(object sender, EventArgs e)
        {
            dialog2.Close();
            timer.Stop();
        }
        /// <summary>
        /// Puts the form into the same locked state that OkButton_Click reaches when the error
        /// counter hits the maximum, for callers that already know the limit is reached.
        /// </summary>
        public void ReachPasswordErrorMaximum()
        {
            OriginPWD.IsEnabled = false;
            NewPWD.IsEnabled = false;
            ConfirmPWD.IsEnabled = false;
            MsgFrame.Visibility = Visibility.Visible;
            MsgText.Text = DockingApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
            MsgText.Foreground = customBrush.ErrorRedBrush;
        }
        /// <summary>
        /// Returns true only when the camera reports that the new password was applied. It returns
        /// false on failed verification, on a new/confirm mismatch, on a failed camera call, and on
        /// the success that directly follows an earlier failure, which only resets the error
        /// display.
        /// </summary>
        public async Task<bool> OkButton_Click(DriveProBody.DPBClass.DPBCamera camera,string dialogTitle)
        {
            ErrorCounter.Visibility = Visibility.Collapsed;
            ModernDialog dialog = new ModernDialog();
            ModernDialog waitDialog = new ModernDialog();
            MsgDialog msgDialog = new MsgDialog();
            // The button is based on the "PawButton" resource; FindResource throws if that key
            // cannot be resolved.
            Button btn_Confirm = new Button { Content = DockingApp.Resources.Resources.strConfirm, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as Style) };
            msgDialog.MsgText.Text = DockingApp.Resources.Resources.Msg_Wait;
            msgDialog.waitingButton_Click();
            waitDialog.SizeToContent = SizeToContent.WidthAndHeight;
            waitDialog.Content = msgDialog;
            waitDialog.Title = dialogTitle;
            waitDialog.CloseButton.Visibility = Visibility.Hidden;
            // Show is non-modal, so the method continues while the wait message stays up; each
            // branch below closes it before returning.
            waitDialog.Show();
            bool result = false;
            if (!isEnableDecrypt)
            {
                // Runs the camera check on a thread-pool task, so the UI thread stays responsive
                // while awaiting it.
                result = await System.Threading.Tasks.Task.Factory.StartNew<bool>(() =>
                    {
                        return camera.ConfirmPassword(OriginPWD.Password);
                    }
                 );
            }
            else
            {
                result = true;
            }
            //set Dialog
            dialog.Buttons = new Button[] { btn_Confirm };
            dialog.Title = dialogTitle;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            // The result dialog is opened with ShowDialog below, which blocks until this handler
            // closes it.
            btn_Confirm.Click += (ss, ee) =>
            {
                dialog.Close();
            };
            if (result)
            {
                // Any successful verification resets the per-camera failure count, so the limit
                // applies only to consecutive failures.
                camera.passwordErrorCnt = 0;
                if (isPasswordErrorBefore)
                {
                    BlankFrame.Visibility = Visibility.Collapsed;
                    MsgFrame.Visibility = Visibility.Visible;
                    waitDialog.Close();
                    SolidColorBrush style_border = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCCCCCC"));
                    OriginPWD.BorderBrush = style_border;
                    NewPWD.BorderBrush = style_border;
                    ConfirmPWD.BorderBrush = style_border;
                    NewPWD.Password = "";
                    ConfirmPWD.Password = "";
                    isPasswordErrorBefore = false;
                    MsgText.Text = DockingApp.Resources.Resources.strPwdPass;
                    Color c = (Color)ColorConverter.ConvertFromString("#333333");
                    MsgText.Foreground = new SolidColorBrush(c);
                    // Awaiting the delay keeps the UI responsive while the pass message stays
                    // visible for two seconds before it is hidden.
                    await Task.Delay(2000);
                    MsgFrame.Visibility = Visibility.Collapsed;
                    return false;
                }
                // The new and confirm entries are compared only after verification succeeds; a
                // failed comparison is reported through PWDChanged's modal error dialog.
                result = NewPasswordConfirm();
                if (!result)
                {
                    waitDialog.Close();
                    PWDChanged();
                    
                    SolidColorBrush style_border = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCCCCCC"));
                    OriginPWD.BorderBrush = style_border;
                    NewPWD.BorderBrush = style_border;
                    // Only the confirm box is marked red and selected, so the user can retype it
                    // directly.
                    ConfirmPWD.BorderBrush = Brushes.Red;
                    ConfirmPWD.SelectAll();
                }
                else
                {
                    ConfirmPWD.BorderBrush = Brushes.White;
                    OriginPWD.BorderBrush = Brushes.White;
                    // Chosen by the same flag as the verification step: an existing password is
                    // changed with the verified original, otherwise the new one is simply enabled.
                    if (!isEnableDecrypt)
                    {
                        result = await System.Threading.Tasks.Task.Factory.StartNew<bool>(() =>
                        {
                            return camera.ChangePassword(OriginPWD.Password, NewPWD.Password);
                        }
                     );
                    }
                    else
                    {
                        result = await System.Threading.Tasks.Task.Factory.StartNew<bool>(() =>
                        {
                            return camera.TurnPasswordOn(NewPWD.Password);
                        }
                     );
                    }
                    // The wait dialog is closed before the modal result dialog opens, so the two
                    // never show together.
                    waitDialog.Close();
                    msgDialog.setResultIcon(result);
                    msgDialog.finishButton_Click();
                    btn_Confirm.Visibility = Visibility.Visible;
                    if (result)
                    {
                        msgDialog.MsgText.Text = DockingApp.Resources.Resources.strSuccess;
                    }
                    else
                    {
                        msgDialog.MsgText.Text = DockingApp.Resources.Resources.strFail;
                    }
                    dialog.Content = msgDialog;
                    dialog.ShowDialog();
                }
            }
            else
            {
                // Failed verification raises the shared counter; the inline error text depends on
                // whether the counter has just reached the configured maximum.
                BlankFrame.Visibility = Visibility.Collapsed;
                MsgFrame.Visibility = Visibility.Visible;
                isPasswordErrorBefore = true;
                camera.passwordErrorCnt++;
                // Equality is tested after the increment, so with a maximum of 3 the first two
                // failures show "attempts: 1" and "attempts: 2" and the third locks all three
                // boxes.
                if (camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                {
                    MsgText.Text = DockingApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
                    OriginPWD.IsEnabled = false;
                    NewPWD.IsEnabled = false;
                    ConfirmPWD.IsEnabled = false;
                }
                else
                {
                    ErrorCounter.Visibility = Visibility.Visible;
                    ErrorCounter.Text = DockingApp.Resources.Resources.strPwdFail + " " + DockingApp.Resources.Resources.strAttempts + ": " + camera.passwordErrorCnt;
                    MsgText.Text = "(" + DockingApp.Resources.Resources.Msg_PasswordErrorInfo + ")";
                }
                SolidColorBrush style_border = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCCCCCC"));
                waitDialog.Close();
                // Only the original box is marked red and selected, since it is the field that
                // failed.
                OriginPWD.BorderBrush = Brushes.Red;
                NewPWD.BorderBrush = style_border;
                ConfirmPWD.BorderBrush = style_border;
                OriginPWD.SelectAll();
                ErrorCounter.Foreground = customBrush.ErrorRedBrush;
                MsgText.Foreground = customBrush.ErrorRedBrush;
            }
            return result;
        }

        /// <summary>
        /// Same sequence as the overload above for the other camera type, except that the failure
        /// counter is kept on camera.cameraInfo instead of on the camera itself.
        /// </summary>
        public async Task<bool> OkButton_Click(DriveProBody.AlraTia.Camera camera, string dialogTitle)
        {
            ErrorCounter.Visibility = Visibility.Collapsed;
            ModernDialog dialog = new ModernDialog();
            ModernDialog waitDialog = new ModernDialog();
            MsgDialog msgDialog = new MsgDialog();
            Button btn_Confirm = new Button { Content = DockingApp.Resources.Resources.strConfirm, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as Style) };
            msgDialog.MsgText.Text = DockingApp.Resources.Resources.Msg_Wait;
            msgDialog.waitingButton_Click();
            waitDialog.SizeToContent = SizeToContent.WidthAndHeight;
            waitDialog.Content = msgDialog;
            waitDialog.Title = dialogTitle;
            waitDialog.CloseButton.Visibility = Visibility.Hidden;
            waitDialog.Show();
            bool result = false;
            if (!isEnableDecrypt)
            {
                result = await System.Threading.Tasks.Task.Factory.StartNew<bool>(() =>
                    {
                        return camera.ConfirmPassword(OriginPWD.Password);
                    }
                 );
            }
            else
            {
                result = true;
            }
            //set Dialog
            dialog.Buttons = new Button[] { btn_Confirm };
            dialog.Title = dialogTitle;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            btn_Confirm.Click += (ss, ee) =>
            {
                dialog.Close();
            };
            if (result)
            {
                // Resetting here is what makes the limit count only consecutive failures for this
                // camera.
                camera.cameraInfo.passwordErrorCnt = 0;
                if (isPasswordErrorBefore)
                {
                    BlankFrame.Visibility = Visibility.Collapsed;
                    MsgFrame.Visibility = Visibility.Visible;
                    waitDialog.Close();
                    SolidColorBrush style_border = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCCCCCC"));
                    OriginPWD.BorderBrush = style_border;
                    NewPWD.BorderBrush = style_border;
                    ConfirmPWD.BorderBrush = style_border;
                    NewPWD.Password = "";
                    ConfirmPWD.Password = "";
                    isPasswordErrorBefore = false;
                    MsgText.Text = DockingApp.Resources.Resources.strPwdPass;
                    Color c = (Color)ColorConverter.ConvertFromString("#333333");
                    MsgText.Foreground = new SolidColorBrush(c);
                    await Task.Delay(2000);
                    MsgFrame.Visibility = Visibility.Collapsed;
                    return false;
                }
                result = NewPasswordConfirm();
                if (!result)
                {
                    waitDialog.Close();
                    PWDChanged();

                    SolidColorBrush style_border = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCCCCCC"));
                    OriginPWD.BorderBrush = style_border;
                    NewPWD.BorderBrush = style_border;
                    ConfirmPWD.BorderBrush = Brushes.Red;
                    ConfirmPWD.SelectAll();
                }
                else
                {
                    ConfirmPWD.BorderBrush = Brushes.White;
                    OriginPWD.BorderBrush = Brushes.White;
                    if (!isEnableDecrypt)
                    {
                        result = await System.Threading.Tasks.Task.Factory.StartNew<bool>(() =>
                        {
                            return camera.ChangePassword(OriginPWD.Password, NewPWD.Password);
                        }
                     );
                    }
                    else
                    {
                        result = await System.Threading.Tasks.Task.Factory.StartNew<bool>(() =>
                        {
                            return camera.TurnPasswordOn(NewPWD.Password);
                        }
                     );
                    }
                    
                    waitDialog.Close();
                    msgDialog.setResultIcon(result);
                    msgDialog.finishButton_Click();
                    btn_Confirm.Visibility = Visibility.Visible;
                    if (result)
                    {
                        msgDialog.MsgText.Text = DockingApp.Resources.Resources.strSuccess;
                    }
                    else
                    {
                        msgDialog.MsgText.Text = DockingApp.Resources.Resources.strFail;
                    }
                    dialog.Content = msgDialog;
                    dialog.ShowDialog();
                }
            }
            else
            {
                BlankFrame.Visibility = Visibility.Collapsed;
                MsgFrame.Visibility = Visibility.Visible;
                isPasswordErrorBefore = true;
                // Same lockout rule as the other overload: the boxes are disabled when this count
                // equals global_var.passwordErrorMaximumTimes.
                camera.cameraInfo.passwordErrorCnt++;
                if (camera.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                {
                    MsgText.Text = DockingApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
                    OriginPWD.IsEnabled = false;
                    NewPWD.IsEnabled = false;
                    ConfirmPWD.IsEnabled = false;
                }
                else
                {
                    ErrorCounter.Visibility = Visibility.Visible;
                    ErrorCounter.Text = DockingApp.Resources.Resources.strPwdFail + " " + DockingApp.Resources.Resources.strAttempts + ": " + camera.cameraInfo.passwordErrorCnt;
                    MsgText.Text = "(" + DockingApp.Resources.Resources.Msg_PasswordErrorInfo + ")";
                }
                SolidColorBrush style_border = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCCCCCC"));
                waitDialog.Close();
                OriginPWD.BorderBrush = Brushes.Red;
                NewPWD.BorderBrush = style_border;
                ConfirmPWD.BorderBrush = style_border;
                OriginPWD.SelectAll();
                ErrorCounter.Foreground = customBrush.ErrorRedBrush;
                MsgText.Foreground = customBrush.ErrorRedBrush;
            }
            return result;
        }
        /// <summary>
        /// Returns true when new and confirm are equal and at least 8 characters long and the
        /// original is either empty or at least 8 characters long. PasswordsMatch is hidden first
        /// and shown whenever new and confirm match, even if the original then fails. Example: new
        /// and confirm "abcd1234" with original "abc" shows the match indicator but returns false.
        /// </summary>
        public bool IsObeyPWDRule()
        {
            PasswordsMatch.Visibility = Visibility.Hidden;
            // An empty original counts as not required here, which covers the mode where the
            // original field is hidden.
            if (String.IsNullOrEmpty(OriginPWD.Password))
            {
                if (NewPWD.Password.Length >= 8 && ConfirmPWD.Password.Length >= 8 && String.Equals(NewPWD.Password, ConfirmPWD.Password))
                {
                    PasswordsMatch.Visibility = Visibility.Visible;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (NewPWD.Password.Length >= 8 && ConfirmPWD.Password.Length >= 8 && String.Equals(NewPWD.Password, ConfirmPWD.Password))
                {
                    PasswordsMatch.Visibility = Visibility.Visible;
                    if (OriginPWD.Password.Length >= 8)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Compares the new and confirm entries without building managed strings. It first rejects
        /// nulls, lengths under 8 and unequal lengths. The passwords are then copied into unmanaged
        /// BSTRs and compared one character at a time. Example: "abcd1234" against "abcd1235"
        /// differs at the eighth character and returns false.
        /// </summary>
        private unsafe bool NewPasswordConfirm()
        {
            if (NewPWD.SecurePassword == null)
            {
                return false;
            }
            if (ConfirmPWD.SecurePassword == null)
            {
                return false;
            }
            // The equal-length check lets the loop below stop at the first terminator, because
            // both buffers end at the same position.
            if (NewPWD.SecurePassword.Length < 8 || ConfirmPWD.SecurePassword.Length < 8 || NewPWD.SecurePassword.Length != ConfirmPWD.SecurePassword.Length)
            {
                return false;
            }
            IntPtr new1ptr = IntPtr.Zero;
            IntPtr new2ptr = IntPtr.Zero;
            // Marks the try/finally below as a constrained execution region, so the cleanup code
            // is prepared before the try block runs.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // Each call allocates an unmanaged copy of the plaintext, which the finally block
                // must release.
                new1ptr = Marshal.SecureStringToBSTR(NewPWD.SecurePassword);
                new2ptr = Marshal.SecureStringToBSTR(ConfirmPWD.SecurePassword);
                char* res1ptr = (char*)new1ptr.ToPointer();
                char* res2ptr = (char*)new2ptr.ToPointer();
                while (*res1ptr != '\0' && *res2ptr != '\0')
                {
                    if (*res1ptr != *res2ptr)
                    {
                        return false;
                    }
                    res1ptr++;
                    res2ptr++;
                }
                // Reached only when every character matched up to the shared end.
                return true;
            }
            finally
            {
                // ZeroFreeBSTR overwrites the plaintext before freeing it; the zero checks cover a
                // failure before both copies exist, and the finally block also runs on the early
                // return inside the loop.
                if (new1ptr != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(new1ptr);
                if (new2ptr != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(new2ptr);
            }
        }
        /// <summary>
        /// Called only after NewPasswordConfirm fails, so when every length is at least 8 the
        /// remaining cause is a mismatch. Length checks run in order: original (only when visible),
        /// new, then confirm. Example: a visible original of 10 characters with a new entry of 6
        /// gives the length message.
        /// </summary>
        private void PWDChanged()
        {
            string errorString = DockingApp.Resources.Resources.strErr;
            if (OriginPWD.SecurePassword.Length < 8 && isShowOriPwd)
            {
                errorString = DockingApp.Resources.Resources.Msg_PwdLen_Err;
            }
            else if (NewPWD.SecurePassword.Length < 8)
            {
                errorString = DockingApp.Resources.Resources.Msg_PwdLen_Err;
            }
            else if (ConfirmPWD.SecurePassword.Length < 8)
            {
                errorString = DockingApp.Resources.Resources.Msg_PwdLen_Err;
            }
            else
            {
                errorString = DockingApp.Resources.Resources.Msg_ConfirmPwd_Err;
            }

            // Shown modally with a red close icon, so OkButton_Click resumes only after the user
            // dismisses it.
            ModernDialog dialog = new ModernDialog();
            MsgDialog msgDialog = new MsgDialog();
            msgDialog.MsgIcon.Data = Geometry.Parse(global_var.CloseIconData);
            msgDialog.MsgIcon.Fill = customBrush.ErrorRedBrush;
            msgDialog.failButton_Click();
            msgDialog.MsgText.Text = errorString;
            dialog.Title = DockingApp.Resources.Resources.strError;
            dialog.Content = msgDialog;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Returns -1 if the text has any character other than ASCII letters and digits; otherwise
        /// returns how many of the classes upper case, lower case and digit occur, from 0 to 3.
        /// Examples: "Abc123" gives 3, "abc" gives 1, "ab_c" gives -1, and an empty string gives 0.
        /// </summary>
        static public int checkPassword(string password)
        {
            int how_many = 0;
            Regex haveBigEnglish = new Regex("[A-Z]");
            Regex haveSmallEnglish = new Regex("[a-z]");
            Regex haveNumber = new Regex("[0-9]");
            Regex notlegal = new Regex(@"[^A-Za-z0-9]");
            if (notlegal.IsMatch(password))
            {
                return -1;
            }

            if (haveBigEnglish.IsMatch(password)) { how_many++; }
            if (haveSmallEnglish.IsMatch(password)) { how_many++; }
            if (haveNumber.IsMatch(password)) { how_many++; }
            return how_many;
        }

        /// <summary>
        /// Copies the current text into Tag, then removes disallowed characters. Assigning the
        /// filtered text raises PasswordChanged again; that second pass finds nothing to remove, so
        /// the reassignment stops there.
        /// </summary>
        void PasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            try
            {
                // Any exception here empties Tag and is reported to both App Center and Sentry
                // with the message attached as a text file; the filtering below still runs.
                passwordBox.Tag = passwordBox.Password.ToString();
            }
            catch (Exception ex)
            {
                passwordBox.Tag = string.Empty;

                string errorMessage = ex.Message;

                //appCenter log
                Microsoft.AppCenter.Crashes.ErrorAttachmentLog log = Microsoft.AppCenter.Crashes.ErrorAttachmentLog
                        .AttachmentWithText(errorMessage, "Info.txt");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, log);
                //sentry log
                Sentry.SentrySdk.CaptureMessage(ex.Message, configureScope =>
                {
                    configureScope.Level = Sentry.SentryLevel.Warning;
                    byte[] bytesInfo = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(bytesInfo, "Info.txt");
                }, Sentry.SentryLevel.Info);
            }
            // This filter catches characters that key filtering lets through, such as Shift plus a
            // digit key producing a symbol.
            string password = passwordBox.Password;
            string filterPassword = LeaveOnlyEnglishNumber(password);
            if (password != filterPassword)
            {
                passwordBox.Password = filterPassword;
            }
        }
        /// <summary>
        /// Removes every occurrence of each disallowed character, because Replace works on the
        /// whole string; repeated characters are therefore harmless. Example: "a-b-c" becomes
        /// "abc".
        /// </summary>
        private string LeaveOnlyEnglishNumber(string inString)
        {
            string ret = inString;
            foreach (char c in inString.ToCharArray())
            {
                if (!IsAllowChar(c))
                {
                    ret = ret.Replace(c.ToString(), "");
                }
            }
            return ret;
        }
        /// <summary>
        /// Accepts only ASCII letters and digits, so accented letters and full-width digits are
        /// rejected even though char.IsLetterOrDigit would accept them.
        /// </summary>
        public bool IsAllowChar(char c)
        {
            if (c >= 'A' && c <= 'Z')
                return true;
            if (c >= 'a' && c <= 'z')
                return true;
            if (c >= '0' && c <= '9')
                return true;
            return false;
        }
        private void PasswordTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Setting Handled suppresses the key. Letters, digits, numpad digits, the action keys,
            // and any key pressed while Alt is held are let through.
            e.Handled = !IsEnglishNumberKey(e.Key) && !IsActionKey(e.Key);
        }
        private bool IsEnglishNumberKey(Key inKey)
        {
            //number keys
            if (inKey >= Key.D0 && inKey <= Key.D9)
                return true;

            //numpad keys
            if (inKey >= Key.NumPad0 && inKey <= Key.NumPad9)
                return true;

            //English keys
            if (inKey >= Key.A && inKey <= Key.Z)
                return true;

            return false;
        }
        /// <summary>
        /// The Alt test reads the current global modifier state, so every key counts as an action
        /// key while Alt is down.
        /// </summary>
        private bool IsActionKey(Key inKey)
        {
            return inKey == Key.Delete || inKey == Key.Back || inKey == Key.Tab || inKey == Key.Return
                    || Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
        }
        /// <summary>
        /// Blocking clipboard commands in the preview phase means text can enter only through typed
        /// keys, which the key and text filters above already restrict.
        /// </summary>
        private void PasswordTextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy ||
                e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }
    }
}

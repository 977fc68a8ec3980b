/*
 * A WPF password prompt that reads the text typed into its PasswordBox, checks it against a
 * connected camera on a background task, and then shows success or failure in its status, icon,
 * message and counter elements. Each public flow follows the same order: show the busy status and
 * lock the box, await the camera's ConfirmPassword, update the camera's failed-attempt counter and
 * the text, then unlock the box unless the counter has reached
 * global_var.passwordErrorMaximumTimes. The flows differ in what they do after a match: turn
 * protection off, only confirm, store the password, or also cache it in global_var.PasswordList
 * and make the disk visible. Overloads take either a USBCamera.DPBInfo or DPBCamera, whose counter
 * is passwordErrorCnt on the camera itself, or an AlraTia Camera, whose counter sits in
 * cameraInfo. A successful flow sets FinishResult to true; nothing in this control sets it back to
 * false.
 */
using DriveProBody;
using DriveProBody.AlraTia;
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DockingApp
{
    /// <summary>
    /// passwordenter.xaml 的互動邏輯
    /// </summary>
    public partial class PasswordEnter : UserControl
    {
        /// <summary>
        /// Set to true only at the end of a successful flow, after the camera call and any delay
        /// have completed; a failed attempt leaves it unchanged.
        /// </summary>
        public bool FinishResult = false;

        private string curUID = "";
        private string curDiskLetter = "";

        public delegate void SetPWD_Delegate();

        bool FindDevice_isFindDev;
        bool bShowDisk = false;

        public PasswordEnter()
        {
            InitializeComponent();
            // Both frames start hidden so that the control first shows only the input area; each
            // flow makes them visible as it runs.
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Hidden;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Focus is set in the Loaded handler rather than in the constructor, because the box can
        /// take keyboard focus only once it is part of the loaded visual tree.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Input.Keyboard.Focus(PasswordBox);
        }

        /// <summary>
        /// Puts the control into the locked state that the flows reach on their own once the
        /// counter hits the maximum: the box is disabled and the maximum-reached message is shown
        /// in red. It does not read or change any counter.
        /// </summary>
        public void ReachPasswordErrorMaximum()
        {
            PasswordBox.IsEnabled = false;
            MsgFrame.Visibility = Visibility.Visible;
            MsgText.Text = DockingApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
            MsgText.Foreground = customBrush.ErrorRedBrush;
        }

        /// <summary>
        /// Checks the typed password and, on a match, turns the camera's password protection off.
        /// It returns whether the password matched. On a match the success message appears at once,
        /// with no delay, and FinishResult is set.
        /// </summary>
        public async Task<bool> disableEncrypt(DriveProBody.DPBClass.DPBCamera camera)
        {
            // Busy state: the spinner frame is shown while the icon, message and attempt counter
            // are hidden, and input is locked so the password cannot change while the camera is
            // being queried.
            StatusFrame.Visibility = Visibility.Visible;
            IconFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Hidden;
            ErrorCounter.Visibility = Visibility.Collapsed;
            PasswordBox.IsEnabled = false;

            int type = global_var.selectIndex;

            bool passwordMatches = false;
            // The password is copied into a local on the UI thread, because the background lambda
            // below must not touch the PasswordBox.
            string password = PasswordBox.Password.ToString();

            // The camera call runs on a thread-pool task so the window stays responsive; the await
            // resumes on the UI thread, so the control updates that follow are allowed.
            passwordMatches = await Task.Factory.StartNew(() =>
            {
                return camera.ConfirmPassword(password);
            });

            if (passwordMatches)
            {
                // A correct password resets the failed-attempt count to zero before protection is
                // turned off.
                camera.passwordErrorCnt = 0;

                // This is awaited so that the success message appears only after the camera has
                // been told to drop the password.
                await Task.Factory.StartNew(() =>
                {
                    return camera.TurnPasswordOff(password);
                });

                StatusFrame.Visibility = Visibility.Hidden;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = DockingApp.Resources.Resources.strPwdPass;
                // Success text is drawn in a neutral dark colour, in contrast to the red brush
                // used for errors.
                var color = (Color)ColorConverter.ConvertFromString("#333333");
                MsgText.Foreground = new SolidColorBrush(color);

                FinishResult = true;
            }
            else
            {
                // Each wrong entry adds one to the count kept on the camera object, so the count
                // carries over between openings of this control for the same camera.
                camera.passwordErrorCnt++;
                // With a maximum of 5, for example, the fifth wrong entry shows only the
                // maximum-reached message, while entries one to four show the numbered counter,
                // such as the fail text, the attempts text and ": 3" on the third try.
                if (camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                {
                    MsgText.Text = DockingApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
                }
                else
                {
                    ErrorCounter.Visibility = Visibility.Visible;
                    ErrorCounter.Text = DockingApp.Resources.Resources.strPwdFail + " " + DockingApp.Resources.Resources.strAttempts + ": " + camera.passwordErrorCnt;

                    MsgText.Text = "(" + DockingApp.Resources.Resources.Msg_PasswordErrorInfo + ")";
                }

                StatusFrame.Visibility = Visibility.Hidden;
                IconFrame.Visibility = Visibility.Visible;
                MsgFrame.Visibility = Visibility.Visible;

                ErrorCounter.Foreground = customBrush.ErrorRedBrush;
                MsgText.Foreground = customBrush.ErrorRedBrush;
            }

            // The box stays disabled only when the count equals the maximum exactly; any other
            // value, including zero after a match, re-enables it.
            if (camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
            {
                PasswordBox.IsEnabled = false;
            }
            else
            {
                PasswordBox.IsEnabled = true;
            }

            return passwordMatches;
        }

        /// <summary>
        /// Same flow as the overload above, for a AlraTia camera, whose counter is kept in
        /// cameraInfo.
        /// </summary>
        public async Task<bool> disableEncrypt(DriveProBody.AlraTia.Camera camera)
        {
            StatusFrame.Visibility = Visibility.Visible;
            IconFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Hidden;
            ErrorCounter.Visibility = Visibility.Collapsed;
            PasswordBox.IsEnabled = false;

            int type = global_var.selectIndex;

            bool passwordMatches = false;
            string password = PasswordBox.Password.ToString();

            passwordMatches = await Task.Factory.StartNew(() =>
            {
                return camera.ConfirmPassword(password);
            });

            if (passwordMatches)
            {
                // Reset here, before TurnPasswordOff, in the same order as the DPBCamera overload.
                camera.cameraInfo.passwordErrorCnt = 0;

                await Task.Factory.StartNew(() =>
                {
                    return camera.TurnPasswordOff(password);
                });

                StatusFrame.Visibility = Visibility.Hidden;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = DockingApp.Resources.Resources.strPwdPass;
                var color = (Color)ColorConverter.ConvertFromString("#333333");
                MsgText.Foreground = new SolidColorBrush(color);

                FinishResult = true;
            }
            else
            {
                camera.cameraInfo.passwordErrorCnt++;
                if (camera.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                {
                    MsgText.Text = DockingApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
                }
                else
                {
                    ErrorCounter.Visibility = Visibility.Visible;
                    ErrorCounter.Text = DockingApp.Resources.Resources.strPwdFail + " " + DockingApp.Resources.Resources.strAttempts + ": " + camera.cameraInfo.passwordErrorCnt;

                    MsgText.Text = "(" + DockingApp.Resources.Resources.Msg_PasswordErrorInfo + ")";
                }

                StatusFrame.Visibility = Visibility.Hidden;
                IconFrame.Visibility = Visibility.Visible;
                MsgFrame.Visibility = Visibility.Visible;

                ErrorCounter.Foreground = customBrush.ErrorRedBrush;
                MsgText.Foreground = customBrush.ErrorRedBrush;
            }

            // Uses the same exact-equality lock rule as above, but on the count stored in
            // cameraInfo.
            if (camera.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
            {
                PasswordBox.IsEnabled = false;
            }
            else
            {
                PasswordBox.IsEnabled = true;
            }

            return passwordMatches;
        }

        /// <summary>
        /// Confirms the password before a format and returns whether it matched. Unlike the other
        /// flows, it neither reads nor changes any failed-attempt count and does not show the
        /// ErrorCounter.
        /// </summary>
        public async Task<bool> FormatBtn_Click(DriveProBody.DPBClass.DPBCamera camera)
        {
            StatusFrame.Visibility = Visibility.Visible;
            IconFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Hidden;
            PasswordBox.IsEnabled = false;

            bool passwordMatches = false;
            string inputPWD = PasswordBox.Password;

            passwordMatches = await Task.Factory.StartNew(() =>
            {
                return camera.ConfirmPassword(inputPWD);
            });

            if (passwordMatches == true)
            {
                StatusFrame.Visibility = Visibility.Hidden;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = DockingApp.Resources.Resources.strPwdPass;
                var color = (Color)ColorConverter.ConvertFromString("#333333");
                MsgText.Foreground = new SolidColorBrush(color);

                // Keeps the success message on screen for two seconds before FinishResult is set
                // and the task completes.
                await Task.Delay(2000);

                FinishResult = true;
            }
            else
            {
                // A mismatch shows only the plain fail text in red, with no attempt number or
                // limit.
                StatusFrame.Visibility = Visibility.Hidden;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = DockingApp.Resources.Resources.strPwdFail;
                MsgText.Foreground = customBrush.ErrorRedBrush;
            }

            // Because there is no attempt limit in this flow, the box is always re-enabled,
            // whether or not the password matched.
            PasswordBox.IsEnabled = true;

            return passwordMatches;
        }

        /// <summary>
        /// Confirms the password for a DPBInfo camera and, on a match, stores it in dpbInfo.status.
        /// The success message stays on screen for two seconds before the call returns true.
        /// </summary>
        public async Task<bool> PasswordConfirmDialog(USBCamera.DPBInfo dpbInfo)
        {
            StatusFrame.Visibility = Visibility.Visible;
            IconFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Hidden;
            ErrorCounter.Visibility = Visibility.Collapsed;
            PasswordBox.IsEnabled = false;

            bool passwordMatches = false;
            string inputPWD = PasswordBox.Password;

            passwordMatches = await Task.Factory.StartNew(() =>
            {
                return dpbInfo.camera.ConfirmPassword(inputPWD);
            });

            if (passwordMatches == true)
            {
                dpbInfo.camera.passwordErrorCnt = 0;

                // The accepted password is kept on the status object, so other code can reuse it
                // without asking the user again.
                dpbInfo.status.password = inputPWD;
                StatusFrame.Visibility = Visibility.Hidden;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = DockingApp.Resources.Resources.strPwdPass;
                var color = (Color)ColorConverter.ConvertFromString("#333333");
                MsgText.Foreground = new SolidColorBrush(color);

                await Task.Delay(2000);

                FinishResult = true;
            }
            else
            {
                // The count lives on dpbInfo.camera, so it is shared with the disableEncrypt and
                // storage flows for that same camera.
                dpbInfo.camera.passwordErrorCnt++;
                if (dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                {
                    MsgText.Text = DockingApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
                }
                else
                {
                    ErrorCounter.Visibility = Visibility.Visible;
                    ErrorCounter.Text = DockingApp.Resources.Resources.strPwdFail + " " + DockingApp.Resources.Resources.strAttempts + ": " + dpbInfo.camera.passwordErrorCnt;

                    MsgText.Text = "(" + DockingApp.Resources.Resources.Msg_PasswordErrorInfo + ")";
                }

                StatusFrame.Visibility = Visibility.Hidden;
                IconFrame.Visibility = Visibility.Visible;
                MsgFrame.Visibility = Visibility.Visible;

                ErrorCounter.Foreground = customBrush.ErrorRedBrush;
                MsgText.Foreground = customBrush.ErrorRedBrush;
            }

            if (dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
            {
                PasswordBox.IsEnabled = false;
            }
            else
            {
                PasswordBox.IsEnabled = true;
            }

            return passwordMatches;
        }

        /// <summary>
        /// AlraTia version of the confirm dialog. A match resets cameraInfo.passwordErrorCnt and
        /// waits two seconds, but the password is not stored anywhere.
        /// </summary>
        public async Task<bool> PasswordConfirmDialog(DriveProBody.AlraTia.Camera dpbInfo)
        {
            StatusFrame.Visibility = Visibility.Visible;
            IconFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Hidden;
            ErrorCounter.Visibility = Visibility.Collapsed;
            PasswordBox.IsEnabled = false;

            bool passwordMatches = false;
            string inputPWD = PasswordBox.Password;

            passwordMatches = await Task.Factory.StartNew(() =>
            {
                return dpbInfo.ConfirmPassword(inputPWD);
            });

            if (passwordMatches == true)
            {
                dpbInfo.cameraInfo.passwordErrorCnt = 0;

                StatusFrame.Visibility = Visibility.Hidden;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = DockingApp.Resources.Resources.strPwdPass;
                var color = (Color)ColorConverter.ConvertFromString("#333333");
                MsgText.Foreground = new SolidColorBrush(color);

                await Task.Delay(2000);

                FinishResult = true;
            }
            else
            {
                dpbInfo.cameraInfo.passwordErrorCnt++;
                if (dpbInfo.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                {
                    MsgText.Text = DockingApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
                }
                else
                {
                    ErrorCounter.Visibility = Visibility.Visible;
                    ErrorCounter.Text = DockingApp.Resources.Resources.strPwdFail + " " + DockingApp.Resources.Resources.strAttempts + ": " + dpbInfo.cameraInfo.passwordErrorCnt;

                    MsgText.Text = "(" + DockingApp.Resources.Resources.Msg_PasswordErrorInfo + ")";
                }

                StatusFrame.Visibility = Visibility.Hidden;
                IconFrame.Visibility = Visibility.Visible;
                MsgFrame.Visibility = Visibility.Visible;

                ErrorCounter.Foreground = customBrush.ErrorRedBrush;
                MsgText.Foreground = customBrush.ErrorRedBrush;
            }

            if (dpbInfo.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
            {
                PasswordBox.IsEnabled = false;
            }
            else
            {
                PasswordBox.IsEnabled = true;
            }

            return passwordMatches;
        }

        /// <summary>
        /// Confirms the password and then unlocks the camera's storage. On a match it records the
        /// password in dpbInfo.status and in the global per-uuid cache, switches the view to a
        /// waiting state, and awaits SetDiskVisible before setting FinishResult.
        /// </summary>
        public async Task<bool> PasswordConfirmAndShowStorageDialog(USBCamera.DPBInfo dpbInfo)
        {
            StatusFrame.Visibility = Visibility.Visible;
            IconFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Hidden;
            ErrorCounter.Visibility = Visibility.Collapsed;
            PasswordBox.IsEnabled = false;

            bool passwordMatches = false;
            string inputPWD = PasswordBox.Password;

            passwordMatches = await Task.Factory.StartNew(() =>
            {
                return dpbInfo.camera.ConfirmPassword(inputPWD);
            });

            if (passwordMatches == true)
            {
                dpbInfo.camera.passwordErrorCnt = 0;

                dpbInfo.status.password = inputPWD;
                StatusFrame.Visibility = Visibility.Hidden;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = DockingApp.Resources.Resources.strPwdPass;
                var color = (Color)ColorConverter.ConvertFromString("#333333");
                MsgText.Foreground = new SolidColorBrush(color);

                // The success message is shown for one second, half the delay used by the other
                // dialogs, before the view changes to the waiting state.
                await Task.Delay(1000);

                IconFrame.Visibility = Visibility.Hidden;
                // The input panel is hidden from here on; nothing later in this method shows it
                // again, so after a match the control stays on the waiting view.
                InputPanel.Visibility = Visibility.Hidden;
                StatusFrame.Visibility = Visibility.Visible;
                StatusText.Visibility = Visibility.Visible;
                StatusText.Text = DockingApp.Resources.Resources.Msg_Wait;

                // Checking for the key first means that a repeat unlock of the same uuid replaces
                // the stored password instead of adding a second entry.
                if (global_var.PasswordList.ContainsKey(dpbInfo.camera.uuid))
                {
                    global_var.PasswordList[dpbInfo.camera.uuid] = inputPWD;
                }
                else
                {
                    global_var.PasswordList.Add(dpbInfo.camera.uuid, inputPWD);
                }

                bool isWritable = false;
                // Only this exact model string gets a writable disk; every other model, including
                // a null or empty model, gets a read-only one.
                if (dpbInfo.camera.model == "DB5033")
                {
                    isWritable = true;
                }
                else
                {
                    isWritable = false;
                }
                // The password and the writable flag go to the camera on a background task, and
                // the await keeps FinishResult false until that call returns.
                await Task.Factory.StartNew(() => dpbInfo.camera.SetDiskVisible(inputPWD, isWritable));

                FinishResult = true;
            }
            else
            {
                dpbInfo.camera.passwordErrorCnt++;
                if (dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                {
                    MsgText.Text = DockingApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
                }
                else
                {
                    ErrorCounter.Visibility = Visibility.Visible;
                    ErrorCounter.Text = DockingApp.Resources.Resources.strPwdFail + " " + DockingApp.Resources.Resources.strAttempts + ": " + dpbInfo.camera.passwordErrorCnt;

                    MsgText.Text = "(" + DockingApp.Resources.Resources.Msg_PasswordErrorInfo + ")";
                }

                // On failure the stored password is cleared, so a password accepted earlier for
                // this status object is not kept after a wrong entry.
                dpbInfo.status.password = null;

                StatusFrame.Visibility = Visibility.Hidden;
                IconFrame.Visibility = Visibility.Visible;
                MsgFrame.Visibility = Visibility.Visible;

                ErrorCounter.Foreground = customBrush.ErrorRedBrush;
                MsgText.Foreground = customBrush.ErrorRedBrush;
            }

            // Same exact-equality lock rule as the other counted flows.
            if (dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
            {
                PasswordBox.IsEnabled = false;
            }
            else
            {
                PasswordBox.IsEnabled = true;
            }

            return passwordMatches;
        }

        /// <summary>
        /// AlraTia counterpart of the overload above. It caches by cameraInfo.uuid, but it keeps
        /// no password in a status object and clears none on failure.
        /// </summary>
        public async Task<bool> PasswordConfirmAndShowStorageDialog(DriveProBody.AlraTia.Camera dpbInfo)
        {
            StatusFrame.Visibility = Visibility.Visible;
            IconFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Hidden;
            ErrorCounter.Visibility = Visibility.Collapsed;
            PasswordBox.IsEnabled = false;

            bool passwordMatches = false;
            string inputPWD = PasswordBox.Password;

            passwordMatches = await Task.Factory.StartNew(() =>
            {
                return dpbInfo.ConfirmPassword(inputPWD);
            });

            if (passwordMatches == true)
            {
                // The count is reset in cameraInfo, and the flow then uses the same one-second
                // delay and waiting view as the DPBInfo overload.
                dpbInfo.cameraInfo.passwordErrorCnt = 0;

                StatusFrame.Visibility = Visibility.Hidden;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = DockingApp.Resources.Resources.strPwdPass;
                var color = (Color)ColorConverter.ConvertFromString("#333333");
                MsgText.Foreground = new SolidColorBrush(color);

                await Task.Delay(1000);

                IconFrame.Visibility = Visibility.Hidden;
                InputPanel.Visibility = Visibility.Hidden;
                StatusFrame.Visibility = Visibility.Visible;
                StatusText.Visibility = Visibility.Visible;
                StatusText.Text = DockingApp.Resources.Resources.Msg_Wait;

                if (global_var.PasswordList.ContainsKey(dpbInfo.cameraInfo.uuid))
                {
                    global_var.PasswordList[dpbInfo.cameraInfo.uuid] = inputPWD;
                }
                else
                {
                    global_var.PasswordList.Add(dpbInfo.cameraInfo.uuid, inputPWD);
                }

                bool isWritable = false;
                // Same model test as the DPBInfo overload, but it reads the model from cameraInfo.
                if (dpbInfo.cameraInfo.model == "DB5033")
                {
                    isWritable = true;
                }
                else
                {
                    isWritable = false;
                }
                await Task.Factory.StartNew(() => dpbInfo.SetDiskVisible(inputPWD, isWritable));

                FinishResult = true;
            }
            else
            {
                // On failure the count is raised, but no stored password is cleared here.
                dpbInfo.cameraInfo.passwordErrorCnt++;
                if (dpbInfo.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                {
                    MsgText.Text = DockingApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
                }
                else
                {
                    ErrorCounter.Visibility = Visibility.Visible;
                    ErrorCounter.Text = DockingApp.Resources.Resources.strPwdFail + " " + DockingApp.Resources.Resources.strAttempts + ": " + dpbInfo.cameraInfo.passwordErrorCnt;

                    MsgText.Text = "(" + DockingApp.Resources.Resources.Msg_PasswordErrorInfo + ")";
                }

                StatusFrame.Visibility = Visibility.Hidden;
                IconFrame.Visibility = Visibility.Visible;
                MsgFrame.Visibility = Visibility.Visible;

                ErrorCounter.Foreground = customBrush.ErrorRedBrush;
                MsgText.Foreground = customBrush.ErrorRedBrush;
            }

            if (dpbInfo.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
            {
                PasswordBox.IsEnabled = false;
            }
            else
            {
                PasswordBox.IsEnabled = true;
            }

            return passwordMatches;
        }

        /// <summary>
        /// Returns only the result of ConfirmPassword for the typed text. It changes no visibility,
        /// counter, cache or FinishResult, so any feedback is left to the caller.
        /// </summary>
        public async Task<bool> PasswordConfirm(USBCamera.DPBInfo dpbInfo)
        {
            string inputPWD = PasswordBox.Password;

            return await Task.Factory.StartNew(() =>
            {
                return dpbInfo.camera.ConfirmPassword(inputPWD);
            });
        }

        /// <summary>
        /// Runs on every keystroke in the box. It hides the busy frame and copies the current text
        /// into the box's Tag.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            StatusFrame.Visibility = Visibility.Hidden;

            // The sender is cast rather than using the named field, so the handler works for
            // whichever PasswordBox raised the event.
            var passwordBox = sender as PasswordBox;
            try
            {
                passwordBox.Tag = passwordBox.Password.ToString();
            }

            catch (Exception exception)
            {
                // If reading the password throws, Tag is set to an empty string so it holds no
                // stale text. The exception is then reported rather than rethrown.
                passwordBox.Tag = string.Empty;

                string errorMessage = exception.Message;
                // The exception message is attached as a small text file to the App Center error
                // report.
                var attachments = new ErrorAttachmentLog[]
                {
                    ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt")
                };
                Crashes.TrackError(exception, null, attachments);

                // The same message is also sent to Sentry, with the text as a UTF-8 attachment
                // under the same file name, so both services receive the same detail.
                SentrySdk.CaptureMessage(exception.Message, scope =>
                {
                    scope.Level = SentryLevel.Warning;
                    scope.AddAttachment(Encoding.UTF8.GetBytes(errorMessage), "Info.txt", AttachmentType.Default, null);
                }, SentryLevel.Info);
            }
        }
    }
}

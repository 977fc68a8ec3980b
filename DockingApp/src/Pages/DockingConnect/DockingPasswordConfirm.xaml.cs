/*
 * Code-behind for a password prompt that checks typed input against an expected hash. On load, it
 * moves keyboard focus into the password box. Each edit hides the status frame and copies the
 * password into the box's Tag, reporting any failure to both error services. Callers pass the
 * expected hash to ConfirmPassword, which compares it with an uppercase hex MD5 of the current
 * input.
 */
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography; 
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using callMainWindow = DockingApp.MainWindow;
using System.Windows.Media.Animation;

namespace DockingApp.Pages.DockingConnect
{
    /// <summary>
    /// DockingPasswordConfirm.xaml 的交互逻辑
    /// </summary>
    public partial class DockingPasswordConfirm : UserControl
    {
        public DockingPasswordConfirm()
        {
            InitializeComponent();

            // Both feedback frames start hidden, and their texts take the red error brush up
            // front.
            StatusFrame.Visibility = Visibility.Collapsed;
            MsgFrame.Visibility = Visibility.Collapsed;

            ErrorCounter.Foreground = customBrush.ErrorRedBrush;
            MsgText.Foreground = customBrush.ErrorRedBrush;

            // Focus waits for Loaded because Keyboard.Focus has no effect before the element is in
            // the visual tree.
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(PasswordBox);
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            StatusFrame.Visibility = Visibility.Collapsed;
            var pwdTextbox = sender as PasswordBox;
            try
            {
                // Tag carries the password as an ordinary property, since Password is not a
                // dependency property.
                pwdTextbox.Tag = pwdTextbox.Password.ToString();
            }
            catch (Exception ex)
            {
                // On failure, Tag falls back to empty and the message goes to App Center and
                // Sentry as Info.txt.
                pwdTextbox.Tag = string.Empty;
                string errorMessage = ex.Message;
                var attachments = new[]
                {
                    ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                };
                Crashes.TrackError(ex, attachments: attachments);
                SentrySdk.CaptureMessage(ex.Message, configureScope: (scope) =>
                {
                    scope.Level = SentryLevel.Warning;
                    var attachmentContent = Encoding.UTF8.GetBytes(errorMessage);
                    scope.AddAttachment(attachmentContent, "Info.txt");
                }, SentryLevel.Info);
            }
        }

        public bool ConfirmPassword(string dockingEncryptedPassword)
        {
            string inputPassword = PasswordBox.Password.ToString();

            using (MD5 md5 = MD5.Create())
            {
                // ASCII encoding replaces non-ASCII characters with '?' before hashing.
                byte[] inputBytes = Encoding.ASCII.GetBytes(inputPassword);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // X2 gives two uppercase hex digits per byte (0x0A becomes "0A"), so the hash
                    // is 32 characters. The stored value must match exactly, including case.
                    sb.Append(hashBytes[i].ToString("X2"));
                }

                // 輸出MD5哈希值的16進制字串
                if(sb.ToString() == dockingEncryptedPassword)
                { 
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}

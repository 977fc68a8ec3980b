/*
 * Builds a ModernDialog that hosts a MsgDialog, choosing its text and icon from ResultStatus, and
 * returns it without showing it. Only Success and Fail set an icon. Buttons is always set to the
 * OK button alone.
 */
using DockingApp.Pages.NewTools;
using DockingApp.Resources;
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows;


namespace DockingApp
{
    public static class GeneralDialog
    {
        public enum ResultStatus { Success, Fail, Warning, Cancel, Waiting }

        /// <summary>
        /// State Dialog
        /// </summary>
        /// <param name="titleResx"></param>
        /// <param name="resultStatus"></param>
        /// <param name="contentModify"></param>
        /// <returns></returns>
        public static ModernDialog ShowStateDialog(string titleResx, ResultStatus resultStatus, string contentModify = "")
        {
            ModernDialog dialog = new ModernDialog();
            MsgDialog resultDialog = new MsgDialog();

            dialog.Title = titleResx;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            string dialogText;
            // Warning takes its text only from contentModify, so a Warning with empty
            // contentModify shows empty text. Waiting hides and disables OK, which leaves no
            // visible button, so the caller must close that dialog itself.
            switch (resultStatus)
            {
                case ResultStatus.Success:
                    dialogText = Resources.Resources.strSuccess;
                    resultDialog.setResultIcon(true);
                    break;
                case ResultStatus.Fail:
                    dialogText = Resources.Resources.strFail;
                    resultDialog.setResultIcon(false);
                    break;
                case ResultStatus.Warning:
                    dialogText = contentModify;
                    break;
                case ResultStatus.Cancel:
                    dialogText = Resources.Resources.strCancel;
                    break;
                case ResultStatus.Waiting:
                    dialogText = Resources.Resources.Msg_Wait;
                    resultDialog.waitingButton_Click();
                    dialog.OkButton.IsEnabled = false;
                    dialog.OkButton.Visibility = Visibility.Collapsed;
                    break;
                default:
                    dialogText = Resources.Resources.strFail;
                    break;
            }

            // A non-empty contentModify replaces the text chosen above for every status, including
            // Success and Fail.
            if (!string.IsNullOrEmpty(contentModify))
            {
                dialogText = contentModify;
            }
            resultDialog.MsgText.Text = dialogText;
            dialog.Content = resultDialog;
            dialog.Buttons = new[] { dialog.OkButton };

            return dialog;
        }
    }
}

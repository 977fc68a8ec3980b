/*
 * Shows a model's firmware summary: the constructor fills in the product name, the version text
 * and a numbered list of release-note lines for modelName. A click on the version-history element
 * closes the hosting window and opens a modal dialog with that model's release notes. modelName is
 * kept in a field because the click handler needs it after construction.
 */
using DockingApp.Pages.ReleaseNote;
using FirstFloor.ModernUI.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DockingApp.Pages.NewTools
{
    /// <summary>
    /// FirmwareInformation.xaml 的互動邏輯
    /// </summary>
    public partial class FirmwareInformation : UserControl
    {
        string modelName = "";
        public FirmwareInformation(string modelName, string productName, string latestFWVer)
        {
            InitializeComponent();
            string lang = global_var.UserLanguage;

            this.modelName = modelName;
            this.deviceProductName.Text = productName;
            this.latestVersion.Text = "v" + latestFWVer;

            // Models with no release-note entry keep whatever text the XAML gives releaseContent,
            // and only the first entry in the model's list is shown.
            if (FirmwareManager.releaseNoteIniContent.DriveProBody.TryGetValue(modelName, out var FWInfo))
            {
                var lastFWInfo = FWInfo[0];

                if (!lastFWInfo.note.TryGetValue(lang, out List<string> releaseInfo))
                {
                    // If lang not exist, Display English
                    releaseInfo = lastFWInfo.note["en-US"];
                }
                // Each line is numbered from 1, so two notes "A" and "B" become "1. A\n2. B\n".
                for (int i = 0; i < releaseInfo.Count; i++)
                {
                    releaseContent.Text += (i + 1).ToString();
                    releaseContent.Text += ". ";
                    releaseContent.Text += releaseInfo[i];
                    releaseContent.Text += "\n";
                }
            }
        }

        private void VersionHistory_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var dialogReleaseNote = new ModernDialog
            {
                Title = DockingApp.Resources.Resources.strVersionHistory,
                Content = new DockingApp.Pages.ReleaseNote.ReleaseNote(modelName),
                // minimize the dialog to its content size
                SizeToContent = SizeToContent.WidthAndHeight
            };
            var confirmButton = new Button
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };
            confirmButton.Click += (ss, ee) =>
            {
                dialogReleaseNote.Close();
            };
            // additional dialog buttons
            dialogReleaseNote.Buttons = new Button[] { confirmButton };
            // The hosting window is closed before ShowDialog, which blocks until the confirm
            // button closes the dialog.
            Window.GetWindow(this).Close();
            dialogReleaseNote.ShowDialog();
        }
    }
}

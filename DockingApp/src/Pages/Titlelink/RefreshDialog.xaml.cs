/*
 * Dialog with OK and Cancel buttons that clears the shared refreshIsShow flag when it closes.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;

namespace DockingApp.Pages.Titlelink
{
    /// <summary>
    /// Interaction logic for RefreshDialog.xaml
    /// </summary>
    public partial class RefreshDialog : ModernDialog
    {
        public RefreshDialog()
        {
            InitializeComponent();
            this.Buttons = new[] { this.OkButton, this.CancelButton };
        }
        private void RefreshDialog1_Closed(object sender, EventArgs e)
        {
            // Runs on every close, whichever button or action closed the dialog.
            global_var.refreshIsShow = false;
        }
    }
}

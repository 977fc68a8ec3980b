/*
 * Dialog whose only buttons are the framework's OK and Cancel; its content comes from the XAML,
 * and its Closed handler does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;

namespace DockingApp.Pages.Titlelink
{
    /// <summary>
    /// Interaction logic for PasswordDialog.xaml
    /// </summary>
    public partial class PasswordDialog : FirstFloor.ModernUI.Windows.Controls.ModernDialog
    {
        public PasswordDialog()
        {
            InitializeComponent();
            // Replaces the dialog's default button set with OK and Cancel.
            this.Buttons = new[] { this.OkButton, this.CancelButton };
        }

        private void ModernDialog_Closed_1(object sender, EventArgs e)
        {
            
        }
    }
}

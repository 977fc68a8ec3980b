/*
 * Builds a settings view that holds an AddOwner control and an AddCategory control. It also
 * defines a ModernDialog whose buttons are its own OkButton and CancelButton. Closing the dialog
 * clears global_var.isSettingsLinkShow.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DockingApp.Pages.FileManage
{
    /// <summary>
    /// SettingLink.xaml 的互動邏輯
    /// </summary>
    public partial class SettingLink : UserControl
    {
        public SettingLink()
        {
            InitializeComponent();
            // Both editors are created in code and placed into panels named in XAML, owners first
            // and then categories.
            AddOwner addOwner = new AddOwner();
            ownerPanel.Children.Add(addOwner);

            AddCategory addCategory = new AddCategory();
            categoryPanel.Children.Add(addCategory);
        }
                
        private void UserControl_LayoutUpdated_1(object sender, System.EventArgs e)
        {
        }

    }

    /// <summary>
    /// SettingLinkDialog.xaml 的互動邏輯
    /// </summary>
    public partial class SettingLinkDialog : ModernDialog
    {
        public SettingLinkDialog()
            : base()
        {
            InitializeComponent();
            // define the dialog buttons
            this.Buttons = new Button[] { this.OkButton, this.CancelButton };
        }

        private void SettingLinkDialog_Closed(object sender, EventArgs e)
        {
            // Clearing the flag on close marks the settings dialog as no longer shown.
            global_var.isSettingsLinkShow = false;
        }
    }
}

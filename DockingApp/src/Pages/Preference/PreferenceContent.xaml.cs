/*
 * Hosts the preference tab links and brings their captions and layout in line with the language
 * and lite settings on each layout pass.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DockingApp.Pages.Preference
{
    /// <summary>
    /// Interaction logic for PreferenceContent.xaml
    /// </summary>
    public partial class PreferenceContent : UserControl
    {
        public PreferenceContent()
        {
            InitializeComponent();
        }

        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            // Index 2 is this page's refresh flag, raised by a language change; clearing it makes
            // the captions reload once per change rather than on every pass.
            if (global_var.resx_update[2])
            {
                global_var.resx_update[2] = false;
                this.strSystem.DisplayName = global::DockingApp.Resources.Resources.strSystem;
                this.strBackupTitle.DisplayName = global::DockingApp.Resources.Resources.strBackupTitle;
                this.strPreDevice.DisplayName = global::DockingApp.Resources.Resources.strPreDevice;
            }
            // This runs on every layout pass, so the removals and tab styling are repeated each
            // time.
            if (global_var.islite == true)
            {
                this.Preference.Links.Remove(strBackupTitle);
                this.Preference.Links.Remove(strPreDevice);
                this.strSystem.TabBackGround = "#f9f9fe";
                this.strSystem.TabBorderBrush = "#f9f9fe";
                this.strSystem.TabCursor = "Arrow";
            }
        }
    }
}

/*
 * Wraps a ModernButton as a checkbox whose checked state lives in the button's Tag. Setting
 * SettingCheckboxTag or clicking the button converts Tag to a Boolean and redraws the icon and
 * color through ChangeIcon, and each click stores the toggled Boolean back into Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FirstFloor.ModernUI.Windows.Controls;

namespace DockingApp.Pages.NewTools
{
    public partial class ModernButtonCheckBox : UserControl
    {
        public object SettingCheckboxTag
        {
            get { return settingCheckbox.Tag; }
            // Convert.ToBoolean treats null as false and accepts "true"/"false" strings, and the
            // icon is redrawn at once so it matches the new tag.
            set {  settingCheckbox.Tag = value; ChangeIcon(settingCheckbox , Convert.ToBoolean(value)); }
        }

        public string CheckBoxContent
        {
            get { return checkBoxDescription.Text; }
            set { checkBoxDescription.Text = value; }
        }
        public ModernButtonCheckBox()
        {
            InitializeComponent();
        }

        private void Checkbox_BntClick(object sender, RoutedEventArgs e)
        {
            ModernButton btn = sender as ModernButton;
            // An unset Tag reads as false, so the first click checks the box.
            Boolean bIsChecked = Convert.ToBoolean(btn.Tag);
            ChangeIcon(btn, !bIsChecked);
            btn.Tag = !bIsChecked;
        }

        private void ChangeIcon(ModernButton btn,Boolean isChecked)
        {
            if(isChecked)
            {
                btn.IconData = Geometry.Parse(global_var.CheckedIconData);
                Color _color = (Color)ColorConverter.ConvertFromString("#007AFF");
                btn.Foreground = new SolidColorBrush(_color);
                return;
            }
            btn.IconData = Geometry.Parse(global_var.UnCheckMarkIconData);
            Color color = (Color)ColorConverter.ConvertFromString("#8e8e93");
            btn.Foreground = new SolidColorBrush(color);
        }
    }
}

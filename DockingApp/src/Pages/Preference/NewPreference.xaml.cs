using System;
#if RELEASE
using Microsoft.AppCenter.Analytics;
#endif
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Globalization;
using Microsoft.Win32;
using System.Reflection;



namespace DockingApp.Pages.Preference
{
    /// <summary>
    /// Interaction logic for NewPreference.xaml
    /// </summary>
    public partial class NewPreference : UserControl
    {
        private Common.Common_Function common = new Common.Common_Function();

        static bool isLangChanged = false;

        public NewPreference()
        {
            InitializeComponent();
            this.DataContext = this;

            if (common.getRegistryValue("RunAtStartup").ToString() == "1")
            {
                StartupBtn.IsChecked = true;
            }
            else
            {
                StartupBtn.IsChecked = false;
            }

            if (common.getRegistryValue("MinimizeOnStartup").ToString() == "1")
            {
                minBtn.IsChecked = true;
            }
            else
            {
                minBtn.IsChecked = false;
            }
        }

        public Boolean IsLangChanged
        {
            get { return isLangChanged; }
            set { isLangChanged = value; }
        }

        public String LangSelectedIndex
        {
            get { return global_var.UserLanguage; }
            set
            {
                if (value != global_var.UserLanguage)
                {
                    global_var.UserLanguage = value;
                    common.setRegistryValue("UserLanguage", value.ToString());
                    CulturesHelper.ChangeCulture(new CultureInfo(value));
                    global_var.isRefreshVideoSettings = true;
                    for (int i = 0; i < global_var.resx_update.Length; i++)
                    {
                        global_var.resx_update[i] = true;
                    }
                    isLangChanged = true;
                }
            }
        }


        private void StartupBtn_Checked(object sender, RoutedEventArgs e)
        {
            string appname = Assembly.GetExecutingAssembly().GetName().Name;
            if (StartupBtn.IsChecked == false)
            {
                common.setRegistryValue("RunAtStartup", 0);
                common.reomveRegistryStartup(appname);
            }
            else
            {
                common.setRegistryValue("RunAtStartup", 1);
                var location = Assembly.GetExecutingAssembly().Location;
                common.setRegistryStartup(appname, location);
            }
        }

        private void minimizeToggle_BntClick(object sender, RoutedEventArgs e)
        {
            if (minBtn.IsChecked == false)
            {
                common.setRegistryValue("MinimizeOnStartup", 0);
            }
            else
            {
                common.setRegistryValue("MinimizeOnStartup", 1);
            }
        }
    }
}

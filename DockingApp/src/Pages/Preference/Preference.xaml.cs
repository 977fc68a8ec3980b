/*
 * Shows the preference page, which has three check-style buttons (minimize on startup, run at
 * startup and plate detection) and a language choice bound through LangSelectedIndex. Each setting
 * is kept in the registry through Common_Function. On load the buttons are drawn from those stored
 * values. Each click reads the stored value again, flips it, redraws the icon and reports the new
 * state to the trackers. A language change updates global_var and the registry, switches the
 * culture and raises flags that pages check to reload their text.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Globalization;
using Microsoft.Win32;
using System.Reflection;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Presentation;
using DockingApp.Pages;
using DockingApp.Pages.ReleaseNote;


namespace DockingApp.Pages.Preference
{
    /// <summary>
    /// Interaction logic for Preference.xaml
    /// </summary>
    public partial class Preference : UserControl
    {
        private Common.Common_Function common = new Common.Common_Function();
        /// <summary>
        /// One static flag per consumer; LangSelectedIndex sets all four together, and nothing in
        /// this class clears them.
        /// </summary>
        public static Boolean isLangChangedForPreference = false;

        public static Boolean isLangChangedForDriveInfo = false;

        public static Boolean isLangChangedForFileManage = false;

        public static Boolean isLangChangedForVideoAnalytics = false;


        public Preference()
        {
            InitializeComponent();
            // The page is its own binding source, so the XAML can bind LangSelectedIndex directly.
            this.DataContext = this;

            // Lite mode hides the three setting rows, and AppSettingWindow_Loaded skips reading
            // their registry values under the same condition.
            if (global_var.islite == true)
            {
                startupCheck.Visibility = System.Windows.Visibility.Collapsed;
                minCheck.Visibility = System.Windows.Visibility.Collapsed;
                plateDetectCheck.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The getter returns the shared global_var value, so every page sees the same language
        /// name, such as "en-US".
        /// </summary>
        public String LangSelectedIndex
        {
            get { return global_var.UserLanguage; }
            set
            {
                // Choosing the current language again does nothing: no registry write, no culture
                // switch and no tracking event.
                if (value != global_var.UserLanguage)
                {
                    global_var.UserLanguage = value;
                    common.setRegistryValue("UserLanguage", value.ToString());
                    // new CultureInfo throws for a name .NET does not recognize, and by then
                    // UserLanguage and the registry already hold the new value.
                    CulturesHelper.ChangeCulture(new CultureInfo(value));
                    global_var.isRefreshVideoSettings = true;
                    // Every resx_update entry is set; PreferenceContent, for example, watches
                    // index 2 and clears it after reloading its captions.
                    for (int i = 0; i < global_var.resx_update.Length; i++)
                    {
                        global_var.resx_update[i] = true;
                    }

                    isLangChangedForPreference = true;
                    isLangChangedForDriveInfo = true;
                    isLangChangedForFileManage = true;
                    isLangChangedForVideoAnalytics = true;

                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_Language, value, null);

                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                    {
                        { TrackingClasses_GA4.EventParameter.CultureLanguage, value },
                    }, TrackingClasses_GA4.EventName.Preference, null);
                }
            }
        }


        private void AppSettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (global_var.islite == false)
            {
                // Only "1" means on; any other text, including "0", draws the button unchecked.
                if (common.getRegistryValue("MinimizeOnStartup").ToString() == "1")
                {
                    ChangeIcon(minBtn, true);
                }
                else
                {
                    ChangeIcon(minBtn, false);
                }

                if (common.getRegistryValue("RunAtStartup").ToString() == "1")
                {
                    ChangeIcon(startupBtn, true);
                }
                else
                {
                    ChangeIcon(startupBtn, false);
                }

                // The plate-detect handlers write this value as a bool, so it is parsed rather
                // than compared with "1"; bool.Parse throws FormatException on any text other than
                // true or false.
                if (bool.Parse(common.getRegistryValue("PlateDetect").ToString()) == true)
                {
                    ChangeIcon(plateDetectBtn, true);
                }
                else
                {
                    ChangeIcon(plateDetectBtn, false);
                }
            }
        }

        /// <summary>
        /// Changes only the look: it swaps the icon geometry, parsed from the path strings in
        /// global_var, and the foreground color. Callers write the registry separately.
        /// </summary>
        private void ChangeIcon(ModernButton btn, Boolean isChecked)
        {
            if (isChecked == true)
            {
                btn.IconData = Geometry.Parse(global_var.CheckedIconData);
                Color c = (Color)ColorConverter.ConvertFromString("#007AFF");
                btn.Foreground = new SolidColorBrush(c);
            }
            else
            {
                btn.IconData = Geometry.Parse(global_var.UnCheckMarkIconData);
                Color c = (Color)ColorConverter.ConvertFromString("#8e8e93");
                btn.Foreground = new SolidColorBrush(c);
            }
        }
        /// <summary>
        /// Writes only the registry value; the click handler that calls this redraws the icon
        /// itself.
        /// </summary>
        private void minimizeToggle_Checked(object sender, RoutedEventArgs e)
        {
            common.setRegistryValue("MinimizeOnStartup", 1);
        }

        private void minimizeToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            common.setRegistryValue("MinimizeOnStartup", 0);
        }

        private void startupToggle_Checked(object sender, RoutedEventArgs e)
        {
            common.setRegistryValue("RunAtStartup", 1);
            // The last argument tells regStartupTask whether to enable (true here) or disable
            // (false in the unchecked handler) the task for the running assembly's path.
            common.regStartupTask("Northwind DrivePro Body ToolBox", "Northwind DrivePro Body ToolBox",
                "Northwind DrivePro Body ToolBox", Assembly.GetExecutingAssembly().Location, true);
        }

        private void startupToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            common.setRegistryValue("RunAtStartup", 0);
            common.regStartupTask("Northwind DrivePro Body ToolBox", "Northwind DrivePro Body ToolBox",
                "Northwind DrivePro Body ToolBox", Assembly.GetExecutingAssembly().Location, false);
        }

        /// <summary>
        /// Sets the registry value for later sessions and global_var.PlateDetect for the running
        /// app.
        /// </summary>
        private void plateDetectToggle_Checked(object sender, RoutedEventArgs e)
        {
            common.setRegistryValue("PlateDetect", true);
            global_var.PlateDetect = true;
        }

        private void plateDetectToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            common.setRegistryValue("PlateDetect", false);
            global_var.PlateDetect = false;
        }

        /// <summary>
        /// The toggle follows the stored registry value, not the button state: "1" turns the
        /// setting off, and anything else turns it on. The steps run in order: redraw the icon,
        /// write the registry through the Unchecked/Checked handler, then report to both trackers.
        /// </summary>
        private void minimizeToggle_BntClick(object sender, RoutedEventArgs e)
        {
            if (common.getRegistryValue("MinimizeOnStartup").ToString() == "1")
            {

                ChangeIcon(minBtn, false);
                minimizeToggle_Unchecked(sender, e);
                // Gtracker receives the text " OFF" or " ON" with a leading space, while
                // GA4tracker receives a Setting constant.
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_RunMin, " OFF", null);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.RunMinimized, TrackingClasses_GA4.Setting.OFF },
                }, TrackingClasses_GA4.EventName.Preference, null);
            }
            else
            {
                ChangeIcon(minBtn, true);
                minimizeToggle_Checked(sender, e);
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_RunMin, " ON", null);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.RunMinimized, TrackingClasses_GA4.Setting.ON  },
                }, TrackingClasses_GA4.EventName.Preference, null);
            }
        }

        /// <summary>
        /// Uses the same toggle scheme as minimizeToggle_BntClick, applied to RunAtStartup and the
        /// startup task.
        /// </summary>
        private void startupToggle_BntClick(object sender, RoutedEventArgs e)
        {

            if (common.getRegistryValue("RunAtStartup").ToString() == "1")
            {
                ChangeIcon(startupBtn, false);
                startupToggle_Unchecked(sender, e);
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_RunStartup, " OFF", null);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.RunStarup, TrackingClasses_GA4.Setting.OFF },
                }, TrackingClasses_GA4.EventName.Preference, null);
            }
            else
            {
                ChangeIcon(startupBtn, true);
                startupToggle_Checked(sender, e);
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_RunStartup, " ON", null);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.RunStarup, TrackingClasses_GA4.Setting.ON  },
                }, TrackingClasses_GA4.EventName.Preference, null);
            }

        }

        /// <summary>
        /// Toggles plate detection from the stored bool. Unlike the other two toggles, it reports
        /// only to GA4tracker.
        /// </summary>
        private void PlateDetectToggle_BntClick(object sender, RoutedEventArgs e)
        {


            if (bool.Parse(common.getRegistryValue("PlateDetect").ToString()) == true)
            {
                ChangeIcon(plateDetectBtn, false);
                plateDetectToggle_Unchecked(sender, e);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.Detection, TrackingClasses_GA4.Setting.PlateOFF  },
                }, TrackingClasses_GA4.EventName.Preference, null);
            }
            else
            {
                ChangeIcon(plateDetectBtn, true);
                plateDetectToggle_Checked(sender, e);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.Detection, TrackingClasses_GA4.Setting.PlateON  },
                }, TrackingClasses_GA4.EventName.Preference, null);
            }

        }

    }
}

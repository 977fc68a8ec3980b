/*
 * A WPF control shows and edits four video-stamp settings of the globally selected camera (stamp
 * on/off, watermark, date format, time format) through combo boxes. When a layout pass finds the
 * global refresh flag set, UpdateItems copies the camera's settings into the combos and enables or
 * disables the panels. While it does so it clears the static isUpdate flag so the DropDownClosed
 * handlers ignore input. Each handler compares the chosen index with the camera's stored setting
 * and, if they differ, shows a wait overlay found at load time. It then calls the camera's setter
 * on a background task, hides the overlay and reports an analytics event. A separate converter
 * joins two strings for a multi-binding.
 */
using AForge.Video;
using DriveProBody;
using static DriveProBody.DPBClass;
using DriveProBody.AlraTia;
using LibVLCSharp.WPF;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace DockingApp.Pages.NewSettings
{
    /// <summary>
    /// Interaction logic for VideoStampSettings.xaml
    /// </summary>
    public partial class VideoStampSettings : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Until Loaded replaces it, this is a detached Grid, so toggling its visibility shows
        /// nothing. Afterwards it may be null, which is why every handler null-checks it.
        /// </summary>
        private Grid settingWaitGrid = new Grid();
        public VideoStampSettings()
        {
            InitializeComponent();
        }

        private void RefershSettings()
        {
        }
        
        /// <summary>
        /// Climbs the visual ancestors to the first Grid named "NewSettingsPanel", then searches
        /// only that grid's direct children for a Grid named "NewSettingsWaitGrid". Deeper
        /// descendants are not searched, and null is returned if either grid is absent.
        /// </summary>
        private Grid FindSettingWaitGrid(DependencyObject curr)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(curr);
            while (parent != null)
            {
                if(parent is Grid newSettingsGrid && newSettingsGrid.Name == "NewSettingsPanel")
                {
                    break;
                }     
                parent = VisualTreeHelper.GetParent(parent);
            }

            // A null parent means the climb reached the root of the visual tree without meeting
            // the panel.
            if(parent == null)
            {
                return null;
            }   

            for(int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                if(VisualTreeHelper.GetChild(parent, i) is Grid newSettingsWaitGrid && newSettingsWaitGrid.Name == "NewSettingsWaitGrid")
                {
                    return newSettingsWaitGrid;
                }
            }

            return null;
            
        }
        /// <summary>
        /// LayoutUpdated fires on every layout pass, including the ones UpdateItems itself
        /// triggers. Resetting the flag first makes each refresh request run exactly once.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            if (global_var.isRefreshFeatureSettings)
            {
                global_var.isRefreshFeatureSettings = false;
                RefershSettings();
                UpdateItems();
            }
        }


        private void VideoStampSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // The visual parent chain exists only once the control is in the tree, so the search
            // waits for Loaded rather than running in the constructor.
            settingWaitGrid = FindSettingWaitGrid(this);
        }

        /// <summary>
        /// Clears every selection to -1 and hides the watermark panel, so a refresh with no
        /// selected docking or camera leaves the combos blank.
        /// </summary>
        private void InitAllChecked()
        {
            DeviceTimeFormat.SelectedIndex = -1;
            DeviceDateFormat.SelectedIndex = -1;

            VideoStamp.SelectedIndex = -1;
            VideoWaterMark.SelectedIndex = -1;

            WaterMarkPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A combo whose setting gave no selection (index -1) is disabled rather than left editable
        /// with nothing chosen.
        /// </summary>
        private void UpdateComboBox(System.Windows.Controls.ComboBox comboBox)
        {
            if(comboBox.SelectedIndex == -1)
            {
                comboBox.IsEnabled = false;
            } else
            {
                comboBox.IsEnabled = true;
            }
        }

        /// <summary>
        /// Static, so all instances of this control share one flag.
        /// </summary>
        private static bool isUpdate = false;
        private void UpdateItems()
        {
            // Stays false while code sets the selections below, so the handlers treat any dropdown
            // closing in that window as a no-op. It is set back to true at the end.
            isUpdate = false;
            InitAllChecked();

            if (global_var.selectDocking != null && global_var.selectCamera != null)
            {
                Camera camera = global_var.selectCamera;
                CameraSettings cameraSettings = camera.settings;
                // When the camera's disk status is false, the whole control is disabled. The
                // settings are still loaded into it.
                if (!camera.diskStatus)
                {
                    this.IsEnabled = false;
                }
                else
                {
                    this.IsEnabled = true;
                }

                VideoStamp.SelectedIndex = cameraSettings.VIDEOSTAMP;
                DeviceTimeFormat.SelectedIndex = cameraSettings.TIMEFORMAT;
                DeviceDateFormat.SelectedIndex = cameraSettings.DATEFORMAT;

                // The watermark combo is not passed to UpdateComboBox. Its availability is
                // governed by the panel's visibility and enabled state instead.
                VideoWaterMark.SelectedIndex = cameraSettings.WATERMARK;

                UpdateComboBox(VideoStamp);
                UpdateComboBox(DeviceTimeFormat);
                UpdateComboBox(DeviceDateFormat);

                // A negative stored watermark value hides the whole watermark row.
                if (cameraSettings.WATERMARK < 0)
                {
                    WaterMarkPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    WaterMarkPanel.Visibility = Visibility.Visible;
                }

                // Index 0 of the stamp combo turns the stamp off and locks the three dependent
                // panels. For example, VIDEOSTAMP 0 with WATERMARK 1 shows the watermark combo at
                // index 0 while the stored setting stays 1.
                if (VideoStamp.SelectedIndex == 0)
                {
                    WaterMarkPanel.IsEnabled = false;
                    DateFmtPanel.IsEnabled = false;
                    TimeFmtPanel.IsEnabled = false;
                    VideoWaterMark.SelectedIndex = 0;
                }
                else
                {
                    WaterMarkPanel.IsEnabled = true;
                    DateFmtPanel.IsEnabled = true;
                    TimeFmtPanel.IsEnabled = true;
                }
            }

            isUpdate = true;
        }

        private async void DeviceTimeFormat_DropDownClosed(object sender, EventArgs e)
        {
            // The index is read before the isUpdate check. The value is sent only when it differs
            // from the camera's stored TIMEFORMAT, so reopening and closing the list on the
            // current choice does nothing.
            int value = DeviceTimeFormat.SelectedIndex;

            if (!isUpdate) return;
            try
            {
                if (global_var.selectCamera.settings.TIMEFORMAT != value)
                {
                    if (settingWaitGrid != null)
                        settingWaitGrid.Visibility = Visibility.Visible;

                    // The setter runs off the UI thread so the overlay can render meanwhile. The
                    // await resumes on the dispatcher, where the visibility change below must run.
                    await Task.Factory.StartNew(() =>
                    {
                        global_var.selectCamera.SetTimeFormat((TIMEFORMAT)(ushort)value);
                    });

                    if (settingWaitGrid != null)
                        settingWaitGrid.Visibility = Visibility.Collapsed;
                    // The analytics call is not awaited and runs only after a successful set.
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                    {
                        { TrackingClasses_GA4.EventParameter.TimeFormat, ((TIMEFORMAT)(ushort)value).ToString()}
                    }, TrackingClasses_GA4.EventName.VideoStamp, global_var.selectCamera.Model);

                }
            }
            catch (Exception ex)
            {
                // The overlay is hidden on failure too. The error is then reported to both App
                // Center and Sentry, each with the message attached as Info.txt.
                if (settingWaitGrid != null)
                    settingWaitGrid.Visibility = Visibility.Collapsed;
                string errorMessage = "Set DeviceTimeFormat Exception.\n" + ex.Message;
                var attachment = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                Crashes.TrackError(ex, null, attachment);
                Sentry.SentrySdk.CaptureMessage(ex.Message, (Sentry.Scope scope) =>
                {
                    scope.Level = Sentry.SentryLevel.Warning;
                    byte[] infoBytes = Encoding.UTF8.GetBytes(errorMessage); ;
                    scope.AddAttachment(infoBytes, "Info.txt");
                }, Sentry.SentryLevel.Info);
            }
        }

        /// <summary>
        /// Same flow as the time-format handler, applied to DATEFORMAT and the date-format setter.
        /// </summary>
        private async void DeviceDateFormat_DropDownClosed(object sender, EventArgs e)
        {
            int value = DeviceDateFormat.SelectedIndex;
            if (!isUpdate) return;
            try
            {
                if (global_var.selectCamera.settings.DATEFORMAT != value)
                {
                    if (settingWaitGrid != null)
                        settingWaitGrid.Visibility = Visibility.Visible;

                    await Task.Run(() =>
                    {
                        global_var.selectCamera.SetDateFormat((DATEFORMAT)(ushort)value);
                    });

                    if (settingWaitGrid != null)
                        settingWaitGrid.Visibility = Visibility.Collapsed;
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                    {
                        { TrackingClasses_GA4.EventParameter.DateFormat, ((DATEFORMAT)(ushort)value).ToString()}
                    }, TrackingClasses_GA4.EventName.VideoStamp, global_var.selectCamera.Model);
                }
            }
            catch (Exception ex)
            {
                if (settingWaitGrid != null)
                    settingWaitGrid.Visibility = Visibility.Collapsed;
                string errorMessage = "Set DeviceDateFormat Exception.\n" + ex.Message;
                var attachment = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                Crashes.TrackError(ex, null, attachment);
                Sentry.SentrySdk.CaptureMessage(ex.Message, (Sentry.Scope scope) =>
                {
                    scope.Level = Sentry.SentryLevel.Warning;
                    byte[] infoBytes = Encoding.UTF8.GetBytes(errorMessage); ;
                    scope.AddAttachment(infoBytes, "Info.txt");
                }, Sentry.SentryLevel.Info);
            }
        }

        private async void VideoStamp_DropDownClosed(object sender, EventArgs e)
        {
            int value = VideoStamp.SelectedIndex;

            if (!isUpdate) return;
            // Unlike the format handlers, only the background call is inside the try. A failure
            // hides the overlay, reports to App Center and returns, so the panels and analytics
            // are left untouched.
            if (global_var.selectCamera.settings.VIDEOSTAMP != value)
            {
                if (settingWaitGrid != null)
                    settingWaitGrid.Visibility = Visibility.Visible;

                try
                {
                    await Task.Run(() =>
                    {
                        global_var.selectCamera.SetVideoStamp((IsEnableStatement)(ushort)value);

                    });
                }
                catch (Exception ex)
                {
                    if (settingWaitGrid != null)
                        settingWaitGrid.Visibility = Visibility.Collapsed;
                    Crashes.TrackError(ex);
                    return;
                }

                if (settingWaitGrid != null)
                    settingWaitGrid.Visibility = Visibility.Collapsed;

                // After a successful change, turning the stamp off locks the panels and shows
                // watermark index 0. Turning it on restores the combo to the camera's stored
                // WATERMARK. These programmatic selections send nothing, because only a closing
                // dropdown triggers a set.
                if (VideoStamp.SelectedIndex == 0)
                {
                    WaterMarkPanel.IsEnabled = false;
                    DateFmtPanel.IsEnabled = false;
                    TimeFmtPanel.IsEnabled = false;
                    VideoWaterMark.SelectedIndex = 0;
                }
                else
                {
                    VideoWaterMark.SelectedIndex = global_var.selectCamera.settings.WATERMARK;
                    WaterMarkPanel.IsEnabled = true;
                    DateFmtPanel.IsEnabled = true;
                    TimeFmtPanel.IsEnabled = true;
                }


                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                {
                    { TrackingClasses_GA4.EventParameter.VideoStamp, ((IsEnableStatement)(ushort)value).ToString()}
                }, TrackingClasses_GA4.EventName.VideoStamp, global_var.selectCamera.Model);
            }
        }

        /// <summary>
        /// Same guarded flow as the stamp handler, applied to WATERMARK and the watermark setter.
        /// Enabling or disabling other panels is left to the stamp handler.
        /// </summary>
        private async void VideoWaterMark_DropDownClosed(object sender, EventArgs e)
        {
            int value = VideoWaterMark.SelectedIndex;
            if (!isUpdate) return;
            if (global_var.selectCamera.settings.WATERMARK != value)
            {
                if (settingWaitGrid != null)
                    settingWaitGrid.Visibility = Visibility.Visible;

                try
                {
                    await Task.Run(() =>
                    {
                        global_var.selectCamera.SetWaterMark((IsEnableStatement)(ushort)value);
                    });
                }
                catch (Exception ex)
                {
                    if (settingWaitGrid != null)
                        settingWaitGrid.Visibility = Visibility.Collapsed;
                    Crashes.TrackError(ex);
                    return;
                }

                if (settingWaitGrid != null)
                    settingWaitGrid.Visibility = Visibility.Collapsed;
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                {
                    { TrackingClasses_GA4.EventParameter.Watermark, ((IsEnableStatement)(ushort)value).ToString()}
                }, TrackingClasses_GA4.EventName.VideoStamp, global_var.selectCamera.Model);
            }
        }
    }
    /// <summary>
    /// One-way multi-value converter that joins the first two bound values as strings. For example,
    /// "A" and "B" give "A \n\nB", a space plus a blank line between them. A non-string value makes
    /// the cast throw.
    /// </summary>
    public class MultiBindingConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string firstText = (string)values[0];
            string secondText = (string)values[1];
            return firstText + " \n\n" + secondText;
        }

        public object[] ConvertBack(object values, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported, so bindings using this converter must not write
            // back to their sources.
            throw new NotImplementedException();
        }
    }
}

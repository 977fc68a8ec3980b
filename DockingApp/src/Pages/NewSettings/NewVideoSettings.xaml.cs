/*
 * Shows and edits the selected camera's video recording settings on a WPF settings page.
 * RefershSettings fills the option lists for the camera's model, and UpdateItems copies the
 * camera's stored settings into the combo boxes and panels. Each DropDownClosed handler sends a
 * changed choice to the camera on a background task and then logs it to the GA4 tracker. Some
 * handlers call each other to keep resolution, EIS, auto mode and power saving consistent. A
 * static isUpdate flag blocks every handler while the controls are being filled. Refreshes are
 * requested through global_var.isRefreshVideoSettings, which is checked on each layout pass.
 */
using DriveProBody;
using DriveProBody.AlraTia;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static DockingApp.TrackingClasses_GA4;

namespace DockingApp.Pages.NewSettings
{
    public partial class NewVideoSettings : UserControl
    {
        /// <summary>
        /// Display labels for the VideoRes entries. RefershSettings lists them in model-specific
        /// orders, so an entry's index, not its text, is what reaches the camera.
        /// </summary>
        private const string RES_1440P_FHD_60FPS = "1440P / 60FPS";
        private const string RES_1440P_FHD_30FPS = "1440P / 30FPS";
        private const string RES_1080P_FHD = "1080P";
        private const string RES_1080P_FHD_60FPS = "1080P / 60FPS";
        private const string RES_1080P_FHD_30FPS = "1080P / 30FPS";
        private const string RES_720P_HD = "720P";
        private const string RES_720P_HD_60FPS = "720P / 60FPS";
        private const string RES_720P_HD_30FPS = "720P / 30FPS";
        private const string RES_480P = "480P / 30FPS";

        /// <summary>
        /// Static, so it is shared by every instance of this control. UpdateItems sets it to false
        /// while it fills the controls, and every DropDownClosed handler returns at once until it
        /// is true again.
        /// </summary>
        private static bool isUpdate = false;
        /// <summary>
        /// Static as well. It records that a power-saving resolution is active, so the next
        /// non-power-saving choice knows to re-enable EIS and auto mode.
        /// </summary>
        private static bool isPowerSavingMode = false;

        /// <summary>
        /// Set while the resolution, EIS or auto mode handler is running, which can include nested
        /// calls between them. ShowWaitGrid keeps the overlay up while any of these three is true.
        /// </summary>
        private bool isSettingResulotion = false;
        private bool isSettingEIS = false;
        private bool isSettingAutoMode = false;

        /// <summary>
        /// Starts as a detached Grid that is never shown. NewVideoSettings_Loaded replaces it with
        /// the real overlay, or with null if none is found.
        /// </summary>
        private Grid settingWaitGrid = new Grid();

        /// <summary>
        /// Only the option lists are built here. Selections are applied later by UpdateItems once
        /// the refresh flag is raised.
        /// </summary>
        public NewVideoSettings()
        {
            this.InitializeComponent();
            RefershSettings();
        }

        /// <summary>
        /// Walks up the visual tree, starting at the parent of curr, until it reaches a Grid named
        /// NewSettingsPanel. It then checks only that panel's direct children for a Grid named
        /// NewSettingsWaitGrid. It returns null when either Grid is missing, for example when the
        /// control is not yet in a tree.
        /// </summary>
        private Grid FindSettingWaitGrid(DependencyObject curr)
        {
            // セッティングの waitGridを探し出して、返す
            DependencyObject nearestNewSettingsPanel = VisualTreeHelper.GetParent(curr);

            // まずはNewSettingsPanelを探す
            while (nearestNewSettingsPanel != null)
            {
                Grid currentPanel = nearestNewSettingsPanel as Grid;
                if (currentPanel != null && currentPanel.Name == "NewSettingsPanel")
                {
                    break;
                }
                nearestNewSettingsPanel = VisualTreeHelper.GetParent(nearestNewSettingsPanel);
            }

            // The upward walk ran out of parents without finding the panel.
            if (nearestNewSettingsPanel == null)
            {
                return null;
            }

            // NewSettingsWaitGridを探し出して、返す
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(nearestNewSettingsPanel); i++)
            {
                Grid child = VisualTreeHelper.GetChild(nearestNewSettingsPanel, i) as Grid;
                if (child != null)
                {
                    if (child.Name == "NewSettingsWaitGrid")
                    {
                        return child;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The overlay is hidden only when open is false and none of the three in-progress flags is
        /// set. For example, VideoEIS_DropDownClosed sets isSettingEIS and then calls
        /// VideoRes_DropDownClosed. The inner call's ShowWaitGrid(false) leaves the overlay visible
        /// until the EIS handler clears its own flag. Handlers that do not set a flag can still
        /// hide the overlay while another one runs.
        /// </summary>
        private void ShowWaitGrid(bool open)
        {
            // wait gridを表示する
            if (!open && !isSettingAutoMode && !isSettingEIS && !isSettingResulotion)
            {
                // settingWaitGrid is null when FindSettingWaitGrid found nothing, so both branches
                // check for it.
                if (this.settingWaitGrid != null)
                {
                    this.settingWaitGrid.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (this.settingWaitGrid != null)
                {
                    this.settingWaitGrid.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Rebuilds the VideoRes and VideoLength item lists, and only when the selected docking
        /// reports at least one camera. Otherwise the existing items stay as they are. Positions in
        /// these lists must match the setting values that UpdateItems assigns as SelectedIndex.
        /// They must also match the indices used by UpdateVideoResComboBox and the resolution
        /// handler.
        /// </summary>
        private void RefershSettings()
        {
            string Model = "";

            if (global_var.selectDocking.ConnectedCamerasCount > 0)
            {
                // Fallback list for a null camera or any model not matched below.
                List<string> resolotionList = new List<string>
                {
                    RES_1080P_FHD_30FPS, RES_720P_HD_30FPS,
                };

                if (global_var.selectCamera != null)
                {
                    Model = global_var.selectCamera.Model;
                    if (Model == "DPB30A" || Model == "DPB60A" || Model == "DB5051" || Model == "DB5052")
                    {
                        resolotionList = new List<string>
                    {
                        RES_1080P_FHD_30FPS, RES_720P_HD_30FPS, RES_480P
                    };
                    }
                    else if (Model == "DB5012" || Model == "DB5013")
                    {
                        resolotionList = new List<string>
                    {
                        RES_1080P_FHD_60FPS, RES_1080P_FHD_30FPS, RES_720P_HD_60FPS, RES_720P_HD_30FPS
                    };
                    }
                    else if (Model == "DB5031" || Model == "DB5032")
                    {
                        resolotionList = new List<string>
                    {
                        RES_1080P_FHD_60FPS, RES_1080P_FHD_30FPS, RES_720P_HD_60FPS, RES_720P_HD_30FPS, RES_480P
                    };
                    }
                    else if (Model == "DB5033" || Model == "DB5034")
                    {
                        resolotionList = new List<string>
                    {
                        RES_1440P_FHD_30FPS, RES_1080P_FHD_60FPS, RES_1080P_FHD_30FPS, RES_720P_HD_30FPS, RES_480P
                    };
                    }
                    else if (Model == "DB5060")
                    {
                        resolotionList = new List<string>
                    {
                        RES_1440P_FHD_30FPS, RES_1080P_FHD_30FPS, RES_720P_HD_30FPS, RES_480P
                    };
                    }
                    else if (Model == "DB5070")
                    {
                        // FW Version is greater than 1.0.0, need to update the UI
                        if (FirmwareManager.UpdateVersionCompare(global_var.selectCamera.Version, "1.0.0"))
                        {
                            resolotionList = new List<string>
                            {
                                RES_1440P_FHD_60FPS, RES_1440P_FHD_30FPS, RES_1080P_FHD_30FPS, RES_1080P_FHD_30FPS + " " + DockingApp.Resources.Resources.strPowerSaving, RES_720P_HD_30FPS, RES_720P_HD_30FPS + " " + DockingApp.Resources.Resources.strPowerSaving
                            };
                        }
                        else
                        {
                            resolotionList = new List<string>
                            {
                                RES_1440P_FHD_60FPS, RES_1440P_FHD_30FPS, RES_1080P_FHD_30FPS, RES_720P_HD_30FPS
                            };
                        }
                    }
                    else if (Model == "DB5071")
                    {
                        // Same six-entry layout as DB5070 on newer firmware, with no version
                        // check.
                        resolotionList = new List<string>
                        {
                            RES_1440P_FHD_60FPS, RES_1440P_FHD_30FPS, RES_1080P_FHD_30FPS, RES_1080P_FHD_30FPS + " " + DockingApp.Resources.Resources.strPowerSaving, RES_720P_HD_30FPS, RES_720P_HD_30FPS + " " + DockingApp.Resources.Resources.strPowerSaving
                        };
                    }
                }
                // Clearing discards the IsEnabled and Visibility states set by
                // UpdateVideoResComboBox, because every item is created again.
                VideoRes.Items.Clear();
                foreach (var input in resolotionList)
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = input;
                    VideoRes.Items.Add(comboBoxItem);
                }

                // Index 0, 1 and 2 map directly to the camera's VIDEOLENGTH value.
                List<string> lengthList = new List<string>
                {
                    "3 " + DockingApp.Resources.Resources.strMins, "5 " + DockingApp.Resources.Resources.strMins, "10 " + DockingApp.Resources.Resources.strMins
                };
                // A fourth length entry is added only when the camera's version string contains
                // I0822 or I0823.
                if (global_var.selectCamera != null && (global_var.selectCamera.Version.Contains("I0822") || global_var.selectCamera.Version.Contains("I0823")))
                {
                    lengthList.Add("20 " + DockingApp.Resources.Resources.strMins);
                }

                VideoLength.Items.Clear();
                foreach (var input in lengthList)
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = input;
                    VideoLength.Items.Add(comboBoxItem);
                }
            }
        }

        /// <summary>
        /// LayoutUpdated fires often, so it serves as a polling point for a refresh request raised
        /// elsewhere. The flag is cleared before the rebuild so that one request causes exactly one
        /// RefershSettings plus UpdateItems pass.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            if (global_var.isRefreshVideoSettings)
            {
                global_var.isRefreshVideoSettings = false;
                // The item lists must exist before UpdateItems assigns SelectedIndex values into
                // them.
                RefershSettings();
                UpdateItems();
            }
        }

        private void NewVideoSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // Done on Loaded because the visual parents this search needs are available at that
            // point.
            this.settingWaitGrid = FindSettingWaitGrid(this);
        }

        /// <summary>
        /// Resets the selection of some combos and collapses every optional panel. UpdateItems then
        /// shows only the panels whose setting exists on the camera.
        /// </summary>
        private void InitAllChecked()
        {
            VideoLoopRecord.SelectedIndex = -1;
            FileFormat.SelectedIndex = -1;
            VideoRes.SelectedIndex = -1;
            VideoLength.SelectedIndex = -1;
            VideoBufferLen.SelectedIndex = -1;
            VideoEIS.SelectedIndex = -1;
            // PreRecording
            AutoModePanel.Visibility = Visibility.Collapsed;
            // EIS
            EISPanel.Visibility = Visibility.Collapsed;
            // Mic
            MicPanel.Visibility = Visibility.Collapsed;
            // RecMode
            BootAndRecPanel.Visibility = Visibility.Collapsed;
            // BufferLenght
            BufferLenPanel.Visibility = Visibility.Collapsed;
            // Number of channels for Voice recording
            BufferAudioPanel.Visibility = Visibility.Collapsed;
            // VideoFormat
            FileFormatPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A combo with no selection is disabled, so a setting left unselected cannot be edited.
        /// </summary>
        private void UpdateComboBox(ComboBox comboBox)
        {
            if (comboBox.SelectedIndex == -1)
            {
                comboBox.IsEnabled = false;
            }
            else
            {
                comboBox.IsEnabled = true;
            }
        }

        /// <summary>
        /// Re-enables every VideoRes item, then disables or hides entries that conflict with the
        /// camera's current EIS or auto mode. The indices refer to the lists built by
        /// RefershSettings, and the Count checks stop the index arrays from running past a shorter
        /// list.
        /// </summary>
        private void UpdateVideoResComboBox(Camera camera)
        {
            // This resets IsEnabled only. Items collapsed by HideVideResItems stay collapsed until
            // RefershSettings recreates them.
            foreach (ComboBoxItem item in VideoRes.Items)
            {
                item.IsEnabled = true;
            }

            if (camera.Model == "DB5031" || camera.Model == "DB5032")
            {
                if (VideoRes.Items.Count > 3)
                {
                    // In the DB5031/DB5032 list, index 2 is 720P / 60FPS. That entry is hidden
                    // whatever the other settings are.
                    HideVideResItems(new[] { 2 });
                }
            }
            else if (camera.Model == "DB5034")
            {
                if (VideoRes.Items.Count > 4)
                {
                    if (camera.settings.EIS == 1)
                    {
                        // With EIS on, only index 1 (1080P / 60FPS) of the five DB5034 entries
                        // stays selectable.
                        DisableVideResItems(new[] { 0, 2, 3, 4 });
                    }
                }
            }
            else if (camera.Model == "DB5070")
            {
                if (camera.isSupportSpecialMode)
                {
                    if (FirmwareManager.UpdateVersionCompare(camera.Version, "1.0.0"))
                    {
                        if (camera.settings.AUTOMODE == 1)
                        {
                            if (VideoRes.Items.Count > 5)
                            {
                                // With auto mode on, only index 1 (1440P / 30FPS) stays
                                // selectable.
                                DisableVideResItems(new[] { 0, 2, 3, 4, 5 });
                            }
                        }
                        else if (camera.settings.EIS == 1)
                        {
                            if (VideoRes.Items.Count > 5)
                            {
                                // With EIS on, indices 1 and 2 (1440P / 30FPS and 1080P / 30FPS)
                                // stay selectable. The power-saving entries 3 and 5 are blocked.
                                DisableVideResItems(new[] { 0, 3, 4, 5 });
                            }
                        }
                    }
                    else
                    {
                        if (camera.settings.EIS == 1)
                        {
                            if (VideoRes.Items.Count > 3)
                            {
                                // Older firmware has four entries. With EIS on, index 0 (1440P /
                                // 60FPS) and index 3 (720P / 30FPS) are disabled.
                                DisableVideResItems(new[] { 0, 3 });
                            }
                        }
                    }
                }
            }
            else if (camera.Model == "DB5071")
            {
                if (camera.isSupportSpecialMode)
                {
                    if (camera.settings.AUTOMODE == 1)
                    {
                        if (VideoRes.Items.Count > 5)
                        {
                            DisableVideResItems(new[] { 0, 2, 3, 4, 5 });
                        }
                    }
                    else if (camera.settings.EIS == 1)
                    {
                        if (VideoRes.Items.Count > 5)
                        {
                            DisableVideResItems(new[] { 0, 3, 4, 5 });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each index must be within VideoRes.Items; callers check Count before calling.
        /// </summary>
        private void DisableVideResItems(int[] indices)
        {
            foreach (int index in indices)
            {
                ((ComboBoxItem)VideoRes.Items[index]).IsEnabled = false;
            }
        }

        /// <summary>
        /// Collapses entries instead of disabling them. The positions of the remaining entries do
        /// not change, so SelectedIndex still matches the camera's setting values.
        /// </summary>
        private void HideVideResItems(int[] indices)
        {
            foreach (int index in indices)
            {
                ((ComboBoxItem)VideoRes.Items[index]).Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Rebuilds the buffer-length list for the camera's model and resolution. If the stored
        /// setting points past the list, it is lowered to the last entry. A negative BUFFERLENGTH
        /// means the camera has no such setting, so nothing is done. This method is also called
        /// from a Task.Run in the resolution handler, so UI work goes through the dispatcher.
        /// </summary>
        private void UpdateBufferComboBox(Camera camera)
        {
            var bufferLength = camera.settings.BUFFERLENGTH;
            if (bufferLength < 0)
            {
                return;
            }

            List<string> bufferLengthItems = new List<string>
            {
                $"30 {DockingApp.Resources.Resources.strSeconds}",
                $"60 {DockingApp.Resources.Resources.strSeconds}",
                $"90 {DockingApp.Resources.Resources.strSeconds}",
                $"120 {DockingApp.Resources.Resources.strSeconds}"
            };

            if (camera.Model == "DB5033" || camera.Model == "DB5034" || camera.Model == "DB5060")
            {
                // For these models, resolution codes 0 and 4 allow only 30 s and 60 s.
                if (camera.settings.RESOLUTION == 0 || camera.settings.RESOLUTION == 4)
                {
                    bufferLengthItems = new List<string> { $"30 {DockingApp.Resources.Resources.strSeconds}", $"60 {DockingApp.Resources.Resources.strSeconds}" };
                }
            }
            else if (camera.Model == "DB5070" || camera.Model == "DB5071")
            {
                if (camera.settings.RESOLUTION == (int)DPBClass.RESOLUTION.RESOLUTION_1440P_60FPS || camera.settings.RESOLUTION == (int)DPBClass.RESOLUTION.RESOLUTION_1440P_30FPS)
                {
                    bufferLengthItems = new List<string> { $"30 {DockingApp.Resources.Resources.strSeconds}", $"60 {DockingApp.Resources.Resources.strSeconds}" };
                }
            }

            // Example: the stored value is 3 (120 s) and only two entries exist. Since 1 < 3, the
            // camera is set to index 1 (60 s), and bufferLength is then read back from the
            // camera's settings.
            if ((bufferLengthItems.Count - 1) < bufferLength)
            {
                camera.SetBufferVideoLength((DPBClass.BUFFERLENGTH)(bufferLengthItems.Count - 1));
                bufferLength = camera.settings.BUFFERLENGTH;
            }

            // Invoke blocks until the UI thread has run the lambda. When called from the
            // background task in VideoRes_DropDownClosed, the list is therefore updated before
            // that await completes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // check if list is same
                if (VideoBufferLen.Items.Count == bufferLengthItems.Count)
                {
                    // When the list text is unchanged, the items are left alone and SelectedIndex
                    // is not touched here. UpdateItems sets it again afterwards anyway.
                    if (VideoBufferLen.Items.Cast<ComboBoxItem>().Select(x => x.Content.ToString()).SequenceEqual(bufferLengthItems))
                    {
                        return;
                    }
                }

                VideoBufferLen.Items.Clear();
                foreach (var input in bufferLengthItems)
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = input;
                    VideoBufferLen.Items.Add(comboBoxItem);
                }
                // Clamps the selection to the last entry, in case the value read back is still
                // larger than the list allows.
                VideoBufferLen.SelectedIndex = bufferLength > bufferLengthItems.Count - 1 ? bufferLengthItems.Count - 1 : bufferLength;
            });
        }

        /// <summary>
        /// Copies the selected camera's settings into every control. This runs only from the
        /// LayoutUpdated refresh path. The order matters: selections are assigned first, then
        /// enabled states are derived from them, then panels are shown or hidden, then
        /// model-specific locks are applied last so they win.
        /// </summary>
        private void UpdateItems()
        {
            isUpdate = false;

            InitAllChecked();

            if (global_var.selectDocking != null && global_var.selectCamera != null)
            {
                Camera camera = global_var.selectCamera;
                CameraSettings cameraSettings = camera.settings;

                // When diskStatus is false, the whole control is disabled.
                if (!camera.diskStatus)
                {
                    this.IsEnabled = false;
                }
                else
                {
                    this.IsEnabled = true;
                }

                VideoLoopRecord.SelectedIndex = cameraSettings.VIDEOLOOPRECORD;

                FileFormat.SelectedIndex = cameraSettings.FILEFORMAT;

                VideoAutoMode.SelectedIndex = cameraSettings.AUTOMODE;

                VideoRes.SelectedIndex = cameraSettings.RESOLUTION;
                // && binds before ||, so this tests (DB5070 with the version compare true) or
                // DB5071, matching the six-entry list.
                if (camera.Model == "DB5070" && FirmwareManager.UpdateVersionCompare(camera.Version, "1.0.0") || camera.Model == "DB5071")
                {
                    // Maps the pair (resolution, power saving) to a list position, reversing the
                    // switch in VideoRes_DropDownClosed. Example: RESOLUTION_720P_30FPS with
                    // POWERSAVING 1 selects index 5. Any pair not in the table falls back to the
                    // raw RESOLUTION value.
                    Dictionary<(int, int), int> resolotionDictionary = new Dictionary<(int, int), int>
                    {
                        {((int)DPBClass.RESOLUTION.RESOLUTION_1440P_60FPS, 0), 0 },
                        {((int)DPBClass.RESOLUTION.RESOLUTION_1440P_30FPS, 0), 1 },
                        {((int)DPBClass.RESOLUTION.RESOLUTION_1080P_30FPS, 0), 2 },
                        {((int)DPBClass.RESOLUTION.RESOLUTION_1080P_30FPS, 1), 3 },
                        {((int)DPBClass.RESOLUTION.RESOLUTION_720P_30FPS, 0), 4 },
                        {((int)DPBClass.RESOLUTION.RESOLUTION_720P_30FPS, 1), 5 },
                    };

                    if (resolotionDictionary.TryGetValue((cameraSettings.RESOLUTION, cameraSettings.POWERSAVING), out int result))
                    {
                        VideoRes.SelectedIndex = result;
                    }
                    else
                    {
                        VideoRes.SelectedIndex = cameraSettings.RESOLUTION;
                    }
                }

                VideoLength.SelectedIndex = cameraSettings.VIDEOLENGTH;

                VideoEIS.SelectedIndex = cameraSettings.EIS;

                DeviceMic.SelectedIndex = cameraSettings.MICROPHONE;

                DeviceBootAndRec.SelectedIndex = cameraSettings.RECORDINGMODE;

                // reset BufferLength
                UpdateBufferComboBox(camera);
                // Set again after UpdateBufferComboBox, because that method may skip setting the
                // selection when the list is unchanged.
                VideoBufferLen.SelectedIndex = cameraSettings.BUFFERLENGTH;

                DeviceBufferAudio.SelectedIndex = cameraSettings.BUFFERAUDIO;

                UpdateComboBox(VideoLoopRecord);
                UpdateComboBox(FileFormat);
                UpdateComboBox(VideoAutoMode);
                UpdateComboBox(VideoRes);
                // Called after UpdateComboBox(VideoRes) so that per-item locks apply on top of the
                // combo's enabled state.
                UpdateVideoResComboBox(camera);
                UpdateComboBox(VideoLength);
                UpdateComboBox(VideoEIS);
                UpdateComboBox(DeviceMic);
                UpdateComboBox(DeviceBootAndRec);
                UpdateComboBox(VideoBufferLen);
                UpdateComboBox(DeviceBufferAudio);

                // PreRecording
                if (camera.settings.AUTOMODE < 0)
                {
                    AutoModePanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    AutoModePanel.Visibility = Visibility.Visible;
                }

                // EIS
                if (camera.settings.EIS < 0)
                {
                    EISPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    EISPanel.Visibility = Visibility.Visible;
                }

                // Mic
                if (camera.settings.MICROPHONE < 0)
                {
                    MicPanel.Visibility = Visibility.Collapsed;

                }
                else
                {
                    MicPanel.Visibility = Visibility.Visible;
                }

                // RecMode
                if (camera.settings.RECORDINGMODE < 0)
                {
                    BootAndRecPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    BootAndRecPanel.Visibility = Visibility.Visible;
                }

                // BufferLenght
                if (camera.settings.BUFFERLENGTH < 0)
                {
                    BufferLenPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    BufferLenPanel.Visibility = Visibility.Visible;
                }

                // Number of channels for Voice recording
                if (camera.settings.BUFFERAUDIO < 0)
                {
                    BufferAudioPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    BufferAudioPanel.Visibility = Visibility.Visible;
                }

                // VideoFormat
                if (camera.settings.FILEFORMAT < 0)
                {
                    FileFormatPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    FileFormatPanel.Visibility = Visibility.Visible;
                }

                // Recording mode index 1 hides the buffer panels, except on the five listed
                // models, which keep them.
                if (DeviceBootAndRec.SelectedIndex == 1)
                {
                    if (camera.Model != "DB5033" && camera.Model != "DB5034" && camera.Model != "DB5060" && camera.Model != "DB5070" && camera.Model != "DB5071")
                    {
                        BufferLenPanel.Visibility = Visibility.Collapsed;
                        BufferAudioPanel.Visibility = Visibility.Collapsed;
                    }
                }

                // With the microphone off, buffer audio is forced to index 0 and locked. This
                // overrides the UpdateComboBox result above.
                if (DeviceMic.SelectedIndex == 0)
                {
                    DeviceBufferAudio.SelectedIndex = 0;
                    DeviceBufferAudio.IsEnabled = false;
                }

                if (camera.Model == "DB5070" && FirmwareManager.UpdateVersionCompare(camera.Version, "1.0.0") || camera.Model == "DB5071")
                {
                    // Auto mode takes over several controls. EIS shows index 2 with the EISAuto
                    // label while its combo is locked.
                    if (camera.settings.AUTOMODE == 1)
                    {
                        VideoRes.IsEnabled = false;
                        VideoEIS.IsEnabled = false;
                        VideoEIS.SelectedIndex = 2;
                        EISAuto.Visibility = Visibility.Visible;
                        DeviceBootAndRec.IsEnabled = false;
                        VideoLength.IsEnabled = false;
                    }
                    else if (camera.settings.EIS == 1)
                    {
                        VideoAutoMode.IsEnabled = false;
                        DeviceBootAndRec.IsEnabled = true;
                        VideoLength.IsEnabled = true;
                    }
                    else if (camera.settings.POWERSAVING == 1)
                    {
                        // Records power-saving state so that picking a normal resolution later
                        // restores the EIS and auto mode controls.
                        isPowerSavingMode = true;
                        VideoAutoMode.IsEnabled = false;
                        VideoEIS.IsEnabled = false;
                        DeviceBootAndRec.IsEnabled = true;
                        VideoLength.IsEnabled = true;
                    }
                }
            }

            isUpdate = true;
        }

        /// <summary>
        /// Sends the chosen resolution, then brings buffer length, EIS and power saving in line
        /// with it. value keeps the raw list index, while settingResultion becomes the camera's
        /// resolution code.
        /// </summary>
        private async void VideoRes_DropDownClosed(object sender, EventArgs e)
        {
            int value = VideoRes.SelectedIndex;
            int settingResultion = VideoRes.SelectedIndex;
            if (isUpdate == false)
            {
                return;
            }
            this.isSettingResulotion = true;
            ShowWaitGrid(true);

            // On the six-entry lists, entries are folded onto four codes: 0→0, 1→1, 2 and 3→2, 4
            // and 5→3. Example: index 3 (1080P / 30FPS power saving) sends code 2, and power
            // saving is handled separately below. Other models send the index unchanged.
            if ((global_var.selectCamera.Model == "DB5070" && FirmwareManager.UpdateVersionCompare(global_var.selectCamera.Version, "1.0.0")) || global_var.selectCamera.Model == "DB5071")
            {
                switch (settingResultion)
                {
                    case 0:
                        settingResultion = 0;
                        break;
                    case 1:
                        settingResultion = 1;
                        break;
                    case 2:
                    case 3:
                        settingResultion = 2;
                        break;
                    case 4:
                    case 5:
                        settingResultion = 3;
                        break;
                    default:
                        settingResultion = 0;
                        break;
                }
            }

            // Nothing is sent when the code is unchanged. For example, moving from index 2 to 3
            // skips this block but still enables power saving in the switch below.
            if (global_var.selectCamera.settings.RESOLUTION != settingResultion)
            {

                await Task.Run(() =>
                {
                    global_var.selectCamera.SetResolution((DPBClass.RESOLUTION)settingResultion);
                    global_var.selectCamera.UpdateReservedSpace_VideoSize();
                    // reset BufferLength
                    UpdateBufferComboBox(global_var.selectCamera);
                });
                // note: 防止先後順序異常.
                // 1. DB5034 的東西操作太多.
                // 2. DB5033用個人記憶體,所以更動很頻繁.
                // 所以針對DB5033/DB5034等需要更動的東西有更動的話,需要用同個設定方式去更新內容.
                if (VideoBufferLen.IsEnabled)
                {
                    // Pushes the buffer length that UpdateBufferComboBox may have lowered. The
                    // call is not awaited; it runs up to its first await and then returns here.
                    VideoBufferLen_DropDownClosed(sender, e);
                }
                // These models accept EIS only at the indices that UpdateVideoResComboBox leaves
                // enabled with EIS on. Any other choice turns EIS off through the EIS handler.
                if (global_var.selectCamera.Model == "DB5034" && value != 1
                    || (global_var.selectCamera.Model == "DB5070" && value != 1 && value != 2)
                    || (global_var.selectCamera.Model == "DB5071" && value != 1 && value != 2))
                {
                    // ensure no EIS
                    VideoEIS.SelectedIndex = 0;
                    VideoEIS_DropDownClosed(sender, e);
                }
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { EventParameter.Resolution, VideoRes.Text }
                }, EventName.VideoSettings, global_var.selectCamera.Model);
            }

            // This runs whether or not the resolution code changed, because switching between a
            // normal entry and its power-saving twin keeps the same code.
            if ((global_var.selectCamera.Model == "DB5070" && FirmwareManager.UpdateVersionCompare(global_var.selectCamera.Version, "1.0.0")) || (global_var.selectCamera.Model == "DB5071"))
            {
                switch (value)
                {
                    case 3: // 1080P / 30FPS - Power saving mode
                    case 5: // 720P / 30FPS - Power saving mode
                        // Power-saving entries turn EIS off and lock both EIS and auto mode. The
                        // camera is then told to disable auto mode and enable power saving.
                        isPowerSavingMode = true;
                        VideoEIS.SelectedIndex = 0;
                        VideoEIS_DropDownClosed(sender, e);
                        VideoEIS.IsEnabled = false;
                        VideoAutoMode.IsEnabled = false;
                        await Task.Run(() =>
                        {
                            global_var.selectCamera.SetAutoMode(DPBClass.IsEnableStatement.DISABLE);
                            global_var.selectCamera.SetPowerSaving(DPBClass.IsEnableStatement.ENABLE);
                        });
                        break;
                    case 0:
                    case 1:
                    case 2:
                    case 4:
                    default:
                        // Controls are unlocked only when leaving power saving. Power saving is
                        // disabled on the camera for every non-power-saving entry.
                        if (isPowerSavingMode == true)
                        {
                            isPowerSavingMode = false;
                            VideoEIS.SelectedIndex = 0;
                            VideoEIS_DropDownClosed(sender, e);
                            VideoEIS.IsEnabled = true;
                            VideoAutoMode.IsEnabled = true;
                        }
                        await Task.Run(() => global_var.selectCamera.SetPowerSaving(DPBClass.IsEnableStatement.DISABLE));
                        break;
                }
            }

            this.isSettingResulotion = false;
            ShowWaitGrid(false);
        }

        /// <summary>
        /// Like the other simple handlers below, this sends the setting only when the index differs
        /// from the camera's stored value. It then logs the new value to GA4, with the enum name as
        /// the parameter.
        /// </summary>
        private async void FileFormat_DropDownClosed(object sender, EventArgs e)
        {
            var value = FileFormat.SelectedIndex;
            if (isUpdate == false)
            {
                return;
            }

            if (global_var.selectCamera.settings.FILEFORMAT != value)
            {
                ShowWaitGrid(true);
                await Task.Run(() => global_var.selectCamera.SetFileFormat((DPBClass.FILEFORMAT)value));
                ShowWaitGrid(false);

                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { EventParameter.FileFormat, ((DPBClass.FILEFORMAT)value).ToString() }
                }, EventName.VideoSettings, global_var.selectCamera.Model);
            }
        }

        private async void VideoLoopRecord_DropDownClosed(object sender, EventArgs e)
        {
            // modify Video Loop recording.
            var value = VideoLoopRecord.SelectedIndex;
            if (isUpdate == false)
            {
                return;
            }

            if (global_var.selectCamera.settings.VIDEOLOOPRECORD != value)
            {
                ShowWaitGrid(true);
                // The combo index is cast straight to IsEnableStatement, so the item order must
                // match that enum.
                await Task.Run(() => global_var.selectCamera.SetLoopRecord((DPBClass.IsEnableStatement)value));
                ShowWaitGrid(false);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { EventParameter.LoopRecording, ((DPBClass.IsEnableStatement)value).ToString() }
                }, EventName.VideoSettings, global_var.selectCamera.Model);
            }
        }

        private async void VideoLength_DropDownClosed(object sender, EventArgs e)
        {
            var value = VideoLength.SelectedIndex;
            if (isUpdate == false)
            {
                return;
            }

            if (global_var.selectCamera.settings.VIDEOLENGTH != value)
            {
                ShowWaitGrid(true);
                await Task.Run(() => global_var.selectCamera.SetVideoLength((DPBClass.VIDEOLENGTH)value));
                ShowWaitGrid(false);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { EventParameter.VideoLength, ((DPBClass.VIDEOLENGTH)value).ToString() }
                }, EventName.VideoSettings, global_var.selectCamera.Model);
            }
        }

        /// <summary>
        /// Also called directly by VideoRes_DropDownClosed to push a lowered buffer length.
        /// </summary>
        private async void VideoBufferLen_DropDownClosed(object sender, EventArgs e)
        {
            var value = VideoBufferLen.SelectedIndex;
            if (isUpdate == false)
            {
                return;
            }

            if (global_var.selectCamera.settings.BUFFERLENGTH != value)
            {
                ShowWaitGrid(true);
                await Task.Run(() => global_var.selectCamera.SetBufferVideoLength((DPBClass.BUFFERLENGTH)value));
                ShowWaitGrid(false);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { EventParameter.BufferedVideoLength, ((DPBClass.BUFFERLENGTH)value).ToString() }
                }, EventName.VideoSettings, global_var.selectCamera.Model);
            }
        }

        /// <summary>
        /// Sends EIS and then restricts the resolution list to match. isSettingEIS keeps the
        /// overlay up through the nested resolution and auto mode calls.
        /// </summary>
        private async void VideoEIS_DropDownClosed(object sender, EventArgs e)
        {
            var value = VideoEIS.SelectedIndex;
            if (isUpdate == false)
            {
                return;
            }

            isSettingEIS = true;
            ShowWaitGrid(true);

            // modify EIS
            if (global_var.selectCamera.settings.EIS != value)
            {
                await Task.Run(() => global_var.selectCamera.SetEIS((DPBClass.IsEnableStatement)value));
                // reset VideRes
                UpdateVideoResComboBox(global_var.selectCamera);
                if (global_var.selectCamera.Model == "DB5034" && value == 1)
                {
                    // Index 1 is a resolution the resolution handler accepts without resetting
                    // EIS, so that handler does not call back into this one.
                    VideoRes.SelectedIndex = 1;
                    VideoRes_DropDownClosed(sender, e);
                }
                else if (global_var.selectCamera.Model == "DB5070" || global_var.selectCamera.Model == "DB5071")
                {
                    if (value == 1)
                    {
                        VideoRes.SelectedIndex = 1;
                        VideoRes_DropDownClosed(sender, e);
                        // Turning EIS on forces auto mode off and locks it. Turning EIS off
                        // unlocks auto mode.
                        VideoAutoMode.SelectedIndex = 0;
                        VideoAutoMode_DropDownClosed(sender, e);
                        VideoAutoMode.IsEnabled = false;
                    }
                    else
                    {
                        VideoAutoMode.IsEnabled = true;
                    }
                }

                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { EventParameter.ImageStabilization, ((DPBClass.IsEnableStatement)value).ToString() }
                }, EventName.VideoSettings, global_var.selectCamera.Model);
            }
            isSettingEIS = false;
            ShowWaitGrid(false);
        }

        private async void DeviceMic_DropDownClosed(object sender, EventArgs e)
        {
            var value = DeviceMic.SelectedIndex;
            if (isUpdate == false)
            {
                return;
            }

            if (global_var.selectCamera.settings.MICROPHONE != value)
            {
                ShowWaitGrid(true);
                await Task.Run(() => global_var.selectCamera.SetMicrophone((DPBClass.IsEnableStatement)value));
                ShowWaitGrid(false);

                // reset DeviceBufferAudio
                if (DeviceMic.SelectedIndex == 0)
                {
                    DeviceBufferAudio.SelectedIndex = 0;
                    DeviceBufferAudio.IsEnabled = false;
                }
                else
                {
                    DeviceBufferAudio.SelectedIndex = global_var.selectCamera.settings.BUFFERAUDIO;
                    DeviceBufferAudio.IsEnabled = true;
                }

                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { EventParameter.Microphone, ((DPBClass.IsEnableStatement)value).ToString() }
                }, EventName.VideoSettings, global_var.selectCamera.Model);
            }
        }

        private async void DeviceBootAndRec_DropDownClosed(object sender, EventArgs e)
        {
            var value = DeviceBootAndRec.SelectedIndex;
            if (isUpdate == false)
            {
                return;
            }

            // An exception thrown inside the Task.Run comes back through the await and is caught
            // below.
            try
            {
                if (global_var.selectCamera.settings.RECORDINGMODE != value)
                {
                    ShowWaitGrid(true);
                    await Task.Run(() =>
                    {
                        global_var.selectCamera.SetDefaultRecordingMode((DPBClass.RECORDINGMODE)value);
                        global_var.selectCamera.UpdateReservedSpace_VideoSize();
                    });
                    ShowWaitGrid(false);

                    // reset Show hide
                    if (DeviceBootAndRec.SelectedIndex == 0)
                    {
                        BufferLenPanel.Visibility = Visibility.Visible;
                        if (global_var.selectCamera.settings.BUFFERAUDIO >= 0)
                        {
                            BufferAudioPanel.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (global_var.selectCamera.Model != "DB5033" && global_var.selectCamera.Model != "DB5034" && global_var.selectCamera.Model != "DB5060" && global_var.selectCamera.Model != "DB5070" && global_var.selectCamera.Model != "DB5071")
                        {
                            BufferLenPanel.Visibility = Visibility.Collapsed;
                            BufferAudioPanel.Visibility = Visibility.Collapsed;
                        }
                    }

                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                    {
                        { EventParameter.DefaultRecordingMode, ((DPBClass.RECORDINGMODE)value).ToString() }
                    }, EventName.VideoSettings, global_var.selectCamera.Model);
                }
            }
            catch (Exception ex)
            {
                // Hides the overlay even though the ShowWaitGrid(false) after the failed await
                // never ran. The error is then reported to the legacy tracker, App Center Crashes
                // and Sentry, each with the same text attachment.
                ShowWaitGrid(false);
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_DefaultRecordingMode + " " + ((DPBClass.RECORDINGMODE)value).ToString(), global_var.selectCamera.Model, null);
                string errorMessage = "Set DeviceBootAndRec Exception.\n" + ex.Message;
                ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[] { ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt") };
                Crashes.TrackError(ex, null, attachments);
                SentrySdk.CaptureMessage(ex.Message, scope =>
                {
                    scope.Level = SentryLevel.Warning;
                    byte[] data = Encoding.UTF8.GetBytes(errorMessage);
                    scope.AddAttachment(data, "Info.txt", AttachmentType.Default, null);
                }, SentryLevel.Info);
            }
        }

        private async void DeviceBufferAudio_DropDownClosed(object sender, EventArgs e)
        {
            // modify Buffer Number of channels for Voice recording
            var value = DeviceBufferAudio.SelectedIndex;
            if (isUpdate == false)
            {
                return;
            }

            if (global_var.selectCamera.settings.BUFFERAUDIO != value)
            {
                ShowWaitGrid(true);
                await Task.Run(() => global_var.selectCamera.SetBufferAudioStatus((DPBClass.IsEnableStatement)value));
                ShowWaitGrid(false);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { EventParameter.BufferAudio, ((DPBClass.IsEnableStatement)value).ToString() }
                }, EventName.VideoSettings, global_var.selectCamera.Model);
            }
        }

        /// <summary>
        /// Sends auto mode and then drives the dependent controls through their own handlers.
        /// isSettingAutoMode keeps the overlay visible throughout.
        /// </summary>
        private async void VideoAutoMode_DropDownClosed(object sender, EventArgs e)
        {
            var value = VideoAutoMode.SelectedIndex;
            if (isUpdate == false)
            {
                return;
            }

            isSettingAutoMode = true;
            ShowWaitGrid(true);

            if (global_var.selectCamera.settings.AUTOMODE != value)
            {
                await Task.Run(() => global_var.selectCamera.SetAutoMode((DPBClass.IsEnableStatement)value));
                // reset VideRes
                UpdateVideoResComboBox(global_var.selectCamera);
                // Auto mode on these models locks resolution to index 1, EIS off, recording mode 1
                // and length index 0. Each value is sent through its handler before the combo is
                // locked.
                if ((global_var.selectCamera.Model == "DB5070" || global_var.selectCamera.Model == "DB5071") && value == 1)
                {
                    // 1440P / 30FPS
                    VideoRes.SelectedIndex = 1;
                    VideoRes_DropDownClosed(sender, e);
                    VideoRes.IsEnabled = false;
                    // EIS - Auto
                    VideoEIS.SelectedIndex = 0;
                    VideoEIS_DropDownClosed(sender, e);
                    VideoEIS.IsEnabled = false;
                    // The EIS handler has already read index 0 before this line, so the camera
                    // receives EIS off while the combo shows index 2 next to the EISAuto label.
                    VideoEIS.SelectedIndex = 2;
                    EISAuto.Visibility = Visibility.Visible;
                    // RecMode
                    DeviceBootAndRec.SelectedIndex = 1;
                    DeviceBootAndRec_DropDownClosed(sender, e);
                    DeviceBootAndRec.IsEnabled = false;
                    // Length
                    VideoLength.SelectedIndex = 0;
                    VideoLength_DropDownClosed(sender, e);
                    VideoLength.IsEnabled = false;
                }
                else
                {
                    // Leaving auto mode unlocks the controls and sends EIS off through its
                    // handler.
                    VideoRes.IsEnabled = true;
                    VideoEIS.IsEnabled = true;
                    VideoEIS.SelectedIndex = 0;
                    VideoEIS_DropDownClosed(sender, e);
                    EISAuto.Visibility = Visibility.Collapsed;
                    DeviceBootAndRec.IsEnabled = true;
                    DeviceBootAndRec.IsEnabled = true;
                    VideoLength.IsEnabled = true;
                }

                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                {
                    { EventParameter.ImageStabilization, ((DPBClass.IsEnableStatement)value).ToString() }
                }, EventName.VideoSettings, global_var.selectCamera.Model);
            }

            isSettingAutoMode = false;
            ShowWaitGrid(false);
        }

        /// <summary>
        /// The auto mode popup stays open only while the pointer is over the button.
        /// </summary>
        private void BtnNotifiy_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            AutoModePopup.IsOpen = true;
        }

        private void BtnNotifiy_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            AutoModePopup.IsOpen = false;
        }
    }
}

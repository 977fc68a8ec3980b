using System.Windows.Controls;

namespace DockingApp.Pages.NewSettings
{
    /// <summary>
    /// Body of the Setting tab, placed in NewSettings.FrameSettingsPanel. Layout only: it hosts the
    /// device, video and video-stamp pages, which load and refresh themselves. The alerts page
    /// (StealthModeSettings) is not hosted here; it needs the dialog's buttons and is opened as a
    /// dialog by NewDeviceSettings.StealthSetting_Click.
    /// </summary>
    public partial class SettingPanel : UserControl
    {
        public SettingPanel()
        {
            InitializeComponent();
        }
    }
}

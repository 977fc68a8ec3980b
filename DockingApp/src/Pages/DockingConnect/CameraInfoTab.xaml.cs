/*
 * Hosts the camera info tab. Its two-argument constructor stores the camera and device info in
 * static properties, which CameraAdvancedSettings reads when it is constructed; the parameterless
 * constructor leaves them unchanged.
 */
using DriveProBody.AlraTia;
using System.Windows.Controls;

namespace DockingApp.Pages.DockingConnect
{
    /// <summary>
    /// CameraInfoTab.xaml 的互動邏輯
    /// </summary>
    public partial class CameraInfoTab : System.Windows.Controls.UserControl
    {
        public static Camera InfoTabCamera { get; set; }
        public static DeviceInfo InfoTabDeviceInfo { get; set; }
        public CameraInfoTab()
        {
            InitializeComponent();
        }

        public CameraInfoTab(Camera dockingDPB, DeviceInfo deviceInfo)
        {
            InitializeComponent();
            InfoTabCamera = dockingDPB;
            InfoTabDeviceInfo = deviceInfo;
        }
    }
}

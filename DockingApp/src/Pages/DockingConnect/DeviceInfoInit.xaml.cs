using System.Windows.Controls;

namespace DockingApp.Pages.DockingConnect
{
    /// <summary>
    /// Placeholder tile shown in a port slot (Init_0..Init_5 of DeviceInfoPanel and
    /// DeviceSelectPanel) instead of the camera tile. Layout only; Status, NewTools and NewSettings
    /// set the Visibility of the tile and of its NoDevice / LoadDevice children.
    /// </summary>
    public partial class DeviceInfoInit : UserControl
    {
        public DeviceInfoInit()
        {
            InitializeComponent();
        }
    }
}

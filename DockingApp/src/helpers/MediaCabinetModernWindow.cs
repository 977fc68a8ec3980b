using FirstFloor.ModernUI.Windows.Controls;

namespace DockingApp.helpers
{
    /// <summary>
    /// Window of the full-size player (FileManageLayout.BtnAddClipVideo_Click). It only hosts a
    /// MediaCabinetContent set as Content; the content sets the title, maximises the window and
    /// closes it itself.
    /// </summary>
    public class MediaCabinetModernWindow : ModernWindow
    {
    }
}

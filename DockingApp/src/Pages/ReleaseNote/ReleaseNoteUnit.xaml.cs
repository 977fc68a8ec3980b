/*
 * Code-behind for a user control that only builds its XAML-defined content in the constructor and
 * adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using DriveProBody;
using FirstFloor.ModernUI.Windows.Controls;

namespace DockingApp.Pages.ReleaseNote
{
    /// <summary>
    /// ReleaseNoteUnit.xaml 的互動邏輯
    /// </summary>
    public partial class ReleaseNoteUnit : System.Windows.Controls.UserControl
    {
        public ReleaseNoteUnit()
        {
            InitializeComponent();
        }
    }
}

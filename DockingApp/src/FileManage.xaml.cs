/*
 * Embeds a FileManageLayout page in FileManageFrame and forwards the static, write-only RefreshUI
 * flag to FileManageLayout.RefreshUI, so callers need no instance.
 */
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using DriveProBody.AlraTia;

using DockingApp.Pages.DockingConnect;
using System.Windows.Threading;
using DockingApp.Pages.FileManage;
using DockingApp.Pages.Titlelink;
using DockingApp.Pages.NewSettings;

namespace DockingApp
{
    /// <summary>
    /// Interaction logic for FileManage.xaml
    /// </summary>
    public partial class FileManage : UserControl
    {
        private FileManageLayout fileManageLayout = new FileManageLayout();

        public static bool RefreshUI
        {
            set => FileManageLayout.RefreshUI = value;
        }

        public FileManage()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates FileManageFrame.
            FileManageFrame.Content = fileManageLayout;
        }
    }
}

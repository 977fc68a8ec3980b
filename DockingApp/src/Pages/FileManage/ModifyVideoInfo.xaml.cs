/*
 * Code-behind for a user control whose constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;


namespace DockingApp.Pages.FileManage
{
    /// <summary>
    /// ModifyVideoInfo.xaml 的交互代码
    /// </summary>
    public partial class ModifyVideoInfo : UserControl
    {
        public ModifyVideoInfo()
        {
            InitializeComponent();
        }


    }
}

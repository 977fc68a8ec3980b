/*
 * Code-behind for a user control with no logic of its own; it only builds the layout declared in
 * XAML.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.AppCenter.Crashes;
using Sentry;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using Zeroconf;
using callMainWindow = DockingApp.MainWindow;


namespace DockingApp.Pages.DockingConnect
{
    /// <summary>
    /// AddDockingContent.xaml 的交互逻辑
    /// </summary>
    public partial class AddDockingContent : UserControl
    {
        public AddDockingContent()
        {
            // This builds the named XAML elements.
            InitializeComponent();
        }
    }
}

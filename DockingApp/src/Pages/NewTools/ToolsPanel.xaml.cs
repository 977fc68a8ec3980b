/*
 * Hosts the tools panel layout defined in its XAML markup.
 */
using System.Windows.Controls;


namespace DockingApp.Pages.NewTools
{
    public partial class ToolsPanel : UserControl
    {
        public ToolsPanel()
        {
            InitializeComponent();
        }
    }
}

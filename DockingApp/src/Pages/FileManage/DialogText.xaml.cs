using System.Windows;
using System.Windows.Controls;

namespace DockingApp.Pages.FileManage
{
    /// <summary>
    /// DialogText.xaml 的互動邏輯
    /// </summary>
    public partial class DialogText : UserControl
    {
        /// <summary>
        /// ccnstructor
        /// </summary>
        public DialogText()
        {
            // Callers set MsgText.Text and use this control as ModernDialog content.
            InitializeComponent();
        }
    }
}

/*
 * Switches a message dialog between visual states by toggling the visibility of a status frame, a
 * message frame and an icon, and by restyling that icon. The constructor starts in the warning
 * state. The public methods move it to the waiting, OK, finish, pass or fail look, and they share
 * no state beyond these controls. The two async methods show the status frame, wait, and then
 * return true without changing the frames back, so the caller must pick the next state.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;


namespace DockingApp.Pages.DPBTools
{
    /// <summary>
    /// MsgDialog.xaml 的互動邏輯
    /// </summary>
    public partial class MsgDialog : UserControl
    {
        public MsgDialog()
        {
            InitializeComponent();
            StatusFrame.Visibility = Visibility.Collapsed;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Collapsed;
            // The dialog opens in the warning look, so MsgIcon is made visible again right after
            // the line above collapsed it.
            waringButton_Click();
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Shows only the status frame and completes with true after 10 000 ms; Hidden keeps
        /// MsgFrame's layout space, unlike Collapsed.
        /// </summary>
        public async Task<bool> OkButton_Click()
        {
            StatusFrame.Visibility = Visibility.Visible;
            MsgFrame.Visibility = Visibility.Hidden;
            await Task.Delay(10000); //thread sleep 10 seconds
            return true;
        }

        /// <summary>
        /// finishButton_Click and passButton_Click set identical values.
        /// </summary>
        public void finishButton_Click()
        {
            StatusFrame.Visibility = Visibility.Collapsed;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
            MsgIcon.EllipseStrokeThickness = 2;
            MsgIcon.IconData = Geometry.Parse(global_var.OKIconData);
            MsgIcon.Foreground = Brushes.Green;
        }

        public void passButton_Click()
        {
            StatusFrame.Visibility = Visibility.Collapsed;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
            MsgIcon.EllipseStrokeThickness = 2;
            MsgIcon.IconData = Geometry.Parse(global_var.OKIconData);
            MsgIcon.Foreground = Brushes.Green;
        }

        public void failButton_Click()
        {
            StatusFrame.Visibility = Visibility.Collapsed;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
            MsgIcon.EllipseStrokeThickness = 2;
            MsgIcon.IconData = Geometry.Parse(global_var.CloseIconData);
            MsgIcon.Foreground = Brushes.Green;
        }

        /// <summary>
        /// Gives the same view as the parameterless overload but returns true only after delay
        /// milliseconds. Task.Delay waits indefinitely on -1 and throws ArgumentOutOfRangeException
        /// for other negative values.
        /// </summary>
        public async Task<bool> waitingButton_Click(int delay)
        {
            StatusFrame.Visibility = Visibility.Visible;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Collapsed;
            await Task.Delay(delay);
            return true;
        }

        public void waitingButton_Click()
        {
            StatusFrame.Visibility = Visibility.Visible;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Collapsed;
        }

        public void waringButton_Click()
        {
            StatusFrame.Visibility = Visibility.Collapsed;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
            // Zero stroke drops the ellipse outline that the other icon states draw at thickness
            // 2. Only this method sets the 30 by 30 icon size, so that size stays in effect for
            // later states.
            MsgIcon.EllipseStrokeThickness = 0;
            MsgIcon.IconData = Geometry.Parse("M13,14H11V10H13M13,18H11V16H13M1,21H23L12,2L1,21Z");
            MsgIcon.IconHeight = 30;
            MsgIcon.IconWidth = 30;
            MsgIcon.Foreground = Brushes.Gold;
        }

    }
}

/*
 * A user control that shows either a status pane or a message pane, plus an icon, and switches
 * between fixed layouts of them. Each public method sets the visibility of StatusFrame, MsgFrame
 * and MsgIcon together, and some also change the icon's shape and colour. The constructor applies
 * the waring layout, so a new instance shows the grey icon until another method runs. Callers set
 * MsgText themselves and then pick a layout. The async variants also return true after a delay.
 */
using System;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using _Resources = DockingApp.Resources;
namespace DockingApp.Pages.NewTools
{
    /// <summary>
    /// Interaction logic for MsgDialog.xaml
    /// </summary>
    public partial class MsgDialog : UserControl
    {
        /// <summary>
        /// Names the two bool values that setResultIcon takes, so callers can pass
        /// resultStatus.Success or resultStatus.Fail.
        /// </summary>
        public static class resultStatus
        {
            public const bool Success = true;
            public const bool Fail = false;
        }
        public MsgDialog()
        {
            InitializeComponent();
            StatusFrame.Visibility = System.Windows.Visibility.Hidden;
            MsgFrame.Visibility = System.Windows.Visibility.Visible;

            // MsgIcon is hidden here but made visible again by waringButton_Click on the next
            // line, so the constructor ends with the icon showing.
            MsgIcon.Visibility = Visibility.Hidden;
            waringButton_Click();
            this.Loaded += new RoutedEventHandler(OnLoaded);

        }
        /// <summary>
        /// Changes only the icon's geometry and fill, not any visibility, so the icon shows only if
        /// the current layout has already made MsgIcon visible.
        /// </summary>
        public void setResultIcon(bool result)
        {
            if (result)
            {
                MsgIcon.Data = Geometry.Parse(global_var.SuccessData);
                Color c = (Color)ColorConverter.ConvertFromString("#6cd9a3");
                MsgIcon.Fill = new SolidColorBrush(c);
            }
            else
            {
                MsgIcon.Data = Geometry.Parse(global_var.CloseIconData);
                MsgIcon.Fill = customBrush.ErrorRedBrush;
            }
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// OK button Click
        /// </summary>
        public async Task<bool> OkButton_Click()
        {
            // Swaps to the status pane, waits a fixed 10000 ms (10 seconds) and returns true, but
            // does not switch the panes back.
            StatusFrame.Visibility = Visibility.Visible;
            MsgFrame.Visibility = Visibility.Hidden;

            await Task.Delay(10000);
            return true;
        }
        public void finishButton_Click()
        {
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
        }
        public void passButton_Click()
        {
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
            // Unlike finishButton_Click and failButton_Click, this layout also sets its own icon
            // shape and green fill.
            MsgIcon.Data = Geometry.Parse(global_var.OKIconData);
            MsgIcon.Fill = Brushes.Green;
        }
        public void failButton_Click()
        {
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Both panes stay visible and the icon is hidden while waiting delay milliseconds.
        /// Task.Delay treats -1 as an infinite wait and throws ArgumentOutOfRangeException for
        /// other negative values.
        /// </summary>
        public async Task<bool> waitingButton_Click(int delay)
        {
            StatusFrame.Visibility = Visibility.Visible;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Hidden;

            await Task.Delay(delay);
            return true;

        }
        /// <summary>
        /// Shows the same layout as the async overload but returns at once. The format dialog uses
        /// it while a format runs.
        /// </summary>
        public void waitingButton_Click()
        {
            StatusFrame.Visibility = Visibility.Visible;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Hidden;
        }

        public void waringButton_Click()
        {
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
            MsgIcon.Data = Geometry.Parse("M95.49,113.45h-71a6.9,6.9,0,0,1-6.06-3.56,7.17,7.17,0,0,1,0-7.13L53.94,40.11a6.93,6.93,0,0,1,12.12,0l35.49,62.65a7.17,7.17,0,0,1,0,7.13A6.9,6.9,0,0,1,95.49,113.45Zm-70.33-7.52H94.83L60,44.45ZM56.31 65.25 h7.38v23.27h-7.38zM56.31 92.5 h7.38v7.38h-7.38z");
            // No other method resets Height or Width, so icons set later through setResultIcon or
            // passButton_Click keep this 150 by 120 size.
            MsgIcon.Height = 150;
            MsgIcon.Width = 120;
            Color c = (Color)ColorConverter.ConvertFromString("#ceced2");
            MsgIcon.Fill = new SolidColorBrush(c);
           
        }

    }
}

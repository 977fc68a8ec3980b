/*
 * Two WPF message windows fill their title and message text, plus a detail text in the second one,
 * from constructor arguments, and can be dragged by pressing the left mouse button anywhere on
 * them. An empty first caption hides the first button. The plain window closes on either button
 * without setting a result, while the detail window reports the pressed button through
 * DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DockingApp
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow(string title, string msg, string btn1, string btn2)
        {
            InitializeComponent();

            this.title.Text = title;
            this.message.Text = msg;

            // Only an exactly empty caption hides the button; null goes to the else branch and
            // leaves the button visible with null content. Hidden keeps its layout space, unlike
            // Collapsed.
            if (btn1 == "")
            {
                this.btn1.Visibility = Visibility.Hidden;
            }
            else
            {
                this.btn1.Content = btn1;
            }

            this.btn2.Content = btn2;
        }

        public Button cancelBtn
        {
            get;
            internal set;
        }

        public Button okBtn
        {
            get;
            internal set;
        }

        /// <summary>
        /// DragMove needs the left button to be down, which holds while this handler runs.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Begin dragging the window
            this.DragMove();
        }

        /// <summary>
        /// Both buttons just close, so a caller cannot tell from DialogResult which one was
        /// pressed.
        /// </summary>
        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

    /// <summary>
    /// Interaction logic for MessageWindowWithDetail.xaml
    /// </summary>
    public partial class MessageWindowWithDetail : Window
    {
        public MessageWindowWithDetail(string title, string msg, string detailMsg, string btn1, string btn2)
        {
            InitializeComponent();

            this.title.Text = title;
            this.message.Text = msg;
            this.detailText.Text = detailMsg;

            if (btn1 == "")
            {
                this.btn1.Visibility = Visibility.Hidden;
            }
            else
            {
                this.btn1.Content = btn1;
            }

            this.btn2.Content = btn2;
        }

        public Button cancelBtn
        {
            get;
            internal set;
        }

        public Button okBtn
        {
            get;
            internal set;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Begin dragging the window
            this.DragMove();
        }

        /// <summary>
        /// Setting DialogResult also closes the window and is only allowed when it was opened with
        /// ShowDialog. The first button yields false and the second yields true.
        /// </summary>
        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}

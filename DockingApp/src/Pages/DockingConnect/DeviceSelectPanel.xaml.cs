/*
 * Holds a dock's IP, admin-button flag and name, and switches between a white panel and a demo
 * layout on a transparent background.
 */
using DriveProBody.AlraTia;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DockingApp.Pages.DockingConnect
{
    /// <summary>
    /// DeviceSelectPanel.xaml 的互動邏輯
    /// </summary>
    public partial class DeviceSelectPanel : UserControl
    {
        private string dockIP = "";
        private bool setAdminBtn = true;
        private string dockName = "";
        public DeviceSelectPanel()
        {
            InitializeComponent();
        }

        bool setDemo = false;
        /// <summary>
        /// True makes the border transparent and shows DemoPanel; false restores the white
        /// background and collapses DemoPanel.
        /// </summary>
        public bool SetDemo
        {
            get => setDemo;
            set
            {
                setDemo = value;
                if (setDemo == true)
                {
                    PanelBorder.Background = Brushes.Transparent;
                    DemoPanel.Visibility = Visibility.Visible;
                }
                else
                {
                   PanelBorder.Background = Brushes.White;
                    DemoPanel.Visibility = Visibility.Collapsed;
                }
            }
        }

        public bool SetAdminBtn
        {
            get => setAdminBtn;
            set => setAdminBtn = value;
        }

        public string DockIP
        {
            get => dockIP;
            set => dockIP = value;
        }
        DPD6N dock;
        public DPD6N Dock { get => dock; set => dock = value; }
        /// <summary>
        /// Returns the host name from Dock whenever Dock is set. The stored name is returned only
        /// while Dock is null, so setting it never changes what a non-null Dock reports.
        /// </summary>
        public string DockName
        {
            get
            {
                if (dock != null)
                {
                    return dock.DockInfo.DockHostName;
                }
                else
                {
                    return dockName;
                }
            }
            set => dockName = value;
        }

        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
        }
    }
}

/*
 * Shows the details of one camera in a WPF user control. The constructor takes the camera object
 * from CameraInfoTab, picks a product image by model code and decides whether the role rows are
 * shown. Every read-only property reads through networkCamera, so replacing that field changes all
 * values shown. A static refreshUI flag lets the layout-update handler write the text fields once,
 * then turns it off until something sets it again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DockingApp.Pages.DockingConnect
{
    /// <summary>
    /// CameraOverview.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CameraOverview : UserControl
    {
        /// <summary>
        /// Starts as a fresh Camera, but GetCameraInfo replaces it during construction with
        /// CameraInfoTab.InfoTabCamera.
        /// </summary>
        public DriveProBody.AlraTia.Camera networkCamera = new DriveProBody.AlraTia.Camera();

        public string Firmware => networkCamera.Version;
        public string Model => networkCamera.Model;
        public string ProductName => networkCamera.ProductName;
        public string UUID => networkCamera.UUID;
        public string UserLabel => networkCamera.UserLabel;
        /// <summary>
        /// Other code parses this text as an int, and a value of 0 means team sync is off.
        /// </summary>
        public string Team => networkCamera.TeamSyncGroup.ToString();
        public string Role
        {
            get
            {
                // Only a BLE_TRIGGER_HOST value of 1 gives the leader text. Any other value,
                // including 0, gives the team member text.
                if (networkCamera.settings.BLE_TRIGGER_HOST == 1)
                {
                    return DockingApp.Resources.Resources.strLeader;
                }
                else
                {
                    return DockingApp.Resources.Resources.strTeamMember;
                }
            }
        }

        /// <summary>
        /// Maps raw model codes to display names, for example "DB5031" to "DPB30_5031".
        /// </summary>
        public static Dictionary<string, string> dicModelNameToShow = new Dictionary<string, string>()
        {
            { "DPB30A", "DPB30_5000" },
            { "DPB60A", "DPB60" },
            { "DB5031", "DPB30_5031" },
            { "DB5032", "DPB30_5032" },
            { "DB5033", "DPB30_5033" },
            { "DB5051", "DPB30_5051" },
            { "DB5052", "DPB30_5052" },
            { "DB5060", "DPB70_5060" }
        };

        /// <summary>
        /// This is static, so all instances share it. The first handler run that sees it true
        /// clears it for every instance.
        /// </summary>
        public static bool refreshUI = false;
        public static bool RefreshUI
        {
            get { return refreshUI; }
            set { refreshUI = value; }
        }

        public CameraOverview()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because GetCameraInfo sets cameraImage and the
            // visibility of named elements.
            GetCameraInfo();
        }

        // Get camera information * Fetch camera infromation from CameraInfoTab
        private void GetCameraInfo()
        {
            // Model and Firmware read from this camera, so the swap must come before ShowDPBImage.
            networkCamera = CameraInfoTab.InfoTabCamera;
            refreshUI = true;
            ShowDPBImage(Model);
        }

        // Assign Camera Role VIsibility according to firmware version 
        private void DecideRoleSection()
        {
            int capability = 0;
            // Builds the command key from the enum member's name, giving "DPB_BLE_TRIGGER_HOST".
            string capabilityType = "DPB_" + DriveProBody.DPBClass.EnumSettings.BLE_TRIGGER_HOST;
            // Hides the role rows when there is no matching command for this model and firmware,
            // or when the team is 0. For example, team "0" hides them even on supported firmware.
            if (!DriveProBody.DPBClass.TryGetDeviceCmd(Model, Firmware, capabilityType, out capability) || int.Parse(Team) == 0)
            {
                cameraRoleTitle.Visibility = Visibility.Collapsed;
                cameraRole.Visibility = Visibility.Collapsed;
                RoleMarginTop.Visibility = Visibility.Collapsed;
            }
            else
            {
                cameraRoleTitle.Visibility = Visibility.Visible;
                cameraRole.Visibility = Visibility.Visible;
                RoleMarginTop.Visibility = Visibility.Visible;
            }
        }

        // Decide which DPB Product image to show at camera overview
        private void ShowDPBImage(string model)
        {
            // Groups model codes by product family image. Any code not listed falls back to the
            // generic DPB30 image.
            switch (model)
            {
                case "DPB30A":
                case "DB5031":
                case "DB5032":
                case "DB5033":
                    cameraImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/img_Status_DPB30.png", UriKind.RelativeOrAbsolute));
                    break;

                case "DPB60A":
                case "DB5051":
                case "DB5052":
                    cameraImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/img_Status_DPB60.png", UriKind.RelativeOrAbsolute));
                    break;

                case "DB5060":
                    cameraImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/img_Status_DPB70.png", UriKind.RelativeOrAbsolute));
                    break;

                case "DB5070":
                case "DB5071":
                    cameraImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/img_Status_DPB40.png", UriKind.RelativeOrAbsolute));
                    break;

                default:
                    cameraImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/img_DPB30.png", UriKind.RelativeOrAbsolute));
                    break;
            }
            // Calling this here makes the role visibility right at construction, before the first
            // layout pass.
            DecideRoleSection();
        }

        /// <summary>
        /// 이 함수는 화면이 Refresh 될때마다 계속 호출이 되기 때문에,
        /// 상황에 따른 제어 변수가 필요하다.
        /// 1. 초기화면이 처음 로딩되었을때, refreshUI = true;
        /// 2. 재접속등 해상도 변경이 있을때, refreshUI = true
        /// 3. 그외 MainWindow 로직등에 의해서 Overview UI Update가 필요할때, refreshUI = true
        /// refreshUI가 true일 경우, Business Logic 을 실행하고, Business Logic 이 완료되고 나면,
        /// refreshUI를 false로 변경하여 불필요한 호출을 막는다.
        /// </summary>
        private void Overview_LayoutUpdated(object sender, EventArgs e)
        {
            if (true == RefreshUI) // 그외 MainWindow 로직등에 의해서 OverviewUI Update가 필요할때.
            {
                cameraFirmware.Text = Firmware;
                cameraModel.Text = ProductName;
                cameraUUID.Text = UUID;
                cameraUserLabel.Text = UserLabel;
                cameraRole.Text = Role;

                // A team of 0 shows the localized Off text; any other value shows the team number.
                if (int.Parse(Team) == 0)
                    cameraTeam.Text = DockingApp.Resources.Resources.strOff;
                else
                    cameraTeam.Text = Team;
                DecideRoleSection();

                // Clearing the flag makes later layout updates skip this rewrite until refreshUI
                // is set true again.
                refreshUI = false;
            }
        }
    }
}

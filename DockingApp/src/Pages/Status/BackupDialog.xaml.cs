/*
 * Runs the backup dialog for one device and redraws it for each backup status. The caller sets
 * DriveSNInfo first, then calls BackupStartClick. That call checks access to the backup folder,
 * creating the folder if it is missing. It then finds the camera entry whose uuid equals that
 * serial, flags it and starts USBCamera.Backup. Progress comes back through the UpdateBackupUI
 * setter, which reads the public progress, file-name and count fields, so those must be filled
 * before the status is assigned. The stop button asks Backup_Thread to stop and hides the parent
 * frame unless the stop is still pending.
 */
using AForge.Video.DirectShow;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Shapes;
using System.Windows.Interop;
using System.Security.AccessControl;

namespace DockingApp.Pages.Status
{
    public partial class BackupDialog : UserControl
    {     
        /// <summary>
        /// Set to true when the user stops a backup or when the first Stop status closes the frame.
        /// This class never sets it back to false.
        /// </summary>
        public bool isBackupStopClick = false;
        /// <summary>
        /// When true, the next Stop status clears it and collapses the parent frame, so that frame
        /// is hidden only once. This class never sets it to true.
        /// </summary>
        public bool isFirstTimeBackUpProcStop = false;
        /// <summary>
        /// The DoWork case copies this into the progress bar. The Complete case forces it to 100.
        /// </summary>
        public int BackupProcProgress = 0;
        public string BackupFileName = "";
        /// <summary>
        /// Count text shown in brackets while a backup runs. The Complete and Stop cases clear it.
        /// </summary>
        public string CurrentCount = String.Empty;
        /// <summary>
        /// Device serial from DriveSNInfo, matched against each camera's uuid. It stays "" until
        /// the property is set.
        /// </summary>
        private string dvcSN = "";
        /// <summary>
        /// Binding to the strClose property of the "Resources" resource object, so the button text
        /// follows that object instead of a fixed string.
        /// </summary>
        private System.Windows.Data.Binding bindingStrClose = new System.Windows.Data.Binding();

        public BackupDialog()
        {
            InitializeComponent();
            bindingStrClose.Path = new PropertyPath("strClose");
            // FindResource throws if no "Resources" key is reachable, so this control needs that
            // resource in scope at construction.
            bindingStrClose.Source = this.FindResource("Resources");
        }
        /// <summary>
        /// Write-only. It must be set before BackupStartClick, because every camera lookup in this
        /// class uses dvcSN.
        /// </summary>
        public string DriveSNInfo
        {
            set
            {
                dvcSN = value;
            }
        }
        public bool BackupStartClick()
        {
            // Shows the serial in brackets, for example "(X1)" for serial X1, then starts the
            // backup.
            backupDeviceUID.Text = "(" + dvcSN + ")";
            return BackupStart();
        }
        /// <summary>
        /// Setter-only status sink that reconfigures the panels for the given status. Each case
        /// sets only some controls, so any control a case does not touch keeps the state left by
        /// the previous status.
        /// </summary>
        public DockingApp.BackUpProc.BackupProcStatus UpdateBackupUI
        {
            set
            {              
                Color color;

                switch (value)
                {
                    case DockingApp.BackUpProc.BackupProcStatus.BackUpProc_Wait:                                  
                        UpdateBackupBtn(true);
                        BtnBackupStop.IsEnabled = true;
                        // Assigning Text directly replaces any strClose binding set by an earlier
                        // NoFile, Unplugged or Complete status.
                        BtnBackupStopText.Text = DockingApp.Resources.Resources.strStop;
                        BackupStatus.Visibility = Visibility.Collapsed;
                        BackupMsg.Visibility = Visibility.Visible;
                        lbBackupMsgText.Foreground = Brushes.Black;
                        lbBackupMsgText.Visibility = Visibility.Visible;
                        lbBackupMsgText.Content = this.FindResource("Msg_LoadingPleaseWait");
                        break;
                    case DockingApp.BackUpProc.BackupProcStatus.BackUpProc_DoWork:
                        BtnBackupStopText.Text = DockingApp.Resources.Resources.strStop;
                        BtnBackupStop.IsEnabled = true;
                        UpdateBackupBtn(true);
                        BackupStatus.Visibility = Visibility.Visible;
                        backcount.Visibility = Visibility.Visible;
                        backFilename.Visibility = Visibility.Visible;
                        lbBackupMsgText.Visibility = Visibility.Visible;
                        lbBackupMsgText.Foreground = Brushes.Black;                       
                        lbBackupMsgText.Content = this.FindResource("strBackupProcessing");
                        // An empty count shows nothing, while "3/10" shows "( 3/10 )".
                        backcount.Content = String.IsNullOrEmpty(CurrentCount) ? String.Empty: "( " + CurrentCount  + " )";
                        backupStatus_Bar.Visibility = Visibility.Visible;
                        backupStatus_Bar.Value = BackupProcProgress;
                        backFilename.Content = BackupFileName;
                        break;
                    case DockingApp.BackUpProc.BackupProcStatus.BackUpProc_Unplugged: 
                    case DockingApp.BackUpProc.BackupProcStatus.BackUpProc_NoFile:
                        // Unplugged and NoFile share this branch: the button text becomes the
                        // bound close string and the message becomes Msg_NoFiles.
                        BindingOperations.SetBinding(BtnBackupStopText, TextBlock.TextProperty, bindingStrClose);
                        BackupStatus.Visibility = Visibility.Collapsed;
                        BackupMsg.Visibility = Visibility.Visible;
                        UpdateBackupBtn(true);
                        lbBackupMsgText.Visibility = Visibility.Visible;
                        lbBackupMsgText.Content = this.FindResource("Msg_NoFiles");
                        break;
                    case DockingApp.BackUpProc.BackupProcStatus.BackUpProc_Cmplt:
                        // Resets the shared fields so a later run starts without a leftover count
                        // and with the progress value at 100.
                        CurrentCount = String.Empty;
                        BackupProcProgress = 100;
                        UpdateBackupBtn(true);
                        BindingOperations.SetBinding(BtnBackupStopText, TextBlock.TextProperty, bindingStrClose);
                        BackupStatus.Visibility = Visibility.Visible;
                        BackupMsg.Visibility = Visibility.Visible;                        
                        backupStatus_Bar.Visibility = Visibility.Visible;
                        backupStatus_Bar.Value = 100;
                        //Blue
                        color = (Color)ColorConverter.ConvertFromString("#007aff");
                        backupStatus_Bar.Foreground = new SolidColorBrush(color);
                        lbBackupMsgText.Visibility = Visibility.Visible;
                        lbBackupMsgText.Content = this.FindResource("Msg_BackupComplete");
                        backcount.Visibility = Visibility.Hidden;
                        backFilename.Visibility = Visibility.Hidden;                       
                        break;
                    case DockingApp.BackUpProc.BackupProcStatus.BackUpProc_WaitStop:
                        // Hides the stop panel while a stop is pending, so the button cannot be
                        // pressed again until a later status shows it.
                        BackupStopPanel.Visibility = Visibility.Collapsed;
                        BtnBackupStop.IsEnabled = true;
                        BackupStatus.Visibility = Visibility.Collapsed;
                        BackupMsg.Visibility = Visibility.Visible;
                        lbBackupMsgText.Visibility = Visibility.Visible;
                        lbBackupMsgText.Content = this.FindResource("strStopping");
                        backFilename.Content = string.Empty;
                        backcount.Content = string.Empty;                    
                        break;
                    case DockingApp.BackUpProc.BackupProcStatus.BackUpProc_Stop:
                        // Only the first Stop after the flag was armed hides the parent frame;
                        // later Stop statuses only reset the controls below.
                        if (isFirstTimeBackUpProcStop)
                        {
                            isFirstTimeBackUpProcStop = false;
                            isBackupStopClick = true;
                            ((ModernFrame)this.Parent).Visibility = Visibility.Collapsed;
                        }
                        UpdateBackupBtn(false);
                        BtnBackupStop.IsEnabled = true;
                        BackupStatus.Visibility = Visibility.Collapsed;
                        BackupMsg.Visibility = Visibility.Visible;
                        backupStatus_Bar.Visibility = Visibility.Visible;
                        backupStatus_Bar.Value = 0;                    
                        lbBackupMsgText.Visibility = Visibility.Collapsed;
                        lbBackupMsgText.Content = string.Empty;
                        backFilename.Content = string.Empty;
                        CurrentCount = string.Empty;
                        break;
                    // The four failure statuses share this setup: confirm button text and the
                    // error colour on the message. The checks below then choose the message text.
                    case DockingApp.BackUpProc.BackupProcStatus.BackUpProc_NotEnoughSpace:
                    case DockingApp.BackUpProc.BackupProcStatus.BackUpProc_FileNotFound:
                    case DockingApp.BackUpProc.BackupProcStatus.BackUpProc_DirectoryNotFound:
                    case DockingApp.BackUpProc.BackupProcStatus.BackUpProc_DestinationNotFound:
                        UpdateBackupBtn(true);
                        BtnBackupStop.IsEnabled = true;
                        BtnBackupStopText.Text = DockingApp.Resources.Resources.strConfirm;                 
                        BackupStatus.Visibility = Visibility.Collapsed;
                        BackupMsg.Visibility = Visibility.Visible;
                        color = (Color)ColorConverter.ConvertFromString("#FFBF1D2E");
                        lbBackupMsgText.Foreground = new SolidColorBrush(color);                      
                        lbBackupMsgText.Visibility = Visibility.Visible;
                        if (value == DockingApp.BackUpProc.BackupProcStatus.BackUpProc_FileNotFound)
                        {
                            lbBackupMsgText.Content = this.FindResource("Msg_FileNotFound");
                            // The file and folder errors show the affected name; the space and
                            // destination errors hide the name and count instead.
                            backFilename.Content = BackupFileName;
                        }
                        if (value == DockingApp.BackUpProc.BackupProcStatus.BackUpProc_DirectoryNotFound)
                        {
                            lbBackupMsgText.Content = this.FindResource("Msg_DirectoryNotFound");
                            backFilename.Content = BackupFileName;
                        }                     
                        if (value == DockingApp.BackUpProc.BackupProcStatus.BackUpProc_NotEnoughSpace)
                        {
                            backcount.Visibility = Visibility.Hidden;
                            backFilename.Visibility = Visibility.Hidden;
                            lbBackupMsgText.Content = this.FindResource("Msg_NoCapacity");
                        }
                        if(value == DockingApp.BackUpProc.BackupProcStatus.BackUpProc_DestinationNotFound)
                        {
                            backcount.Visibility = Visibility.Hidden;
                            backFilename.Visibility = Visibility.Hidden;
                            lbBackupMsgText.Content = this.FindResource("strBackupNotExist");
                        }
                        break;
                    // Any other status resets to the idle layout: stop panel hidden, bar at 0 and
                    // the message cleared.
                    default:
                        UpdateBackupBtn(false);
                        BtnBackupStop.IsEnabled = true;
                        BackupStatus.Visibility = Visibility.Collapsed;
                        BackupMsg.Visibility = Visibility.Visible;
                        backupStatus_Bar.Visibility = Visibility.Visible;
                        backupStatus_Bar.Value = 0;                      
                        lbBackupMsgText.Visibility = Visibility.Collapsed;
                        lbBackupMsgText.Content = "";
                        break;
                }
            }
        }
        /// <summary>
        /// True shows the stop panel and false collapses it; the button's own enabled state is set
        /// by the callers.
        /// </summary>
        public void UpdateBackupBtn(bool isStart)
        {
            if (isStart)
            {
                BackupStopPanel.Visibility = Visibility.Visible;              
            }
            else
            {   
                BackupStopPanel.Visibility = Visibility.Collapsed;               
            }
        }

        /// <summary>
        /// Returns false without starting if the backup folder denies access, cannot be created, or
        /// no camera matches dvcSN. It returns true once USBCamera.Backup has been called.
        /// </summary>
        private bool BackupStart()
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(global_var.BackupPath);
                // Reading the folder's access rules serves as a permission probe. Only
                // UnauthorizedAccessException stops the start; any other exception is written to
                // the console and execution goes on to the existence check.
                dirInfo.GetAccessControl(AccessControlSections.Access);
            }
            catch (UnauthorizedAccessException)
            {
                // The message has two lines: the not-accessible text, then the access-denied text
                // followed by " : " and the path.
                string message = string.Format("{0}\n{1} : {2}", DockingApp.Resources.Resources.Msg_PathNotAccessibile, DockingApp.Resources.Resources.Msg_AccessDenied, global_var.BackupPath.ToString());
                showFolderError(message);
                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            if (!Directory.Exists(global_var.BackupPath))
            {
                try
                {
                    // If creation fails, the error goes to crash tracking and to Sentry with the
                    // message attached as Info.txt. The user then sees the destination-missing
                    // dialog and an analytics exception event is sent.
                    Directory.CreateDirectory(global_var.BackupPath);
                }
                catch (Exception e)
                {
                    var errorMessage = e.Message;
                    var log = new Microsoft.AppCenter.Crashes.ErrorAttachmentLog[]
                    {
                        Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt")
                    };
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e, null, log);

                    Sentry.SentrySdk.CaptureMessage(e.Message, configureScope =>
                    {
                        configureScope.Level = Sentry.SentryLevel.Warning;
                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                        configureScope.AddAttachment(bytes, "Info.txt",Sentry.AttachmentType.Default);
                    }, Sentry.SentryLevel.Info);

                    showFolderError(DockingApp.Resources.Resources.strBackupNotExist);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.ExcStatus, TrackingClasses_GA4.ExcStatus.PathofBackup + " " + errorMessage } }
                        , TrackingClasses_GA4.EventName.Exception, null);
                    return false;
                }
            }
            // Looks in a snapshot of the camera list for the first entry whose uuid equals the
            // serial.
            USBCamera.DPBInfo myCameraInfo = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);
            if (myCameraInfo != null)
            {
                // Takes the device off the waiting list and clears Backup_Thread's stored entry
                // for it before the new run starts.
                if (global_var.deviceWaitingList.Contains(dvcSN))
                {
                    global_var.deviceWaitingList.Remove(dvcSN);
                }
                BackUpProc.Backup_Thread.RemoveDeviceInfo(dvcSN);
                // The UI is put into Wait and the camera is flagged as backing up before
                // USBCamera.Backup is called.
                UpdateBackupUI = DockingApp.BackUpProc.BackupProcStatus.BackUpProc_Wait;
                myCameraInfo.status.isDoingBackup = true;
                USBCamera.Backup(myCameraInfo);
                BackupStatus.Visibility = Visibility.Collapsed;
                BackupMsg.Visibility = Visibility.Visible;
                BtnBackupStopText.Text = DockingApp.Resources.Resources.strStop ;
                lbBackupMsgText.Visibility = Visibility.Visible;
                lbBackupMsgText.Content = this.FindResource("Msg_LoadingPleaseWait");
                // Clears the file name and count left on screen from an earlier run.
                backFilename.Content = string.Empty;
                backcount.Content = string.Empty;
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.Backup, TrackingClasses_GA4.Setting.Start } }
                        , TrackingClasses_GA4.EventName.Status, myCameraInfo.camera.model);              
                return true;
            }
            else
            {
                // No matching camera: the UI is left as it was and the caller gets false.
                return false;
            }
        }

        /// <summary>
        /// Runs through Dispatcher.Invoke, so the folder checks can call it from any thread. Show
        /// returns at once, and the single confirm button closes the dialog.
        /// </summary>
        private void showFolderError(string message)
        {
            this.Dispatcher.Invoke(() =>
            {
                ModernDialog dialog = new ModernDialog();
                NewTools.MsgDialog d = new NewTools.MsgDialog();
                Button btnConfirm = new Button() { Content = DockingApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
                dialog.Buttons = new[] { btnConfirm };
                d.MsgIcon.Data = Geometry.Parse(global_var.CloseIconData);
                d.MsgIcon.Fill = customBrush.ErrorRedBrush;
                dialog.Title = DockingApp.Resources.Resources.strFail;
                dialog.Content = d;
                dialog.SizeToContent = SizeToContent.WidthAndHeight;
                d.MsgText.Text = message;

                btnConfirm.Click += (ss, ee) =>
                {
                    dialog.Close();
                };
                dialog.Show();
            });
        }
        /// <summary>
        /// Stop2Backup reports through its return value whether the stop request succeeded, and
        /// gives back a status in output.
        /// </summary>
        private void BtnBackupStop_Click(object sender, RoutedEventArgs e)
        {
            USBCamera.DPBInfo myCameraInfo = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);
            if (myCameraInfo != null)
            {
                DockingApp.BackUpProc.BackupProcStatus output;
                if (DockingApp.BackUpProc.Backup_Thread.Stop2Backup(dvcSN, out output))
                {
                    // On success the dialog shows the stopping layout and the camera records the
                    // returned status.
                    UpdateBackupUI = DockingApp.BackUpProc.BackupProcStatus.BackUpProc_WaitStop;
                    myCameraInfo.status.CurrentBackupProcStatus = output;
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_Backup + " Stop", myCameraInfo.camera.model);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                    { { TrackingClasses_GA4.EventParameter.Backup, TrackingClasses_GA4.Setting.Stop } }, TrackingClasses_GA4.EventName.Status, myCameraInfo.camera.model);
                }
                else
                {
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_Backup + " Start", myCameraInfo.camera.model);
                    // When the stop request fails, an exception event is sent to analytics.
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.ExcStatus, TrackingClasses_GA4.ExcStatus.Backup } }
                        , TrackingClasses_GA4.EventName.Exception, myCameraInfo.camera.model);
                }
                isBackupStopClick = true;
                // If the returned status is WaitStop, the frame stays visible so the stopping
                // message can show until a later status arrives. Any other status hides the frame
                // at once.
                if (output != DockingApp.BackUpProc.BackupProcStatus.BackUpProc_WaitStop)
                {
                    ((ModernFrame)this.Parent).Visibility = Visibility.Collapsed;
                }
            }

        }
    }
}

/*
 * Shows whether the selected camera's backup can be stopped and lets the user request the stop.
 * The constructor looks up the camera's uuid in Backup_Thread.macAddressToDeviceInfo. If that
 * entry is already waiting to stop, it shows the stopping text with the ring running and the
 * button hidden; otherwise it asks whether to stop. The click handler calls
 * Backup_Thread.Stop2Backup and, on success, copies the returned status into the device entry and
 * into the camera's dpbInfo before switching to the stopping view. Exceptions in either path are
 * reported to App Center Crashes and to Sentry as warnings, with the message attached as Info.txt.
 */
using DockingApp.BackUpProc;
using DockingApp.Resources;
using static DriveProBody.DPBClass;
using DriveProBody.AlraTia;
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace DockingApp.Pages.DPBTools
{
    /// <summary>
    /// Interaction logic for StopBackup.xaml
    /// </summary>
    public partial class StopBackup : UserControl
    {
        public StopBackup()
        {
            InitializeComponent();
            // A negative selectIndex means no camera is selected, and the control keeps its XAML
            // defaults.
            if (global_var.selectIndex < 0)
            {
                return;
            }

            CameraInfo cameraInfo = global_var.selectCamera.cameraInfo;

            try
            {
                BackUp_DeviceInfo d;
                // With no entry for this uuid, the text, button and ring keep their XAML values.
                if (DockingApp.BackUpProc.Backup_Thread.macAddressToDeviceInfo.TryGetValue(cameraInfo.uuid,out d))
                {
                    if (d.Status == BackupProcStatus.BackUpProc_WaitStop)
                    {
                        BackupWrnMsg.Text = DockingApp.Resources.Resources.strStopping;
                        StopBackupBtn.Visibility = Visibility.Collapsed;
                        ProgressRing.IsActive = true;
                    }
                    else
                    {
                        BackupWrnMsg.Text = DockingApp.Resources.Resources.Msg_Device_Backup_Now + "\r" + DockingApp.Resources.Resources.Msg_BackupStop_Query;
                        StopBackupBtn.Visibility = Visibility.Visible;
                        ProgressRing.IsActive = false;
                    }
                }

            }
            catch (Exception ex)
            {
                // On an exception, fall back to the query view so the stop button stays available.
                BackupWrnMsg.Text = DockingApp.Resources.Resources.Msg_Device_Backup_Now + "\r" + DockingApp.Resources.Resources.Msg_BackupStop_Query;
                StopBackupBtn.Visibility = Visibility.Visible;
                ProgressRing.IsActive = false;

                string errorMessage = $"StopBackup exception.\n{ex.Message}";
                // The same text goes to App Center as a text attachment and to Sentry as UTF-8
                // bytes, while the exception message becomes the Sentry event.
                ErrorAttachmentLog[] attachment = { ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt") };
                Crashes.TrackError(ex, null, attachment);
                SentrySdk.CaptureMessage(ex.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    var attachement = Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(attachement, "Info.txt");
                });
            }
        }

        private void StopBackupBtn_Click(object sender, RoutedEventArgs e)
        {
            if (global_var.selectIndex < 0)
            {
                return;
            }

            // The uuid here comes from USBCamera.selectCamera.dpbInfo.camera, while the
            // constructor reads global_var.selectCamera.cameraInfo.
            USBCamera.DPBInfo dpbInfo = USBCamera.selectCamera.dpbInfo;
            DPBCamera camera = dpbInfo.camera;

            try
            {
                BackUp_DeviceInfo deviceInfo;

                if (Backup_Thread.macAddressToDeviceInfo.TryGetValue(camera.uuid, out deviceInfo))
                {
                    BackupProcStatus currentStatus;
                    // When Stop2Backup returns false nothing changes, so the button stays visible
                    // for another attempt.
                    if (Backup_Thread.Stop2Backup(camera.uuid,out currentStatus))
                    {
                        deviceInfo.Status = currentStatus;
                        BackupWrnMsg.Text = DockingApp.Resources.Resources.strStopping;
                        StopBackupBtn.Visibility = Visibility.Collapsed;
                        ProgressRing.IsActive = true;
                        // Keeps dpbInfo's status in step with the status just stored in the backup
                        // map entry.
                        dpbInfo.status.CurrentBackupProcStatus = currentStatus;
                    }
                }
            }
            catch (Exception ex)
            {
                string errorMessage = $"StopBackupBtn_Click exception.\n{ex.Message}";
                ErrorAttachmentLog[] attachment = { ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt") };
                Crashes.TrackError(ex, null, attachment);
                SentrySdk.CaptureMessage(ex.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    var attachement = Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(attachement, "Info.txt");
                });
            }
        }

    }
}

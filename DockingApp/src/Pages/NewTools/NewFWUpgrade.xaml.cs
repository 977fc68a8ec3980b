/*
 * Shows the selected dock camera's current and latest firmware versions and runs a firmware
 * upgrade or a password-disable flow for it. LayoutUpdate reads global_var.selectCamera and
 * FirmwareManager data to fill the version texts and decide which buttons show. It reruns from the
 * LayoutUpdated event whenever the static bRefresh flag is set and no tool is busy. An upgrade
 * click captures the camera in mDpbInfo, starts a BackgroundWorker that flashes the firmware zip,
 * and blocks on a modal waiting dialog. The completion handler closes that dialog, reports and
 * tracks the result, then clears the busy flags.
 */
using DockingApp.Pages.NewSettings;
using DriveProBody;
using DriveProBody.AlraTia;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DockingApp.Pages.NewTools
{
    public partial class NewFWUpgrade : UserControl
    {
        /// <summary>
        /// Camera captured when an upgrade starts; the worker and its completion handler use this
        /// copy rather than global_var.selectCamera, which UpdateselectCamera may replace.
        /// </summary>
        private Camera mDpbInfo;
        private string curUID = "";
        private const int MaxUpgardeTimeSeconds = 200;
        /// <summary>
        /// Seconds left in the upgrade countdown; with a 1000 ms timer interval it reaches zero
        /// after 200 ticks.
        /// </summary>
        private int mFwUpgradeCounter = MaxUpgardeTimeSeconds;
        private Timer mFwUpgradeCountDownTimer;
        /// <summary>
        /// Modal dialog shown while the worker runs; the completion handler closes it and sets it
        /// to null.
        /// </summary>
        private ModernDialog waitingDialog = new ModernDialog();

        private BackgroundWorker FirmwareUpgradeBackgroundWorker;

        /// <summary>
        /// Static, so all instances share them: bInitial becomes true once any instance is
        /// constructed, and bRefresh asks the next layout pass to reload the view.
        /// </summary>
        private static Boolean bInitial;
        private static Boolean bRefresh;
        public static Boolean Refresh
        {
            set
            {
                // Until an instance exists, value && bInitial is false, so a refresh requested
                // before construction is dropped; afterwards the value is stored as given.
                if (bInitial)
                    bRefresh = value;
                else
                    bRefresh = value && bInitial;
            }
        }
        public NewFWUpgrade()
        {
            InitializeComponent();
            // Stays disabled until LayoutUpdate finds a newer firmware for the selected camera.
            UpgradeBtn.IsEnabled = false;
            initFwUpgradeCountDownTimer();
            initFwBackgroundWorker();
            // From here on, the Refresh setter stores requests instead of dropping them.
            bInitial = true;
        }


        public void LayoutUpdate()
        {
            // With no selected camera or no camera info the method returns without touching any
            // control, so the texts keep their previous values.
            if (global_var.selectCamera != null)
            {
                if (global_var.selectCamera.cameraInfo != null)
                {
                    CameraInfo info = global_var.selectCamera.cameraInfo;
                    int mDPBIndex = (global_var.selectIndex);
                    FirmwareManager.VersionInfo mVersionInfo;
                    // A model missing from the firmware table leaves mVersionInfo null, which
                    // hides the upgrade button and leaves LastestVer unchanged.
                    if (!FirmwareManager.ModelFWDataDic.TryGetValue(info.model, out mVersionInfo))
                    {
                        mVersionInfo = null;
                    }
                    string version = info.version;
                    if (info.isOldDPB10)
                    {
                        version = info.version;
                    }
                    // A version containing an underscore hides the latest-version panel.
                    this.LastestVerPanel.Visibility = version.Contains("_") ? Visibility.Hidden : Visibility.Visible;
                    string[] _ver = version.Split('.');
                        
                    try
                    {
                        
                        // For "1.2.3" the third part parses, so FWVer shows "1.2"; for "1.2.abc"
                        // it does not, so the whole string shows; for "1.2" indexing _ver[2]
                        // throws, the catch below reports it, and FWVer keeps its old text.
                        if (Int32.TryParse(_ver[2], out _))
                        {
                            FWVer.Text = _ver[0] + "." + _ver[1];
                        }
                        else
                        {
                            FWVer.Text = version;
                        }
                    }
                    catch (Exception exc)
                    {
                        
                        {
                            // Reports the raw version together with the exception to both App
                            // Center and Sentry as an attached Info.txt, so the unparsed string
                            // travels with the error.
                            string errorMessage = "FW Version: " + version +"\n" + exc.Message;
                            
                            var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                            Crashes.TrackError(exc, null, attachmentLog);

                            SentrySdk.CaptureMessage(exc.Message, configureScope =>
                            {
                                configureScope.Level = SentryLevel.Warning;
                                var data = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                                configureScope.AddAttachment(data, "Info.txt");
                            }, SentryLevel.Info);
                        }
                    }

                    try
                    {
                        if (mVersionInfo != null)
                        {
                            // Shows only the first two parts, e.g. "2.5.7" becomes "2.5"; a
                            // version with fewer than two parts throws and the catch clears the
                            // text.
                            string[] _ver1 = mVersionInfo.version.Split('.');
                            LastestVer.Text = _ver1[0] + "." + _ver1[1];
                        }
                    }
                    catch (Exception exc)
                    {
                        LastestVer.Text = "";
                        string errorMessage = exc.Message;
                        
                        var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                        Crashes.TrackError(exc, null, attachmentLog);

                        SentrySdk.CaptureMessage(exc.Message, configureScope =>
                        {
                            configureScope.Level = SentryLevel.Warning;
                            var data = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                            configureScope.AddAttachment(data, "Info.txt");
                        }, SentryLevel.Info);
                    }

                    bool bIsUpdate = false;
                    if (mVersionInfo != null)
                    {
                        // Compares the latest version from the table with the device's full
                        // version string, not the shortened text shown in FWVer.
                        bIsUpdate = FirmwareManager.UpdateVersionCompare(mVersionInfo.version, version);
                    }

                    // The upgrade button shows only when a newer firmware is available; the
                    // password button and the tip are hidden on every reload.
                    this.UpgradeBtn.Visibility = bIsUpdate ? Visibility.Visible : Visibility.Hidden;
                    this.UpgradeBtn.IsEnabled = bIsUpdate;
                    this.PWDDisableBtn.Visibility = Visibility.Hidden;
                    this.UpgradeTip.Visibility = Visibility.Hidden;
                    // The What's New button appears only when the release-note data has an entry
                    // for this model.
                    if (FirmwareManager.releaseNoteIniContent.DriveProBody.ContainsKey(info.model))
                        this.BtnWhatNew.Visibility = Visibility.Visible;
                    else
                        this.BtnWhatNew.Visibility = Visibility.Hidden;
                }
            }
        }
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            // LayoutUpdated fires on every layout pass, so the flag is cleared before reloading to
            // run LayoutUpdate once per request; while a tool is busy the request stays pending.
            if (bRefresh && !global_var.isDPBToolBusy)
            {
                bRefresh = false;
                LayoutUpdate();
            }
        }

        private async void UpgradeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Marks the tool busy first, which also holds off layout-driven reloads until the
            // completion handler clears the flag.
            global_var.isDPBToolBusy = true;
            DockingApp.NewTools.Executing = true;
            UpdateStatus.Visibility = Visibility.Visible;
            FWStatus.Visibility = Visibility.Hidden;
            UpgradeBtn.IsEnabled = false;
            UpgradeBtn.Visibility = Visibility.Hidden;


            // The worker reads mDpbInfo, so it must be set before RunWorkerAsync.
            mDpbInfo = global_var.selectCamera;
            // Awaiting returns control to the dispatcher for 100 ms before the worker starts and
            // the modal dialog opens.
            await Task.Delay(100);

            if (!FirmwareUpgradeBackgroundWorker.IsBusy)
            {
                FirmwareUpgradeBackgroundWorker.RunWorkerAsync();
                try
                {
                    // After a completed run waitingDialog is null, so this call throws and the
                    // exception is only written to the console.
                    waitingDialog.Close();
                }
                catch (Exception exc)
                {
                    Console.WriteLine(exc);
                }
                waitingDialog = GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strFwUpdate, GeneralDialog.ResultStatus.Waiting);
                // ShowDialog blocks this handler until the completion handler closes the dialog.
                waitingDialog.ShowDialog();
            }
        }
        private void ShowMesage(bool result)
        {

            // Both branches reset the status area and reload the view; on success the modal result
            // dialog comes before the reset, on failure after it.
            if (result)
            {
                GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strFwUpdate, GeneralDialog.ResultStatus.Success).ShowDialog();
                UpdateStatus.Visibility = Visibility.Hidden;
                FWStatusText.Content = "";
                FWStatus.Visibility = Visibility.Visible;
                LayoutUpdate();
            }
            else
            {
                UpdateStatus.Visibility = Visibility.Hidden;
                FWStatusText.Content = "";
                FWStatus.Visibility = Visibility.Visible;
                GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strFwUpdate, GeneralDialog.ResultStatus.Fail).ShowDialog();
                LayoutUpdate();
            }
        }


        private void BtnWhatNew_Click(object sender, RoutedEventArgs e)
        {
            CameraInfo info = global_var.selectCamera.cameraInfo;
            // Passes the shortened latest version as displayed, e.g. "2.5", not the full version
            // string.
            var dialog = new ModernDialog
            {
                Title = DockingApp.Resources.Resources.strWhatNew,
                Content = new FirmwareInformation(info.model, info.productname, LastestVer.Text),
                SizeToContent = SizeToContent.WidthAndHeight
            };
            var confirmButton = new Button() { Content = DockingApp.Resources.Resources.strConfirm, Style = new System.Windows.Style(typeof(Button), (FindResource("PawButton") as Style)) };
            confirmButton.Click += (ss, ee) =>
            {
                dialog.Close();
            };
            dialog.Buttons = new Button[] { confirmButton };
            dialog.ShowDialog();
        }

        private void initFwBackgroundWorker()
        {
            // Both handlers are wired once here; the completed handler runs on the thread that
            // started the worker, which is the UI thread when started from the click handler.
            FirmwareUpgradeBackgroundWorker = new BackgroundWorker();
            FirmwareUpgradeBackgroundWorker.DoWork += new DoWorkEventHandler(FirmwareUpgradeBackgroundWorker_DoWork);
            FirmwareUpgradeBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(FirmwareUpgradeBackgroundWorker_RunWorkerCompleted);
        }

        private void initFwUpgradeCountDownTimer()
        {
            mFwUpgradeCountDownTimer = new Timer();
            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
            // OnTimedEvent routes its text update through the Dispatcher.
            mFwUpgradeCountDownTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            mFwUpgradeCountDownTimer.Interval = 1000;
        }

        private void runFwUpgradeCountDownTimer()
        {
            // Resets the countdown to 200 before starting and shows the first value at once, since
            // the first tick arrives only after a second.
            mFwUpgradeCounter = MaxUpgardeTimeSeconds;
            mFwUpgradeCountDownTimer.Start();
            FWStatusText.Content = DockingApp.Resources.Resources.strUpgrading + mFwUpgradeCounter.ToString() + " " + DockingApp.Resources.Resources.strSeconds;
        }

        private void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
            mFwUpgradeCounter--;
            if (mFwUpgradeCounter <= 0)
            {
                // Close disposes the timer once the count hits zero; the final text update below
                // still runs.
                mFwUpgradeCountDownTimer.Close();
            }

            Action fwUpgradeAction = () =>
            {
                FWStatusText.Content = DockingApp.Resources.Resources.strUpgrading + mFwUpgradeCounter.ToString() + " " + DockingApp.Resources.Resources.strSeconds;
            };
            this.Dispatcher.BeginInvoke(fwUpgradeAction);
        }

        private void PWDDisableBtn_Click(object sender, RoutedEventArgs e)
        {
            // Set by the forgot-password link and checked after the modal dialog returns to choose
            // the follow-up flow.
            Boolean isClickForgotPwd = false;
            Camera dpbInfo = global_var.selectCamera;

            PasswordEnter PWDEnter = new PasswordEnter();
            var dialogPWDcheck = new ModernDialog
            {
                Title = DockingApp.Resources.Resources.strDisablePwd,
                Content = PWDEnter,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            var btn_OK = new Button() { Content = DockingApp.Resources.Resources.strConfirm, Style = new System.Windows.Style(typeof(Button), (FindResource("PawButton") as Style)) };
            var btn_Cancel = new Button() { Content = DockingApp.Resources.Resources.strCancel, Style = new System.Windows.Style(typeof(Button), (FindResource("PawButton") as Style)) };
            var txt_ForgotPwd = new TextBlock() { Text = DockingApp.Resources.Resources.strForgotPwd, Cursor = System.Windows.Input.Cursors.Hand, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007AFF")) };

            // At the error limit the forgot-password link shows and the entry control is told the
            // limit was reached.
            if (dpbInfo.cameraInfo.passwordErrorCnt >= global_var.passwordErrorMaximumTimes)
            {
                txt_ForgotPwd.Visibility = Visibility.Visible;
                btn_OK.IsEnabled = false;
                PWDEnter.ReachPasswordErrorMaximum();
            }
            else
            {
                txt_ForgotPwd.Visibility = Visibility.Collapsed;
            }

            // OK starts disabled in every case and is enabled only by the length check below.
            btn_OK.IsEnabled = false;
            PWDEnter.PasswordBox.PasswordChanged += (ss, ee) =>
            {
                btn_Cancel.IsEnabled = true;
                // Needs at least 8 characters: a 7-character password keeps OK disabled, an
                // 8-character one enables it.
                if (PWDEnter.PasswordBox.Password.ToString().Length < 8)
                {
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    btn_OK.IsEnabled = true;
                }
            };

            txt_ForgotPwd.MouseLeftButtonUp += (ss, ee) =>
            {
                isClickForgotPwd = true;
                dialogPWDcheck.DialogResult = true ;
                dialogPWDcheck.Close();
            };

            btn_OK.Click += async (ss, ee) =>
            {
                // The link and both buttons are disabled while disableEncrypt is awaited, so none
                // of them can be used mid-call.
                txt_ForgotPwd.IsEnabled = false;
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                if (await PWDEnter.disableEncrypt(dpbInfo))
                {
                    try
                    {
                        // Replaces the global selection with the docking station's current entry
                        // for the same camera.
                        UpdateselectCamera();
                    }
                    catch (Exception exc)
                    {
                        Console.WriteLine(exc);
                    }
                    dialogPWDcheck.DialogResult = true;
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                    {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.DisablePassword }
                    }, TrackingClasses_GA4.EventName.Tools, dpbInfo.cameraInfo.model);
                    dialogPWDcheck.Close();
                }
                else
                {
                    // Shows the link and disables OK when the count read after this attempt equals
                    // the limit.
                    if (dpbInfo.cameraInfo.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                    {
                        txt_ForgotPwd.Visibility = Visibility.Visible;
                        btn_OK.IsEnabled = false;
                    }
                    txt_ForgotPwd.IsEnabled = true;
                    btn_Cancel.IsEnabled = true;

                    // When the entry control reports FinishResult, the dialog closes even though
                    // disabling failed.
                    if(PWDEnter.FinishResult)
                        dialogPWDcheck.Close();
                }
            };
            btn_Cancel.Click += (ss, ee) =>
            {
                dialogPWDcheck.DialogResult = false;
                dialogPWDcheck.Close();
            };

            Grid btnGrid = new Grid();
            btnGrid.Children.Add(txt_ForgotPwd);

            dialogPWDcheck.Buttons = new Button[] { btn_OK , btn_Cancel };
            dialogPWDcheck.Grids = new Grid[] { btnGrid };
            // Modal: the code below runs only after one of the handlers closes the dialog.
            dialogPWDcheck.ShowDialog();


            // The forgot-password flow starts only after the dialog is gone; any other close sets
            // bRefresh directly, bypassing the Refresh setter, and asks the password settings page
            // to refresh too.
            if(isClickForgotPwd)
            {
                ForgotPassword.ForgotPasswordFlow(dpbInfo);
            }
            else
            {
                bRefresh = true;
                NewPwdSettings.Refresh = true;
            }
        }

        private void UpdateselectCamera()
        {
            if (global_var.selectDocking != null && global_var.selectCamera != null)
            {
                // FirstOrDefault yields null when no camera with the same uuid remains, which
                // leaves selectCamera null and makes LayoutUpdate do nothing.
                global_var.selectCamera = global_var.selectDocking.DPBs.FirstOrDefault(x => x.cameraInfo.uuid == global_var.selectCamera.cameraInfo.uuid);
            }
        }

        // Exception in this thread may cause fw update fail
        private void FirmwareUpgradeBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread and touches no controls. Every path sets a Boolean result,
            // because the completion handler casts e.Result when the work did not throw.
            if (!FirmwareManager.IsCompressFileGood(mDpbInfo)) //compressed fw file might be corrupted
            {
                e.Result = false;
                return;
            }
            // A null path means no firmware zip for this model, reported as a failed upgrade.
            string firmwarePath = FirmwareManager.GetFirmwareZipPath(mDpbInfo.cameraInfo.model);
            if (firmwarePath == null)
            {
                e.Result = false;
                return;

            }
            // Blocking call on the worker thread; its Boolean becomes e.Result for the completion
            // handler.
            Boolean result = mDpbInfo.UpgradeFWByZip(firmwarePath);
            e.Result = result;
        }
        private void FirmwareUpgradeBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The short-circuit keeps e.Result from being read when the work threw, since reading
            // Result after an error throws.
            Boolean currentResult = e.Error == null && (Boolean)e.Result;
            if(waitingDialog != null)
            {
                // Closing the waiting dialog lets the pending ShowDialog in UpgradeBtn_Click
                // return.
                waitingDialog.Close();
                waitingDialog = null;
            }
            UpdateselectCamera();
            // ShowMesage opens a modal dialog, so tracking and clearing the busy flags wait until
            // the user dismisses it.
            ShowMesage(currentResult);

            global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
            {
                { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Upgrade }
            }, TrackingClasses_GA4.EventName.Tools, mDpbInfo.cameraInfo.model);

            if(!currentResult)
            {
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>()
                {
                    { TrackingClasses_GA4.EventParameter.ExcTools, TrackingClasses_GA4.ExcTools.Upgrade }
                }, TrackingClasses_GA4.EventName.Exception, mDpbInfo.cameraInfo.model);
            }

            global_var.isDPBToolBusy = false;
            // The flags are cleared last; setting bRefresh reloads the view on the next layout
            // pass now that the tool is idle.
            bRefresh = true;
            DockingApp.NewTools.Executing = false;
        }
    }
}

/*
 * Code-behind for a page whose ModernTabControl holds links to the status, settings, tools, file
 * manager and smart-detection pages. Each selection change is queued to the dispatcher at
 * ApplicationIdle priority. The first one starts a worker that waits three seconds, then applies
 * the starting colours and clears global_var.isDPBToolBusy. Later ones recolour every link by
 * whether its source matches, and send a GA4 view event for the match. Layout passes refresh the
 * captions and keep the tab control disabled while that busy flag is set. Other code can show a
 * cover over the tabs through the static CoverTabControl delegate.
 */
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using Sentry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DockingApp.Content
{
    /// <summary>
    /// Interaction logic for LoremIpsumList.xaml
    /// </summary>
    public partial class LoremIpsumList
    {
        /// <summary>
        /// Last source text handled by UpdateBackUp_ProgressBarUI. It is static, so every instance
        /// shares it through NowSelectedSource, and it stays empty until the first queued selection
        /// has run.
        /// </summary>
        static string nowSelectedSource="";
        /// <summary>
        /// True until the first queued selection runs; that one takes the delayed first-show path
        /// instead of the per-link recolouring, and the flag is never set back.
        /// </summary>
        private bool firstTimeToShow;
        /// <summary>
        /// Set once ListBox_LayoutUpdated has enabled the settings and tools links, so later layout
        /// passes leave their colours alone.
        /// </summary>
        private bool tabLinksEnabled;
        /// <summary>
        /// Maps a link's XAML name to the GA4 page value reported when that link is selected;
        /// UpdateBackUp_ProgressBarUI resolves each name with FindName, so an entry whose name is
        /// not a Link on this page is skipped.
        /// </summary>
        private Dictionary<string, string> dicLinkGA4Key = new Dictionary<string, string>{ { "StatusLink", TrackingClasses_GA4.Value.Status }, 
                                                                                           { "SettingLink", TrackingClasses_GA4.Value.Settings }, 
                                                                                           { "ToolsLink",TrackingClasses_GA4.Value.Tools }, 
                                                                                           { "FileLink", TrackingClasses_GA4.Value.FileManager }, 
                                                                                           { "VideoLink", TrackingClasses_GA4.Value.SmartDetection } };

        public static string NowSelectedSource
        {
            get { return nowSelectedSource; }
        }

        BackgroundWorker lockClonePageBW = new BackgroundWorker();
        /// <summary>
        /// Supplies the first-show delay; its completion handler applies the starting link colours.
        /// </summary>
        BackgroundWorker firstTimeToShowBW = new BackgroundWorker();

        /// <summary>
        /// firstTimeToShow is set before InitializeComponent, then both workers are wired and
        /// ChangeTabCoverState is published through CoverTabControl; since that delegate is static,
        /// each new instance replaces the target it reaches.
        /// </summary>
        public LoremIpsumList()
        {
            firstTimeToShow = true;

            InitializeComponent();
            lockClonePageBW.DoWork += new DoWorkEventHandler(lockClonePageBW_DoWork);
            lockClonePageBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(lockClonePageBW_RunWorkerCompleted);

            firstTimeToShowBW.DoWork += new DoWorkEventHandler(firstTimeToShowBW_DoWork);
            firstTimeToShowBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(firstTimeToShowBW_RunWorkerCompleted);

            LoremIpsumList.CoverTabControl = ChangeTabCoverState;

            //改為移除指向他們的連結
            // VideoLink keeps its named field, so the colour code below still sets it after it
            // leaves the tab list.
            ModernTabControl.Links.Remove(this.VideoLink);
        }
        public delegate void UpdateBackUp_ProgressBarUI_Delegate(string str);
        /// <summary>
        /// Captures the new source as text and queues the real work, so this handler returns at
        /// once and the work runs on the UI thread after pending input and layout.
        /// </summary>
        private void ModernTabControl_SelectedSourceChanged_1(object sender, SourceEventArgs e)
        {
            string strSource = e.Source.ToString();

            //一般一開機不會切換到此頁，若是有使用者repeat開機時，切換本頁torepeat page，需要做相關動作，
            //因此改成用invoke，將對list或其他物件修改改成對開啟視窗的main thread做修改。
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new UpdateBackUp_ProgressBarUI_Delegate(UpdateBackUp_ProgressBarUI), strSource);
        }
        /// <summary>
        /// Points at the latest instance's ChangeTabCoverState: true shows TabControlCover, false
        /// hides it, and it may be called from any thread.
        /// </summary>
        public static Action<bool> CoverTabControl;
        private void UpdateBackUp_ProgressBarUI(string selectSource)
        {
            nowSelectedSource = selectSource;

            //避免每次都切換到file manager頁面，都會需等候背後ui啟動(需要一開始檢查時沒有取得前板資訊，其實他有啟動背後ui)
            //較久時間，造成每次切到檔案頁卡住 的情況。
            if (firstTimeToShow)
            {
                //ui loading about 3 secs
                firstTimeToShow = false;
                // firstTimeToShow is cleared first, so this worker starts only once per instance
                // and RunWorkerAsync is never called while it is busy; the first selection
                // therefore sends no GA4 event.
                firstTimeToShowBW.RunWorkerAsync();
            }
            else
            {
                // The link whose source text equals selectSource gets black text and an #EDEDED
                // tab and reports its mapped value; every other link is dimmed with an empty tab
                // colour. E.g. selecting FileLink's source reports the FileManager value and dims
                // the other four.
                foreach (var linkGA4 in dicLinkGA4Key)
                {
                    if (this.FindName(linkGA4.Key) is Link linkElement)
                    {
                        try
                        {
                            if (linkElement.Source.ToString() == selectSource)
                            {
                                linkElement.DisplayNameColor = "Black";
                                linkElement.TabSelectColor = "#EDEDED";

                                global_var.GA4tracker.trackEventAsync(
                                    new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.Value, linkGA4.Value } },
                                    TrackingClasses_GA4.EventName.View,
                                    null
                                );
                            }
                            else
                            {
                                linkElement.DisplayNameColor = "#ceced2";
                                linkElement.TabSelectColor = "";
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one link is reported and the loop goes on with the
                            // rest.
                            HandleException(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatcher.Invoke lets worker threads call this, blocking them until the cover is
        /// updated; Hidden keeps the cover's layout space, unlike Collapsed.
        /// </summary>
        private void ChangeTabCoverState(Boolean cover)
        {
            if(cover == true)
            {
                this.Dispatcher.Invoke(() =>
                {
                    TabControlCover.Visibility = Visibility.Visible;
                });
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    TabControlCover.Visibility = Visibility.Hidden;
                });
            }
        }
        private void lockClonePageBW_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(3000);
        }




        /// <summary>
        /// BackgroundWorker raises this on the synchronization context captured by RunWorkerAsync,
        /// so when started from the UI thread it may touch ModernTabControl directly.
        /// </summary>
        private void lockClonePageBW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ModernTabControl.IsEnabled = true;
            return;
        }

        private void firstTimeToShowBW_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(3000);
        }

        /// <summary>
        /// Runs on the UI thread after the three-second wait. It sets light text on the links and
        /// gives only StatusLink a tab background, then clears global_var.isDPBToolBusy so the next
        /// layout pass re-enables ModernTabControl.
        /// </summary>
        private void firstTimeToShowBW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                StatusLink.DisplayNameColor = "#";
                SettingLink.DisplayNameColor = "#ededed";
                ToolsLink.DisplayNameColor = "#ededed";
                FileLink.DisplayNameColor = "#ededed";
                VideoLink.DisplayNameColor = "#ededed";

                StatusLink.TabSelectColor = "#ededed";
                SettingLink.TabSelectColor = "";
                ToolsLink.TabSelectColor = "";
                FileLink.TabSelectColor = "";
                VideoLink.TabSelectColor = "";

                //2023/7/3:因此刻ui以啟動，通知背後顯示電量符號。
                global_var.isDPBToolBusy = false;
            }
            catch(Exception ex)
            {
                // An exception from any assignment skips the remaining ones, including the
                // busy-flag reset, and is then reported.
                HandleException(ex);
            }
        }

        /// <summary>
        /// Runs on every layout pass, so each step is guarded. Captions reload only when
        /// global_var.resx_update[0] is set, and the flag is cleared so one request reloads them
        /// once. The settings and tools links are enabled once through tabLinksEnabled. The tab
        /// control's enabled state follows global_var.isDPBToolBusy every time.
        /// </summary>
        private void ListBox_LayoutUpdated(object sender, EventArgs e)
        {
            if (global_var.resx_update[0] == true)
            {
                global_var.resx_update[0] = false;
                StatusLink.DisplayName = DockingApp.Resources.Resources.strStatus;
                SettingLink.DisplayName = DockingApp.Resources.Resources.strSetting;
                ToolsLink.DisplayName = DockingApp.Resources.Resources.strTools;
                FileLink.DisplayName = DockingApp.Resources.Resources.strFileManager;
                VideoLink.DisplayName = DockingApp.Resources.Resources.strSmartDetection;
            }

            var replicatorToolboxInfosForSettingAndToolsPage = DriveProBody.AlraTia.AlraTia.DPD6Ns.ToList();
            var connectedDevice = replicatorToolboxInfosForSettingAndToolsPage.FirstOrDefault(o => o.ConnectedCamerasCount > 0);
            
            if (tabLinksEnabled == false)
            {
                SettingLink.IsEnabled = true;
                ToolsLink.IsEnabled = true;
                SettingLink.DisplayNameColor = "#ededed";
                ToolsLink.DisplayNameColor = "#ededed";
                tabLinksEnabled = true;
            }


            if (global_var.isDPBToolBusy == true)
            {
                ModernTabControl.IsEnabled = false;
            }
            else
            {
                ModernTabControl.IsEnabled = true;
            }
        }

        /// <summary>
        /// Click handler for buttons on the tab cover; the button's XAML name picks which link's
        /// source becomes the selection, and any other sender or name changes nothing.
        /// </summary>
        private void TabControlCover_Click(object sender, RoutedEventArgs e)
        {
            Button senderBtn = sender as Button;

            if (senderBtn != null)
            {
                string senderBtnName = senderBtn.Name;
                switch (senderBtnName)
                {
                    case "StatusBtn":
                        ModernTabControl.SelectedSource = new Uri(StatusLink.Source.ToString(), UriKind.Relative);
                        break;
                    case "SettingBtn":
                        ModernTabControl.SelectedSource = new Uri(SettingLink.Source.ToString(), UriKind.Relative);
                        break;
                    case "ToolsBtn":
                        ModernTabControl.SelectedSource = new Uri(ToolsLink.Source.ToString(), UriKind.Relative);
                        break;
                    case "FileBtn":
                        ModernTabControl.SelectedSource = new Uri(FileLink.Source.ToString(), UriKind.Relative);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sends the exception to App Center Crashes and the message to Sentry at warning level,
        /// each with the message attached as Info.txt.
        /// </summary>
        private static void HandleException(Exception ex)
        {
            // Falls back to fixed text so the attachment is never built from a null message.
            string errorMessage = ex.Message ?? "Unknown error";

            var attachmentLog = Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
            var attachments = new[] { attachmentLog };

            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attachments);
            SentrySdk.CaptureMessage(ex.Message, configureScope =>
            {
                configureScope.Level = SentryLevel.Warning;
                var fileContents = Encoding.UTF8.GetBytes(errorMessage);
                configureScope.AddAttachment(
                    fileContents,
                    "Info.txt",
                    AttachmentType.Default,
                    null
                );
            });
        }
    }
}

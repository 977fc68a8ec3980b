#define _RELEASE_

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;
using Microsoft.Win32;
using Label = System.Windows.Controls.Label;
using MessageBox = System.Windows.MessageBox;
using DataGrid = System.Windows.Controls.DataGrid;
using ComboBox = System.Windows.Controls.ComboBox;

using TSMetaLib;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using DockingApp.Content;
using DockingApp.helpers;
using LibVLCSharp.Shared;

using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.AppCenter.Crashes;
using Sentry;
using DockingApp.Pages.FileManager;
using DockingApp.BackUpProc;
using DockingApp.Pages.Preference;
using Newtonsoft.Json.Linq;

namespace DockingApp.Pages.FileManage
{
    /// <summary>
    /// FileManageLayout.xaml 的互動邏輯
    /// </summary>
    public partial class FileManageLayout : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Drives the progress bar and the map vehicle during playback; showThumbnail and
        /// BtnPlayPauseVideo_Click set its interval to one frame period, or to 1 s when the frame
        /// rate is unknown or the file is audio.
        /// </summary>
        private DispatcherTimer videoPlayTimer;
        /// <summary>
        /// Set to a 1 ms interval in the constructor; when started, its single tick toggles
        /// play/pause and then stops the timer.
        /// </summary>
        private DispatcherTimer stealPlayTimer;
        /// <summary>
        /// Raised by removeRowFocusTimer_Tick just before each row is removed from the selection,
        /// so the next DG_SelectionChanged call consumes the flag and returns without reloading the
        /// preview.
        /// </summary>
        private bool removeRowFocusFlag;
        private long totoalSelectedFilesSize;
        /// <summary>
        /// True while a column-header filter menu is open; it keeps the header's filter icon
        /// visible in DataGridTextColumn_MouseLeave. ContextMenu_Closed clears it.
        /// </summary>
        private bool isContextMenuOpen;
        /// <summary>
        /// Remembers the selected row across grid reloads. AddNewItemsToGD replaces it with the
        /// rebuilt row that has the same FileName, so GetDatabaseWithCondition can find that row
        /// again with IndexOf.
        /// </summary>
        private object previousDG_SelectedItem;
        /// <summary>
        /// The header buttons that opened the type, owner and category menus. ContextMenu_Closed
        /// and ResetBtn_Click hide them when their filter is no longer active, and each stays null
        /// until its menu has been opened once.
        /// </summary>
        private ModernButton typeMdBtn;
        private ModernButton ownerMdBtn;
        private ModernButton categoryMdBtn;
        /// <summary>
        /// Full-size player window created by showVideoOrPhoto; mediaCabinetContent is the content
        /// hosted in it and is reused while MediaCabinetContent.isOpen is true.
        /// </summary>
        private ModernWindow mediaCabinetWnd;
        private MediaCabinetContent mediaCabinetContent;
        /// <summary>
        /// Set when the main window is minimized; on the next change to Normal or Maximized,
        /// Window_StateChanged reloads the preview and clears the flag.
        /// </summary>
        private bool restoreFromMinimized;
        /// <summary>
        /// Written by parseGPSBackgroundWorker_DoWork on a worker thread, then read by
        /// SetGoogleMap, the map click handler and setPositionWithPlayProgress on the UI thread.
        /// </summary>
        private GPS.GPSInfo gpsInfo;
        /// <summary>
        /// True only after a navigation completes successfully; DG_SelectionChanged resets it for
        /// each new row, so map messages and vehicle moves are ignored until the new map page has
        /// loaded.
        /// </summary>
        private bool isWebBrowserLoaded;
        private LibVLCSharp.Shared.LibVLC _libVLC;
        private LibVLCSharp.Shared.MediaPlayer _mediaPlayer;
        private bool isFullScreenPlayVideo;
        /// <summary>
        /// Set by any failed ExportVideo copy, which can run on a pool thread, and read once the
        /// export dialog has closed to choose the result text.
        /// </summary>
        private bool isExportFailed;

        /// <summary>
        /// Write-only switch for requesting a grid reload from any thread. A true value is stored
        /// only after the constructor has set bInitial: before that, true &amp;&amp; false leaves
        /// bRefresh false and the request is dropped. Assigning false always clears a pending
        /// request.
        /// </summary>
        public static bool RefreshUI
        {
            set { bRefresh = value && bInitial; }
        }

        /// <summary>
        /// Must run on the UI thread because it assigns the VideoView's player and binds a slider;
        /// InitializeUserControl marshals it there through Dispatcher.Invoke. Core.Initialize comes
        /// first because it loads the native LibVLC libraries that the LibVLC constructor needs.
        /// </summary>
        private void InitializeVlcPlayer()
        {
            LibVLCSharp.Shared.Core.Initialize();

            _libVLC = new LibVLCSharp.Shared.LibVLC();

            _mediaPlayer = new LibVLCSharp.Shared.MediaPlayer(_libVLC);
            this.vlcPlayer.MediaPlayer = _mediaPlayer;

            // Two-way binding between the slider value and the player's Volume, so dragging the
            // slider changes the volume and a volume set in code moves the slider.
            var binding = new System.Windows.Data.Binding
            {
                Path = new PropertyPath("Volume"),
                Mode = BindingMode.TwoWay,
                Source = this.vlcPlayer.MediaPlayer
            };
            this.videoVolumeSlider.SetBinding(Slider.ValueProperty, binding);

            this.vlcPlayer.MouseDoubleClick += vlcDoubleClick;

            // The video surface stays hidden until showThumbnail or a play action loads a video or
            // audio file.
            this.vlcPlayer.Visibility = Visibility.Hidden;
            this.vlcPlayer.MediaPlayer.Volume = 100;
        }

        /// <summary>
        /// Runs on every Loaded event and is async void, so Loaded does not wait for it and its
        /// exceptions do not reach the caller. A full-size gray BlockGrid with an active progress
        /// ring covers the page until the worker threads finish, and then a dispatcher call hides
        /// it.
        /// </summary>
        private async void InitializeUserControl()
        {
            //first loaded BlockGrid must be visible, and use a ProgressBar to block
            var converter = new BrushConverter();
            // BrushConverter parses the hex color string into a Brush for the blocking overlay.
            var brush = (Brush)converter.ConvertFrom("#C3C3C3");
            BlockGrid.Background = brush;
            BlockGrid.Visibility = Visibility.Visible;
            UserControlProgressRing.IsActive = true;

            // First load only: pruning records and creating the player run in parallel with the
            // runtime check, and a third thread waits for both before it requests the grid reload.
            if (isFirstLoadUserControl)
            {
                // Pruning checks File.Exists for every record, so it runs off the UI thread to
                // keep the overlay responsive.
                Thread deleteDBFilesThread = new Thread(() => {
                    DeleteDBNotExistFiles();
                });
                Thread InitializeThread = new Thread(() => {
                    // The player is created one second after the thread starts, and always through
                    // the dispatcher, because the VideoView is a UI element.
                    Thread.Sleep(1000);
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        InitializeVlcPlayer();
                    }));
                });
                deleteDBFilesThread.Start();
                InitializeThread.Start();
                // Awaited on the UI thread while both worker threads run; it may show the install
                // dialog or start WebView2 before the grid is filled.
                await CheckIfNeedEmbedBrowser();

                // Joins both threads so that RefreshUI is raised only after missing files have
                // been pruned and the player exists. The flag is set from this worker thread and
                // read by UserControl_LayoutUpdated on the UI thread.
                Thread followingThread = new Thread(() =>
                {
                    deleteDBFilesThread.Join();
                    InitializeThread.Join();
                    RefreshUI = true;
                    this.Dispatcher.Invoke(new System.Action(() => {
                        BlockGrid.Visibility = Visibility.Hidden;
                        UserControlProgressRing.IsActive = false;
                    }));
                });
                followingThread.Start();
                // Runs after the browser check has finished, so the date-picker templates are in
                // the visual tree and their watermarks can be found.
                InitializeDatePicker();
                // Later Loaded events skip player creation and the browser check and only prune
                // records and refresh.
                isFirstLoadUserControl = false;
            }
            else
            {
                // Repeat visits only prune missing files and request a reload; the player, browser
                // and date pickers already exist from the first load.
                Thread thread = new Thread(
                    () =>
                    {
                        DeleteDBNotExistFiles();
                        RefreshUI = true;
                        this.Dispatcher.Invoke(new System.Action(() => {
                            BlockGrid.Visibility = Visibility.Hidden;
                            UserControlProgressRing.IsActive = false;
                        }));
                    }
                );
                thread.Start();
            }
        }

        /// <summary>
        /// Compared with LoremIpsumList.NowSelectedSource in Window_StateChanged, so minimize and
        /// restore handling runs only while this page is the one shown.
        /// </summary>
        private string selfpath = @"/FileManage.xaml";
        private Uri playIconUri = new Uri("/Images/FileManager_Play.png", UriKind.Relative);
        private Uri pauseIconUri = new Uri("/Images/FileManager_Pause.png", UriKind.Relative);
        private string playVideoFilePath = "";

        /// <summary>
        /// One-shot recentering timer: SetGoogleMap starts it after adding the route points, and
        /// the tick stops it before calling SetCenter. The interval is set to 2 s in the
        /// constructor.
        /// </summary>
        private DispatcherTimer setCenterTimer = new DispatcherTimer();
        /// <summary>
        /// Defers the deselection of rows whose files are missing until after DG_SelectionChanged
        /// has returned; the index list travels in the timer's Tag.
        /// </summary>
        private DispatcherTimer removeRowFocusTimer = new DispatcherTimer();
        /// <summary>
        /// Latitude and longitude of the first point of the first GPS segment, kept for
        /// setCenterTimerTick.
        /// </summary>
        private object[] mapCenterPosition = new object[2];
        
        /// <summary>
        /// Rows from the last query. showVideoInfo rejects any SelectedIndex that is not below its
        /// Count, which keeps the empty placeholder row out of the details panel.
        /// </summary>
        private List<VideoInfoTable> nowVideoInfoTable = new List<VideoInfoTable>();
        private string nowSelectedFileName = "";
        /// <summary>
        /// When started, its tick restores previousDG_SelectedItem as the selection and stops
        /// itself.
        /// </summary>
        private DispatcherTimer updateDGSelectedIndexTimer = new DispatcherTimer();

        DatabaseStructure DB = new DatabaseStructure();
        /// <summary>
        /// Makes the registry check and WebView2 start-up happen at most once per instance, even
        /// though CheckIfNeedEmbedBrowser runs on each first load.
        /// </summary>
        private bool isFirstTimeCheckVC = true;

        BackgroundWorker parseGPSBackgroundWorker = new BackgroundWorker();
        
        private bool isfirstLoadMap = true;

        /// <summary>
        /// Shared by all instances; each constructor adds another DoWork handler, and every handler
        /// only raises bRefresh.
        /// </summary>
        public static BackgroundWorker refreshDataListViewBackgroundWorker = new BackgroundWorker();

        private bool isFirstLoadUserControl = true;

        private string selectedFileName = "";
        /// <summary>
        /// Starts at 0 with a maximum of 1. WebView2Route_NavigationCompleted releases it and
        /// parseGPSBackgroundWorker_RunWorkerCompleted waits on it for up to 10 s; a Release while
        /// the count is already 1 throws SemaphoreFullException.
        /// </summary>
        private SemaphoreSlim semaphore = new SemaphoreSlim(0, 1);

        /// <summary>
        /// Subscribes to the main window's StateChanged so that minimizing pauses playback and
        /// restoring reloads the preview. bInitial is set after InitializeComponent so that
        /// RefreshUI and UserControl_LayoutUpdated can act from then on.
        /// </summary>
        public FileManageLayout()
        {
            InitializeComponent();
            refreshDataListViewBackgroundWorker.DoWork += refreshDataListViewBackgroundWorker_DoWork;
            videoPlayTimer = new DispatcherTimer();
            stealPlayTimer = new DispatcherTimer();
            removeRowFocusTimer.Tick += removeRowFocusTimer_Tick;
            Application.Current.MainWindow.StateChanged += Window_StateChanged;

            // A 1 ms interval makes the single play/pause toggle happen almost as soon as the
            // timer is started.
            stealPlayTimer.Interval = TimeSpan.FromMilliseconds(1);
            videoPlayTimer.Tick += new EventHandler(videoPlayTimer_Tick);
            stealPlayTimer.Tick += new EventHandler(stealPlayTimer_Tick);
            updateDGSelectedIndexTimer.Tick += updateDGSelectedIndexTimer_Tick;

            // The maximum of 100 matches the volume of 100 that InitializeVlcPlayer gives the
            // player, so the bound slider starts at its right end.
            videoVolumeSlider.Maximum = 100;
            videoVolumeSlider.Value = 100;

            //check if InitializeComponent done
            bInitial = true;

            // Edit, Delete and Export stay hidden until DG_SelectionChanged finds a usable
            // selection.
            this.EditBtn.Visibility = Visibility.Hidden;
            this.parseGPSBackgroundWorker.DoWork += new DoWorkEventHandler(parseGPSBackgroundWorker_DoWork);
            this.parseGPSBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(parseGPSBackgroundWorker_RunWorkerCompleted);

            this.mapHideBtn.ImageLocation = "Images/Video_Inform.png";

            setCenterTimer.Interval = TimeSpan.FromMilliseconds(2000);
            setCenterTimer.Tick += new EventHandler(setCenterTimerTick);

            // Reads the map key once per construction into the public static googlemapKey, which
            // every instance shares.
            googlemapKey = LayoutList.GetGoogleKey();
            this.DeleteBtn.Visibility = Visibility.Hidden;
            this.VideoExportButton.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Sets both pickers' language to global_var.UserLanguage so dates are formatted for the
        /// user. It then replaces the watermark text inside each picker's template; when the
        /// template part cannot be found, the watermark is left unchanged.
        /// </summary>
        private void InitializeDatePicker()
        {
            StartDatePicker.Language = XmlLanguage.GetLanguage(global_var.UserLanguage);
            EndDatePicker.Language = XmlLanguage.GetLanguage(global_var.UserLanguage);

            // GetChildOfType walks the visual tree, so it finds the text box only after the
            // template has been applied.
            var tb = GetChildOfType<DatePickerTextBox>(StartDatePicker);
            if (tb != null && tb.Template.FindName("PART_Watermark", tb) is ContentControl watermark)
                watermark.Content = DockingApp.Resources.Resources.strSelectDate;

            var endtb = GetChildOfType<DatePickerTextBox>(EndDatePicker);
            if (endtb != null && endtb.Template.FindName("PART_Watermark", endtb) is ContentControl endwatermark)
                endwatermark.Content = DockingApp.Resources.Resources.strSelectDate;
        }

        /// <summary>
        /// Starts the browser that hosts the map. When no CoreWebView2 exists yet, an environment
        /// is created with its user data folder in the temp path. Success sets
        /// isSupportJavaScriptApi and reports the runtime version to both trackers. Any exception
        /// clears the flag, shows the message, reports the runtime version and exception, and
        /// returns before InitializeMapElement, so map events are never wired.
        /// </summary>
        public async Task InitializeWebView2(string VCRedistVersion)
        {
            try
            {
                if (MapBrowser.routeWebView2.CoreWebView2 == null)
                {
                    var environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, System.IO.Path.GetTempPath());
                    await MapBrowser.routeWebView2.EnsureCoreWebView2Async(environment);
                }

                string outPutDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                global_var.isSupportJavaScriptApi = true;
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.IniBrowser, TrackingClasses.Action.IniBrowser_Success, VCRedistVersion) ;
                global_var.GA4tracker.trackEventAsync(
                new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.IniStatus, TrackingClasses_GA4.IniStatus.BrowserSucess + " " + VCRedistVersion }
                },
                TrackingClasses_GA4.EventName.Initialize);
            }
            catch (Exception ex)
            {
                global_var.isSupportJavaScriptApi = false;
                // The message box shows the exception text followed by the flag's value, which is
                // "False" at this point.
                MessageBox.Show(ex.Message + global_var.isSupportJavaScriptApi.ToString());
                string eInfo = VCRedistVersion + System.Environment.NewLine + ex.GetType() + System.Environment.NewLine + ex.Message;
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.IniBrowser, TrackingClasses.Action.IniBrowser_Fail, eInfo);
                global_var.GA4tracker.trackEventAsync(
                new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.IniStatus, TrackingClasses_GA4.IniStatus.BrowserFail + " " + eInfo }
                },
                TrackingClasses_GA4.EventName.Exception);
                return;
            }

            // Runs only when the try block did not throw, because the catch block returns.
            InitializeMapElement();
        }
        /// <summary>
        /// Does nothing unless the browser started. It subscribes the navigation and message
        /// handlers and puts the WebView2 into the WinForms host inside MapPanel. C# events allow
        /// duplicates, so each call adds another subscription; BtnFullSize_Click removes one
        /// through deInitialMapElement, and the full-size window's Closed handler adds it back.
        /// </summary>
        public void InitializeMapElement()
        {
            if(global_var.isSupportJavaScriptApi)
            {
                MapBrowser.routeWebView2.NavigationCompleted += WebView2Route_NavigationCompleted;
                MapBrowser.routeWebView2.WebMessageReceived += WebView2Route_WebMessageReceived;
                routeWebViewWinForm.Child = MapBrowser.routeWebView2;

                // Clearing MapPanel first avoids adding an element that is still its child,
                // because a WPF element can have only one parent and Children.Add throws when it
                // already has one.
                MapPanel.Children.Clear();
                MapPanel.Children.Add(routeWebViewWinForm);
                MapPanel.Children.Add(showDescription);
            }
        }

        /// <summary>
        /// Removes one subscription of each map handler, so a WebView2 shared with the full-size
        /// window does not drive this page's map while that window is open.
        /// </summary>
        public void deInitialMapElement()
        {
            MapBrowser.routeWebView2.NavigationCompleted -= WebView2Route_NavigationCompleted;
            MapBrowser.routeWebView2.WebMessageReceived -= WebView2Route_WebMessageReceived;
        }

        /// <summary>
        /// Shows a modal warning with a single confirm button when isSupportJavaScriptApi is false,
        /// owned by this control's window so it stays in front of it.
        /// </summary>
        private void CheckIfSupportJavaScriptApi()
        {
            if(!global_var.isSupportJavaScriptApi)
            {
                DialogText dialogText = new DialogText();
                dialogText.MsgText.Text = DockingApp.Resources.Resources.Msg_Install_HigherIEVersion;
                var dialogError = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strWarning,
                    Content = dialogText,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                var bt_ok = new System.Windows.Controls.Button()
                {
                    Content = DockingApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(System.Windows.Controls.Button), this.FindResource("PawButton") as System.Windows.Style)
                };
                dialogError.Buttons = new System.Windows.Controls.Button[] { bt_ok };
                bt_ok.Click += (ss, ee) =>
                {
                    dialogError.Close();
                };
                dialogError.Owner = Window.GetWindow(this);
                dialogError.ShowDialog();
            }
        }

        /// <summary>
        /// Counts rows that have both a nonempty latitude and a nonempty longitude and returns what
        /// DB.SQLiteCmdResult returns for that query; CheckIfNeedEmbedBrowser uses it to decide
        /// whether the map runtime is needed at all.
        /// </summary>
        private bool CheckIfContainGPSFile()
        {
            string Cmd = string.Format("SELECT COUNT(*) FROM DATA WHERE GPSLatitude != '' AND GPSLongitude != '';");
            return DB.SQLiteCmdResult(global_var.DB_Name, Cmd);
        }
        /// <summary>
        /// Splits a dotted version into up to ten integers in an int[10], with unused slots left at
        /// 0. Trace for "14.38.33130.0": the loop reads 14, 38 and 33130, stops when IndexOf
        /// returns -1, and the last part after the final dot gives 0, so the result is
        /// [14,38,33130,0,0,…]. A string with no dot makes Substring(0,-1) throw, and a non-number
        /// or more than ten parts also throw; each case is caught and gives all zeros.
        /// </summary>
        private int[] caculateVer(string version) {
            // 1.0.0.0
            int[] ver = new int[10];
            int vint = 0 ;
            int n = 0, m = 0;
            m = version.IndexOf(".");
            int i = 0;
            try
            {
                Array.Clear(ver, 0, ver.Length);
                do
                {
                    vint = int.Parse(version.Substring(n, m - n));
                    ver[i] = vint;
                    i++;
                    n = m + 1;
                    m = version.IndexOf(".", m + 1);
                } while (m != -1);

                int lastDot = version.LastIndexOf(".");
                vint = int.Parse(version.Substring(lastDot + 1));
                ver[i] = vint;
            }
            catch 
            {
                // Any failure yields an all-zero array, which UpdateVersionCompare treats as lower
                // than every real version.
                Array.Clear(ver, 0, ver.Length);
            }
            return ver;
        }
        private bool UpdateVersionCompare(string NewVersion, string curVersion)
        {
            int[] newV, curV;
            newV = caculateVer(NewVersion);
            curV = caculateVer(curVersion);

            for (int i = 0; i < newV.Length; i++)
            {
                if (newV[i] > curV[i])
                    return true;
                if (newV[i] < curV[i])
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Scans every subkey under HKLM Installer\Dependencies for a DisplayName containing
        /// "2015-2022 Redistributable" and "x86", and keeps the highest Version found. It returns
        /// VCRedistNotInstall when the key is absent, when nothing matches, or when any exception
        /// occurs during the scan; an exception discards matches that were already found.
        /// </summary>
        private string VCRedistX86InstalledVersion()
        {
            string installedVersion = "";
            string appName = "";
            try
            {
                RegistryKey Uninstallkeys = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies");

                if (Uninstallkeys == null)
                    installedVersion = VCRedistNotInstall;
                else
                {
                    var subkeyNames = Uninstallkeys.GetSubKeyNames();
                    foreach (string s in subkeyNames)
                    {
                        RegistryKey UninstallApp = Uninstallkeys.OpenSubKey(s);

                        appName = (string)UninstallApp.GetValue("DisplayName");
                        if (appName != null &&
                            appName.Contains("2015-2022 Redistributable") == true &&
                            appName.Contains("x86") == true)
                        {
                            string strVersion = (string)UninstallApp.GetValue("Version");
                            if (strVersion != null)
                            {
                                // The first match is taken as is; later matches replace it only
                                // when UpdateVersionCompare says they are strictly newer.
                                if (installedVersion != "")
                                {
                                    if (UpdateVersionCompare(strVersion, installedVersion) == true)
                                        installedVersion = strVersion;
                                }
                                else
                                    installedVersion = strVersion;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                installedVersion = VCRedistNotInstall;
            }

            if (installedVersion == "")
                installedVersion = VCRedistNotInstall;

            return installedVersion;
        }

        /// <summary>
        /// Same scan as the x86 variant, but the DisplayName must contain "x64". The highest
        /// matching Version wins, and VCRedistNotInstall is the result when the key is missing,
        /// nothing matches or anything throws.
        /// </summary>
        private string VCRedistX64InstalledVersion()
        {
            string installedVersion = "";
            string appName = "";
            try
            {
                RegistryKey Uninstallkeys = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies");

                if (Uninstallkeys == null)
                    installedVersion = VCRedistNotInstall;
                else
                {
                    var subkeyNames = Uninstallkeys.GetSubKeyNames();
                    foreach (string s in subkeyNames)
                    {
                        RegistryKey UninstallApp = Uninstallkeys.OpenSubKey(s);

                        appName = (string)UninstallApp.GetValue("DisplayName");
                        if (appName != null &&
                            appName.Contains("2015-2022 Redistributable") == true &&
                            appName.Contains("x64") == true)
                        {
                            string strVersion = (string)UninstallApp.GetValue("Version");
                            if (strVersion != null)
                            {
                                if (installedVersion != "")
                                {
                                    if (UpdateVersionCompare(strVersion, installedVersion) == true)
                                        installedVersion = strVersion;
                                }
                                else
                                    installedVersion = strVersion;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                installedVersion = VCRedistNotInstall;
            }

            if (installedVersion == "")
                installedVersion = VCRedistNotInstall;

            return installedVersion;
        }

        /// <summary>
        /// Returns only the x64 scan result; the x86 scan is not consulted here, so callers see
        /// VCRedistNotInstall whenever no x64 entry matches.
        /// </summary>
        private string VCRedistInstalledVersion()
        {
            string installedVersion = "";

            installedVersion = VCRedistX64InstalledVersion();

            return installedVersion;
        }

        /// <summary>
        /// Shows the install offer through Dispatcher.Invoke, so it can be called from any thread;
        /// the caller blocks until the modal dialog closes. OK runs the bundled installer from a
        /// relative path, waits for it, and checks the registry again: if a version is found,
        /// WebView2 is started with it, otherwise the flag is cleared and a failure dialog appears.
        /// Cancel clears the flag as well.
        /// </summary>
        private void ShowInstallDialog()
        {
            Dispatcher.Invoke(new Action(
                delegate
                {
                    DialogText dialogText = new DialogText();
                    dialogText.MsgText.Text = DockingApp.Resources.Resources.Msg_Install_VCRedistributable;
                    var dialogInfo = new ModernDialog
                    {
                        Title = DockingApp.Resources.Resources.str_info,
                        Content = dialogText,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };
                    var btn_OK = new System.Windows.Controls.Button()
                    {
                        Content = DockingApp.Resources.Resources.strOK,
                        Style = new Style(typeof(System.Windows.Controls.Button), this.FindResource("PawButton") as System.Windows.Style)
                    };

                    var btn_Cancel = new System.Windows.Controls.Button()
                    {
                        Content = DockingApp.Resources.Resources.strCancel,
                        Style = new Style(typeof(System.Windows.Controls.Button), this.FindResource("PawButton") as System.Windows.Style)
                    };

                    dialogInfo.Buttons = new System.Windows.Controls.Button[] { btn_OK, btn_Cancel };
                    btn_OK.Click += async (ss, ee) =>
                    {
                        try
                        {
                            // Both buttons are disabled first so the installer cannot be launched
                            // twice while it runs.
                            btn_OK.IsEnabled = false;
                            btn_Cancel.IsEnabled = false;

                            Process process = new Process();
                            ProcessStartInfo startInfo = new ProcessStartInfo();

                            startInfo.FileName = "VCRedistributable\\vcredist_x64.exe";

                            process.StartInfo = startInfo;
                            process.Start();
                            // WaitForExit blocks the dispatcher thread, so the page does not
                            // repaint until the installer process ends.
                            process.WaitForExit();
                            dialogInfo.Close();

                            // The registry is read again because the installer's exit alone does
                            // not show whether the runtime is now present.
                            string VCVersion = VCRedistInstalledVersion();
                            if (VCVersion == VCRedistNotInstall)
                            {
                                global_var.isSupportJavaScriptApi = false;
                                ShowInstallFailResult();
                            }
                            else
                            {
                                await InitializeWebView2(VCVersion);
                            }
                        }
                        catch (Exception)
                        {
                            global_var.isSupportJavaScriptApi = false;
                            dialogInfo.Close();
                            ShowInstallFailResult();
                        }
                    };

                    btn_Cancel.Click += (ss, ee) =>
                    {
                        global_var.isSupportJavaScriptApi = false;
                        dialogInfo.Close();
                    };
                    dialogInfo.Owner = Window.GetWindow(this);
                    dialogInfo.ShowDialog();
                }
                ));
        }

        /// <summary>
        /// Modal error dialog with one OK button; it is shown after an install attempt that left no
        /// runtime or threw.
        /// </summary>
        private void ShowInstallFailResult()
        {
            DialogText dialogText = new DialogText();
            dialogText.MsgText.Text = DockingApp.Resources.Resources.strFail;
            var dialogResult = new ModernDialog
            {
                Title = DockingApp.Resources.Resources.strError,
                Content = dialogText,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            var btnOK = new System.Windows.Controls.Button()
            {
                Content = DockingApp.Resources.Resources.strOK,
                Style = new Style(typeof(System.Windows.Controls.Button), this.FindResource("PawButton") as System.Windows.Style)
            };
            dialogResult.Buttons = new System.Windows.Controls.Button[] { btnOK };
            btnOK.Click += (ss, ee) =>
            {
                dialogResult.Close();
            };

            dialogResult.ShowDialog();
        }

        /// <summary>
        /// Prompts only when at least one record has GPS coordinates, because only the map needs
        /// the runtime. The check runs at most once per instance through isFirstTimeCheckVC.
        /// Without the runtime, map support is switched off and the install dialog is offered;
        /// otherwise WebView2 is started with the version found. When no record has GPS,
        /// isSupportJavaScriptApi keeps whatever value it had.
        /// </summary>
        private async Task CheckIfNeedEmbedBrowser()
        {
            if (CheckIfContainGPSFile())   //只有包含GPS信息的檔案時才提示
            {
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_ContainGPSFile);
                global_var.GA4tracker.trackEventAsync(
                        new System.Collections.Generic.Dictionary<string, object>()
                           {
                        { TrackingClasses_GA4.EventParameter.IniStatus, TrackingClasses_GA4.IniStatus.ContainGPSFile },
                           },
                        TrackingClasses_GA4.EventName.Initialize);

                if (isFirstTimeCheckVC)
                {
                    isFirstTimeCheckVC = false;
                    string VCVersion = VCRedistInstalledVersion();

                    if (VCVersion == VCRedistNotInstall)
                    {
                        global_var.isSupportJavaScriptApi = false;
                        ShowInstallDialog();
                    }
                    else
                    {
                        await InitializeWebView2(VCVersion);
                    }
                }
            }
        }

        /// <summary>
        /// InitializeUserControl is async void and is not awaited, so the icons and control width
        /// are set at once while loading continues in the background.
        /// </summary>
        private void FileManageLayout_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeUserControl();
            BtnPlayPauseVideo.IconData = this.FindResource("VideoPlay") as Geometry;
            BtnVideoVolume.IconData = this.FindResource("VideoVolume") as Geometry;
            BtnFullSize.IconData = this.FindResource("FullScreen") as Geometry;
            BtnFullSizeExit.IconData = this.FindResource("FullScreenExit") as Geometry;
            // Makes the playback controls as wide as the player border, and
            // UserControl_SizeChanged keeps them equal afterwards.
            VideoPlayControlGrid.Width = PlayerBorder.Width;
        }

        /// <summary>
        /// One-shot recenter: stopping the timer first keeps it from firing again every two
        /// seconds, and then the map is centered on mapCenterPosition.
        /// </summary>
        private void setCenterTimerTick(object sender, EventArgs e)
        {
            try
            {
                setCenterTimer.Stop();
                MapBrowser.WebViewRoute.SetCenter(mapCenterPosition);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Pauses playback and clears the three filter flags and every check mark, so menus reopen
        /// unchecked on the next visit. The condition strings in global_var are kept here;
        /// ResetBtn_Click is the handler that empties them.
        /// </summary>
        private void FileManageLayout_Unloaded(object sender, RoutedEventArgs e)
        {
            if (vlcPlayer != null && vlcPlayer.MediaPlayer != null && vlcPlayer.MediaPlayer.IsPlaying)
                vlcPlayer.MediaPlayer.Pause();

            global_var.isImageVideoQuery = false;
            global_var.isCategoryQuery = false;
            global_var.isOwnerQuery = false;

            for (int i = 0; i < global_var.totalFileTypeQueryItemList.Count; i++)
                global_var.totalFileTypeQueryItemList[i].IsChecked = false;
            for (int i = 0; i < global_var.totalCategoryQueryItemList.Count; i++)
                global_var.totalCategoryQueryItemList[i].IsChecked = false;
            for (int i = 0; i < global_var.totalOwnerQueryItemList.Count; i++)
                global_var.totalOwnerQueryItemList[i].IsChecked = false;
        }

        /// <summary>
        /// Cleans a coordinate pair. Each value that fails float.TryParse or parses to exactly 0
        /// becomes empty; otherwise the original text is kept. It returns true when at least one
        /// side is nonempty, and otherwise empties both. Example: ("25.03", "0") gives strLat
        /// "25.03", strLng "" and true; ("abc", "") gives two empty strings and false.
        /// </summary>
        private bool checkCurrentGPSDataValid(string srcLat, string srcLng, ref string strLat, ref string strLng)
        {
            try
            {
                float lat;
                if (float.TryParse(srcLat, out lat))
                    strLat = lat == 0f ? string.Empty : srcLat;
                else
                    strLat = string.Empty;

                float lng;
                if (float.TryParse(srcLng, out lng))
                    strLng = lng == 0f ? string.Empty : srcLng;
                else
                    strLng = string.Empty;

                if (!string.IsNullOrEmpty(strLat) || !string.IsNullOrEmpty(strLng))
                    return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            strLat = string.Empty;
            strLng = string.Empty;
            return false;
        }

        /// <summary>
        /// async void handler, also called directly with null arguments by removeRowFocusTimer_Tick
        /// and MapOnOff_Click. The grid is disabled while the preview loads, and DoEvents lets that
        /// disabled state render before the slow work. The branches handle a suppressed event, a
        /// return from the full-size window, no selection, several rows and a single row.
        /// </summary>
        private async void DG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cleared for every change, so map messages and vehicle moves from the previous row's
            // page are ignored until the new page finishes loading.
            isWebBrowserLoaded = false;
            DG.IsEnabled = false;
            DoEvents();

            // Consumes one suppression raised by removeRowFocusTimer_Tick and leaves the preview
            // as it is.
            if (removeRowFocusFlag)
            {
                removeRowFocusFlag = false;
                DG.IsEnabled = true;
                return;
            }

            // Set by the full-size window's Closed handler just before it reselects the row that
            // was playing, so that reselection does not reload the preview; Window_StateChanged
            // reloads it on restore and then clears the flag.
            if (MediaCabinetContent.isMediaCabinetContentCloseClick)
            {
                DG.IsEnabled = true;
                return;
            }

            // With no selection, the details, preview image and action buttons are cleared or
            // hidden and the border turns black.
            if (DG.SelectedIndex < 0)
            {
                clearVideoInfo();
                EditBtn.Visibility = Visibility.Hidden;
                PlayerBorder.Background = System.Windows.Media.Brushes.Black;
                imageViewer.Source = null;
                EditPanel.Visibility = Visibility.Hidden;
                DeleteBtn.Visibility = Visibility.Hidden;
                VideoExportButton.Visibility = Visibility.Hidden;
                DG.IsEnabled = true;
            }
            else if (DG.SelectedItems.Count > 1)
            {
                DeleteBtn.Visibility = Visibility.Visible;
                VideoExportButton.Visibility = Visibility.Visible;
                totoalSelectedFilesSize = 0;

                int index = 0;
                List<int> deselectIndexList = new List<int>();
                // index counts positions within SelectedItems, not within DG.Items, and
                // removeRowFocusTimer_Tick removes rows by these positions.
                foreach (VideoInfoTable videoInfo in DG.SelectedItems)
                {
                    if (!File.Exists(videoInfo.URL))
                        deselectIndexList.Add(index);
                    index++;
                }

                // Deselection runs on a 5 ms timer, so the selection changes after this handler
                // has returned instead of from inside it.
                if (deselectIndexList.Count != 0)
                {
                    removeRowFocusTimer.Interval = TimeSpan.FromMilliseconds(5);
                    removeRowFocusTimer.Tag = deselectIndexList;
                    removeRowFocusTimer.Start();
                }
                else
                {
                    // When every selected file exists, the preview, map and edit panel are hidden
                    // and playback is paused.
                    clearVideoInfo();
                    PlayerBorder.Background = System.Windows.Media.Brushes.Black;
                    vlcPlayer.Visibility = Visibility.Hidden;
                    CanvasBlock.Visibility = Visibility.Hidden;
                    imageViewer.Visibility = Visibility.Hidden;
                    PhotoControl.Visibility = Visibility.Hidden;
                    VideoPlayControl.Visibility = Visibility.Hidden;
                    MapGrid.Visibility = Visibility.Collapsed;
                    videoPlayTimer.Stop();
                    vlcPlayer.MediaPlayer.Pause();
                    EditPanel.Visibility = Visibility.Hidden;
                }
                DG.IsEnabled = true;
                return;
            }
            else
            {
                EditBtn.Visibility = Visibility.Visible;
                PlayerBorder.Background = null;
                imageViewer.Source = null;

                // Yields to the dispatcher for 200 ms before showThumbnail, which blocks the UI
                // thread while the player starts.
                await Task.Delay(200);

                // False means the file was missing, could not be played or has an unknown type;
                // Delete and Export are hidden for that row.
                if (!showThumbnail())
                {
                    DG.IsEnabled = true;
                    DeleteBtn.Visibility = Visibility.Hidden;
                    VideoExportButton.Visibility = Visibility.Hidden;
                }
                else
                {
                    DeleteBtn.Visibility = Visibility.Visible;
                    VideoExportButton.Visibility = Visibility.Visible;

                    VideoInfoTable selectedItem = DG.SelectedItem as VideoInfoTable;
                    string latitude = string.Empty;
                    string longitude = string.Empty;
                    // Only a row that has usable coordinates is marked SupportGPS; the map is
                    // drawn only when the browser is available, and otherwise it stays collapsed.
                    if (checkCurrentGPSDataValid(selectedItem.GPSLatitude, selectedItem.GPSLongitude, ref latitude, ref longitude))
                    {
                        selectedItem.SupportGPS = true;
                        if (global_var.isSupportJavaScriptApi)
                        {
                            showGPS();
                            isshowgps = true;
                            isContainGps = true;
                        }
                        else
                        {
                            isshowgps = false;
                            isContainGps = true;
                            MapGrid.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        isshowgps = false;
                        isContainGps = false;
                        MapGrid.Visibility = Visibility.Collapsed;
                    }

                    // Without a map, the details and edit panel show, with a map button offered
                    // when GPS exists and the browser works; with a map, the map and the
                    // description replace the edit panel.
                    if (!isshowgps)
                    {
                        EditPanel.Visibility = Visibility.Visible;
                        this.mapShowBtn.Visibility = Visibility.Hidden;
                        MapPanel.Visibility = Visibility.Hidden;
                        if (global_var.isSupportJavaScriptApi && isContainGps)
                            this.mapShowBtn.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        EditPanel.Visibility = Visibility.Hidden;
                        this.mapShowBtn.Visibility = Visibility.Hidden;
                        showDescription.Visibility = Visibility.Visible;
                        MapPanel.Visibility = Visibility.Visible;
                    }

                    // Spins the dispatcher until the GPS worker is no longer busy, so the grid is
                    // not re-enabled while a parse for this row is still running.
                    while (parseGPSBackgroundWorker.IsBusy)
                        DoEvents();

                    // Remembered so the next GetDatabaseWithCondition can reselect this row after
                    // reloading.
                    previousDG_SelectedItem = DG.SelectedItem;
                    DG.IsEnabled = true;
                }
            }

            Console.WriteLine("DG.SelectedIndex = {0}", DG.SelectedIndex);
            Console.WriteLine("Previous select index = {0}", previousDG_SelectedItem);
        }

        //remove database records whose file no longer exists
        private void DeleteDBNotExistFiles()
        {
            // Runs on worker threads from InitializeUserControl and RefreshBtn_Click. Every record
            // whose URL is nonempty and no longer exists on disk is removed; records with an empty
            // URL are kept.
            List<VideoInfoTable> VideoInfoMembers = DatabaseMethod.getVideoInfoMembers();

            foreach (var member in VideoInfoMembers)
            {
                if (string.IsNullOrEmpty(member.URL))
                    continue;
                if (!File.Exists(member.URL))
                {
                    DatabaseMethod.removeFile(member.URL);
                }
            }
        }

        #region file info operation

        /// <summary>
        /// Reloads every row for the date range and keyword. An empty result gets one blank
        /// placeholder row, with hit testing and grid lines turned off so it cannot be clicked.
        /// Otherwise the rows are rebuilt, the previously selected row is found again by reference,
        /// and the first row is selected when it cannot be found. Setting SelectedIndex raises
        /// SelectionChanged and so reloads the preview.
        /// </summary>
        private void GetDatabaseWithCondition()
        {
            DG.Items.Clear();
            nowVideoInfoTable = DatabaseMethod.getVideoInfoMembersToListWithConditions(StartDatePicker.SelectedDate, EndDatePicker.SelectedDate, keyWordSearch.Text);
            if (nowVideoInfoTable.Count == 0)
            {
                previousDG_SelectedItem = null;

                Style style = new System.Windows.Style();
                style.TargetType = typeof(DataGridRow);
                style.Setters.Add(new Setter(UIElement.IsHitTestVisibleProperty, false));
                DG.RowStyle = style;
                DG.GridLinesVisibility = DataGridGridLinesVisibility.None;

                // The placeholder is an empty VideoInfoTable; showVideoInfo ignores it because
                // index 0 is not below a Count of 0.
                VideoInfoTable newItem = new VideoInfoTable();
                DG.Items.Add(newItem);
            }
            else
            {
                Style style = new System.Windows.Style();
                style.TargetType = typeof(DataGridRow);
                Trigger trig = new Trigger() { Property = DataGridRow.IsSelectedProperty, Value = true };
                trig.Setters.Add(new Setter(DataGridRow.BackgroundProperty, (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFEAEAEA"))));
                style.Triggers.Add(trig);
                style.Setters.Add(new Setter(UIElement.IsHitTestVisibleProperty, true));
                DG.RowStyle = style;
                DG.GridLinesVisibility = DataGridGridLinesVisibility.Horizontal;

                //add items to DG
                foreach (VideoInfoTable videoInfo in nowVideoInfoTable)
                    AddNewItemsToGD(videoInfo);

                // IndexOf returns -1 when the row is gone, and the next check then falls back to
                // row 0.
                if (previousDG_SelectedItem != null)
                    DG.SelectedIndex = DG.Items.IndexOf(previousDG_SelectedItem as VideoInfoTable);

                if (DG.SelectedIndex < 0)
                    DG.SelectedIndex = 0;
            }
        }       

        /// <summary>
        /// Same reload as the parameterless version, but it does not restore the selection itself;
        /// it returns the index of the row whose FileName equals needFileName, or -1 when the
        /// result is empty or nothing matches. With duplicate names the last match wins, because
        /// ret is overwritten. Example: with the names [a, b, c] and needFileName "b", it returns
        /// 1, and EditBtn_Click assigns that value to SelectedIndex.
        /// </summary>
        private int GetDatabaseWithCondition(string needFileName)
        {
            DG.Items.Clear();
            nowVideoInfoTable = DatabaseMethod.getVideoInfoMembersToListWithConditions(StartDatePicker.SelectedDate, EndDatePicker.SelectedDate, keyWordSearch.Text);
            if (nowVideoInfoTable.Count == 0)
            {
                previousDG_SelectedItem = null;

                Style style = new System.Windows.Style();
                style.TargetType = typeof(DataGridRow);
                style.Setters.Add(new Setter(UIElement.IsHitTestVisibleProperty, false));
                DG.RowStyle = style;
                DG.GridLinesVisibility = DataGridGridLinesVisibility.None;

                VideoInfoTable newItem = new VideoInfoTable();
                DG.Items.Add(newItem);
                return (-1);
            }
            else
            {
                Style style = new System.Windows.Style();
                style.TargetType = typeof(DataGridRow);
                Trigger trig = new Trigger() { Property = DataGridRow.IsSelectedProperty, Value = true };
                trig.Setters.Add(new Setter(DataGridRow.BackgroundProperty, (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFEAEAEA"))));
                style.Triggers.Add(trig);
                style.Setters.Add(new Setter(UIElement.IsHitTestVisibleProperty, true));
                DG.RowStyle = style;
                DG.GridLinesVisibility = DataGridGridLinesVisibility.Horizontal;

                //add items to DG
                int idx = 0, ret = -1;
                foreach (VideoInfoTable videoInfo in nowVideoInfoTable)
                {
                    AddNewItemsToGD(videoInfo);
                    if (videoInfo.FileName == needFileName)
                        ret = idx;
                    ++idx;
                }
                return ret;
            }
        }

        /// <summary>
        /// Builds a new display row instead of adding the query object. Coordinates are replaced by
        /// their cleaned values, so zero or unparsable ones become empty, and SHA2 is upper-cased.
        /// Type is chosen by testing the upper-cased full path for MOV, then JPG, then MP4, and
        /// otherwise defaults to WAV; for example "C:\clip.mp4" matches only MP4. If anything
        /// throws, for example on a null SHA2, the row is left out and the exception is reported.
        /// </summary>
        private void AddNewItemsToGD(VideoInfoTable item)
        {
            try
            {
                string latitude = string.Empty;
                string longitude = string.Empty;
                bool hasGPSData = checkCurrentGPSDataValid(item.GPSLatitude, item.GPSLongitude, ref latitude, ref longitude);

                string TypeImagePath = "WAV";
                if (item.URL.ToString().ToUpper().Contains("MOV"))
                    TypeImagePath = "MOV";
                else if (item.URL.ToString().ToUpper().Contains("JPG"))
                    TypeImagePath = "JPG";
                else if (item.URL.ToString().ToUpper().Contains("MP4"))
                    TypeImagePath = "MP4";

                VideoInfoTable addVideoInfo = new VideoInfoTable
                {
                    FileName = item.FileName,
                    Type = TypeImagePath,
                    UploadDate = item.UploadDate,
                    CreateDate = item.CreateDate,
                    Camera = item.Camera,
                    AgentID = item.AgentID,
                    GPSLatitude = latitude,
                    GPSLongitude = longitude,
                    SHA2 = item.SHA2.ToUpper(),
                    Category = item.Category,
                    Retention = item.Retention,
                    Description = item.Description,
                    URL = item.URL,
                    SupportGPS = hasGPSData
                };
                // Swaps the remembered selection for the new object with the same FileName,
                // because the old object is no longer in DG.Items after Clear.
                if (previousDG_SelectedItem != null && (previousDG_SelectedItem as VideoInfoTable).FileName == item.FileName)
                    previousDG_SelectedItem = addVideoInfo;

                DG.Items.Add(addVideoInfo);
            }
            catch (Exception chkex)
            {
                HandleException(chkex);
            }
        }
        #endregion

        #region keyboard event
        /// <summary>
        /// Reloads with the current dates and keyword, then records the search in both trackers.
        /// </summary>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            GetDatabaseWithCondition();
            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Search);
            global_var.GA4tracker.trackEventAsync(
                 new System.Collections.Generic.Dictionary<string, object>()
                    {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Search },
                    },
                 TrackingClasses_GA4.EventName.FileManagerLayout);
        }
        #endregion

        /// <summary>
        /// Loads the preview for the selected row and returns true when something is shown. A
        /// missing file brings up a warning, its record is removed and the grid is reloaded, which
        /// raises another selection change. A photo shows a shell thumbnail. A video is started,
        /// waited for, and paused on its first frame. Audio is started and keeps playing. Any other
        /// extension shows "Error type" and returns false.
        /// </summary>
        private bool showThumbnail()
        {
            string extentionName = "";
            VideoInfoTable rowVideoInfo = null;

            BtnFullSize.Visibility = Visibility.Visible;

            rowVideoInfo = (VideoInfoTable)DG.SelectedItem;
            if (rowVideoInfo == null)
                return false;

            selectedFileName = rowVideoInfo.FileName;

            // The upper-cased extension is compared with the extension constants in global_var.
            extentionName = System.IO.Path.GetExtension(rowVideoInfo.URL).ToUpper();

            playVideoFilePath = rowVideoInfo.URL;
            imageViewer.Source = null;
            showVideoInfo();
            videoPlayTimer.Stop();

            if (!File.Exists(playVideoFilePath))
            {
                DialogText dialogText = new DialogText();
                dialogText.MsgText.Text = DockingApp.Resources.Resources.Msg_FileDeleted;
                var dialogWarning = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strWarning,
                    Content = dialogText,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                var bt_ok = new System.Windows.Controls.Button()
                {
                    Content = DockingApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(System.Windows.Controls.Button), this.FindResource("PawButton") as System.Windows.Style)
                };
                dialogWarning.Buttons = new System.Windows.Controls.Button[] { bt_ok };
                bt_ok.Click += (ss, ee) =>
                {
                    dialogWarning.Close();
                };
                dialogWarning.ShowDialog();
                DatabaseMethod.removeFile(playVideoFilePath);
                GetDatabaseWithCondition();
                return false;
            }
            else if (extentionName == global_var.PHOTO_EXTENSION)
            {
                // Stops audio or video that is still loaded so it does not keep playing behind the
                // photo.
                if (vlcPlayer.MediaPlayer.State == VLCState.Playing || vlcPlayer.MediaPlayer.State == VLCState.Ended)
                {
                    vlcPlayer.MediaPlayer.Stop();
                }
                VideoPlayControl.Visibility = Visibility.Hidden;
                AudioImageGrid.Visibility = Visibility.Hidden;
                PhotoControl.Visibility = Visibility.Visible;

                BitmapSource thumbnail = null;
                // The Windows shell supplies the image through ShellFile, taking its extra-large
                // thumbnail rather than decoding the full photo.
                thumbnail = ShellFile.FromFilePath(playVideoFilePath).Thumbnail.ExtraLargeBitmapSource;
                imageViewer.Source = thumbnail;
                imageViewer.Visibility = Visibility.Visible;

                vlcPlayer.Visibility = Visibility.Hidden;
                CanvasBlock.Visibility = Visibility.Hidden;
                PlayerBorder.Background = System.Windows.Media.Brushes.Transparent;

                return true;
            }
            else if (extentionName == global_var.VIDEO_EXTENSION || extentionName == global_var.VIDEO_MP4_EXTENSION)
            {
                try
                {
                    PhotoControl.Visibility = Visibility.Hidden;
                    AudioImageGrid.Visibility = Visibility.Hidden;
                    VideoPlayControl.Visibility = Visibility.Visible;
                    CanvasBlock.Visibility = Visibility.Collapsed;
                    PlayerBorder.Background = System.Windows.Media.Brushes.Black;

                    vlcPlayer.MediaPlayer.Stop();

                    using (var media = new Media(_libVLC, playVideoFilePath, FromType.FromPath))
                    {
                        vlcPlayer.MediaPlayer.Play(media);
                    }

                    // Polls on the UI thread with two 50 ms sleeps per pass while wait grows by
                    // only 50, so the limit of wait > 1000 is reached after about 21 passes,
                    // roughly 2.1 s of real time, before the file is reported as broken.
                    var wait = 0;
                    while (this.vlcPlayer.MediaPlayer.State != VLCState.Playing)
                    {
                        Thread.Sleep(50);
                        if (this.vlcPlayer.MediaPlayer.State == VLCState.Error || wait > 1000)
                        {
                            MessageBox.Show(DockingApp.Resources.Resources.Msg_FileBroken);
                            vlcPlayer.MediaPlayer.Stop();
                            return false;
                        }

                        Thread.Sleep(50);
                        wait += 50;
                    }

                    // Normally the video is paused at position 0, so the first frame shows while
                    // Length and Fps are known. When returning from the full-size window, that
                    // window's saved position, volume and play state in global_var are applied
                    // instead.
                    if (!MediaCabinetContent.isMediaCabinetContentCloseClick)
                    {
                        this.vlcPlayer.MediaPlayer.Pause();
                        this.vlcPlayer.MediaPlayer.Position = 0;
                    }
                    else
                    {
                        vlcPlayer.MediaPlayer.Position = global_var.vlcPosition;
                        videoVolumeSlider.Value = global_var.vlcVolume;
                       
                        if (global_var.vlcState == VLCState.Playing)
                        {
                            this.BtnPlayPauseVideo.IconData = (Geometry)this.FindResource("VideoPause");
                            vlcPlayer.MediaPlayer.Play();
                        }
                        else if (global_var.vlcState == VLCState.Paused)
                        {
                            this.BtnPlayPauseVideo.IconData = (Geometry)this.FindResource("VideoPlay");
                            vlcPlayer.MediaPlayer.Pause();
                        }
                        else if (global_var.vlcState == VLCState.Stopped)
                        {
                            this.BtnPlayPauseVideo.IconData = (Geometry)this.FindResource("VideoPlay");
                            vlcPlayer.MediaPlayer.Stop();
                        }
                    }

                    // Rebuilds the length in milliseconds from its parts. Example: Length 83500
                    // gives 0 h, 1 min, 23 s and 500 ms, that is 60000 + 23000 + 500 = 83500.
                    // Whole days are not counted, so the value equals Length only for files
                    // shorter than a day.
                    TimeSpan videoTime = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                    this.videoTimeProgressBar.Maximum = videoTime.Hours * 60 * 60 * 1000 + videoTime.Minutes * 60 * 1000 + videoTime.Seconds * 1000 + videoTime.Milliseconds;
                    this.videoTimeProgressBar.Value = 0;
                    // One tick per frame: 30 fps gives 1000/30 ≈ 33.3 ms. Fps is 0 when unknown,
                    // and 1 s is used instead of dividing by zero.
                    if (vlcPlayer.MediaPlayer.Fps != 0)
                        videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000 / vlcPlayer.MediaPlayer.Fps);
                    else
                        videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000);
                    videoPlayTimer.Start();

                    vlcPlayer.Visibility = Visibility.Visible;
                    CanvasBlock.Visibility = Visibility.Visible;
                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    HandleException(ex);

                    return false;
                }
            }
            else if (extentionName == global_var.WAVE_EXTENSION)
            {
                BtnFullSize.Visibility = Visibility.Collapsed;
                PhotoControl.Visibility = Visibility.Hidden;
                AudioImageGrid.Visibility = Visibility.Visible;

                imageViewer.Source = null;
                imageViewer.Visibility = Visibility.Collapsed;

                PlayerBorder.Background = System.Windows.Media.Brushes.Black;

                try
                {
                    vlcPlayer.MediaPlayer.Stop();
                    VideoPlayControl.Visibility = Visibility.Visible;

                    this.BtnPlayPauseVideo.IconData = (Geometry)this.FindResource("VideoPlay");

                    this.videoTimeProgressBar.Value = 0;

                    using (var media = new Media(_libVLC, playVideoFilePath, FromType.FromPath))
                    {
                        vlcPlayer.MediaPlayer.Play(media);
                    }

                    // Audio polls with a single 50 ms sleep per pass, so it gives up after about
                    // 1.05 s.
                    var wait = 0;
                    while (this.vlcPlayer.MediaPlayer.State != VLCState.Playing)
                    {
                        if (this.vlcPlayer.MediaPlayer.State == VLCState.Error || wait > 1000)
                        {
                            MessageBox.Show(DockingApp.Resources.Resources.Msg_FileBroken);
                            vlcPlayer.MediaPlayer.Stop();
                            return false;
                        }

                        Thread.Sleep(50);
                        wait += 50;
                    }

                    vlcPlayer.Visibility = Visibility.Visible;
                    CanvasBlock.Visibility = Visibility.Visible;

                    this.BtnPlayPauseVideo.IconData = (Geometry)this.FindResource("VideoPause");

                    TimeSpan videoTime = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                    this.videoTimeProgressBar.Maximum = videoTime.Hours * 60 * 60 * 1000 + videoTime.Minutes * 60 * 1000 + videoTime.Seconds * 1000 + videoTime.Milliseconds;

                    this.videoTimeProgressBar.Value = 0;
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000);
                    videoPlayTimer.Start();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    HandleException(ex);
                }
                // Returns true even when the try block threw, so a failed audio load still leaves
                // Delete and Export visible.
                return true;
            }
            MessageBox.Show("Error type");
            return false;
        }

        /// <summary>
        /// Called when a row has no usable coordinates. TSMetaData parses the file on the UI
        /// thread. If a latitude is found, both coordinates are written into the row object, and an
        /// UPDATE runs on a pool thread under Backup_Thread.lockerForSqliteCmd, the lock the backup
        /// code also takes for its commands. Every value is passed through SqlEscape.
        /// </summary>
        private async void updateMetaData(VideoInfoTable videoInfo)
        {
            TSMetaData TSmetaData = new TSMetaData();
            TSmetaData.ParseMetaData(videoInfo.URL);
            if(!string.IsNullOrEmpty(TSmetaData.GPSLatitude))
            {
                videoInfo.GPSLatitude = TSmetaData.GPSLatitude;
                videoInfo.GPSLongitude = TSmetaData.GPSLongitude;

                await Task.Factory.StartNew(() =>
                {
                    lock (Backup_Thread.lockerForSqliteCmd)
                    {
                        string insertCmd = string.Format("UPDATE DATA SET GPSLatitude = '{0}' , GPSLongitude = '{1}' WHERE URL = '{2}';",
                        SqlEscape(TSmetaData.GPSLatitude), SqlEscape(TSmetaData.GPSLongitude), SqlEscape(videoInfo.URL));
                        DB.SQLiteCmdExecution(global_var.DB_Name, insertCmd);
                    }
                });
            }            
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside its SQL string literal: "O'Neil"
        /// becomes "O''Neil". A null value is returned unchanged, and string.Format renders it as
        /// empty.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Fills the details panel from the selected row, but only when SelectedIndex is inside the
        /// last query's result. Valid coordinates are shown joined with " ,", so ("25.0", "121.5")
        /// displays "25.0 ,121.5". A row with no usable coordinates shows "No GPS Data" and
        /// triggers metadata extraction, and the new values appear the next time the row is shown.
        /// </summary>
        private void showVideoInfo()
        {
            int idx = DG.SelectedIndex;
            if (idx >= nowVideoInfoTable.Count || idx < 0)
                return;
            VideoInfoTable selectRow = DG.SelectedItem as VideoInfoTable;
            // Substring(0, Length) returns the whole file name.
            videoInfo_fileName.Text = selectRow.FileName.Substring(0, selectRow.FileName.Length);
            videoInfo_createDate.Text = selectRow.CreateDate.ToString();
            videoInfo_uploadDate.Text = selectRow.UploadDate.ToString();
            videoInfo_camera.Text = selectRow.Camera;
            videoInfo_agentID.Text = selectRow.AgentID;
            string latitude = string.Empty;
            string longitude = string.Empty;

            if (!checkCurrentGPSDataValid(selectRow.GPSLatitude, selectRow.GPSLongitude, ref latitude, ref longitude))
            {
                videoInfo_location.Text = "No GPS Data";
                updateMetaData(selectRow);
            }
            else
                videoInfo_location.Text = string.Join(" ,", new string[] { latitude, longitude });
            videoInfo_category.Text = selectRow.Category;
            videoInfo_retention.Text = selectRow.Retention;

            DescTextBox.Text = selectRow.Description;
        }
        private void clearVideoInfo()
        {
            videoInfo_fileName.Text = "";
            videoInfo_createDate.Text = "";
            videoInfo_uploadDate.Text = "";
            videoInfo_camera.Text = "";
            videoInfo_agentID.Text = "";
            videoInfo_location.Text = "";
            videoInfo_category.Text = "";
            videoInfo_retention.Text = "";

            DescTextBox.Text = "";
        }
        #region timer tick, mouse eventhanders

        /// <summary>
        /// Stops itself first because it is meant to fire once. Positions are removed from the
        /// highest to the lowest so that earlier positions stay valid: for [0, 2], 2 is removed
        /// before 0. When one row is left and the border is not null, that row is selected by index
        /// and previewed through a direct call; otherwise the preview and playback are cleared.
        /// </summary>
        private void removeRowFocusTimer_Tick(object sender, EventArgs e)
        {
            removeRowFocusTimer.Stop();
            DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
            removeRowFocusTimer.Stop();

            List<int> deselectIndexList = (List<int>)dispatcherTimer.Tag;

            for (int i = deselectIndexList.Count - 1; i >= 0; --i)
            {
                // Raised before every removal, because each removal raises a SelectionChanged that
                // DG_SelectionChanged must ignore.
                removeRowFocusFlag = true;
                DG.SelectedItems.RemoveAt(deselectIndexList[i]);
            }

            if (DG.SelectedItems.Count == 1)
            {
                if (PlayerBorder.Background != null)//first loaded
                {
                    DG.SelectedIndex = DG.Items.IndexOf(DG.SelectedItems[0]);
                    DG_SelectionChanged(null, null);
                }
            }
            else
            {
                clearVideoInfo();
                PlayerBorder.Background = System.Windows.Media.Brushes.Black;

                vlcPlayer.Visibility = Visibility.Hidden;
                CanvasBlock.Visibility = Visibility.Hidden;

                imageViewer.Visibility = Visibility.Hidden;
                PhotoControl.Visibility = Visibility.Hidden;
                VideoPlayControl.Visibility = Visibility.Hidden;
                MapGrid.Visibility = Visibility.Collapsed;

                videoPlayTimer.Stop();
                vlcPlayer.MediaPlayer.Stop();

                this.EditPanel.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// One-shot tick that restores the remembered row as the selection.
        /// </summary>
        private void updateDGSelectedIndexTimer_Tick(object sender, EventArgs e)
        {
            DG.SelectedItem = previousDG_SelectedItem;
            updateDGSelectedIndexTimer.Stop();
        }
        private void stealPlayTimer_Tick(object sender, EventArgs e)
        {
            BtnPlayPauseVideo_Click(null, null);
            stealPlayTimer.Stop();
        }
        /// <summary>
        /// Runs once per frame while playing. On Stopped or Ended the file is loaded again and
        /// given up to about 1 s to start; an ended file is paused back at 0, and the timer stops.
        /// Otherwise the bar follows the player: Position 0.25 with a Maximum of 83500 sets the
        /// value to 20875, and the map vehicle moves to match.
        /// </summary>
        private void videoPlayTimer_Tick(object sender, EventArgs e)
        {
            if (vlcPlayer.MediaPlayer.State == VLCState.Stopped || vlcPlayer.MediaPlayer.State == VLCState.Ended)
            {
                bool isEnded = vlcPlayer.MediaPlayer.State == VLCState.Ended;

                this.BtnPlayPauseVideo.IconData = (Geometry)this.FindResource("VideoPlay");
                this.videoTimeProgressBar.Value = 0;
                videoPlayTimer.Stop();

                using (var media = new Media(_libVLC, playVideoFilePath, FromType.FromPath))
                {
                    vlcPlayer.MediaPlayer.Play(media);
                }

                int wait = 0;
                while (this.vlcPlayer.MediaPlayer.State != VLCState.Playing)
                {
                    if (wait > 1000)
                        break;
                    Thread.Sleep(50);
                    wait += 50;
                }

                if (isEnded)
                {
                    this.vlcPlayer.MediaPlayer.Pause();
                    this.vlcPlayer.MediaPlayer.Position = 0;
                }

                // Here the maximum is Length in milliseconds directly, which equals the
                // parts-based sum used elsewhere for files shorter than a day.
                this.videoTimeProgressBar.Maximum = vlcPlayer.MediaPlayer.Length;
                this.videoTimeProgressBar.Value = 0;
                if(vlcPlayer.MediaPlayer.Fps != 0)
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000 / vlcPlayer.MediaPlayer.Fps);
                else
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000);

                this.vlcPlayer.MediaPlayer.Pause();                
                videoPlayTimer.Stop();
            }

            this.videoTimeProgressBar.Value = vlcPlayer.MediaPlayer.Position * this.videoTimeProgressBar.Maximum;
            setPositionWithPlayProgress();
        }
        #endregion

        /// <summary>
        /// Three-way toggle based on the player's state. Playing pauses. Paused resumes, shows the
        /// video surface for video and audio files, and restarts the timer. Stopped or Ended loads
        /// the file again, waits up to about 1 s, and sets the bar and timer as showThumbnail does,
        /// returning silently on error or timeout. Any other state, such as Opening or Buffering,
        /// does nothing.
        /// </summary>
        private void BtnPlayPauseVideo_Click(object sender, EventArgs e)
        {
            if (this.vlcPlayer.MediaPlayer.State == VLCState.Playing)
            {
                this.BtnPlayPauseVideo.IconData = (Geometry)this.FindResource("VideoPlay");
                this.vlcPlayer.MediaPlayer.Pause();
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Pause);
                global_var.GA4tracker.trackEventAsync(
                new System.Collections.Generic.Dictionary<string, object>()
                   {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Pause },
                   },
                TrackingClasses_GA4.EventName.FileManagerLayout);
            }
            else if (this.vlcPlayer.MediaPlayer.State == VLCState.Paused)
            {
                string extentionName = Path.GetExtension(playVideoFilePath).ToUpper();
                if (extentionName == global_var.VIDEO_EXTENSION || extentionName == global_var.VIDEO_MP4_EXTENSION || extentionName == global_var.WAVE_EXTENSION)
                {
                    imageViewer.Visibility = Visibility.Hidden;

                    vlcPlayer.Visibility = Visibility.Visible;
                    CanvasBlock.Visibility = Visibility.Visible;
                }
                this.BtnPlayPauseVideo.IconData = (Geometry)this.FindResource("VideoPause");
                this.vlcPlayer.MediaPlayer.Play();
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Play);
                global_var.GA4tracker.trackEventAsync(
                 new System.Collections.Generic.Dictionary<string, object>()
                    {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Play },
                    },
                 TrackingClasses_GA4.EventName.FileManagerLayout);
                                
                if (!videoPlayTimer.IsEnabled)
                    videoPlayTimer.Start();
            }
            else if (this.vlcPlayer.MediaPlayer.State == VLCState.Stopped || this.vlcPlayer.MediaPlayer.State == VLCState.Ended)
            {
                using (var media = new Media(_libVLC, playVideoFilePath, FromType.FromPath))
                {
                    vlcPlayer.MediaPlayer.Play(media);
                }

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Play);
                global_var.GA4tracker.trackEventAsync(
                 new System.Collections.Generic.Dictionary<string, object>()
                    {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Play },
                    },
                 TrackingClasses_GA4.EventName.FileManagerLayout);

                var loop = 0;
                while (this.vlcPlayer.MediaPlayer.State != VLCState.Playing)
                {
                    if (this.vlcPlayer.MediaPlayer.State == VLCState.Error || loop > 1000)
                    {
                        vlcPlayer.MediaPlayer.Stop();
                        return;
                    }
                    Thread.Sleep(50);
                    loop += 50;
                }

                imageViewer.Visibility = Visibility.Hidden;
                vlcPlayer.Visibility = Visibility.Visible;
                CanvasBlock.Visibility = Visibility.Visible;

                this.BtnPlayPauseVideo.IconData = (Geometry)this.FindResource("VideoPause");

                TimeSpan videoTime = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                this.videoTimeProgressBar.Maximum = videoTime.Hours * 60 * 60 * 1000 + videoTime.Minutes * 60 * 1000 + videoTime.Seconds * 1000 + videoTime.Milliseconds;

                this.videoTimeProgressBar.Value = 0;

                if (vlcPlayer.MediaPlayer.Fps != 0)
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000 / vlcPlayer.MediaPlayer.Fps);
                else
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000);

                if (!videoPlayTimer.IsEnabled)
                    videoPlayTimer.Start();
            }
        }


        /// <summary>
        /// Maps the click's x position to a seek. Example: a bar 400 px wide with a Maximum of
        /// 83500, clicked at x = 100, gets the value 20875; the ratio 0.25 becomes the player
        /// position, and the map vehicle follows.
        /// </summary>
        private void ProgressBar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            double barWidth = videoTimeProgressBar.ActualWidth;
            double barMaximum = videoTimeProgressBar.Maximum;
            this.videoTimeProgressBar.Value = barMaximum * e.GetPosition(this.videoTimeProgressBar).X / barWidth;
            double ratio = this.videoTimeProgressBar.Value / barMaximum;
            this.vlcPlayer.MediaPlayer.Position = (float)ratio;
            setPositionWithPlayProgress();
        }

        /// <summary>
        /// Same mapping while the left button is held, applied only while the pointer is between 0
        /// and the bar's Width.
        /// </summary>
        private void ProgressBar_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.GetPosition(this.videoTimeProgressBar).X >= 0 && e.GetPosition(this.videoTimeProgressBar).X <= this.videoTimeProgressBar.Width)
                {
                    double barWidth = videoTimeProgressBar.ActualWidth;
                    double barMaximum = videoTimeProgressBar.Maximum;
                    this.videoTimeProgressBar.Value = barMaximum * e.GetPosition(this.videoTimeProgressBar).X / barWidth;
                    double ratio = this.videoTimeProgressBar.Value / barMaximum;
                    this.vlcPlayer.MediaPlayer.Position = (float)ratio;
                    setPositionWithPlayProgress();
                }
            }
        }
        private void VideoVolumeSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Sets the volume from the click position: x = 30 on a 60 px slider with a Maximum of 100
        /// gives 50, and the two-way binding passes that value to the player's Volume.
        /// </summary>
        private void VideoVolumeSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            videoVolumeSlider.Visibility = Visibility.Visible;
            videoVolumeSlider.Value = (Math.Abs(e.GetPosition(this.videoVolumeSlider).X) / this.videoVolumeSlider.Width) * this.videoVolumeSlider.Maximum;
        }

        /// <summary>
        /// While dragging inside the slider, volume follows the pointer with the same |x| / Width ×
        /// Maximum mapping.
        /// </summary>
        private void VideoVolumeSlider_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.GetPosition(this.videoVolumeSlider).X >= 0 && e.GetPosition(this.videoVolumeSlider).X <= this.videoVolumeSlider.Width)
                {
                    videoVolumeSlider.Visibility = Visibility.Visible;
                    videoVolumeSlider.Value = Math.Abs((e.GetPosition(this.videoVolumeSlider).X) / this.videoVolumeSlider.Width) * this.videoVolumeSlider.Maximum;
                }
            }
        }

        private void VideoVolumeSlider_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Only reveals the volume slider; the volume itself changes through the slider's binding.
        /// </summary>
        private void BtnVideoVolume_Click(object sender, EventArgs e)
        {
            videoVolumeSlider.Visibility = Visibility.Visible;
        }

        private void BtnVideoVolume_Move(object sender, EventArgs e)
        {   
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Runs on a pool thread and sets bRefresh directly, without the bInitial check that
        /// RefreshUI applies.
        /// </summary>
        private void refreshDataListViewBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bRefresh = true;
        }

        #region UI get element
        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of type T. Each
        /// child is tested before its own subtree, and siblings are visited in order. It returns
        /// null for a null root or when no match exists.
        /// </summary>
        private T GetChildOfType<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null) return null;

            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }
        #endregion UI get element

        /// <summary>
        /// Where the UI thread picks up a reload requested from background threads: LayoutUpdated
        /// fires after every layout pass, so a request waits until the next pass. bRefresh is
        /// cleared before reloading because the reload changes the layout and fires this event
        /// again. The same handler applies a language change signalled by the Preference page.
        /// </summary>
        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
            if (bRefresh && bInitial)
            {
                bRefresh = false;
                GetDatabaseWithCondition();
                UpdateUI();
            }
            if (Preference.Preference.isLangChangedForFileManage)
            {
                Preference.Preference.isLangChangedForFileManage = false;

                // Changing Language alone does not reformat the text that is already shown, so
                // each picker's date is set to null and back to force a redraw. An empty picker
                // gets today's date and then null, which redraws it and leaves it empty.
                StartDatePicker.Language = XmlLanguage.GetLanguage(global_var.UserLanguage);
                EndDatePicker.Language = XmlLanguage.GetLanguage(global_var.UserLanguage);
                //When update lang, need to reset datepicker
                if (StartDatePicker.Text != "")
                {
                    var tmp = StartDatePicker.SelectedDate;
                    StartDatePicker.SelectedDate = null;
                    StartDatePicker.SelectedDate = tmp;
                }
                else
                {
                    StartDatePicker.SelectedDate = DateTime.Today;
                    StartDatePicker.SelectedDate = null;
                }
                if (EndDatePicker.Text != "")
                {
                    var tmp = EndDatePicker.SelectedDate;
                    EndDatePicker.SelectedDate = null;
                    EndDatePicker.SelectedDate = tmp;
                }
                else
                {
                    EndDatePicker.SelectedDate = DateTime.Today;
                    EndDatePicker.SelectedDate = null;
                }

                // The watermark inside the new template gets the localized prompt again.
                var tb = GetChildOfType<DatePickerTextBox>(StartDatePicker);
                if (tb != null && tb.Template.FindName("PART_Watermark", tb) is ContentControl watermark)
                    watermark.Content = DockingApp.Resources.Resources.strSelectDate;

                var endtb = GetChildOfType<DatePickerTextBox>(EndDatePicker);
                if (endtb != null && endtb.Template.FindName("PART_Watermark", endtb) is ContentControl endwatermark)
                    endwatermark.Content = DockingApp.Resources.Resources.strSelectDate;
            }
        }

        /// <summary>
        /// Resets the panels after a reload or an edit: playback controls and the retention and
        /// category combo boxes are hidden. The edit panel shows only when a row is selected and
        /// bEditAll is true. The grid and search panel are re-enabled, undoing what EditBtn_Click
        /// disabled.
        /// </summary>
        private void UpdateUI()
        {
            try
            {
                VideoPlayControl.Visibility = Visibility.Hidden;
                RetentionComboBox.Visibility = Visibility.Collapsed;
                CategoryComboBox.Visibility = Visibility.Collapsed;

                if (DG.SelectedIndex < 0)
                {
                    imageViewer.Source = null;

                    EditPanel.Visibility = Visibility.Hidden;
                    vlcPlayer.Visibility = Visibility.Hidden;
                    CanvasBlock.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (bEditAll == true)
                    {
                        this.EditPanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.EditPanel.Visibility = Visibility.Hidden;
                    }
                }

                DG.IsEnabled = true;
                SearchPanel.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the edit dialog for the selected row. The owner and category lists come from
        /// DatabaseMethod and are preselected to the row's values, and the existing description is
        /// shown only if nonempty. The "VideoDescription" entry in EnableList decides whether the
        /// new-note box appears; when the key is absent, its XAML visibility is kept. The grid and
        /// search are disabled while the dialog is open.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            if (DG.SelectedIndex == -1)
            {
                return;
            }
            nowSelectedFileName = (DG.SelectedItem as VideoInfoTable).FileName;

            var dialog = new ModernDialog();
            var content = new ModifyVideoInfo();

            content.fileName.Text = nowSelectedFileName;

            bool needDescription = false;

            this.setOwnerComboBoxWithDB(content.OwnerComboBox);
            this.setCategoryComboBoxWithDB(content.CategoryComboBox);
            //已有descrption
            content.DescTextBox.Text = (DG.SelectedItem as VideoInfoTable).Description;
            if (content.DescTextBox.Text != string.Empty)
                content.DescTextBox.Visibility = Visibility.Visible;

            if (global_var.EnableList.TryGetValue("VideoDescription", out needDescription))
            {
                if (needDescription)
                {
                    content.VideoDescription.Visibility = Visibility.Visible;
                }
                else
                    content.VideoDescription.Visibility = Visibility.Collapsed;
            }
            

            var btn_OK = new System.Windows.Controls.Button()
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(System.Windows.Controls.Button), this.FindResource("PawButton") as System.Windows.Style)
            };

            var btn_Cancel = new System.Windows.Controls.Button()
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(System.Windows.Controls.Button), this.FindResource("PawButton") as System.Windows.Style)
            };

            dialog.Buttons = new System.Windows.Controls.Button[] { btn_OK, btn_Cancel };

            dialog.Title = DockingApp.Resources.Resources.str_Edit;
            dialog.Content = content;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;

            btn_Cancel.Click += (ss, ee) =>
            {
                dialog.DialogResult = false;
                dialog.Close();
            };

            btn_OK.Click += (ss, ee) =>
            {
                // SaveBtn_Click receives the dialog content as its sender, because it reads the
                // edited values from that ModifyVideoInfo.
                SaveBtn_Click(content, ee);
                dialog.DialogResult = true;
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Edit);
                global_var.GA4tracker.trackEventAsync(
                new System.Collections.Generic.Dictionary<string, object>()
                   {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Edit },
                   },
                TrackingClasses_GA4.EventName.FileManagerLayout);
                dialog.Close();
            };

            DG.IsEnabled = false;
            SearchPanel.IsEnabled = false;


            // After OK, the grid reloads and the edited row is found by file name; the result is
            // -1 when it is no longer listed, which clears the selection. After Cancel, the
            // preview is simply loaded again.
            if (dialog.ShowDialog() == true)
            {
                UpdateUI();
                EditBtn.Visibility = Visibility.Visible;
                int selectedIndex = GetDatabaseWithCondition(nowSelectedFileName);
                DG.SelectedIndex = selectedIndex;

            }
            else
            {
                UpdateUI();
                EditBtn.Visibility = Visibility.Visible;
                showThumbnail();
            }

            // Runs on both paths so the details panel shows the row's current values.
            showVideoInfo();
        }

        /// <summary>
        /// Switches between the map and the details panel and then flips isshowgps. When the map is
        /// requested but the browser is unavailable, the install dialog runs synchronously through
        /// Dispatcher.Invoke, the selection is redrawn if support is now on, and the method returns
        /// before the flip. The else branch is taken when the map is already showing or the row has
        /// no GPS.
        /// </summary>
        private void MapOnOff_Click(object sender, EventArgs e)
        {
            if (!isshowgps && isContainGps)
            {
                if(!global_var.isSupportJavaScriptApi)
                {
                    ShowInstallDialog();
                    if (global_var.isSupportJavaScriptApi)
                        DG_SelectionChanged(null, null);
                    return;
                }
                MapPanel.Visibility = Visibility.Visible;
                EditPanel.Visibility = Visibility.Collapsed;
                showDescription.Visibility = Visibility.Visible;
                this.mapShowBtn.Visibility = Visibility.Collapsed;

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_ShowMap);
                global_var.GA4tracker.trackEventAsync(
                 new System.Collections.Generic.Dictionary<string, object>()
                    {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.ShowMap },
                    },
                 TrackingClasses_GA4.EventName.FileManagerLayout);
            }
            else
            {
                MapPanel.Visibility = Visibility.Collapsed;
                EditPanel.Visibility = Visibility.Visible;
                this.mapShowBtn.Visibility = Visibility.Visible;
                showDescription.Visibility = Visibility.Collapsed;

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_HideMap);
                global_var.GA4tracker.trackEventAsync(
                 new System.Collections.Generic.Dictionary<string, object>()
                    {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.HideMap },
                    },
                 TrackingClasses_GA4.EventName.FileManagerLayout);
            }
            isshowgps = !isshowgps;
        }

        //設定Category ItemSource
        private void setCategoryComboBoxWithDB(System.Windows.Controls.ComboBox comboBox)
        {
            // Fills the box with the category list and preselects the row's category; if that
            // value is not in the list, nothing ends up selected.
            List<string> categoryVariable = DatabaseMethod.getCategory();

            comboBox.Items.Clear();
            foreach (var item in categoryVariable)
            {
                comboBox.Items.Add(item);
            }
            comboBox.SelectedItem = (DG.SelectedItem as VideoInfoTable).Category;//設定初使值
        }

        //設定Owner ItemSource
        private void setOwnerComboBoxWithDB(System.Windows.Controls.ComboBox comboBox)
        {
            // Same as the category version, using the owner list and the row's AgentID.
            List<string> OwnerVariable = DatabaseMethod.getOwner();

            comboBox.Items.Clear();
            foreach (var item in OwnerVariable)
            {
                comboBox.Items.Add(item);
            }
            comboBox.SelectedItem = (DG.SelectedItem as VideoInfoTable).AgentID;//設定初使值
        }

        /// <summary>
        /// Takes the edit dialog content as sender. A box with no selection saves an empty string.
        /// A nonempty new note is appended to the existing description as "[local time as
        /// yyyy-MM-dd HH:mm:ss] note" plus a newline, so "n1\n" with the note "n2" becomes
        /// "n1\n[time] n2\n". The original row and the new values go to
        /// DatabaseMethod.editVideoInfoMember.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            ModifyVideoInfo editContent = (ModifyVideoInfo)sender;

            string newCategory = "";
            string newOwner = "";
            if (editContent.CategoryComboBox.SelectedValue == null)
                newCategory = "";
            else
                newCategory = editContent.CategoryComboBox.SelectedValue.ToString();

            var ori = (DG.SelectedItem as VideoInfoTable);

            if (editContent.OwnerComboBox.SelectedValue == null)
                newOwner = "";
            else
                newOwner = editContent.OwnerComboBox.SelectedValue.ToString();

            string newInformation = editContent.DescTextBox.Text;
            if (editContent.VideoDescription.Text.ToString() != string.Empty)
            {
                newInformation = newInformation + "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] "
                    + editContent.VideoDescription.Text.ToString() + "\n";
            }
            DatabaseMethod.editVideoInfoMember(ori, newCategory, newOwner, newInformation);
        }



        /// <summary>
        /// Keeps the player at 16:9. When PlayerGrid is relatively wide (width × 9/16 &gt; height),
        /// the size follows VideoViewer's height: a height of 360 gives 640 × 360. Otherwise it
        /// follows the width: 640 gives 640 × 360. The playback controls take the same width.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (PlayerGrid.ActualWidth / 16 * 9 > PlayerGrid.ActualHeight) /// 寬度比較窄
            {
                PlayerBorder.Height = (VideoViewer.ActualHeight / 9) * 9;
                PlayerBorder.Width = (VideoViewer.ActualHeight / 9) * 16;
                VideoPlayControlGrid.Width = (VideoViewer.ActualHeight / 9) * 16;
            }
            else if (PlayerGrid.ActualWidth / 16 * 9 < PlayerGrid.ActualHeight) ///高度比較窄
            {
                PlayerBorder.Height = (VideoViewer.ActualWidth / 16) * 9;
                PlayerBorder.Width = (VideoViewer.ActualWidth / 16) * 16;
                VideoPlayControlGrid.Width = (VideoViewer.ActualWidth / 16) * 16;
            }
            else
            {
                PlayerBorder.Height = (VideoViewer.ActualHeight / 9) * 9;
                PlayerBorder.Width = (VideoViewer.ActualHeight / 9) * 16;
                VideoPlayControlGrid.Width = (VideoViewer.ActualHeight / 9) * 16;
            }
        }
        /// <summary>
        /// Clears dates, keyword, filter flags, condition strings and check marks, and hides the
        /// header filter buttons. bRefresh is set so the next layout pass reloads without filters.
        /// ResetBtn is disabled last, after the change handlers raised by clearing the dates and
        /// keyword have run.
        /// </summary>
        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            StartDatePicker.SelectedDate = null;
            EndDatePicker.SelectedDate = null;

            keyWordSearch.Text = string.Empty;

            global_var.isCategoryQuery = false;
            global_var.isOwnerQuery = false;
            global_var.isImageVideoQuery = false;

            global_var.categoryQueryCondition = "";
            global_var.ownerQueryCondition = "";
            global_var.imageVideoQueryCondition = "";

            for (int i = 0; i < global_var.totalCategoryQueryItemList.Count; i++)
                global_var.totalCategoryQueryItemList[i].IsChecked = false;
            for (int i = 0; i < global_var.totalOwnerQueryItemList.Count; i++)
                global_var.totalOwnerQueryItemList[i].IsChecked = false;
            for (int i = 0; i < global_var.totalFileTypeQueryItemList.Count; i++)
                global_var.totalFileTypeQueryItemList[i].IsChecked = false;

            if (typeMdBtn != null)
            {
                typeMdBtn.Visibility = Visibility.Hidden;
            }
            if (ownerMdBtn != null)
            {
                ownerMdBtn.Visibility = Visibility.Hidden;
            }
            if (categoryMdBtn != null)
            {
                categoryMdBtn.Visibility = Visibility.Hidden;
            }
            ResetBtn.IsEnabled = false;

            bRefresh = true;
            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Reset);
            global_var.GA4tracker.trackEventAsync(
             new System.Collections.Generic.Dictionary<string, object>()
                {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Reset },
                },
             TrackingClasses_GA4.EventName.FileManagerLayout);
        }

        /// <summary>
        /// Enables Reset whenever a date is picked or the keyword is nonempty. IsNullOrEmpty
        /// already counts whitespace-only text as present, so such text enables it too.
        /// </summary>
        private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (StartDatePicker.SelectedDate != null || EndDatePicker.SelectedDate != null ||
                !string.IsNullOrEmpty(keyWordSearch.Text) || !string.IsNullOrWhiteSpace(keyWordSearch.Text))
            {
                ResetBtn.IsEnabled = true;
            }
            else
            {
                ResetBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Same rule as DatePicker_SelectedDateChanged, evaluated when the keyword text changes.
        /// </summary>
        private void keyWordSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (StartDatePicker.SelectedDate != null || EndDatePicker.SelectedDate != null ||
                !string.IsNullOrEmpty(keyWordSearch.Text) || !string.IsNullOrWhiteSpace(keyWordSearch.Text))
            {
                ResetBtn.IsEnabled = true;
            }
            else
            {
                ResetBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Opens or updates the full-size player, then removes one subscription of each map handler
        /// while that window is up; the window's Closed handler subscribes them again.
        /// </summary>
        private void BtnFullSize_Click(object sender, RoutedEventArgs e)
        {
            showVideoOrPhoto();
            deInitialMapElement();
            
            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_FullSize);
            global_var.GA4tracker.trackEventAsync(
            new System.Collections.Generic.Dictionary<string, object>()
               {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.FullSize },
               },
            TrackingClasses_GA4.EventName.FileManagerLayout);
        }

        /// <summary>
        /// Builds the static playlist from every grid row whose file name does not contain ".wav",
        /// and finds the selected row in it. A selected .wav row gets -1. If no full-size window is
        /// open, one is created with the current player position and volume, local playback stops,
        /// Escape closes it, and the main window is minimized. If one is open, it switches to the
        /// selected row instead.
        /// </summary>
        private void showVideoOrPhoto()
        {
            long position = -1;

            MediaCabinetContent.PlayList = new List<VideoInfoTable>();
            foreach (var item in DG.Items)
            {
                VideoInfoTable videoInfoRow = item as VideoInfoTable;
                // wave file will stop other videos 
                if (!new FileInfo(videoInfoRow.URL).Name.ToLower().Contains(".wav"))
                    MediaCabinetContent.PlayList.Add(videoInfoRow);
            }

            // The playlist is rebuilt even when nothing is selected; only opening the window is
            // skipped.
            if (DG.SelectedIndex == -1)
                return;

            VideoInfoTable selectedRow = DG.SelectedItem as VideoInfoTable;
            MediaCabinetContent.PlayIndex = MediaCabinetContent.PlayList.IndexOf(selectedRow);

            if (MediaCabinetContent.isOpen == false)
            {
                mediaCabinetContent = new MediaCabinetContent(
                    selectedRow, position, this, vlcPlayer.MediaPlayer.Position, videoVolumeSlider.Value);

                vlcPlayer.MediaPlayer.Stop();
                videoPlayTimer.Stop();

                mediaCabinetWnd = new MediaCabinetModernWindow();
                mediaCabinetWnd.Content = mediaCabinetContent;
                mediaCabinetWnd.PreviewKeyDown += (o, ee) =>
                {
                    if (ee.Key == Key.Escape)
                    {
                        mediaCabinetWnd.Close();
                    }
                };
                // On close, the flag makes the reselection below ignore DG_SelectionChanged, the
                // map handlers are subscribed again, and the row last played in the full-size
                // window is selected and scrolled into view. Then either the map or the edit panel
                // is shown, and restoring the window to Normal makes Window_StateChanged reload
                // the preview with the saved state.
                mediaCabinetWnd.Closed += (o, ee) =>
                {
                    MediaCabinetContent.isMediaCabinetContentCloseClick = true;
                    InitializeMapElement();
                    Console.WriteLine("videoPlayerWnd close dataListView item = {0}", DG.SelectedIndex);

                    Window.GetWindow(this).Show();
                    foreach (VideoInfoTable item in DG.Items)
                    {
                        // PlayIndex may have been changed by the full-size window, so the row to
                        // reselect is the one that window played last.
                        if (item.FileName == MediaCabinetContent.PlayList[MediaCabinetContent.PlayIndex].FileName)
                        {
                            int mediaCabinetSelectedIndex = DG.Items.IndexOf(item);
                            DG.SelectedItem = DG.Items.GetItemAt(mediaCabinetSelectedIndex);
                            DG.ScrollIntoView(item);
                            break;
                        }
                    }

                    selectedRow = DG.SelectedItem as VideoInfoTable;
                    if (selectedRow.SupportGPS && global_var.isSupportJavaScriptApi)
                    {
                        showGPS();
                        EditPanel.Visibility = Visibility.Hidden;
                        this.mapShowBtn.Visibility = Visibility.Hidden;
                        showDescription.Visibility = Visibility.Visible;

                        MapPanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        EditPanel.Visibility = Visibility.Visible;
                        this.mapShowBtn.Visibility = Visibility.Hidden;
                        MapPanel.Visibility = Visibility.Hidden;
                        this.mapShowBtn.Visibility = Visibility.Hidden;
                    }

                    playVideoFilePath = selectedRow.URL;
                    Window.GetWindow(this).WindowState = WindowState.Normal;
                    global_var.isMapPlayer = false;

                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_NormalSize);
                    global_var.GA4tracker.trackEventAsync(
                    new System.Collections.Generic.Dictionary<string, object>()
                       {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.NormalSize },
                       },
                    TrackingClasses_GA4.EventName.FullScreen);
                };
                mediaCabinetWnd.Unloaded += (s, e) =>
                {
                    MediaCabinetContent.isOpen = false;
                };
                try
                {
                    // Raised while the full-size window is open and cleared again in its Closed
                    // handler.
                    global_var.isMapPlayer = true;

                    mediaCabinetWnd.Show();
                    // Minimizing raises Window_StateChanged, which pauses local playback and marks
                    // the page for a reload on restore.
                    Window.GetWindow(this).WindowState = WindowState.Minimized;
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    DialogText dialogText = new DialogText();
                    dialogText.MsgText.Text = DockingApp.Resources.Resources.Msg_CabientFail;
                    var dialogError = new ModernDialog
                    {
                        Title = DockingApp.Resources.Resources.strError,
                        Content = dialogText,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };
                    // This fallback button takes its text from the "strOK" resource rather than
                    // the PawButton style used elsewhere.
                    var btnOK = new System.Windows.Controls.Button()
                    {
                        Content = this.FindResource("strOK")
                    };
                    dialogError.Buttons = new System.Windows.Controls.Button[] { btnOK };
                    btnOK.Click += (ss, ee) =>
                    {
                        dialogError.Close();
                    };
                    dialogError.Owner = Window.GetWindow(this);
                    dialogError.ShowDialog();
                }
            }
            else
            {
                // An already open window receives the new row; the -1 position is passed along
                // unchanged.
                mediaCabinetContent.Focus();
                mediaCabinetContent.VideoPlayer_ShowAnother(selectedRow, position);
            }
        }

        /// <summary>
        /// Toggles full-screen mode. Leaving it puts the enter button back, resets PlayerGrid to a
        /// single row and column, and sizes the border to 16:9 of FirstRow's height, so 360 gives
        /// 640 × 360. Nothing is resized while the window is minimized.
        /// </summary>
        private void BtnFullSizeExit_Click(object sender, RoutedEventArgs e)
        {
            isFullScreenPlayVideo = !isFullScreenPlayVideo;
            if (!isFullScreenPlayVideo)
            {
                BtnFullSizeExit.Visibility = Visibility.Collapsed;
                BtnFullSize.Visibility = Visibility.Visible;

                Grid.SetRowSpan(PlayerGrid, 1);
                Grid.SetColumnSpan(PlayerGrid, 1);
                PlayerGrid.Background = System.Windows.Media.Brushes.Transparent;

                if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                {
                    if (PlayerBorder.Height != FirstRow.ActualHeight / 9 * 9)
                        PlayerBorder.Height = FirstRow.ActualHeight / 9 * 9;
                    if(PlayerBorder.Width != FirstRow.ActualHeight / 9 * 16)
                        PlayerBorder.Width = FirstRow.ActualHeight / 9 * 16;
                }
                else if (Application.Current.MainWindow.WindowState == WindowState.Normal)
                {
                    if(PlayerBorder.Height != FirstRow.ActualHeight / 9 * 9)
                        PlayerBorder.Height = FirstRow.ActualHeight / 9 * 9;
                    if(PlayerBorder.Width != FirstRow.ActualHeight / 9 * 16)
                        PlayerBorder.Width = FirstRow.ActualHeight / 9 * 16;
                }
            }
        }

        #region map UI

        /// <summary>
        /// Starts parsing the selected row's track; a request made while a parse is running is
        /// dropped, not queued.
        /// </summary>
        public void showGPS()
        {
            if (!parseGPSBackgroundWorker.IsBusy)
            {
                parseGPSBackgroundWorker.RunWorkerAsync(DG.SelectedItem);
            }
        }
        /// <summary>
        /// Runs on a pool thread. gpsInfo is first reset to an empty GPSInfo so readers never see
        /// the previous row's track. A null argument leaves it empty; otherwise the GPS constructor
        /// parses the row.
        /// </summary>
        private void parseGPSBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.gpsInfo = new GPS.GPSInfo();

            if (e.Argument == null)
                return;

            GPS gps = new GPS(e.Argument as VideoInfoTable);

            this.gpsInfo = gps.gpsInfo;
        }

        /// <summary>
        /// Runs on the UI thread after parsing. When there are segments, the polyline script covers
        /// all of them, from index 0 to Count − 1. Online with the browser available, the map page
        /// loads centered on the first segment's start, the handler waits up to 10 s for
        /// NavigationCompleted, and the route is then drawn. WaitAsync returns false on timeout
        /// instead of throwing, so drawing also follows a timeout. Offline, the connection-lost
        /// page is shown and its load signal is awaited.
        /// </summary>
        private async void parseGPSBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (gpsInfo.Segments.Count > 0)
                GoogleMapScript.GeneratePolylineScriptText(gpsInfo.Segments.Count, 0, gpsInfo.Segments.Count - 1);

            if (gpsInfo.latitude.Count > 0 && gpsInfo.longitude.Count > 0 && gpsInfo.Segments.Count > 0)
            {
                if (global_var.NetWorkStatus && global_var.isSupportJavaScriptApi)
                {
                    LoadGoogleMap(gpsInfo.latitude[gpsInfo.Segments[0]], gpsInfo.longitude[gpsInfo.Segments[0]]);

                    try
                    {
                        double duration = 10;

                        await semaphore.WaitAsync(TimeSpan.FromSeconds(duration));
                        Console.WriteLine("wait loadComplete");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        HandleException(ex);
                    }

                    SetGoogleMap(false);
                    MapGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    double duration = 10;
                    ShowConnectionLost();
                    await semaphore.WaitAsync(TimeSpan.FromSeconds(duration));
                }
            }
        }

        /// <summary>
        /// Loads the generated page, centered on the given latitude and longitude, from a string;
        /// WebView2Route_NavigationCompleted reports when it is ready.
        /// </summary>
        private void LoadGoogleMap(double x, double y)
        {
            try
            {
                string scriptText = GoogleMapScript.LoadGoogleMapScriptText(x, y);
                MapBrowser.routeWebView2.NavigateToString(scriptText);
                Console.WriteLine("NavigateToString = {0}", DateTime.Now.ToString("hh.mm.ss.ffffff"));
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.StackTrace.ToString());
                HandleException(ex);
            }
        }

        /// <summary>
        /// async void. It makes sure CoreWebView2 exists, using the same temp-path environment as
        /// InitializeWebView2, and maps the virtual host "ImgSourceFiles" to the application's
        /// Images folder so the page can load local images by that host name. Exceptions are only
        /// written to the console.
        /// </summary>
        private async void ShowConnectionLost()
        {
            try
            {
                string scriptText = GoogleMapScript.connectionLostScriptText();
                if (MapBrowser.routeWebView2.CoreWebView2 == null)
                {
                    var environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, System.IO.Path.GetTempPath());
                    await MapBrowser.routeWebView2.EnsureCoreWebView2Async(environment);
                }

                String mapPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string ImagePath = System.IO.Path.Combine(mapPath, "Images");

                MapBrowser.routeWebView2.CoreWebView2.SetVirtualHostNameToFolderMapping("ImgSourceFiles", ImagePath, Microsoft.Web.WebView2.Core.CoreWebView2HostResourceAccessKind.Allow);
                MapBrowser.routeWebView2.NavigateToString(scriptText);
                Console.WriteLine("NavigateToString = {0}", DateTime.Now.ToString("hh.mm.ss.ffffff"));
            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Centers the map on the first point of the first segment and calls LoseSignal when that
        /// segment does not start at index 0. Each segment i then receives its points from
        /// Segments[i] up to just before Segments[i + 1], or to the end for the last one. Points
        /// for which GPS.isEqualAbs10K is true on either coordinate are skipped. Example: Segments
        /// [0, 5] with 8 points sends 0–4 to segment 0 and 5–7 to segment 1. A 2 s timer then
        /// recenters the map.
        /// </summary>
        private void SetGoogleMap(bool drawGroupPath)
        {
            Console.WriteLine("isWebBrowserLoaded = {0}", isWebBrowserLoaded);
            if (gpsInfo.latitude.Count > 0 && gpsInfo.longitude.Count > 0 && gpsInfo.Segments.Count > 0)
            {
                if (gpsInfo.Segments.Count > 0)
                {
                    object[] position = new object[2];

                    List<double> latitude = new List<double>();
                    List<double> longitude = new List<double>();
                    double lat = 0.0;
                    double lon = 0.0;
                    for (int i = 0; i < gpsInfo.latitude.Count; ++i)
                    {
                        if (!GPS.isEqualAbs10K(gpsInfo.latitude[i]) && !GPS.isEqualAbs10K(gpsInfo.longitude[i]))
                        {
                            lat = gpsInfo.latitude[i];
                            lon = gpsInfo.longitude[i];

                            latitude.Add(lat);
                            longitude.Add(lon);
                        }
                    }

                    // Saved so that setCenterTimerTick can recenter on the same point after the
                    // route is drawn.
                    mapCenterPosition[0] = gpsInfo.latitude[gpsInfo.Segments[0]];
                    mapCenterPosition[1] = gpsInfo.longitude[gpsInfo.Segments[0]];
                    position[0] = gpsInfo.latitude[gpsInfo.Segments[0]];
                    position[1] = gpsInfo.longitude[gpsInfo.Segments[0]];
                    MapBrowser.WebViewRoute.SetCenter(position);

                    if(gpsInfo.Segments[0] != 0)
                    {
                        MapBrowser.WebViewRoute.LoseSignal();
                    }
                }
                else
                {
                    MapBrowser.WebViewRoute.LoseSignal();
                }
            }

            // With no segments, this loop adds nothing, but the recentering timer still starts.
            for (int i = 0; i < gpsInfo.Segments.Count; i++)
            {
                for(int j = gpsInfo.Segments[i]; j < gpsInfo.latitude.Count; j++)
                {   
                    if((gpsInfo.Segments.Count -1 > i) && (j >= gpsInfo.Segments[i + 1]))
                    {
                        break;
                    }
                    object[] position = new object[2];

                    position[0] = gpsInfo.latitude[Convert.ToInt32(j)];
                    position[1] = gpsInfo.longitude[Convert.ToInt32(j)];

                    if (!GPS.isEqualAbs10K((double)position[0]) && !GPS.isEqualAbs10K((double)position[1]))
                    {
                        MapBrowser.WebViewRoute.AddPoint(i, position);
                    }
                }
            }

            setCenterTimer.Start();
        }


        #region Browser

        //browser complete
        private void WebView2Route_NavigationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            // Ignores navigations made before the core exists and failed navigations. Any
            // successful navigation, including the connection-lost page, releases the semaphore
            // that parseGPSBackgroundWorker_RunWorkerCompleted waits on and marks the map page as
            // loaded.
            if (MapBrowser.routeWebView2.CoreWebView2 == null)
            {
                return;
            }

            if (!e.IsSuccess)
            {
                return;
            }

            Console.WriteLine("complete = {0}", DateTime.Now.ToString("hh.mm.ss.ffffff"));

            Thread.Sleep(10);
            semaphore.Release();
            isWebBrowserLoaded = true;
        }

        //js callback
        private async void WebView2Route_WebMessageReceived(object sender, Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs e)
        {
            // Handles JSON messages sent by the map page. Messages are ignored until the page has
            // loaded, while offline, or when "Action" or "Value" is missing. On "polylineClick",
            // Value is "lat,lng". The nearest track point closer than 0.1 km moves the playback
            // position and the vehicle, and the marker is reset afterwards in every case.
            JObject jObject = JObject.Parse(e.WebMessageAsJson);
            Console.WriteLine("jObject = " + jObject);
            if (!isWebBrowserLoaded)
            {
                return;
            }

            if (!global_var.NetWorkStatus)
            {
                return;
            }

            if (!jObject.ContainsKey("Action") || !jObject.ContainsKey("Value"))
            {
                return;
            }

            if (jObject["Action"].ToString() == "polylineClick")
            {
                try
                {
                    await Task.Delay(10);

                    Console.WriteLine("ClickEventHandler");
                    String[] mapMousePos = jObject["Value"].ToString().Split(',');
                    double mapMousePosX = Convert.ToDouble(mapMousePos[0]);
                    double mapMousePosY = Convert.ToDouble(mapMousePos[1]);
                    Console.WriteLine("mapMousePosX = {0}, mapMousePosY = {1}", mapMousePosX, mapMousePosY);

                    // GetDistance returns kilometres, so the starting value of 0.1 is a 100 m
                    // limit, and only a closer point is accepted.
                    double dist = 0.1; //default distance
                    int retPosition = 0;   //default return position

                    if (gpsInfo.latitude != null)
                    {
                        for (int i = 0; i < gpsInfo.latitude.Count; i++)
                        {
                            double gpsDist = GetDistance(mapMousePosX, mapMousePosY, gpsInfo.latitude[i], gpsInfo.longitude[i]);

                            if (gpsDist < dist)
                            {
                                dist = gpsDist;
                                retPosition = i;
                            }
                        }

                        if (dist < 0.1)
                        {
                            Console.WriteLine("index = {0}", retPosition);
                            // Assumes one GPS sample per second of video: sample 30 of a 120000 ms
                            // file gives 30 / 120 = 0.25 as the player position.
                            float ratio = (float)retPosition / (vlcPlayer.MediaPlayer.Length / 1000f);
                            vlcPlayer.MediaPlayer.Position = ratio;
                            MapBrowser.WebViewRoute.SetVehicle(new object[] { gpsInfo.latitude[retPosition], gpsInfo.longitude[retPosition] });
                        }
                    }
                    MapBrowser.WebViewRoute.ResetMarker();
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
        }


        #endregion

        /// <summary>
        /// Great-circle distance in kilometres by the spherical law of cosines with a 6371 km
        /// radius. Example: two points one degree of latitude apart on the same meridian give 6371
        /// × π/180 ≈ 111.2 km. If rounding pushes the Acos argument above 1, the result is NaN,
        /// which the click handler's "&lt;" test never accepts.
        /// </summary>
        public double GetDistance(double Lat1, double Long1, double Lat2, double Long2)
        {
            double dLat1InRad = ConvertDegreeToRadians(Lat1);
            double dLat2InRad = ConvertDegreeToRadians(Lat2);
            double dLong1InRad = ConvertDegreeToRadians(Long1);
            double dLong2InRad = ConvertDegreeToRadians(Long2);

            double earthRadiusKm = 6371;

            return Math.Acos(Math.Sin(dLat1InRad) * Math.Sin(dLat2InRad) +
                             Math.Cos(dLat1InRad) * Math.Cos(dLat2InRad) * Math.Cos(dLong2InRad - dLong1InRad)) * earthRadiusKm;
        }

        private double ConvertDegreeToRadians(double degrees)
        {
            // Degrees times π/180: 180° becomes π.
            return (Math.PI / 180) * degrees;
        }

        // set map tracker with playing ratio
        private void setPositionWithPlayProgress()
        {
            // Moves the map vehicle to the GPS sample for the current play time, assuming one
            // sample per second: Position 0.25 × Length 120000 ms / 1000 gives index 30. A time
            // past the last sample uses the last sample. Nothing happens offline or before the
            // page has loaded, and an empty track throws, which is reported.
            if (!global_var.NetWorkStatus)
                return;

            if (gpsInfo.latitude != null && isWebBrowserLoaded)
            {
                int index = Convert.ToInt32(Math.Floor(vlcPlayer.MediaPlayer.Position * vlcPlayer.MediaPlayer.Length / 1000f));
                try
                {
                    if (index < gpsInfo.latitude.Count)
                    {
                        MapBrowser.WebViewRoute.SetVehicle(new object[] { gpsInfo.latitude[index], gpsInfo.longitude[index] });
                    }
                    else
                    {   //避免多執行緒造成array index out of bounds
                        MapBrowser.WebViewRoute.SetVehicle(new object[] { gpsInfo.latitude[gpsInfo.latitude.Count - 1], gpsInfo.longitude[gpsInfo.latitude.Count - 1] });
                    }

                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
        }

        /// <summary>
        /// A synchronous, empty dispatcher call at Background priority. Called on the UI thread, it
        /// first runs the queued work of higher priority, such as rendering and input.
        /// DG_SelectionChanged uses it to repaint and to wait for the GPS worker.
        /// </summary>
        public void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new System.Action(delegate { }));
        }

        #endregion map UI        

        /// <summary>
        /// Covers only the grid with a transparent overlay and its own ring. A background thread
        /// prunes missing files, sets bRefresh directly, and then hides the overlay through the
        /// dispatcher.
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            BlockGrid.Background = System.Windows.Media.Brushes.Transparent;
            BlockGrid.Visibility = Visibility.Visible;
            DataGridProgressRing.IsActive = true;

            Thread thread = new Thread(() =>
            {
                DeleteDBNotExistFiles();
                bRefresh = true;
                this.Dispatcher.Invoke(new System.Action(() => {
                    BlockGrid.Visibility = Visibility.Hidden;
                    DataGridProgressRing.IsActive = false;
                }));
            });
            thread.Start();
            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Refresh);
            global_var.GA4tracker.trackEventAsync(
             new System.Collections.Generic.Dictionary<string, object>()
                {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Refresh },
                },
             TrackingClasses_GA4.EventName.FileManagerLayout);
        }

        /// <summary>
        /// Clears isOwnerTab and sets isSettingsLinkShow before showing the SettingLink dialog
        /// modally with a single confirm button.
        /// </summary>
        private void BtnAddCategory_Click(object sender, RoutedEventArgs e)
        {
            global_var.isOwnerTab = false;

            SettingLinkDialog dialogSetting = new SettingLinkDialog
            {
                Content = new SettingLink(),
                SizeToContent = SizeToContent.WidthAndHeight
            };
            var btn_Confirm = new System.Windows.Controls.Button()
            {
                Content = DockingApp.Resources.Resources.strSettingsOK,
                Style = new Style(typeof(System.Windows.Controls.Button), this.FindResource("PawButton") as System.Windows.Style)
            };
            btn_Confirm.Click += (ss, ee) =>
            {
                dialogSetting.Close();
            };

            dialogSetting.Buttons = new System.Windows.Controls.Button[] { btn_Confirm };

            global_var.isSettingsLinkShow = true;
            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.View, TrackingClasses.Action.View_AddOwnerCategory);
            global_var.GA4tracker.trackEventAsync(
            new System.Collections.Generic.Dictionary<string, object>()
               {
                        { TrackingClasses_GA4.EventParameter.Value, TrackingClasses_GA4.Value.OwnerCategory },
               },
            TrackingClasses_GA4.EventName.View);
            dialogSetting.ShowDialog();
        }

        /// <summary>
        /// Double-clicking the video opens or updates the full-size player, like the full-size
        /// button.
        /// </summary>
        private void vlcDoubleClick(object sender, MouseButtonEventArgs e)
        {
            showVideoOrPhoto();
        }

        #region keyboard event     

        /// <summary>
        /// Opens the file-type filter menu below its header button. The button is remembered so
        /// ContextMenu_Closed can hide it again, and isContextMenuOpen keeps it visible while the
        /// menu is open.
        /// </summary>
        private void TypeImage_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            isContextMenuOpen = true;
            ContextMenu theContextMenu = new ContextMenu();
            theContextMenu = GetContextMenu(global_var.TYPE_HEADER_TAG);
            theContextMenu.Closed += ContextMenu_Closed;

            theContextMenu.IsEnabled = true;
            theContextMenu.PlacementTarget = sender as ModernButton;
            typeMdBtn = sender as ModernButton;
            theContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            theContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Owner filter menu, with the same placement and bookkeeping as the type menu.
        /// </summary>
        private void OwnerImage_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            isContextMenuOpen = true;
            ContextMenu theContextMenu = new ContextMenu();
            theContextMenu = GetContextMenu(global_var.OWNER_HEADER_TAG);
            theContextMenu.Closed += ContextMenu_Closed;

            theContextMenu.IsEnabled = true;
            theContextMenu.PlacementTarget = sender as ModernButton;
            ownerMdBtn = sender as ModernButton;
            theContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            theContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Category filter menu, with the same placement and bookkeeping as the type menu.
        /// </summary>
        private void OwnerCategory_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            isContextMenuOpen = true;
            ContextMenu theContextMenu = new ContextMenu();
            theContextMenu = GetContextMenu(global_var.CATEGORY_HEADER_TAG);
            theContextMenu.Closed += ContextMenu_Closed;

            theContextMenu.IsEnabled = true;
            theContextMenu.PlacementTarget = sender as ModernButton;
            categoryMdBtn = sender as ModernButton;
            theContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            theContextMenu.IsOpen = true;
        }



        /// <summary>
        /// Builds a checkable menu with one item for each entry of the matching global list. Each
        /// item's Tag is that entry's index, so MenuItem_Click can write back its check state, and
        /// StaysOpenOnClick allows several choices at once. For category and owner, entry 0 is
        /// renamed to the localized "(empty)" label kept in emptyStringItemName, which
        /// MenuItem_Click uses to spot the empty-value choice. An unknown tag returns null.
        /// </summary>
        ContextMenu GetContextMenu(string Tag)
        {
            ContextMenu theContextMenu = new ContextMenu();
            theContextMenu.Closed += ContextMenu_Closed;
            if (Tag == global_var.CATEGORY_HEADER_TAG)
            {
                theContextMenu.Tag = global_var.CATEGORY_HEADER_TAG;
                global_var.emptyStringItemName = "(" + DockingApp.Resources.Resources.strEmpty + ")";

                if (global_var.totalCategoryQueryItemList.Count > 0)
                    global_var.totalCategoryQueryItemList[0].ItemName = global_var.emptyStringItemName;

                for (int i = 0; i < global_var.totalCategoryQueryItemList.Count; i++)
                {
                    MenuItem menuItem = new MenuItem();
                    menuItem.Click += new RoutedEventHandler(MenuItem_Click);
                    menuItem.IsCheckable = true;
                    menuItem.StaysOpenOnClick = true;
                    menuItem.Header = global_var.totalCategoryQueryItemList[i].ItemName;
                    menuItem.IsChecked = global_var.totalCategoryQueryItemList[i].IsChecked;
                    menuItem.Tag = i;
                    theContextMenu.Items.Add(menuItem);
                }

                return theContextMenu;
            }
            else if (Tag == global_var.OWNER_HEADER_TAG)
            {
                theContextMenu.Tag = global_var.OWNER_HEADER_TAG;
                global_var.emptyStringItemName = "(" + DockingApp.Resources.Resources.strEmpty + ")";

                if (global_var.totalOwnerQueryItemList.Count > 0)
                    global_var.totalOwnerQueryItemList[0].ItemName = global_var.emptyStringItemName;


                for (int i = 0; i < global_var.totalOwnerQueryItemList.Count; i++)
                {
                    MenuItem menuItem = new MenuItem();
                    menuItem.Click += new RoutedEventHandler(MenuItem_Click);
                    menuItem.IsCheckable = true;
                    menuItem.StaysOpenOnClick = true;
                    menuItem.Header = global_var.totalOwnerQueryItemList[i].ItemName;
                    menuItem.IsChecked = global_var.totalOwnerQueryItemList[i].IsChecked;
                    menuItem.Tag = i;
                    theContextMenu.Items.Add(menuItem);
                }

                return theContextMenu;
            }
            else if (Tag == global_var.TYPE_HEADER_TAG)
            {
                theContextMenu.Tag = global_var.TYPE_HEADER_TAG;

                for (int i = 0; i < global_var.totalFileTypeQueryItemList.Count; i++)
                {
                    MenuItem menuItem = new MenuItem();
                    menuItem.Click += new RoutedEventHandler(MenuItem_Click);
                    menuItem.IsCheckable = true;
                    menuItem.StaysOpenOnClick = true;
                    menuItem.Header = global_var.totalFileTypeQueryItemList[i].ItemName;
                    menuItem.IsChecked = global_var.totalFileTypeQueryItemList[i].IsChecked;
                    menuItem.Tag = i;
                    theContextMenu.Items.Add(menuItem);
                }

                return theContextMenu;
            }

            return null;
        }

        /// <summary>
        /// Uses the menu's Tag to find its column, and hides that column's header button unless its
        /// filter is active.
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            isContextMenuOpen = false;
            ContextMenu contextMenu = sender as System.Windows.Controls.ContextMenu;
            Console.WriteLine(contextMenu.Tag);
            if (contextMenu.Tag.ToString() == global_var.CATEGORY_HEADER_TAG)
            {
                if (!global_var.isCategoryQuery)
                    categoryMdBtn.Visibility = Visibility.Hidden;
            }
            else if (contextMenu.Tag.ToString() == global_var.OWNER_HEADER_TAG)
            {
                if (!global_var.isOwnerQuery)
                    ownerMdBtn.Visibility = Visibility.Hidden;
            }
            else if (contextMenu.Tag.ToString() == global_var.TYPE_HEADER_TAG)
            {
                if (!global_var.isImageVideoQuery)
                    typeMdBtn.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Stores the clicked item's check state by its Tag index, ORs the checked values into one
        /// SQL fragment in global_var, and reloads. Category "A" becomes ( Category IS 'A' OR
        /// Category LIKE 'A,%' OR Category LIKE '%, A%' ), matching the exact value, the first item
        /// of a comma list, or a later item after ", ". The empty label becomes Category LIKE ''.
        /// With nothing checked, the flag is false and the fragment stays empty.
        /// </summary>
        private void MenuItem_Click(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            ContextMenu contextMenu = (((MenuItem)sender).Parent as System.Windows.Controls.ContextMenu);
            if (contextMenu.Tag.ToString() == global_var.CATEGORY_HEADER_TAG)
            {
                global_var.totalCategoryQueryItemList[(int)item.Tag].IsChecked = item.IsChecked;

                List<string> selectedCategories = new List<string>();

                for (int i = 0; i < global_var.totalCategoryQueryItemList.Count; i++)
                {
                    if (global_var.totalCategoryQueryItemList[i].IsChecked)
                        selectedCategories.Add(global_var.totalCategoryQueryItemList[i].ItemName);
                }

                global_var.categoryQueryCondition = "";

                if (selectedCategories.Count == 0)
                {
                    global_var.isCategoryQuery = false;
                }
                else
                {
                    global_var.isCategoryQuery = true;
                    for (int i = 0; i < selectedCategories.Count; i++)
                    {
                        if (selectedCategories[i] == global_var.emptyStringItemName)
                        {
                            if (global_var.categoryQueryCondition == "")
                                global_var.categoryQueryCondition += "Category LIKE ''";
                            else
                                global_var.categoryQueryCondition += " OR Category LIKE ''";
                        }
                        else
                        {
                            // Each value is escaped with SqlEscape before being placed between
                            // quotes.
                            string category = SqlEscape(selectedCategories[i]);
                            if (global_var.categoryQueryCondition == "")
                            {
                                global_var.categoryQueryCondition += "Category IS '" + category + "'";
                                global_var.categoryQueryCondition += " OR Category LIKE '" + category + ",%'";
                                global_var.categoryQueryCondition += " OR Category LIKE '%, " + category + "%'";
                            }
                            else
                            {
                                global_var.categoryQueryCondition += " OR Category IS '" + category + "'";
                                global_var.categoryQueryCondition += " OR Category LIKE '" + category + ",%'";
                                global_var.categoryQueryCondition += " OR Category LIKE '%, " + category + "%'";
                            }
                        }
                    }
                    global_var.categoryQueryCondition = "( " + global_var.categoryQueryCondition + " )";
                }

                GetDatabaseWithCondition();
            }
            else if (contextMenu.Tag.ToString() == global_var.OWNER_HEADER_TAG)
            {
                global_var.totalOwnerQueryItemList[(int)item.Tag].IsChecked = item.IsChecked;

                List<string> selectedOwners = new List<string>();

                for (int i = 0; i < global_var.totalOwnerQueryItemList.Count; i++)
                {
                    if (global_var.totalOwnerQueryItemList[i].IsChecked)
                        selectedOwners.Add(global_var.totalOwnerQueryItemList[i].ItemName);
                }

                global_var.ownerQueryCondition = "";

                if (selectedOwners.Count == 0)
                {
                    global_var.isOwnerQuery = false;
                }
                else
                {
                    global_var.isOwnerQuery = true;
                    for (int i = 0; i < selectedOwners.Count; i++)
                    {
                        if (selectedOwners[i] == global_var.emptyStringItemName)
                        {
                            if (global_var.ownerQueryCondition == "")
                                global_var.ownerQueryCondition += "AgentID LIKE ''";
                            else
                                global_var.ownerQueryCondition += " OR AgentID LIKE ''";
                        }
                        else
                        {
                            string owner = SqlEscape(selectedOwners[i]);
                            if (global_var.ownerQueryCondition == "")
                            {   
                                // Owner values use the same three patterns on AgentID as
                                // categories use on Category.
                                global_var.ownerQueryCondition += "AgentID IS '" + owner + "'";
                                global_var.ownerQueryCondition += " OR AgentID LIKE '" + owner + ",%'";
                                global_var.ownerQueryCondition += " OR AgentID LIKE '%, " + owner + "%'";
                            }
                            else
                            {
                                global_var.ownerQueryCondition += " OR AgentID IS '" + owner + "'";
                                global_var.ownerQueryCondition += " OR AgentID LIKE '" + owner + ",%'";
                                global_var.ownerQueryCondition += " OR AgentID LIKE '%, " + owner + "%'";
                            }
                        }
                    }
                    global_var.ownerQueryCondition = "( " + global_var.ownerQueryCondition + " )";
                }
                GetDatabaseWithCondition();
            }
            else if (contextMenu.Tag.ToString() == global_var.TYPE_HEADER_TAG)
            {
                global_var.totalFileTypeQueryItemList[(int)item.Tag].IsChecked = item.IsChecked;

                List<string> selectedTypes = new List<string>();

                for (int i = 0; i < global_var.totalFileTypeQueryItemList.Count; i++)
                {
                    if (global_var.totalFileTypeQueryItemList[i].IsChecked)
                        selectedTypes.Add(global_var.totalFileTypeQueryItemList[i].ItemName);
                }

                global_var.imageVideoQueryCondition = "";

                if (selectedTypes.Count == 0)
                {
                    global_var.isImageVideoQuery = false;
                }
                else
                {
                    global_var.isImageVideoQuery = true;
                    for (int i = 0; i < selectedTypes.Count; i++)
                    {
                        // Types match anywhere in the path after a dot: MP4 gives URL LIKE
                        // '%.MP4%'.
                        if (global_var.imageVideoQueryCondition == "")
                            global_var.imageVideoQueryCondition += "URL LIKE '%." + SqlEscape(selectedTypes[i]) + "%'";
                        else
                            global_var.imageVideoQueryCondition += " OR URL LIKE '%." + SqlEscape(selectedTypes[i]) + "%'";
                    }
                    global_var.imageVideoQueryCondition = "( " + global_var.imageVideoQueryCondition + " )";
                }
                GetDatabaseWithCondition();
            }
            // Reset is only enabled here; clearing the last filter leaves it enabled until
            // ResetBtn_Click runs.
            if (global_var.isCategoryQuery || global_var.isOwnerQuery || global_var.isImageVideoQuery)
                ResetBtn.IsEnabled = true;

            Console.WriteLine(item.IsChecked);
            Console.WriteLine(item.Header);
            Console.WriteLine(contextMenu.Tag);
        }


        private void DataGridTextColumn_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hovering a filterable header shows its second child, the filter button.
            var grid = sender as Grid;
            grid.Children[1].Visibility = System.Windows.Visibility.Visible;
        }

        private void DataGridTextColumn_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The button hides on leave unless that column's filter is active or a menu is open.
            // The grid name picks the flag, and any other name counts as not filtered.
            var grid = sender as Grid;
            bool isTFilter = false;
            switch (grid.Name.ToString())
            {
                case "TypeGrid": isTFilter = global_var.isImageVideoQuery; break;
                case "OwnerGrid": isTFilter = global_var.isOwnerQuery; break;
                case "CateGrid": isTFilter = global_var.isCategoryQuery; break;
            }

            if (!isTFilter && !isContextMenuOpen)
                grid.Children[1].Visibility = System.Windows.Visibility.Hidden;
        }
        #endregion keyboard event

        /// <summary>
        /// 刪除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // Paths are collected before the dialog so later grid changes cannot alter the list.
            // OK stops playback, swaps the buttons for a waiting view, deletes the files one after
            // another on pool threads, waits one second and closes the dialog. resDel records only
            // that OK was pressed; failures of single files are reported through HandleException,
            // not in the result dialog shown afterwards.
            List<string> selectedPaths = new List<string>();
            selectedPaths.Clear();
            foreach (var item in DG.SelectedItems)
            {
                var path = (item as VideoInfoTable).URL;
                selectedPaths.Add(path);
            }

            Boolean resDel = false;
            nowSelectedFileName = (DG.SelectedItem as VideoInfoTable).FileName;
            Int32 fileCount = 0;
            var dialog = new ModernDialog();
            var msgDialog = new Pages.NewTools.MsgDialog();
            var btn_OK = new System.Windows.Controls.Button()
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(System.Windows.Controls.Button), this.FindResource("PawButton") as System.Windows.Style)
            };

            var btn_Cancel = new System.Windows.Controls.Button()
            {
                Content = DockingApp.Resources.Resources.strCancel,
                Style = new Style(typeof(System.Windows.Controls.Button), this.FindResource("PawButton") as System.Windows.Style)
            };
            dialog.Buttons = new System.Windows.Controls.Button[] { btn_OK, btn_Cancel };
            
            dialog.Title = DockingApp.Resources.Resources.strDelete;
            dialog.Content = msgDialog;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;

            msgDialog.MsgText.Text = DockingApp.Resources.Resources.Msg_Delete;

            btn_Cancel.Click += (ss, ee) =>
            {
                dialog.DialogResult = false;
                dialog.Close();
            };

            btn_OK.Click += async (ss, ee) =>
            {
                videoPlayTimer.Stop();
                vlcPlayer.MediaPlayer.Stop();

                resDel = true;
                btn_OK.IsEnabled = false;
                btn_OK.Visibility = Visibility.Hidden;
                btn_Cancel.IsEnabled = false;
                btn_Cancel.Visibility = Visibility.Hidden;

                msgDialog.MsgText.Text = DockingApp.Resources.Resources.Msg_Wait;
                msgDialog.waitingButton_Click();
                //delete items
                foreach (var selectedPath in selectedPaths)
                {
                    // StartNew returns the task that DeleteVideo produces; DeleteVideo contains no
                    // await, so its work is finished by the time that task completes.
                    await Task.Factory.StartNew(() => DeleteVideo(selectedPath));
                    ++fileCount;
                }

                await Task.Delay(1000);
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Delete);
                global_var.GA4tracker.trackEventAsync(
                new System.Collections.Generic.Dictionary<string, object>()
                   {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Delete },
                   },
                TrackingClasses_GA4.EventName.FileManagerLayout);
                dialog.Close();
            };
            dialog.ShowDialog();

            if (resDel == true)
            {
                var ResultDialog = new ModernDialog();
                var btn_OK_Result = new System.Windows.Controls.Button()
                {
                    Content = DockingApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(System.Windows.Controls.Button), this.FindResource("PawButton") as System.Windows.Style)
                };

                ResultDialog.Buttons = new System.Windows.Controls.Button[] { btn_OK_Result };
                ResultDialog.Title = DockingApp.Resources.Resources.strDelete;

                Pages.NewTools.MsgDialog msgDialogResult = new Pages.NewTools.MsgDialog();
                msgDialogResult.setResultIcon(resDel);
                msgDialogResult.finishButton_Click();
                msgDialogResult.MsgText.Text = DockingApp.Resources.Resources.strSuccess;

                ResultDialog.Content = msgDialogResult;
                ResultDialog.SizeToContent = SizeToContent.WidthAndHeight;

                btn_OK_Result.Click += (ss, ee) =>
                {
                    ResultDialog.Close();
                };

                ResultDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Clears attributes such as read-only so File.Delete can remove the file, then removes the
        /// record and raises bRefresh so the grid reloads on the next layout pass. On failure the
        /// error is reported, and the record is removed only when the file deletion itself
        /// succeeded.
        /// </summary>
        private async Task DeleteVideo(string selectedPath)
        {
            try
            {
                File.SetAttributes(selectedPath, FileAttributes.Normal);
                File.Delete(selectedPath);
                DatabaseMethod.removeFile(selectedPath);
                bRefresh = true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                string eInfo = ex.Message;
                global_var.GA4tracker.trackEventAsync(
                    new System.Collections.Generic.Dictionary<string, object>()
                       {
                        { TrackingClasses_GA4.EventParameter.ExcFileManager, TrackingClasses_GA4.ExcFileManager.Delete + " " + eInfo }
                       },
                    TrackingClasses_GA4.EventName.Exception);
            }
        }

        /// <summary>
        /// Asks for a target folder and returns if it is cancelled. A button-less waiting dialog
        /// then exports each selected row from its Loaded handler, one after another on pool
        /// threads, and sets DialogResult to close itself. The result dialog reads isExportFailed,
        /// which any failed copy has set.
        /// </summary>
        private async void VideoExportButton_Click(object sender, RoutedEventArgs e)
        {
            List<string> selectedPaths = new List<string>();
            selectedPaths.Clear();
            foreach (var item in DG.SelectedItems)
            {
                var path = (item as VideoInfoTable).URL;
                selectedPaths.Add(path);
            }

            nowSelectedFileName = (DG.SelectedItem as VideoInfoTable).FileName;

            var msgDialog = new Pages.NewTools.MsgDialog();
            var dialog = new ModernDialog();
            dialog.Title = DockingApp.Resources.Resources.str_ExportVideo;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.Buttons = new System.Windows.Controls.Button[] { };

            dialog.Content = msgDialog;

            dialog.SizeToContent = SizeToContent.WidthAndHeight;

            msgDialog.MsgText.Text = DockingApp.Resources.Resources.strExportVideo;

            string outputPath = "";
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                outputPath = folderBrowserDialog.SelectedPath;
            }
            else
                outputPath = String.Empty;

            if (string.IsNullOrEmpty(outputPath))
                return;

            msgDialog.MsgText.Text = DockingApp.Resources.Resources.Msg_Wait;
            msgDialog.waitingButton_Click();

            // The exports start only after the dialog is on screen, and the rows are read from
            // DG.SelectedItems at that moment.
            dialog.Loaded += async (ss, ee) =>
            {
                isExportFailed = false;
                foreach (var item in DG.SelectedItems)
                {
                    VideoInfoTable videoInfo = item as VideoInfoTable;
                    string fileName = videoInfo.FileName;
                    string camera = videoInfo.Camera;
                    string url = videoInfo.URL;
                    // The file name, camera and URL are copied into locals in each pass so each
                    // queued export uses its own row's values.
                    await Task.Factory.StartNew(() => ExportVideo(fileName, url, outputPath, camera));
                }
                // Setting DialogResult closes the modal dialog and makes ShowDialog return true.
                dialog.DialogResult = true;
            };
            if (dialog.ShowDialog() == true)
            {
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Export);
                global_var.GA4tracker.trackEventAsync(
                new System.Collections.Generic.Dictionary<string, object>()
                   {
                        { TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Export },
                   },
                TrackingClasses_GA4.EventName.FileManagerLayout);
                dialog.Close();
            }

            var ResultDialog = new ModernDialog();
            var btn_OK_Result = new System.Windows.Controls.Button()
            {
                Content = DockingApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(System.Windows.Controls.Button), this.FindResource("PawButton") as System.Windows.Style)
            };

            ResultDialog.Buttons = new System.Windows.Controls.Button[] { btn_OK_Result };
            ResultDialog.Title = DockingApp.Resources.Resources.str_ExportVideo;

            Pages.NewTools.MsgDialog msgDialogResult = new Pages.NewTools.MsgDialog();
            msgDialogResult.setResultIcon(!isExportFailed);
            msgDialogResult.finishButton_Click();

            msgDialogResult.MsgText.Text = isExportFailed ? DockingApp.Resources.Resources.strFail : DockingApp.Resources.Resources.strSuccess;

            ResultDialog.Content = msgDialogResult;
            ResultDialog.SizeToContent = SizeToContent.WidthAndHeight;

            btn_OK_Result.Click += (ss, ee) =>
            {
                ResultDialog.Close();
            };

            ResultDialog.ShowDialog();
        }

        /// <summary>
        /// Copies one file into dest\camera, creating that folder if needed, and overwrites an
        /// existing file. The last four characters of the URL are appended to the display name:
        /// "clip01" from "…\x.MP4" becomes "clip01.MP4". A failure sets the shared isExportFailed
        /// and is reported.
        /// </summary>
        private void ExportVideo(string fileName, string url, string dest, string camera)
        {
            try
            {
                string exportFolder = dest + "\\" + camera;
                Directory.CreateDirectory(exportFolder);
                fileName += url.Substring(url.Length - 4, 4);
                string exportDstinationPath = Path.Combine(exportFolder, fileName);
                File.Copy(url, exportDstinationPath, true);
            }
            catch (Exception ex)
            {
                isExportFailed = true;
                HandleException(ex);
                string eInfo = ex.Message;
                global_var.GA4tracker.trackEventAsync(
                    new System.Collections.Generic.Dictionary<string, object>()
                       {
                        { TrackingClasses_GA4.EventParameter.ExcFileManager, TrackingClasses_GA4.ExcFileManager.Export + " " + eInfo }
                       },
                    TrackingClasses_GA4.EventName.Exception);
            }
        }
        /// <summary>
        /// The playback controls show only while the pointer is over the video area.
        /// </summary>
        private void Canvas_MouseEnter(object sender, MouseEventArgs e)
        {
            VideoPlayControl.Visibility = Visibility.Visible;
        }

        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            VideoPlayControl.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Runs only while this page is the selected source. Minimizing pauses playback, stops the
        /// timer and marks a restore. Restoring with media loaded saves the position, reloads the
        /// preview, and puts the position back unless the full-size window has just closed, in
        /// which case showThumbnail has already applied that window's saved state. Any other change
        /// clears the mark.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (LoremIpsumList.NowSelectedSource != selfpath)
                return;

            WindowState windowState = Application.Current.MainWindow.WindowState;
            if ((windowState == WindowState.Normal || windowState == WindowState.Maximized) && restoreFromMinimized)
            {                
                if (vlcPlayer.MediaPlayer.Media != null)
                {
                    float currentPosition = vlcPlayer.MediaPlayer.Position;
                    showThumbnail();
                    if (MediaCabinetContent.isMediaCabinetContentCloseClick == false)
                        vlcPlayer.MediaPlayer.Position = currentPosition;
                }

                restoreFromMinimized = false;
                MediaCabinetContent.isMediaCabinetContentCloseClick = false;
            }
            else if (windowState == WindowState.Minimized)
            {
                restoreFromMinimized = true;
               
                if (vlcPlayer.MediaPlayer != null && this.vlcPlayer.MediaPlayer.State == VLCState.Playing)
                {
                    this.BtnPlayPauseVideo.IconData = (Geometry)this.FindResource("VideoPlay");
                    this.vlcPlayer.MediaPlayer.Pause();
                }

                videoPlayTimer.Stop();
            }
            else
            {
                restoreFromMinimized = false;
            }
        }

        /// <summary>
        /// Places AudioImageGrid at ((VideoPlayControl.ActualWidth − 80) / 2,
        /// (VideoViewer.ActualHeight − 80) / 2); with 640 and 360 this gives (280, 140).
        /// </summary>
        private void CanvasBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var x = (VideoPlayControl.ActualWidth - 80) / 2;
            Canvas.SetLeft(AudioImageGrid, x);
            var y = (VideoViewer.ActualHeight - 80) / 2;
            Canvas.SetTop(AudioImageGrid, y);
        }
        #region Exception
        /// <summary>
        /// Reports a handled exception to App Center Crashes and to Sentry, each with the message
        /// attached as Info.txt; "Unknown error" stands in when the message is null. It is static
        /// and holds no page state, so it can be called from worker threads.
        /// </summary>
        private static void HandleException(Exception ex)
        {
            //寫Log & 寫 Sentry
            string errorMessage = ex.Message ?? "Unknown error";            
            var type = new[] { ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt") };
            Crashes.TrackError(ex, null, type);

            SentrySdk.CaptureMessage(ex.Message, configureScope =>
             {
                 configureScope.Level = SentryLevel.Warning;
                 byte[] debugByteArray = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                 configureScope.AddAttachment(debugByteArray, "Info.txt");
             }, SentryLevel.Info);
        }
        #endregion

        /// <summary>
        /// Shared reload request: background threads set it, and UserControl_LayoutUpdated clears
        /// it and reloads on the UI thread.
        /// </summary>
        private static bool bRefresh = false;
        /// <summary>
        /// Becomes true in the constructor; until then RefreshUI ignores requests and
        /// UserControl_LayoutUpdated does not reload.
        /// </summary>
        private static bool bInitial = false;
        /// <summary>
        /// Whether the selected row has usable coordinates; MapOnOff_Click and the panel choice in
        /// DG_SelectionChanged read it.
        /// </summary>
        private static bool isContainGps = true;
        /// <summary>
        /// Whether the map panel is showing rather than the details panel; MapOnOff_Click flips it
        /// after switching.
        /// </summary>
        private static bool isshowgps = true;
        /// <summary>
        /// UpdateUI shows the edit panel for a selected row only while this is true.
        /// </summary>
        private static bool bEditAll = true;
        /// <summary>
        /// Map key read in the constructor and shared by every instance.
        /// </summary>
        public static string googlemapKey = "";
        /// <summary>
        /// Marker returned by the registry scans when no matching runtime is found; callers compare
        /// the result with this value.
        /// </summary>
        public static string VCRedistNotInstall = "NONE";
    }
}

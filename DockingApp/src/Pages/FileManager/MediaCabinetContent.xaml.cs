using AForge.Video.DirectShow;
using DockingApp.BackUpProc;
using DockingApp.Pages.FileManage;
using static DockingApp.Pages.FileManage.GPS;
using static DockingApp.Pages.FileManage.MapBrowser;
using DockingApp.Resources;
using FirstFloor.ModernUI.Windows.Controls;
using LibVLCSharp.Shared;
using MediaToolkit.Model;
using MediaToolkit.Options;
using Microsoft.AppCenter.Crashes;
using Microsoft.Web.WebView2.Core;
using mshtml;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DockingApp.Pages.FileManager
{
    /// <summary>
    /// MediaCabinetContent.xaml 的互動邏輯
    /// </summary>
    public partial class MediaCabinetContent : UserControl
    {
        /// <summary>
        /// Static, so the current item, the playlist, the index and the open flags are shared
        /// beyond this instance.
        /// </summary>
        public static VideoInfoTable selectVideoInfo;
        DatabaseStructure DB = new DatabaseStructure();

        public static bool isOpen;
        public static bool isFullScreen;
        private bool isClickBtnNextVideo = false;
        public delegate void DelegateShowProgressRing(bool bShow);



        private FileManage.FileManageLayout parentOverview;
        private DataGrid dataListView;

        private Uri playIconUri = new Uri("/Images/FileManager_Play.png", UriKind.Relative);
        private Uri pauseIconUri = new Uri("/Images/FileManager_Pause.png", UriKind.Relative);
        private Uri stopIconUri = new Uri("/Images/FileManager_Stop.png", UriKind.Relative);
        private Uri stopIconUri_Disable = new Uri("/Images/FileManager_Stop_Disable.png", UriKind.Relative);
        private Uri snapshotIconUri = new Uri("/Images/FileManager_Snapshot.png", UriKind.Relative);
        private Uri snapshotIconUri_Disable = new Uri("/Images/FileManager_Snapshot_Disable.png", UriKind.Relative);
        private Uri clipVideoIconUri = new Uri("/Images/FileManager_ClipVideo.png", UriKind.Relative);
        private Uri clipVideoIconUri_Disable = new Uri("/Images/FileManager_ClipVideo_Disable.png", UriKind.Relative);
        private Uri volumeIconUri = new Uri("/Images/FileManager_Volume.png", UriKind.Relative);
        private Uri volumeIconUri_Mute = new Uri("/Images/FileManager_Volume_Mute.png", UriKind.Relative);

        private string selectFileName;
        private string selectFileDate;
        private string selectFilePath;
        private string selectDevice;
        private long selectFileSize;

        private string nowPlayTimeText = "";
        private string totalVideoTimeText = "";

        private string clipVideoStorePath;
        private string getSnapshotStorePath;
        private string clipVideoName;
        private string getSnapshotName;

        private float selctposition;
        private double volume;
        private bool isVolumeMute;
        private bool isWebBrowserLoaded;
        private bool isShowGPS;

        private DateTime clipVideoTime;
        private DateTime getSnapshotTime;

        private DispatcherTimer videoPlayTimer;

        public static List<VideoInfoTable> PlayList = new List<VideoInfoTable>();
        public static int PlayIndex = 0;
        public static bool isMediaCabinetContentCloseClick = false;

        private PlayingTimeSpan nowPlayingTime;
        private PlayingTimeSpan leftClipTime;
        private PlayingTimeSpan rightClipTime;
        public DelegateShowProgressRing delegateShowProgressRing;

        BackgroundWorker SnapshotBackgroundWorker = new BackgroundWorker();
        BackgroundWorker ClipVideoBackgroundWorker = new BackgroundWorker();
        BackgroundWorker parseGPSBackgroundWorker = new BackgroundWorker();

        DispatcherTimer setCenterTimer = new DispatcherTimer();
        object[] mapCenterPosition = new object[2];

        bool isfirstLoadMap = true;
        BackgroundWorker downBtnBackgroundWorker = new BackgroundWorker();

        private System.TimeSpan videoLength;
        private bool isRightChange = false;
        private static Visibility gridSplitterStatus = Visibility.Hidden;

        private HTMLDocumentEvents2_Event iEvent;
        private SemaphoreSlim semaphore = new SemaphoreSlim(0, 1);
        private System.Timers.Timer vlcStopCrashTimer;

        //LibVLC
        LibVLC _libVLC;
        bool is2ShowAnotherVideo = false; 
        LibVLCSharp.Shared.MediaPlayer _mediaPlayer;
        GPSInfo gpsInfo;
        DispatcherTimer _timerPlayerBar = new DispatcherTimer();

        /// <summary>
        /// Position is a 0..1 player fraction. volume uses the slider's 0..100 range.
        /// </summary>
        public MediaCabinetContent(VideoInfoTable videoInfo, long selectFileSize, FileManageLayout parentOverview, float Position, double volume)
        {
            InitializeComponent();
            InitializeMapElement();

            isOpen = true;
            isVolumeMute = false;
            selectVideoInfo = videoInfo;
            selectFileName = videoInfo.FileName;
            selectFileDate = videoInfo.CreateDate;
            selectFilePath = videoInfo.URL;
            selectDevice = videoInfo.Camera;
            this.selectFileSize = selectFileSize;
            this.parentOverview = parentOverview;
            selctposition = Position;
            isShowGPS = videoInfo.SupportGPS;
            this.volume = volume;

            is2ShowAnotherVideo = false;

            vlcStopCrashTimer = new System.Timers.Timer();
            vlcStopCrashTimer.Interval = 300;
            vlcStopCrashTimer.Elapsed += vlcStopCrashTimer_Tick;
            isVlcStopCrash = false;

            clipVideoStorePath = "";
            getSnapshotStorePath = "";
            clipVideoName = "";
            getSnapshotName = "";
            clipVideoTime = new DateTime();
            getSnapshotTime = new DateTime();

            ClipVideoBackgroundWorker.DoWork += new DoWorkEventHandler(ClipVideoBackgroundWorker_DoWork);
            ClipVideoBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ClipVideoBackgroundWorker_RunWorkerCompleted);

            SnapshotBackgroundWorker.DoWork += new DoWorkEventHandler(SnapshotBackgroundWorker_DoWork);
            SnapshotBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SnapshotBackgroundWorker_RunWorkerCompleted);

            nowPlayingTime = new PlayingTimeSpan();
            leftClipTime = new PlayingTimeSpan();
            rightClipTime = new PlayingTimeSpan();
            videoVolumeSlider.Value = volume;
            delegateShowProgressRing = new DelegateShowProgressRing(ShowProgressRing);

            parseGPSBackgroundWorker.DoWork += new DoWorkEventHandler(parseGPSBackgroundWorker_DoWork);
            parseGPSBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(parseGPSBackgroundWorker_RunWorkerCompleted);
            videoTimeSlider.SelectionStart = 0;

            setCenterTimer.Interval = TimeSpan.FromMilliseconds(300);
            setCenterTimer.Tick += setCenterTimerTick;

            _timerPlayerBar.Interval = TimeSpan.FromMilliseconds(100);
            _timerPlayerBar.Tick += __timerPlayerBar_Tick;

            // Loads the native libvlc libraries. This must happen before the LibVLC instance is
            // created.
            LibVLCSharp.Shared.Core.Initialize();
            _libVLC = new LibVLCSharp.Shared.LibVLC();
            _mediaPlayer = new LibVLCSharp.Shared.MediaPlayer(_libVLC);
            vlcPlayer.MediaPlayer = _mediaPlayer;
            
            // OneWayToSource: every write to videoVolumeSlider.Value is pushed into
            // MediaPlayer.Volume. That is how the assignments to the slider's Value set the player
            // volume.
            Binding b = new Binding { Path = new PropertyPath("Volume"), Mode = BindingMode.OneWayToSource, Source = vlcPlayer.MediaPlayer };
            videoVolumeSlider.SetBinding(Slider.ValueProperty, b);

        }

        /// <summary>
        /// Doubles single quotes for a SQL string literal. Null stays null, and concatenating null
        /// yields an empty string, so a null value becomes '' in the statement.
        /// </summary>
        private static string EscapeSqlText(string text)
        {
            return text == null ? null : text.Replace("'", "''");
        }

        private async void setCenterTimerTick(object sender, EventArgs e)
        {
            setCenterTimer.Stop();

            if (gpsInfo.latitude != null && isWebBrowserLoaded)
            {
                // Seconds into the video. GPS samples are indexed one per second, so this value is
                // the sample index. For example, Position 0.25 with Length 120000 ms gives 30,
                // which reads latitude[30]. Past the last sample, the last fix is used.
                int playingTime = Convert.ToInt32(Math.Floor(vlcPlayer.MediaPlayer.Position * vlcPlayer.MediaPlayer.Length / 1000f));
                try
                {
                    object[] location = new object[2];
                    if (playingTime < gpsInfo.latitude.Count)
                    {
                        location[0] = gpsInfo.latitude[playingTime];
                        location[1] = gpsInfo.longitude[playingTime];
                    }
                    else
                    {
                        location[0] = gpsInfo.latitude[gpsInfo.latitude.Count - 1];
                        location[1] = gpsInfo.longitude[gpsInfo.latitude.Count - 1];
                    }

                    WebViewRoute.SetCenter(location);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                };
            }
        }

        public void InitializeMapElement()
        {
            if (global_var.isSupportJavaScriptApi)
            {
                MapBrowser.routeWebView2.NavigationCompleted += new EventHandler<CoreWebView2NavigationCompletedEventArgs>(WebView2Route_NavigationCompleted);
                MapBrowser.routeWebView2.WebMessageReceived += new EventHandler<CoreWebView2WebMessageReceivedEventArgs>(WebView2Route_WebMessageReceived);

                this.routeWebViewWinForm.Margin = new Thickness(1, 0, 1, 1);
                routeWebViewWinForm.Child = MapBrowser.routeWebView2;
                this.MapPanel.Children.Clear();
                this.MapPanel.Children.Add(this.routeWebViewWinForm);
            }
        }

        private void MediaCabinetContent_Loaded(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Title = "";
            videoPlayTimer = new DispatcherTimer();
            videoPlayTimer.Tick += new EventHandler(videoPlayTimer_Tick);
            this.HideButtons();

            // File opening is deferred to ContentRendered, so it runs after the window's first
            // render.
            Window.GetWindow(this).ContentRendered += MediaCabinetContent_ContentRendered;
            Window.GetWindow(this).Closing += MediaCabinetContent_Closing;
            Window.GetWindow(this).SizeChanged += MediaCabinetContent_SizeChanged;
            Window.GetWindow(this).WindowState = WindowState.Maximized;
        }

        private void MediaCabinetContent_ContentRendered(object sender, EventArgs e)
        {
            if (!File.Exists(selectFilePath))
            {
                // The row for the vanished file is removed first. The list refresh is flagged only
                // after the dialog closes.
                string deleteSql = "DELETE FROM " + global_var.DATA_TABLE + " WHERE URL = '" + EscapeSqlText(selectFilePath) + "'";
                DB.SQLiteCmdExecution(global_var.DB_Name, deleteSql);

                DialogText dialogContent_mes = new DialogText();
                dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_FileDeleted;

                var dialogError = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strError,
                    Content = dialogContent_mes,

                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button btn_ok = new Button
                {
                    Content = this.FindResource("strOK"),
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
                };
                dialogError.Buttons = new Button[] { btn_ok, };

                btn_ok.Click += (ss, ee) =>
                {
                    dialogError.Close();

                };
                dialogError.Owner = Window.GetWindow(this);
                dialogError.ShowDialog();
                FileManageLayout.RefreshUI = true;
                return;
            }
            // Compared upper-cased, so the extension constants must be upper case and include the
            // dot.
            string Extension = new FileInfo(selectFilePath).Extension.ToUpper();

            if (Extension == global_var.PHOTO_EXTENSION)
            {
                this.vlcPlayer.Visibility = Visibility.Hidden;
                this.separate_bar.Visibility = Visibility.Collapsed;
                this.imageViewer.Visibility = Visibility.Visible;


                this.RedefineRowGrid(false);

                try
                {
                    ImageSource img = BitmapFromUri(new Uri(selectFilePath));
                    this.imageViewer.Source = img;
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    DialogText dialogContent_mes = new DialogText();
                    dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_FileBroken;

                    var dialogError = new ModernDialog
                    {
                        Title = DockingApp.Resources.Resources.strError,
                        Content = dialogContent_mes,

                        SizeToContent = SizeToContent.WidthAndHeight
                    };

                    Button btn_ok = new Button
                    {
                        Content = this.FindResource("strOK"),
                        Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)

                    };
                    dialogError.Buttons = new Button[] { btn_ok };

                    btn_ok.Click += (ss, ee) =>
                    {
                        dialogError.Close();

                    };
                    dialogError.Owner = Window.GetWindow(this);
                    dialogError.ShowDialog();
                }
            }
            else if (Extension == global_var.VIDEO_EXTENSION || Extension == global_var.VIDEO_MP4_EXTENSION)
            {
                // Play takes its own reference to the media, so the wrapper can be disposed
                // straight after the call.
                using (var media = new Media(_libVLC, selectFilePath))
                {
                    vlcPlayer.MediaPlayer.Play(media);
                }

                this.vlcPlayer.Visibility = Visibility.Visible;
                this.separate_bar.Visibility = Visibility.Visible;
                this.imageViewer.Visibility = Visibility.Hidden;

                videoVolumeSlider.Value = volume;

                int total = 0;

                // Polls on the UI thread every 50 ms. It gives up with the broken-file dialog on
                // the Error state or once the counter passes 1000, which takes about 1.05 s.
                while (vlcPlayer.MediaPlayer.State != LibVLCSharp.Shared.VLCState.Playing)
                {
                    if (vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Error || total > 1000)
                    {
                        this.DisableButtons();

                        DialogText dialogContent_mes = new DialogText();
                        dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_FileBroken;

                        var dialogError = new ModernDialog
                        {
                            Title = DockingApp.Resources.Resources.strError,
                            Content = dialogContent_mes,

                            SizeToContent = SizeToContent.WidthAndHeight
                        };

                        Button btn_ok = new Button
                        {
                            Content = this.FindResource("strOK"),
                            Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)

                        };
                        dialogError.Buttons = new Button[] { btn_ok };

                        btn_ok.Click += (ss, ee) =>
                        {
                            dialogError.Close();

                        };
                        dialogError.Owner = Window.GetWindow(this);
                        dialogError.ShowDialog();

                        return;
                    }
                    Thread.Sleep(50);
                    total += 50;
                }

                isFullScreen = true;

                // The map row appears only for files flagged as having GPS, and only when the
                // JavaScript map API is enabled.
                if (isShowGPS && global_var.isSupportJavaScriptApi)
                {
                    showGPS();
                    RedefineRowGrid(true);
                }
                else
                {
                    RedefineRowGrid(false);
                }

                videoVolumeSlider.Visibility = Visibility.Hidden;
                // The saved position, a 0..1 fraction, is applied only after the player reports
                // Playing, so there is loaded media to seek in.
                vlcPlayer.MediaPlayer.Position = selctposition;
                this.BtnPlayPauseVideo.IconData = FindResource("VideoPause") as Geometry;
                this.EnableButtons();
                this.showButtons();
                Console.WriteLine(vlcPlayer.MediaPlayer.Fps);
                videoLength = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                // Slider units are milliseconds. For example, 1 min 5.250 s gives 65 * 1000 + 250
                // = 65250. Days in the TimeSpan are not counted.
                videoTimeSlider.Maximum = (((videoLength.Hours * 60 * 60) + (videoLength.Minutes * 60) + videoLength.Seconds) * 1000) + videoLength.Milliseconds;
                videoTimeSlider.Value = 0;
                videoTimeSlider.SelectionStart = 0;
                videoTimeSlider.SelectionEnd = videoTimeSlider.Maximum;
                videoTimeSlider.IsSelectionRangeEnabled = true;

                leftClipSlider.Maximum = this.videoTimeSlider.Maximum;
                rightClipSlider.Maximum = this.videoTimeSlider.Maximum;
                leftClipSlider.Value = 0;
                rightClipSlider.Value = this.videoTimeSlider.Maximum;
                leftClipTime.Hours = 0;
                leftClipTime.Minutes = 0;
                leftClipTime.Seconds = 0;
                leftClipTime.Milliseconds = 0;
                rightClipTime.Hours = videoLength.Hours;
                rightClipTime.Minutes = videoLength.Minutes;
                rightClipTime.Seconds = videoLength.Seconds;
                rightClipTime.Milliseconds = videoLength.Milliseconds;
                // Only minutes and seconds are shown. A 1 h 5 min 30 s video reads 05:30.
                totalVideoTimeText = (videoLength.Minutes).ToString("D2") + ":" + (videoLength.Seconds).ToString("D2");
                // One timer tick per frame. At 30 fps the interval is 1000 / 30 ≈ 33.3 ms.
                videoPlayTimer.Interval = vlcPlayer.MediaPlayer.Fps > 0 ? TimeSpan.FromMilliseconds(1000 / vlcPlayer.MediaPlayer.Fps) : _timerPlayerBar.Interval;
                videoPlayTimer.Start();
            }
            else
            {
                DialogText dialogContent_mes = new DialogText();
                dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_ErrorFormat;

                var dialogError = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strError,
                    Content = dialogContent_mes,

                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button btn_ok = new Button
                {
                    Content = this.FindResource("strOK"),
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
                };
                dialogError.Buttons = new Button[] { btn_ok };

                btn_ok.Click += (ss, ee) =>
                {
                    dialogError.Close();

                };
                dialogError.Owner = Window.GetWindow(this);
                dialogError.ShowDialog();
            }
        }

        private void RedefineRowGrid(bool isShowMap)
        {
            if (isShowMap)
            {
                // The map takes 40% of the height under the player.
                TopRow.Height = new GridLength(0.6, GridUnitType.Star);
                BottomRow.Height = new GridLength(0.4, GridUnitType.Star);
                gridSplitter.Visibility = Visibility.Visible;
                MapGrid.Visibility = Visibility.Visible;
            }
            else
            {
                TopRow.Height = new GridLength(1, GridUnitType.Star);
                BottomRow.Height = new GridLength(0);
                MapGrid.Visibility = Visibility.Collapsed;
                gridSplitter.Visibility = Visibility.Collapsed;
            }

            // gridSplitterStatus is static, so the size pass reruns only when the splitter's
            // visibility actually changes, even across viewer instances. The handler ignores its
            // null arguments.
            if (gridSplitterStatus != gridSplitter.Visibility)
            {
                MediaCabinetContent_SizeChanged(this, null);
            }
            gridSplitterStatus = gridSplitter.Visibility;

        }

        /// <summary>
        /// Display GPS information
        /// </summary>
        public void showGPS()
        {
            if (!parseGPSBackgroundWorker.IsBusy)
            {
                parseGPSBackgroundWorker.RunWorkerAsync(selectVideoInfo);
            }
        }

        private void parseGPSBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            gpsInfo = new GPSInfo();
            if (e.Argument == null)
            {
                return;
            }

            GPS GPS = new GPS(e.Argument as VideoInfoTable);
            gpsInfo = GPS.gpsInfo;

        }

        private async void parseGPSBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Builds the polyline script covering segments 0 to Count - 1.
            if (gpsInfo.Segments.Count > 0)
            {
                GoogleMapScript.GeneratePolylineScriptText(gpsInfo.Segments.Count, 0, gpsInfo.Segments.Count - 1);
            }
            if (gpsInfo.latitude.Count > 0 && gpsInfo.longitude.Count > 0 && gpsInfo.Segments.Count > 0)
            {
                if (global_var.NetWorkStatus && global_var.isSupportJavaScriptApi)
                {
                    // The map opens centred on the first sample of the first segment.
                    LoadGoogleMap(gpsInfo.latitude[gpsInfo.Segments[0]], gpsInfo.longitude[gpsInfo.Segments[0]]);

                    try
                    {
                        double waitSeconds = 10;
                        // SemaphoreSlim(0, 1) starts unsignalled and is released by
                        // NavigationCompleted. WaitAsync with a timeout returns false after 10 s
                        // instead of throwing, and drawing goes ahead either way.
                        await semaphore.WaitAsync(TimeSpan.FromSeconds(waitSeconds));

                        Console.WriteLine("wait loadComplete");
                    }
                    catch (Exception exc)
                    {
                        Console.WriteLine(exc.Message);
                        HandleException(exc);

                    }
                    this.SetGoogleMap(false);
                    this.MapGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    double waitSeconds = 10;
                    ShowConnectionLost();
                    await semaphore.WaitAsync(TimeSpan.FromSeconds(waitSeconds));
                }
            }
        }

        /// <summary>
        /// load GoogleMap
        /// </summary>
        private void LoadGoogleMap(double x, double y)
        {
            try
            {
                var scriptText = GoogleMapScript.LoadGoogleMapScriptText(x, y);

                MapBrowser.routeWebView2.NavigateToString(scriptText);

                Console.WriteLine("NavigateToString = {0}", DateTime.Now.ToString("hh.mm.ss.ffffff"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace.ToString());
                HandleException(ex);

            }
        }
        private async void ShowConnectionLost()
        {
            try
            {
                var scriptText = GoogleMapScript.connectionLostScriptText();
                if (MapBrowser.routeWebView2.CoreWebView2 == null)
                {
                    // The core must exist before a virtual host mapping can be set. It is created
                    // here with its user data in the temp folder.
                    var webView2Environment = await CoreWebView2Environment.CreateAsync(userDataFolder: Path.GetTempPath(), options: new CoreWebView2EnvironmentOptions());
                    await MapBrowser.routeWebView2.EnsureCoreWebView2Async(webView2Environment);
                }

                string rootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string pathOfImgSource = Path.Combine(rootPath, "Images");
                // Lets the offline page load images from the app's Images folder through the host
                // name ImgSourceFiles.
                MapBrowser.routeWebView2.CoreWebView2.SetVirtualHostNameToFolderMapping("ImgSourceFiles", pathOfImgSource, CoreWebView2HostResourceAccessKind.Allow);

                MapBrowser.routeWebView2.NavigateToString(scriptText);

                Console.WriteLine("NavigateToString = {0}", DateTime.Now.ToString("hh.mm.ss.ffffff"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private void SetGoogleMap(bool drawGroupPath)
        {
            Console.WriteLine("isWebBrowserLoaded = {0}", isWebBrowserLoaded);
            if (gpsInfo.latitude.Count > 0 && gpsInfo.longitude.Count > 0 && gpsInfo.Segments.Count > 0)
            {
                if (gpsInfo.Segments.Count > 0)
                {
                    object[] param = new object[2];
                    List<double> lat_double = new List<double>();
                    List<double> long_double = new List<double>();
                    double lat = 0;
                    double log = 0;
                    for (int i = 0; i < gpsInfo.latitude.Count; i++)
                    {
                        if (GPS.isEqualAbs10K(gpsInfo.latitude[i]) == false && GPS.isEqualAbs10K(gpsInfo.longitude[i]) == false)
                        {
                            lat = gpsInfo.latitude[i];
                            log = gpsInfo.longitude[i];

                            lat_double.Add(lat);
                            long_double.Add(log);

                        }
                    }


                    // The centre and mapCenterPosition both start at the first fix of the first
                    // segment.
                    param[0] = gpsInfo.latitude[gpsInfo.Segments[0]];
                    param[1] = gpsInfo.longitude[gpsInfo.Segments[0]];

                    mapCenterPosition[0] = gpsInfo.latitude[gpsInfo.Segments[0]];
                    mapCenterPosition[1] = gpsInfo.longitude[gpsInfo.Segments[0]];
                    WebViewRoute.SetCenter(param);
                    // When the first segment starts after index 0, the opening seconds have no
                    // segment and the map shows lost signal.
                    if (gpsInfo.Segments[0] != 0)
                    {
                        WebViewRoute.LoseSignal();
                    }

                }
                else
                {
                    WebViewRoute.LoseSignal();
                }

            }

            // Segment i covers indices from Segments[i] up to, but not including, Segments[i + 1].
            // The last segment runs to the end of the list. For example, Segments {0, 40} with 100
            // samples gives 0..39 and 40..99. Segments must be ascending for this to hold.
            for (int i = 0; i < gpsInfo.Segments.Count; i++)
            {
                for (int x = gpsInfo.Segments[i]; x < gpsInfo.latitude.Count; x++)
                {
                    if (gpsInfo.Segments.Count - 1 > i && x >= gpsInfo.Segments[i + 1])
                    {
                        break;
                    }

                    object[] param = new object[2];
                    param[0] = gpsInfo.latitude[Convert.ToInt32(x)];
                    param[1] = gpsInfo.longitude[Convert.ToInt32(x)];

                    // Samples that fail the isEqualAbs10K test are left off the polyline but still
                    // keep their index, so the per-second mapping stays intact.
                    if (GPS.isEqualAbs10K((double)param[0]) == false && GPS.isEqualAbs10K((double)param[1]) == false)
                    {
                        WebViewRoute.AddPoint(i, param);
                    }
                }
            }

            // One-shot timer: its Tick stops it first. The map is recentred on the playback
            // position 300 ms after the points are added.
            setCenterTimer.Start();
        }

        private void WebView2Route_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (MapBrowser.routeWebView2.CoreWebView2 == null)
            {
                return;
            }

            if (e.IsSuccess == false)
            {
                return;
            }
            Console.WriteLine("complete = {0}", DateTime.Now.ToString("hh.mm.ss.ffffff"));
            Thread.Sleep(10);
            // Wakes the waiter in parseGPSBackgroundWorker_RunWorkerCompleted. Map messages are
            // accepted only after the flag below is set.
            semaphore.Release();
            isWebBrowserLoaded = true;
        }

        private async void WebView2Route_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            JObject jObject = JObject.Parse(e.WebMessageAsJson);
            Console.WriteLine("jObject = " + jObject.ToString());
            // Messages that arrive before the page has loaded, or while offline, are dropped.
            if (isWebBrowserLoaded == false)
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

                    // Value arrives as "lat,lon".
                    string[] ValueGroup = jObject["Value"].ToString().Split(',');
                    double lat = Convert.ToDouble(ValueGroup[0]);
                    double lon = Convert.ToDouble(ValueGroup[1]);
                    double distance = 0.1;
                    int distance_idx = 0;

                    if (gpsInfo.latitude != null)
                    {
                        for (int i = 0; i < gpsInfo.latitude.Count; i++)
                        {
                            var tmp_dis = GetDistance(lat, lon, gpsInfo.latitude[i], gpsInfo.longitude[i]);
                            // Only samples closer than 0.1 km (100 m) to the clicked point
                            // qualify. The nearest one wins, and on a tie the earlier index is
                            // kept because the comparison is strict.
                            if (tmp_dis < distance)
                            {
                                distance = tmp_dis;
                                distance_idx = i;
                            }
                        }

                        // No sample within 100 m means no seek. The marker is still reset below.
                        if (distance < 0.1)
                        {
                            Console.WriteLine("index = {0}", distance_idx);
                            // Turns the matching sample index (one per second) back into a 0..1
                            // player position. For example, index 30 in a 120000 ms video gives 30
                            // / 120 = 0.25.
                            float jumpSecond = distance_idx /(vlcPlayer.MediaPlayer.Length / 1000.0f); 
                            vlcPlayer.MediaPlayer.Position = jumpSecond;
                            object[] param = new object[2];
                            param[0] = gpsInfo.latitude[distance_idx];
                            param[1] = gpsInfo.longitude[distance_idx];
                            WebViewRoute.SetVehicle(param);
                        }
                    }

                    WebViewRoute.ResetMarker();
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
            else if (jObject["Action"].ToString() == "PressKey")
            {
                BtnFullSizeExit_Click(null, null);
            }


        }

        #region 計算距離
        /// <summary>
        /// Great-circle distance between two coordinates in kilometres
        /// </summary>
        public double GetDistance(double Lat1, double Long1, double Lat2, double Long2)
        {
            double dLat1InRad = ConvertDegreeToRadians(Lat1);

            double dLat2InRad = ConvertDegreeToRadians(Lat2);

            double dLongitudeDiff = ConvertDegreeToRadians(Long1) - ConvertDegreeToRadians(Long2);

            // Intermediate result a.

            double a = Math.Sin(dLat1InRad) * Math.Sin(dLat2InRad) + Math.Cos(dLat1InRad) * Math.Cos(dLat2InRad) * Math.Cos(dLongitudeDiff);

            double dEarthRadius = 6371.0;
            // Spherical law of cosines with a mean Earth radius of 6371 km, so the result is in
            // kilometres. For example, one degree of latitude gives about 111.19 km.
            double dDistance = (Math.Acos(a) * dEarthRadius);

            return dDistance;
        }

        /// <summary>
        /// Convert Degree To Radians
        /// </summary>
        private double ConvertDegreeToRadians(double degrees)
        {
            return (Math.PI / 180) * degrees;
        }
        #endregion

        /// <summary>
        /// Moves the vehicle marker to the sample for the current second. It does nothing while
        /// offline or before the page has loaded.
        /// </summary>
        private void setPositionWithPlayProgress()
        {
            if (!global_var.NetWorkStatus)
            {
                return;
            }

            if (gpsInfo.latitude != null && isWebBrowserLoaded)
            {
                int playingTime = Convert.ToInt32(Math.Floor(this.vlcPlayer.MediaPlayer.Position * vlcPlayer.MediaPlayer.Length / 1000f));

                try
                {
                    if (playingTime < gpsInfo.latitude.Count)
                    {
                        object[] param = new object[2];
                        param[0] = gpsInfo.latitude[playingTime];
                        param[1] = gpsInfo.longitude[playingTime];
                        WebViewRoute.SetVehicle(param);
                    }
                    else
                    {
                        object[] param = new object[2];
                        param[0] = gpsInfo.latitude[gpsInfo.latitude.Count - 1];
                        param[1] = gpsInfo.longitude[gpsInfo.latitude.Count - 1];
                        WebViewRoute.SetVehicle(param);
                    }

                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
        }


        public void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                                                  new Action(delegate { }));
        }


        /// <summary>
        /// OnLoad decodes the pixels at EndInit, so the file is not held open afterwards.
        /// IgnoreImageCache and BypassCache make a file rewritten under the same path be read
        /// again.
        /// </summary>
        public static ImageSource BitmapFromUri(Uri source)
        {
            var bitmap = new System.Windows.Media.Imaging.BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.None;
            bitmap.UriCachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);
            bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            bitmap.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
            bitmap.UriSource = source;
            bitmap.EndInit();
            return bitmap;
        }

        private void MediaCabinetContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Console.WriteLine("MediaCabinetContent. {0}, {1}", this.RenderSize.Width, this.RenderSize.Height);
            Console.WriteLine("Window. {0}, {1}", Window.GetWindow(this).RenderSize.Width, Window.GetWindow(this).RenderSize.Height);
            // 330 px of the width is left for the controls beside the sliders.
            videoTimeSlider.Width = this.RenderSize.Width - 330;
            leftClipSlider.Width = this.RenderSize.Width - 330;
            rightClipSlider.Width = this.RenderSize.Width - 330;
            if (MapGrid.Visibility == Visibility.Visible)
            {
                // With the map showing, the player row is kept between 50% and 85% of the control
                // height, which bounds the splitter drag.
                TopRow.MinHeight = this.RenderSize.Height * 0.5;
                TopRow.MaxHeight = this.RenderSize.Height * 0.85;

            }
            else
            {
                TopRow.MaxHeight = this.RenderSize.Height;
            }
        }

        private void BtnFullSizeExit_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        public void BtnFullSize_Click(object sender, EventArgs e)
        {
            if (MapGrid.Visibility == Visibility.Visible)
            {
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_HideMap, null, null);
            }
            else
            {
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_ShowMap, null, null);
            }
        }

        private void MediaCabinetContent_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled while a snapshot or clip is still being written, so the worker
            // never outlives the window.
            if (SnapshotBackgroundWorker.IsBusy)
            {
                DialogText dialogContent_mes = new DialogText();
                dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_SnapshotBusy;

                var dialogWarning = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strWarning,
                    Content = dialogContent_mes,

                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button btn_ok = new Button
                {
                    Content = this.FindResource("strOK"),
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)

                };
                dialogWarning.Buttons = new Button[] { btn_ok };

                btn_ok.Click += (ss, ee) =>
                {
                    dialogWarning.Close();

                };
                dialogWarning.Owner = Window.GetWindow(this);
                dialogWarning.ShowDialog();
                e.Cancel = true;

                return;
            }
            else if (ClipVideoBackgroundWorker.IsBusy)
            {
                DialogText dialogContent_mes = new DialogText();
                dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_ClipBusy;

                var dialogWarning = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strWarning,
                    Content = dialogContent_mes,

                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button btn_ok = new Button
                {
                    Content = this.FindResource("strOK"),
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)

                };
                dialogWarning.Buttons = new Button[] { btn_ok };

                btn_ok.Click += (ss, ee) =>
                {
                    dialogWarning.Close();

                };
                dialogWarning.Owner = Window.GetWindow(this);
                dialogWarning.ShowDialog();
                e.Cancel = true;

                return;
            }
            // routeWebView2 is held by MapBrowser and outlives this control. Without
            // unsubscribing, a closed viewer would keep receiving navigation and message events.
            if (global_var.isSupportJavaScriptApi)
            {
                MapBrowser.routeWebView2.NavigationCompleted -= WebView2Route_NavigationCompleted;
                MapBrowser.routeWebView2.WebMessageReceived -= WebView2Route_WebMessageReceived;
            }
            videoPlayTimer.Stop();
            // Position, state and volume are saved before Stop so that the caller can resume from
            // the same point after the window closes.
            global_var.vlcPosition = vlcPlayer.MediaPlayer.Position;
            global_var.vlcState = vlcPlayer.MediaPlayer.State;
            global_var.vlcVolume = vlcPlayer.MediaPlayer.Volume;
            vlcPlayer.MediaPlayer.Stop();
            vlcPlayer.Dispose();
            e.Cancel = false;
        }

        bool isVlcStopCrash = false;

        private void videoPlayTimer_Tick(object sender, EventArgs e)
        {
            // Set at the end of VideoPlayer_ShowAnother, whose closing toggle call pauses the clip
            // that has just started playing. The first tick that sees Paused toggles it back to
            // playing and clears the flag, so a newly selected video starts playing.
            if(is2ShowAnotherVideo)
            {
                if (vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Paused)
                {
                    BtnPlayPauseVideo_Click(null, null);
                    is2ShowAnotherVideo = false;
                }
            }
            // A stopped or ended player is reloaded here rather than left idle. The file is played
            // again, the player seeks to the left clip mark, and then it pauses with the timer
            // off, ready for the next Play.
            if (vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Ended ||
                vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Stopped)
            {
                bool stopFlag = false;
                if (vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Ended)
                {
                    stopFlag = true;
                }

                videoTimeSlider.Value = 0;
                imageViewer.Visibility = Visibility.Visible;
                vlcPlayer.Visibility = Visibility.Hidden;
                this.BtnPlayPauseVideo.IconData = FindResource("VideoPlay") as Geometry;
                
                using (var media = new Media(_libVLC, selectFilePath))
                {
                    vlcPlayer.MediaPlayer.Play(media);
                }

                while (vlcPlayer.MediaPlayer.State != LibVLCSharp.Shared.VLCState.Playing)
                {
                    if (vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Error)
                    {
                        videoPlayTimer.Stop();
                        this.DisableButtons();
                        return;
                    }
                    System.Threading.Thread.Sleep(50);
                }

                videoTimeSlider.Maximum = (((videoLength.Hours * 60 * 60) + (videoLength.Minutes * 60) + videoLength.Seconds) * 1000) + videoLength.Milliseconds;
                videoTimeSlider.Value = leftClipSlider.Value;
                // The left clip mark in milliseconds divided by the maximum gives the player
                // fraction. For example, 16312 of 65250 gives 0.25.
                vlcPlayer.MediaPlayer.Position = (float)(leftClipSlider.Value / videoTimeSlider.Maximum);
                videoTimeSlider.SelectionStart = leftClipSlider.Value;
                videoTimeSlider.SelectionEnd = rightClipSlider.Value;
                videoPlayTimer.Interval = vlcPlayer.MediaPlayer.Fps > 0 ? TimeSpan.FromMilliseconds(1000 / vlcPlayer.MediaPlayer.Fps) : _timerPlayerBar.Interval;
                separate_bar.Visibility = Visibility.Visible;
                vlcPlayer.Visibility = Visibility.Visible;


                if (stopFlag)
                {
                    // After a natural end, the player rewinds to the start instead of to the left
                    // clip mark.
                    vlcPlayer.MediaPlayer.Position = 0.0f;
                }

                vlcPlayer.MediaPlayer.Pause();
            
                videoPlayTimer.Stop();
            }

            // Passing the right clip handle during playback stops the player. The next tick then
            // takes the Stopped branch above and parks the player at the left clip mark.
            if (videoTimeSlider.Value > rightClipSlider.Value && vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Playing)
            {
                vlcPlayer.MediaPlayer.Stop();
            }


            // Converts the 0..1 player position to slider milliseconds. For example, 0.5 on a
            // 65250 maximum gives 32625.
            videoTimeSlider.Value = vlcPlayer.MediaPlayer.Position * videoTimeSlider.Maximum;
            videoTimeSlider.SelectionEnd = videoTimeSlider.Value;
            // Splits slider milliseconds into fields. For example, 83500 gives 500 ms, 23 s and 1
            // min.
            nowPlayingTime.Milliseconds = (Int32)(Math.Round(videoTimeSlider.Value, MidpointRounding.AwayFromZero)) % 1000;
            nowPlayingTime.Seconds = (int)((videoTimeSlider.Value / 1000) % 60);
            nowPlayingTime.Minutes = (int)((videoTimeSlider.Value / 1000 / 60) % 60);
            nowPlayingTime.Hours = (int)((videoTimeSlider.Value / 1000 / 60 / 60) % 60);
            nowPlayTimeText = nowPlayingTime.Minutes.ToString("D2") + ":" + nowPlayingTime.Seconds.ToString("D2");

            // The time text advances only while playing or while the trim buttons are visible, so
            // a paused display keeps its last value.
            if (vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Playing || BtnAddClipVideo.IsVisible == true)
            {
                durationTimeText.Text = nowPlayTimeText + "/" + totalVideoTimeText;
            }

            global_var.vlcPosition = vlcPlayer.MediaPlayer.Position;
            global_var.vlcState = vlcPlayer.MediaPlayer.State;
            global_var.vlcVolume = vlcPlayer.MediaPlayer.Volume;
            
            setPositionWithPlayProgress();

        }

        private void vlcStopCrashTimer_Tick(object sender, EventArgs e)
        {
        }

        private void BtnPlayPauseVideo_Click(object sender, EventArgs e)
        {
            if (vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Playing)
            {
                this.BtnPlayPauseVideo.IconData = FindResource("VideoPlay") as Geometry;
                vlcPlayer.MediaPlayer.Pause();

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Pause, null, null);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>{
                            {TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Pause},
                        }, TrackingClasses_GA4.EventName.FullScreen);
            }
            else if (vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Paused || vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Ended)
            {
                this.BtnPlayPauseVideo.IconData = FindResource("VideoPause") as Geometry;
                if (isRightChange)
                {
                    double CurrentPostion = leftClipSlider.Value / rightClipSlider.Maximum;
                    vlcPlayer.MediaPlayer.Position = (float)CurrentPostion;
                    isRightChange = false;
                }
                vlcPlayer.MediaPlayer.Play();

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Play, null, null);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>{
                            {TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Play},
                        }, TrackingClasses_GA4.EventName.FullScreen);

                if (videoPlayTimer.IsEnabled == false)
                {
                    videoPlayTimer.Start();
                }
            }
            else if (vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Stopped)
            {
                vlcPlayer.MediaPlayer.Play();

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Play, null, null);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>{
                            {TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Play},
                        }, TrackingClasses_GA4.EventName.FullScreen);

                bool flag;
                do
                {
                    flag = vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Playing;
                    if (!flag)
                    {
                        if (vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Error)
                        {
                            return;
                        }
                        Thread.Sleep(50);
                    }
                }while (flag != true);
                if (isVolumeMute == true)
                {
                    vlcPlayer.MediaPlayer.Volume = 0;
                }
                videoPlayTimer.Start();
            }
        }

        private void BtnPreviousVideo_Click(object sender, EventArgs e)
        {
            isClickBtnNextVideo = false;
            // Steps back, wrapping from the first entry to the last.
            PlayIndex -= 1;

            if (PlayIndex < 0)
            {
                PlayIndex = PlayList.Count - 1;
            }


            VideoPlayer_ShowAnother(PlayList[PlayIndex]);
        }

        private void BtnNextVideo_Click(object sender, EventArgs e)
        {
            isClickBtnNextVideo = true;
            // Steps forward, wrapping from the last entry to the first.
            PlayIndex += 1;

            if (PlayIndex >= PlayList.Count)
            {
                PlayIndex = 0;
            }


            VideoPlayer_ShowAnother(PlayList[PlayIndex]);
        }

        private void vlcPlayerStopFunc()
        {
            vlcPlayer.MediaPlayer.Stop();
        }

        public void VideoPlayer_ShowAnother(VideoInfoTable videoInfo, long anotherSelectFileSize = 0)
        {
            selectVideoInfo = videoInfo;
            // The playlist index follows the shown item when it is in PlayList. Otherwise
            // PlayIndex is left as it was.
            int selectIndex = PlayList.IndexOf(videoInfo);
            if (selectIndex >= 0 && PlayIndex != selectIndex)
            {
                PlayIndex = selectIndex;
            }
            selectFileName = videoInfo.FileName;
            selectFileDate = videoInfo.CreateDate;
            selectFilePath = videoInfo.URL;
            selectDevice = videoInfo.Camera;
            selectFileSize = anotherSelectFileSize;
            Console.WriteLine("global_var.nowQueryPlayIndex = {0}", PlayIndex);
            // The timer is stopped before the player so that no tick sees Stopped and runs the
            // reload branch in the middle of the switch.
            videoPlayTimer.Stop();
            if (vlcPlayer.MediaPlayer.CanPause)
            {
                vlcPlayer.MediaPlayer.Stop();
            }
            videoTimeSlider.Value = 0;
            durationTimeText.Text = "00:00/00:00";
            imageViewer.Source = null;
            this.HideButtons();

            string selectSQL = "SELECT * FROM " + global_var.DATA_TABLE + " WHERE URL = '" + EscapeSqlText(selectFilePath) + "' AND CAMERA = '" + EscapeSqlText(selectDevice) + "';";
            System.Data.SQLite.SQLiteDataReader GPSReader = DB.SQLiteCmdResultData(global_var.DB_Name, selectSQL);

            while (GPSReader.Read())
            {
            }
            GPSReader.Close();

            // A file that vanished from disk loses its database row. After the dialog, viewing
            // moves on in the direction of the last Previous/Next press.
            if (File.Exists(selectFilePath) == false)
            {
                Console.WriteLine("global_var.nowQueryPlayIndex = {0}", PlayIndex);
                string deleteSql = "DELETE FROM " + global_var.DATA_TABLE + " WHERE URL = '" + EscapeSqlText(selectFilePath) + "'";
                DB.SQLiteCmdExecution(global_var.DB_Name, deleteSql);
                FileManageLayout.RefreshUI = true;

                DialogText dialogContent_mes = new DialogText();
                dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_FileDeleted;

                var dialogError = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strError,
                    Content = dialogContent_mes,

                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button btn_ok = new Button
                {
                    Content = this.FindResource("strOK"),
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
                };
                dialogError.Buttons = new Button[] { btn_ok };

                btn_ok.Click += (ss, ee) =>
                {
                    dialogError.Close();

                };
                dialogError.Owner = Window.GetWindow(this);
                dialogError.ShowDialog();

                // Pumps the message loop every 200 ms until FileManageLayout's refresh worker is
                // idle, so the next step works on a settled list.
                while (FileManageLayout.refreshDataListViewBackgroundWorker.IsBusy)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(200);
                }
                Console.WriteLine("global_var.nowQueryPlayIndex = {0}", PlayIndex);

                if (isClickBtnNextVideo)
                {
                    BtnNextVideo_Click(null, null);
                }
                else
                {
                    BtnPreviousVideo_Click(null, null);
                }

                return;

            }
            string Extension = new FileInfo(selectFilePath).Extension.ToUpper();

            if (Extension == global_var.PHOTO_EXTENSION)
            {
                this.vlcPlayer.Visibility = Visibility.Hidden;
                this.separate_bar.Visibility = Visibility.Collapsed;
                this.imageViewer.Visibility = Visibility.Visible;

                this.RedefineRowGrid(false);

                try
                {
                    ImageSource img = BitmapFromUri(new Uri(selectFilePath));
                    this.imageViewer.Source = img;
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    DialogText dialogContent_mes = new DialogText();
                    dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_FileBroken;

                    var dialogError = new ModernDialog
                    {
                        Title = DockingApp.Resources.Resources.strError,
                        Content = dialogContent_mes,

                        SizeToContent = SizeToContent.WidthAndHeight
                    };

                    Button btn_ok = new Button
                    {
                        Content = this.FindResource("strOK"),
                        Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)

                    };
                    dialogError.Buttons = new Button[] { btn_ok };

                    btn_ok.Click += (ss, ee) =>
                    {
                        dialogError.Close();

                    };
                    dialogError.Owner = Window.GetWindow(this);
                    dialogError.ShowDialog();

                }
            }
            else if (Extension == global_var.VIDEO_EXTENSION || Extension == global_var.VIDEO_MP4_EXTENSION)
            {
                vlcPlayer.Focus();
                this.separate_bar.Visibility = Visibility.Visible;
                this.vlcPlayer.Visibility = Visibility.Visible;
                this.imageViewer.Visibility = Visibility.Hidden;
                global_var.checkVideoFileStatus = 0;

                if (isVlcStopCrash == false)
                {
                    using (var media = new Media(_libVLC, selectFilePath))
                    {
                        vlcPlayer.MediaPlayer.Play(media);
                    }

                    int total = 0;

                    while (vlcPlayer.MediaPlayer.State != LibVLCSharp.Shared.VLCState.Playing)
                    {
                        if (vlcPlayer.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Error || total > 1000)
                        {
                            this.DisableButtons();

                            DialogText dialogContent_mes = new DialogText();
                            dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_FileBroken;

                            var dialogError = new ModernDialog
                            {
                                Title = DockingApp.Resources.Resources.strError,
                                Content = dialogContent_mes,

                                SizeToContent = SizeToContent.WidthAndHeight
                            };

                            Button btn_ok = new Button
                            {
                                Content = this.FindResource("strOK"),
                                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)

                            };
                            dialogError.Buttons = new Button[] { btn_ok };

                            btn_ok.Click += (ss, ee) =>
                            {
                                dialogError.Close();

                            };
                            dialogError.Owner = Window.GetWindow(this);
                            dialogError.ShowDialog();

                            return;
                        }
                        Thread.Sleep(50);
                        total += 50;
                    }

                    // The mute state is carried over to each newly opened file.
                    if (isVolumeMute)
                    {
                        vlcPlayer.MediaPlayer.Volume = 0;
                    }

                    isShowGPS = videoInfo.SupportGPS;

                    Console.WriteLine("vlcPlayer.IsMute = {0}", vlcPlayer.MediaPlayer.Mute);
                    this.EnableButtons();
                    this.showButtons();
                    Console.WriteLine(vlcPlayer.MediaPlayer.Fps);
                    videoLength = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
                    videoTimeSlider.Maximum = (((videoLength.Hours * 60 * 60) + (videoLength.Minutes * 60) + videoLength.Seconds) * 1000) + videoLength.Milliseconds;

                    videoTimeSlider.Value = 0;
                    Console.WriteLine("vlcPlayer.IsMute = {0}", vlcPlayer.MediaPlayer.Mute);
                    videoTimeSlider.SelectionStart = 0;
                    videoTimeSlider.SelectionEnd = this.videoTimeSlider.Maximum;
                    videoTimeSlider.IsSelectionRangeEnabled = true;
                    videoTimeSlider.Value = 0;

                    leftClipTime.Hours = 0;
                    leftClipTime.Minutes = 0;
                    leftClipTime.Seconds = 0;
                    leftClipTime.Milliseconds = 0;
                    rightClipTime.Hours = videoLength.Hours;
                    rightClipTime.Minutes = videoLength.Minutes;
                    rightClipTime.Seconds = videoLength.Seconds;
                    rightClipTime.Milliseconds = videoLength.Milliseconds;
                    leftClipSlider.Value = 0;
                    leftClipSlider.Maximum = this.videoTimeSlider.Maximum;
                    rightClipSlider.Value = this.videoTimeSlider.Maximum;
                    rightClipSlider.Maximum = this.videoTimeSlider.Maximum;

                    if (isShowGPS && global_var.isSupportJavaScriptApi)
                    {
                        showGPS();
                        RedefineRowGrid(true);
                    }
                    else
                    {
                        RedefineRowGrid(false);
                    }

                    totalVideoTimeText = (videoLength.Minutes).ToString("D2") + ":" + (videoLength.Seconds).ToString("D2");
                    videoPlayTimer.Interval = TimeSpan.FromMilliseconds(1000 / vlcPlayer.MediaPlayer.Fps);
                    videoPlayTimer.Start();
                    // The toggle call below pauses the new clip at once. The flag makes the next
                    // timer tick resume it.
                    is2ShowAnotherVideo = true;
                    BtnPlayPauseVideo_Click(null, null);
                    return;
                }

                vlcStopCrashTimer.Enabled = true;
                return;
            }
            else
            {
                DialogText dialogContent_mes = new DialogText();
                dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_ErrorFormat;

                var dialogError = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strError,
                    Content = dialogContent_mes,

                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button btn_ok = new Button
                {
                    Content = this.FindResource("strOK"),
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)

                };
                dialogError.Buttons = new Button[] { btn_ok };

                btn_ok.Click += (ss, ee) =>
                {
                    dialogError.Close();

                };
                dialogError.Owner = Window.GetWindow(this);
                dialogError.ShowDialog();
            }
        }

        private void HideButtons()
        {
            this.BtnPlayPauseVideo.Visibility = Visibility.Hidden;
            this.BtnSnapshot.Visibility = Visibility.Hidden;
            this.BtnAddClipVideo.Visibility = Visibility.Hidden;
            this.BtnVideoVolume.Visibility = Visibility.Hidden;
            this.durationTimeText.Visibility = Visibility.Hidden;
            this.videoTimeSlider.Visibility = Visibility.Hidden;
            leftClipSlider.Visibility = Visibility.Hidden;
            rightClipSlider.Visibility = Visibility.Hidden;
            this.videoVolumeSlider.Visibility = Visibility.Hidden;

        }

        private void showButtons()
        {
            this.BtnPlayPauseVideo.Visibility = Visibility.Visible;
            this.BtnSnapshot.Visibility = Visibility.Visible;
            this.BtnAddClipVideo.Visibility = Visibility.Visible;
            this.BtnVideoVolume.Visibility = Visibility.Visible;
            this.durationTimeText.Visibility = Visibility.Visible;
            this.videoTimeSlider.Visibility = Visibility.Visible;
        }

        private void DisableButtons()
        {
            this.BtnPlayPauseVideo.IsEnabled = false;
            this.BtnSnapshot.IsEnabled = false;
            this.BtnVideoVolume.IsEnabled = false;
            this.BtnAddClipVideo.IsEnabled = false;
            this.BtnAddClipVideo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#8e8e93");
            this.videoTimeSlider.IsEnabled = false;
            this.leftClipSlider.IsEnabled = false;
            this.rightClipSlider.IsEnabled = false;
            this.videoVolumeSlider.IsEnabled = false;

        }

        private void EnableButtons()
        {
            this.BtnPlayPauseVideo.IsEnabled = true;
            this.BtnVideoVolume.IsEnabled = true;
            // Snapshot and clip stay disabled while either worker is running.
            if ((SnapshotBackgroundWorker.IsBusy == false) && (ClipVideoBackgroundWorker.IsBusy == false))
            {
                this.BtnSnapshot.IsEnabled = true;
                this.BtnAddClipVideo.IsEnabled = true;
                this.BtnAddClipVideo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
            }
            this.videoTimeSlider.IsEnabled = true;
            this.videoVolumeSlider.IsEnabled = true;
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Console.WriteLine(e.OriginalSource);

            // A click anywhere other than the volume slider or its button hides the slider.
            if (e.OriginalSource != videoVolumeSlider && e.OriginalSource != BtnVideoVolume)
            {
                videoVolumeSlider.Visibility = Visibility.Hidden;
            }
        }

        private void BtnSnapshot_Click(object sender, EventArgs e)
        {
            if (SnapshotBackgroundWorker.IsBusy == false)
            {
                SnapshotBackgroundWorker.RunWorkerAsync();
            }
        }

        private void SnapshotBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // DoWork runs off the UI thread, so the ring and the buttons are changed through the
            // Dispatcher.
            this.Dispatcher.Invoke(delegateShowProgressRing, new object[] { true });
            getSnapshotTime = DateTime.Now;
            // The name has one-second resolution, so two snapshots taken in the same second share
            // a path.
            getSnapshotName = getSnapshotTime.ToString("yyyy_MMdd_HHmmss_Clip") + global_var.PHOTO_EXTENSION;
            // The folder of the source file: the file's name with its extension is cut off the end
            // of the path (FileName is kept without the extension), so "D:\cam\a.mp4" gives "D:\cam\".
            getSnapshotStorePath = (selectFilePath.Substring(0, selectFilePath.Length - Path.GetFileName(selectFilePath).Length)) + getSnapshotName;
            MediaToolkit.Model.MediaFile SourceMediaFile = new MediaToolkit.Model.MediaFile { Filename = selectFilePath };
            MediaToolkit.Model.MediaFile outputMediaFile = new MediaToolkit.Model.MediaFile { Filename = getSnapshotStorePath };
            // Snapshot
            try
            {
                using (var engine = new MediaToolkit.Engine())
                {
                    engine.GetMetadata(SourceMediaFile);
                    // nowPlayingTime is written by the UI timer and read here on the worker
                    // thread, so the frame is the one shown when this line runs. For example,
                    // 0:01:23.500 gives 83500 ms.
                    int nowPlayingTimeMillisecond = (((nowPlayingTime.Hours * 60 * 60) + (nowPlayingTime.Minutes * 60) + nowPlayingTime.Seconds) * 1000) + nowPlayingTime.Milliseconds;
                    ConversionOptions options = new ConversionOptions { Seek = TimeSpan.FromMilliseconds(nowPlayingTimeMillisecond) };
                    engine.GetThumbnail(SourceMediaFile, outputMediaFile, options);
                }

                // Result codes shared with the completed handlers: 0 means an empty clip range, 1
                // means failure and 2 means success.
                e.Result = 2;
                //Tracking Event
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Snapshot, null, null);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>{
                            {TrackingClasses_GA4.EventParameter.Click, TrackingClasses_GA4.Click.Snapshot},
                        }, TrackingClasses_GA4.EventName.FullScreen);
            }
            catch (Exception ex) //  Capture any critical exception
            {
                e.Result = 1;
                HandleException(ex);
                string exceptionMessage = ex.Message;
                //Tracking Event when exception occurred.
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>{
                            {TrackingClasses_GA4.EventParameter.ExcFileManager, TrackingClasses_GA4.ExcFileManager.Snapshot + " " + exceptionMessage}
                        }, TrackingClasses_GA4.EventName.Exception);
            }
        }

        private void SnapshotBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher.Invoke(delegateShowProgressRing, new object[] { false });

            if ((int)e.Result == 1)
            {
                DialogText dialogContent_mes = new DialogText();
                dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_SnapshotError;

                var dialogError = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strError,
                    Content = dialogContent_mes,

                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button btn_ok = new Button
                {
                    Content = this.FindResource("strOK"),
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)

                };
                dialogError.Buttons = new Button[] { btn_ok };

                btn_ok.Click += (ss, ee) =>
                {
                    dialogError.Close();

                };
                dialogError.Owner = Window.GetWindow(this);
                dialogError.ShowDialog();
            }
            else if ((int)e.Result == 2)
            {
                DialogText dialogContent_mes = new DialogText();
                dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_SnapshotSuccess;

                var dialogSuccess = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strSuccess,
                    Content = dialogContent_mes,

                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button btn_ok = new Button
                {
                    Content = this.FindResource("strOK"),
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
                };
                dialogSuccess.Buttons = new Button[] { btn_ok };

                btn_ok.Click += (ss, ee) =>
                {
                    dialogSuccess.Close();

                };
                dialogSuccess.Owner = Window.GetWindow(this);
                dialogSuccess.ShowDialog();

                // The hash and the database row are written only after the success dialog is
                // closed, because ShowDialog is modal.
                string sha2 = Backup_Thread.computeSHA2(getSnapshotStorePath);
                long fileSize = new FileInfo(getSnapshotStorePath).Length;
                // FileName is stored without its extension. UploadDate and CreateDate both take
                // the capture time. Only the device and path go through EscapeSqlText; the
                // fixed-format timestamps and the hash are inserted as they are.
                string insertDb = "INSERT INTO DATA (FileName, Camera,AgentID,GPSLatitude,GPSLongitude, UploadDate, URL, Category, Description, Retention, SHA2, CreateDate) VALUES ('"
                    + getSnapshotTime.ToString("yyyy_MMdd_HHmmss_Clip") + "', "
                    + "'" + EscapeSqlText(selectDevice) + "', "
                    + "'', "
                    + "'', "
                    + "'', "
                    + "'" + getSnapshotTime.ToString("yyyy/MM/dd HH:mm:ss") + "', "
                    + "'" + EscapeSqlText(getSnapshotStorePath) + "', "
                    + "'', "
                    + "'', "
                    + "'', "
                    + "'" + sha2 + "', "
                    + "'" + getSnapshotTime.ToString("yyyy/MM/dd HH:mm:ss") + "')  ";
                DB.SQLiteCmdExecution(global_var.DB_Name, insertDb);

                FileManageLayout.RefreshUI = true;
            }
        }

        private void ClipVideoBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            this.Dispatcher.Invoke(delegateShowProgressRing, new object[] { true });
            clipVideoTime = DateTime.Now;
            // A source whose upper-cased path contains VIDEO_EXTENSION keeps that extension. Any
            // other source is saved with VIDEO_MP4_EXTENSION.
            if (selectFilePath.ToString().ToUpper().Contains(global_var.VIDEO_EXTENSION))
            {
                clipVideoName = clipVideoTime.ToString("yyyy_MMdd_HHmmss_Clip") + global_var.VIDEO_EXTENSION;
            }
            else
            {
                clipVideoName = clipVideoTime.ToString("yyyy_MMdd_HHmmss_Clip") + global_var.VIDEO_MP4_EXTENSION;
            }

            clipVideoStorePath = (selectFilePath.Substring(0, selectFilePath.Length - Path.GetFileName(selectFilePath).Length)) + clipVideoName;
            MediaToolkit.Model.MediaFile SourceMediaFile = new MediaToolkit.Model.MediaFile { Filename = selectFilePath };
            MediaToolkit.Model.MediaFile outputMediaFile = new MediaToolkit.Model.MediaFile { Filename = clipVideoStorePath };
            PlayingTimeSpan clipTime = new PlayingTimeSpan();
            // Clip bounds in milliseconds. For example, a left mark of 0:01:10.500 gives 70500 and
            // a right mark of 0:02:00.000 gives 120000, so the clip lasts 49500 ms, which is
            // written as 00:00:49.500.
            int endTimeMillisecond = (((rightClipTime.Hours * 60 * 60) + (rightClipTime.Minutes * 60) + rightClipTime.Seconds) * 1000) + rightClipTime.Milliseconds;
            int beginTimeMillisecond = (((leftClipTime.Hours * 60 * 60) + (leftClipTime.Minutes * 60) + leftClipTime.Seconds) * 1000) + leftClipTime.Milliseconds;
            int totalTimeMillisecond = endTimeMillisecond - beginTimeMillisecond;
            // An empty or reversed range returns before ffmpeg runs. The completed handler then
            // shows the clip warning.
            if (totalTimeMillisecond <= 0)
            {
                e.Result = 0;
                return;
            }
            try
            {
                clipTime.Milliseconds = totalTimeMillisecond % 1000;
                clipTime.Seconds = (totalTimeMillisecond / 1000) % 60;
                clipTime.Minutes = (totalTimeMillisecond / 1000 / 60) % 60;
                clipTime.Hours = (totalTimeMillisecond / 1000 / 60 / 60) % 60;
                // -ss and -t come after -i, so they apply to the output, and -t is a duration, not
                // an end time. Streams are copied without re-encoding. -y overwrites, so two clips
                // saved in the same second keep only the later one. Paths are quoted so that
                // spaces survive.
                string args = "-i \"" + selectFilePath + "\" -vcodec copy -acodec copy -ss " + leftClipTime.Hours.ToString("D2") + ":" + leftClipTime.Minutes.ToString("D2") + ":" + leftClipTime.Seconds.ToString("D2") + "." + leftClipTime.Milliseconds.ToString("D3") + " -t " + clipTime.Hours.ToString("D2") + ":" + clipTime.Minutes.ToString("D2") + ":" + clipTime.Seconds.ToString("D2") + "." + clipTime.Milliseconds.ToString("D3") + " -y \"" + clipVideoStorePath + "\"";
                System.Console.WriteLine("ClipVideoBackgroundWorker_DoWork args = {0}", args);
                using (var engine = new MediaToolkit.Engine())
                {
                    engine.GetMetadata(SourceMediaFile);
                    engine.CustomCommand(args);
                }

                int clipTime_totalSeconds;
                // Integer division. For example, 49500 ms is reported as 49 s.
                clipTime_totalSeconds = (totalTimeMillisecond / 1000);
                e.Result = 2;
                //Tracking Event
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.FileManager, TrackingClasses.Action.FM_Trim, null, clipTime_totalSeconds.ToString());
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>{
                            {TrackingClasses_GA4.EventParameter.Trim, clipTime_totalSeconds},
                        }, TrackingClasses_GA4.EventName.FullScreen);
            }
            catch (Exception ex) //  Capture any critical exception
            {
                e.Result = 1;
                HandleException(ex);
                string exceptionMessage = ex.Message;
                //Tracking Event when exception occurred.
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>{
                            {TrackingClasses_GA4.EventParameter.ExcFileManager, TrackingClasses_GA4.ExcFileManager.Trim + " " + exceptionMessage}
                        }, TrackingClasses_GA4.EventName.Exception);
            }
        }

        private void ClipVideoBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher.Invoke(delegateShowProgressRing, new object[] { false });
            if ((int)e.Result == 0)
            {
                DialogText dialogContent_mes = new DialogText();
                dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_ClipWarning;

                var dialogWarning = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strWarning,
                    Content = dialogContent_mes,

                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button btn_ok = new Button
                {
                    Content = this.FindResource("strOK"),
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)

                };
                dialogWarning.Buttons = new Button[] { btn_ok };

                btn_ok.Click += (ss, ee) =>
                {
                    dialogWarning.Close();
                };
                dialogWarning.Owner = Window.GetWindow(this);
                dialogWarning.ShowDialog();
            }
            else if ((int)e.Result == 1)
            {
                DialogText dialogContent_mes = new DialogText();
                dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_ClipError;

                var dialogError = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strError,
                    Content = dialogContent_mes,

                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button btn_ok = new Button
                {
                    Content = this.FindResource("strOK"),
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)

                };
                dialogError.Buttons = new Button[] { btn_ok };

                btn_ok.Click += (ss, ee) =>
                {
                    dialogError.Close();

                };
                dialogError.Owner = Window.GetWindow(this);
                dialogError.ShowDialog();
            }
            else if ((int)e.Result == 2)
            {
                DialogText dialogContent_mes = new DialogText();
                dialogContent_mes.MsgText.Text = DockingApp.Resources.Resources.Msg_ClipSuccess;

                var dialogSuccess = new ModernDialog
                {
                    Title = DockingApp.Resources.Resources.strSuccess,
                    Content = dialogContent_mes,

                    SizeToContent = SizeToContent.WidthAndHeight
                };

                Button btn_ok = new Button
                {
                    Content = this.FindResource("strOK"),
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)

                };
                dialogSuccess.Buttons = new Button[] { btn_ok };

                btn_ok.Click += (ss, ee) =>
                {
                    dialogSuccess.Close();

                };
                dialogSuccess.Owner = Window.GetWindow(this);
                dialogSuccess.ShowDialog();

                long fileSize = new FileInfo(clipVideoStorePath).Length;
                string sha2 = Backup_Thread.computeSHA2(clipVideoStorePath);
                string insertDb = "INSERT INTO DATA (FileName, Camera,AgentID,GPSLatitude,GPSLongitude, UploadDate, URL, Category, Description, Retention, SHA2, CreateDate) VALUES ('"
                    + (clipVideoTime.ToString("yyyy_MMdd_HHmmss_Clip")) + "', "
                    + "'" + EscapeSqlText(selectDevice) + "', "
                    + "'', "
                    + "'', "
                    + "'', "
                    + "'" + clipVideoTime.ToString("yyyy/MM/dd HH:mm:ss") + "', "
                    + "'" + EscapeSqlText(clipVideoStorePath) + "', "
                    + "'', "
                    + "'', "
                    + "'', "
                    + "'" + sha2 + "', "
                    + "'" + clipVideoTime.ToString("yyyy/MM/dd HH:mm:ss") + "')  ";

                DB.SQLiteCmdExecution(global_var.DB_Name, insertDb);

                FileManageLayout.RefreshUI = true;
            }

            // Whatever the result, the clip handles return to the full range of the current video.
            videoTimeSlider.Value = 0;
            videoTimeSlider.SelectionStart = 0;
            videoTimeSlider.SelectionEnd = this.videoTimeSlider.Maximum;
            videoTimeSlider.IsSelectionRangeEnabled = true;

            leftClipSlider.Maximum = this.videoTimeSlider.Maximum;
            rightClipSlider.Maximum = this.videoTimeSlider.Maximum;
            leftClipSlider.Value = 0;
            rightClipSlider.Value = this.videoTimeSlider.Maximum;
            leftClipTime.Hours = 0;
            leftClipTime.Minutes = 0;
            leftClipTime.Seconds = 0;
            leftClipTime.Milliseconds = 0;
            videoLength = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
            rightClipTime.Hours = videoLength.Hours;
            rightClipTime.Minutes = videoLength.Minutes;
            rightClipTime.Seconds = videoLength.Seconds;
            rightClipTime.Milliseconds = videoLength.Milliseconds;

        }

        /// <summary>
        /// Must run on the UI thread. The workers reach it through Dispatcher.Invoke.
        /// </summary>
        public void ShowProgressRing(bool bShow)
        {
            if (bShow)
            {
                this.clipVideoProgressRing.IsActive = true;
                this.BtnAddClipVideo.IsEnabled = false;
                this.BtnAddClipVideo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#8e8e93");
                this.BtnSnapshot.IsEnabled = false;
            }
            else
            {
                this.clipVideoProgressRing.IsActive = false;
                this.BtnAddClipVideo.IsEnabled = true;
                this.BtnAddClipVideo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
                this.BtnSnapshot.IsEnabled = true;
            }
        }

        private void VideoVolumeSlider_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Console.WriteLine(" videoVolumeSlider.Value " + videoVolumeSlider.Value.ToString());
            videoVolumeSlider.Visibility = Visibility.Visible;

            double MousePositionY = e.GetPosition(videoVolumeSlider).Y;

            // The top of the slider is full volume and the bottom is silence. For example, with
            // Height 100, a press at Y 25 gives |25 - 100| * 100 / 100 = 75.
            videoVolumeSlider.Value = (Math.Abs((int)MousePositionY - videoVolumeSlider.Height) * 100 / (double)videoVolumeSlider.Height);
            vlcPlayer.MediaPlayer.Volume = (int)videoVolumeSlider.Value;

            System.Console.WriteLine("MouseMove " + videoVolumeSlider.Value.ToString());
        }

        private void VideoVolumeSlider_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Console.WriteLine(" videoVolumeSlider.Value " + videoVolumeSlider.Value.ToString());

            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (e.GetPosition(videoVolumeSlider).Y >= 0)
                {
                    if (e.GetPosition(videoVolumeSlider).Y <= (double)videoVolumeSlider.Height)
                    {
                        videoVolumeSlider.Visibility = Visibility.Visible;

                        double MousePositionY = e.GetPosition(videoVolumeSlider).Y;

                        videoVolumeSlider.Value = (Math.Abs((int)MousePositionY - videoVolumeSlider.Height) * 100 / (double)videoVolumeSlider.Height);
                        // The cast truncates, so 75.6 becomes volume 75.
                        vlcPlayer.MediaPlayer.Volume = (int)videoVolumeSlider.Value;

                        System.Console.WriteLine("MouseMove " + videoVolumeSlider.Value.ToString());
                    }
                }
            }
        }

        private void LeftClipSlider_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (e.GetPosition(videoTimeSlider).X >= 0)
                {
                    if (e.GetPosition(videoTimeSlider).X <= videoTimeSlider.Width)
                    {
                        double sliderWidth = leftClipSlider.Width;
                        double sliderMaximum = leftClipSlider.Maximum;
                        // The handle value is proportional to the mouse X across the slider width,
                        // in milliseconds.
                        this.leftClipSlider.Value = sliderMaximum * e.GetPosition(leftClipSlider).X / sliderWidth;

                        // The left handle cannot pass the right one. It is clamped to it and
                        // disabled until the other handle moves or the next trim starts.
                        if (leftClipSlider.Value > rightClipSlider.Value)
                        {
                            leftClipSlider.Value = rightClipSlider.Value;
                            leftClipSlider.IsEnabled = false;
                        }
                        rightClipSlider.IsEnabled = true;

                        double CurrentPostion = leftClipSlider.Value / sliderMaximum;
                        videoTimeSlider.Value = leftClipSlider.Value;
                        videoTimeSlider.SelectionStart = leftClipSlider.Value;
                        videoTimeSlider.SelectionEnd = rightClipSlider.Value;
                        videoTimeSlider.Tag = leftClipSlider.Value.ToString();
                        vlcPlayer.MediaPlayer.Position = (float)CurrentPostion;
                        leftClipTime.Milliseconds = (Int32)(Math.Round(leftClipSlider.Value, MidpointRounding.AwayFromZero)) % 1000;
                        leftClipTime.Hours = (int)((leftClipSlider.Value / 1000 / 60 / 60) % 60);
                        leftClipTime.Minutes = (int)((leftClipSlider.Value / 1000 / 60) % 60);
                        leftClipTime.Seconds = (int)((leftClipSlider.Value / 1000) % 60);
                        string clipAutoText = leftClipTime.Minutes.ToString("D2") + ":" + leftClipTime.Seconds.ToString("D2");
                        this.durationTimeText.Text = clipAutoText + "/" + totalVideoTimeText;
                        leftClipSlider.AutoToolTipFormat = clipAutoText;
                    }
                }
            }
        }

        private void RightClipSlider_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (e.GetPosition(videoTimeSlider).X >= 0)
                {
                    if (e.GetPosition(videoTimeSlider).X <= videoTimeSlider.Width)
                    {
                        double sliderWidth = rightClipSlider.Width;
                        double sliderMaximum = rightClipSlider.Maximum;
                        this.rightClipSlider.Value = sliderMaximum * e.GetPosition(rightClipSlider).X / sliderWidth;
                        this.rightClipSlider.Value = sliderMaximum * e.GetPosition(rightClipSlider).X / sliderWidth;

                        // The right handle cannot pass the left one. It is clamped to it and
                        // disabled until the other handle moves or the next trim starts.
                        if (rightClipSlider.Value < leftClipSlider.Value)
                        {
                            rightClipSlider.Value = leftClipSlider.Value;
                            rightClipSlider.IsEnabled = false;
                        }
                        leftClipSlider.IsEnabled = true;
                        // After the end mark moves, playback jumps back to the left mark, so the
                        // preview starts at the clip's beginning.
                        double CurrentPostion = leftClipSlider.Value / (rightClipSlider.Maximum);
                        vlcPlayer.MediaPlayer.Position = (float)CurrentPostion;
                        videoTimeSlider.SelectionStart = leftClipSlider.Value;
                        videoTimeSlider.SelectionEnd = rightClipSlider.Value;
                        rightClipTime.Milliseconds = (Int32)(Math.Round(rightClipSlider.Value, MidpointRounding.AwayFromZero)) % 1000;
                        rightClipTime.Hours = (int)((rightClipSlider.Value / 1000 / 60 / 60) % 60);
                        rightClipTime.Minutes = (int)((rightClipSlider.Value / 1000 / 60) % 60);
                        rightClipTime.Seconds = (int)((rightClipSlider.Value / 1000) % 60);
                        string clipAutoText = rightClipTime.Minutes.ToString("D2") + ":" + rightClipTime.Seconds.ToString("D2");
                        durationTimeText.Text = clipAutoText + "/" + totalVideoTimeText;
                        rightClipSlider.AutoToolTipFormat = clipAutoText;
                    }
                }
            }
        }

        private void BtnAddClipVideo_Click(object sender, EventArgs e)
        {
            this.BtnSnapshot.Visibility = Visibility.Collapsed;
            this.BtnAddClipVideo.Visibility = Visibility.Collapsed;
            this.BtnSave.Visibility = Visibility.Visible;
            this.BtnCancel.Visibility = Visibility.Visible;
            leftClipSlider.Visibility = Visibility.Visible;
            rightClipSlider.Visibility = Visibility.Visible;
            leftClipSlider.IsEnabled = true;
            rightClipSlider.IsEnabled = true;

            // Exit and the playlist buttons are locked while trimming. Cancel re-enables them.
            this.BtnFullSizeExit.IsEnabled = false;
            this.BtnFullSizeExit.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#8e8e93");
            this.BtnPreviousVideo.IsEnabled = false;
            this.BtnPreviousVideo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#8e8e93");
            this.BtnNextVideo.IsEnabled = false;
            this.BtnNextVideo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#8e8e93");
        }

        private void BtnVideoVolume_Click(object sender, EventArgs e)
        {
            videoVolumeSlider.Visibility = Visibility.Visible;
        }

        private void BtnVideoVolume_Move(object sender, EventArgs e)
        {
        }

        private void ProgressBar_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            double sliderCurrentWidth = videoTimeSlider.ActualWidth;
            double sliderMaximum = videoTimeSlider.Maximum;

            // Maps the click X onto milliseconds. For example, X 200 on an 800-wide slider with
            // maximum 60000 gives 15000, which is position 0.25.
            videoTimeSlider.Value = sliderMaximum * e.GetPosition(videoTimeSlider).X / sliderCurrentWidth;
            double CurrentPostion = (((double)(videoTimeSlider.Value)) / (sliderMaximum));
            vlcPlayer.MediaPlayer.Position = (float)CurrentPostion;

            // Once a clip start is set, a click on the bar also moves the left clip handle to the
            // click point.
            if (leftClipSlider.Value != 0)
            {
                leftClipSlider.Value = videoTimeSlider.Value;
                videoTimeSlider.SelectionStart = leftClipSlider.Value;
                videoTimeSlider.SelectionEnd = rightClipSlider.Value;
            }

            this.setPositionWithPlayProgress();
        }

        private void ProgressBar_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (e.GetPosition(videoTimeSlider).X >= 0)
                {
                    if (e.GetPosition(videoTimeSlider).X <= videoTimeSlider.ActualWidth)
                    {
                        double sliderCurrentWidth = videoTimeSlider.ActualWidth;
                        double sliderMaximum = videoTimeSlider.Maximum;
                        double startPosition = sliderMaximum * e.GetPosition(videoTimeSlider).X / sliderCurrentWidth;
                        // Dragging seeks only strictly between the two clip handles. Positions
                        // outside them are ignored.
                        if (startPosition > leftClipSlider.Value && startPosition < rightClipSlider.Value)
                        {
                            videoTimeSlider.Value = sliderMaximum * e.GetPosition(videoTimeSlider).X / sliderCurrentWidth;
                            double CurrentPostion = (((double)(videoTimeSlider.Value)) / (sliderMaximum));
                            videoTimeSlider.SelectionEnd = videoTimeSlider.Value;
                            videoTimeSlider.SelectionStart = 0;
                            if (leftClipSlider.Value != 0)
                            {
                                videoTimeSlider.SelectionStart = leftClipSlider.Value;
                            }
                            vlcPlayer.MediaPlayer.Position = (float)CurrentPostion;
                            System.Console.WriteLine("ProgressBar_PreviewMouseMove " + vlcPlayer.MediaPlayer.Position.ToString());
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }
        }

        private void VideoVolumeSlider_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            videoVolumeSlider.Visibility = Visibility.Collapsed;
        }

        private void LeftClipSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ValueChanged can fire while InitializeComponent is still setting slider values from
            // XAML, before the later named controls are connected.
            if (BtnAddClipVideo == null)
            {
                return;
            }
            // Save is dimmed while the handles span the whole video, that is, while nothing has
            // been trimmed.
            if (leftClipSlider.Value == 0 && rightClipSlider.Value == videoTimeSlider.Maximum)
            {
                this.BtnSave.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#8e8e93");
            }
            else
            {
                this.BtnSave.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
            }
        }

        private void RightClipSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (BtnAddClipVideo == null)
            {
                return;
            }
            if (leftClipSlider.Value == 0 && rightClipSlider.Value == videoTimeSlider.Maximum)
            {
                this.BtnSave.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#8e8e93");
            }
            else
            {
                this.BtnSave.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
            }
        }

        private void BtnSave_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (ClipVideoBackgroundWorker.IsBusy == false)
            {
                ClipVideoBackgroundWorker.RunWorkerAsync();
            }
        }

        private void BtnCancel_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.BtnSnapshot.Visibility = Visibility.Visible;
            this.BtnAddClipVideo.Visibility = Visibility.Visible;
            this.BtnSave.Visibility = Visibility.Collapsed;
            this.BtnCancel.Visibility = Visibility.Collapsed;
            this.BtnFullSizeExit.IsEnabled = true;
            this.BtnFullSizeExit.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
            this.BtnPreviousVideo.IsEnabled = true;
            this.BtnPreviousVideo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
            this.BtnNextVideo.IsEnabled = true;
            this.BtnNextVideo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
            leftClipSlider.Visibility = Visibility.Collapsed;
            rightClipSlider.Visibility = Visibility.Collapsed;

            videoTimeSlider.SelectionStart = 0;
            leftClipSlider.Maximum = this.videoTimeSlider.Maximum;
            rightClipSlider.Maximum = this.videoTimeSlider.Maximum;
            leftClipSlider.Value = 0;
            rightClipSlider.Value = this.videoTimeSlider.Maximum;
            leftClipTime.Hours = 0;
            leftClipTime.Minutes = 0;
            leftClipTime.Seconds = 0;
            leftClipTime.Milliseconds = 0;
            videoLength = TimeSpan.FromMilliseconds(vlcPlayer.MediaPlayer.Length);
            rightClipTime.Hours = videoLength.Hours;
            rightClipTime.Minutes = videoLength.Minutes;
            rightClipTime.Seconds = videoLength.Seconds;
            rightClipTime.Milliseconds = videoLength.Milliseconds;
        }

        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
            // The same full-range rule drives BtnSave.IsEnabled, re-checked on every layout pass.
            if (leftClipSlider.Value == 0 && rightClipSlider.Value == videoTimeSlider.Maximum)
            {
                this.BtnSave.IsEnabled = false;
            }
            else
            {
                this.BtnSave.IsEnabled = true;
            }
        }

        private void vlcPlayer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.VideoPlayControl.Opacity = 0.8;
            // A click on the video shows the controls and starts the fade. Entering the controls
            // stops it.
            startTimer(true);
        }

        private void VideoPlayControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.VideoPlayControl.Opacity = 0.8;
            startTimer(false);
        }

        private void VideoPlayControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.VideoPlayControl.Opacity = 0.0;
            startTimer(false);
        }

        private void startTimer(bool isEnable)
        {
            if (isEnable)
            {
                if (!_timerPlayerBar.IsEnabled)
                {
                    _timerPlayerBar.Start();
                }
            }
            else
            {
                _timerPlayerBar.Stop();
            }
        }

        private void __timerPlayerBar_Tick(object sender, EventArgs e)
        {
            // Fades by 0.05 per 100 ms tick, so going from 0.8 to hidden takes 16 ticks, about 1.6
            // s.
            this.VideoPlayControl.Opacity -= 0.05;
            if (this.VideoPlayControl.Opacity <= 0.0)
                _timerPlayerBar.Stop();
        }

        private void GridSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
        }

        private void PlayerGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Fits a 16:9 box inside PlayerGrid. For example, 1920×900 gives 1920 / 16 * 9 = 1080,
            // which is more than 900, so the box is 1600×900. A taller grid is limited by its
            // width instead.
            if (PlayerGrid.ActualWidth / 16.0f * 9.0f > PlayerGrid.ActualHeight)
            {
                PlayerBorder.Height = PlayerGrid.ActualHeight / 9.0f * 9.0f;
                PlayerBorder.Width = PlayerGrid.ActualHeight / 9.0f * 16.0f;
            }
            else if (PlayerGrid.ActualWidth / 16.0f * 9.0f < PlayerGrid.ActualHeight)
            {
                PlayerBorder.Height = PlayerGrid.ActualWidth / 16.0f * 9.0f;
                PlayerBorder.Width = PlayerGrid.ActualWidth / 16.0f * 16.0f;
            }
            else
            {
                PlayerBorder.Height = PlayerGrid.ActualHeight / 9.0f * 9.0f;
                PlayerBorder.Width = PlayerGrid.ActualHeight / 9.0f * 16.0f;
            }
        }

        private static void HandleException(Exception ex)
        {
            // The fallback text is used only for the attachment. Sentry receives ex.Message as the
            // event text, at Warning level.
            string errorMessage = ex.Message ?? "Unknown error";
            ErrorAttachmentLog[] logs = new ErrorAttachmentLog[]
            {
                ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt")
            };
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, logs);
            //Sentry
            Sentry.SentrySdk.CaptureMessage(ex.Message,configureScope: scope =>
            {
                scope.Level = Sentry.SentryLevel.Warning;
                var data = Encoding.UTF8.GetBytes(errorMessage);
                scope.AddAttachment(data, "Info.txt");
            });
        }
    }
}

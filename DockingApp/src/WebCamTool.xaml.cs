/*
 * Provides a WPF user control for choosing a connected camera, switching it into webcam mode and
 * testing its video and microphone. Loading fills the device combo and selects an entry, and every
 * selection calls Run. Run picks one of five panels from the camera's mode flags and, in webcam
 * mode, opens a capture device whose frames go to the UI thread. The microphone test starts a
 * recorder and a 100 ms peak-meter timer. ReleaseCamera tears everything down, and the static
 * Refresh flag makes the next layout pass reload the list.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using DriveProBody;
using MediaToolkit;
using MediaToolkit.Model;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DockingApp
{
    /// <summary>
    /// Interaction logic for WebCamTool.xaml
    /// </summary>
    public partial class WebCamTool : UserControl, IDisposable
    {
        #region Private Variables
        /// <summary>
        /// getPeakValue sets this field, the timer tick reads it on a thread-pool thread, and
        /// ReleaseCamera disposes and clears it.
        /// </summary>
        private MMDevice mmDevice;
        private System.Timers.Timer GetPeakTimer = new System.Timers.Timer();
        private VideoCaptureDevice videoSource;
        private BitmapImage image;
        private USBCamera.DPBInfo DpbInfo;
        /// <summary>
        /// This flag is set when capture starts and cleared by the first frame. If it is still set
        /// 3 s later, the "occupied" hint is shown.
        /// </summary>
        private bool isWebcamBeOccupied = false;
        /// <summary>
        /// While this is true, layout-driven reloads are held back during the mode switch.
        /// </summary>
        private bool isWaitingChangeMode = false;
        /// <summary>
        /// These flags are static, so they are shared by every instance. Inside this class,
        /// bInitial is only ever set to true.
        /// </summary>
        private static bool bInitial = false, bRefresh = false;
        /// <summary>
        /// These indexes are the cases that SwitchToPanel understands.
        /// </summary>
        private const int NOT_SUPPORT_INDEX = 0;
        private const int MSDC_MODE_INDEX = 1;
        private const int WEB_CAM_MODE_INDEX = 2;
        private const int CAM_TEST_MODE_INDEX = 3;
        private const int MICROPHONE_TEST_MODE_INDEX = 4;

        VoiceRecorder voiceRecorder;
        #endregion
        #region Public Constructors
        public WebCamTool(USBCamera.DPBInfo dpbInfo)
        {
            InitializeComponent();
            GetPeakTimer.Interval = 100;
            GetPeakTimer.Elapsed += new ElapsedEventHandler(GetPeakTimer_Tick);
            GetPeakTimer.Start();
            // Start turns the timer on and the next line turns it off again. The result is a timer
            // that is wired at 100 ms, ten reads per second, but stays idle until getPeakValue
            // enables it.
            GetPeakTimer.Enabled = false;
            bInitial = true;

            DpbInfo = dpbInfo;
            // Back on the webcam-mode panel, the camera test starts again as after a selection.
            BtnStartWebCamTest.Click += (s, e) => Run();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The value is ANDed with bInitial, so setting Refresh = true before any control has been
        /// constructed leaves bRefresh false.
        /// </summary>
        public static bool Refresh { set { bRefresh = value && bInitial; } }
        public Button FinishButton { get { return BtnPreviousTest; } }
        public Button CloseButton { get { return BtnClose; } }
        #endregion

        #region Public Methods
        public void Dispose()
        {
            // Releases the recorder, the peak meter and the video source through ReleaseCamera.
            ReleaseCamera();
        }

        public void Run()
        {
            // The previous UUID is captured before the selection is replaced, so selectCamera must
            // already be non-null here. Switching to a different camera releases the old devices
            // first.
            string uuid = USBCamera.selectCamera.CameraUUID;
            USBCamera.selectCamera = DeviceCombo.SelectedItem as USBCamera.ComboBoxItem;
            if (USBCamera.selectCamera.CameraUUID != uuid)
            {
                ReleaseCamera();
            }

            // If dpbInfo or camera is null, the visible panel stays unchanged. Otherwise webcam
            // mode opens video, mode support alone shows the panel offering the switch, and
            // anything else shows the not-supported panel.
            if (USBCamera.selectCamera.dpbInfo != null && USBCamera.selectCamera.dpbInfo.camera != null)
            {
                if (USBCamera.selectCamera.dpbInfo.camera.isWebcamMode)
                {
                    InitializeVideoSource();
                    SwitchToPanel(CAM_TEST_MODE_INDEX);
                }
                else if (USBCamera.selectCamera.dpbInfo.camera.isSupportWebcamMode)
                {
                    SwitchToPanel(MSDC_MODE_INDEX);
                }
                else
                {
                    SwitchToPanel(NOT_SUPPORT_INDEX);
                    
                }
            }
        }
        #endregion


        #region Events
        private void videoSource_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            try
            {
                isWebcamBeOccupied = false;
                // The frame is cloned so the bitmap can be used beyond the event callback. Freeze
                // then lets an image built on the capture thread be read on the UI thread.
                var bmp = (Bitmap)eventArgs.Frame.Clone();
                using (bmp) image = BitmapToImageSource(bmp);
                image.Freeze();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    webcamImage.Source = image;
                }));
            }
            catch (Exception)
            {

            }
        }

        private BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                // The bitmap makes a round trip through an in-memory BMP. OnLoad decodes it fully
                // inside EndInit, so the stream can be disposed when the using block ends.
                bitmap.Save(memory, ImageFormat.Bmp);
                memory.Position = 0;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                return bitmapImage;
            }
        }

        private void DeviceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the items raises this event with no selection, and Run is skipped in that
            // case.
            if (DeviceCombo.SelectedItem != null)
                Run();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // LayoutUpdated also calls this method, with null arguments, to rebuild the list.
            if (DeviceCombo.Items.Count > 0)
                DeviceCombo.Items.Clear();

            //Add cameras device name to the combobox
            foreach (var dpb in USBCamera.CamerasList.ToList<USBCamera.DPBInfo>())
            {
                USBCamera.ComboBoxItem item = new USBCamera.ComboBoxItem
                {
                    dpbInfo = dpb,
                    WaveInDeviceIndex = dpb.camera.webcamDeviceObject.WaveInDeviceIndex,
                    MicDeviceID = dpb.camera.webcamDeviceObject.MicDeviceID,
                    MonikerString = dpb.camera.webcamDeviceObject.MonikerString
                };

                // Old DPB10 units show their user label as it is. Other models that are found in
                // DefaultLabelDic show the UUID when the label is empty or still the default, for
                // example default "X" with label "X". Otherwise they show the label, with "
                // (webcam)" added in webcam mode. Models not found in the dictionary leave Text
                // unset.
                if (dpb.camera.isOldDPB10)
                {
                    item.Text = dpb.camera.userlabel;
                }
                else
                {
                    string defLabel = dpb.camera.userlabel;
                    string userLabel;
                    if (Constants_.DefaultLabelDic.TryGetValue(dpb.camera.model, out userLabel))
                    {
                        if (Equals(userLabel, defLabel) || string.IsNullOrEmpty(defLabel))
                        {
                            item.Text = dpb.camera.uuid;
                        }
                        else
                        {
                            item.Text = dpb.camera.userlabel;
                            if (dpb.camera.isWebcamMode)
                            {
                                item.Text += " (webcam)";
                            }
                        }
                    }
                }
                DeviceCombo.Items.Add(item);
            }

            if (DeviceCombo.Items.Count > 0)
            {
                try
                {
                    List<USBCamera.ComboBoxItem> comboBoxItemList = DeviceCombo.Items.OfType<USBCamera.ComboBoxItem>().ToList();

                    if (USBCamera.selectCamera != null)
                    {
                        // The camera passed to the constructor is reselected. FindIndex returns -1
                        // when it is missing, which falls back to the first entry, and setting
                        // SelectedIndex triggers Run through SelectionChanged. If selectCamera is
                        // null, nothing is selected. Any exception also selects the first entry.
                        DeviceCombo.SelectedIndex = comboBoxItemList.FindIndex(info => info.CameraUUID == DpbInfo.camera.uuid);
                        if (DeviceCombo.SelectedIndex < 0)
                        {
                            DeviceCombo.SelectedIndex = 0;
                        }
                    }
                }
                catch (Exception)
                {
                    DeviceCombo.SelectedIndex = 0;
                }

                DeviceCombo.IsEnabled = true;
            }
            else
            {
                // With no cameras, the selection is cleared and the combo is disabled.
                DeviceCombo.SelectedIndex = -1;
                DeviceCombo.IsEnabled = false;
            }
        }

        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires often, so bRefresh is reset before reloading. This gives one
            // reload per request, and none while a mode change is pending.
            if (bRefresh && bInitial && !isWaitingChangeMode)
            {
                bRefresh = false;
                OnLoaded(null, null);
            }
        }

        private void GetPeakTimer_Tick(object sender, EventArgs e)
        {
            if (mmDevice != null)
            {
                float peakValue = mmDevice.AudioMeterInformation.MasterPeakValue;
                Console.WriteLine("peak value: " + peakValue.ToString());

                Action action = (() =>
                {
                    // The peak value in the range 0 to 1 is scaled to percent, for example 0.374
                    // becomes 37. The update is marshalled to the UI thread because the tick runs
                    // on a thread-pool thread.
                    Microphone_ProgressBar.Value = (int)Math.Round(peakValue * 100);
                });
                this.Dispatcher.BeginInvoke(action);
            }
        }
        #endregion

        #region Methods
        private async void getPeakValue(string ID)
        {
            using (MMDeviceEnumerator DevEnum = new MMDeviceEnumerator())
            {
                // The device lookup runs on a worker thread. After a one-second delay, the meter
                // timer is enabled only if a device was found.
                await Task.Factory.StartNew(new Action(() =>
                {
                    mmDevice = DevEnum.GetDevice(ID);
                }));
                await Task.Delay(1000);
                if (mmDevice != null)
                {
                    GetPeakTimer.Enabled = true;
                }
            }
        }

        /// <summary>Show the panel of the given index and hide others</summary>
        private void SwitchToPanel(int index)
        {
            switch (index)
            {
                case NOT_SUPPORT_INDEX:
                    NotSupportPanel.Visibility = Visibility.Visible;
                    MsdcModePanel.Visibility = Visibility.Hidden;
                    WebCamModePanel.Visibility = Visibility.Hidden;
                    CameraTestPanel.Visibility = Visibility.Hidden;
                    MicrophoneTestPanel.Visibility = Visibility.Hidden;
                    emptyDPB.Visibility = Visibility.Hidden;
                    break;

                case MSDC_MODE_INDEX:
                    NotSupportPanel.Visibility = Visibility.Hidden;
                    MsdcModePanel.Visibility = Visibility.Visible;
                    WebCamModePanel.Visibility = Visibility.Hidden;
                    CameraTestPanel.Visibility = Visibility.Hidden;
                    MicrophoneTestPanel.Visibility = Visibility.Hidden;
                    emptyDPB.Visibility = Visibility.Hidden;
                    break;

                case WEB_CAM_MODE_INDEX:
                    NotSupportPanel.Visibility = Visibility.Hidden;
                    MsdcModePanel.Visibility = Visibility.Hidden;
                    WebCamModePanel.Visibility = Visibility.Visible;
                    CameraTestPanel.Visibility = Visibility.Hidden;
                    MicrophoneTestPanel.Visibility = Visibility.Hidden;
                    emptyDPB.Visibility = Visibility.Hidden;
                    break;

                case CAM_TEST_MODE_INDEX:
                    NotSupportPanel.Visibility = Visibility.Hidden;
                    MsdcModePanel.Visibility = Visibility.Hidden;
                    WebCamModePanel.Visibility = Visibility.Hidden;
                    CameraTestPanel.Visibility = Visibility.Visible;
                    MicrophoneTestPanel.Visibility = Visibility.Hidden;
                    emptyDPB.Visibility = Visibility.Hidden;
                    break;

                case MICROPHONE_TEST_MODE_INDEX:
                    NotSupportPanel.Visibility = Visibility.Hidden;
                    MsdcModePanel.Visibility = Visibility.Hidden;
                    WebCamModePanel.Visibility = Visibility.Hidden;
                    CameraTestPanel.Visibility = Visibility.Hidden;
                    MicrophoneTestPanel.Visibility = Visibility.Visible;
                    emptyDPB.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>Release Mic device and webcam device</summary>
        private void ReleaseCamera()
        {
            // Teardown goes in this order: recorder, then the meter timer and device, then video.
            // The video source is stopped, its capture thread is waited for, and its handler is
            // detached. A source that is no longer running stays assigned, and
            // InitializeVideoSource replaces it because it only reuses a running source.
            if (voiceRecorder != null)
            {
                voiceRecorder.StopRecording();
                voiceRecorder = null;
            }
            if (mmDevice != null)
            {
                GetPeakTimer.Enabled = false;
                mmDevice.Dispose();
                mmDevice = null;
                Console.WriteLine("mmDevice == null");
            }
            if (videoSource != null)
            {
                if (videoSource.IsRunning)
                {
                    videoSource.Stop();
                    videoSource.WaitForStop();
                    videoSource.NewFrame -= new NewFrameEventHandler(videoSource_NewFrame);
                    videoSource = null;
                    Console.WriteLine("videoSource == null");
                    image = null;
                }
            }
        }
        #endregion

        #region Events
        /// <summary>Set camera mode to webcam mode</summary>
        private async void BtnWebCam_Click(object sender, RoutedEventArgs e)
        {
            // The combo is disabled and isWaitingChangeMode is set, which blocks reselection and
            // layout reloads until the wait ends.
            DeviceCombo.IsEnabled = false;
            isWaitingChangeMode = true;
            BtnWebCam.Visibility = Visibility.Hidden;
            ProgressRing.IsActive = true;

            try
            {
                if (USBCamera.selectCamera.dpbInfo != null)
                {
                    await Task.Factory.StartNew(new Func<bool>(() =>
                    {
                        return USBCamera.selectCamera.dpbInfo.camera.SetWebcamMode();
                    }));
                }
            }
            catch
            { }

            // Errors from SetWebcamMode are ignored, and a fixed 10 s wait follows either way.
            // Setting bRefresh then makes the next layout pass reload the device list with the
            // camera's new state.
            await Task.Delay(10000);//wait camera to restart
            isWaitingChangeMode = false;
            DeviceCombo.IsEnabled = true;
            bRefresh = true;
            BtnWebCam.Visibility = Visibility.Visible;
            ProgressRing.IsActive = false;
        }

        /// <summary>Open VideoSource</summary>
        private async void InitializeVideoSource()
        {
            // A WaveInDeviceIndex of -1 skips video entirely, and a source that is already running
            // is kept as it is.
            if (USBCamera.selectCamera.WaveInDeviceIndex == -1)
            {
                return;
            }
            if (videoSource != null && videoSource.IsRunning)
            {
                return;
            }
            videoSource = new VideoCaptureDevice(USBCamera.selectCamera.MonikerString);
            videoSource.NewFrame += new NewFrameEventHandler(videoSource_NewFrame);
            videoSource.Start();
            isWebcamBeOccupied = true;
            // This is a 3 s grace period for the first frame to clear isWebcamBeOccupied.
            await Task.Delay(3000);
            if (isWebcamBeOccupied)
            {
                webcamBeOccupiedHint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>Release camera and switch to webcam mode page</summary>
        private void BtnFinishTest_Click(object sender, RoutedEventArgs e)
        {
            ReleaseCamera();

            SwitchToPanel(WEB_CAM_MODE_INDEX);
        }

        /// <summary>Switch to microphone test mode</summary>
        private void BtnStartMicrophoneTest_Click(object sender, RoutedEventArgs e)
        {
            SwitchToPanel(MICROPHONE_TEST_MODE_INDEX);

            // The recording is written as AUDIO_RECORD.mp3 in the folder of the executing
            // assembly.
            voiceRecorder = new VoiceRecorder(USBCamera.selectCamera.WaveInDeviceIndex,
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\", "AUDIO_RECORD.mp3");
            voiceRecorder.StartRecording();
            // This call is not awaited, so the meter starts about a second after the panel
            // appears.
            getPeakValue(USBCamera.selectCamera.MicDeviceID);
        }

        private void BtnPreviousTest_Click(object sender, RoutedEventArgs e)
        {
            // The Previous button takes the same path as finishing the microphone test.
            BtnFinishMicrophoneTest_Click(sender, e);
        }

        /// <summary>Release camera and switch to webcam mode page</summary>
        private void BtnFinishMicrophoneTest_Click(object sender, RoutedEventArgs e)
        {
            ReleaseCamera();

            SwitchToPanel(WEB_CAM_MODE_INDEX);
        }
        #endregion
    }
}

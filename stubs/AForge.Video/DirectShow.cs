// Stand-in for AForge.Video / AForge.Video.DirectShow (DirectShow capture on Windows).
// DirectShow is part of the Windows host: this stand-in finds no video input device and a
// capture device never delivers a frame. Only the members the project calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame) { Frame = frame; }
        public Bitmap Frame { get; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString) { Name = name; MonikerString = monikerString; }
        public string Name { get; }
        public string MonikerString { get; }
    }

    /// <summary>The devices of one category; without DirectShow the list is empty.</summary>
    public class FilterInfoCollection : IEnumerable<FilterInfo>
    {
        private readonly List<FilterInfo> filters = new List<FilterInfo>();
        public FilterInfoCollection(Guid category) { }
        public int Count => filters.Count;
        public IEnumerator<FilterInfo> GetEnumerator() => filters.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => filters.GetEnumerator();
    }

    /// <summary>A capture source for a moniker; without DirectShow it runs but delivers no frame.</summary>
    public class VideoCaptureDevice
    {
        private readonly ManualResetEvent stopped = new ManualResetEvent(true);
        public VideoCaptureDevice(string deviceMoniker) { Source = deviceMoniker; }
        public string Source { get; }
        public event AForge.Video.NewFrameEventHandler NewFrame;
        public bool IsRunning { get; private set; }
        public void Start() { IsRunning = true; stopped.Reset(); }
        public void Stop() { IsRunning = false; stopped.Set(); }
        public void WaitForStop() { stopped.WaitOne(); }
        protected void OnNewFrame(Bitmap frame) => NewFrame?.Invoke(this, new AForge.Video.NewFrameEventArgs(frame));
    }
}

// STAND-IN for NAudio 1.10 (winmm wave-in and Core Audio), used only in the Mono test run.
// Neither winmm nor Core Audio (COM) exists here; this host has no audio capture devices, so
// WaveIn.DeviceCount is 0 and the endpoint list is empty. It holds only the members DriveProBody
// uses (NAudio 1.10 has no strong name, so this assembly replaces it by name and version).
// Built by stubs/NvUSB/build.sh into the test output only; the product keeps the real package.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

[assembly: AssemblyVersion("1.10.0.0")]
[assembly: AssemblyTitle("NAudio stand-in (no audio devices)")]

namespace NAudio.Wave
{
    public struct WaveInCapabilities
    {
        public string ProductName { get { return ""; } }
        public int Channels { get { return 0; } }
    }

    public class WaveIn
    {
        public static int DeviceCount { get { return 0; } }

        public static WaveInCapabilities GetCapabilities(int devNumber)
        {
            throw new ArgumentOutOfRangeException("devNumber", "No wave-in device on this host.");
        }
    }
}

namespace NAudio.CoreAudioApi
{
    public enum DataFlow { Render = 0, Capture = 1, All = 2 }

    [Flags]
    public enum DeviceState { Active = 1, Disabled = 2, NotPresent = 4, Unplugged = 8, All = 15 }

    public class MMDevice : IDisposable
    {
        internal MMDevice() { }
        public string ID { get { return ""; } }
        public string FriendlyName { get { return ""; } }
        public string DeviceFriendlyName { get { return ""; } }
        public void Dispose() { }
    }

    public class MMDeviceCollection : IEnumerable<MMDevice>
    {
        private readonly List<MMDevice> devices = new List<MMDevice>();
        internal MMDeviceCollection() { }
        public int Count { get { return devices.Count; } }
        public MMDevice this[int index] { get { return devices[index]; } }
        public IEnumerator<MMDevice> GetEnumerator() { return devices.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class MMDeviceEnumerator : IDisposable
    {
        public MMDeviceCollection EnumerateAudioEndPoints(DataFlow dataFlow, DeviceState dwStateMask)
        {
            return new MMDeviceCollection();
        }
        public void Dispose() { }
    }
}

// STAND-IN for the Windows host's WMI (System.Management), used only in the Mono test run.
// Mono's own System.Management throws NotImplementedException; this one has the framework's
// identity (4.0.0.0, public key token b03f5f7f11d50a3a, public key taken from the reference
// assembly at build time, delay/public-signed) and the members DriveProBody uses. Every WMI
// query answers with no objects: this host has no webcam-mode (PnP) devices.
// Built by stubs/NvUSB/build.sh into the test output only; the product keeps its real reference.
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyFileVersion("4.0.0.0")]
[assembly: AssemblyTitle("System.Management stand-in (no WMI objects)")]

namespace System.Management
{
    public class ManagementBaseObject : Component
    {
        public virtual object GetPropertyValue(string propertyName)
        {
            throw new ManagementException("Not found: " + propertyName);
        }

        public object this[string propertyName] { get { return GetPropertyValue(propertyName); } }
    }

    public class ManagementObject : ManagementBaseObject { }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementObjectCollection : ICollection, IEnumerable, IDisposable
    {
        internal ManagementObjectCollection() { }

        public int Count { get { return 0; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }
        public void CopyTo(Array array, int index) { }
        public void CopyTo(ManagementBaseObject[] objectCollection, int index) { }
        public void Dispose() { }
        public ManagementObjectEnumerator GetEnumerator() { return new ManagementObjectEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            internal ManagementObjectEnumerator() { }
            public ManagementBaseObject Current { get { throw new InvalidOperationException(); } }
            object IEnumerator.Current { get { return Current; } }
            public bool MoveNext() { return false; }
            public void Reset() { }
            public void Dispose() { }
        }
    }

    public class ManagementObjectSearcher : Component
    {
        public ManagementObjectSearcher() { }
        public ManagementObjectSearcher(string queryString) { QueryString = queryString; }
        public ManagementObjectSearcher(string scope, string queryString) { QueryString = queryString; }

        public string QueryString { get; set; }

        public ManagementObjectCollection Get() { return new ManagementObjectCollection(); }
    }
}

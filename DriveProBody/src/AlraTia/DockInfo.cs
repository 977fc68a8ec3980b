/*
 * Holds the dock's network, version, credential and clock details. Any code can read them, but
 * only code in the same assembly can set them. DPD6N keeps one instance and reads DockingIP for
 * its SSH calls and DockHostName for its own property.
 */
using System;

namespace DriveProBody.AlraTia
{
    public class DockInfo
    {
        public bool ControlCenterSupported { get; internal set; }
        public string ConnectServerIP { get; internal set; }
        public string ConnectServerHostName { get; internal set; }
        public bool UseStaticIP { get; internal set; }
        public string DockHostName { get; internal set; }
        public string DockingIP { get; internal set; }
        public string DockingMask { get; internal set; }
        public string DockingGateway { get; internal set; }
        public string DockingVersion { get; internal set; }
        public string DockingMACAddress { get; internal set; }
        public string DockingEncryptedPassword { get; internal set; }
        public bool DockingAutoNTP { get; internal set; }
        /// <summary>
        /// Stays DateTime.MinValue until assigned.
        /// </summary>
        public DateTime DockingDateTime { get; internal set; }
        /// <summary>
        /// Null until assigned, so read it with a null check.
        /// </summary>
        public TimeZoneInfo DockingTimeZone { get; internal set; }
    }
}

/*
 * Carries the identifiers of one attached USB device and lets a sorted collection order devices by
 * instance ID, with devices that lack an instance ID placed after all others.
 */
using System;
namespace DockingApp
{
    public class Device_macUID : IComparable
    {
        public string strPidVid;                            
        public string strPhysicalDrive;			            
        public string strInstanceID;                        
        public bool isRemove;

        /// <summary>
        /// For IDs "A" and "", this returns -1, so "A" sorts first; two empty or null IDs compare
        /// equal, and other pairs use culture-sensitive string order.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            Device_macUID deviceMacUID = (Device_macUID)obj;
            if (string.IsNullOrEmpty(deviceMacUID.strInstanceID) && string.IsNullOrEmpty(this.strInstanceID)) { return 0; }
            if (string.IsNullOrEmpty(this.strInstanceID)) { return 1; }
            else if (string.IsNullOrEmpty(deviceMacUID.strInstanceID)) { return -1; }
            return this.strInstanceID.CompareTo(deviceMacUID.strInstanceID);
        }
        public void clean()
        {
            strPidVid = "";
            strPhysicalDrive = "";
            strInstanceID = "";
        }
    }
}

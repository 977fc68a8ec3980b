using System.Net.NetworkInformation;

namespace GetDriveInfo
{
    public class DrvInfo
    {
        /// <summary>True when any network connection is up.</summary>
        public bool ConnectionExists()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}

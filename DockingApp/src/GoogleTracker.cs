// Analytics stand-in: trackEventAsync records nothing and sends nothing over the network.
namespace DockingApp
{
    public class GoogleTracker
    {
        public void trackEventAsync(string category, string action, string label = null, string value = null)
        {
        }
    }
}

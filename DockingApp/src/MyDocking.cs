/*
 * Holds one docking station's host name, IP, six camera UUID slots and a demo flag.
 */
namespace DockingApp
{
    public class MyDocking
    {
        public string HostName
        {
            get; set;
        }
        public string DockingIP
        {
            get; set;
        }
        public string[] DPBuuids = new string[6];
        public bool isDemo;
    }
}

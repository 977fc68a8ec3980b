namespace DockingApp
{
    /// <summary>A dock of the saved dock list (stored as JSON by Helper).</summary>
    public class DockingInfoTable
    {
        public string IP { get; set; }
        public string HostName { get; set; }
        public string MacAddress { get; set; }
        public string FirmwareVer { get; set; }
    }
}

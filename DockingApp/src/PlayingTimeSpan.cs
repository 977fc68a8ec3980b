namespace DockingApp
{
    /// <summary>A position in a video, split into its parts.</summary>
    public class PlayingTimeSpan
    {
        public int Hours { get; set; }
        public int Minutes { get; set; }
        public int Seconds { get; set; }
        public int Milliseconds { get; set; }
    }
}

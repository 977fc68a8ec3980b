// Stand-in for the WPF video view of LibVLCSharp. The real view embeds a native Windows video
// surface; this plain stand-in is a ContentControl that holds the player the program drives
// (play, pause, seek, volume all go to LibVLCSharp.Shared.MediaPlayer) and draws no video itself.
using System;
using System.Windows.Controls;
using LibVLCSharp.Shared;

namespace LibVLCSharp.WPF
{
    public class VideoView : ContentControl, IDisposable
    {
        /// <summary>The player whose output this view stands for.</summary>
        public MediaPlayer MediaPlayer { get; set; }

        /// <summary>Lets go of the player; the player itself belongs to the caller.</summary>
        public void Dispose()
        {
            MediaPlayer = null;
        }
    }
}

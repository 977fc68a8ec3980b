// Stand-in for the Windows API Code Pack shell file thumbnails. The Windows shell is not here:
// the thumbnail is made from the file's own image, decoded by WPF; a file WPF cannot decode as
// an image has no thumbnail (null).
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile
    {
        private ShellFile(string path)
        {
            Thumbnail = new ShellThumbnail(path);
        }

        public ShellThumbnail Thumbnail { get; }

        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File not found", path);
            }
            return new ShellFile(path);
        }
    }

    public class ShellThumbnail
    {
        /// <summary>The longest side of an extra-large thumbnail, in pixels.</summary>
        private const int ExtraLargeSize = 1024;

        private readonly string path;

        internal ShellThumbnail(string path)
        {
            this.path = path;
        }

        /// <summary>The file's first image frame, scaled down to fit 1024 pixels; null if it is not an image.</summary>
        public BitmapSource ExtraLargeBitmapSource
        {
            get
            {
                BitmapSource frame;
                try
                {
                    using (var stream = File.OpenRead(path))
                    {
                        var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                        frame = decoder.Frames[0];
                    }
                }
                catch (Exception ex) when (ex is NotSupportedException || ex is FileFormatException || ex is IOException)
                {
                    return null;
                }

                double scale = Math.Min(1.0, (double)ExtraLargeSize / Math.Max(frame.PixelWidth, frame.PixelHeight));
                BitmapSource thumbnail = scale < 1.0 ? new TransformedBitmap(frame, new ScaleTransform(scale, scale)) : frame;
                thumbnail.Freeze();
                return thumbnail;
            }
        }
    }
}

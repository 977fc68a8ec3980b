// Stand-in for the MediaToolkit ffmpeg wrapper. The work is done by running the system's
// ffmpeg and ffprobe (Debian: /usr/bin/ffmpeg, /usr/bin/ffprobe; otherwise found on PATH).
// A run that fails (non-zero exit) throws, carrying the tool's error output.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using MediaToolkit.Model;
using MediaToolkit.Options;

namespace MediaToolkit
{
    public class Engine : IDisposable
    {
        private static readonly TimeSpan RunTimeout = TimeSpan.FromMinutes(10);

        /// <summary>Reads the file's duration with ffprobe into inputFile.Metadata.</summary>
        public void GetMetadata(MediaFile inputFile)
        {
            string output = Run("ffprobe", "-v error -show_entries format=duration -of default=noprint_wrappers=1:nokey=1 " + Quote(inputFile.Filename));
            double seconds;
            inputFile.Metadata = new Metadata
            {
                Duration = double.TryParse(output.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)
                    ? TimeSpan.FromSeconds(seconds)
                    : TimeSpan.Zero,
            };
        }

        /// <summary>
        /// Writes the frame at options.Seek (the start if unset) as an image to outputFile. A seek
        /// past the last frame writes nothing, which ffmpeg does not count as failure: it throws here.
        /// </summary>
        public void GetThumbnail(MediaFile inputFile, MediaFile outputFile, ConversionOptions options)
        {
            TimeSpan seek = options?.Seek ?? TimeSpan.Zero;
            string arguments = "-ss " + seek.TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture)
                + " -i " + Quote(inputFile.Filename) + " -frames:v 1 -y " + Quote(outputFile.Filename);
            File.Delete(outputFile.Filename);
            Run("ffmpeg", "-nostdin -hide_banner " + arguments);
            if (!File.Exists(outputFile.Filename))
            {
                throw new InvalidOperationException("ffmpeg wrote no frame at " + seek + " of " + inputFile.Filename);
            }
        }

        /// <summary>Runs ffmpeg with the given command-line arguments.</summary>
        public void CustomCommand(string ffmpegCommand)
        {
            Run("ffmpeg", "-nostdin -hide_banner " + ffmpegCommand);
        }

        public void Dispose()
        {
        }

        private static string Quote(string path) => "\"" + path + "\"";

        /// <summary>Runs the tool ("ffmpeg" or "ffprobe"), returns its standard output, throws if it fails.</summary>
        private static string Run(string tool, string arguments)
        {
            string debianPath = "/usr/bin/" + tool;
            var startInfo = new ProcessStartInfo(File.Exists(debianPath) ? debianPath : tool, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit((int)RunTimeout.TotalMilliseconds))
                {
                    process.Kill();
                    throw new TimeoutException(tool + " did not finish: " + arguments);
                }
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(tool + " failed (" + process.ExitCode + "): " + error.Result.Trim());
                }
                return output;
            }
        }
    }
}

namespace MediaToolkit.Model
{
    public class MediaFile
    {
        public string Filename { get; set; }

        /// <summary>Filled by Engine.GetMetadata.</summary>
        public Metadata Metadata { get; internal set; }
    }

    public class Metadata
    {
        public TimeSpan Duration { get; internal set; }
    }
}

namespace MediaToolkit.Options
{
    public class ConversionOptions
    {
        /// <summary>Position in the input to take the frame from.</summary>
        public TimeSpan? Seek { get; set; }
    }
}

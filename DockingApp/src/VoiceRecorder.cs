using NAudio.Wave;
using System.IO;

namespace DockingApp
{
    /// <summary>Records a wave-in device to a file in wave format.</summary>
    public class VoiceRecorder
    {
        private readonly WaveInEvent waveIn;
        private readonly string filePath;
        private WaveFileWriter writer;

        public VoiceRecorder(int waveInDeviceIndex, string folder, string fileName)
        {
            waveIn = new WaveInEvent { DeviceNumber = waveInDeviceIndex, WaveFormat = new WaveFormat(44100, 1) };
            filePath = Path.Combine(folder, fileName);
            waveIn.DataAvailable += (s, e) =>
            {
                writer.Write(e.Buffer, 0, e.BytesRecorded);
                // Keeps the header valid while the recording runs.
                writer.Flush();
            };
            waveIn.RecordingStopped += (s, e) =>
            {
                writer?.Dispose();
                waveIn.Dispose();
            };
        }

        public void StartRecording()
        {
            writer = new WaveFileWriter(filePath, waveIn.WaveFormat);
            waveIn.StartRecording();
        }

        /// <summary>Ends the recording; the file is closed once the device has stopped.</summary>
        public void StopRecording()
        {
            waveIn.StopRecording();
        }
    }
}

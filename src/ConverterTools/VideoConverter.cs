using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace ConverterProject.ConverterTools
{
    /// <summary>
    /// Converts one file by running ffmpeg on it as a hidden process: ffmpeg.exe beside the
    /// program when it is there, else ffmpeg from PATH. Every line that ffmpeg prints raises
    /// Output; the time it has reached against the input's duration raises ConvertProgress.
    /// </summary>
    public class VideoConverter : IVideoConverter
    {
        private static readonly Regex _durationPattern = new Regex(@"Duration: (\d+):(\d\d):(\d\d(?:\.\d+)?)");
        private static readonly Regex _timePattern = new Regex(@"time=(\d+):(\d\d):(\d\d(?:\.\d+)?)");

        private Process _process = new Process();
        private double _duration = 0;
        private volatile bool _cancelled = false;

        public event EventHandler<ProcessOutputArgs> Output;
        public event EventHandler<VideoConvertProgressArgs> ConvertProgress;
        public event EventHandler Finished;

        public VideoConverter(string inputFile, string outputFile, string options)
        {
            string ffmpeg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
            if (!File.Exists(ffmpeg))
                ffmpeg = "ffmpeg";
            _process.StartInfo = new ProcessStartInfo(ffmpeg,
                string.Format("-hide_banner -nostdin -y -i \"{0}\" {1} \"{2}\"", inputFile, options, outputFile));
            _process.StartInfo.UseShellExecute = false;
            _process.StartInfo.CreateNoWindow = true;
            _process.StartInfo.RedirectStandardError = true;
        }

        public void Start()
        {
            _process.Start();
            Thread reader = new Thread(ReadOutput);
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// Stops ffmpeg. No Finished follows.
        /// </summary>
        public void Cancel()
        {
            _cancelled = true;
            try
            { _process.Kill(); }
            catch (InvalidOperationException) { }
        }

        public void Dispose()
        {
            _process.Dispose();
        }

        /// <summary>
        /// ffmpeg prints its progress to standard error, ending those lines with a carriage return,
        /// which ReadLine takes as a line end. Finished comes after the last line, once ffmpeg has
        /// exited, also when it failed on the file.
        /// </summary>
        private void ReadOutput()
        {
            string line;
            while ((line = _process.StandardError.ReadLine()) != null)
            {
                if (Output != null)
                    Output(this, new ProcessOutputArgs(line));

                Match match = _durationPattern.Match(line);
                if (_duration == 0 && match.Success)
                    _duration = Seconds(match);

                match = _timePattern.Match(line);
                if (_duration > 0 && match.Success && ConvertProgress != null)
                    ConvertProgress(this, new VideoConvertProgressArgs((int)Math.Min(100, Seconds(match) * 100 / _duration)));
            }
            _process.WaitForExit();
            if (!_cancelled && Finished != null)
                Finished(this, EventArgs.Empty);
        }

        private static double Seconds(Match time)
        {
            return int.Parse(time.Groups[1].Value) * 3600 + int.Parse(time.Groups[2].Value) * 60
                + double.Parse(time.Groups[3].Value, CultureInfo.InvariantCulture);
        }
    }
}

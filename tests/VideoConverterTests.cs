/*
 * Runs device formats' real converters end to end with ffmpeg and ffprobe. Each test makes a short
 * clip, passes its converter to Run, then waits on events that the handlers set from the
 * converter's reading thread. The constructor stores a fresh SaveTo folder before any converter is
 * made, because MakeConverter reads SaveTo to pick the output path. Dispose deletes the test's
 * folder and the output folder inside it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ConverterProject.ConverterTools;
using Xunit;

namespace ConverterProject.Tests
{
    /// <summary>
    /// Each test converts into a folder of its own, stored as SaveTo as Settings stores it.
    /// </summary>
    public class VideoConverterTests : IDisposable
    {
        private readonly string _input = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _saveTo;
        private int _finished = 0;
        private int _progress = -1;
        private readonly ManualResetEventSlim _done = new ManualResetEventSlim();
        private readonly ManualResetEventSlim _progressed = new ManualResetEventSlim();

        public VideoConverterTests()
        {
            _saveTo = Path.Combine(_input, "out");
            Directory.CreateDirectory(_saveTo);
            new RegistryTools().Write("SaveTo", _saveTo + Path.DirectorySeparatorChar);
        }

        public void Dispose()
        {
            Directory.Delete(_input, true);
        }

        [Fact]
        public void ConvertsClipToFitDevice()
        {
            string clip = MakeClip(Path.Combine(_input, "clip.avi"), "1280x960", 3);

            Run(AppleVideoFormat.iPhone1_3.MakeConverter(clip));

            // Finished arrives on the converter's thread, so the test blocks here until it has
            // been raised.
            Assert.True(_done.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(1, _finished);
            // Math.Min in the converter keeps progress from going past 100.
            Assert.Equal(100, _progress);
            string streams = Ffmpeg("ffprobe", "-v error -show_entries stream=codec_name,width,height -of csv=p=0 \"" + Path.Combine(_saveTo, "clip.m4v") + "\"");
            // 1280x960 must fit inside 480x320; height sets the scale (320/960), so the width
            // becomes 1280/3 ≈ 426.7, which is cut to the even 426.
            Assert.Contains("h264,426,320", streams);
            Assert.Contains("aac", streams);
        }

        [Fact]
        public void CancelEndsFfmpegWithoutFinished()
        {
            // A 30-second clip takes long enough that ffmpeg is still running when Cancel comes.
            string clip = MakeClip(Path.Combine(_input, "long.avi"), "1280x720", 30);
            // Counts the ffmpeg processes already running, so the check after Cancel shows that
            // the killed one has gone.
            int running = Process.GetProcessesByName("ffmpeg").Length;

            IVideoConverter converter = AppleVideoFormat.AppleTV.MakeConverter(clip);
            Run(converter);
            Assert.True(_progressed.Wait(TimeSpan.FromSeconds(60)));
            converter.Cancel();

            // Three seconds without Finished shows that ReadOutput skips it after Cancel.
            Assert.False(_done.Wait(TimeSpan.FromSeconds(3)));
            Assert.Equal(running, Process.GetProcessesByName("ffmpeg").Length);
        }

        [Fact]
        public void UnreadableFileStillFinishesAndLeavesNoOutput()
        {
            string broken = Path.Combine(_input, "broken.avi");
            File.WriteAllText(broken, "not a video");

            Run(AppleVideoFormat.iPad.MakeConverter(broken));

            Assert.True(_done.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(1, _finished);
            Assert.False(File.Exists(Path.Combine(_saveTo, "broken.m4v")));
        }

        [Fact]
        public void InputInTheOutputFolderIsNotWrittenOver()
        {
            // The input already has the output's name in the output folder, so GetOutputFile picks
            // "clip (1).m4v" and the input's size stays the same.
            string clip = MakeClip(Path.Combine(_saveTo, "clip.m4v"), "160x120", 1);
            long size = new FileInfo(clip).Length;

            Run(AppleVideoFormat.iPod5G.MakeConverter(clip));

            Assert.True(_done.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(size, new FileInfo(clip).Length);
            Assert.True(File.Exists(Path.Combine(_saveTo, "clip (1).m4v")));
        }

        private void Run(IVideoConverter converter)
        {
            converter.ConvertProgress += (sender, e) => { _progress = e.Progress; _progressed.Set(); };
            // Interlocked counts every raise, so a second Finished would show up as 2.
            converter.Finished += (sender, e) => { Interlocked.Increment(ref _finished); _done.Set(); };
            converter.Start();
        }

        /// <summary>
        /// A test picture with a sine tone, made by ffmpeg.
        /// </summary>
        private static string MakeClip(string path, string size, int seconds)
        {
            Ffmpeg("ffmpeg", string.Format("-nostdin -v error -y -f lavfi -i testsrc=size={0}:rate=25:duration={1} -f lavfi -i sine=duration={1} -shortest \"{2}\"", size, seconds, path));
            return path;
        }

        private static string Ffmpeg(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                // Standard output is read to its end before WaitForExit; otherwise a full pipe
                // could stall the child process.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }
    }
}

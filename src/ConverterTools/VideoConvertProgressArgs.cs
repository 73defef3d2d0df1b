using System;

namespace ConverterProject.ConverterTools
{
    /// <summary>
    /// How far the conversion of the current file is, in percent from 0 to 100.
    /// </summary>
    public class VideoConvertProgressArgs : EventArgs
    {
        public VideoConvertProgressArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; private set; }
    }
}

using System;

namespace ConverterProject.ConverterTools
{
    /// <summary>
    /// One line that the conversion process printed.
    /// </summary>
    public class ProcessOutputArgs : EventArgs
    {
        public ProcessOutputArgs(string line)
        {
            Line = line;
        }

        public string Line { get; private set; }
    }
}

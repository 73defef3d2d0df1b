using System;

namespace ConverterProject.ConverterTools
{
    /// <summary>
    /// Converts one file. The events come from another thread than the one that calls Start.
    /// Finished is raised once when the conversion ends by itself, whether it worked or not;
    /// after Cancel it is not raised.
    /// </summary>
    public interface IVideoConverter : IDisposable
    {
        event EventHandler<ProcessOutputArgs> Output;
        event EventHandler<VideoConvertProgressArgs> ConvertProgress;
        event EventHandler Finished;

        void Start();
        void Cancel();
    }
}

using System;
using System.IO;

namespace ConverterProject.ConverterTools
{
    /// <summary>
    /// A target format: the extension of the files it makes and the ffmpeg options that make
    /// them. MakeConverter gives the converter for one input file.
    /// </summary>
    public class ConversionFormat
    {
        private string _extension;
        private string _options;

        public ConversionFormat(string extension, string options)
        {
            _extension = extension;
            _options = options;
        }

        public IVideoConverter MakeConverter(string fileName)
        {
            return new VideoConverter(fileName, GetOutputFile(fileName), _options);
        }

        /// <summary>
        /// The output goes into the SaveTo folder, or the GetMyDocs folder when none is stored,
        /// named after the input with this format's extension. An input that already has that
        /// name in that folder is not written over: the output gets " (1)" after its name.
        /// </summary>
        private string GetOutputFile(string fileName)
        {
            RegistryTools reg = new RegistryTools();
            string folder;
            try
            { folder = reg.Read("SaveTo").ToString(); }
            catch (Exception) { folder = reg.GetMyDocs(); }

            string name = Path.GetFileNameWithoutExtension(fileName);
            string outputFile = Path.Combine(folder, name + _extension);
            if (string.Equals(Path.GetFullPath(outputFile), Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase))
                outputFile = Path.Combine(folder, name + " (1)" + _extension);
            return outputFile;
        }
    }
}

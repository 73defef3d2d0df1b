/*
 * Converts a list of files one after another into the video format chosen for a device, showing
 * progress and the position in the list. The second constructor stores the list and the device and
 * maps the device to a ConversionFormat. On load the window reads registry settings, applies
 * localized texts and starts the first file. Each finished conversion disposes its converter and,
 * through currentIndex, starts the next file until the list is exhausted; it then switches the
 * close button text and marks the run done. Converter events are marshalled onto the UI thread,
 * and closing before completion asks for confirmation and cancels the running converter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using ConverterProject.ConverterTools;
using System.IO;
using System.Xml;

namespace ConverterProject
{
    /// <summary>
    /// Interaction logic for ConvertProcess.xaml
    /// </summary>
    public partial class ConvertProcess : Window
    {
        /// <summary>
        /// Files to convert, in order; currentIndex points into this list.
        /// </summary>
        private List<string> _workspace = new List<string>();
        private AppleDevice _format;
        private RegistryTools _reg = new RegistryTools();
        /// <summary>
        /// Index 0 is the close caption shown after all files finish. Index 1 is the caption during
        /// conversion and also the title of the confirmation box, followed by a question mark.
        /// </summary>
        private string[] btnCloseText = { "", "" };
        private string lbConvertText = string.Empty;
        /// <summary>
        /// Confirmation text shown when the window is closed before all files are done.
        /// </summary>
        private string _errorMessage = string.Empty;
        private string _language = string.Empty;
        /// <summary>
        /// Folder from the SaveTo setting, shown as the folder link's tooltip and opened by
        /// lbFolder_Click.
        /// </summary>
        private string path = string.Empty;

        public ConvertProcess()
        {
            InitializeComponent();
        }

        public ConvertProcess(List<string> workspace, AppleDevice format)
        {
            _workspace = workspace;
            _format = format;
            InitializeComponent();
            // Must follow the field assignments because GetConversionFormat reads _format.
            conversionFormat = GetConversionFormat();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Asks for confirmation only while a conversion is running; answering Yes cancels the
        /// active converter before closing.
        /// </summary>
        private void CloseWindow()
        {
            if (!isDone)
            {
                if (MessageBox.Show(_errorMessage, btnCloseText[1] + "?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    converter.Cancel();
                    Close();
                }
            }
            else
            {
                Close();
            }

        }

        /// <summary>
        /// ReadSettings must run before LoadLanguage because it fills _language. StartConvert comes
        /// last because the status label uses lbConvertText, which LoadLanguage sets.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ReadSettings();
            this.WindowState = WindowState.Normal;
            this.Focus();
            LoadLanguage(_language);
            StartConvert();
        }

        /// <summary>
        /// A missing registry value makes Read return null, so ToString throws and the catch
        /// supplies the default: english for the language and the documents subfolder for the
        /// folder.
        /// </summary>
        private void ReadSettings()
        {
            try
            {
                _language = _reg.Read("Language").ToString();
            }
            catch (Exception)
            {
                _language = "english";
            }

            try
            {
                path = _reg.Read("SaveTo").ToString();
            }
            catch (Exception)
            {
                path = _reg.GetMyDocs();
            }
            lbFolder.ToolTip = path;
        }

        private void LoadLanguage(string language)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            try
            {
                // If Load fails, the file is read again as ISO-8859-1 text and parsed from that
                // string. If both attempts fail, the texts are left as they are.
                xmlDoc.Load(_reg.GetMyAppData() + "lang/" + language + ".xml");
            }
            catch (Exception)
            {
                try
                {
                    Encoding enc = Encoding.GetEncoding("iso-8859-1");
                    String xmlContent = File.ReadAllText(_reg.GetMyAppData() + "lang/" + language + ".xml", enc);
                    xmlDoc.LoadXml(xmlContent);
                }
                catch (Exception) { return; }
            }

            XmlNodeList general = xmlDoc.GetElementsByTagName("converterWnd");
            this.Title = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("lbConvert");
            lbConvertText = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("btnClose1");
            btnCloseText[0] = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("btnClose");
            btnCloseText[1] = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("CancelMessage");
            _errorMessage = general[0].InnerText;

            // Clearing the inlines first replaces the link text instead of appending to it.
            general = xmlDoc.GetElementsByTagName("lbFolder");
            lbFolder.Inlines.Clear();
            lbFolder.Inlines.Add(new Run(general[0].InnerText));

            general = xmlDoc.GetElementsByTagName("btnMin");
            btnMin.Content = general[0].InnerText;
        }

        /// <summary>
        /// Maps the device enum to a format. A value not listed in the switch keeps the format
        /// assigned before it.
        /// </summary>
        private ConversionFormat GetConversionFormat()
        {
            ConversionFormat format = AppleVideoFormat.iPad;
            switch (_format)
            {
                case AppleDevice.iPad:
                    format = AppleVideoFormat.iPad;
                    break;
                case AppleDevice.iPhone4:
                    format = AppleVideoFormat.iPhone4;
                    break;
                case AppleDevice.iPhone3:
                    format = AppleVideoFormat.iPhone1_3;
                    break;
                case AppleDevice.AppleTv:
                    format = AppleVideoFormat.AppleTV;
                    break;
                case AppleDevice.iPodC:
                    format = AppleVideoFormat.iPodC_n;
                    break;
                case AppleDevice.iPodT:
                    format = AppleVideoFormat.iPodTouch;
                    break;
                case AppleDevice.iPodT1:
                    format = AppleVideoFormat.iPodTouch1_3;
                    break;
                case AppleDevice.iPod5:
                    format = AppleVideoFormat.iPod5G;
                    break;
            }
            return format;
        }

        /// <summary>
        /// Runs on the UI thread, re-invoking itself through the dispatcher when called from
        /// another thread. It updates the counter label (for example "&lt;text&gt; 2/3" when
        /// currentIndex is 1 of three files) and creates a converter for the current file. The
        /// handlers are subscribed before Start so that events from the new conversion reach them.
        /// </summary>
        public void StartConvert()
        {
            // Pauses the calling thread for 100 milliseconds before each file starts.
            System.Threading.Thread.Sleep(100);
            isDone = false;
            if (this.Dispatcher.CheckAccess())
            {
                lbConvert.Content = string.Format("{0} {1}/{2}", lbConvertText, currentIndex + 1, _workspace.Count);
                btnClose.Content = btnCloseText[1];
                converter = conversionFormat.MakeConverter(_workspace.ElementAt(currentIndex));
                converter.Output += converter_Output;
                converter.ConvertProgress += converter_ConvertProgress;
                converter.Finished += converter_Finished;
                converter.Start();
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() => StartConvert()));
            }
        }

        /// <summary>
        /// Runs once per file. With three files, currentIndex goes 1, 2, 3. The first two calls
        /// dispose the converter and start the next file; on the third, currentIndex equals the
        /// count, so the run is marked done, the close caption changes and the last converter is
        /// disposed.
        /// </summary>
        private void converter_Finished(object sender, EventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                pbProcess.Value = 100;
                currentIndex++;
                if (currentIndex == _workspace.Count)
                {
                    btnClose.Content = btnCloseText[0];
                    isDone = true;
                    converter.Dispose();
                }
                if (currentIndex < _workspace.Count)
                {
                    converter.Dispose();
                    StartConvert();
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() => converter_Finished(sender, e)));
            }
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the converter's calling thread until the bar has been updated.
        /// </summary>
        private void converter_ConvertProgress(object sender, VideoConvertProgressArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                pbProcess.Value = e.Progress;
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() => converter_ConvertProgress(sender, e)));
            }
        }

        private void converter_Output(object sender, ProcessOutputArgs e)
        {
        }

        /// <summary>
        /// Every close path, including btnClose, passes through here. While files remain, Yes
        /// cancels the running converter and lets the window close, and No sets e.Cancel so the
        /// window stays open. After completion the window closes without asking.
        /// </summary>
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!isDone)
            {
                if (MessageBox.Show(_errorMessage, btnCloseText[1] + "?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    converter.Cancel();
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Opens the folder through the shell; any failure, such as a missing folder, is ignored.
        /// </summary>
        private void lbFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(path);
            }
            catch (Exception) { }
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// Created for each file in StartConvert and disposed in converter_Finished.
        /// </summary>
        private IVideoConverter converter;
        private ConversionFormat conversionFormat;
        /// <summary>
        /// False from StartConvert until the last file finishes; decides whether closing asks for
        /// confirmation.
        /// </summary>
        private bool isDone = false;
        /// <summary>
        /// Zero-based position of the file being converted; it reaches the list count when all
        /// files are done.
        /// </summary>
        public int currentIndex = 0;
    }
}

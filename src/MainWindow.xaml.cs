/*
 * Backs the main window of a video converter. Users queue video files with a file dialog or by
 * drag and drop, click a target-device icon to convert them, and can open settings, help, contact
 * and social-media links. Each queued file is kept at the same index in two places: its full path
 * in _workspace and its file name in listViewFiles. Every add or remove touches both lists so the
 * indexes stay aligned. Window_Loaded reads registry settings, fills the extension list and
 * applies the language file, which supplies tooltips, the hint text and two error messages;
 * closing the settings dialog can repeat the language step. Image buttons swap between on and off
 * artwork as the mouse enters and leaves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Xml;
using System.Text;

namespace ConverterProject
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Full paths of the queued files, in the same order as the names shown in listViewFiles.
        /// Index i in one list names the same file as index i in the other, and every removal by
        /// index relies on this.
        /// </summary>
        List<String> _workspace = new List<string>();
        /// <summary>
        /// Extensions with a leading dot that are accepted for dropped files. The list is empty
        /// until Window_Loaded fills it, so IsVideoFile rejects every file before then.
        /// </summary>
        List<String> _videoExtension = new List<string>();

        /// <summary>
        /// Registry helper used to read the language, save-folder and auto-update values and to get
        /// the documents and application-data folder paths.
        /// </summary>
        RegistryTools _reg = new RegistryTools();
        /// <summary>
        /// Name of the language file last applied. After the settings dialog it is compared with
        /// the registry value so texts reload only on a change, and it also picks the help file.
        /// </summary>
        string _language = String.Empty;
        /// <summary>
        /// Two localized messages filled by LoadLanguage. Slot 0 is shown when conversion is
        /// requested with no files queued; slot 1 follows a path that is already queued.
        /// </summary>
        string[] _errorMessage = { "", "" };
        
        #region "Methods"

        public MainWindow()
        {
            // Builds the controls declared in XAML. Settings, extensions and localized texts are
            // applied later, in Window_Loaded, not here.
            InitializeComponent();

            //Run Updater
            try
            {
                // Starts the updater with a fixed argument string whose last argument is the
                // AutoUpdate registry value in lower case, so a stored True is passed as true. If
                // anything in the try block throws, the catch starts the updater again with a
                // slightly different argument set whose final argument is true.
                Process.Start("UpdateApp.exe", "\"Video Converter for Apple\" \"1\" \"2.0.0\" \"renrerel.example\" \"false\" " + _reg.Read("AutoUpdate").ToString().ToLower());
            }
            catch (Exception)
            {
                Process.Start("UpdateApp.exe", "\"Video Converter for Apple\" \"1\" \"2.0.0\" \"renrerel\" \"false\" true");
            }            
        }
        #region MouseEnter, MouseLeave   

        /// <summary>
        /// Hover handlers come in pairs for each image control: MouseEnter shows the -on artwork
        /// and MouseLeave the -off artwork, both loaded from embedded resources through a pack URI.
        /// Each event decodes the PNG afresh and nothing is cached in fields, so the picture
        /// depends only on the last event received.
        /// </summary>
        private void toipad_MouseEnter(object sender, MouseEventArgs e)
        {
            // The decoder is chosen from the image data. A PNG resource holds a single frame, so
            // Frames[0] is the whole picture.
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/ipad-150x150-on.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toipad.Source = bd.Frames[0];
        }

        private void toipad_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/ipad-150x150-off.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toipad.Source = bd.Frames[0];
        }

        private void toiphone4_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/iphone-4-4s-150x150-on.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toiphone4.Source = bd.Frames[0];	
        }

        private void toiphone4_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/iphone-4-4s-150x150-off.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toiphone4.Source = bd.Frames[0];	
        }

        private void imgvideo_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/add-video-on-300x150.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgvideo.Source = bd.Frames[0];
        }

        private void imgvideo_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/add-video-off-300x150.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgvideo.Source = bd.Frames[0];
        }

        private void imgsettings_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/settings-on-150x150.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgsettings.Source = bd.Frames[0];
        }

        private void imgsettings_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/settings-off-150x150.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgsettings.Source = bd.Frames[0];
        }

        private void toiphone1_3_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/iphone-1-2-3gs-150x150-on.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toiphone1_3.Source = bd.Frames[0];	
        }

        private void toiphone1_3_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/iphone-1-2-3gs-150x150-off.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toiphone1_3.Source = bd.Frames[0];	
        }

        private void toappletv_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/apple-tv-150x150-on.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toappletv.Source = bd.Frames[0];
        }

        private void toappletv_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/apple-tv-150x150-off.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toappletv.Source = bd.Frames[0];
        }

        private void toipodtouch_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/ipod-touch-150x150-on.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toipodtouch.Source = bd.Frames[0];
        }

        private void toipodtouch_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/ipod-touch-150x150-off.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toipodtouch.Source = bd.Frames[0];
        }

        private void toipodtouch1_3_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/ipod-touch-1-3g-150x150-on.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toipodtouch1_3.Source = bd.Frames[0];
        }

        private void toipodtouch1_3_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/ipod-touch-1-3g-150x150-off.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toipodtouch1_3.Source = bd.Frames[0];
        }

        private void toipod5_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/ipod-5-6-65-150x150-on.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toipod5.Source = bd.Frames[0];
        }

        private void toipod5_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/ipod-5-6-65-150x150-off.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toipod5.Source = bd.Frames[0];
        }

        private void toipodc_n_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/ipod-classic-nano-150x150-on.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toipodc_n.Source = bd.Frames[0];
        }

        private void toipodc_n_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/ipod-classic-nano-150x150-off.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            toipodc_n.Source = bd.Frames[0];
        }

        private void imgHelp_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/help-on-150x150.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgHelp.Source = bd.Frames[0];
        }

        private void imgHelp_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/help-off-150x150.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgHelp.Source = bd.Frames[0];
        }

        private void imgAbout_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/contact-us-on-150x150.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgAbout.Source = bd.Frames[0];
        }

        private void imgAbout_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/contact-us-off-150x150.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgAbout.Source = bd.Frames[0];
        }
        /// <summary>
        /// The social-media icons use the 100x100 artwork sets instead of the 150x150 sets used by
        /// the device and tool icons; the on/off pattern is the same.
        /// </summary>
        private void imgFacebook_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/facebook-100x100-on.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgFacebook.Source = bd.Frames[0];
        }

        private void imgFacebook_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/facebook-100x100-off.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgFacebook.Source = bd.Frames[0];
        }

        private void imgGoogle_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/google-plus-100x100-on.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgGoogle.Source = bd.Frames[0];
        }

        private void imgGoogle_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/google-plus-100x100-off.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgGoogle.Source = bd.Frames[0];
        }

        private void imgTwitter_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/twitter-100x100-on.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgTwitter.Source = bd.Frames[0];
        }

        private void imgTwitter_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/twitter-100x100-off.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgTwitter.Source = bd.Frames[0];
        }

        private void imgYoutube_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/youtube-100x100-on.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgYoutube.Source = bd.Frames[0];
        }

        private void imgYoutube_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapDecoder bd = PngBitmapDecoder.Create(new Uri("pack://application:,,,/Video Converter for Apple;component/images/youtube-100x100-off.png", UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            imgYoutube.Source = bd.Frames[0];
        }
        #endregion

        private void imgRemove_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            // Removes the selected file from both parallel lists at the same position, path first
            // and then display name. Removing from _workspace does not change the ListView
            // selection, so both reads of SelectedIndex give the same index.
            _workspace.RemoveAt(this.listViewFiles.SelectedIndex);
                this.listViewFiles.Items.RemoveAt(this.listViewFiles.SelectedIndex);
                // The how-to hint is visible only while no file is queued. The same check ends
                // every method here that changes the queue.
                if (this.listViewFiles.Items.Count > 0)
                    this.tbInformation.Visibility = Visibility.Hidden;
                else
                    this.tbInformation.Visibility = Visibility.Visible;
        }

        private void imgsettings_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            string language = string.Empty;

            Settings settings = new Settings();
            // ShowDialog blocks until the settings window closes, so the registry read below sees
            // whatever the dialog stored.
            settings.ShowDialog();

            // A missing or unreadable Language value falls back to english, the same default
            // ReadSettings uses.
            try
            { language = _reg.Read("Language").ToString(); }
            catch (Exception) { language = "english"; }

            // Texts reload only when the stored language differs from the one applied. For
            // example, english before and after the dialog means the XML file is not read again.
            if (_language != language)
            {
                _language = language;
                this.LoadLanguage(_language);
            }
        }

        private void imgAbout_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            // Opens the contact window modally; the main window waits until it closes.
            ContactUS info = new ContactUS();
            info.ShowDialog();
        }

        private void imgvideo_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The filter lists the same thirteen extensions that LoadVideoExtension adds, so files
            // picked here and dropped files are held to the same set. The two lists are separate
            // and have to be edited together.
            openFileDialog.Filter = "Video Files|*.3g2;*.3gp;*.asf;*.asx;*.avi;*.flv;*.mov;*.mp4;*.mpg;*.rm;*.vob;*.swf;*.wmv;";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == true)
            {
                // Each selected path goes through AddFileToList, so each duplicate is rejected
                // separately with its own message.
                foreach (string filePath in openFileDialog.FileNames)
                    AddFileToList(filePath);
            }
        }

        private void toipad_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            // Every device icon starts the same conversion flow; the handlers differ only in the
            // AppleDevice value they pass.
            this.StartConvertProcess(AppleDevice.iPad);
        }

        private void toipodc_n_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            this.StartConvertProcess(AppleDevice.iPodC);
        }

        private void toiphone4_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            this.StartConvertProcess(AppleDevice.iPhone4);
        }

        private void toipodtouch_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            this.StartConvertProcess(AppleDevice.iPodT);
        }

        private void toiphone1_3_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            this.StartConvertProcess(AppleDevice.iPhone3);
        }

        private void toipodtouch1_3_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            this.StartConvertProcess(AppleDevice.iPodT1);
        }

        private void toappletv_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            this.StartConvertProcess(AppleDevice.AppleTv);
        }

        private void toipod5_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            this.StartConvertProcess(AppleDevice.iPod5);
        }

        private void imgFacebook_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            // Each social icon first asks the shell to open the address with its default handler.
            // If that throws, it starts the iexplore executable with the same address as a second
            // attempt.
            try
            { Process.Start("http://www.facebook.com/RenreRel"); }
            catch (Exception)
            { Process.Start(new ProcessStartInfo("iexplore", "http://www.facebook.com/RenreRel")); }
        }

        private void imgGoogle_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            try
            { Process.Start("https://plus.google.com/100000000000000000000"); }
            catch (Exception)
            { Process.Start(new ProcessStartInfo("iexplore", "https://plus.google.com/100000000000000000000")); }
        }

        private void imgTwitter_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            try
            { Process.Start("https://twitter.com/RenreRel"); }
            catch (Exception)
            { Process.Start(new ProcessStartInfo("iexplore", "https://twitter.com/RenreRel")); }
        }

        private void imgYoutube_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            try
            { Process.Start("http://www.youtube.com/user/RenreRel"); }
            catch (Exception)
            { Process.Start(new ProcessStartInfo("iexplore", "http://www.youtube.com/user/RenreRel")); }
        }

        private void StartConvertProcess(AppleDevice appleDevice)
        {
            // Conversion needs at least one queued file; with an empty queue the localized
            // no-files message is shown instead.
            if (_workspace.Count > 0)
            {
                // The main window is minimized while the modal conversion dialog runs and is set
                // back to Normal afterwards, whatever state it had before.
                this.WindowState = WindowState.Minimized;

                // The dialog receives the _workspace list and the device value. After it closes,
                // its currentIndex is taken as the number of finished files and passed to
                // RemoveDoneFiles.
                ConvertProcess convertProcess = new ConvertProcess(_workspace, appleDevice);
                convertProcess.ShowDialog();
                RemoveDoneFiles(convertProcess.currentIndex);

                this.WindowState = WindowState.Normal;
            }
            else
                MessageBox.Show(_errorMessage[0], "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Drops the first nrFilesDone entries from both lists, treating finished files as a prefix
        /// of the queue. Example: with 5 files and a count of 2, the first two paths and names go
        /// and three remain. A count of 5 clears both lists at once, and a count of zero or less
        /// removes nothing.
        /// </summary>
        private void RemoveDoneFiles(int nrFilesDone)
        {
            if (nrFilesDone > 0)
            {
                if (nrFilesDone == _workspace.Count)
                {
                    this.listViewFiles.Items.Clear();
                    _workspace.Clear();
                }
                else
                {
                    for (int i = 0; i < nrFilesDone; i++)
                    {
                        // Removing at index 0 each time shifts the remaining entries down, so
                        // nrFilesDone removals take exactly the first nrFilesDone entries. The
                        // count must not exceed the number of queued files.
                        this.listViewFiles.Items.RemoveAt(0);
                        _workspace.RemoveAt(0);
                    }
                }
            }

            if (this.listViewFiles.Items.Count > 0)
                this.tbInformation.Visibility = Visibility.Hidden;
            else
                this.tbInformation.Visibility = Visibility.Visible;
        }

        private void AddFileToList(string filePath)
        {
            // A path is added to both lists together only if it is not already queued. The list
            // shows just the file name while _workspace keeps the full path, so a.avi from two
            // different folders appears as two identical names.
            if (VerifyIfExists(filePath) == false)
            {
                this.listViewFiles.Items.Add(Path.GetFileName(filePath));
                _workspace.Add(filePath);
            }
            else
                MessageBox.Show(filePath + "\n " + _errorMessage[1], "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            if (this.listViewFiles.Items.Count > 0)
                this.tbInformation.Visibility = Visibility.Hidden;
            else
                this.tbInformation.Visibility = Visibility.Visible;
        }

        private bool VerifyIfExists(string filePath)
        {
            // A linear scan using == on strings, which is ordinal and case-sensitive, so the same
            // file written with different letter case counts as a new entry.
            foreach(string file in _workspace)
            {
                if (file == filePath)
                    return true;
            }
            return false;
        }

        private void LoadVideoExtension()
        {
            // Appends the accepted extensions and is called once, from Window_Loaded. A second
            // call would only add duplicate entries, which do not change what IsVideoFile returns.
            _videoExtension.Add(".3g2");
            _videoExtension.Add(".3gp");
            _videoExtension.Add(".asf");
            _videoExtension.Add(".asx");
            _videoExtension.Add(".avi");
            _videoExtension.Add(".flv");
            _videoExtension.Add(".mov");
            _videoExtension.Add(".mp4");
            _videoExtension.Add(".mpg");
            _videoExtension.Add(".rm");
            _videoExtension.Add(".vob");
            _videoExtension.Add(".swf");
            _videoExtension.Add(".wmv");
            
        }
        /// <summary>
        /// The comparison ignores case, so a file ending in ".AVI" is matched as ".avi" is.
        /// </summary>
        private bool IsVideoFile (string filePath)
        {
            foreach (string extension in _videoExtension)
            {
                // Path.GetExtension returns the last dot and what follows it, so movie.backup.mp4
                // gives .mp4; a name with no extension matches no entry.
                if (string.Equals(extension, System.IO.Path.GetExtension(filePath), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        private void listViewFiles_Drop(object sender, DragEventArgs e)
        {
            // Only file drops are handled. Any other dragged data is ignored apart from the hint
            // refresh at the end.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // The dropped paths arrive as a string array and each is checked by extension, so
                // non-video files are skipped without a message. Files chosen in the dialog are
                // limited by its filter instead.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                foreach (string arg in files)
                {
                    if (IsVideoFile(arg))
                        AddFileToList(arg);
                }
            }
            if (this.listViewFiles.Items.Count > 0)
                this.tbInformation.Visibility = Visibility.Hidden;
            else
                this.tbInformation.Visibility = Visibility.Visible;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Order matters: ReadSettings sets _language before LoadLanguage uses it, and the
            // extension list must be filled before any drop is checked.
            this.ReadSettings();
            this.LoadVideoExtension();
            this.LoadLanguage(_language);
        }

        private void ReadSettings()
        {
            // Falls back to english when the Language value cannot be read, matching the settings
            // handler.
            try
            { _language = _reg.Read("Language").ToString(); }
            catch (Exception) { _language = "english"; }

            string saveTo = string.Empty;
            try
            { saveTo = _reg.Read("SaveTo").ToString(); }
            catch (Exception) { saveTo = _reg.GetMyDocs(); }

            if (!Directory.Exists(saveTo))
                Directory.CreateDirectory(saveTo);
        }

        private void LoadLanguage(string language)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // With XmlResolver set to null, the document does not fetch external DTDs or entities
            // while loading.
            xmlDocument.XmlResolver = null;

            try
            { xmlDocument.Load(_reg.GetMyAppData() + "lang/" + language + ".xml"); }
            catch (Exception)
            {
                try
                {
                    // If the normal load throws, the file is read again as text with ISO-8859-1 as
                    // the default encoding; a byte-order mark, if present, still decides the
                    // encoding. The text is then parsed with LoadXml. If this also fails, the
                    // method returns and every label keeps its previous text.
                    Encoding iso = Encoding.GetEncoding("iso-8859-1");
                    using (StreamReader iso_file = new StreamReader(_reg.GetMyAppData() + "lang/" + language + ".xml", iso, true))
                    {
                        string text = iso_file.ReadToEnd();
                        xmlDocument.LoadXml(text);
                    }
                }
                catch (Exception)
                {   return; }
            }

            // Each lookup takes the first element with that tag name anywhere in the document and
            // uses its inner text.
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("gbWorkSpace");
            this.gbWorkSpace.Header = nodeList[0].InnerText;

            nodeList = xmlDocument.GetElementsByTagName("gbWatch");
            this.gbWatch.Header = nodeList[0].InnerText;

            nodeList = xmlDocument.GetElementsByTagName("gbFormat");
            this.gbFormat.Header = nodeList[0].InnerText;

            // The convertto text is a shared prefix; each device icon's tooltip appends its own
            // fixed model label after a space.
            nodeList = xmlDocument.GetElementsByTagName("convertto");
            this.toappletv.ToolTip = nodeList[0].InnerText + " AppleTV";
            this.toipad.ToolTip = nodeList[0].InnerText + " iPad";
            this.toiphone1_3.ToolTip = nodeList[0].InnerText + " iPhone1/2/3/3G(S)";
            this.toiphone4.ToolTip = nodeList[0].InnerText + " iPhone4/4S";
            this.toipod5.ToolTip = nodeList[0].InnerText + " iPod5/6/6.5";
            this.toipodc_n.ToolTip = nodeList[0].InnerText + " iPod Classic/Nano";
            this.toipodtouch.ToolTip = nodeList[0].InnerText + " iPod Touch";
            this.toipodtouch1_3.ToolTip = nodeList[0].InnerText + " iPod Touch 1/2/3G";

            nodeList = xmlDocument.GetElementsByTagName("imgvideo");
            this.imgvideo.ToolTip = nodeList[0].InnerText;

            nodeList = xmlDocument.GetElementsByTagName("settings");
            this.imgsettings.ToolTip = nodeList[0].InnerText;

            nodeList = xmlDocument.GetElementsByTagName("imgHelp");
            this.imgHelp.ToolTip = nodeList[0].InnerText;
            
            nodeList = xmlDocument.GetElementsByTagName("imgAbout");
            this.imgAbout.ToolTip = nodeList[0].InnerText;

            // These two texts fill _errorMessage, which StartConvertProcess and AddFileToList read
            // later.
            nodeList = xmlDocument.GetElementsByTagName("AddMessageError");
            _errorMessage[0] = nodeList[0].InnerText;

            nodeList = xmlDocument.GetElementsByTagName("ExistsMEssage");
            _errorMessage[1] = nodeList[0].InnerText;

            nodeList = xmlDocument.GetElementsByTagName("tbHowToL1");
            // The hint is built from three lines joined with newlines, with no newline after the
            // last one.
            this.tbInformation.Text = nodeList[0].InnerText + Environment.NewLine;
            nodeList = xmlDocument.GetElementsByTagName("tbHowToL2");
            this.tbInformation.Text += nodeList[0].InnerText + Environment.NewLine;
            nodeList = xmlDocument.GetElementsByTagName("tbHowToL3");
            this.tbInformation.Text += nodeList[0].InnerText;
        }

        private void imgHelp_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            // The english language uses help.chm; any other language uses help_ plus the language
            // name, such as help_german.chm, both in the application-data folder. Process.Start
            // opens the file through its shell association, and any failure shows the same
            // not-found message.
            if (_language == "english")
            {
                try
                { Process.Start(_reg.GetMyAppData() + "help.chm"); }
                catch (Exception)
                { MessageBox.Show("File not found!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand); }
            }
            else
            {
                try
                { Process.Start(_reg.GetMyAppData() + "help_" + _language + ".chm"); }
                catch (Exception)
                { MessageBox.Show("File not found!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand); }
            }
        }
    }
}

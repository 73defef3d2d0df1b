/*
 * Lets the user pick the interface language, the save folder and the auto-update option, writing
 * each change to the registry at once. On load it reads the current settings with defaults and
 * fills the language list from the XML files in the lang folder. Selecting the stored language
 * fires cbLanguage_SelectionChanged, which localizes this window and writes the language back.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Net.Mail;
using System.IO;
using System.Security.Cryptography;

namespace ConverterProject
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        RegistryTools reg = new RegistryTools();
        private string _lang = string.Empty;
        /// <summary>
        /// Description shown in the folder browser, taken from the BrowseWind text.
        /// </summary>
        private string _browsewndmessage = string.Empty;

        public Settings()
        {
            InitializeComponent();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.Description = _browsewndmessage;
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                tbPath.Text = folderBrowserDialog.SelectedPath;
                // Stored with a trailing backslash, matching the form of GetMyDocs; the text box
                // shows the path without it.
                reg.Write("SaveTo", folderBrowserDialog.SelectedPath + "\\");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ReadSettings();
            LoadCBLanguage();
        }

        private void ReadSettings()
        {
            try
            {
                _lang = reg.Read("Language").ToString();
            }
            catch (Exception)
            {
                _lang = "english";
            }

            try
            {
                tbPath.Text = reg.Read("SaveTo").ToString();
            }
            catch (Exception)
            {
                tbPath.Text = reg.GetMyDocs();
            }

            try
            {
                // AutoUpdate is stored from a bool? and read back as text such as True. A missing
                // or unparsable value leaves the box checked.
                ckAutoInstall.IsChecked = Convert.ToBoolean(reg.Read("AutoUpdate").ToString());
            }
            catch (Exception)
            {
                ckAutoInstall.IsChecked = true;
            }
        }

        private void LoadCBLanguage()
        {
            try
            {
                // Each entry becomes the file name without its folder and .xml, so
                // ...\lang\english.xml is listed as english. Errors such as a missing folder leave
                // the list empty.
                foreach (string fileName in Directory.GetFiles(reg.GetMyAppData() + "lang", "*.xml"))
                {
                    cbLanguage.Items.Add(fileName.Replace(reg.GetMyAppData() + "lang\\", "").Replace(".xml", ""));
                }
            }
            catch (Exception)
            {
            }
            // Uses an exact, case-sensitive match against the stored name. With no match nothing
            // is selected and the window texts are not loaded.
            for (int i = 0; i < cbLanguage.Items.Count; i++)
            {
                if (cbLanguage.Items.GetItemAt(i).ToString() == _lang)
                {
                    // Setting the index raises SelectionChanged, which loads the texts and writes
                    // the same language again.
                    cbLanguage.SelectedIndex = i;
                    return;
                }
            }
        }

        private void LoadLanguage(string language)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            try
            {
                xmlDoc.Load(reg.GetMyAppData() + "lang/" + language + ".xml");
            }
            catch (Exception)
            {
                try
                {
                    Encoding enc = Encoding.GetEncoding("iso-8859-1");
                    String xmlContent = File.ReadAllText(reg.GetMyAppData() + "lang/" + language + ".xml", enc);
                    xmlDoc.LoadXml(xmlContent);
                }
                catch (Exception) { return; }
            }

            XmlNodeList general = xmlDoc.GetElementsByTagName("settings");
            this.Title = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("lbLanguage");
            lbLanguage.Content = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("lbSave");
            lbSave.Content = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("btnBrowse");
            btnBrowse.ToolTip = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("ckAutoInstall");
            ckAutoInstall.Content = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("BrowseWind");
            _browsewndmessage = general[0].InnerText;

            // The explanation label reuses the BrowseWind text.
            lbExplication.Content = general[0].InnerText;
        }

        private void cbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The lower-cased name both selects the file and is stored, so later reads by other
            // windows build the same path.
            LoadLanguage(cbLanguage.SelectedValue.ToString().ToLower());
            reg.Write("Language", cbLanguage.SelectedValue.ToString().ToLower());
        }

        private void ckAutoInstall_Click(object sender, RoutedEventArgs e)
        {
            // Written on every click, whether the box ends up checked or unchecked.
            reg.Write("AutoUpdate", ckAutoInstall.IsChecked);
        }
   }
}

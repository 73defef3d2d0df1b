/*
 * Runs a contact form window that checks the entered address, then mails the name, address,
 * message and subscribe choice over SMTP. The window closes only when sending succeeds. The
 * constructor loads localized texts from the language XML file chosen by the registry setting;
 * LoadLanguage fills the control captions and the two arrays that btnSend_Click and
 * tbMessage_TextChanged read later. IsValidEmail first converts the domain to ASCII through
 * DomainMapper, which reports failure through the shared invalid flag, and then tests the address
 * against a pattern. Each text box has a hint label that hides on focus or click and comes back
 * when the box is left empty.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Xml;
using System.Net;
using System.Net.Mail;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ConverterProject
{
    /// <summary>
    /// Interaction logic for ContactUS.xaml
    /// </summary>
    public partial class ContactUS : Window
    {
        /// <summary>
        /// DomainMapper sets this when the domain cannot be converted; IsValidEmail clears it
        /// before each check and reads it right after the replacement.
        /// </summary>
        bool invalid;
        /// <summary>
        /// Index 0 holds the send-failure text and index 1 the invalid-address text. Both stay null
        /// if the language file cannot be loaded.
        /// </summary>
        private string[] _errorMessage = new string[2];
        /// <summary>
        /// Set at the start of each send and cleared when it fails, so the window stays open
        /// after the error message.
        /// </summary>
        private bool _close = true;
        /// <summary>
        /// Index 0 is the send caption, used while the message has text; index 1 is the subscribe
        /// caption, used while the message box is empty.
        /// </summary>
        private string[] _btnSendStatus = new string[2];

        public ContactUS()
        {
            InitializeComponent();
            LoadLanguage();
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // An invalid address only shows the message at index 1 and leaves the form open.
            if (IsValidEmail(tbEmail.Text))
            {
                _close = true;
                // Sender and recipient are the same fixed address. The body lists each field on
                // its own line with blank lines between them, and the checkbox value prints as
                // True or False.
                MailMessage msg = new MailMessage(
                  "subscribers@contact.example",
                  "subscribers@contact.example",
                  "User Registration / Message",
                  "Name: " + tbName.Text + Environment.NewLine + Environment.NewLine + "Email: " + tbEmail.Text + Environment.NewLine + Environment.NewLine + "Message: " + tbMessage.Text + Environment.NewLine + Environment.NewLine + "Subscribe: " + cbSubscribe.IsChecked);

                SmtpClient smtp = new SmtpClient("mail.contact.example");
                // SmtpClient.Timeout is in milliseconds: 100 seconds, the class's own default. A
                // send that takes longer fails and is handled by the catch below.
                smtp.Timeout = 100000;
                // Authenticates with the network credentials of the current Windows user.
                smtp.Credentials = CredentialCache.DefaultNetworkCredentials;

                try
                {
                    // Send blocks until the server accepts the message or the timeout expires, so
                    // the window does not respond in the meantime.
                    smtp.Send(msg);
                }
                catch (Exception)
                {
                    MessageBox.Show(_errorMessage[0], "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    _close = false;
                }
                if (_close)
                {
                    this.Close();
                }
            }
            else
            {
                MessageBox.Show(_errorMessage[1], "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool IsValidEmail(string email)
        {
            invalid = false;
            if (String.IsNullOrEmpty(email))
                return false;

            // Use IdnMapping class to convert Unicode domain names.
            email = Regex.Replace(email, @"(@)(.+)$", this.DomainMapper);
            if (invalid)
                return false;

            // Return true if email is in valid e-mail format.
            return Regex.IsMatch(email,
                   @"^(?(" + "\")(\"[^\"]+?\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))" +
                   @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
                   RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Match evaluator for the replacement. Returns the @ plus the ASCII form of the domain;
        /// when GetAscii throws, it returns the domain unchanged and sets invalid so the caller
        /// rejects the address.
        /// </summary>
        private string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            IdnMapping idn = new IdnMapping();

            string domainName = match.Groups[2].Value;
            try
            {
                domainName = idn.GetAscii(domainName);
            }
            catch (ArgumentException)
            {
                invalid = true;
            }
            return match.Groups[1].Value + domainName;
        }

        /// <summary>
        /// A missing Language registry value falls back to english, because Read returns null and
        /// ToString then throws. The file is parsed as XML first; if that fails, it is read again
        /// as ISO-8859-1 text and parsed from the string. When both attempts fail the method
        /// returns and the controls keep their current texts. The first element of each tag
        /// supplies one caption.
        /// </summary>
        private void LoadLanguage()
        {
            RegistryTools reg = new RegistryTools();

            string language;
            try
            {
                language = reg.Read("Language").ToString();
            }
            catch (Exception)
            {
                language = "english";
            }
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
            XmlNodeList general = xmlDoc.GetElementsByTagName("imgAbout");
            this.Title = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("lbName");
            lbName.Content = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("lbEmail");
            lbEmail.Content = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("lbMessage");
            lbMessage.Content = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("cbSubscribe");
            cbSubscribe.Content = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("btnSend");
            _btnSendStatus[0] = general[0].InnerText;
            
            general = xmlDoc.GetElementsByTagName("btnSubscribe");
            _btnSendStatus[1] = general[0].InnerText;
            // The button starts with the subscribe caption; tbMessage_TextChanged switches between
            // the two captions as the message gains or loses text.
            btnSend.Content = _btnSendStatus[1];

            general = xmlDoc.GetElementsByTagName("lbNameInfo");
            lbNameInfo.Content = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("lbEmailInfo");
            lbEmailInfo.Content = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("lbMessageInfo");
            lbMessageInfo.Text = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("SendMessageError1");
            _errorMessage[0] = general[0].InnerText;

            general = xmlDoc.GetElementsByTagName("SendMessageError2");
            _errorMessage[1] = general[0].InnerText;
        }

        private void tbMessage_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbMessage.Text.Length > 0)
            {
                btnSend.Content = _btnSendStatus[0];
            }
            else
            {
                btnSend.Content = _btnSendStatus[1];
            }
        }

        /// <summary>
        /// Clicking a hint label hides it and moves focus into its text box. The matching LostFocus
        /// handler shows the label again only if the box is still empty.
        /// </summary>
        private void lbNameInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            lbNameInfo.Visibility = Visibility.Hidden;
            tbName.Focus();
        }

        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbName.Text.Length > 0)
            {
                lbNameInfo.Visibility = Visibility.Hidden;
            }
            else
            {
                lbNameInfo.Visibility = Visibility.Visible;
            }
        }

        private void tbName_GotFocus(object sender, RoutedEventArgs e)
        {
            lbNameInfo.Visibility = Visibility.Hidden;
        }

        private void lbEmailInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            lbEmailInfo.Visibility = Visibility.Hidden;
            tbEmail.Focus();
        }

        private void tbEmail_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbEmail.Text.Length > 0)
            {
                lbEmailInfo.Visibility = Visibility.Hidden;
            }
            else
            {
                lbEmailInfo.Visibility = Visibility.Visible;
            }
        }

        private void tbEmail_GotFocus(object sender, RoutedEventArgs e)
        {
            lbEmailInfo.Visibility = Visibility.Hidden;
        }

        private void lbMessageInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            lbMessageInfo.Visibility = Visibility.Hidden;
            tbMessage.Focus();
        }
        private void tbMessage_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbMessage.Text.Length > 0)
            {
                lbMessageInfo.Visibility = Visibility.Hidden;
            }
            else
            {
                lbMessageInfo.Visibility = Visibility.Visible;
            }
        }

        private void tbMessage_GotFocus(object sender, RoutedEventArgs e)
        {
            this.lbMessageInfo.Visibility = Visibility.Hidden;
        }
    }
}

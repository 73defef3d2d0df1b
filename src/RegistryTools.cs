/*
 * Reads and writes application settings as values under a fixed subkey of the current user's
 * registry hive. It also builds the documents and application data folder paths that the windows
 * use. While showError is true, errors show a message box.
 */
using System;
using Microsoft.Win32;
using System.Windows;

namespace ConverterProject
{
    class RegistryTools
    {
        public RegistryKey baseRegistryKey = Registry.CurrentUser;

        public string subKey = @"SOFTWARE\Video Converter for Apple";

        public bool showError = true;

        /// <summary>
        /// Creates the subkey if it is absent and stores the value under the upper-cased name. Any
        /// exception is reported and the method returns false.
        /// </summary>
        public bool Write(string KeyName, object Value)
        {
            try
            {
                using (RegistryKey rk = baseRegistryKey.CreateSubKey(subKey))
                {
                    rk.SetValue(KeyName.ToUpper(), Value);
                }
                return true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + KeyName.ToUpper());
                return false;
            }
        }

        /// <summary>
        /// Returns null when the subkey does not exist, when the value is absent, or after an
        /// exception. Callers rely on ToString of that null throwing so their catch blocks pick the
        /// defaults. The name is upper-cased, matching Write.
        /// </summary>
        public object Read(string KeyName)
        {
            RegistryKey rk = baseRegistryKey.OpenSubKey(subKey);
            if (rk == null)
            {
                return null;
            }
            try
            {
                return rk.GetValue(KeyName.ToUpper());
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Reading registry " + KeyName.ToUpper());
                return null;
            }
            finally
            {
                rk.Close();
            }
        }

        private void ShowErrorMessage(Exception e, string Title)
        {
            if (showError == true)
            {
                MessageBox.Show(e.Message, Title
                , MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Both paths end with a backslash so callers can append names directly, for example
        /// GetMyAppData() + "lang/" + "english.xml".
        /// </summary>
        public string GetMyDocs()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Video Converter for Apple\";
        }

        public string GetMyAppData()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Video Converter for Apple\";
        }
    }
}

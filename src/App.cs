/*
 * Shows the main window as a modal dialog when the application starts. If creating or showing it
 * throws, the exception message appears in an error box and the application shuts down.
 */
using System;
using System.Windows;
using ConverterProject.ConverterTools;

namespace ConverterProject
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        private MainWindow _main;
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                _main = new MainWindow();
                _main.ShowDialog();
            }
            catch (Exception ex)
            {
                 MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                 this.Shutdown();
            }
        }
    }
}

/*
 * Modal about box owned by the main window; its constructor shows it, OK closes it, and a clicked
 * link opens in the system's default handler.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace Anaqsim
{
    /// <summary>
    /// Interaction logic for WindowAbout.xaml
    /// </summary>
    public partial class WindowAbout : Window
    {
        public WindowAbout()
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;

            // Calling new WindowAbout() does not return until the dialog closes.
            ShowDialog();
        }

        private void OKbutton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}

/*
 * The constructor itself opens the window with ShowDialog, so creating it blocks until OK or
 * Cancel sets DialogResult.
 */
using System.Windows;
using System.Windows.Controls;


namespace Anaqsim
{
    /// <summary>
    /// Interaction logic for WindowLicenseConfirm.xaml
    /// </summary>
    public partial class WindowLicenseConfirm : Window
    {
        public WindowLicenseConfirm()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            ShowDialog();
        }
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}

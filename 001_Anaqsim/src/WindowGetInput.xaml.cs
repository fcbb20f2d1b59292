/*
 * A modal picker showing a label above a single-selection list whose first choice is preselected.
 * OK and Cancel only set DialogResult, which closes the window; the choice remains in listBox1.
 */
using System.Windows;

namespace Anaqsim
{
    /// <summary>
    /// Interaction logic for WindowGetInput.xaml
    /// </summary>
    public partial class WindowGetInput : Window
    {
        public WindowGetInput(string labelText, string[] choices)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            textBlock1.Text = labelText;
            listBox1.ItemsSource = choices;
            listBox1.SelectionMode = System.Windows.Controls.SelectionMode.Single;
            listBox1.SelectedIndex = 0;
            listBox1.Focus();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

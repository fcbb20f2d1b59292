/*
 * A modal prompt for one line of text, showing the label and initial text. OK sets DialogResult to
 * true so the caller knows the entry was accepted.
 */
using System.Windows;
using System.Windows.Controls;

namespace Anaqsim
{
    /// <summary>
    /// This utility prompts for a line of text
    /// </summary>
    public partial class WindowTextInput : Window
    {
        public WindowTextInput(string initialText, string label)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            TextBlock1.Text = label;
            TextBox1.Text = initialText;
            TextBox1.Focus();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}

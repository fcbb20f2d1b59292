/*
 * Message window owned by the main window that shows a given title and message text; its
 * constructor does not show it, and OK closes it.
 */
using System.Windows;

namespace Anaqsim
{
	/// <summary>
	/// Interaction logic for WindowBigMessageBox.xaml
	/// </summary>

	public partial class WindowBigMessageBox : Window
	{
		public WindowBigMessageBox(string title, string message)
		{
			this.InitializeComponent();

			Owner = Application.Current.MainWindow;

			Title = title;

			textBox.Text = message;
		}

        private void OKbutton_Click(object sender, RoutedEventArgs e)
        {
			Close();
        }
    }
}

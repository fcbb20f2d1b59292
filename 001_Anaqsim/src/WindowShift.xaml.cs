/*
 * Asks for an X and Y offset in a modal dialog. Once both parse as numbers, it stores them in
 * read-only properties and closes with a true result.
 */
using System.Windows;

namespace Anaqsim
{
    public partial class WindowShift : Window
    {
        public double X { get; private set; }
        public double Y { get; private set; }

        public WindowShift()
        {
            InitializeComponent();
        }

        private void ShiftModel_Click(object sender, RoutedEventArgs e)
        {
            // A bad X returns before Y is read, so the properties keep their old values and the
            // dialog stays open.
            if (!double.TryParse(txtX.Text, out double x))
            {
                MessageBox.Show("Invalid X coordinate. Please enter a valid number.");
                return;
            }
            if (!double.TryParse(txtY.Text, out double y))
            {
                MessageBox.Show("Invalid Y coordinate. Please enter a valid number.");
                return;
            }

            X = x;
            Y = y;
            // Setting DialogResult closes the window, and ShowDialog returns true.
            DialogResult = true;
        }
    }
}

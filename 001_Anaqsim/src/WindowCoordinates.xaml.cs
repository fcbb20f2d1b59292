/*
 * Edits a point list as text, one point per row: x,y pairs, or x,y,value triads when constructed
 * with surface set to true. OK parses every row and sets DialogResult to true only when all checks
 * pass; otherwise it shows the message recorded for the failing step and stays open. Reverse flips
 * the row order, but only for pair data.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Anaqsim
{
    /// <summary>
    /// Interaction logic for WindowCoordinates.xaml
    /// </summary>
    public partial class WindowCoordinates : Window
    {
        /// <summary>
        /// Set once by the constructor, this flag picks the field count, the minimum row count and
        /// whether Reverse is allowed.
        /// </summary>
        private bool isSurfaceData;
        public WindowCoordinates(string starttext, bool surface)
        {
            isSurfaceData = surface;
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            textBoxCoordinates.Text = starttext;
            textBoxCoordinates.Focus();
        }
        private void buttonAOK_Click(object sender, RoutedEventArgs e)
        {
            // errortext is updated just before each step that can throw, so the catch shows the
            // message for the last step reached. For example, a row missing its y value throws on
            // split[1] and reports the non-real number message.
            string errortext = "";
            try
            {
                if (textBoxCoordinates.Text == "")
                {
                    errortext = "No coordinates were entered.  Please check and correct.";
                    throw new System.SystemException();
                }
                else
                {
                    int nDelimiters;
                    string[] split;
                    string[] rows;
                    int counter = 0;
                    double x;
                    double y;
                    double v;
                    double lastx = 0;
                    double lasty = 0;

                    // Separate data into rows
                    rows = textBoxCoordinates.Text.Split(Constant.Newline, StringSplitOptions.RemoveEmptyEntries);
                    if (isSurfaceData)
                    {
                        nDelimiters = 3;
                        this.Title = "Edit Surface data";
                        if (rows.Length < 3)
                        {
                            errortext = "You must enter at least 3 data points (3 rows of x,y,value triads).  Please check and correct.";
                            throw new System.SystemException();
                        }
                        // More than 500 surface points only brings up a warning; validation then
                        // continues.
                        if (rows.Length > 500)
                        {
                            System.Windows.MessageBox.Show("Your surface contains more than 500 points (" + rows.Length.ToString(CultureInfo.InvariantCulture) + "), " +
                                "which may add significant computation time when loading or solving.", 
                                "Large number of surface points", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    else
                    {
                        nDelimiters = 2;
                        this.Title = "Edit Coordinates";
                        if (rows.Length < 2)
                        {
                            errortext = "You must enter at least 2 vertexes (2 rows of x,y pairs).  Please check and correct.";
                            throw new System.SystemException();
                        }
                    }
                    lastx = 0;
                    lasty = 0;
                    foreach (string s in rows)
                    {
                        // Separate each row into the right number of fields
                        split = s.Split(Constant.Delimiters, nDelimiters, StringSplitOptions.RemoveEmptyEntries);
                        errortext = "Error in coordinate data; non-real number detected. Please check and correct.";
                        x = Convert.ToDouble(split[0], CultureInfo.InvariantCulture);
                        y = Convert.ToDouble(split[1], CultureInfo.InvariantCulture);
                        if (isSurfaceData)
                        {
                            errortext = "Error in x,y,value data; non-real number detected. Please check and correct.";
                            // The value is parsed only to check that it is a number; it is not
                            // kept.
                            v = Convert.ToDouble(split[2], CultureInfo.InvariantCulture);
                        }

                        // Make sure the box will be scrolled to the correct line when the message box comes up
                        textBoxCoordinates.ScrollToLine(counter);

                        // Make sure it's not a duplicate lastx and lasty
                        if (counter > 0 && x == lastx && y == lasty)
                        {
                            errortext = "Error in coordinate data; duplicate coordinates detected. Please check and correct.";
                            throw new System.SystemException();
                        }
                        lastx = x;
                        lasty = y;
                        counter++;
                    }
                }
                // Setting DialogResult closes the modal dialog; when any check fails this line is
                // skipped and the text stays open for correction.
                this.DialogResult = true;
            }
            catch
            {
                System.Windows.MessageBox.Show(errortext, "Data error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                textBoxCoordinates.Focus();
            }
        }

        private void buttonReverse_Click(object sender, RoutedEventArgs e)
        {
            if (isSurfaceData)
            {
                System.Windows.MessageBox.Show("Reversal not available or useful for surface data", "Reversal not for Surface Data", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Empty text or a single row is left untouched.
            if (textBoxCoordinates.Text == null || textBoxCoordinates.Text == "") return;
            string[] rows;
            rows = textBoxCoordinates.Text.Split(Constant.Newline, StringSplitOptions.RemoveEmptyEntries);
            if (rows.Length < 2) return;

            string reversed = "";
            // Rows are rejoined with "\n" and trimmed, so blank rows are dropped and there is no
            // trailing newline. For example, "1,1", "2,2", "3,3" becomes "3,3", "2,2", "1,1".
            for (int i = rows.Length - 1; i >= 0; i--) reversed += rows[i] + "\n";
            textBoxCoordinates.Text = reversed.Trim();

        }
    }
}

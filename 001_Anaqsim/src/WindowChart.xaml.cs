/*
 * Builds a chart window from a list of ChartSeries and lets the user export, copy and rescale the
 * chart. The constructor copies each series' XY pairs into one chart area named "thisChart", picks
 * each series' style from its Kind and, for some labels, from the label itself, then shows the
 * window. Every menu handler reaches the same chart through that area name: saving data or images,
 * toggling logarithmic axes after checking that all values are positive, and setting axis limits
 * through a WindowTextInput dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using Button = System.Windows.Controls.Button;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using Point = System.Drawing.Point;
using Clipboard = System.Windows.Clipboard;
using IOPath = System.IO.Path;

namespace Anaqsim
{
    /// <summary>
    /// Interaction logic for WindowChart.xaml
    /// </summary>
    public partial class WindowChart : Window
    {
        /// <summary>
        /// The WinForms chart is hosted in ChartHost by the constructor. The axis settings, the
        /// series and the handlers below all live on this one object.
        /// </summary>
        public System.Windows.Forms.DataVisualization.Charting.Chart chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
        /// <summary>
        /// axisLabels needs at least two entries: [0] is the X title and [1] the Y title. The X
        /// title is also tested to decide whether the X axis starts at zero. The constructor ends
        /// by calling Show, so creating the object opens the window non-modally.
        /// </summary>
        public WindowChart(List<ChartSeries> CSeries, string[] axisLabels, string windowTitle)
        {
            InitializeComponent();
            this.Title = windowTitle;
            ChartHost.Child = chart;

            // Create new chart area
            chart.ChartAreas.Add(new ChartArea("thisChart"));
            chart.ChartAreas["thisChart"].AxisX.Title = axisLabels[0];
            chart.ChartAreas["thisChart"].AxisY.Title = axisLabels[1];
            // With IsStartedFromZero off, automatic scaling can fit the data range instead of
            // always stretching the axis down to zero.
            chart.ChartAreas["thisChart"].AxisX.IsStartedFromZero = false;
            chart.ChartAreas["thisChart"].AxisY.IsStartedFromZero = false;
            chart.ChartAreas["thisChart"].AxisX.RoundAxisValues();
            chart.ChartAreas["thisChart"].AxisY.RoundAxisValues();
            chart.ChartAreas["thisChart"].AxisX.MajorGrid.LineColor = System.Drawing.Color.LightGray;
            chart.ChartAreas["thisChart"].AxisY.MajorGrid.LineColor = System.Drawing.Color.LightGray;

            // Create legend
            chart.Legends.Add(new Legend("thisLegend"));
            chart.Legends["thisLegend"].Docking = Docking.Right;
            chart.Legends["thisLegend"].IsDockedInsideChartArea = false;
            chart.Legends["thisLegend"].IsTextAutoFit = true;
            chart.Palette = ChartColorPalette.BrightPastel;

            // S is filled in step with iSeries, so its length equals CSeries.Count and each slot
            // holds one chart series.
            System.Windows.Forms.DataVisualization.Charting.Series[] S = new System.Windows.Forms.DataVisualization.Charting.Series[CSeries.Count];
            int iSeries = 0;
            foreach (ChartSeries ThisSeries in CSeries)
            {
                S[iSeries] = new System.Windows.Forms.DataVisualization.Charting.Series();
                // Renew ChartType after each Series is created
                if (ThisSeries.Kind == "Point") S[iSeries].ChartType = SeriesChartType.Point;
                else S[iSeries].ChartType = SeriesChartType.Line;

                // The label becomes both the series name, which is written to the saved data file,
                // and its hover tooltip.
                S[iSeries].Name = ThisSeries.Label;
                S[iSeries].ToolTip = ThisSeries.Label;
                S[iSeries].IsValueShownAsLabel = false;
                S[iSeries].MarkerSize = 3;
                // The label checks run after the Kind check and override it. For example, "Domain
                // Boundaries" is always drawn as gray points, even when its Kind is "Line".
                if (ThisSeries.Label == "Domain Boundaries")
                {
                    S[iSeries].Color = System.Drawing.Color.Gray;
                    S[iSeries].ChartType = SeriesChartType.Point;
                }
                else if (ThisSeries.Label == "Interface (Dupuit)")
                {
                    S[iSeries].Color = System.Drawing.Color.SeaGreen;
                    S[iSeries].ChartType = SeriesChartType.Point;
                }
                else if (ThisSeries.Label == "Interface (non Dupuit)")
                {
                    S[iSeries].Color = System.Drawing.Color.LawnGreen;
                    S[iSeries].ChartType = SeriesChartType.Point;
                }
                else if (ThisSeries.Label.StartsWith("Pathlines("))
                {
                    S[iSeries].Color = System.Drawing.Color.Red;
                    S[iSeries].ChartType = SeriesChartType.Line;
                    // Every label starting with "Pathlines(" is drawn as a red line. Only
                    // "Pathlines(0)" gets a legend entry, shown as "Pathline"; "Pathlines(1)" and
                    // later ones are hidden, so many pathlines share one legend entry.
                    if (ThisSeries.Label == "Pathlines(0)") S[iSeries].LegendText = "Pathline";
                    else S[iSeries].IsVisibleInLegend = false;
                }
                else if (ThisSeries.Label == "Pathline Markers")
                {
                    S[iSeries].Color = System.Drawing.Color.Red;
                    S[iSeries].ChartType = SeriesChartType.Point;
                    S[iSeries].LegendText = "Pathline Time Marker";
                }
                else if (ThisSeries.Label == "Specified") S[iSeries].Color = System.Drawing.Color.Red;

                // Each XY entry is read as [x, y], so every array must have at least two elements.
                foreach (double[] thisXY in ThisSeries.XY) S[iSeries].Points.AddXY(thisXY[0], thisXY[1]);
                S[iSeries].ChartArea = "thisChart";
                // The chart's series collection needs unique names, so two ChartSeries with the
                // same Label cannot both be added.
                chart.Series.Add(S[iSeries]);
                iSeries++;
            }
            // If the x axis is time or distance, start it at zero
            if (axisLabels[0].StartsWith("Time") || axisLabels[0].StartsWith("Distance"))
                chart.ChartAreas["thisChart"].AxisX.Minimum = 0;
            // Show returns at once; the window stays open alongside its owner rather than blocking
            // the caller.
            Show();
        }

        /// <summary>
        /// Writes a tab-delimited table. The first line is the window title, followed by a blank
        /// line, then a header with an X-title and series-name column pair for each series. After
        /// that comes one row per point index, up to the longest series.
        /// </summary>
        private void menuSaveChartData_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFD = new SaveFileDialog();
            saveFD.Filter = "tab-delimited text file|*.txt";
            saveFD.Title = "Save Chart Data to File";
            saveFD.CheckFileExists = false;
            saveFD.OverwritePrompt = true;
            saveFD.ShowDialog();
            // Cancelling the dialog leaves FileName empty, and nothing is written.
            if (saveFD.FileName == "") return;

            string result = Title + "\n\n";
            int maxDataPoints = 0;
            foreach (var ser in chart.Series)
            {
                result += chart.ChartAreas["thisChart"].AxisX.Title + "\t" + ser.Name + "\t";
                // The row count comes from the longest series. For example, with series of 3 and 1
                // points there are 3 data rows.
                maxDataPoints = Math.Max(maxDataPoints, ser.Points.Count);
            }
            for (int i = 0; i < maxDataPoints; i++)
            {
                result += "\n";
                foreach (var ser in chart.Series)
                {
                    // A series that has run out of points still gets two tabs, so later columns
                    // stay aligned under their headers. Values use the invariant culture, so the
                    // decimal separator is always a period.
                    if (i < ser.Points.Count)
                        result += ser.Points[i].XValue.ToString(CultureInfo.InvariantCulture) + "\t" +
                            ser.Points[i].YValues[0].ToString(CultureInfo.InvariantCulture) + "\t";
                    else result += "\t\t";
                }
            }
            // WriteAllText replaces any existing file; the dialog has already asked before
            // overwriting.
            File.WriteAllText(saveFD.FileName, result);
            return;
        }

        private void menuSaveChartImage_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFD = new SaveFileDialog();
            saveFD.Filter = "portable network graphics|*.png|Jpeg|*.jpg|bitmap|*.bmp";
            saveFD.Title = "Save Chart Image to File";
            saveFD.CheckFileExists = false;
            saveFD.OverwritePrompt = true;
            saveFD.ShowDialog();
            if (saveFD.FileName == "") return;

            // FilterIndex is indexed from 1, not 0
            switch (saveFD.FilterIndex)
            {
                // The case numbers follow the order of the three entries in the filter string, so
                // the chosen filter decides the format, not the typed extension.
                case 1:
                    chart.SaveImage(saveFD.FileName, ChartImageFormat.Png);
                    break;
                case 2:
                    chart.SaveImage(saveFD.FileName, ChartImageFormat.Jpeg);
                    break;
                case 3:
                    chart.SaveImage(saveFD.FileName, ChartImageFormat.Bmp);
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// IsChecked is read as the state being requested. Switching the log axis on is checked
        /// first, while switching it off is always applied.
        /// </summary>
        private void menuXAxisLog_Click(object sender, RoutedEventArgs e)
        {
            if (menuXAxisLog.IsChecked)
            {
                // A fixed minimum at or below zero blocks the log axis. For example, a "Time" X
                // axis, which the constructor pins at 0, cannot be made logarithmic.
                if (chart.ChartAreas["thisChart"].AxisX.Minimum <= 0)
                {
                    System.Windows.MessageBox.Show("Some of the X axis range is less than or equal to zero, so it can't display logarithmically.", "Range not compatible with log axis", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    // The check mark is cleared again so the menu keeps matching the axis, which
                    // stays linear.
                    menuXAxisLog.IsChecked = false;
                    return;
                }
                // Every point of every series is checked, because a logarithm of a zero or
                // negative value cannot be plotted.
                foreach (var ser in chart.Series)
                {
                    for (int i=0;i<ser.Points.Count;i++)
                    {
                        if (ser.Points[i].XValue <= 0)
                        {
                            System.Windows.MessageBox.Show("Data on the X axis includes values less than or equal to zero, so it can't display logarithmically.", "Data not compatible with log axis", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            menuXAxisLog.IsChecked = false;
                            return;
                        }
                    }
                }
                chart.ChartAreas["thisChart"].AxisX.MinorGrid.Interval = 1;
            }
            // Both the minor grid and the log scale follow the check mark, so unchecking turns
            // both off together.
            chart.ChartAreas["thisChart"].AxisX.MinorGrid.Enabled = menuXAxisLog.IsChecked;
            chart.ChartAreas["thisChart"].AxisX.IsLogarithmic = menuXAxisLog.IsChecked;
        }

        /// <summary>
        /// Same checks as the X handler, applied to the Y axis minimum and to each point's first Y
        /// value.
        /// </summary>
        private void menuYAxisLog_Click(object sender, RoutedEventArgs e)
        {
            if (menuYAxisLog.IsChecked)
            {
                if (chart.ChartAreas["thisChart"].AxisY.Minimum <= 0)
                {
                    System.Windows.MessageBox.Show("Some of the Y axis range is less than or equal to zero, so it can't display logarithmically.", "Range not compatible with log axis", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    menuYAxisLog.IsChecked = false;
                    return;
                }
                foreach (var ser in chart.Series)
                {
                    for (int i=0;i<ser.Points.Count;i++)
                    {
                        if (ser.Points[i].YValues[0] <= 0)
                        {
                            System.Windows.MessageBox.Show("Data on the Y axis includes values less than or equal to zero, so it can't display logarithmically.", "Data not compatible with log axis", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            menuYAxisLog.IsChecked = false;
                            return;
                        }
                    }
                }
                chart.ChartAreas["thisChart"].AxisY.MinorGrid.Interval = 1;
            }
            chart.ChartAreas["thisChart"].AxisY.MinorGrid.Enabled = menuYAxisLog.IsChecked;
            chart.ChartAreas["thisChart"].AxisY.IsLogarithmic = menuYAxisLog.IsChecked;
        }

        private void menuXAxisLimits_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is pre-filled with the current minimum, maximum and major grid interval,
            // in invariant culture and separated by commas, the same format parsed back below.
            WindowTextInput thisWindow = new WindowTextInput(chart.ChartAreas["thisChart"].AxisX.Minimum.ToString(CultureInfo.InvariantCulture) + ", " + chart.ChartAreas["thisChart"].AxisX.Maximum.ToString(CultureInfo.InvariantCulture) + ", " + chart.ChartAreas["thisChart"].AxisX.MajorGrid.Interval.ToString(CultureInfo.InvariantCulture), "X minimum, X maximum, interval:");
            if (thisWindow.ShowDialog() != true) return;
            try
            {
                //did the user enter 3 valid limits?
                string[] values = thisWindow.TextBox1.Text.Split(Constant.Comma);
                double xMin = Convert.ToDouble(values[0], CultureInfo.InvariantCulture);
                double xMax = Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
                double xIncr = Convert.ToDouble(values[2], CultureInfo.InvariantCulture);
                // This allows at most 20 intervals. For a range of 0 to 100 the interval must
                // exceed 100 / 20 = 5, so 5 is rejected and 10, giving 10 intervals, is accepted.
                if (xMin >= xMax || xIncr <= (xMax - xMin) / 20.0)
                {
                    throw new System.SystemException();
                }
                chart.ChartAreas["thisChart"].AxisX.Minimum = xMin;
                chart.ChartAreas["thisChart"].AxisX.Maximum = xMax;
                // The label interval and the major grid interval are both set to xIncr, so the
                // gridlines line up with the labels.
                chart.ChartAreas["thisChart"].AxisX.IntervalAutoMode = IntervalAutoMode.VariableCount;
                chart.ChartAreas["thisChart"].AxisX.Interval = xIncr;
                chart.ChartAreas["thisChart"].AxisX.MajorGrid.Interval = xIncr;
            }
            catch
            {
                System.Windows.MessageBox.Show("Error in input of axis limits. Must be three real numbers, the second larger than the first, third large enough that no more than 20 intervals are created.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            thisWindow.Close();
        }

        /// <summary>
        /// Y counterpart of the X limits handler, with the same input format and rule.
        /// </summary>
        private void menuYAxisLimits_Click(object sender, RoutedEventArgs e)
        {

            WindowTextInput thisWindow = new WindowTextInput(chart.ChartAreas["thisChart"].AxisY.Minimum.ToString(CultureInfo.InvariantCulture) + ", " + chart.ChartAreas["thisChart"].AxisY.Maximum.ToString(CultureInfo.InvariantCulture) + ", " + chart.ChartAreas["thisChart"].AxisY.MajorGrid.Interval.ToString(CultureInfo.InvariantCulture), "Y minimum, Y maximum, interval:");
            if (thisWindow.ShowDialog() != true) return;
            try
            {
                //did the user enter 3 valid limits?
                string[] values = thisWindow.TextBox1.Text.Split(Constant.Comma);
                double yMin = Convert.ToDouble(values[0], CultureInfo.InvariantCulture);
                double yMax = Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
                double yIncr = Convert.ToDouble(values[2], CultureInfo.InvariantCulture);
                // Same rule as for X; for example, Y from -10 to 10 needs an interval greater than
                // 1.
                if (yMin >= yMax || yIncr <= (yMax - yMin) / 20.0)
                {
                    throw new System.SystemException();
                }
                chart.ChartAreas["thisChart"].AxisY.Minimum = yMin;
                chart.ChartAreas["thisChart"].AxisY.Maximum = yMax;
                chart.ChartAreas["thisChart"].AxisY.IntervalAutoMode = IntervalAutoMode.VariableCount;
                chart.ChartAreas["thisChart"].AxisY.Interval = yIncr;
                chart.ChartAreas["thisChart"].AxisY.MajorGrid.Interval = yIncr;
            }
            catch
            {
                System.Windows.MessageBox.Show("Error in input of axis limits. Must be three real numbers, the second larger than the first, third large enough that no more than 20 intervals are created.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            thisWindow.Close();
        }

        /// <summary>
        /// The chart is rendered to PNG in memory and placed on the clipboard as a bitmap, copied
        /// there at once, while the stream it is read from is still open.
        /// </summary>
        private void menuCopyChartImage_Click(object sender, RoutedEventArgs e)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                chart.SaveImage(stream, ChartImageFormat.Png);
                // The Bitmap is built from the PNG bytes just written, and passing true keeps the
                // image on the clipboard after the application exits.
                Clipboard.SetDataObject(new System.Drawing.Bitmap(stream), true);
            }
        }
    }
}

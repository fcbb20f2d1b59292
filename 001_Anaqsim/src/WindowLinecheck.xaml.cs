/*
 * Builds a chart of model results sampled at evenly spaced points along a straight segment between
 * two typed points. The constructor restores the previous session's choices from static fields,
 * fills the level and time lists from Model.It, and then shows itself modally. The button handler
 * saves the choices back to those fields and parses the two end points. It creates one chart
 * series per quantity and level, or per profile feature, and fills each by index while stepping
 * along the segment. It then adds pathline data and opens WindowChart; any exception is reported
 * with one generic message.
 */
using CenterSpace.NMath.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Anaqsim
{
    /// <summary>
    /// Plot conditions along a line segment.
    /// </summary>
    public partial class WindowLineCheck : Window
    {
        /// <summary>
        /// Zero-based index into comboBoxTime. It persists between openings because it is static,
        /// and it is passed to the transient model calls. The matching time value is
        /// Times[selectedTimeIndex + 1].
        /// </summary>
        private static int selectedTimeIndex;

        /// <summary>
        /// Levels selected at the last plot. While empty, which is the case before the first plot,
        /// level 1 is preselected instead.
        /// </summary>
        private static List<int> selectedLevels = new List<int>();
        /// <summary>
        /// Raw text of the coordinates box. It is stored only after both lines have parsed and the
        /// point count has converted.
        /// </summary>
        private static string coords = "";
        /// <summary>
        /// These radio and check flags carry the window state from one opening to the next. The
        /// first opening defaults to a profile of heads with domain boundaries.
        /// </summary>
        private static bool radioProfile = true;
        private static bool radioQn = false;
        private static bool radioQt = false;
        private static bool radioExtraction = false;
        private static bool radioVerticalLeakage = false;
        private static bool radioStorageFlux = false;
        private static bool checkDomainBounds = true;
        private static bool checkHead = true;
        private static bool checkInterface_Dupuit = false;
        private static bool checkInterface_nonDupuit = false;
        private static bool checkPathlines = false;
        private static bool checkPathlineMarkers = false;

        /// <summary>
        /// Lets other code read or preset the segment text that the next instance shows in its
        /// coordinates box.
        /// </summary>
        public static string Coords
        {
            get { return coords; }
            set { coords = value; }
        }

        public WindowLineCheck()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            // Levels are listed as the integers 1 through MaximumLevel, so the list items are the
            // level numbers themselves.
            for (int i = 1; i <= Model.It.MaximumLevel; i++)
            {
                listBoxLevels.Items.Add(i);
            }

            if (selectedLevels.Count == 0 && listBoxLevels.Items.Count > 0) listBoxLevels.SelectedItems.Add(listBoxLevels.Items[0]);
            else
            {
                // Stored levels above the current MaximumLevel are dropped, so a level that no
                // longer exists is never selected.
                foreach (int level in selectedLevels) if (level <= Model.It.MaximumLevel) listBoxLevels.SelectedItems.Add(level);
            }

            if (Model.It.Steady)
            {
                labelTime.Visibility = Visibility.Hidden;
                comboBoxTime.Visibility = Visibility.Hidden;
            }
            else
            {
                // Item k of the combo box comes from PeriodAndStepandTime[k + 1]. For example,
                // SelectedIndex 0 shows entry 1, and the title later uses Times[selectedTimeIndex
                // + 1] with the same offset.
                for (int i = 1; i <= Model.It.MaxSolveTimeStep + 1; i++)
                {
                    comboBoxTime.Items.Add(Model.It.PeriodAndStepandTime[i]);
                }
                // Clamps the remembered index to the last available step in case the model now has
                // fewer solved steps.
                comboBoxTime.SelectedIndex = Math.Min(selectedTimeIndex, comboBoxTime.Items.Count - 1);
                labelTime.Visibility = Visibility.Visible;
                comboBoxTime.Visibility = Visibility.Visible;
            }

            textBoxCoordinates.Text = coords;
            radioButtonProfile.IsChecked = radioProfile;
            radioButtonQn.IsChecked = radioQn;
            radioButtonQt.IsChecked = radioQt;
            radioButtonExtraction.IsChecked = radioExtraction;
            radioButtonVerticalLeakage.IsChecked = radioVerticalLeakage;
            radioButtonStorageFlux.IsChecked = radioStorageFlux;
            checkBoxDomainBoundaries.IsChecked = checkDomainBounds;
            checkBoxHead.IsChecked = checkHead;
            checkBoxInterface_Dupuit.IsChecked = checkInterface_Dupuit;
            checkBoxInterface_nonDupuit.IsChecked = checkInterface_nonDupuit;
            checkBoxPathlines.IsChecked = checkPathlines;
            checkBoxPathlineMarkers.IsChecked = checkPathlineMarkers;

            // Because ShowDialog is called inside the constructor, `new WindowLineCheck()` blocks
            // until the window closes.
            ShowDialog();
        }

        private void buttonMakePlot_Click(object sender, RoutedEventArgs e)
        {
            // The warning is informational only. The plot is still produced after the user
            // dismisses the message.
            if (radioButtonExtraction.IsChecked == true || radioButtonStorageFlux.IsChecked == true)
            {
                if (!Model.It.Steady && comboBoxTime.SelectedIndex == 0) MessageBox.Show("Extraction or Storage Flux calculated from heads for the first time step of a transient simulation lack prior heads and can't compute the storage flux.  You can check head-based extraction at the first step using Analysis Input / Transient Line Conditions.",
                        "For your information", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            try
            {
                // Level, time and option choices are saved before the input is validated, so they
                // survive even when parsing later fails. The coordinate text is saved only on
                // success.
                selectedLevels.Clear();
                foreach (int level in listBoxLevels.SelectedItems)
                {
                    selectedLevels.Add(level);
                }

                if (!Model.It.Steady)
                {
                    selectedTimeIndex = comboBoxTime.SelectedIndex;
                }

                radioProfile = radioButtonProfile.IsChecked == true;
                radioQn = radioButtonQn.IsChecked == true;
                radioQt = radioButtonQt.IsChecked == true;
                radioExtraction = radioButtonExtraction.IsChecked == true;
                radioVerticalLeakage = radioButtonVerticalLeakage.IsChecked == true;
                radioStorageFlux = radioButtonStorageFlux.IsChecked == true;
                checkDomainBounds = checkBoxDomainBoundaries.IsChecked == true;
                checkHead = checkBoxHead.IsChecked == true;
                checkInterface_Dupuit = checkBoxInterface_Dupuit.IsChecked == true;
                checkInterface_nonDupuit = checkBoxInterface_nonDupuit.IsChecked == true;
                checkPathlines = checkBoxPathlines.IsChecked == true;
                checkPathlineMarkers = checkBoxPathlineMarkers.IsChecked == true;
                // Empty input throws so that control reaches the catch block and its error
                // message.
                if (textBoxCoordinates.Text == "") throw new SystemException();
                DoubleComplex[] c = new DoubleComplex[2];
                string[] coordinate;

                for (int i = 0; i < 2; i++)
                {
                    // Line i of the text box holds point i. The split keeps at most two pieces, so
                    // the first token is x and the remainder must convert as y. A missing line or
                    // a single number throws into the catch. Invariant culture means a period is
                    // the decimal separator.
                    coordinate = textBoxCoordinates.GetLineText(i).Split(Constant.Delimiters, 2, StringSplitOptions.RemoveEmptyEntries);
                    c[i] = new DoubleComplex(Convert.ToDouble(coordinate[0], CultureInfo.InvariantCulture), Convert.ToDouble(coordinate[1], CultureInfo.InvariantCulture));
                }
                // The box value is the number of intervals. For example, 100 gives 101 sample
                // points that include both ends.
                int npoint = Convert.ToInt32(comboBoxNPoints.Text) + 1;
                coords = textBoxCoordinates.Text;
                List<ChartSeries> data = new List<ChartSeries>();

                // These hold the positions in data of the optional profile series. Each is set to
                // data.Count just before its series is added, so it points at that series.
                int iinterface_Dupuit = 0, iinterface_nonDupuit = 0, ibound = 0, ipathline = 0, iarrow = 0;
                string[] axisLabels = new string[] { "Distance along line", "" };
                // Extraction and leakage add two series per level, kept adjacent. The sampling
                // loop relies on this by writing to idata and idata + 1 and then advancing by 2.
                if (radioButtonExtraction.IsChecked == true)
                {
                    axisLabels[1] = "Extraction [L/T]";
                    foreach (int level in selectedLevels)
                    {
                        data.Add(new ChartSeries(("Modeled Extraction, level " + level.ToString(CultureInfo.InvariantCulture))));
                        data.Add(new ChartSeries(("Extraction from heads, level " + level.ToString(CultureInfo.InvariantCulture))));
                    }
                }
                else if (radioButtonVerticalLeakage.IsChecked == true)
                {
                    axisLabels[1] = "Leakage [L/T]";
                    foreach (int level in selectedLevels)
                    {
                        data.Add(new ChartSeries(("Leakage out top, level " + level.ToString(CultureInfo.InvariantCulture))));
                        data.Add(new ChartSeries(("Leakage out bottom, level " + level.ToString(CultureInfo.InvariantCulture))));
                    }
                }
                else if (radioButtonStorageFlux.IsChecked == true)
                {
                    axisLabels[1] = "Discharge per area [L/T]";
                    foreach (int level in selectedLevels)
                    {
                        data.Add(new ChartSeries(("Flux into storage, level " + level.ToString(CultureInfo.InvariantCulture))));
                    }
                }
                else if (radioButtonQn.IsChecked == true)
                {
                    axisLabels[1] = "Discharge normal to line [L^2/T]";
                    foreach (int level in selectedLevels)
                    {
                        data.Add(new ChartSeries(("Normal Discharge, level " + level.ToString(CultureInfo.InvariantCulture))));
                    }
                }
                else if (radioButtonQt.IsChecked == true)
                {
                    axisLabels[1] = "Discharge tangent to line [L^2/T]";
                    foreach (int level in selectedLevels)
                    {
                        data.Add(new ChartSeries(("Tangent Discharge, level " + level.ToString(CultureInfo.InvariantCulture))));
                    }
                }
                else if (radioButtonProfile.IsChecked == true)
                {
                    axisLabels[1] = "Elevation [L]";
                    // Head series come first, one per selected level at indices 0 to n-1, which
                    // matches the idata counter in the sampling loop. The shared feature series
                    // follow them.
                    if (checkBoxHead.IsChecked == true)
                    {
                        foreach (int level in selectedLevels)
                        {
                            data.Add(new ChartSeries(("Head, level " + level.ToString(CultureInfo.InvariantCulture))));
                        }
                    }
                    if (checkBoxInterface_Dupuit.IsChecked == true)
                    {
                        iinterface_Dupuit = data.Count;
                        data.Add(new ChartSeries("Interface (Dupuit)"));
                    }
                    if (checkBoxInterface_nonDupuit.IsChecked == true)
                    {
                        iinterface_nonDupuit = data.Count;
                        data.Add(new ChartSeries("Interface (non Dupuit)"));
                    }
                    if (checkBoxDomainBoundaries.IsChecked == true)
                    {
                        ibound = data.Count;
                        data.Add(new ChartSeries("Domain Boundaries"));
                    }
                    if (checkBoxPathlines.IsChecked == true)
                    {
                        ipathline = data.Count;
                        // One series per archived pathline, so pathline i is filled at
                        // data[ipathline + i].
                        for (int i = 0; i < Pathline.pathlineArchives.Count; i++) data.Add(new ChartSeries("Pathlines(" + i.ToString(CultureInfo.InvariantCulture) + ")"));
                    }
                    if (checkBoxPathlineMarkers.IsChecked == true)
                    {
                        iarrow = data.Count;
                        data.Add(new ChartSeries("Pathline Markers"));
                    }
                }

                // Step along the segment as a complex number. For example, c0 = (0,0), c1 =
                // (100,0) and npoint = 101 give delta = 1, so z = i and dist = i.
                DoubleComplex delta = (c[1] - c[0]) / (npoint - 1);
                int idata;
                DoubleComplex z;
                double dist;
                int iskip = 0;
                Spot spot;
                for (int i = 0; i < npoint; i++)
                {
                    // idata restarts at each point and advances for every level, even where the
                    // point lies outside any domain. Series therefore stay tied to their level,
                    // and points outside a domain simply leave gaps.
                    idata = 0;
                    z = c[0] + Convert.ToDouble(i, CultureInfo.InvariantCulture) * delta;
                    dist = NMathFunctions.Abs(z - c[0]);
                    if (radioButtonExtraction.IsChecked == true)
                    {
                        foreach (int level in selectedLevels)
                        {
                            // InsideDomain gives the index of the domain containing the point at
                            // this level. A negative value means none, and the level is skipped.
                            iskip = Model.It.InsideDomain(z.Real, z.Imag, level);
                            if (iskip >= 0)
                            {
                                spot = new Spot(Model.It.GetDomain(iskip), z, true, false);
                                if (Model.It.Steady)
                                {
                                    data[idata].XY.Add(new double[] { dist, Model.It.Extraction(spot) });
                                    // Extraction2 is called with time index 0 for steady models.
                                    data[idata + 1].XY.Add(new double[] { dist, Model.It.Extraction2(spot, 0) });
                                }
                                else
                                {
                                    data[idata].XY.Add(new double[] { dist, Model.It.Extraction(spot, selectedTimeIndex) });
                                    data[idata + 1].XY.Add(new double[] { dist, Model.It.Extraction2(spot, selectedTimeIndex) });
                                }
                            }
                            idata += 2;
                        }
                    }

                    if (radioButtonVerticalLeakage.IsChecked == true)
                    {
                        double[] leakage;
                        foreach (int level in selectedLevels)
                        {
                            iskip = Model.It.InsideDomain(z.Real, z.Imag, level);
                            if (iskip >= 0)
                            {
                                spot = new Spot(Model.It.GetDomain(iskip), z, true, false);
                                // Element 0 is plotted as leakage out the top and element 1 as
                                // leakage out the bottom, following the series names.
                                leakage = Model.It.VerticalLeakage(spot, selectedTimeIndex);
                                data[idata].XY.Add(new double[] { dist, leakage[0] });
                                data[idata + 1].XY.Add(new double[] { dist, leakage[1] });
                            }
                            idata += 2;
                        }
                    }

                    if (radioButtonStorageFlux.IsChecked == true)
                    {
                        foreach (int level in selectedLevels)
                        {
                            iskip = Model.It.InsideDomain(z.Real, z.Imag, level);
                            if (iskip >= 0)
                            {
                                spot = new Spot(Model.It.GetDomain(iskip), z, true, false);
                                data[idata].XY.Add(new double[] { dist, Model.It.FluxIntoStorage(spot, selectedTimeIndex) });
                            }
                            idata++;
                        }
                        // continue skips the remaining mode checks. The extraction and leakage
                        // branches fall through instead, but every later block tests its own radio
                        // button, so only one block acts per point.
                        continue;
                    }
                    if (radioButtonQn.IsChecked == true || radioButtonQt.IsChecked == true)
                    {
                        DoubleComplex dirn;
                        // Multiplying the unit tangent by -i rotates it 90 degrees clockwise. For
                        // example, travel along +x gives a normal of (0,-1), so positive Qn points
                        // to the right of the direction from c0 to c1.
                        if (radioButtonQn.IsChecked == true) dirn = -Constant.Ci * delta / NMathFunctions.Abs(delta); else dirn = delta / NMathFunctions.Abs(delta);
                        foreach (int level in selectedLevels)
                        {
                            iskip = Model.It.InsideDomain(z.Real, z.Imag, level);
                            if (iskip >= 0)
                            {
                                spot = new Spot(Model.It.GetDomain(iskip), z, false, true);

                                // ContributionTotal is called before spot.QxQy is read, for the
                                // steady or the selected transient solution.
                                if (Model.It.Steady) Model.It.ContributionTotal(spot);
                                else Model.It.ContributionTotal(spot, selectedTimeIndex);
                                // The dot product with the unit direction gives the discharge
                                // component normal or tangent to the line.
                                data[idata].XY.Add(new double[] { dist, DFMath.DotProd(spot.QxQy, dirn) });
                            }
                            idata++;
                        }
                        continue;
                    }
                    if (radioButtonProfile.IsChecked == true)
                    {
                        axisLabels[1] = "Elevation [L]";
                        foreach (int level in selectedLevels)
                        {
                            iskip = Model.It.InsideDomain(z.Real, z.Imag, level);
                            if (iskip >= 0)
                            {
                                spot = new Spot(Model.It.GetDomain(iskip), z, true, false);
                                if (Model.It.Steady) Model.It.ContributionTotal(spot);
                                else Model.It.ContributionTotal(spot, selectedTimeIndex);
                                if (checkBoxHead.IsChecked == true)
                                {
                                    data[idata].XY.Add(new double[] { dist, spot.Head });
                                }
                                if (checkBoxInterface_Dupuit.IsChecked == true)
                                {
                                    double za = spot.InterfaceElevation;
                                    // An elevation of 1E+99 or more is treated as no interface at
                                    // this point and is not plotted.
                                    if (za < 1E+99)
                                    {
                                        data[iinterface_Dupuit].XY.Add(new double[] { dist, za });
                                    }
                                }
                                if (checkBoxInterface_nonDupuit.IsChecked == true)
                                {
                                    double za = spot.Domain.InterfaceElevationNonDupuit(spot);
                                    if (za < 1E+99)
                                    {
                                        data[iinterface_nonDupuit].XY.Add(new double[] { dist, za });
                                    }
                                }
                                if (checkBoxDomainBoundaries.IsChecked == true)
                                {
                                    // Every top and bottom elevation of the domain goes into the
                                    // single boundary series. That series therefore holds several
                                    // y values at each distance.
                                    foreach (double zb in spot.Domain.TopBottomElevations())
                                    {
                                        data[ibound].XY.Add(new double[] { dist, zb });
                                    }
                                }
                            }

                            idata++;
                        }
                        continue;
                    }
                }
                // Pathline series are filled after sampling, by the pathline code, from the
                // segment end points rather than from the sampled points.
                if (radioButtonProfile.IsChecked == true)
                {
                    if (checkBoxPathlines.IsChecked == true)
                    {
                        for (int i = 0; i < Pathline.pathlineArchives.Count; i++) Pathline.pathlineArchives[i].ProfileCoords(c[0], c[1], data[ipathline + i]);
                    }
                }
                if (radioButtonProfile.IsChecked == true)
                {
                    if (checkBoxPathlineMarkers.IsChecked == true)
                    {
                        Pathline.ProfileArrowCoords(c[0], c[1], data[iarrow]);
                    }
                }

                string time;
                if (Model.It.Steady) time = " at steady state";
                else time = " at time = " + Constant.SingleString(Model.It.Times[selectedTimeIndex + 1]);
                WindowChart chartNew = new WindowChart(data, axisLabels, "Conditions from " + c[0] + " to " + c[1] + time);
                if (chartNew is null) throw new SystemException();
                // The line-check window closes before the chart is shown.
                Close();
                chartNew.Show();
            }
            catch
            {
                // Any failure lands here, including parse errors, a bad point count and model
                // exceptions. The method returns without closing, so the user can correct the
                // input.
                MessageBox.Show("Error in creating the plot.  Please check your input.", "Input Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            Close();
        }
    }
}

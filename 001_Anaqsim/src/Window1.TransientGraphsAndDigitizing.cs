/*
 * Menu and drawing-event handlers for the main window cover four jobs: transient charts of well
 * head and line-boundary discharge, head-dependent parameter transition curves, polygon digitizing
 * to the clipboard, and plot clipping, and they also copy edited drawing geometry back into the
 * input tables. The chart handlers read solved results from the shared Model.It object, let the
 * user pick one item in WindowSelectFromList, build one ChartSeries of (x, y) pairs and show it in
 * a non-modal WindowChart. The digitizing handlers run an interactive drawing command on a named
 * layer, then take the newest entity in the active layout and write its vertices as
 * invariant-culture "x, y" lines. The two Doc_ handlers are drawing-document callbacks: one
 * decides by layer name which figures may be measured, selected or hatched, and the other catches
 * moves of polylines and block inserts. For those moves it writes the new coordinates into the
 * DataTable row whose Label matches the text after a tooltip prefix.
 */
using CenterSpace.NMath.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.CmdLineManager;
using VectorDraw.Professional.Command.Internal;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.dataBaseManager;
using VectorDraw.Professional.DatabaseSchema;
using VectorDraw.Professional.Dialogs.CommonDialogs;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdDatabase;
using VectorDraw.Professional.vdDialogs;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdTables;
using VectorDraw.Professional.vdUndoRedo;
using VectorDraw.Render;
using VectorDraw.Serialize;
using VectorDraw.Serialize.Dxf;
using VectorDraw.Serialize.Properties;
using vdScrollableControl;

namespace Anaqsim
{
    public partial class Window1 : System.Windows.Window
    {

        /// <summary>
        /// Charts head over time at one discharge-specified well. The selection list puts the
        /// single-domain wells (BCSWellQ) first and the multi-domain wells (BCMWellQ) after them. A
        /// selected index below BCSWellQ.Count therefore addresses a single-domain well, and any
        /// larger index is offset by that count. For example, with 3 single and 2 multi wells,
        /// index 4 maps to BCMWellQ[1].
        /// </summary>
        void menuGraphTransientQSpecWellH_Click(object sender, RoutedEventArgs e)
        {
            // Both checks run before the list is built, so the dialog is never opened empty or for
            // a steady model.
            if (Model.It.BCSWellQ.Count == 0 && Model.It.BCMWellQ.Count == 0)
            {
                MessageBox.Show(this, "No discharge-specified wells to display", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (Model.It.Steady)
            {
                MessageBox.Show(this, "Model is steady, not transient", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            string[] strArray = new string[Model.It.BCSWellQ.Count + Model.It.BCMWellQ.Count];
            for (int index = 0; index < Model.It.BCSWellQ.Count; ++index)
                strArray[index] = Model.It.BCSWellQ[index].Label;
            for (int index = 0; index < Model.It.BCMWellQ.Count; ++index)
                strArray[index + Model.It.BCSWellQ.Count] = Model.It.BCMWellQ[index].Label;
            WindowSelectFromList windowSelectFromList = new WindowSelectFromList("Select Well", "", strArray, false, false);
            windowSelectFromList.ShowDialog();
            bool? dialogResult = windowSelectFromList.DialogResult;
            // Only an explicit false (cancel) returns; a null DialogResult falls through and the
            // current selection is used.
            if (dialogResult.GetValueOrDefault() == false && dialogResult.HasValue)
                return;
            List<ChartSeries> seriesList = new List<ChartSeries>();
            ChartSeries chartSeries = new ChartSeries(windowSelectFromList.listBoxSelect.SelectedItem.ToString());
            // The series starts at time 0 with the well's initial head, ahead of the solved steps.
            if (windowSelectFromList.listBoxSelect.SelectedIndex < Model.It.BCSWellQ.Count)
                chartSeries.XY.Add(new double[2]
                {
          0.0,
          Model.It.BCSWellQ[windowSelectFromList.listBoxSelect.SelectedIndex].Hwell_initial
                });
            else
                chartSeries.XY.Add(new double[2]
                {
          0.0,
          Model.It.BCMWellQ[windowSelectFromList.listBoxSelect.SelectedIndex - Model.It.BCSWellQ.Count].Hwell_initial
                });
            // Adds one point per solved step, 0 through MaxSolveTimeStep. Each point pairs step
            // index with Times[index + 1], so Times needs at least MaxSolveTimeStep + 2 entries.
            for (int index = 0; index < Model.It.MaxSolveTimeStep + 1; ++index)
            {
                Spot spwell;
                if (windowSelectFromList.listBoxSelect.SelectedIndex < Model.It.BCSWellQ.Count)
                    spwell = Model.It.BCSWellQ[windowSelectFromList.listBoxSelect.SelectedIndex].Well.Spwell;
                else
                    spwell = Model.It.BCMWellQ[windowSelectFromList.listBoxSelect.SelectedIndex - Model.It.BCSWellQ.Count].Well[0].Spwell;
                // Head is read right after ContributionTotal for the same step index, so these two
                // lines must stay in this order.
                Model.It.ContributionTotal(spwell, index);
                chartSeries.XY.Add(new double[2]
                {
          Model.It.Times[index + 1],
          spwell.Head
                });
            }
            seriesList.Add(chartSeries);
            WindowChart windowChart = new WindowChart(seriesList, new string[2] { "Time", "Head" }, "Transient head at discharge-specified well: " + windowSelectFromList.listBoxSelect.SelectedItem.ToString());
            if (windowChart == null)
                return;
            windowChart.Show();
        }

        /// <summary>
        /// Charts discharge over time at one head-specified line boundary that is not External.
        /// numList maps each position in the selection list back to its BCLH index, because
        /// external boundaries are left out of the list. For example, if BCLH[0] is external, list
        /// item 0 maps to BCLH[1].
        /// </summary>
        void menuCheckHSpecLinesinkQ_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.Steady)
            {
                MessageBox.Show(this, "Model is steady, not transient", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Collects the BCLH indices of internal boundaries; an empty result ends with a
            // message instead of a dialog.
            List<int> numList = new List<int>();
            for (int index = 0; index < Model.It.BCLH.Count; ++index)
            {
                if (!Model.It.BCLH[index].External)
                    numList.Add(index);
            }
            if (numList.Count == 0)
            {
                MessageBox.Show(this, "No internal head-specified line boundaries to display", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                string[] strArray = new string[numList.Count];
                for (int index = 0; index < numList.Count; ++index)
                    strArray[index] = Model.It.BCLH[numList[index]].Label;
                WindowSelectFromList windowSelectFromList = new WindowSelectFromList("Select Boundary", "", strArray, false, false);
                windowSelectFromList.ShowDialog();
                bool? dialogResult = windowSelectFromList.DialogResult;
                if (dialogResult.GetValueOrDefault() == false && dialogResult.HasValue)
                    return;
                List<ChartSeries> seriesList = new List<ChartSeries>();
                ChartSeries chartSeries = new ChartSeries(windowSelectFromList.listBoxSelect.SelectedItem.ToString());
                // Each step adds two points with the same TotalQ(index), at Times[index] and at
                // Times[index + 1], which draws a flat segment across the step. For example, with
                // Times {0, 1, 3} and MaxSolveTimeStep 1, the points are (0,Q0), (1,Q0), (1,Q1),
                // (3,Q1).
                for (int index = 0; index < Model.It.MaxSolveTimeStep + 1; ++index)
                {
                    chartSeries.XY.Add(new double[2]
                    {
            Model.It.Times[index],
            Model.It.BCLH[numList[windowSelectFromList.listBoxSelect.SelectedIndex]].TotalQ(index)
                    });
                    chartSeries.XY.Add(new double[2]
                    {
            Model.It.Times[index + 1],
            Model.It.BCLH[numList[windowSelectFromList.listBoxSelect.SelectedIndex]].TotalQ(index)
                    });
                }
                seriesList.Add(chartSeries);
                WindowChart windowChart = new WindowChart(seriesList, new string[2]
                {
          "Time",
          "Discharge"
                }, "Transient discharge at internal head-specified line boundary: " + windowSelectFromList.listBoxSelect.SelectedItem.ToString());
                if (windowChart == null)
                    return;
                windowChart.Show();
            }
        }

        /// <summary>
        /// Draws the same stepped discharge chart for a river line boundary. Every BCLR entry is
        /// listed, so the selected index maps directly into BCLR. Here the empty check comes before
        /// the steady check, which is the opposite of the well handler.
        /// </summary>
        void menuCheckRiverLinesinkQ_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.BCLR.Count == 0)
            {
                MessageBox.Show(this, "No river line boundaries to display", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                if (Model.It.Steady)
                {
                    MessageBox.Show(this, "Model is steady, not transient", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                string[] strArray = new string[Model.It.BCLR.Count];
                for (int index = 0; index < Model.It.BCLR.Count; ++index)
                    strArray[index] = Model.It.BCLR[index].Label;
                WindowSelectFromList windowSelectFromList = new WindowSelectFromList("Select Boundary", "", strArray, false, false);
                windowSelectFromList.ShowDialog();
                bool? dialogResult = windowSelectFromList.DialogResult;
                if (dialogResult.GetValueOrDefault() == false && dialogResult.HasValue)
                    return;
                List<ChartSeries> seriesList = new List<ChartSeries>();
                ChartSeries chartSeries = new ChartSeries(windowSelectFromList.listBoxSelect.SelectedItem.ToString());
                // As in the head-specified chart, each step gives a horizontal segment from
                // Times[index] to Times[index + 1] at that step's TotalQ.
                for (int index = 0; index < Model.It.MaxSolveTimeStep + 1; ++index)
                {
                    chartSeries.XY.Add(new double[2]
                    {
            Model.It.Times[index],
            Model.It.BCLR[windowSelectFromList.listBoxSelect.SelectedIndex].TotalQ(index)
                    });
                    chartSeries.XY.Add(new double[2]
                    {
            Model.It.Times[index + 1],
            Model.It.BCLR[windowSelectFromList.listBoxSelect.SelectedIndex].TotalQ(index)
                    });
                }
                seriesList.Add(chartSeries);
                WindowChart windowChart = new WindowChart(seriesList, new string[2]
                {
          "Time",
          "Discharge"
                }, "Transient discharge at river line boundary: " + windowSelectFromList.listBoxSelect.SelectedItem.ToString());
                if (windowChart == null)
                    return;
                windowChart.Show();
            }
        }

        /// <summary>
        /// Redraws the model elements from input. When menuMakePlotEntire is enabled, the user must
        /// confirm, because reloading input replaces the solved model in memory. After the
        /// level/time dialog it reloads input and disables the solution plot menus. It then clears
        /// plotReadyForTVI and calls MakePlot with the element flag set.
        /// </summary>
        void menuPlotElements_Click(object sender, RoutedEventArgs e)
        {
            if (menuMakePlotEntire.IsEnabled && MessageBox.Show("Proceeding will overwrite the solved model in memory. Click OK to proceed.", "Check before drawing elements", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                return;
            bool? nullable = new WindowSetPlotLevelTime(Window1.plottedLevel, Window1.plottedStrengthIndex).ShowDialog();
            // Cancelling the level/time dialog returns before any input is reloaded, so the solved
            // model is kept.
            if (nullable.GetValueOrDefault() == false && nullable.HasValue)
                return;
            this.program.LoadModelInput();
            this.menuMakePlotEntire.IsEnabled = false;
            this.menuMakePlotSame.IsEnabled = false;
            Window1.plotReadyForTVI = false;
            this.MakePlot(Window1.plottedLevel, true, false);
        }

        /// <summary>
        /// Follows the same confirm, reload and menu-reset sequence as the elements plot. The
        /// difference is that MakePlot gets (false, true), which draws the SVAS surface instead of
        /// the elements.
        /// </summary>
        void menuPlotSVASSurface_Click(object sender, RoutedEventArgs e)
        {
            if (menuMakePlotEntire.IsEnabled && MessageBox.Show("Proceeding will overwrite the solved model in memory. Click OK to proceed.", "Check before drawing SVAS surface", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                return;
            bool? nullable = new WindowSetPlotLevelTime(Window1.plottedLevel, Window1.plottedStrengthIndex).ShowDialog();
            if (nullable.GetValueOrDefault() == false && nullable.HasValue)
                return;
            this.program.LoadModelInput();
            this.menuMakePlotEntire.IsEnabled = false;
            this.menuMakePlotSame.IsEnabled = false;
            Window1.plotReadyForTVI = false;
            this.MakePlot(Window1.plottedLevel, false, true);
        }

        /// <summary>
        /// Sets the annotation layer as active first, so the interactively drawn circle is created
        /// on that layer.
        /// </summary>
        private void menuCircle_Click(object sender, RoutedEventArgs e)
        {
            this.vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayer = this.vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Annotation");
            this.vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.CmdCircle(null, null);
        }

        /// <summary>
        /// Sets the annotation layer as active first, so the interactively drawn ellipse is created
        /// on that layer.
        /// </summary>
        private void menuEllipse_Click(object sender, RoutedEventArgs e)
        {
            this.vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayer = this.vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Annotation");
            this.vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.CmdEllipse(null, null, null);
        }

        /// <summary>
        /// Turns a digitized circle into polygon vertex text on the clipboard. The user picks 10,
        /// 20, 40 or 80 sides and then draws the circle on the digitized-data layer. The circle is
        /// taken to be the last entity in the active layout. Any exception from the dialog, the
        /// number conversion or the entity access ends in the generic error message.
        /// </summary>
        private void menuDigitizePolygon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowGetInput windowGetInput = new WindowGetInput("Chose the number of sides to the polygon, click OK, then digitize a circle (center first, then a point on the circle). Coordinates will assigned with equally spaced points on the circle.", new string[4]
                {
          "10",
          "20",
          "40",
          "80"
                });
                windowGetInput.ShowDialog();
                bool? dialogResult = windowGetInput.DialogResult;
                if (dialogResult.GetValueOrDefault() == false && dialogResult.HasValue)
                    return;
                // The chosen list text, such as "40", is converted to the side count.
                int sides = Convert.ToInt32(windowGetInput.listBox1.SelectedItem);
                this.vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayer = this.vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Digitized Data");
                // A false return means the circle command did not complete; nothing is read or
                // copied.
                if (!this.vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.CmdCircle(null, null))
                    return;
                // The as-cast gives null if the last entity is not a circle. Reading Radius then
                // throws, and the catch block shows the error.
                vdCircle vdCircle = this.vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities[this.vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities.Count - 1] as vdCircle;
                if (vdCircle.Radius == 0.0)
                {
                    System.Windows.MessageBox.Show(this, "The circle you digitized has zero radius (both digitized points at same location). Please try again.", "Error digitizing", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    // Each point returned by Divide becomes one "x, y" line. Trim removes the
                    // final newline before the text goes to the clipboard.
                    gPoints gPoints = vdCircle.Divide(sides);
                    string text = "";
                    foreach (gPoint gPoint in gPoints)
                        text = text + gPoint.x.ToString(CultureInfo.InvariantCulture) + ", " + gPoint.y.ToString(CultureInfo.InvariantCulture) + "\n";
                    System.Windows.Clipboard.SetText(text.Trim());
                    System.Windows.MessageBox.Show(this, "You have digitized a circle polygon with " + sides.ToString(CultureInfo.InvariantCulture) + " vertexes. The coordinates are in the system clipboard and may be pasted into your input for coordinates or into a word processor for examination.");
                }
            }
            catch
            {
                System.Windows.MessageBox.Show("Error digitizing. Please see instructions in User Guide and try again.", "Digitizing Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Turns a digitized ellipse into polygon vertex text on the clipboard. Unlike the circle
        /// handler, it computes the vertices itself at equal parameter-angle steps and then appends
        /// the first vertex again. The side choices, the layer, the last-entity lookup and the
        /// catch-all error handling match the circle handler.
        /// </summary>
        private void menuDigitizeEllipse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowGetInput windowGetInput = new WindowGetInput("Chose the number of sides to the polyline, click OK, then digitize an ellipse (center first, then a point on one axis, then a 3rd point on the ellipse). Coordinates will assigned with equally spaced points on the ellipse.", new string[4]
                {
          "10",
          "20",
          "40",
          "80"
                });
                windowGetInput.ShowDialog();
                bool? dialogResult = windowGetInput.DialogResult;
                if (dialogResult.GetValueOrDefault() == false && dialogResult.HasValue)
                    return;
                int sides = Convert.ToInt32(windowGetInput.listBox1.SelectedItem);
                this.vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayer = this.vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Digitized Data");
                if (!this.vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.CmdEllipse(null, null, null))
                    return;
                vdEllipse vdEllipse = this.vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities[this.vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities.Count - 1] as vdEllipse;
                // A zero length on either axis is rejected, because the resulting points would
                // collapse onto a line or a point.
                if (vdEllipse.MajorLength == 0.0 || vdEllipse.MinorLength == 0.0)
                {
                    System.Windows.MessageBox.Show(this, "The ellipse you digitized has zero length (digitized points at same location). Please try again.", "Error digitizing", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    // Parameter step between vertices; for example, 20 sides give 2π/20 ≈ 0.314
                    // rad (18°).
                    double dAngle = 2 * Math.PI / sides;
                    string text = "";
                    string firstLine = "";
                    // Called before Center, MajorAngle and the axis lengths are read below.
                    vdEllipse.fixMajorMinorLength();
                    DoubleComplex center = new DoubleComplex(vdEllipse.Center.x, vdEllipse.Center.y);
                    // This unit complex number at MajorAngle turns each point from the ellipse's
                    // own axes into drawing coordinates when multiplied.
                    DoubleComplex rotation = DoubleComplex.FromPolar(1.0, vdEllipse.MajorAngle);
                    for (int index = 0; index < sides; ++index)
                    {
                        double phi = index * dAngle;
                        // The local point (MajorLength·cos φ, MinorLength·sin φ) is rotated by
                        // MajorAngle and shifted by the center. For example, with center (0,0),
                        // lengths 2 and 1 and angle 0, φ = 0 gives (2, 0) and φ = π/2 gives (0,
                        // 1).
                        DoubleComplex point = center + rotation * new DoubleComplex(vdEllipse.MajorLength * Math.Cos(phi), vdEllipse.MinorLength * Math.Sin(phi));
                        text = text + point.Real.ToString(CultureInfo.InvariantCulture) + ", " + point.Imag.ToString(CultureInfo.InvariantCulture) + "\n";
                        // After the first pass, text holds only the first vertex line with its
                        // newline, and firstLine keeps it for appending later.
                        if (index == 0)
                            firstLine = text;
                    }
                    // Repeating the first vertex closes the polygon, so the clipboard holds sides +
                    // 1 lines. The circle output does not repeat its first point.
                    string closedText = text + firstLine;
                    System.Windows.Clipboard.SetText(closedText.Trim());
                    System.Windows.MessageBox.Show(this, "You have digitized an ellipse polygon with " + sides.ToString(CultureInfo.InvariantCulture) + " vertexes. The coordinates are in the system clipboard and may be pasted into your input for coordinates or into a word processor for examination.");
                }
            }
            catch
            {
                System.Windows.MessageBox.Show("Error digitizing. Please see instructions in User Guide and try again.", "Digitizing Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Opens the user guide address with the system's default handler; any failure shows a
        /// message with the same address.
        /// </summary>
        private void menuUserGuide_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://userguide.example");
            }
            catch
            {
                System.Windows.MessageBox.Show(this, "Make sure your computer is connected to the internet.  Try accessing https://userguide.example directly", "Error opening help", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Switches the main grid to editing the confined interface domain table.
        /// </summary>
        private void menuModelConfinedInterfaceDomains_Click(object sender, RoutedEventArgs e)
        {
            this.SetDGVMode(true, this.program.dtConfinedInterfaceDomains, "confined interface domains");
        }
        /// <summary>
        /// Switches the main grid to editing the unconfined interface domain table.
        /// </summary>
        private void menuModelUnconfinedInterfaceDomains_Click(object sender, RoutedEventArgs e)
        {
            this.SetDGVMode(true, this.program.dtUnconfinedInterfaceDomains, "unconfined interface domains");
        }
        /// <summary>
        /// Plots how a domain parameter changes with head for each unconfined, confined/unconfined
        /// or interface domain. whatToPlot chooses the y value: "S" gives Storativity(head), "CTup"
        /// gives 1/VertResistFactTop() and "CTdown" gives 1/VertResistFactBot(). The two
        /// conductance calls take no head, so their series are flat. Other domain types, and
        /// confined/unconfined domains of any other Kind, are skipped.
        /// </summary>
        private void GraphTransitions(string whatToPlot)
        {
            List<ChartSeries> dataSeries = new List<ChartSeries>();
            string unit = "S";
            foreach (Domain domain in Model.It.Domains)
            {
                DomainConfinedUnconfined confinedUnconfined = domain as DomainConfinedUnconfined;
                DomainUnconfinedInterface unconfinedInterface = domain as DomainUnconfinedInterface;
                DomainConfinedInterface confinedInterface = domain as DomainConfinedInterface;
                double headLow;
                double headHigh;
                if (confinedUnconfined != null)
                {
                    if (confinedUnconfined.Kind == "unconfined")
                    {
                        // For unconfined domains the range runs from half a thickness below the
                        // bottom up to mid-thickness. For example, with BottomEl 0 and TopEl 10 it
                        // runs from -5 to 5.
                        headLow = confinedUnconfined.BottomEl - 0.5 * (confinedUnconfined.TopEl - confinedUnconfined.BottomEl);
                        headHigh = 0.5 * (confinedUnconfined.TopEl + confinedUnconfined.BottomEl);
                    }
                    else
                    {
                        if (!(confinedUnconfined.Kind == "confined/unconfined"))
                            continue;
                        headLow = confinedUnconfined.BottomEl - 0.5 * (confinedUnconfined.TopEl - confinedUnconfined.BottomEl);
                        // For confined/unconfined domains the range runs up to 20% of the
                        // thickness above the top. With BottomEl 0 and TopEl 10 it runs from -5 to
                        // 12.
                        headHigh = confinedUnconfined.TopEl + 0.2 * (confinedUnconfined.TopEl - confinedUnconfined.BottomEl);
                    }
                }
                else if (unconfinedInterface != null)
                {
                    // For interface domains the range pads the HMin to HToe span by half that span
                    // on each side. For example, HMin 2 and HToe 6 give a range of 0 to 8.
                    headLow = unconfinedInterface.HMin - 0.5 * (unconfinedInterface.HToe - unconfinedInterface.HMin);
                    headHigh = unconfinedInterface.HToe + 0.5 * (unconfinedInterface.HToe - unconfinedInterface.HMin);
                }
                else
                {
                    if (confinedInterface == null)
                        continue;
                    headLow = confinedInterface.HMin - 0.5 * (confinedInterface.HToe - confinedInterface.HMin);
                    headHigh = confinedInterface.HToe + 0.5 * (confinedInterface.HToe - confinedInterface.HMin);
                }
                ChartSeries chartSeries = new ChartSeries(domain.Label);
                for (int index = 0; index <= 100; ++index)
                {
                    // Index 0 through 100 gives 101 evenly spaced heads, with both range ends
                    // included exactly.
                    double head = headLow + (headHigh - headLow) * Convert.ToDouble(index, CultureInfo.InvariantCulture) / 100.0;
                    if (whatToPlot == "S")
                        chartSeries.XY.Add(new double[2]
                        {
              head,
              domain.Storativity(head)
                        });
                    else if (whatToPlot == "CTup")
                        chartSeries.XY.Add(new double[2]
                        {
              head,
              1.0 / domain.VertResistFactTop()
                        });
                    else if (whatToPlot == "CTdown")
                        chartSeries.XY.Add(new double[2]
                        {
              head,
              1.0 / domain.VertResistFactBot()
                        });
                }
                dataSeries.Add(chartSeries);
                // The axis label is set again for each domain but always gets the same value; it
                // stays "S" when storativity is plotted.
                if (whatToPlot == "CTup")
                    unit = "Upward vertical conductance term";
                else if (whatToPlot == "CTdown")
                    unit = "Downward vertical conductance term";
            }
            // No chart opens when no domain gave a series.
            if (dataSeries.Count == 0)
                return;
            new WindowChart(dataSeries, new string[]
            {
        "h",
        unit
            }, "Parameter transition in interface or unconfined domains").Show();
        }

        /// <summary>
        /// Crops the plot to a user-drawn polygon. The user clicks the polygon's vertices, and
        /// figures are selected with that polygon in CPerigram mode. If anything is selected, every
        /// figure is erased and then only the selected ones are restored. If nothing is selected,
        /// nothing is deleted.
        /// </summary>
        private void menuClipPlot_Click(object sender, RoutedEventArgs e)
        {
            vdDocument activeDocument = this.vdScrollableControl1.BaseControl.ActiveDocument;
            vdSelection vdSelection = new vdSelection();
            vdSelection.SetUnRegisterDocument(activeDocument);
            vdSelection.Name = "ents";
            System.Windows.MessageBox.Show(this, "Use left mouse button to select vertexes of a polygon.  After the last vertex is selected, click the right mouse button to crop plot outside the polygon.");
            gPoints polygon = activeDocument.ActionUtility.getUserPerigramViewCS(true, true);
            activeDocument.Prompt(null);
            vdSelection.Select(RenderSelect.SelectingMode.CPerigram, polygon);
            if (vdSelection.Count > 0)
            {
                // Erasing "ALL" first marks every figure deleted. Clearing Deleted on the selected
                // figures afterward restores them, so this order must be kept.
                activeDocument.CommandAction.CmdErase("ALL");
                foreach (vdFigure vdFigure in vdSelection)
                    vdFigure.Deleted = false;
                activeDocument.Redraw(true);
            }
            else
                System.Windows.MessageBox.Show(this, "Nothing within selected polygon, nothing deleted.");
        }

        /// <summary>
        /// Shows the log view and asks for a CSV path. It passes that path to CheckQSpecMultiWellQs
        /// in "csv" mode and adds the returned text to the run log. Cancelling the file dialog
        /// writes nothing.
        /// </summary>
        private void menuTransientQSpecMultiWellQsCsv_Click(object sender, RoutedEventArgs e)
        {
            this.setLogView();
            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                Filter = "comma-delimited (*.csv)|*.csv",
                FilterIndex = 1,
                Title = "Save Discharge specified Multilayer wells discharge per layer to csv file...",
                CheckFileExists = false,
                OverwritePrompt = true
            };
            bool? nullable = saveFileDialog.ShowDialog();
            if (nullable.GetValueOrDefault() == false && nullable.HasValue)
                return;
            this.program.RunLogAddLine(Model.It.CheckQSpecMultiWellQs("csv", saveFileDialog.FileName));
        }

        /// <summary>
        /// Calls the same multi-layer well check in "log" mode with no file name and adds its text
        /// to the run log.
        /// </summary>
        private void menuTransientQSpecMultiWellQsLog_Click(object sender, RoutedEventArgs e)
        {
            this.setLogView();
            this.program.RunLogAddLine(Model.It.CheckQSpecMultiWellQs("log", null));
        }

        /// <summary>
        /// Copies the menu item's checked state into the document's snap mode.
        /// </summary>
        private void menuSnapGrid_Click_1(object sender, RoutedEventArgs e)
        {
            this.vdScrollableControl1.BaseControl.ActiveDocument.SnapMode = this.menuSnapGrid.IsChecked;
        }


        /// <summary>
        /// Setting cancel to true leaves the figure out of the current drawing job. Jobs other than
        /// DIST, SELECT and HATCHING, and a null figure, leave cancel as it was passed in.
        /// </summary>
        void Doc_OnFilterFigure(object sender, VdConstFilterFig JobId, vdFigure fig, ref bool cancel)
        {
            if (fig == null)
                return;
            // For distance jobs, cancel is true when the figure is not on the Elements, SVAS
            // Polygons, Area Pathline Polygons or Analysis Inputs layer. It is also true when the
            // figure is neither a polyline nor an insert.
            if (JobId == VdConstFilterFig.DIST)
                cancel = !(fig.Layer.Name == "AnAqSim Elements") && !(fig.Layer.Name == "AnAqSim SVAS Polygons") && (!(fig.Layer.Name == "AnAqSim Area Pathline Polygons") && !(fig.Layer.Name == "AnAqSim Analysis Inputs")) || !(fig is vdPolyline) && !(fig is vdInsert);
            else if (JobId == VdConstFilterFig.SELECT)
            {
                // For selection jobs, only figures on the listed layers or on any layer whose name
                // starts with "AnAqSim Pathline" are kept. Basemap figures can be selected only
                // while LockBasemapLayer is false.
                cancel = !(fig.Layer.Name == "AnAqSim Elements") && !(fig.Layer.Name == "AnAqSim Digitized Data") && (!(fig.Layer.Name == "AnAqSim Control Points and Details") && !(fig.Layer.Name == "AnAqSim Calibration")) && (!(fig.Layer.Name == "AnAqSim SVAS Surface Data Points") && !(fig.Layer.Name == "AnAqSim Convergence Good") && (!(fig.Layer.Name == "AnAqSim Convergence Poor") && !(fig.Layer.Name == "AnAqSim Convergence Very Poor"))) && ((!(fig.Layer.Name == "AnAqSim Basemap") || this.LockBasemapLayer) && (!fig.Layer.Name.StartsWith("AnAqSim Pathline") && !(fig.Layer.Name == "AnAqSim SVAS Polygons") && !(fig.Layer.Name == "AnAqSim Area Pathline Polygons"))) && !(fig.Layer.Name == "AnAqSim Analysis Inputs");
            }
            else
            {
                if (JobId != VdConstFilterFig.HATCHING)
                    return;
                // Hatching is allowed only on the Elements, Digitized Data and Basemap layers.
                cancel = !(fig.Layer.Name == "AnAqSim Elements") && !(fig.Layer.Name == "AnAqSim Digitized Data") && !(fig.Layer.Name == "AnAqSim Basemap");
            }
        }

        /// <summary>
        /// Runs before a drawing object changes. A polyline vertex-list change is passed to
        /// UpdateLineBoundaryCoordinates. For a moved insert, the input table is chosen from the
        /// tooltip, and every row whose Label matches gets the new "X,Y" text. cancel is never set,
        /// so the edit always goes ahead.
        /// </summary>
        void Doc_OnBeforeModifyObject(object sender, string propertyname, object newvalue, ref bool cancel)
        {
            string coords;
            string label = "";
            if (sender is vdPolyline && propertyname == "VertexList")
            {
                Vertexes newvert = (Vertexes)newvalue;
                this.UpdateLineBoundaryCoordinates(sender as vdPolyline, newvert);
            }
            else
            {
                if (!(sender is vdInsert) || !(propertyname == "InsertionPoint"))
                    return;
                gPoint gPoint = (gPoint)newvalue;
                // The new insertion point is formatted as "x, y" in invariant culture, matching
                // the other coordinate text in this file.
                coords = gPoint.x.ToString(CultureInfo.InvariantCulture) + ", " + gPoint.y.ToString(CultureInfo.InvariantCulture);
                vdInsert vdInsert = sender as vdInsert;
                System.Data.DataTable dataTable = this.program.dtWellQspec;
                if (vdInsert.ToolTip.Contains("Discharge-specified multi-domain well"))
                {
                    // Each Substring offset is the length of the matched tooltip text plus one
                    // separator character. The hydrograph prefix already ends in a space, so its
                    // offset of 18 is just its length. The offsets assume the tooltip starts with
                    // the matched text.
                    label = vdInsert.ToolTip.Substring(38);
                    dataTable = this.program.dtWellQspecMulti;
                }
                else if (vdInsert.ToolTip.Contains("Discharge-specified well"))
                {
                    label = vdInsert.ToolTip.Substring(25);
                    dataTable = this.program.dtWellQspec;
                }
                else if (vdInsert.ToolTip.Contains("Head-specified well"))
                {
                    label = vdInsert.ToolTip.Substring(20);
                    dataTable = this.program.dtWellHspec;
                }
                else if (vdInsert.ToolTip.Contains("Hydrograph Point: "))
                {
                    label = vdInsert.ToolTip.Substring(18);
                    dataTable = this.program.dtHydrographs;
                }
                // A tooltip that matches none of the four texts leaves the tables unchanged.
                if (label == "")
                    return;
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    if (Convert.ToString(row.ItemArray[dataTable.Columns.IndexOf("Label")]) == label)
                        row["X,Y"] = coords;
                }
            }
        }

        /// <summary>
        /// Turns a polyline's new vertex list into coordinate text, one "x, y" line per vertex. A
        /// vertex is dropped when it repeats the one before it. The tooltip prefix then selects the
        /// input table, and the text after the prefix, compared as is, identifies the row. Each
        /// Substring offset equals its prefix length, for example 6 for "River:".
        /// </summary>
        private void UpdateLineBoundaryCoordinates(vdPolyline vdpl, Vertexes newvert)
        {
            string coords = "";
            string name = "";
            int length = newvert.Count;
            double[] xs = new double[length];
            double[] ys = new double[length];
            int index1 = 0;
            foreach (Vertex vertex in newvert)
            {
                xs[index1] = vertex.x;
                ys[index1] = vertex.y;
                ++index1;
            }
            for (int index2 = 0; index2 < xs.Length; ++index2)
            {
                // The first vertex is always kept. For example, (0,0), (0,0), (5,2) becomes two
                // lines, "0, 0" and "5, 2", each ending with Environment.NewLine.
                if (index2 <= 0 || xs[index2] != xs[index2 - 1] || ys[index2] != ys[index2 - 1])
                    coords = coords + xs[index2].ToString(CultureInfo.InvariantCulture) + ", " + ys[index2].ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
            }
            System.Data.DataTable dataTable = this.program.dtLineHspec;
            if (vdpl.ToolTip.StartsWith("Head-specified:"))
            {
                name = vdpl.ToolTip.Substring(15);
                dataTable = this.program.dtLineHspec;
            }
            else if (vdpl.ToolTip.StartsWith("Qn-specified:"))
            {
                name = vdpl.ToolTip.Substring(13);
                dataTable = this.program.dtLineQnspec;
            }
            else if (vdpl.ToolTip.StartsWith("Q-specified:"))
            {
                name = vdpl.ToolTip.Substring(12);
                dataTable = this.program.dtLineQspec;
            }
            else if (vdpl.ToolTip.StartsWith("River:"))
            {
                name = vdpl.ToolTip.Substring(6);
                dataTable = this.program.dtLineRiver;
            }
            else if (vdpl.ToolTip.StartsWith("Drain:"))
            {
                name = vdpl.ToolTip.Substring(6);
                dataTable = this.program.dtLineDrain2;
            }
            else if (vdpl.ToolTip.StartsWith("LeakyBarrier:"))
            {
                name = vdpl.ToolTip.Substring(13);
                dataTable = this.program.dtLineLeakyBarrier2;
            }
            else if (vdpl.ToolTip.StartsWith("Head-dependent normal flux line boundary:"))
            {
                name = vdpl.ToolTip.Substring(41);
                dataTable = this.program.dtLine3rdType2;
            }
            else if (vdpl.ToolTip.StartsWith("Interdomain:"))
            {
                name = vdpl.ToolTip.Substring(12);
                dataTable = this.program.dtLineHeter;
            }
            else if (vdpl.ToolTip.StartsWith("SVAS Polygon: "))
            {
                name = vdpl.ToolTip.Substring(14);
                dataTable = this.program.dtAreaVarPoly;
            }
            else if (vdpl.ToolTip.StartsWith("Area Pathline Polygon: "))
            {
                name = vdpl.ToolTip.Substring(23);
                dataTable = this.program.dtAreaPathlines;
            }
            else if (vdpl.ToolTip.StartsWith("Transient Line Conditions: "))
            {
                name = vdpl.ToolTip.Substring(27);
                dataTable = this.program.dtLineConditionsTransient;
            }
            else if (vdpl.ToolTip.StartsWith("Graph Conditions Along a Line"))
                WindowLineCheck.Coords = coords;
            else if (vdpl.ToolTip.StartsWith("Vertical Leakage Polygon: "))
            {
                name = vdpl.ToolTip.Substring(26);
                dataTable = this.program.dtLeakagePolygonArea;
            }
            // Unmatched tooltips and the line-check case end here without touching any table.
            if (name == "")
                return;
            foreach (System.Data.DataRow row in dataTable.Rows)
            {
                // Only the first row whose Label matches is updated. The insert handler, by
                // contrast, updates every row that matches.
                if (Convert.ToString(row.ItemArray[dataTable.Columns.IndexOf("Label")]) == name)
                {
                    row["Coordinates"] = coords;
                    return;
                }
            }
        }
    }
}

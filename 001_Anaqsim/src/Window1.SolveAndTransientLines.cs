/*
 * Menu handlers on the main window drive solving, plotting aids, drawing-layer housekeeping,
 * transient line output, initial-head export, license management and a transient well discharge
 * chart. Solving starts with menuSolve, which disables the solve-related menus through
 * SolveMenuEnable and hands off to program.Solve; cancelling only raises a cancellation request on
 * program.BWorker. Line-boundary picking and checking, the transient line plots and CSV exports,
 * and the well chart all read boundary and result collections from the shared Model.It object.
 * Drawing work goes through the active document of vdScrollableControl1, mainly its "AnAqSim
 * Digitized Data" and "AnAqSim Annotation" layers, whose lock state is saved and restored around
 * edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using Microsoft.Win32;
using vdScrollableControl;
using VectorDraw.Actions;
using VectorDraw.Professional.vdCommandLine;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Serialize;
using System.Data.OleDb;
using System.IO.Ports;
using System.Globalization;
using CenterSpace.NMath.Core;


namespace Anaqsim
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    /// 

    public partial class Window1 : Window
    {




        /// <summary>
        /// Adds a watermark image only when the first item of the license check result is
        /// "Student". WindowCoord is read as [xmin, ymin, xmax, ymax]: widths come from [2]-[0] and
        /// heights from [3]-[1]. The image is inserted on its own "Watermark" layer, which is made
        /// active first and locked once the image has been added.
        /// </summary>
        private void WaterMark(vdDocument document, double[] WindowCoord)
        {
            if (license.CheckLicenseThisComputer(false, false, false).Item1 == "Student")
            {
                vdLayer wlyr = document.Layers.Add("Watermark");
                LayerProperties.CheckAndSetLayerProperties(wlyr);
                document.ActiveLayer = wlyr;

                vdImageDef wimgdef = new vdImageDef();
                wimgdef.SetUnRegisterDocument(document);
                wimgdef.setDocumentDefaults();
                wimgdef.Name = "StudentLogo";

                System.Drawing.Image image1 = Anaqsim.Properties.Resources.Watermark3;
                System.Windows.DataObject PastedData = new System.Windows.DataObject();
                PastedData.SetData(image1);
                // The bitmap reaches the image definition through a WPF DataObject, because
                // SetImageFromDataObject takes a COM IDataObject and System.Windows.DataObject
                // implements that interface.
                wimgdef.SetImageFromDataObject((System.Runtime.InteropServices.ComTypes.IDataObject)PastedData);

                // White pixels of the logo are treated as transparent, so the plot underneath
                // shows through the background.
                wimgdef.Transparency = System.Drawing.Color.FromName("White");
                document.Images.AddItem(wimgdef);

                vdImage wimg = new vdImage();
                wimg.SetUnRegisterDocument(document);
                wimg.setDocumentDefaults();
                // The definition is fetched back from the document's image collection by the name
                // "StudentLogo" it was given above, so the image refers to the registered copy.
                wimg.ImageDefinition = document.Images.FindName("StudentLogo");

                // The image is 90% of the window width, with a 5% left margin, and is centred
                // vertically using a height of width/1401*261. For example, a window of 0..1000 by
                // 0..600 gives width 900 and height about 167.7, so the insertion point is (50,
                // 300 - 83.8 = 216.2).
                wimg.InsertionPoint = new gPoint(WindowCoord[0] + 0.05 * (WindowCoord[2] - WindowCoord[0]), WindowCoord[1] + (WindowCoord[3] - WindowCoord[1]) / 2.0 - (0.9 * (WindowCoord[2] - WindowCoord[0])) / 1401 * 261 / 2.0);
                wimg.Width = 0.9 * (WindowCoord[2] - WindowCoord[0]);
                wimg.Display = VdConstImg.VdPOLYWITHOUTLINE;
                document.ActiveLayOut.Entities.AddItem(wimg);

                // The layer is locked only after the image has been added, so the watermark cannot
                // be edited afterwards.
                wlyr.Lock = true;
            }
        }




        /// <summary>
        /// Writes the current view rectangle in world coordinates into the first column of the
        /// first row of dtWhatToPlot as "xmin, ymin, xmax, ymax". Any exception, including a
        /// missing first row, is caught and reported as a digitizing error.
        /// </summary>
        private void menuDigitizeWindow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                gPoint cntrloc, cn;
                double y, x;

                cntrloc = vdScrollableControl1.BaseControl.ActiveDocument.ViewCenter;
                cn = vdScrollableControl1.BaseControl.ActiveDocument.View2WorldMatrix.Transform(cntrloc);
                // Half the view height comes from ViewSize. The half width scales it by the
                // control's width-to-height ratio. For example, ViewSize 100 with an 800x400
                // control gives y=50 and x=100, so a centre of (500,300) yields "400, 250, 600,
                // 350".
                y = (vdScrollableControl1.BaseControl.ActiveDocument.ViewSize) / 2.0;
                x = (vdScrollableControl1.Width) * y / (vdScrollableControl1.Height);
                // InvariantCulture keeps '.' as the decimal separator and ", " as the only
                // separator, whatever the machine locale.
                string wdwcoord = (cn.x - x).ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + (cn.y - y).ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + (cn.x + x).ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + (cn.y + y).ToString(System.Globalization.CultureInfo.InvariantCulture);
                // ItemArray returns a copy of the row values, so the array is edited and then
                // assigned back; changing the copy alone would leave the row unchanged.
                object[] rowdata = program.dtWhatToPlot.Rows[0].ItemArray;
                rowdata[0] = wdwcoord;
                program.dtWhatToPlot.Rows[0].ItemArray = rowdata;
            }
            catch
            {
                System.Windows.MessageBox.Show("Error digitizing rectangle - perhaps it has a zero length or width. Please try again.", "Digitizing Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void menuPlotInfo_Click(object sender, RoutedEventArgs e)
        {
            // Shows the plotinfo text held by the window.
            System.Windows.MessageBox.Show(this, plotinfo, "Plot Information");
        }


        /// <summary>
        /// Clears plotReadyForTVI and disables the solve-related menus before starting the solve.
        /// The menus stay disabled until SolveMenuEnable(true) is called again.
        /// </summary>
        private void menuSolve_Click(object sender, RoutedEventArgs e)
        {
            plotReadyForTVI = false;
            SolveMenuEnable(false);
            program.Solve();
        }


        private void menuCancelSolve_Click(object sender, RoutedEventArgs e)
        {
            // CancelAsync only sets a cancellation request on the worker; it does not stop work
            // immediately, which is what the message tells the user.
            program.BWorker.CancelAsync();
            MessageBox.Show(this, "Solve process will cancel after the current iteration is complete.", "Cancel Solve", MessageBoxButton.OK);
        }

        /// <summary>
        /// One flag switches the solve, plot, analysis and save-solution menus together. Cancel
        /// always gets the opposite state, so exactly one of Solve and Cancel Solve is enabled.
        /// </summary>
        public void SolveMenuEnable(bool allowit)
        {
            menuSolve.IsEnabled = allowit;
            menuMakePlotEntire.IsEnabled = allowit;
            menuMakePlotSame.IsEnabled = allowit;
            menuAnalysis.IsEnabled = allowit;
            menuCancelSolve.IsEnabled = !allowit;
            menuSaveSolution.IsEnabled = allowit;
        }


        /// <summary>
        /// Takes the kind, element index and segment index produced by pickLineBoundary and shows a
        /// check chart. Discharge-specified lines ("Q") only get a message. An empty kind or a
        /// negative index, which is what the picker leaves when nothing was picked, does nothing.
        /// </summary>
        private void checkLineBC(string bcKind, int bc_no, int bc_segment)
        {
            if (bcKind == "Q")
            { MessageBox.Show(this, "Nothing to check at a discharge-specified line boundary, since nothing is solved for.", "Line Boundary Check", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
            else
            {
                if ((bcKind != "") && (bc_no > -1) && (bc_segment > -1))
                {
                    Model.It.CheckLineBC(bcKind, bc_no, bc_segment).Show();
                    // Inter-domain lines get a second chart, requested with the kind suffixed by
                    // "Qn". It is offset 30 units right and down so it does not sit exactly over
                    // the first chart.
                    if (bcKind == "InterDomain")
                    {
                        WindowChart wd2 = Model.It.CheckLineBC(bcKind + "Qn", bc_no, bc_segment);
                        wd2.Left = wd2.Left + 30;
                        wd2.Top = wd2.Top + 30;
                        wd2.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the line boundary segment nearest a point. When ccspt is null, the user digitizes
        /// a point on the digitized-data layer instead. The outputs start as "" and -1, and they
        /// stay that way when no search reports a segment, which checkLineBC treats as nothing
        /// picked.
        /// </summary>
        private void pickLineBoundary(gPoint ccspt, out string bcKind, out int bc_no, out int bc_segment)
        {
            bcKind = "";
            bc_no = -1;
            bc_segment = -1;
            double d;
            int seg;
            DoubleComplex cc;
            if (ccspt == null)
            {
                vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayer = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Digitized Data");
                // If the point command does not complete, the method returns with the empty
                // outputs set above.
                if (!vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.CmdPoint(null))
                { return; }
                // The digitized point is taken as the last entity in the active layout, on the
                // assumption that CmdPoint just appended it.
                vdPoint thevdpt = vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities[(vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities.Count - 1)] as vdPoint;
                cc = new DoubleComplex(thevdpt.InsertionPoint.x, thevdpt.InsertionPoint.y);
            }
            else
            {
                cc = new DoubleComplex(ccspt.x, ccspt.y);
            }
            // d is the search distance shared by every loop below. It starts very large and is
            // passed by reference, so each ClosestSegment call sees the value left by earlier
            // calls. Whenever a call returns an index above -1, the kind, element and segment are
            // overwritten, so the last report in loop order wins.
            d = 1.0e25;
            seg = -1;
            for (int i = 0; i < Model.It.BCLH.Count; i++)
            {
                seg = Model.It.BCLH[i].ClosestSegment(cc, ref d);
                if (seg > -1)
                {
                    bcKind = "Head";
                    bc_no = i;
                    bc_segment = seg;
                }
            }
            for (int i = 0; i < Model.It.BCLQn.Count; i++)
            {
                seg = Model.It.BCLQn[i].ClosestSegment(cc, ref d);
                if (seg > -1)
                {
                    bcKind = "Qn";
                    bc_no = i;
                    bc_segment = seg;
                }
            }
            for (int i = 0; i < Model.It.BCLQ.Count; i++)
            {
                seg = Model.It.BCLQ[i].ClosestSegment(cc, ref d);
                if (seg > -1)
                {
                    bcKind = "Q";
                    bc_no = i;
                    bc_segment = seg;
                }
            }

            for (int i = 0; i < Model.It.BCL3rd.Count; i++)
            {
                seg = Model.It.BCL3rd[i].ClosestSegment(cc, ref d);
                if (seg > -1)
                {
                    bcKind = "3rdType";
                    bc_no = i;
                    bc_segment = seg;
                }
            }
            for (int i = 0; i < Model.It.BCLR.Count; i++)
            {
                seg = Model.It.BCLR[i].ClosestSegment(cc, ref d);
                if (seg > -1)
                {
                    bcKind = "River";
                    bc_no = i;
                    bc_segment = seg;
                }

            }
            for (int i = 0; i < Model.It.BCLD.Count; i++)
            {
                seg = Model.It.BCLD[i].ClosestSegment(cc, ref d);
                if (seg > -1)
                {
                    bcKind = "Drain";
                    bc_no = i;
                    bc_segment = seg;
                }

            }
            for (int i = 0; i < Model.It.BCLLB.Count; i++)
            {
                seg = Model.It.BCLLB[i].ClosestSegment(cc, ref d);
                if (seg > -1)
                {
                    bcKind = "LeakyBarrier";
                    bc_no = i;
                    bc_segment = seg;
                }
            }

            for (int i = 0; i < Model.It.BCLHet.Count; i++)
            {
                seg = Model.It.BCLHet[i].ClosestSegment(cc, ref d);
                if (seg > -1)
                {
                    bcKind = "InterDomain";
                    bc_no = i;
                    bc_segment = seg;
                }
            }


        }

        private void menuGraphAlongLine_Click(object sender, RoutedEventArgs e)
        {
            // Creates the along-line check window; the reference is not kept.
            WindowLineCheck wlc = new WindowLineCheck();
        }

        /// <summary>
        /// Clears the digitized-data layer, unlocking it for the erase and putting its previous
        /// lock state back afterwards.
        /// </summary>
        private void menuDigitizeClear_Click(object sender, RoutedEventArgs e)
        {
            vdLayer vLayer = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Digitized Data");
            if (vLayer == null)
            { return; }
            else
            {
                bool lockvalue = vLayer.Lock;
                vLayer.Lock = false;
                ClearLayer("AnAqSim Digitized Data");
                vLayer.Lock = lockvalue;
            }
        }

        private void menuPlotRedoAnnotations_Click(object sender, RoutedEventArgs e)
        {
            // Re-applies the most recently undone action in the active document's undo history.
            vdScrollableControl1.BaseControl.ActiveDocument.UndoHistory.Redo();
        }

        private void menuAnnotationClear_Click(object sender, RoutedEventArgs e)
        {
            // Removes every entity on the annotation layer, which is where menuRectangle draws.
            ClearLayer("AnAqSim Annotation");
        }

        /// <summary>
        /// Erases all entities that reference the named layer and redraws. The lock is lifted for
        /// the erase and then restored to its prior value. A missing layer is ignored.
        /// </summary>
        private void ClearLayer(string layername)
        {
            vdLayer vLayer = new vdLayer();
            vLayer = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName(layername);
            if (vLayer == null)
            { return; }
            else
            {
                bool lockvalue = vLayer.Lock;
                vLayer.Lock = false;
                vdEntities vEntities;

                vEntities = new vdEntities();
                // GetReferenceObjects replaces the empty collection created just above with the
                // entities that reference this layer.
                vEntities = vLayer.GetReferenceObjects();

                vEntities.EraseAll();
                vdScrollableControl1.BaseControl.ActiveDocument.Redraw(true);
                vLayer.Lock = lockvalue;
            }
        }

        /// <summary>
        /// Empties every layer, resets the document with New(), then rebuilds it through newvdDoc
        /// and setPlotView. The method returns at once when there is no active document.
        /// </summary>
        private async Task ClearAllLayers()
        {

            if (vdScrollableControl1.BaseControl.ActiveDocument == null)
                return;

            vdEntities vEntities;

            vEntities = new vdEntities();

            foreach (vdLayer item in vdScrollableControl1.BaseControl.ActiveDocument.Layers)
            {
                vEntities = item.GetReferenceObjects();
                vEntities.EraseAll();
            }

            vdScrollableControl1.BaseControl.ActiveDocument.New();

            newvdDoc();

            setPlotView();

            // The one-second await yields to the UI thread rather than blocking it, and the final
            // redraw runs after that pause.
            await Task.Delay(1000);

            vdScrollableControl1.BaseControl.ActiveDocument.Redraw(true);
        }

        private void menuRectangle_Click(object sender, RoutedEventArgs e)
        {
            // The annotation layer is made active first, so the rectangle drawn by CmdRect belongs
            // to that layer and menuAnnotationClear removes it.
            vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayer = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Annotation");
            vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.CmdRect(null, null);
        }

        private void menuAnalysisTransientLine_Click(object sender, RoutedEventArgs e)
        {
            // Opens the grid editor on the transient line conditions table.
            SetDGVMode(true, program.dtLineConditionsTransient, "transient line conditions");
        }

        /// <summary>
        /// Plots head along each transient line condition set, one plot per set. When the model has
        /// no sets, only a message is shown, because these sets must exist before solving.
        /// </summary>
        private void menuGraphTransientHeadAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.MakeHeadPlot();
                }

            }
            else
            {
               MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Writes a head CSV for each transient line condition set. The base path is FileModelRoot
        /// without its last character. The logged file name is built here in its own code as base +
        /// "_TransientLine_" + label + "_Head.csv", so it does not come from the save call.
        /// </summary>
        private void menuCSVTransientHeadAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.SaveHeadData(program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1));
                    program.RunLogAddLine("Transient Head levels for line: " + set.Label + " written to csv file: " + program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1) + "_TransientLine_" + set.Label + "_Head.csv");
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// First asks for an existing initial head locations file, then for where to write the
        /// heads. Model.It.SaveInitialHeads runs only when the save dialog is confirmed, because of
        /// the short-circuit &amp;&amp;. The log entry is written only when that call returns true.
        /// </summary>
        private void menuWriteTransientHeads_Click(object sender, RoutedEventArgs e)
        {
            //initially reads, then writes 
            OpenFileDialog openDia = new OpenFileDialog
            {
                Filter = "Initial head locations binary files (*.ihl)|*.ihl",
                FilterIndex = 1,
                Title = "Open Existing Initial Head Locations File, then Write Initial Heads",
                CheckFileExists = true
            };
            if (openDia.ShowDialog() == true)
            {
                // The default output name drops the last five characters of the model input file
                // name and appends ".hds". For example, "C:\runs\test.abcd" becomes
                // "C:\runs\test.hds".
                string defsn = program.fileModelInput.Substring(0, program.fileModelInput.Length - 5) + ".hds";
                SaveFileDialog saveDia = new SaveFileDialog
                {
                    FileName = defsn,
                    Filter = "Initial head files (*.hds)|*.hds",
                    FilterIndex = 1,
                    Title = "Save Initial Heads to Binary File...",
                    CheckFileExists = false,
                    OverwritePrompt = true
                };
                if (saveDia.ShowDialog() == true && Model.It.SaveInitialHeads(openDia.FileName, saveDia.FileName))
                {
                    setLogView();
                    program.RunLogAddLine("Initial transient heads have been saved to " + saveDia.FileName + "\n");
                }                
            }
        }

        /// <summary>
        /// Plots the transient discharge tangent to each line condition set, or warns when there
        /// are none.
        /// </summary>
        private void menuGraphTransientDischargeTangentAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.MakeDischargeTangentPlot();
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Writes a CSV of discharge tangent to each line for every set, logging a name built from
        /// the same trimmed FileModelRoot base.
        /// </summary>
        private void menuCSVTransientDischargeTangentAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.SaveDischargeTangentData(program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1));
                    program.RunLogAddLine("Transient discharge tangent to line: " + set.Label + " written to csv file: " + program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1) + "_TransientLine_" + set.Label + "_DischargeTangent.csv");
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Plots the transient discharge normal to each line condition set, or warns when there are
        /// none.
        /// </summary>
        private void menuGraphTransientDischargeNormalAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.MakeDischargeNormalPlot();
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Writes a CSV of discharge normal to each line for every set and logs the resulting name.
        /// </summary>
        private void menuCSVTransientDischargeNormalAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.SaveDischargeNormalData(program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1));
                    program.RunLogAddLine("Transient discharge normal to line: " + set.Label + " written to csv file: " + program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1) + "_TransientLine_" + set.Label + "_DischargeNormal.csv");
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Plots transient extraction along each line condition set, or warns when there are none.
        /// </summary>
        private void menuGraphTransientExtractionAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.MakeExtractionPlot();
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Each set produces two extraction outputs, one model-based and one head-based, so two log
        /// lines name the "_ExtractionModel.csv" and "_ExtractionHBased.csv" files.
        /// </summary>
        private void menuCSVTransientExtractionAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.SaveExtractionData(program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1));
                    program.RunLogAddLine("Model based Transient Extraction for line: " + set.Label + " written to csv file: " + program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1) + "_TransientLine_" + set.Label + "_ExtractionModel.csv");
                    program.RunLogAddLine("Head based Transient Extraction for line: " + set.Label + " written to csv file: " + program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1) + "_TransientLine_" + set.Label + "_ExtractionHBased.csv");
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Plots transient leakage through the top along each line condition set, or warns when
        /// there are none.
        /// </summary>
        private void menuGraphTransientLeakageTopAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.MakeLeakageTopPlot();
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Writes a CSV of top leakage for every set and logs the name.
        /// </summary>
        private void menuCSVTransientLeakageTopAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.SaveLeakageTopData(program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1));
                    program.RunLogAddLine("Transient top leakage for line: " + set.Label + " written to csv file: " + program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1) + "_TransientLine_" + set.Label + "_LeakageTop.csv");
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Plots transient leakage through the bottom along each line condition set, or warns when
        /// there are none.
        /// </summary>
        private void menuGraphTransientLeakageBottomAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.MakeLeakageBottomPlot();
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Writes a CSV of bottom leakage for every set and logs the name.
        /// </summary>
        private void menuCSVTransientLeakageBottomAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.SaveLeakageBottomData(program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1));
                    program.RunLogAddLine("Transient bottom leakage for line: " + set.Label + " written to csv file: " + program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1) + "_TransientLine_" + set.Label + "_LeakageBottom.csv");
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Plots transient storage flux along each line condition set, or warns when there are
        /// none.
        /// </summary>
        private void menuGraphTransientStorageFluxAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.MakeStorageFluxPlot();
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Writes a CSV of storage flux for every set and logs the name.
        /// </summary>
        private void menuCSVTransientStorageFluxAlongLine_Click(object sender, RoutedEventArgs e)
        {
            if (Model.It.LineCondTrans.Count > 0)
            {
                foreach (LineConditionsTransient set in Model.It.LineCondTrans)
                {
                    set.SaveStorageFluxData(program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1));
                    program.RunLogAddLine("Transient storage flux for line: " + set.Label + " written to csv file: " + program.FileModelRoot.Substring(0, program.FileModelRoot.Length - 1) + "_TransientLine_" + set.Label + "_StorageFlux.csv");
                }

            }
            else
            {
                MessageBox.Show(this, "No transient line conditions.  These must be added under the Analysis Input menu before solving.", "No transient line data", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Saves the contour grid data in binary form for the currently plotted level, chosen by
        /// the window's plottedLevel.
        /// </summary>
        private void menuSaveContourGridData_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveDia = new SaveFileDialog
            {
                Filter = "Contour grid data binary files (*.cgd)|*.cgd",
                FilterIndex = 1,
                Title = "Save Contour Grid Data File As Binary File...",
                CheckFileExists = false,
                OverwritePrompt = true
            };
            if (saveDia.ShowDialog() == true)
            {
                program.SaveContourGridDataBinary(saveDia.FileName, plottedLevel);
            }
        }

        /// <summary>
        /// Charts head along every discharge-specified line boundary whose label contains
        /// "interface". Each line element is cut into npoints equal pieces and sampled at the piece
        /// midpoints. The imaginary part of each location is plotted as elevation against head +
        /// elevation/40.
        /// </summary>
        private void menuTest_Click(object sender, RoutedEventArgs e)
        {
            DoubleComplex ccenter, cdel;
            int npoints = 10;
            
            //this is used to test interface head check along a specified quasi-3D interface line
            ChartSeries cs = new ChartSeries("Head");
            List<ChartSeries> css = new List<ChartSeries>();
            foreach (BCLineQnspec bc in Model.It.BCLQn)
            {
                if (bc.Label.Contains("interface"))
                {
                    foreach (LineElement line in bc.LineEl)
                    {
                        // A horizontal element (equal Y at both ends) ends the loop over the
                        // remaining elements of this boundary, not just this one element.
                        if (line.Sp1.Y == line.Sp2.Y)
                        { break; }
                        // Example: Sp1.Z = 0+0i and Sp2.Z = 0+10i give cdel = 0+1i, so the samples
                        // fall at 0.5i, 1.5i, ..., 9.5i.
                        cdel = (line.Sp2.Z - line.Sp1.Z) / npoints;
                        for (int i = 0; i < npoints; i++)
                        {
                            ccenter = line.Sp1.Z + (i + 0.5) * cdel;
                            Spot spo = new Spot(bc.Domain, ccenter, true, false);

                            //have to prep contribution first, at the spot location
                            Model.It.ContributionTotal(spo);
                            cs.XY.Add(new double[] { spo.Head + ccenter.Imag / 40.0, ccenter.Imag });
                        } //end 1 npoints interpolate
                    }//end foreach line - each line of the quasi-line
                }//end check this is interface line
            }//end foreach bc

            // The chart window opens only when at least one point was collected.
            if (cs.XY.Count > 0)
            {
                css.Add(cs);
                WindowChart wcsatz = new WindowChart(css,
                                    new string[] { "Head + Elevation/40", "Elevation" },
                                    "Interface head check");
                wcsatz.Show();
            }
        }//end menu test


        private void menuLicenseInfo_Click(object sender, RoutedEventArgs e)
        {
            // Runs the license check with the second and third flags set, which differ from the
            // other calls in this window.
            program.NewLicense.CheckLicenseThisComputer(false, true, true);
        }

        private void menuLicenseKeyInfo_Click(object sender, RoutedEventArgs e)
        {
            // Asks for a license key and writes the key information returned by the license object
            // to the run log. The wait cursor covers that call.
            WindowTextInput wt = new WindowTextInput("", "Enter below the 32-character key you were given at the time the AnAqSim license(s) were purchased.  Press OK to check the expiration date and number of activations still available.");
            wt.ShowDialog();
            Mouse.OverrideCursor = Cursors.Wait;
            program.RunLogAddText(program.NewLicense.EDDLicenseKeyInfo(wt.TextBox1.Text) + "\n");
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Activates a license with the entered key only when the input dialog returns true;
        /// otherwise the cancellation is logged.
        /// </summary>
        private void ActivateLicense_Click()
        {
            WindowTextInput wt = new WindowTextInput("", "Enter below the 32-character key you were given at the time the AnAqSim license(s) were purchased.  Press OK to activate a license on this computer."); wt.ShowDialog();
            Mouse.OverrideCursor = Cursors.Wait;
            if (wt.DialogResult == true)
            { program.RunLogAddText(program.NewLicense.ActivateLicense(wt.TextBox1.Text) + "\n"); }
            else { program.RunLogAddText("Activation canceled.\n"); }
            Mouse.OverrideCursor = Cursors.Arrow;
        }



        private void menuActivateLicense_Click(object sender, RoutedEventArgs e)
        {
            // For the two license types listed here, a confirmation window must return true before
            // activation runs. Every other type goes straight to activation.
            List<string> ccks = new List<string>(new string[] { "Deep Designer", "Quick Designer" });
            if (ccks.Contains(program.NewLicense.CheckLicenseThisComputer(true,false,false).Item1))
            {
                WindowLicenseConfirm wlc = new WindowLicenseConfirm();
                if(wlc.DialogResult == true)
                {
                    ActivateLicense_Click();
                }
                else
                { program.RunLogAddText("Activation canceled.\n"); }
            }
            else
            {
                ActivateLicense_Click();
            }
        }

        private void menuDeActivateLicense_Click(object sender, RoutedEventArgs e)
        {
            // De-activation is offered only when the current license type is one of the five
            // listed; any other result shows a message instead.
            List<string> ccks = new List<string>(new string[] { "Deep Designer","Quick Designer", "Student", "Free Trial", "Full Commercial" });
            if (ccks.Contains(program.NewLicense.CheckLicenseThisComputer(true, false, false).Item1))
            {
                WindowTextInput wt = new WindowTextInput("", "Enter below the 32-character key you were given at the time the AnAqSim license(s) were purchased.  Press OK to DeActivate a license on this computer.");
                wt.ShowDialog();
                Mouse.OverrideCursor = Cursors.Wait;
                if (wt.DialogResult == true)
                { program.RunLogAddText(program.NewLicense.DeActivateLicense(wt.TextBox1.Text) + "\n"); }
                else { program.RunLogAddText("License De-activation canceled.\n"); }
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            else
            {
                MessageBox.Show("No valid Anaqsim license found on computer.  DeActivation cancelled", "License Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void menuAboutAnAqSim_Click(object sender, RoutedEventArgs e)
        {
            // Creates the about window; the reference is not kept.
            WindowAbout wa = new WindowAbout();
        }

        /// <summary>
        /// Charts the discharge of one chosen head-specified well over time. Steady models, and
        /// models with no such wells, are refused with a message.
        /// </summary>
        private void menuGraphTransientHSpecWellQ_Click(object sender, RoutedEventArgs e)
        {
            if(Model.It.BCSWellH.Count == 0)
            {
                System.Windows.MessageBox.Show(this, "No head-specified wells to display", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if(Model.It.Steady)
            {
                System.Windows.MessageBox.Show(this, "Model is steady, not transient", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            string[] items = new string[Model.It.BCSWellH.Count];
            for (int i = 0; i < Model.It.BCSWellH.Count; i++)
            { items[i] = Model.It.BCSWellH[i].Label; }

            WindowSelectFromList wslf = new WindowSelectFromList("Select Well", "", items, false, false);
            wslf.ShowDialog();
            // Returning on a false DialogResult stops the chart when the selection dialog is
            // dismissed.
            if (wslf.DialogResult == false) { return; }

            List<ChartSeries> css = new List<ChartSeries>();
            ChartSeries cs = new ChartSeries(wslf.listBoxSelect.SelectedItem.ToString());
            // Each step i adds two points sharing Q(i), at Times[i] and Times[i+1], giving a
            // stepped line. Times therefore needs MaxSolveTimeStep+2 entries. For example, Times
            // {0,1,3} with Q(0)=5 and Q(1)=7 gives (0,5), (1,5), (1,7), (3,7).
            for (int i = 0; i < Model.It.MaxSolveTimeStep + 1; i++)
            {
                cs.XY.Add(new double[] { Model.It.Times[i], Model.It.BCSWellH[wslf.listBoxSelect.SelectedIndex].Well.Q(i) });
                cs.XY.Add(new double[] { Model.It.Times[i + 1], Model.It.BCSWellH[wslf.listBoxSelect.SelectedIndex].Well.Q(i) });
            }
            css.Add(cs);
            WindowChart wc = new WindowChart(css, new string[] { "Time", "Discharge" }, "Transient discharge at head-specified well: " + wslf.listBoxSelect.SelectedItem.ToString());
            if (wc != null)
            { wc.Show(); }
        }
    }

}

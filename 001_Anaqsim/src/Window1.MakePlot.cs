/*
 * Builds the plot for one model level in the VectorDraw document. It first resets the document,
 * either by opening a basemap file or by starting a blank one. Then, for each element the program
 * settings ask for, it adds a named layer, makes it active, defines any symbol blocks the drawing
 * calls need, draws through Model.It, Grid, Pathline or Plot, and locks the layer. Text describing
 * the window, contours and vectors is collected in the plotinfo field as the steps run. justLayout
 * skips contours, pathlines, vectors, calibration, analysis inputs and convergence, and also
 * forces elements to be drawn. justSurface asks for one surface and contours it. The wait cursor
 * stays on for the whole run, and the method finishes by zooming to the window and redrawing.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using IO = System.IO;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;


namespace Anaqsim
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : System.Windows.Window
    {

        // Make plot
        private void MakePlot(int level, bool justLayout, bool justSurface)
        {
            // Wait cursor for the whole plot; it is switched to the arrow only around the surface
            // dialog and again just before the final zoom.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            // The model's plot step is set from plottedStrengthIndex before any of the drawing
            // calls below read the model.
            Model.It.PlotStep = plottedStrengthIndex;

            // Window corners as the plotinfo text reads them: w[0]..w[2] is the x range and
            // w[1]..w[3] the y range. The same array feeds the watermark, both grids, the pathline
            // tables and the final zoom.
            double[] w = program.WindowCoords; // convenience

            setPlotView();
            // Kept in the field so that the contour grid, the calibration and hydrograph filters
            // and the plotinfo text all use the level being plotted.
            plottedLevel = level;

            Grid grid;


            // PlotElements is searched as text, so each option is a keyword test on that one
            // string.
            bool wantDetails = program.PlotElements.Contains("details");
            bool wantControl = program.PlotElements.Contains("control");

            // plotinfo is rebuilt from scratch on every plot, and the later sections only append
            // to it.
            plotinfo =
                    "Plot window coordinates (for contours, vectors):" +
                    "\n  x coordinate range: " + w[0].ToString() +
                            " to " + w[2].ToString() +
                    "\n  y coordinate range: " + w[1].ToString() +
                            " to " + w[3].ToString() +
                    "\n  Plotted model level: " + plottedLevel;
            if (!Model.It.Steady)
            {
                // The time table is read one entry past plottedStrengthIndex, so index 0 shows
                // entry 1.
                plotinfo += "\n  Period, step, time: " + Model.It.PeriodAndStepandTime[plottedStrengthIndex + 1];
            }

            // Symbol sizes scale with the window. For example, a window length of 1000 gives
            // pointsize 5 and halfpointsize 2.5, so well crosses span ±5, control-point crosses
            // ±2.5 and calibration circles have radius 1.25.
            double pointsize   = program.WindowLength/200;
            double halfpointsize   = pointsize/2;
            // doc is read once here and used for all later layer, block, zoom and redraw work.
            vdDocument doc = vdScrollableControl1.BaseControl.ActiveDocument;

            // Basemap; if no file or no such file, plot empty

            if (program.PlotBasemap != "none") { // plot basemap
                // The basemap path is tried first as stored. If that fails, the same file name is
                // tried in the folder of the model input file; e.g. C:\maps\site.dxf with input
                // D:\proj\m.xml retries D:\proj\site.dxf.
                bool opened = vdScrollableControl1.BaseControl.ActiveDocument.Open(program.PlotBasemapFile);
                if (! opened) { // retry using path relative to location of input file
                    string path = IO.Path.GetDirectoryName(program.fileModelInput) + @"\" +
                        IO.Path.GetFileName(program.PlotBasemapFile);
                    opened = vdScrollableControl1.BaseControl.ActiveDocument.Open(path);
                }
                vdScrollableControl1.BaseControl.ActiveDocument.OrthoMode=false;
                if (opened) {
                    bool usegray = program.PlotBasemap == "gray";
                    // Any earlier layer with the basemap name is cleared before a fresh one with
                    // that name is added.
                    ClearLayer("AnAqSim Basemap");
                    vdLayer baselayer = vdScrollableControl1.BaseControl.ActiveDocument.Layers.Add("AnAqSim Basemap");
                    baselayer.SetUnRegisterDocument(vdScrollableControl1.BaseControl.ActiveDocument);
                    baselayer.setDocumentDefaults();
                    if (usegray) {
                        baselayer.PenColor.SystemColor = System.Drawing.Color.Gray;
                    }
                    // Every entity loaded from the basemap file is moved onto the basemap layer.
                    // In gray mode, each pen takes its color from that layer, so the whole map
                    // shows in gray.
                    foreach (vdFigure entity in vdScrollableControl1.BaseControl.ActiveDocument.Model.Entities) {
                        entity.Layer = baselayer;
                        if (usegray) {
                            entity.PenColor.ByLayer = true;
                        }
                    }
                    // At this point the layers are those from the basemap file plus the basemap
                    // layer, and all of them get the LockBasemapLayer setting. Layers added later
                    // set their own lock.
                    foreach (vdLayer layer in vdScrollableControl1.BaseControl.ActiveDocument.Layers) {
                        layer.Lock = LockBasemapLayer;
                    }
                    WaterMark(doc, w);
                }
                else {
                    // On failure the user is told, a blank document is started and the watermark
                    // is still drawn, so the rest of the plot proceeds without a map.
                    MessageBox.Show(this, "Error opening/reading basemap file " +
                                    program.PlotBasemapFile + ". Please check and correct.",
                                    "Basemap file error", MessageBoxButton.OK);
                    vdScrollableControl1.BaseControl.ActiveDocument.New();
                    WaterMark(doc, w);
                 }
                // Runs after either basemap outcome, before any AnAqSim layers are added.
                newvdDoc();
            }
            else if (vdScrollableControl1.BaseControl.ActiveDocument != null) { // plot empty
                // With no basemap, the document is blanked only when one exists; otherwise the
                // current document is left as it is.
                vdScrollableControl1.BaseControl.ActiveDocument.New();
                WaterMark(doc, w);
                newvdDoc();
            
            }

            doc.LineWeightDisplay=true;
            // Label text height also scales with the window; a length of 1000 gives 12.5.
            doc.ActiveTextStyle.Height=program.WindowLength/80;

            // Elements

            if (justLayout  ||  program.PlotElements.Contains("elements")) {
                // Elements are drawn when asked for or whenever the layout-only plot is made.
                vdLayer elementLayer = doc.Layers.Add("AnAqSim Elements");
                elementLayer.PenColor.SystemColor =
                        System.Drawing.Color.LightGreen;
                elementLayer.LineWeight = VdConstLineWeight.VD_LWEIGHT_0_40MM;
                LayerProperties.CheckAndSetLayerProperties(elementLayer);
                doc.ActiveLayer = elementLayer;

                // Well symbol: a plus sign of half-width pointsize centred on the origin, stored
                // as the block "AnAqSim well" before DrawBCs runs. Its lines take their color from
                // the layer in use.
                vdBlock wellblock = new vdBlock();
                wellblock.SetUnRegisterDocument(doc);
                wellblock.setDocumentDefaults();
                vdLine welline1 = new vdLine();
                welline1.SetUnRegisterDocument(doc);
                welline1.setDocumentDefaults();
                welline1.StartPoint = new gPoint(0, -pointsize);
                welline1.EndPoint = new gPoint(0, pointsize);
                welline1.PenColor.ByLayer = true;
                wellblock.Entities.AddItem(welline1);
                vdLine welline2 = new vdLine();
                welline2.SetUnRegisterDocument(doc);
                welline2.setDocumentDefaults();
                welline2.StartPoint = new gPoint(-pointsize, 0);
                welline2.EndPoint = new gPoint(pointsize, 0);
                welline2.PenColor.ByLayer = true;
                wellblock.Entities.AddItem(welline2);
                wellblock.Name = "AnAqSim well";
                doc.Blocks.AddItem(wellblock);

                int lvl;
                // With "all levels" in the element options, 0 is passed to DrawBCs in place of the
                // plotted level.
                if (program.PlotElements.Contains("all levels")) {
                    lvl = 0;
                }
                else {
                    lvl = level;
                }
                Model.It.DrawBCs(vdScrollableControl1, lvl);

                // Unlike the contour and vector layers, this lock follows the LockElementLayer
                // setting, so the elements can be left editable.
                elementLayer.Lock = LockElementLayer;
            }


            // Control points and Details

            if (wantControl  ||  wantDetails) {
                // Control points and details share one layer. Its symbols are a plus sign half the
                // well size ("AnAqSim controlpt") and a circle of radius halfpointsize ("AnAqSim
                // linenode"); both flags go to the one drawing call.
                vdLayer controlLayer = doc.Layers.Add("AnAqSim Control Points and Details");
                controlLayer.PenColor.SystemColor =
                        System.Drawing.Color.MediumSeaGreen;
                LayerProperties.CheckAndSetLayerProperties(controlLayer);
                doc.ActiveLayer = controlLayer;
                vdLine cpline1 = new vdLine();
                cpline1.SetUnRegisterDocument(doc);
                cpline1.setDocumentDefaults();
                cpline1.StartPoint = new gPoint(0, -halfpointsize);
                cpline1.EndPoint = new gPoint(0, halfpointsize);
                cpline1.PenColor.ByLayer = true;
                vdLine cpline2 = new vdLine();
                cpline2.SetUnRegisterDocument(doc);
                cpline2.setDocumentDefaults();
                cpline2.StartPoint = new gPoint(-halfpointsize, 0);
                cpline2.EndPoint = new gPoint(halfpointsize, 0);
                cpline2.PenColor.ByLayer = true;
                vdBlock cpblock = doc.Blocks.Add("AnAqSim controlpt");
                cpblock.Entities.AddItem(cpline1);
                cpblock.Entities.AddItem(cpline2);
                cpblock.Update();
                vdCircle dpcircle = new vdCircle();
                dpcircle.SetUnRegisterDocument(doc);
                dpcircle.setDocumentDefaults();
                dpcircle.Radius = halfpointsize;
                dpcircle.PenColor.ByLayer = true;
                doc.Blocks.Add("AnAqSim linenode").Entities.AddItem(dpcircle);

                Model.It.DrawControlPointsDetails(vdScrollableControl1, level, wantDetails, wantControl);

                // This layer is always locked after drawing, whatever the other lock settings.
                controlLayer.Lock = true;
            }

            // SVAS Polygons

            if (program.PlotSVASPolygons) {
                vdLayer SVASLayer = doc.Layers.Add("AnAqSim SVAS Polygons");
                SVASLayer.PenColor.SystemColor =
                        System.Drawing.Color.Aqua;
                SVASLayer.LineWeight = VdConstLineWeight.VD_LWEIGHT_0_40MM;
                LayerProperties.CheckAndSetLayerProperties(SVASLayer);
                doc.ActiveLayer = SVASLayer;
                Model.It.DrawSVASPolygons(vdScrollableControl1);
                // SVAS polygons follow the element lock setting, like the element layer.
                SVASLayer.Lock = LockElementLayer;
            }

            // SVAS data points

            int surfaceindex=0;

            if (justSurface) {
                // The arrow cursor is shown while the modal surface list is open, and the wait
                // cursor comes back after it closes.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;

                WindowSelectFromList win = new WindowSelectFromList("Select Surface", "", Model.It.SurfaceList,false,false);
                win.ShowDialog();

                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // Cancelling the surface dialog draws the model layout instead, as the layout
                // plot does, so the plot is finished, zoomed and redrawn with the arrow cursor.
                if (win.DialogResult == false) {
                    MakePlot(level, true, false);
                    return;
                }

                // The list position is used directly as an index into SVASSurfaces here and is
                // also passed to the contour grid below.
                surfaceindex = win.listBoxSelect.SelectedIndex;


                vdLayer SVASLayer = doc.Layers.Add("AnAqSim SVAS Surface Data Points");
                SVASLayer.PenColor.SystemColor =
                        System.Drawing.Color.DarkBlue;
                SVASLayer.LineWeight = VdConstLineWeight.VD_LWEIGHT_0_40MM;
                LayerProperties.CheckAndSetLayerProperties(SVASLayer);
                doc.ActiveLayer = SVASLayer;

                // Surface data point symbol: a circle of radius pointsize at the origin,
                // registered as the block "AnAqSim Surface Data Point".
                vdCircle svasdatacircle = new vdCircle();
                svasdatacircle.SetUnRegisterDocument(doc);
                svasdatacircle.setDocumentDefaults();
                svasdatacircle.Center.x = 0;
                svasdatacircle.Center.y = 0;
                svasdatacircle.Radius = pointsize;
                svasdatacircle.PenColor.ByLayer = true;
                vdBlock svasdatablock = new vdBlock();
                svasdatablock.SetUnRegisterDocument(doc);
                svasdatablock.setDocumentDefaults();
                svasdatablock.Entities.AddItem(svasdatacircle);
                svasdatablock.Name = "AnAqSim Surface Data Point";
                doc.Blocks.AddItem(svasdatablock);

                Model.It.SVASSurfaces[surfaceindex].DrawDataPoints(vdScrollableControl1);
            }

            // Contours

            if (((!justLayout && !justSurface && program.PlotContours)) ||
                        justSurface) {

                string cs;
                // A surface plot always contours the SVAS condition surface for the chosen surface
                // index, ignoring the ContourSurface setting.
                if (justSurface) {
                    cs = "SVAS top/bottom condition";
                }
                else {
                    cs = program.ContourSurface;
                }
                grid = new Grid(w, program.NContourPoints, cs, plottedLevel,surfaceindex);
                // Contour layers, drawing and contour text are produced only when SubtractGrid
                // returns true. When it returns false, nothing from this section appears in the
                // plot or in plotinfo.
                if (grid.SubtractGrid(program.ContourSubtract)) {
                    string subracted = "";
                    if (program.ContourSubtract != "no") {
                        subracted = " (subtracted saved grid)";
                    }
                    // Two blue layers are made, a normal one and a heavy one at 0.60 mm, and both
                    // are locked once DrawContours has finished.
                    vdLayer contourLayer = doc.Layers.Add("AnAqSim Contours");
                    contourLayer.PenColor.SystemColor =
                        System.Drawing.Color.Blue;
                    LayerProperties.CheckAndSetLayerProperties(contourLayer);
                       vdLayer contourLayerHeavy = doc.Layers.Add("AnAqSim Contours-Heavy");
                    contourLayerHeavy.PenColor.SystemColor =
                       System.Drawing.Color.Blue;
                    contourLayerHeavy.LineWeight = VdConstLineWeight.VD_LWEIGHT_0_60MM;
                    LayerProperties.CheckAndSetLayerProperties(contourLayerHeavy);

                    double contourIncrement = program.ContourIncrement;
                      grid.DrawContours(vdScrollableControl1, contourIncrement,
                          program.ContourMinimum, program.ContourMaximum);
                    contourLayer.Lock = true;
                    contourLayerHeavy.Lock = true;
                    // The reported bounds and increment come from the grid after drawing, not from
                    // the program settings. Invariant culture keeps "." as the decimal sign
                    // whatever the user's locale.
                    plotinfo +=
                        "\n\nContour information:" +
                        "\n  Surface contoured: " + cs + subracted +
                        "\n  Minimum data value = " +
                                    grid.MinValue.ToString(CultureInfo.InvariantCulture) +
                        "\n  Maximum data value = " +
                                    grid.MaxValue.ToString(CultureInfo.InvariantCulture) +
                        "\n  Minimum contour level = " +
                                    grid.MinContour.ToString(CultureInfo.InvariantCulture) +
                        "\n  Maximum contour level = " +
                                    grid.MaxContour.ToString(CultureInfo.InvariantCulture) +
                        "\n  Contour increment = " +
                                    grid.ActualIncrement.ToString(CultureInfo.InvariantCulture);


                    if (! Model.It.Steady) {
                        plotinfo += "\n  Transient period, step, time: " + Model.It.PeriodAndStepandTime[plottedStrengthIndex + 1];
                    }
                }
            }

            // Pathlines

            if (!justLayout &&
                        !justSurface &&
                        program.PlotPathlines) {
                // Any blank Start_time, Freeze_transient or Capture_constrain in row 0 of the
                // pathline settings is written back as 0.0 or false before Pathline.Settings reads
                // the table. This code expects that row to exist.
                if (program.dtPathlineSettings.Rows[0].ItemArray[program.dtPathlineSettings.Columns.IndexOf("Start_time")] == DBNull.Value) {
                    program.SetDataItem(program.dtPathlineSettings, 0, program.dtPathlineSettings.Columns.IndexOf("Start_time"), "0.0");
                }
                if (program.dtPathlineSettings.Rows[0].ItemArray[program.dtPathlineSettings.Columns.IndexOf("Freeze_transient")] == DBNull.Value) {
                    program.SetDataItem(program.dtPathlineSettings, 0, program.dtPathlineSettings.Columns.IndexOf("Freeze_transient"), false);
                }
                if (program.dtPathlineSettings.Rows[0].ItemArray[program.dtPathlineSettings.Columns.IndexOf("Capture_constrain")] == DBNull.Value) {
                    program.SetDataItem(program.dtPathlineSettings, 0, program.dtPathlineSettings.Columns.IndexOf("Capture_constrain"), false);
                }
                // Order matters: the settings are loaded first, then the start tables are clipped
                // to the window, then the plot settings get the document, and only then are the
                // lines drawn.
                Pathline.Settings(program.dtPathlineSettings,program.WindowLength);
                Pathline.LoadPathlineTables(program.dtSinglePathlines, program.dtLinePathlines, program.dtAreaPathlines, program.dtCirclePathlines, program.dtWellPathlines, 
                                                        w, program.PlotAreaPathlinePolygons, false);
                Plot.PathlineSettings(program.WindowLength, ref doc);
                Plot.PathlinesDraw(vdScrollableControl1);

            }

            // Vectors

            if ((!justLayout && !justSurface &&
                        program.PlotVectors)) {

                // grid is reused for vectors with surface index 0, so any contour grid from above
                // is replaced here.
                grid = new Grid(w, program.NVectorPoints,
                        program.VectorType, plottedLevel,0);
                vdLayer vectorLayer = doc.Layers.Add("AnAqSim Vectors");
                vectorLayer.PenColor.SystemColor =
                        System.Drawing.Color.Red;
                LayerProperties.CheckAndSetLayerProperties(vectorLayer);
                doc.ActiveLayer = vectorLayer;
                grid.DrawVectors(vdScrollableControl1, program.VectorScale);
                plotinfo +=
                        "\n\nVector information:" +
                        "\n  Vector function: " + program.VectorType +
                        "\n  Maximum vector magnitude = " +
                                    grid.MaxValue.ToString(CultureInfo.InvariantCulture) +
                        "\n  Minimum vector magnitude = " +
                                    grid.MinValue.ToString(CultureInfo.InvariantCulture);

                vectorLayer.Lock = true;
            }

            // Calibration

            if (!justLayout &&
                      !justSurface &&
                      program.PlotCalibration &&
                      program.LoadCalibrationInput()) {

                vdLayer calibrationLayer = doc.Layers.Add("AnAqSim Calibration");
                doc.ActiveLayer = calibrationLayer;
                // Calibration point symbol: a black circle of radius halfpointsize/2, e.g. 1.25
                // for a window length of 1000. Its color is fixed rather than taken from the
                // layer.
                vdCircle calline1 = new vdCircle();
                calline1.SetUnRegisterDocument(doc);
                calline1.setDocumentDefaults();
                calline1.Radius = halfpointsize*.5;
                calline1.PenColor.SystemColor = System.Drawing.Color.Black;
                vdBlock calpt = doc.Blocks.Add("AnAqSim calibrationpt");
                calpt.Entities.AddItem(calline1);
                // Velocity arrow of unit length along +x: the shaft runs from -0.5 to 0.5, and two
                // head strokes go from (0.2, ±0.05) to the tip at (0.5, 0). It is purple for
                // modeled values, with a green copy for observed values.
                vdLine velocityline1 = new vdLine();
                velocityline1.SetUnRegisterDocument(doc);
                velocityline1.setDocumentDefaults();
                velocityline1.StartPoint = new gPoint(-.5, 0);
                velocityline1.EndPoint = new gPoint(.5, 0);
                velocityline1.PenColor.SystemColor = System.Drawing.Color.Purple;
                vdLine velocityline2 = new vdLine();
                velocityline2.SetUnRegisterDocument(doc);
                velocityline2.setDocumentDefaults();
                velocityline2.StartPoint = new gPoint(.2, .05);
                velocityline2.EndPoint = new gPoint(.5, 0);
                velocityline2.PenColor.SystemColor = System.Drawing.Color.Purple;
                vdLine velocityline3 = new vdLine();
                velocityline3.SetUnRegisterDocument(doc);
                velocityline3.setDocumentDefaults();
                velocityline3.StartPoint = new gPoint(.2, -.05);
                velocityline3.EndPoint = new gPoint(.5, 0);
                velocityline3.PenColor.SystemColor = System.Drawing.Color.Purple;
                vdBlock velocityvector = doc.Blocks.Add("AnAqSim modeled velocity vector");
                velocityvector.Entities.AddItem(velocityline1);
                velocityvector.Entities.AddItem(velocityline2);
                velocityvector.Entities.AddItem(velocityline3);

                vdLine obsvelocityline1 = new vdLine();
                obsvelocityline1.SetUnRegisterDocument(doc);
                obsvelocityline1.setDocumentDefaults();
                obsvelocityline1.StartPoint = new gPoint(-.5, 0);
                obsvelocityline1.EndPoint = new gPoint(.5, 0);
                obsvelocityline1.PenColor.SystemColor = System.Drawing.Color.Green;
                vdLine obsvelocityline2 = new vdLine();
                obsvelocityline2.SetUnRegisterDocument(doc);
                obsvelocityline2.setDocumentDefaults();
                obsvelocityline2.StartPoint = new gPoint(.2, .05);
                obsvelocityline2.EndPoint = new gPoint(.5, 0);
                obsvelocityline2.PenColor.SystemColor = System.Drawing.Color.Green;
                vdLine obsvelocityline3 = new vdLine();
                obsvelocityline3.SetUnRegisterDocument(doc);
                obsvelocityline3.setDocumentDefaults();
                obsvelocityline3.StartPoint = new gPoint(.2, -.05);
                obsvelocityline3.EndPoint = new gPoint(.5, 0);
                obsvelocityline3.PenColor.SystemColor = System.Drawing.Color.Green;
                vdBlock obsvelocityvector = doc.Blocks.Add("AnAqSim observed velocity vector");
                obsvelocityvector.Entities.AddItem(obsvelocityline1);
                obsvelocityvector.Entities.AddItem(obsvelocityline2);
                obsvelocityvector.Entities.AddItem(obsvelocityline3);

                // For each calibration row marked Show, every head point is checked. A point is
                // drawn only when its level, label and time all match, and the times are compared
                // as exact doubles after invariant parsing.
                foreach (DataRow row in program.dtCalibrateHeads.Rows) {
                    if (Convert.ToBoolean(row.ItemArray[program.dtCalibrateHeads.Columns.IndexOf("Show")])) {
                        foreach (HeadCalibrationPoint calpoint in Model.It.HeadCalibrationPts) {
                            if (plottedLevel == calpoint.Sp.Domain.Level &&
                                    Convert.ToString(row.ItemArray[program.dtCalibrateHeads.Columns.IndexOf("Label")]) == calpoint.Label &&
                                    Convert.ToDouble(row.ItemArray[program.dtCalibrateHeads.Columns.IndexOf("Time")], CultureInfo.InvariantCulture) == calpoint.Time) {
                                calpoint.ResidualText(vdScrollableControl1, halfpointsize);
                            }
                        }
                    }
                }
                foreach (DataRow row in program.dtCalibrateVelocities.Rows) {
                    if (Convert.ToBoolean(row.ItemArray[program.dtCalibrateVelocities.Columns.IndexOf("Show")])) {
                        foreach (VelocityCalibrationPoint calpoint in Model.It.VelocityCalibrationPts) {
                            if (plottedLevel == calpoint.Sp.Domain.Level &&
                                    Convert.ToString(row.ItemArray[program.dtCalibrateVelocities.Columns.IndexOf("Label")]) == calpoint.Label &&
                                    Convert.ToDouble(row.ItemArray[program.dtCalibrateVelocities.Columns.IndexOf("Time")], CultureInfo.InvariantCulture) == calpoint.Time) {
                                // Velocity symbols get a size of WindowLength/30, e.g. 33.3 for a
                                // window length of 1000.
                                calpoint.VelocitySymbolAndText(vdScrollableControl1, program.WindowLength/30);
                            }
                        }
                    }
                }
                calibrationLayer.Lock = true;
            }

            // Analysis Inputs

            if (!justLayout &&
                      !justSurface &&
                      program.PlotAnalysisInput) {

                // This layer is left unlocked and is not passed through
                // CheckAndSetLayerProperties, unlike most of the others.
                vdLayer DataLayer = doc.Layers.Add("AnAqSim Analysis Inputs");
                DataLayer.PenColor.ByLayer = true;
                DataLayer.PenColor.SystemColor = System.Drawing.Color.Purple;
                doc.ActiveLayer = DataLayer;
                DataLayer.Lock = false;
                // itemname is updated before each stage so that the catch message names the item
                // being drawn. The first exception shows one message box and skips every later
                // item in this section.
                string itemname = "hydrograph point.";
                try {
                    vdCircle calline1 = new vdCircle();
                    calline1.SetUnRegisterDocument(doc);
                    calline1.setDocumentDefaults();
                    calline1.Radius = halfpointsize * .5;
                    calline1.PenColor.SystemColor = System.Drawing.Color.Purple;
                    doc.Blocks.Add("AnAqSim Hydrograph Point").Entities.AddItem(calline1);

                    // Hydrograph points are matched on level and label only; there is no time test
                    // as there is for calibration points.
                    foreach (DataRow row in program.dtHydrographs.Rows) {
                        if (Convert.ToBoolean(row.ItemArray[program.dtHydrographs.Columns.IndexOf("Show")])) {
                            foreach (HydrographPoint hydropoint in Model.It.HydrographPts) {
                                if (plottedLevel == hydropoint.Sp.Domain.Level &&
                                        Convert.ToString(row.ItemArray[program.dtHydrographs.Columns.IndexOf("Label")]) == hydropoint.Label) {
                                    hydropoint.PlotPoint(vdScrollableControl1, halfpointsize);
                                }
                            }
                        }
                    }
                    itemname = "line for Transient Line Condition.";
                    foreach (LineConditionsTransient linecond in Model.It.LineCondTrans) {
                        if (plottedLevel == linecond.Level) {
                                linecond.PlotLine(vdScrollableControl1);
                        }
                    }
                    itemname = "line for Graph Conditions Along a Line.";
                    if (WindowLineCheck.Coords != "") {
                        // The coordinates are split into at most four parts read as x1, y1, x2,
                        // y2; e.g. "10,20,30,40" gives a line from (10,20) to (30,40). The line
                        // goes into the active layout's entities.
                        string[] str = WindowLineCheck.Coords.Split(Constant.CommaNewline, 4, StringSplitOptions.RemoveEmptyEntries);
                        gPoint p1 = new gPoint(Convert.ToDouble(str[0], CultureInfo.InvariantCulture), Convert.ToDouble(str[1], CultureInfo.InvariantCulture));
                        gPoint p2 = new gPoint(Convert.ToDouble(str[2], CultureInfo.InvariantCulture), Convert.ToDouble(str[3], CultureInfo.InvariantCulture));
                        vdPolyline polyline = new vdPolyline();
                        polyline.AppendVertex(new Vertex(p1));
                        polyline.AppendVertex(new Vertex(p2));
                        polyline.SetUnRegisterDocument(doc);
                        polyline.setDocumentDefaults();
                        polyline.PenColor.ByLayer = true;
                        polyline.ToolTip = "Graph Conditions Along a Line Location";
                        doc.ActiveLayOut.Entities.AddItem(polyline);
                    }
                    itemname = "vertical leakage polygon.";
                    DrawLeakagePolygonAreas(vdScrollableControl1);
                }
                catch {
                    MessageBox.Show("Error drawing " + itemname, "Error Plotting Analysis Inputs", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

            // Convergence data

            if (!justLayout &&
                      !justSurface &&
                      program.PlotConvergence) {

                // Three layers, green, orange and red, are created and locked before
                // Plot.DrawConvergenceData runs.
                vdLayer convergeGoodLayer = doc.Layers.Add("AnAqSim Convergence Good");
                vdLayer convergePoorLayer = doc.Layers.Add("AnAqSim Convergence Poor");
                vdLayer convergeVeryPoorLayer = doc.Layers.Add("AnAqSim Convergence Very Poor");
                 convergeGoodLayer.PenColor.ByLayer = true;
                 convergePoorLayer.PenColor.ByLayer = true;
                 convergeVeryPoorLayer.PenColor.ByLayer = true;
                convergeGoodLayer.PenColor.SystemColor = System.Drawing.Color.Green;
                convergePoorLayer.PenColor.SystemColor = System.Drawing.Color.Orange;
                convergeVeryPoorLayer.PenColor.SystemColor = System.Drawing.Color.Red;
                LayerProperties.CheckAndSetLayerProperties(convergeGoodLayer);
                LayerProperties.CheckAndSetLayerProperties(convergePoorLayer);
                LayerProperties.CheckAndSetLayerProperties(convergeVeryPoorLayer);
                 convergeGoodLayer.Lock = true;
                 convergePoorLayer.Lock = true;
                 convergeVeryPoorLayer.Lock = true;

                // When no convergence data is held yet, the check inputs are loaded and the check
                // is run to produce it. The drawing call runs even when loading fails.
                if (Model.It.Convergence_Data.Count == 0) {
                    bool result = program.LoadCheckInfo();
                    if (result) {
                        Model.It.Check(program, true, true, true, null);
                    }
                }
                Plot.DrawConvergenceData(vdScrollableControl1, program.WindowLength);


            }
            // Annotation
            vdLayer annotationLayer = doc.Layers.Add("AnAqSim Annotation");
            // The annotation layer is always created and locked, and it becomes the active layer
            // when the plot ends.
            annotationLayer.PenColor.SystemColor = System.Drawing.Color.Black;
            annotationLayer.PenColor.ByLayer = true;
            LayerProperties.CheckAndSetLayerProperties(annotationLayer);
            annotationLayer.Lock = true;

            // Digitize

            vdLayer digitizeLayer = doc.Layers.Add("AnAqSim Digitized Data");
            digitizeLayer.PenColor.SystemColor =
                System.Drawing.Color.Yellow;
            LayerProperties.CheckAndSetLayerProperties(digitizeLayer);
            // The digitized-data layer is always created, and its lock follows LockDigitizeLayer.
            digitizeLayer.Lock = LockDigitizeLayer;

            doc.ActiveLayer =
                   doc.Layers.FindName("AnAqSim Annotation");
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            // When the first cell of the plot options is empty, the window corners are used as
            // they are. Otherwise they are first passed through World2ViewMatrix before zooming.
            if (Convert.ToString(program.dtWhatToPlot.Rows[0].ItemArray[0]) == "") {
                doc.ZoomWindow(new gPoint(w[0], w[1]), new gPoint(w[2], w[3]));
            }
            else {
                var p1 = doc.World2ViewMatrix.Transform(new gPoint(w[0], w[1]));
                var p2 = doc.World2ViewMatrix.Transform(new gPoint(w[2], w[3]));
                doc.ZoomWindow(p1, p2);
            }
            // An empty delegate is invoked at Background priority, which blocks until the
            // dispatcher has handled its higher-priority queued work. Only then is the final
            // redraw made.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { return; }));
            doc.Redraw(false);
        }
    }
}

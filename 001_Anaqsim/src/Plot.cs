/*
 * Builds and places VectorDraw graphics for model results, scaled to the window length.
 * PathlineSettings creates red, locked layers and three named marker blocks: an arrow chevron, a
 * termination circle and a start circle. PathlinesDraw later finds those blocks by name and
 * inserts them along each stored pathline. It reads the static polygon lists and pathline archives
 * kept on Pathline and gives each archive label its own start-points layer and its own pathline
 * layer. BCDrawControlPoint inserts one named control-point block. DrawConvergenceData plots one
 * circle per convergence record, sorted onto three layers by residual and sized relative to the
 * largest residual.
 */
using System;
using System.Collections.Generic;

namespace Anaqsim
{
    class Plot
    {
        /// <summary>
        /// Must run before PathlinesDraw, whose inserts look up these three blocks by their exact
        /// names. Marker size follows windowlength: for windowlength 6000, A is 20 and B is 30, so
        /// each arrow arm is about 28 units long and both circles have radius 30.
        /// </summary>
        public static void PathlineSettings(double windowlength, ref VectorDraw.Professional.vdObjects.vdDocument doc)
        {
            double A = windowlength / 300.0;
            double B = windowlength / 200.0;

            // This layer is made active before the arrow and termination shapes are built. The
            // start-points layer only becomes active after both of those blocks are filled.
            VectorDraw.Professional.vdPrimaries.vdLayer pathlineAA = doc.Layers.Add("AnAqSim Pathlines: All Arrows And Terminations");
            doc.ActiveLayer = pathlineAA;
            pathlineAA.PenColor.ByLayer = true;
            pathlineAA.PenColor.SystemColor = System.Drawing.Color.Red;
            pathlineAA.Lock = true;
            LayerProperties.CheckAndSetLayerProperties(pathlineAA);

            //Draw pointer (start to end)
            VectorDraw.Professional.vdFigures.vdLine line = new VectorDraw.Professional.vdFigures.vdLine();
            line.SetUnRegisterDocument(doc);
            line.setDocumentDefaults();
            // The two lines form a chevron whose tip is at the block origin and whose arms open
            // toward negative x. An unrotated insert therefore points along +x, and an insert's
            // Rotation turns that direction.
            line.StartPoint = new VectorDraw.Geometry.gPoint(-A, A, 0);
            line.EndPoint = new VectorDraw.Geometry.gPoint(0, 0, 0);
            VectorDraw.Professional.vdFigures.vdLine line2 = new VectorDraw.Professional.vdFigures.vdLine();
            line2.SetUnRegisterDocument(doc);
            line2.setDocumentDefaults();
            line2.StartPoint = new VectorDraw.Geometry.gPoint(-A, -A, 0);
            line2.EndPoint = line.EndPoint;
            //attach both lines to my block
            VectorDraw.Professional.vdPrimaries.vdBlock lineArrowBlock = doc.Blocks.Add("AnAqSim pathlineMarker");
            lineArrowBlock.Entities.AddItem(line);
            lineArrowBlock.Entities.AddItem(line2);

            //Draw little circle
            VectorDraw.Professional.vdFigures.vdCircle circle = new VectorDraw.Professional.vdFigures.vdCircle();
            circle.SetUnRegisterDocument(doc);
            circle.setDocumentDefaults();
            // The termination circle's radius B is 1.5 times the chevron offset A, so it stays
            // proportional to the arrows at any window length.
            circle.Radius = B;
            circle.Center = new VectorDraw.Geometry.gPoint(0, 0, 0);
            VectorDraw.Professional.vdPrimaries.vdBlock terminateBlock = doc.Blocks.Add("AnAqSim pathlineTermination");
            terminateBlock.Entities.AddItem(circle);

            VectorDraw.Professional.vdPrimaries.vdLayer pathlineS = doc.Layers.Add("AnAqSim Pathlines: All Start Points");
            pathlineS.PenColor.ByLayer = true;
            pathlineS.PenColor.SystemColor = System.Drawing.Color.Red;
            doc.ActiveLayer = pathlineS;
            pathlineS.Lock = true;
            LayerProperties.CheckAndSetLayerProperties(pathlineS);

            // The start circle is the same size as the termination circle but lives in its own
            // block, so start and end markers can be found and restyled separately.
            VectorDraw.Professional.vdFigures.vdCircle Scircle = new VectorDraw.Professional.vdFigures.vdCircle();
            Scircle.SetUnRegisterDocument(doc);
            Scircle.setDocumentDefaults();
            Scircle.Radius = B;
            Scircle.Center = new VectorDraw.Geometry.gPoint(0, 0, 0);
            VectorDraw.Professional.vdPrimaries.vdBlock startBlock = doc.Blocks.Add("AnAqSim pathlineStart");
            startBlock.Entities.AddItem(Scircle);
        }

        /// <summary>
        /// Adds every area polygon, then every pathline archive, to the active layout. areaxpoly,
        /// areaypoly and arealabel are read as parallel lists indexed by i, and each polygon's y
        /// array is read over the length of its x array.
        /// </summary>
        public static void PathlinesDraw(vdScrollableControl.vdScrollableControl vd)
        {
            // Draw all the area pathline polygon
            for (int i = 0; i < Pathline.areaxpoly.Count; i++)
            {
                // Layers.Add is called on every pass with the same name, and the same color and
                // active layer are set each time before the polygon is built.
                VectorDraw.Professional.vdPrimaries.vdLayer pathlineAA = vd.BaseControl.ActiveDocument.Layers.Add("AnAqSim Area Pathline Polygons");
                pathlineAA.PenColor.SystemColor = System.Drawing.Color.Red;
                LayerProperties.CheckAndSetLayerProperties(pathlineAA);
                vd.BaseControl.ActiveDocument.ActiveLayer = pathlineAA;
                VectorDraw.Professional.vdFigures.vdPolyline mypolyline = new VectorDraw.Professional.vdFigures.vdPolyline();
                mypolyline.SetUnRegisterDocument(vd.BaseControl.ActiveDocument);
                mypolyline.setDocumentDefaults();

                for (int j = 0; j < Pathline.areaxpoly[i].Length; j++)
                {
                    if (!mypolyline.AppendVertex(new VectorDraw.Geometry.Vertex(Pathline.areaxpoly[i][j], Pathline.areaypoly[i][j], 0)))
                    {
                        // A failed AppendVertex ends this polygon's vertices; the polygons and
                        // pathline archives after it are still drawn.
                        break;
                    }
                }
                mypolyline.PenColor.ByLayer = true;
                mypolyline.ToolTip = "Area Pathline Polygon: " + Pathline.arealabel[i];
                vd.BaseControl.ActiveDocument.ActiveLayOut.Entities.AddItem(mypolyline);
            }

            // Drawing each pathline archive
            foreach (var archive in Pathline.pathlineArchives)
            {
                // Each archive's start, termination and arrow inserts are built and positioned
                // first. They are only attached to the document, given defaults and assigned
                // blocks further down, once this archive's layers exist.
                VectorDraw.Professional.vdFigures.vdInsert start;
                VectorDraw.Professional.vdFigures.vdInsert termination = null;
                VectorDraw.Professional.vdFigures.vdPolyline path = new VectorDraw.Professional.vdFigures.vdPolyline();
                List<VectorDraw.Professional.vdFigures.vdInsert> arrows = new List<VectorDraw.Professional.vdFigures.vdInsert>();

                //Defining vdInserts
                start = new VectorDraw.Professional.vdFigures.vdInsert();
                start.InsertionPoint = new VectorDraw.Geometry.gPoint(archive.StartPoint.Item1, archive.StartPoint.Item2, archive.StartPoint.Item3);
                start.ToolTip = archive.StartPoint.Item4;
                // A null TerminatePoint leaves termination null, so that pathline gets no
                // termination marker.
                if (archive.TerminatePoint != null)
                {
                    termination = new VectorDraw.Professional.vdFigures.vdInsert();
                    termination.InsertionPoint = new VectorDraw.Geometry.gPoint(archive.TerminatePoint.Item1, archive.TerminatePoint.Item2, archive.TerminatePoint.Item3);
                    termination.ToolTip = archive.TerminatePoint.Item4;
                }

                foreach (var item in archive.PathLine)
                {
                    double X = item.Item1;
                    double Y = item.Item2;
                    double Z = item.Item3;

                    // Vertices are appended in archive order. Unlike the polygon loop, the result
                    // of AppendVertex is not checked, so every later point is still tried.
                    path.AppendVertex(new VectorDraw.Geometry.Vertex(X, Y, Z));
                }

                foreach (var item in archive.VertexArrowLocations)
                {
                    double X = item.Item1;
                    double Y = item.Item2;
                    double Z = item.Item3;
                    // Angle becomes the insert Rotation, turning the chevron block, which points
                    // along +x when unrotated.
                    double Angle = item.Item4;
                    string message = item.Item5;

                    VectorDraw.Professional.vdFigures.vdInsert arrow = new VectorDraw.Professional.vdFigures.vdInsert();
                    arrow.InsertionPoint = new VectorDraw.Geometry.gPoint(X, Y, Z);
                    arrow.Rotation = Angle;
                    arrow.ToolTip = message;
                    arrows.Add(arrow);
                }

                // Each label gets two layers. The locked pathline layer holds the path, arrows and
                // termination, and the start-points layer holds only the start insert. Archives
                // that share a label share both layers.
                VectorDraw.Professional.vdPrimaries.vdLayer allpathline = vd.BaseControl.ActiveDocument.Layers.Add("AnAqSim Pathlines: " + archive.PathlineLabel);
                allpathline.PenColor.SystemColor = System.Drawing.Color.Red;
                LayerProperties.CheckAndSetLayerProperties(allpathline);
                allpathline.Lock = true;

                VectorDraw.Professional.vdPrimaries.vdLayer pathlineS = vd.BaseControl.ActiveDocument.Layers.Add("AnAqSim Pathline Start Points: " + archive.PathlineLabel);
                pathlineS.PenColor.SystemColor = System.Drawing.Color.Red;
                LayerProperties.CheckAndSetLayerProperties(pathlineS);
                // The active layer is switched to the start-points layer so the start insert below
                // is created while that layer is current.
                vd.BaseControl.ActiveDocument.ActiveLayer = vd.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Pathline Start Points: " + archive.PathlineLabel);

                // Drawing pathline start point
                start.SetUnRegisterDocument(vd.BaseControl.ActiveDocument);
                start.setDocumentDefaults();
                start.Block = vd.BaseControl.ActiveDocument.Blocks.FindName("AnAqSim pathlineStart");
                start.PenColor.ByLayer = true;
                vd.BaseControl.ActiveDocument.ActiveLayOut.Entities.AddItem(start);

                // The active layer switches back to the pathline layer before the path, arrows and
                // termination marker are attached.
                vd.BaseControl.ActiveDocument.ActiveLayer = vd.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Pathlines: " + archive.PathlineLabel);
                // Drawing path line string
                path.SetUnRegisterDocument(vd.BaseControl.ActiveDocument);
                path.setDocumentDefaults();
                path.PenColor.ByLayer = true;
                vd.BaseControl.ActiveDocument.ActiveLayOut.Entities.AddItem(path);

                // Drawing vertex Arrows
                foreach (var item in arrows)
                {
                    item.SetUnRegisterDocument(vd.BaseControl.ActiveDocument);
                    item.setDocumentDefaults();
                    // Every arrow uses the chevron block from PathlineSettings. Its direction
                    // comes only from the Rotation set while building the arrows list.
                    item.Block = vd.BaseControl.ActiveDocument.Blocks.FindName("AnAqSim pathlineMarker");
                    item.PenColor.ByLayer = true;
                    vd.BaseControl.ActiveDocument.ActiveLayOut.Entities.AddItem(item);
                }

                // Drawing termination marker
                if (termination != null)
                {
                    termination.SetUnRegisterDocument(vd.BaseControl.ActiveDocument);
                    termination.setDocumentDefaults();
                    termination.Block = vd.BaseControl.ActiveDocument.Blocks.FindName("AnAqSim pathlineTermination");
                    termination.PenColor.ByLayer = true;

                    vd.BaseControl.ActiveDocument.ActiveLayOut.Entities.AddItem(termination);
                }
            }
        }

        /// <summary>
        /// Places the "AnAqSim controlpt" block at (sp.X, sp.Y), turned by rotation, without
        /// changing the active layer. Any exception during the lookup or add is caught here and
        /// reported in a message box rather than rethrown.
        /// </summary>
        public void BCDrawControlPoint(vdScrollableControl.vdScrollableControl vd, Spot sp, double rotation)
        {
            try
            {
                VectorDraw.Professional.vdFigures.vdInsert insert = new VectorDraw.Professional.vdFigures.vdInsert();
                insert.SetUnRegisterDocument(vd.BaseControl.ActiveDocument);
                insert.setDocumentDefaults();
                insert.Block = vd.BaseControl.ActiveDocument.Blocks.FindName("AnAqSim controlpt");
                VectorDraw.Geometry.gPoint ip = new VectorDraw.Geometry.gPoint(sp.X, sp.Y);
                insert.InsertionPoint = ip;
                insert.Rotation = rotation;

                vd.BaseControl.ActiveDocument.ActiveLayOut.Entities.AddItem(insert);
            }
            catch
            {
                // Invariant culture makes the coordinates print with a period as the decimal
                // separator, whatever the user's locale.
                System.Windows.Forms.MessageBox.Show("Error drawing control point at (" + sp.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + sp.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")");
            }
        }

        /// <summary>
        /// Reads Model.It.Convergence_Data as (x, y, residual, tooltip) records in two passes:
        /// first to find the largest residual, then to draw one circle per record. The three
        /// convergence layers are looked up by name and are expected to exist already.
        /// </summary>
        public static void DrawConvergenceData(vdScrollableControl.vdScrollableControl vd, double windowLength)
        {
            var doc = vd.BaseControl.ActiveDocument;

            // Starting at 0 means negative residuals never raise the maximum, and an empty list
            // draws nothing.
            double maxResidual = 0;
            foreach (var item in Model.It.Convergence_Data)
            {
                maxResidual = Math.Max(maxResidual, item.Item3);
            }
            // The largest residual gets a radius of windowLength / 100; for example, with
            // windowLength 5000 and a largest residual of 2500, mult is 0.0008 and that circle's
            // radius is 2. When every residual is 0, mult is 0 and every circle gets the floor
            // radius of the converged points.
            double mult = maxResidual > 0 ? windowLength / (100.0 * maxResidual) : 0;
            // Records are classed by residual: below 1 is Good, 1 up to just under 1000 is Poor,
            // and 1000 or more is Very Poor. Negative residuals therefore fall into Good.
            foreach (var item in Model.It.Convergence_Data)
            {
                //COMPLETELY CONVERGED
                if (item.Item3 < 1)
                {
                    vd.BaseControl.ActiveDocument.ActiveLayer = vd.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Convergence Good");
                    VectorDraw.Professional.vdFigures.vdCircle circle = new VectorDraw.Professional.vdFigures.vdCircle();
                    circle.SetUnRegisterDocument(doc);
                    circle.setDocumentDefaults();
                    // The circle's existing Center point is updated in place rather than replaced.
                    circle.Center.x = item.Item1;
                    circle.Center.y = item.Item2;
                    // Only converged points get a minimum radius of windowLength / 1000. With
                    // windowLength 1000 and a largest residual of 4000, mult is 0.0025, so a
                    // residual of 0.5 gives 0.00125 and the floor of 1 is used instead.
                    circle.Radius = Math.Max(windowLength / 1000, item.Item3 * mult);
                    circle.LineWeight = VectorDraw.Professional.Constants.VdConstLineWeight.vdLnWt050;
                    circle.ToolTip = item.Item4;
                    doc.ActiveLayOut.Entities.AddItem(circle);
                }
                //SMALL AMOUNT OF RESIDUAL ERROR
                else if (item.Item3 < 1000)
                {
                    vd.BaseControl.ActiveDocument.ActiveLayer = vd.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Convergence Poor");
                    VectorDraw.Professional.vdFigures.vdCircle circle = new VectorDraw.Professional.vdFigures.vdCircle();
                    circle.SetUnRegisterDocument(vd.BaseControl.ActiveDocument);
                    circle.setDocumentDefaults();
                    circle.Center.x = item.Item1;
                    circle.Center.y = item.Item2;
                    // Poor points have no floor. With the same numbers, a residual of 400 gives
                    // radius 1, and radii grow linearly with the residual.
                    circle.Radius = mult * item.Item3;
                    circle.LineWeight = VectorDraw.Professional.Constants.VdConstLineWeight.vdLnWt050;
                    circle.ToolTip = item.Item4;
                    vd.BaseControl.ActiveDocument.ActiveLayOut.Entities.AddItem(circle);
                }
                //LOTS OF RESIDUAL ERROR
                else
                {
                    vd.BaseControl.ActiveDocument.ActiveLayer = vd.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Convergence Very Poor");
                    VectorDraw.Professional.vdFigures.vdCircle circle = new VectorDraw.Professional.vdFigures.vdCircle();
                    circle.SetUnRegisterDocument(vd.BaseControl.ActiveDocument);
                    circle.setDocumentDefaults();
                    circle.Center.x = item.Item1;
                    circle.Center.y = item.Item2;
                    // The largest residual lands here whenever it is at least 1000 and gets radius
                    // windowLength / 100. For windowLength 1000 and a largest residual of 4000,
                    // that is 4000 × 0.0025 = 10.
                    circle.Radius = mult * item.Item3;
                    circle.LineWeight = VectorDraw.Professional.Constants.VdConstLineWeight.vdLnWt050;
                    circle.ToolTip = item.Item4;
                    vd.BaseControl.ActiveDocument.ActiveLayOut.Entities.AddItem(circle);
                }
            }
        }
    }
}

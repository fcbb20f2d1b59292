/*
 * Checks the program's grid contours, velocity vectors, grid subtraction, pathline tracing and
 * boundary drawing against hand-worked numbers from small uniform-flow and radial-flow models.
 * Each case builds tables with TestModel, solves them, and then either reads a Grid's values or
 * draws into a fresh vdScrollableControl and inspects the figures, layers, blocks and tooltips in
 * its active document. Pathline results are read from the shared Pathline.pathlineArchives, which
 * each Trace call refills; LayerProperties.LayerProps and Model.It are shared too. The setup runs
 * in order: solve, then build the grid or trace, then draw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using Anaqsim;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using Xunit;

// Contours, vectors, pathlines and the drawing of the model, through the plot document (needs Xvfb).
public class EnginePlotTests
{
    /// <summary>
    /// Gives a line boundary zero normal flux at both ends, so the top and bottom edges of the
    /// strip carry no flow.
    /// </summary>
    static readonly object[] NoFlow = { "External", true, "Normal_flux_start", "0", "Normal_flux_end", "0" };
    static readonly double[] Window = { 0, 0, 100, 100 };

    /// <summary>A 100 x 100 confined square (K 5, 10 thick, porosity 0.3): heads hLeft at x = 0 and 5 at x = 100, no flow across y = 0 and 100.</summary>
    static DataSet Strip(double hLeft) => TestModel.New().Domain("D", 10, 0, 5)
        .Line("dtLineHspec", "D", "left", new double[] { 0, 0, 0, 100 }, "External", true, "h_start", hLeft, "h_end", hLeft)
        .Line("dtLineHspec", "D", "right", new double[] { 100, 100, 100, 0 }, "External", true, "h_start", 5.0, "h_end", 5.0)
        .Line("dtLineQnspec", "D", "top", new double[] { 0, 100, 100, 100 }, NoFlow)
        .Line("dtLineQnspec", "D", "bottom", new double[] { 100, 0, 0, 0 }, NoFlow);

    /// <summary>
    /// Applies the pathline settings for the window length, then traces every starting table in the
    /// set; areaPolygons is passed through so the area case can also draw its polygons.
    /// </summary>
    static void Trace(DataSet ds, double windowLength, double[] window, bool areaPolygons = false)
    {
        Pathline.Settings(ds.Tables["dtPathlineSettings"], windowLength);
        var t = new[] { "dtSinglePathlines", "dtLinePathlines", "dtAreaPathlines", "dtCirclePathlines", "dtWellPathlines" }.Select(n => ds.Tables[n]).ToArray();
        Pathline.LoadPathlineTables(t[0], t[1], t[2], t[3], t[4], window, areaPolygons, false);
    }

    [Fact]
    public void ContoursAndVectorsOfUniformFlow()
    {
        // With heads 10 and 5 over 100 units the gradient is 0.05, so the head is 10 - 0.05x.
        Strip(10).Solve();
        var g = new Grid(new double[] { 21, 21, 79, 79 }, 30, "h", 1, 0);
        // The window runs from x 21 to 79, so the head spans 10 - 0.05 * 79 = 6.05 to 10 - 0.05 *
        // 21 = 8.95.
        Assert.Equal(6.05, g.MinValue, 2);
        Assert.Equal(8.95, g.MaxValue, 2);
        using (var vd = new vdScrollableControl.vdScrollableControl())
        {
            g.DrawContours(vd, 0, double.NaN, double.NaN);
            // An increment of 0.2 fits 6.2 to 8.8 inside that range, which gives (8.8 - 6.2) / 0.2
            // + 1 = 14 contour lines; only 7 and 8 go on the heavy layer.
            Assert.Equal(0.2, g.ActualIncrement, 12);
            Assert.Equal(6.2, g.MinContour, 9);
            Assert.Equal(8.8, g.MaxContour, 9);
            var lines = vd.BaseControl.ActiveDocument.Model.Entities.OfType<vdPolyline>().ToList();
            Assert.Equal(14, lines.Count);
            Assert.Equal(new[] { "h contour: 7", "h contour: 8" }, lines.Where(l => l.Layer.Name == "AnAqSim Contours-Heavy").Select(l => l.ToolTip));
            foreach (vdPolyline l in lines)
            {
                // The tooltip reads "h contour: " followed by the value, so the value starts at
                // index 11.
                double c = double.Parse(l.ToolTip.Substring(11), System.Globalization.CultureInfo.InvariantCulture);
                // Solving 10 - 0.05x = c gives x = 200 - 20c, so contour 7 lies at x 60.
                Assert.All(l.VertexList, v => Assert.Equal(200 - 20 * c, v.x, 0));
                // Each contour runs straight across the window's height, 79 - 21 = 58.
                Assert.Equal(58, l.Length(), 0);
            }
        }
        var vectors = new Grid(new double[] { 20, 20, 80, 80 }, 5, "v", 1, 0);
        // The seepage velocity is K times gradient over porosity: 5 * 0.05 / 0.3 = 0.25 / 0.3,
        // about 0.83.
        Assert.Equal(0.25 / 0.3, vectors.MaxValue, 0.01);
        using (var vd = new vdScrollableControl.vdScrollableControl())
        {
            vectors.DrawVectors(vd, 1);
            var arrows = vd.BaseControl.ActiveDocument.Model.Entities.OfType<vdPolyline>().ToList();
            // A grid of 5 by 5 points gives 25 arrows.
            Assert.Equal(25, arrows.Count);
            Assert.All(arrows, a => Assert.Equal(15, a.VertexList[1].x - a.VertexList[4].x, 0));
        }
    }

    [Fact]
    public void SubtractingTheSavedGridGivesTheDifference()
    {
        double[] w = { 21, 21, 79, 79 };
        string file = Path.GetTempFileName(), csv = Path.ChangeExtension(file, ".csv");
        Strip(10).Solve();
        var saved = new Grid(w, 11, "h", 1, 0);
        saved.SaveBinary(file);
        saved.SaveAscii(csv);
        // The first data row is the corner (21, 21), whose head 8.95 shows as "8.9" once the row
        // is cut to nine characters.
        Assert.Equal(new[] { "x,y,h", "21,21,8.9" }, File.ReadLines(csv).Take(2).Select(l => l.Substring(0, Math.Min(l.Length, 9))));
        // One header row followed by 11 * 11 grid points.
        Assert.Equal(1 + 11 * 11, File.ReadLines(csv).Count());
        Strip(12).Solve();
        var g = new Grid(w, 11, "h", 1, 0);
        Assert.True(g.SubtractGrid("yes: this - saved"));
        // Raising the left head to 12 makes the head 12 - 0.07x, so this minus saved is 2 - 0.02x;
        // row points sit at x = 21 + 5.8i because 58 is split into 10 steps.
        for (int i = 0; i < g.Nx; i++) Assert.Equal(2 - 0.02 * (21 + 5.8 * i), g.RA[i, 4], 2);
        // The difference is smallest at x 79: 2 - 1.58 = 0.42.
        Assert.Equal(2 - 0.02 * 79, g.MinValue, 2);
        var back = new Grid(w, 11, "h", 1, 0);
        Assert.True(back.SubtractGrid("yes: saved - this"));
        // The reverse order flips the sign: at x 21 the value is 0.42 - 2 = -1.58.
        Assert.Equal(0.02 * 21 - 2, back.RA[0, 0], 2);
        var other = new Grid(Window, 11, "h", 1, 0);
        // A grid over a different window can't be matched with the saved one, so the subtraction
        // is refused with a message.
        Assert.False(other.SubtractGrid("yes: this - saved"));
        Assert.Contains("can't be subtracted", other.Message);
        File.Delete(file);
        File.Delete(csv);
    }

    [Fact]
    public void PathlineInUniformFlowIsStraightAndTakesDistanceOverVelocity()
    {
        Assert.Equal(new[] { 1.5, 2.25 }, Pathline.SetPathlineLevels("1.5, 2.25"));
        Assert.Throws<FormatException>(() => Pathline.SetPathlineLevels("one"));
        Strip(10).Solve();
        // The same seepage velocity as above, about 0.833 per time unit.
        double v = 5 * 0.05 / 0.3;
        DataSet ds = TestModel.New().Set("dtPathlineSettings", "Time_marker_increment", "20").Add("dtSinglePathlines", "Label", "P", "X,Y", "10, 50", "Start_level", "1.5");
        Trace(ds, 100, Window);
        PathlineArchive a = Pathline.pathlineArchives.Single();
        Assert.All(a.PathLine, p => Assert.Equal(50, p.Item2, 6));
        Assert.Equal(5, a.StartPoint.Item3, 9);
        Assert.Equal(100, a.TerminatePoint.Item1, 3);
        Assert.Contains("left the model", a.TerminatePoint.Item4);
        // The particle moves 90 units from x 10 to the edge at 100, taking 90 / v = 108, with half
        // a percent of tolerance.
        Assert.Equal(90 / v, a.PathLine.Last().Item4, 90 / v / 200);
        Assert.Equal(5, a.VertexArrowLocations.Count);
        // Time markers every 20 fall at x 10 + 16.67k, from 26.7 to 93.3; the sixth would land at
        // 110, past the edge, so there are five.
        for (int i = 0; i < 5; i++) Assert.Equal(10 + v * 20 * (i + 1), a.VertexArrowLocations[i].Item1, 0.2);
        Assert.All(a.VertexArrowLocations, m => Assert.Equal(0, m.Item4, 6));

        Trace(ds.Set("dtPathlineSettings", "Direction", "upstream"), 100, Window);
        a = Pathline.pathlineArchives.Single();
        Assert.Equal(0, a.TerminatePoint.Item1, 3);
        // Upstream, the particle runs 10 units back to x 0, taking 10 / v = 12.
        Assert.Equal(10 / v, a.PathLine.Last().Item4, 0.1);
    }

    [Fact]
    public void PathlineEndsCapturedAtAWell()
    {
        // The 25 points go around a circle of radius 1000 in steps of 15 degrees, and the last one
        // repeats the first to close the ring.
        double[] ring = Enumerable.Range(0, 25).SelectMany(i => new[] { 1000 * Math.Cos(i * Math.PI / 12), 1000 * Math.Sin(i * Math.PI / 12) }).ToArray();
        TestModel.New().Domain("D", 0, -20, 10).Line("dtLineHspec", "D", "ring", ring, "External", true, "h_start", 0.0, "h_end", 0.0)
            .Add("dtWellQspec", "Label", "W", "Domain", "D", "X,Y", "0, 0", "Radius", "0.2", "Discharge", "500").Solve();
        DataSet ds = TestModel.New().Add("dtSinglePathlines", "Label", "P", "X,Y", "300, 0");
        Trace(ds, 2000, new double[] { -1000, -1000, 1000, 1000 });
        PathlineArchive a = Pathline.pathlineArchives.Single();
        Assert.Equal(Tuple.Create(0.0, 0.0), Tuple.Create(a.TerminatePoint.Item1, a.TerminatePoint.Item2));
        Assert.Contains("captured by well W", a.TerminatePoint.Item4);
        // For radial flow to a well the travel time from radius r is pi * b * n * r^2 / Q; with
        // 20, 0.3, 300 and 500 this gives about 3393, checked to within 35.
        Assert.Equal(Math.PI * 20 * 0.3 * 300 * 300 / 500, a.PathLine.Last().Item4, 35.0);
        Assert.Contains("captured by well W: 1", Pathline.CapturedSummary());

        // When capture is limited to a well named "other", a pathline caught by W is left out of
        // the archives.
        Trace(ds.Set("dtPathlineSettings", "Capture_constrain", true).Set("dtPathlineSettings", "Wells_Selected", "other"), 2000, new double[] { -1000, -1000, 1000, 1000 });
        Assert.Empty(Pathline.pathlineArchives);
    }

    [Fact]
    public void PlotDrawsPathlinesAndConvergenceOnTheirLayers()
    {
        Strip(10).Solve();
        DataSet ds = TestModel.New().Set("dtPathlineSettings", "Time_marker_increment", "30")
            .Add("dtAreaPathlines", "Label", "A", "Spacing", "20", "Start_level", "1.5", "Coordinates", TestModel.Coords(10, 10, 50, 10, 50, 50, 10, 50));
        Trace(ds, 100, Window, true);
        // A 40 by 40 square with a spacing of 20 starts four pathlines.
        Assert.Equal(4, Pathline.pathlineArchives.Count);
        LayerProperties.LayerProps.Add(new LayerProperties("AnAqSim Pathlines: A", new vdColor { SystemColor = Color.Green }, VdConstLineWeight.vdLnWt050, true));
        using (var vd = new vdScrollableControl.vdScrollableControl())
        {
            vdDocument doc = vd.BaseControl.ActiveDocument;
            Plot.PathlineSettings(100, ref doc);
            Plot.PathlinesDraw(vd);
            // The layer properties are shared, so they are cleared here, once drawing has read
            // them.
            LayerProperties.LayerProps.Clear();
            var inserts = doc.Model.Entities.OfType<vdInsert>().ToList();
            Assert.Equal(4, inserts.Count(i => i.Block.Name == "AnAqSim pathlineStart" && i.Layer.Name == "AnAqSim Pathline Start Points: A"));
            Assert.Equal(4, inserts.Count(i => i.Block.Name == "AnAqSim pathlineTermination" && i.Layer.Name == "AnAqSim Pathlines: A"));
            // Markers every 30: lines that start at x 10 need 108 to reach the edge and get
            // markers at 30, 60 and 90, while those starting at x 30 need 84 and get markers at 30
            // and 60, which matches the 2 * 3 + 2 * 2 counted here.
            Assert.Equal(2 * 3 + 2 * 2, inserts.Count(i => i.Block.Name == "AnAqSim pathlineMarker"));
            Assert.Equal(Color.Green, doc.Layers.FindName("AnAqSim Pathlines: A").PenColor.SystemColor);
            var polygon = doc.Model.Entities.OfType<vdPolyline>().Single(p => p.Layer.Name == "AnAqSim Area Pathline Polygons");
            Assert.Equal("Area Pathline Polygon: A", polygon.ToolTip);
            // The polygon is the square from 10 to 50, of area 40 * 40 = 1600; the absolute value
            // makes its winding direction irrelevant.
            Assert.Equal(1600, Math.Abs(polygon.Area()), 9);

            foreach (string q in new[] { "Good", "Poor", "Very Poor" }) doc.Layers.Add("AnAqSim Convergence " + q);
            Model.It.Convergence_Data = new List<Tuple<double, double, double, string>> { Tuple.Create(1.0, 1.0, 0.5, "a"), Tuple.Create(2.0, 2.0, 50.0, "b"), Tuple.Create(3.0, 3.0, 5000.0, "c") };
            Plot.DrawConvergenceData(vd, 100);
            var circles = doc.Model.Entities.OfType<vdCircle>().ToDictionary(c => c.ToolTip);
            Assert.Equal(new[] { "AnAqSim Convergence Good", "AnAqSim Convergence Poor", "AnAqSim Convergence Very Poor" }, new[] { "a", "b", "c" }.Select(k => circles[k].Layer.Name));
            // The three values 0.5, 50 and 5000 map to the Good, Poor and Very Poor layers in that
            // order.
            Assert.Equal(1, circles["c"].Radius, 9);
            Model.It.Convergence_Data = new List<Tuple<double, double, double, string>> { Tuple.Create(4.0, 4.0, 0.0, "d") };
            Plot.DrawConvergenceData(vd, 100);
            // A value of 0 still yields a visible circle, of radius 0.1.
            Assert.Equal(0.1, doc.Model.Entities.OfType<vdCircle>().Single(c => c.ToolTip == "d").Radius, 9);
        }
    }

    [Fact]
    public void DrawBCsGivesEachBoundaryTheTooltipTheWindowReadsBack()
    {
        object[] c = { "Conductance_start", "1" };
        DataSet ds = TestModel.New().Domain("A", 10, 0, 5).Domain("B", 10, 0, 20)
            .Line("dtLineHspec", "A", "left", new double[] { 0, 0, 0, 100 }, "External", true, "h_start", 10.0, "h_end", 10.0)
            .Line("dtLineQnspec", "A", "A top", new double[] { 0, 100, 100, 100 }, NoFlow)
            .Line("dtLineQnspec", "A", "A bottom", new double[] { 100, 0, 0, 0 }, NoFlow)
            .Line("dtLine3rdType2", "B", "B edge", new double[] { 100, 100, 200, 100, 200, 0, 100, 0 }, new object[] { "External", true, "h*_start", "5", "h*_end", "5" }.Concat(c).ToArray())
            .Add("dtLineHeter", "Label", "AB", "Domains_left", "A", "Domains_right", "B", "Coordinates", TestModel.Coords(100, 0, 100, 100), "Parameters_per_line", 4)
            .Line("dtLineQspec", "A", "q", new double[] { 20, 20, 20, 80 }, "Discharge/length_start", "1", "Discharge/length_end", "1")
            .Line("dtLineRiver", "A", "r", new double[] { 30, 20, 30, 80 }, new object[] { "Stage_start", "8", "Stage_end", "8", "Base_resisting_layer_start", "0", "Base_resisting_layer_end", "0" }.Concat(c).ToArray())
            .Line("dtLineDrain2", "A", "dr", new double[] { 40, 20, 40, 80 }, new object[] { "h_start", "8", "h_end", "8" }.Concat(c).ToArray())
            .Line("dtLineLeakyBarrier2", "A", "lb", new double[] { 50, 20, 50, 80 }, c)
            .Line("dtLineHspec", "A", "hi", new double[] { 60, 20, 60, 80 }, "h_start", 8.0, "h_end", 8.0)
            .Add("dtWellQspec", "Label", "WQ", "Domain", "A", "X,Y", "70, 50", "Discharge", "1")
            .Add("dtWellHspec", "Label", "WH", "Domain", "A", "X,Y", "80, 50", "Head_at_well", "8")
            .Add("dtWellQspecMulti", "Label", "WM", "Domains", "B", "X,Y", "150, 50", "Discharge", "1");
        Model m = Model.FromTables(ds);
        // The prefixes and Substring offsets of Doc_OnBeforeModifyObject and UpdateLineBoundaryCoordinates.
        var read = new (string, int)[] { ("Discharge-specified multi-domain well", 38), ("Discharge-specified well", 25), ("Head-specified well", 20), ("Head-specified:", 15), ("Qn-specified:", 13),
            ("Q-specified:", 12), ("River:", 6), ("Drain:", 6), ("LeakyBarrier:", 13), ("Head-dependent normal flux line boundary:", 41), ("Interdomain:", 12) };
        using (var vd = new vdScrollableControl.vdScrollableControl())
        {
            vdDocument doc = vd.BaseControl.ActiveDocument;
            doc.Blocks.Add("AnAqSim well");
            doc.Blocks.Add("AnAqSim linenode");
            m.DrawBCs(vd, 2);
            // The call with argument 2 adds no figures, while the call with 0 below draws every
            // boundary.
            Assert.Empty(doc.Model.Entities);
            m.DrawBCs(vd, 0);
            // Inserts are matched by Contains and other figures by StartsWith, and the first
            // prefix that fits wins; longer prefixes come first, so a multi-domain well isn't read
            // as a plain discharge well. The line offsets equal the prefix length, while the well
            // offsets are one more.
            var found = doc.Model.Entities.Select(f => read.Where(r => f is vdInsert ? f.ToolTip.Contains(r.Item1) : f.ToolTip.StartsWith(r.Item1)).Select(r => r.Item1 + "|" + f.ToolTip.Substring(r.Item2)).First());
            Assert.Equal(new[] { "Head-specified:|left", "Head-specified:|hi", "Qn-specified:|A top", "Qn-specified:|A bottom", "Head-dependent normal flux line boundary:|B edge", "Q-specified:|q", "River:|r", "Drain:|dr",
                "LeakyBarrier:|lb", "Interdomain:|AB", "Discharge-specified well|WQ", "Head-specified well|WH", "Discharge-specified multi-domain well|WM" }.OrderBy(s => s), found.OrderBy(s => s));
            Assert.All(doc.Model.Entities.OfType<vdInsert>(), i => Assert.Equal("AnAqSim well", i.Block.Name));
            m.DrawControlPointsDetails(vd, 1, true, false);
            // The nodes of line q, from y 20 to 80, sit 15 apart, which gives five.
            Assert.Equal(new[] { 20.0, 35, 50, 65, 80 }, doc.Model.Entities.Where(f => f.ToolTip == "Line node: q").Select(f => ((vdInsert)f).InsertionPoint.y));
        }
    }
}

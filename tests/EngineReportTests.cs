/*
 * Solves small models built from data tables and checks the analysis members against values worked
 * out by hand. The members covered are well and river reports, discharge across the outline and
 * across polylines, leakage over areas, calibration residuals and statistics, hydrographs,
 * transient line files, convergence checks and drawn figures. Strip, Circle, Transient and WellQ
 * chain onto a DataSet and return it, so a model is described in one expression and then solved.
 * Csv runs a report into a temporary file, parses the file back into cells and then deletes it.
 * Calibrated reads calibration targets into a solved strip and also captures the error from a bad
 * head-difference row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Anaqsim;
using CenterSpace.NMath.Core;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdPrimaries;
using Xunit;

// The Analysis menu's reports, checks, hydrographs, calibration and leakage over areas, on small
// models loaded and solved as the program does.
public class EngineReportTests
{
    /// <summary>
    /// Row cells for an external line with zero normal flux at both ends, passed as the trailing
    /// cells of a line.
    /// </summary>
    static readonly object[] NoFlow = { "External", true, "Normal_flux_start", "0", "Normal_flux_end", "0" };

    /// <summary>
    /// Appends Parameters_per_line 20 to the given cells, so the lines that use it carry 20
    /// parameters.
    /// </summary>
    static object[] Fine(params object[] cells) => cells.Concat(new object[] { "Parameters_per_line", 20 }).ToArray();

    /// <summary>A 100 x 100 square, head 10 on the left and 5 on the right, no flow across the others: Qx = 2.5, h = 10 - x / 20.</summary>
    static DataSet Strip() => TestModel.New().Domain("D", 10, 0, 5)
        .Line("dtLineHspec", "D", "left", new double[] { 0, 0, 0, 100 }, Fine("External", true, "h_start", 10.0, "h_end", 10.0))
        .Line("dtLineHspec", "D", "right", new double[] { 100, 100, 100, 0 }, Fine("External", true, "h_start", 5.0, "h_end", 5.0))
        .Line("dtLineQnspec", "D", "top", new double[] { 0, 100, 100, 100 }, Fine(NoFlow))
        .Line("dtLineQnspec", "D", "bottom", new double[] { 100, 0, 0, 0 }, Fine(NoFlow));

    /// <summary>A ring of radius 1000 with head 0 around it; T = 200.</summary>
    static DataSet Circle() => TestModel.New().Domain("D", 0, -20, 10).Line("dtLineHspec", "D", "ring", TestModel.Ring(1000), "External", true, "h_start", "0", "h_end", "0");

    /// <summary>
    /// Turns a built model transient: storativity on the first domain row, and one period of length
    /// 2 whose steps grow by 1.5 each. Times then holds index 0 before the first step, then one
    /// time per step, and the last time is 2 (see the line-condition header test).
    /// </summary>
    static DataSet Transient(DataSet ds, int steps)
    {
        ds.Tables["dtConfinedUnconfinedDomains"].Rows[0]["Storativity"] = "1e-4";
        return ds.Add("dtTimeSteps", "Period_length", "2", "Steps_in_period", steps, "Step_multiplier", "1.5");
    }

    /// <summary>
    /// Adds well W at the origin of domain D, radius 0.2, with discharge 500.
    /// </summary>
    static DataSet WellQ(DataSet ds) => ds.Add("dtWellQspec", "Label", "W", "Domain", "D", "X,Y", "0, 0", "Radius", "0.2", "Discharge", "500");

    /// <summary>Runs the report into a temporary csv file and reads back its cells.</summary>
    static List<string[]> Csv(Func<string, string> report)
    {
        // GetTempFileName creates an empty file; the report writes over it.
        string file = Path.GetTempFileName();
        try
        {
            // Runs the report and requires its returned message to end with the file path.
            Assert.EndsWith("written to csv file: " + file, report(file));
            // Cells are split on plain commas with no quote handling.
            return File.ReadAllLines(file).Select(l => l.Split(',')).ToList();
        }
        finally
        {
            // The finally block removes the file even when an assertion fails.
            File.Delete(file);
        }
    }

    /// <summary>
    /// Invariant culture, so '.' is the decimal mark whatever the machine's locale.
    /// </summary>
    static double D(string s) => double.Parse(s, CultureInfo.InvariantCulture);

    [Fact]
    public void WellReportsGiveTheDischargeAndHeadTheConditionsNeed()
    {
        Model m = Circle().Add("dtWellHspec", "Label", "H", "Domain", "D", "X,Y", "300, 0", "Radius", "0.3", "Head_at_well", "-2").Solve();
        // Q(0) is the well's discharge at time index 0, the steady state here.
        double q = m.BCSWellH[0].Well.Q(0);
        // The head is read at the well's radius, 0.3 from its centre.
        Assert.Equal(-2, m.At(300.3, 0).Head, 3);
        Assert.Contains(Constant.SingleString(q), m.CheckHSpecWellQ("log", null));
        List<string[]> csv = Csv(f => m.CheckHSpecWellQ("csv", f));
        Assert.Equal(new[] { "Time", "H" }, csv[0]);
        // The csv cell is compared with the "R" round-trip text, so the report must write the full
        // value.
        Assert.Equal(new[] { "steady state", q.ToString("R", CultureInfo.InvariantCulture) }, csv[1]);

        m = Transient(WellQ(Circle()), 3).Solve();
        csv = Csv(f => m.CheckQSpecWellH("csv", f));
        // A header plus one row per step; there is no row for the initial time.
        Assert.Equal(4, csv.Count);
        for (int k = 0; k < 3; k++)
        {
            Spot sp = m.BCSWellQ[0].Well.Spwell;
            // ContributionTotal sets the head on the well's spot for step k; the same spot is
            // reused on every pass.
            m.ContributionTotal(sp, k);
            // Row k + 1 holds step k, whose time is Times[k + 1].
            Assert.Equal(m.Times[k + 1], D(csv[k + 1][0]));
            Assert.Equal(sp.Head, D(csv[k + 1][1]), 9);
            Assert.Equal(m.BCSWellQ[0].Well.AtRadius.Head(k), sp.Head, 6);
        }
    }

    [Fact]
    public void RiverReachesGroupUnderTheirName()
    {
        // Stage rises from 1 to 2 along each reach above the ring head of 0, over a base at -10.
        object[] river = { "Stage_start", "1", "Stage_end", "2", "Conductance_start", "2", "Base_resisting_layer_start", "-10", "Base_resisting_layer_end", "-10" };
        Model m = Circle().Line("dtLineRiver", "D", "Creek:#1", new double[] { -500, 100, 0, 100 }, river).Line("dtLineRiver", "D", "Creek:#2", new double[] { 0, 100, 500, 300 }, river)
            .Line("dtLineRiver", "D", "Brook", new double[] { -500, -200, 500, -200 }, river).Solve();
        // true gives one column per line; false merges the labels that share the text before ':#',
        // here Creek:#1 and Creek:#2.
        List<string[]> each = Csv(f => m.CheckRiverLinesinkQ(true, "csv", f)), grouped = Csv(f => m.CheckRiverLinesinkQ(false, "csv", f));
        Assert.Equal(new[] { "Time", "Creek:#1", "Creek:#2", "Brook" }, each[0]);
        Assert.Equal(new[] { "Time", "Creek", "Brook" }, grouped[0]);
        // The grouped Creek column is the sum of the two reach columns.
        Assert.Equal(D(each[1][1]) + D(each[1][2]), D(grouped[1][1]), 9);
        // BCLR[2] is Brook, the third river line added.
        Assert.Equal(m.BCLR[2].TotalQ(0), D(grouped[1][2]), 9);
        Assert.True(D(each[1][1]) < 0);
    }

    [Fact]
    public void DischargeAcrossTheOutlineBalancesWellsAndAreaSinks()
    {
        Model m = WellQ(Circle()).Add("dtAreaUni", "Label", "rain", "Domain", "D", "Top_flux", "0.0002").Solve();
        // A 24-gon of radius 1000 has area 12 · 1000² · sin(π/12) ≈ 3.106e6, so the recharge is ≈
        // 621.2 and the outflow is 621.2 − 500 ≈ 121.2.
        double area = 12 * 1e6 * Math.Sin(Math.PI / 12), outflow = 0.0002 * area - 500;
        List<string[]> csv = Csv(f => m.DischargesAcrossExternalBoundaries("csv", f));
        Assert.Equal(new[] { "Time", "ring", "Total" }, csv[0]);
        // Matched to within 0.5% of the expected outflow.
        Assert.Equal(outflow, D(csv[1][2]), Math.Abs(outflow) * 0.005);
    }

    [Fact]
    public void ChartOfDischargeAcrossAnExternalLineGivesTheLogsValueInEitherDirection()
    {
        // Negative normal flux on the east and south lines; the four lines run in mixed
        // directions, which the test title refers to.
        object[] inflow = { "External", true, "Normal_flux_start", "-0.05", "Normal_flux_end", "-0.05" };
        Model m = TestModel.New().Domain("D", 10, 0, 5).Add("dtWellQspec", "Label", "W", "Domain", "D", "X,Y", "40, 60", "Radius", "0.3", "Discharge", "20")
            .Line("dtLineHspec", "D", "west, clockwise", new double[] { 0, 0, 0, 100 }, Fine("External", true, "h_start", 10.0, "h_end", 10.0))
            .Line("dtLineHspec", "D", "north", new double[] { 100, 100, 0, 100 }, Fine("External", true, "h_start", 8.0, "h_end", 8.0))
            .Line("dtLineQnspec", "D", "east", new double[] { 100, 0, 100, 100 }, Fine(inflow))
            .Line("dtLineQnspec", "D", "south, clockwise", new double[] { 100, 0, 0, 0 }, Fine(inflow)).Solve();
        // Head-specified and flux-specified lines are checked together through their common base
        // type.
        foreach (LineBoundary bc in m.BCLH.Cast<LineBoundary>().Concat(m.BCLQn))
        {
            // As the Graph External Boundary Discharge handler finds the inside and the chart's points.
            DoubleComplex img = (bc.Linesink[0].Sp1.Z + bc.Linesink[0].Sp2.Z) / 2.0 - bc.Linesink[0].N * bc.Linesink[0].L / 1000.0;
            double charted = m.QbetweenPolyline(bc.ExternalQBPolylinePts(bc.Linesink, bc.Domain.Inside(img.Real, img.Imag, bc.Domain.Level)), 0);
            // The charted total must match TotalQ(0) to within 0.5%, whichever way the line runs.
            Assert.Equal(bc.TotalQ(0), charted, Math.Abs(bc.TotalQ(0)) * 0.005);
        }
    }

    [Fact]
    public void FlowAcrossAPolylineInUniformFlowIsFlowTimesLength()
    {
        Model m = Strip().Solve();
        // Points (50, 10), (60, 50) and (50, 90): the bend does not change the flow, which depends
        // only on the 80 of y the polyline spans.
        Spot[] pts = new[] { 10.0, 50, 90 }.Select((y, i) => new Spot(m.Domains[0], new DoubleComplex(i == 1 ? 60 : 50, y), true, true)).ToArray();
        // Qx = 2.5 across a span of 80 gives 200.
        Assert.Equal(2.5 * 80, m.QbetweenPolyline(pts, 0), 0.05);
        // Reversing the points reverses the sign.
        Assert.Equal(-2.5 * 80, m.QbetweenPolyline(Enumerable.Reverse(pts).ToArray(), 0), 0.05);
    }

    [Fact]
    public void LeakageOverAnAreaIsTheLeakageFromHeadsTimesTheArea()
    {
        // A closed 100 × 100 square: five vertices, with the first repeated at the end.
        double[] sq = { 0, 0, 100, 0, 100, 100, 0, 100, 0, 0 };
        DataSet ds = TestModel.New().Domain("D", 10, 0, 5).Line("dtLineQnspec", "D", "edge", sq, NoFlow);
        DataRow d = ds.Tables["dtConfinedUnconfinedDomains"].Rows[0];
        // Uniform inflow of 0.001 at the top, while the bottom leaks toward a head of 5.
        d["Top_flux_or_head"] = "0.001";
        d["Condition_Bottom"] = "Head_dependent_flux";
        d["Bottom_flux_or_head"] = "5";
        Model m = ds.Solve();
        double fromHeads = (m.At(30, 70).Head - 5) / m.Domains[0].VertResistFactBot();
        // With no-flow edges all the top inflow leaves through the bottom, so the leakage computed
        // from heads equals 0.001.
        Assert.Equal(0.001, fromHeads, 6);
        // By domain (area 1e4, sampled with 2500 points) and by a 50 × 50 corner square (area
        // 2500, 600 points), each returning top and bottom totals.
        double[] all = m.VerticalLeakagePolygon("Domain", 2500, "D", "", 0), part = m.VerticalLeakagePolygon("Coordinates", 600, "", "0, 0\n50, 0\n50, 50\n0, 50", 0);
        // 0.001 × 1e4 = 10 at the top; the bottom total is the leakage from heads times the same
        // area.
        Assert.Equal(new[] { 10, fromHeads * 1e4 }, all, new Tolerance(1e-6));
        Assert.Equal(new[] { 2.5, fromHeads * 2500 }, part, new Tolerance(1e-6));
        var p = new Program();
        // WriteLeakagePolygonAreas reads its areas from the Program's input tables, so the quarter
        // square is added there.
        p.dsModelInput.Add("dtLeakagePolygonArea", "Label", "quarter", "Polygon_Source", "Coordinates", "Points_Evaluated", 600, "Coordinates", "0, 0\n50, 0\n50, 50\n0, 50");
        // The log is tab-separated: a title line, a header, then one row per area and time, with
        // 2500 × 0.001 = 2.5 in both columns.
        Assert.Equal("Vertical leakage over areas (positive downward)\nArea\tTime\tInto top of model\tThrough bottom of level 1\nquarter\tsteady state\t2.5\t2.5", m.WriteLeakagePolygonAreas(p, "log", null));
    }

    /// <summary>
    /// Compares doubles with tolerance tol when |a| ≤ 1, and with tol · |a| above that.
    /// </summary>
    class Tolerance : IEqualityComparer<double>
    {
        readonly double tol;
        public Tolerance(double tol) { this.tol = tol; }
        public bool Equals(double a, double b) => Math.Abs(a - b) <= tol * Math.Max(1, Math.Abs(a));
        /// <summary>
        /// A constant hash; the sequence asserts in this file compare items with Equals.
        /// </summary>
        public int GetHashCode(double a) => 0;
    }

    /// <summary>The strip with head targets at x = 20 (head 9) and 80 (head 6), their difference, a velocity and the left line's discharge.</summary>
    static Model Calibrated(out string error)
    {
        // In the strip h = 10 − x/20, so the heads are 9 at A and 6 at B against 9.5 and 5.5
        // observed; only A and V are shown.
        DataSet ds = Strip()
            .Add("dtCalibrateHeads", "Label", "A", "Level", 1, "X,Y", "20, 50", "Time", "0", "Observed_Head", "9.5", "Show", true)
            .Add("dtCalibrateHeads", "Label", "B", "Level", 1, "X,Y", "80, 50", "Time", "0", "Observed_Head", "5.5", "Show", false)
            .Add("dtCalibrateHeadDifferences", "Label", "A-B", "Label1", "A", "Label2", "B", "Observed_Difference", "2.5")
            .Add("dtCalibrateVelocities", "Label", "V", "Level", 1, "X,Y", "50, 50", "Time", "0", "Velocity", "1", "Velocity_direction", "10", "Show", true)
            .Add("dtCalibrateInternalLineQs", "Label", "inflow", "Line_Label", "left", "Observed_Discharge", "-240");
        Model m = ds.Solve();
        // Reads the calibration tables into the solved model.
        m.ReadCalibration(ds);
        ds.Tables["dtCalibrateHeadDifferences"].Rows[0]["Label2"] = "C";
        // Re-reading with Label2 set to C must throw, and the message is handed back to the test.
        error = Assert.Throws<InputException>(() => m.ReadCalibration(ds)).Message;
        return m;
    }

    [Fact]
    public void CalibrationResidualsAndStatistics()
    {
        Model m = Calibrated(out string error);
        Assert.Equal("dtCalibrateHeadDifferences 'A-B': Label2 'C' is no head calibration target", error);
        // Residual is modeled minus observed: 9 − 9.5 = −0.5 and 6 − 5.5 = 0.5.
        Assert.Equal(new[] { -0.5, 0.5 }, m.HeadCalibrationPts.Select(t => t.Residual), new Tolerance(1e-3));
        double[] stats = Model.Statistics(m.HeadCalibrationPts.Select(t => t.Residual).ToList());
        // For these two residuals Statistics gives count 2, mean 0, 0.5, and RMS 0.5 in index 3,
        // which the text test reads as the RMS.
        Assert.Equal(new[] { 2, 0, 0.5, 0.5 }, stats, new Tolerance(1e-3));
        // Head difference: modeled 3 minus observed 2.5 = 0.5; line discharge: TotalQ(0) minus the
        // observed −240.
        Assert.Equal(new[] { 0.5, m.BCLH[0].TotalQ(0) + 240 }, m.OtherCalibrationTargets.Select(t => t.Residual), new Tolerance(1e-3));
        VelocityCalibrationPoint v = m.VelocityCalibrationPts[0];
        // The modeled velocity is 2.5/3 against 1 observed.
        Assert.Equal(2.5 / 3 - 1, v.Residual, 3);
        // Flow runs along +x, so the direction residual is 0 − 10.
        Assert.Equal(-10, v.DirectionResidual, 3);
        string all = m.CalibrationText(false), selected = m.CalibrationText(true);
        // The observed heads span 9.5 − 5.5 = 4, which is the divisor of the RMS.
        Assert.Contains("RMS residual " + Constant.SingleString(stats[3]) + ", RMS / range of observed " + Constant.SingleString(stats[3] / 4), all);
        // With true, only targets marked Show count, so A alone: count 1, mean −0.5.
        Assert.Contains("Head statistics: count 1, mean residual -0.5", selected);
        Assert.DoesNotContain("\nB\t", selected);
        // Series come in this order, ending with the modeled = observed line.
        Assert.Equal(new[] { "Head targets", "Head difference targets", "Velocity targets", "Line discharge targets", "Modeled = observed" }, m.CalibrationSeries(false, false).Select(s => s.Label));
    }

    [Fact]
    public void HeadAndDrawdownHydrographsOfATransientWell()
    {
        DataSet ds = Transient(WellQ(Circle()), 4).Add("dtHydrographs", "Label", "near", "Level", 1, "X,Y", "50, 0", "Show", true)
            .Add("dtHydrographs", "Label", "far", "Level", 1, "X,Y", "400, 0", "Show", false);
        Model m = ds.Solve();
        // false writes heads, true writes drawdowns.
        List<string[]> head = Csv(f => m.HeadHydrographs("csv", f, false)), drawdown = Csv(f => m.HeadHydrographs("csv", f, true));
        Assert.Equal(new[] { "Time", "near", "far" }, head[0]);
        // A header plus one row for each of the 4 steps.
        Assert.Equal(5, head.Count);
        for (int k = 0; k < 4; k++)
        {
            Assert.Equal(m.At(50, 0, 1, k).Head, D(head[k + 1][1]), 9);
            // The start head is 0 throughout, so the drawdown at far is minus its head.
            Assert.Equal(-D(head[k + 1][2]), D(drawdown[k + 1][2]), 9);
            // At the near point the drawdown grows from step to step while the well pumps.
            if (k > 0) Assert.True(D(drawdown[k + 1][1]) > D(drawdown[k][1]));
        }
        // HydrographSeries keeps only rows marked Show, so only near remains.
        ChartSeries near = m.HydrographSeries(true, ds.Tables["dtHydrographs"]).Single();
        // The series starts at time 0 with drawdown 0, before the first step.
        Assert.Equal(new[] { 0.0, 0 }, near.XY[0]);
        Assert.Equal(new[] { m.Times[4], D(drawdown[4][1]) }, near.XY[4]);
        ds.Tables["dtHydrographs"].Rows[1]["X,Y"] = "5000, 0";
        // Moving far outside the ring makes table reading fail with a message that names the row.
        Assert.Equal("dtHydrographs 'far': X,Y is in no domain of level 1", Assert.Throws<InputException>(() => Model.FromTables(ds)).Message);
    }

    [Fact]
    public void LineConditionCsvHasAColumnPerStepAndARowPerPoint()
    {
        // Five points evenly spaced from (−400, 100) to (400, 100), 200 apart.
        DataSet ds = Transient(WellQ(Circle()), 2).Add("dtLineConditionsTransient", "Label", "L", "Level", 1, "Points_on_line", 5, "Coordinates", "-400, 100\n400, 100");
        Model m = ds.Solve();
        string root = Path.Combine(Path.GetTempPath(), "linecond");
        LineConditionsTransient line = m.LineCondTrans.Single();
        line.SaveHeadData(root);
        line.SaveExtractionData(root);
        try
        {
            // SaveHeadData names its file root + "_TransientLine_" + label + "_Head.csv".
            string[][] rows = File.ReadAllLines(root + "_TransientLine_L_Head.csv").Select(l => l.Split(',')).ToArray();
            // Distance, X and Y, then one column per step, headed by that step's time.
            Assert.Equal(new[] { "Distance", "X", "Y", "time " + Constant.SingleString(m.Times[1]), "time 2" }, rows[0]);
            // A header plus one row per point.
            Assert.Equal(6, rows.Length);
            // rows[2] is the second point: distance 200 at (−200, 100).
            Assert.Equal(new[] { 200.0, -200, 100 }, rows[2].Take(3).Select(D));
            // Column 4 is the second step, time index 1.
            Assert.Equal(m.At(-200, 100, 1, 1).Head, D(rows[2][4]), 9);
            Assert.True(File.Exists(root + "_TransientLine_L_ExtractionModel.csv") && File.Exists(root + "_TransientLine_L_ExtractionHBased.csv"));
        }
        finally
        {
            // Deletes all three files, whether or not the asserts passed.
            foreach (string s in new[] { "Head", "ExtractionModel", "ExtractionHBased" }) File.Delete(root + "_TransientLine_L_" + s + ".csv");
        }
    }

    [Fact]
    public void CheckFindsSmallResidualsAtAConvergedModel()
    {
        object[] river = { "Stage_start", "1", "Stage_end", "1", "Conductance_start", "2", "Base_resisting_layer_start", "-10", "Base_resisting_layer_end", "-10" };
        DataSet ds = Circle().Add("dtWellHspec", "Label", "H", "Domain", "D", "X,Y", "300, 0", "Radius", "0.3", "Head_at_well", "-2")
            .Line("dtLineRiver", "D", "R", new double[] { -500, 100, 500, 100 }, river);
        Model m = ds.Solve();
        var p = new Program();
        var log = new List<string>();
        // Collects everything Check logs.
        p.LogSink = log.Add;
        // Check tolerances are read from the tables before Check runs.
        m.ReadCheckSettings(ds);
        m.Check(p, true, true, true, null);
        // Check records 102 residuals for this model, as the log line below also reports.
        Assert.Equal(24 * 4 + 4 + 1 + 1, m.Convergence_Data.Count);
        // Each residual is below 1, and Item4 names the entry if one fails.
        Assert.All(m.Convergence_Data, c => Assert.True(c.Item3 < 1, c.Item4));
        // Entry 24 · 4 + 1 = 97 is the river's second piece.
        Assert.Contains("River 'R', piece 2 discharge/length: residual", m.Convergence_Data[24 * 4 + 1].Item4);
        Assert.StartsWith("102 of 102 residuals within their check tolerance", log.Last());
        // Piece index 1 is titled "piece 2".
        var data = m.LineBCSeries("River", 0, 1, out string[] axes, out string title);
        Assert.Equal("Check of river 'R', piece 2", title);
        // At point 20 the two series agree to 3 places.
        Assert.Equal(data[0].XY[20][1], data[1].XY[20][1], 3);
    }

    [Fact]
    public void DrawingMembersAddTheirFigures()
    {
        // The model from Calibrated, with its head and velocity targets already read.
        Model m = Calibrated(out _);
        // The hydrograph point shares target A's spot.
        m.HydrographPts.Add(new HydrographPoint { Label = "H1", Sp = m.HeadCalibrationPts[0].Sp });
        using (var vd = new vdScrollableControl.vdScrollableControl())
        {
            var doc = vd.BaseControl.ActiveDocument;
            foreach (string b in new[] { "AnAqSim Hydrograph Point", "AnAqSim calibrationpt", "AnAqSim modeled velocity vector", "AnAqSim observed velocity vector" })
                doc.Blocks.Add(b).Entities.AddItem(new vdLine { StartPoint = new VectorDraw.Geometry.gPoint(-0.5, 0), EndPoint = new VectorDraw.Geometry.gPoint(0.5, 0) });
            m.HydrographPts[0].PlotPoint(vd, 2);
            m.HeadCalibrationPts[1].ResidualText(vd, 2);
            m.VelocityCalibrationPts[0].VelocitySymbolAndText(vd, 30);
            new LineConditionsTransient(m, "L", 1, new[] { new System.Numerics.Complex(0, 0), new System.Numerics.Complex(50, 50) }, 3).PlotLine(vd);
            var figs = doc.ActiveLayOut.Entities.Cast<vdFigure>().ToList();
            var inserts = figs.OfType<vdInsert>().ToList();
            HeadCalibrationPoint hb = m.HeadCalibrationPts[1];
            string r = Constant.SingleString(hb.Residual);
            // The first two inserts carry the hydrograph and head-target tooltips.
            Assert.Equal(new[] { "Hydrograph Point: H1", "Head calibration target B: observed 5.5, modeled " + Constant.SingleString(hb.Modeled) + ", residual " + r }, inserts.Take(2).Select(i => i.ToolTip));
            Assert.Equal(new[] { "AnAqSim Hydrograph Point", "AnAqSim calibrationpt", "AnAqSim modeled velocity vector", "AnAqSim observed velocity vector" }, inserts.Select(i => i.Block.Name));
            // The velocity symbols are scaled by 30: 2.5/3 · 30 = 25 modeled and 1 · 30 = 30
            // observed.
            Assert.Equal(new[] { 25.0, 30 }, inserts.Skip(2).Select(i => i.Xscale), new Tolerance(1e-3));
            Assert.Equal(new[] { "H1", r }, figs.OfType<vdText>().Take(2).Select(t => t.TextString));
            // PlotLine adds one polyline, tooltipped with the line's label.
            Assert.Equal("Transient Line Conditions: L", figs.OfType<vdPolyline>().Single().ToolTip);
        }
    }
}

/*
 * Solves small models and compares heads, discharges and leakage with closed-form results: uniform
 * flow in a strip, anisotropy, an unconfined strip, wells in a ring, an inter-domain line, leakage
 * between two levels, rivers and drains, input errors and a point read-out. Strip, Circle and
 * TwoLevels return DataSets that each test changes and solves. The closed forms take the
 * transmissivity as conductivity times thickness, as the Thiem test writes out with 10 × 20.
 */
using System;
using System.Data;
using System.Linq;
using Anaqsim;
using Xunit;

public class EngineSteadyTests
{
    /// <summary>
    /// Row cells for an external line with zero normal flux at both ends.
    /// </summary>
    static readonly object[] NoFlow = { "External", true, "Normal_flux_start", "0", "Normal_flux_end", "0" };

    /// <summary>A 100 x 100 square: head given on the left and right sides, no flow across the others.</summary>
    static DataSet Strip(double hLeft, double hRight, string type = "confined")
    {
        return TestModel.New().Domain("D", 10, 0, 5, type)
            .Line("dtLineHspec", "D", "left", new double[] { 0, 0, 0, 100 }, "External", true, "h_start", hLeft, "h_end", hLeft)
            .Line("dtLineHspec", "D", "right", new double[] { 100, 100, 100, 0 }, "External", true, "h_start", hRight, "h_end", hRight)
            .Line("dtLineQnspec", "D", "top", new double[] { 0, 100, 100, 100 }, NoFlow)
            .Line("dtLineQnspec", "D", "bottom", new double[] { 100, 0, 0, 0 }, NoFlow);
    }

    /// <summary>A 24-sided polygon of radius 1000 at the origin with the head given around it.</summary>
    static DataSet Circle(double head, int level = 1, string domain = "D")
    {
        // 25 vertices 15° apart, the last repeating the first so the ring closes.
        double[] xy = Enumerable.Range(0, 25).SelectMany(i => new[] { 1000 * Math.Cos(i * Math.PI / 12), 1000 * Math.Sin(i * Math.PI / 12) }).ToArray();
        return TestModel.New().Domain(domain, 0, -20, 10, level: level)
            .Line("dtLineHspec", domain, "ring", xy, "External", true, "h_start", head, "h_end", head);
    }

    /// <summary>Domain D on level 1 above domain L on level 2, both inside the same ring.</summary>
    static DataSet TwoLevels()
    {
        DataSet ds = Circle(0);
        DataSet lower = Circle(0, 2, "L");
        // Copies the domain row and the ring row of a level-2 model into the level-1 model's
        // tables.
        foreach (DataTable t in new[] { "dtConfinedUnconfinedDomains", "dtLineHspec" }.Select(n => lower.Tables[n]))
            foreach (DataRow r in t.Rows) ds.Tables[t.TableName].ImportRow(r);
        // Rows[1] is the imported ring, given its own label.
        ds.Tables["dtLineHspec"].Rows[1]["Label"] = "ring 2";
        return ds;
    }

    [Fact]
    public void UniformFlowBetweenTwoHeadSpecifiedSides()
    {
        Model m = Strip(10, 5).Solve();
        foreach (double x in new[] { 20.0, 50, 80 })
        {
            Spot sp = m.At(x, 37);
            // The head falls linearly from 10 at x = 0 to 5 at x = 100.
            Assert.Equal(10 - 5 * x / 100, sp.Head, 2);
            // Qx = 50 × 0.05 = 2.5 at every point, and Qy = 0.
            Assert.Equal(2.5, sp.QxQy.Real, 1);
            Assert.Equal(0, sp.QxQy.Imag, 1);
        }
    }

    [Theory]
    [InlineData(0, 10)]
    [InlineData(90, 2.5)]
    public void AnisotropyTurnsWithTheK1Direction(double angle, double qx)
    {
        DataSet ds = Strip(10, 5);
        DataRow d = ds.Tables["dtConfinedUnconfinedDomains"].Rows[0];
        d["K1_horizontal"] = "20";
        // K2 is given as a formula in K1, so K2 = 5.
        d["K2_horizontal"] = "=K1*0.25";
        d["Angle_K1_to_x_axis"] = angle.ToString();
        Spot sp = ds.Solve().At(50, 37);
        // The middle head stays 7.5 at either angle.
        Assert.Equal(7.5, sp.Head, 0.01);
        // The two cases differ by 10 / 2.5 = 4 = K1 / K2; the tolerance is 1% of qx.
        Assert.Equal(qx, sp.QxQy.Real, qx / 100);
    }

    [Fact]
    public void UnconfinedDomainInvertsThePotential()
    {
        Model m = Strip(10, 5, "unconfined").Solve();
        // The squared head is linear in x, from 100 to 25, so at x = 25 the head is √81.25 ≈ 9.01.
        foreach (double x in new[] { 25.0, 75 }) Assert.Equal(Math.Sqrt(100 - 75 * x / 100), m.At(x, 50).Head, 0.005);
    }

    [Fact]
    public void WellInConfinedDomainFollowsThiem()
    {
        DataSet ds = Circle(0).Add("dtWellQspec", "Label", "W", "Domain", "D", "X,Y", "0, 0", "Radius", "0.2", "Discharge", "500");
        Model m = ds.Solve();
        double t = 10 * 20;
        // Thiem with T = 200 and head 0 at R = 1000: at r = 100, −500 / (2π · 200) · ln 10 ≈
        // −0.916.
        foreach (double r in new[] { 10.0, 100, 500 }) Assert.Equal(-500 / (2 * Math.PI * t) * Math.Log(1000 / r), m.At(r, 0).Head, 0.005);
    }

    [Fact]
    public void HeadSpecifiedWellHoldsItsHead()
    {
        Model m = Circle(0).Add("dtWellHspec", "Label", "W", "Domain", "D", "X,Y", "0, 0", "Radius", "0.3", "Head_at_well", "-2").Solve();
        Well w = m.BCSWellH[0].Well;
        Assert.Equal(-2, m.At(0.3, 0).Head, 3);
        // Thiem inverted for a drop of 2: 2 · 2π · 200 / ln(1000/0.3) ≈ 2513.3 / 8.11 ≈ 309.8.
        Assert.Equal(2 * 2 * Math.PI * 200 / Math.Log(1000 / 0.3), w.Q(0), 1.0);
    }

    [Fact]
    public void InterDomainLineKeepsHeadAndDischargeContinuous()
    {
        DataSet ds = TestModel.New().Domain("A", 10, 0, 5).Domain("B", 10, 0, 20)
            .Line("dtLineHspec", "A", "left", new double[] { 0, 0, 0, 100 }, "External", true, "h_start", 10.0, "h_end", 10.0)
            .Line("dtLineHspec", "B", "right", new double[] { 200, 100, 200, 0 }, "External", true, "h_start", 5.0, "h_end", 5.0)
            .Line("dtLineQnspec", "A", "A bottom", new double[] { 100, 0, 0, 0 }, NoFlow)
            .Line("dtLineQnspec", "A", "A top", new double[] { 0, 100, 100, 100 }, NoFlow)
            .Line("dtLineQnspec", "B", "B top", new double[] { 100, 100, 200, 100 }, NoFlow)
            .Line("dtLineQnspec", "B", "B bottom", new double[] { 200, 0, 100, 0 }, NoFlow)
            .Add("dtLineHeter", "Label", "AB", "Domains_left", "A", "Domains_right", "B", "Coordinates", TestModel.Coords(100, 0, 100, 100), "Parameters_per_line", 4);
        Model m = ds.Solve();
        Spot a = m.At(99.9, 50), b = m.At(100.1, 50);
        // In series, 50 · (10 − h)/100 = 200 · (h − 5)/100 gives h = 6 and a discharge of 2.
        Assert.Equal(6, a.Head, 0.02);
        Assert.Equal(a.Head, b.Head, 0.02);
        Assert.Equal(2, a.QxQy.Real, 0.02);
        Assert.Equal(a.QxQy.Real, b.QxQy.Real, 0.02);
    }

    [Fact]
    public void LeakageOutOfTheLowerLevelEntersTheUpper()
    {
        DataSet ds = TwoLevels();
        // The upper domain's bottom half gets vertical conductivity 0.01, controlling the leakage
        // between the levels.
        ds.Tables["dtConfinedUnconfinedDomains"].Rows[0]["K3_vertical_bottom_half"] = "0.01";
        ds.Add("dtWellQspec", "Label", "W", "Domain", "L", "X,Y", "0, 0", "Radius", "0.2", "Discharge", "500");
        Model m = ds.Solve();
        Spot up = m.At(300, 100, 1), low = m.At(300, 100, 2);
        double[] lUp = m.VerticalLeakage(up, 0), lLow = m.VerticalLeakage(low, 0);
        // At (300, 100) water leaves the lower level through its top toward the pumped layer, so
        // its top leakage is negative.
        Assert.True(lLow[0] < 0);
        Assert.Equal(-lLow[0], lUp[1], 9);
        Assert.Equal(-m.Extraction(low), m.Extraction(up), 9);
        // The vertical resistance is 10/0.01 + 10/10 = 1001, the head difference divided by it
        // giving the leakage.
        Assert.Equal(lUp[1], (up.Head - low.Head) / (10 / 0.01 + 10 / 10.0), 9);
    }

    [Fact]
    public void RiversAndDrainsStopWithTheirConditions()
    {
        // Stage 5, conductance 2, base at 3, with the head around the ring at 0.
        object[] river = { "Stage_start", "5", "Stage_end", "5", "Conductance_start", "2", "Base_resisting_layer_start", "3", "Base_resisting_layer_end", "3" };
        DataSet ds = Circle(0)
            .Line("dtLineRiver", "D", "dry", new double[] { -500, 100, 500, 100 }, river.Concat(new object[] { "Dries_up", true }).ToArray())
            .Line("dtLineRiver", "D", "losing", new double[] { -500, -100, 500, -100 }, river)
            .Line("dtLineDrain2", "D", "high", new double[] { -500, 300, 500, 300 }, "h_start", "3", "h_end", "3", "Conductance_start", "1")
            .Line("dtLineDrain2", "D", "low", new double[] { -500, -300, 500, -300 }, "h_start", "-3", "h_end", "-3", "Conductance_start", "1");
        Model m = ds.Solve();
        Assert.Equal(0, m.BCLR[0].TotalQ(0), 9);
        // Length 1000 × conductance 2 × (base 3 − stage 5) = −4000.
        Assert.Equal(2 * (3 - 5) * 1000, m.BCLR[1].TotalQ(0), 6);
        // The high drain, at elevation 3 above the nearby heads, carries nothing.
        Assert.Equal(0, m.BCLD[0].TotalQ(0), 9);
        Assert.True(m.BCLD[1].TotalQ(0) > 0);
        // The low drain takes water out yet leaves the head above its elevation of −3.
        Assert.True(m.At(0, -300).Head > -3);
    }

    [Theory]
    [InlineData("dtLineHspec", "Coordinates", "0, 0\n0, 90", "'D': its boundary lines do not close")]
    [InlineData("dtLineQnspec", "Domain", "E", "dtLineQnspec 'top': unknown domain 'E'")]
    [InlineData("dtLineHspec", "h_start", "ten", "dtLineHspec 'left': h_start 'ten' is not a number")]
    public void InputErrorsNameTheRow(string table, string column, string value, string message)
    {
        DataSet ds = Strip(10, 5);
        // Only the named cell of the first row changes, so each message must name that table and
        // row.
        ds.Tables[table].Rows[0][column] = value;
        Assert.Contains(message, Assert.Throws<InputException>(() => Model.FromTables(ds)).Message);
    }

    [Fact]
    public void ReadOutOfAPointGivesItsConditionsNeighboursAndLeakageFactors()
    {
        DataSet ds = TwoLevels();
        DataRow up = ds.Tables["dtConfinedUnconfinedDomains"].Rows[0], low = ds.Tables["dtConfinedUnconfinedDomains"].Rows[1];
        up["Top_flux_or_head"] = "0.002";
        low["Condition_Bottom"] = "Head_dependent_flux";
        low["Bottom_flux_or_head"] = "-3";
        low["K3_vertical_top_half"] = "0.5";
        Model m = Model.FromTables(ds);
        var spot = new Spot(m.GetDomain(m.InsideDomain(10, 20, 1)), new CenterSpace.NMath.Core.DoubleComplex(10, 20), true, true);
        // Element 0 is the top condition, element 1 the bottom.
        TopBotCondition[] c = m.TopAndBottomCondition(spot);
        Assert.True(c[0].SpecFlux);
        Assert.Equal(0.002, c[0].SpecValue(spot.Z, 0));
        // At level 1 the next domain below is index 1, and −1 means none above.
        Assert.Equal(new[] { 1, -1 }, m.NextDomainsBelowAndAbove(10, 20, 1));
        Domain u = m.GetDomain(0), l = m.GetDomain(1);
        Assert.True(m.TopAndBottomCondition(new Spot(l, spot.Z, true, false))[1].SpecHead);
        double cSum = 10 / 10.0 + 10 / 0.5;
        // Resistances 10/10 + 10/0.5 = 21, with T = 200 on both levels, give √(21 · 200 · 200 /
        // 400) = √2100 ≈ 45.8.
        Assert.Equal(Math.Sqrt(cSum * 200 * 200 / 400), Domain.LeakageFactorTwo(u, l), 12);
        double d = 50;
        // No ring piece lies within 50 of the origin, so the result is −1 and d is left unchanged.
        Assert.Equal(-1, m.BCLH[0].ClosestSegment(new CenterSpace.NMath.Core.DoubleComplex(0, 0), ref d));
        Assert.Equal(50, d);
        int piece = m.BCLH[0].ClosestSegment(new CenterSpace.NMath.Core.DoubleComplex(1010, 5), ref d);
        // (1010, 5) lies 10 outside the ring, so a piece is found and d shrinks below 20.
        Assert.True(piece >= 0 && d < 20);
    }
}

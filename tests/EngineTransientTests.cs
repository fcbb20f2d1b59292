/*
 * Solves small groundwater models through the engine and checks the results against closed-form
 * answers and internal balances. Each test builds input tables with the TestModel helpers, most
 * often through Confined. It then solves them, which also makes the result Model.It, and reads
 * heads and fluxes back with At at a point, level and time step. The tests cover the time-step
 * layout, Theis drawdown, recharge carried by variable area sinks, the balance of storage and
 * leakage, and starting heads read from a file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Anaqsim;
using Xunit;

public class EngineTransientTests
{
    /// <summary>A confined 24-sided domain of radius R with head 0 around it and a discharge-specified well at its centre.</summary>
    static DataSet Confined(double radius, string storativity = "1e-4")
    {
        // Twenty-five points from angle 0 to 2π in steps of π/12. The last point repeats the
        // first, so the ring closes.
        double[] xy = Enumerable.Range(0, 25).SelectMany(i => new[] { radius * Math.Cos(i * Math.PI / 12), radius * Math.Sin(i * Math.PI / 12) }).ToArray();
        // Top 0, bottom -20 and K 10 give the transmissivity 10 × 20 = 200 that the Theis check
        // uses.
        DataSet ds = TestModel.New().Domain("D", 0, -20, 10);
        // Domain takes no storativity, so it is set on the domain row afterwards, as text like the
        // other cells.
        ds.Tables["dtConfinedUnconfinedDomains"].Rows[0]["Storativity"] = storativity;
        // The ring holds head 0 on the outer boundary, so a head inside reads directly as minus
        // the drawdown. The well sits at the origin with radius 0.2 and discharge 500.
        return ds.Line("dtLineHspec", "D", "ring", xy, "External", true, "h_start", "0", "h_end", "0")
            .Add("dtWellQspec", "Label", "W", "Domain", "D", "X,Y", "0, 0", "Radius", "0.2", "Discharge", "500");
    }

    /// <summary>
    /// Theis well function W(u), the exponential integral E1(u), summed by its series -γ - ln u + u
    /// - u²/(2·2!) + .... The tests here use u at most 0.0113, where 59 terms are far more than
    /// enough.
    /// </summary>
    static double Theis(double u)
    {
        double w = -0.5772156649 - Math.Log(u), term = 1;
        for (int k = 1; k < 60; k++)
        {
            // One factor per pass turns term into (-u)^k / k!, with no separate powers or
            // factorials.
            term *= -u / k;
            // Subtracting (-u)^k / (k·k!) adds u for k = 1 and subtracts u²/4 for k = 2, which
            // matches the signs of the series.
            w -= term / k;
        }
        return w;
    }

    /// <summary>Storage is balanced over the whole domain also where only the rings near the well have basis points.</summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void WellDrawdownFollowsTheis(bool domainGrid)
    {
        // Basis points reach only 600 from the well, at spacing 100. Ten steps growing by 1.5 fill
        // one period of length 1, so the last step ends at time 1.
        DataSet ds = Confined(5000)
            .Add("dtWellBasisPoints", "Label", "near", "Well_Labels", "W", "Radius", "600", "Spacing", "100")
            .Add("dtTimeSteps", "Period_length", "1", "Steps_in_period", 10, "Step_multiplier", "1.5");
        // The second case adds a basis grid of spacing 1000 over the whole domain, and both cases
        // must give the same drawdown.
        if (domainGrid) ds.Add("dtAreaVarDom", "Label", "S", "Domain", "D", "Spacing", "1000");
        Model m = ds.Solve();
        // A time-step table makes the model transient.
        Assert.False(m.Steady);
        // Times has one entry more than there are steps, and Times[k + 1] is the end of step k.
        // Times[last + 1] is therefore 1 here.
        int last = m.NTimeStepsTotal - 1;
        foreach (double r in new[] { 20.0, 100, 300 })
        {
            // At r = 100: u = 100²·1e-4/(4·200·1) = 0.00125, W ≈ 6.108, and s = 500/(4π·200)·W ≈
            // 0.199·6.108 ≈ 1.215. By time 1 drawdown spreads only about √(2.25·200·1/1e-4) ≈
            // 2100, well inside the ring at 5000, so the infinite-aquifer formula holds.
            double theis = 500 / (4 * Math.PI * 200) * Theis(r * r * 1e-4 / (4 * 200 * m.Times[last + 1]));
            // The head is read at (r, 1) on level 1 at the last step, and may be 3% off the
            // formula.
            Assert.Equal(theis, -m.At(r, 1, 1, last).Head, theis * 0.03);
        }
    }

    [Fact]
    public void TimeStepsGrowByTheMultiplierWithinEachPeriod()
    {
        // Period 1 has length 7 in 3 doubling steps: dt + 2dt + 4dt = 7 gives dt = 1, so the steps
        // end at 1, 3 and 7. Period 2 has length 5 in 2 equal steps of 2.5, ending at 9.5 and 12.
        DataSet ds = Confined(1000).Add("dtTimeSteps", "Period_length", "7", "Steps_in_period", 3, "Step_multiplier", "2")
            .Add("dtTimeSteps", "Period_length", "5", "Steps_in_period", 2, "Step_multiplier", "1");
        // FromTables is enough here, because the time-step layout needs no solve.
        Model m = Model.FromTables(ds);
        Assert.Equal(new[] { 0, 1, 3, 7, 9.5, 12 }, m.Times);
        Assert.Equal(5, m.NTimeStepsTotal);
        // Steps 0 to 2 fall in period index 0, and steps 3 and 4 fall in period index 1.
        Assert.Equal(new[] { 0, 0, 0, 1, 1 }, Enumerable.Range(0, 5).Select(m.PeriodFromTimeStep));
        Assert.Equal("period 2, step 1, time 9.5", m.PeriodAndStepandTime[4]);
    }

    [Fact]
    public void VariableAreaSinkCarriesRechargeAtItsBasisPoints()
    {
        // Recharge is given at three points of a surface. The area sink over the whole domain,
        // with spacing 400 in a disc of radius 1000, takes its top surface from it.
        DataSet ds = Confined(1000)
            .Add("dtSVASSurfaces", "Label", "recharge", "Surface_data_points", "-1000, 0, 0.001\n1000, 0, 0.003\n0, 1000, 0.002")
            .Add("dtAreaVarDom", "Label", "S", "Domain", "D", "Spacing", "400", "Top_surface", "recharge");
        Model m = ds.Solve();
        // At each basis point of the domain the steady extraction must equal minus the recharge
        // there to 9 digits, and the two extraction routines must agree.
        foreach (VerticalPoint v in m.Domains[0].Samples)
        {
            Spot sp = m.At(v.P.Z.Real, v.P.Z.Imaginary);
            // SpecValue at time 0 reads the recharge rate from the top condition at that point.
            double recharge = m.TopAndBottomCondition(sp)[0].SpecValue(sp.Z, 0);
            Assert.Equal(-recharge, m.Extraction(sp), 9);
            Assert.Equal(m.Extraction(sp), m.Extraction2(sp, 0), 9);
        }
        // Without at least a few samples, the loop above could pass by checking nothing.
        Assert.True(m.Domains[0].Samples.Count > 10);
    }

    [Fact]
    public void AreaSinkByPolygonRechargesOnlyInsideIt()
    {
        // Recharge N = 0.001 on a disc a = 300 of an island R = 1000 with head 20 around it; T = 50.
        Model m = TestModel.New().Domain("D", 10, 0, 5).Line("dtLineHspec", "D", "ring", TestModel.Ring(1000), "External", true, "h_start", "20", "h_end", "20")
            .Add("dtSVASSurfaces", "Label", "N", "Surface_data_points", "0, 0, 0.001\n100, 0, 0.001\n0, 100, 0.001")
            .Add("dtAreaVarPoly", "Label", "disc", "Domain", "D", "Spacing", "50", "Top_surface", "N", "Coordinates", TestModel.Coords(TestModel.Ring(300))).Solve();
        // rise = N a²/(2T) = 0.001·300²/(2·50) = 0.9. Inside the disc the parabola N(a² - r²)/(4T)
        // adds rise/2 at the centre, so h(0) = 20 + 0.45 + 0.9·ln(3.33) ≈ 21.53.
        double rise = 0.001 * 300 * 300 / (2 * 50);
        Assert.Equal(20 + rise / 2 + rise * Math.Log(1000 / 300.0), m.At(0, 1).Head, 0.03);
        // Outside the disc h = 20 + rise·ln(R/r). At 600 this gives 20 + 0.9·ln(1.667) ≈ 20.46,
        // and at 900 it gives 20 + 0.9·ln(1.111) ≈ 20.09.
        foreach (double r in new[] { 600.0, 900 }) Assert.Equal(20 + rise * Math.Log(1000 / r), m.At(r, 1).Head, 0.03);
    }

    [Fact]
    public void StorageAndLeakageBalanceTheAreaSinkAtBasisPoints()
    {
        // A domain-wide area-sink grid at spacing 500, plus two equal steps of length 1 in one
        // period.
        DataSet ds = Confined(2000).Add("dtAreaVarDom", "Label", "S", "Domain", "D", "Spacing", "500")
            .Add("dtTimeSteps", "Period_length", "2", "Steps_in_period", 2, "Step_multiplier", "1");
        // A head-dependent flux at the bottom, with head 1, adds vertical leakage. Leakage and
        // storage both then take part in the balance at step 1.
        ds.Tables["dtConfinedUnconfinedDomains"].Rows[0]["Condition_Bottom"] = "Head_dependent_flux";
        ds.Tables["dtConfinedUnconfinedDomains"].Rows[0]["Bottom_flux_or_head"] = "1";
        Model m = ds.Solve();
        VerticalPoint v = m.Domains[0].Samples[3];
        Spot sp = m.At(v.P.Z.Real, v.P.Z.Imaginary, 1, 1);
        // Storage flux is nonzero at step 1, so zeros alone cannot meet the balance below.
        Assert.NotEqual(0, m.FluxIntoStorage(sp, 1));
        Assert.Equal(m.Extraction(sp, 1), m.Extraction2(sp, 1), 9);
        // At the basis point, the area-sink extraction equals the summed leakage plus the flux
        // into storage, to 12 digits.
        Assert.Equal(m.Extraction2(sp, 1), m.VerticalLeakage(sp, 1).Sum() + m.FluxIntoStorage(sp, 1), 12);
    }

    [Fact]
    public void InitialHeadsRoundTripThroughTheirFiles()
    {
        // A steady run supplies the heads. A transient copy of the same model, with a single step,
        // reads them back as its starting heads.
        Model steady = Confined(1000).Solve();
        DataSet transient = Confined(1000).Add("dtTimeSteps", "Period_length", "1", "Steps_in_period", 1, "Step_multiplier", "1");
        string ihl = Path.GetTempFileName(), hds = Path.GetTempFileName();
        try
        {
            // HeadLocations lists where the transient model needs starting heads, and WriteHeads
            // puts them in the first file. SaveInitialHeads then writes the steady heads at those
            // places into the second file.
            Model.WriteHeads(ihl, Model.FromTables(transient).HeadLocations());
            Assert.True(steady.SaveInitialHeads(ihl, hds));
            // The file source is set on the tables before FromTables builds the model that reads
            // it.
            transient.Set("dtGeneral", "Starting_heads_source", "file").Set("dtGeneral", "Starting_heads_file", hds);
            Model m = Model.FromTables(transient);
            // The heads file holds one entry per basis point plus one more. The well's starting
            // head is checked separately below.
            Assert.Equal(m.Domains[0].Samples.Count + 1, Model.ReadHeads(hds).Count);
            // At each basis point, the previous head at step 0 equals the steady head there.
            foreach (VerticalPoint v in m.Domains[0].Samples) Assert.Equal(steady.At(v.P.Z.Real, v.P.Z.Imaginary).Head, m.PreviousHead(v.P, 0), 12);
            // The well's initial head equals the steady head at its radius, 0.2 from the centre.
            Assert.Equal(steady.At(0.2, 0).Head, m.BCSWellQ[0].Hwell_initial, 12);
        }
        finally
        {
            // GetTempFileName created both files, so both are deleted whatever the outcome.
            File.Delete(ihl);
            File.Delete(hds);
        }
    }
}

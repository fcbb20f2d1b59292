using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>
    /// Reports of well and line-boundary discharges, well heads, discharge across external
    /// boundaries and polylines, and vertical leakage over areas: one row per solved step (one
    /// row for a steady model), mode "log" or "csv" (see Table).
    /// </summary>
    public partial class Model
    {
        public string CheckHSpecWellQ(string mode, string file)
        {
            return Report(mode, file, "Discharge of head-specified wells", BCSWellH.Select(w => w.Label).ToList(), (k, j) => BCSWellH[j].Well.Q(k));
        }

        /// <summary>Head at each discharge-specified well (single-domain, then multi-domain at its first domain), as ContributionTotal gives it at the well.</summary>
        public string CheckQSpecWellH(string mode, string file)
        {
            var wells = BCSWellQ.Select(w => w.Well).Concat(BCMWellQ.Select(w => w.Well[0])).ToList();
            return Report(mode, file, "Head at discharge-specified wells", BCSWellQ.Select(w => w.Label).Concat(BCMWellQ.Select(w => w.Label)).ToList(), (k, j) => HeadAt(wells[j].Spwell, k));
        }

        public string CheckQSpecMultiWellQs(string mode, string file)
        {
            var wells = BCMWellQ.SelectMany(w => w.Well.Select(x => Tuple.Create(w.Label + ": " + x.Domain.Label, x))).ToList();
            return Report(mode, file, "Discharge per domain of discharge-specified multi-domain wells", wells.Select(w => w.Item1).ToList(), (k, j) => wells[j].Item2.Q(k));
        }

        public string CheckHSpecLinesinkQ(string mode, string file)
        {
            return Report(mode, file, "Discharge of head-specified line boundaries (water taken from the aquifer; for external lines the outflow across them)",
                BCLH.Select(b => b.Label).ToList(), (k, j) => BCLH[j].TotalQ(k));
        }

        /// <summary>River discharges per reach, or grouped: reaches 'name:#n' (from the river import) add up under 'name'.</summary>
        public string CheckRiverLinesinkQ(bool individual, string mode, string file)
        {
            var groups = BCLR.GroupBy(b => individual ? b.Label : RiverName(b.Label)).ToList();
            return Report(mode, file, individual ? "Discharge of river reaches (water taken from the aquifer)" : "Discharge of rivers, reaches grouped (water taken from the aquifer)",
                groups.Select(g => g.Key).ToList(), (k, j) => groups[j].Sum(b => b.TotalQ(k)));
        }

        internal static string RiverName(string label)
        {
            int i = label.IndexOf(":#", StringComparison.Ordinal);
            return i < 0 ? label : label.Substring(0, i);
        }

        /// <summary>Outflow across each external line boundary and in total (negative: inflow).</summary>
        public string DischargesAcrossExternalBoundaries(string mode, string file)
        {
            var lines = BCLH.Cast<LineBoundary>().Concat(BCLQn).Concat(BCL3rd).Where(b => b.External).ToList();
            var names = lines.Select(b => b.Label).ToList();
            if (names.Count > 0) names.Add("Total");
            return Report(mode, file, "Discharge out of the model across external boundaries (negative: inflow)", names,
                (k, j) => j < lines.Count ? lines[j].TotalQ(k) : lines.Sum(b => b.TotalQ(k)));
        }

        /// <summary>
        /// Discharge across the polyline through the spots toward the right of its direction in a
        /// step, each segment in the domain of its first spot. Thread-safe (own probes only).
        /// </summary>
        public double QbetweenPolyline(Spot[] pts, int timeIndex)
        {
            double q = 0;
            for (int i = 0; i + 1 < pts.Length; i++) q += FluxAcross(pts[i].Domain, pts[i].C, pts[i + 1].C, timeIndex, 4);
            return q;
        }

        static readonly double[] GaussX = { -0.9602898564975363, -0.7966664774136267, -0.5255324099163290, -0.1834346424956498, 0.1834346424956498, 0.5255324099163290, 0.7966664774136267, 0.9602898564975363 };
        static readonly double[] GaussW = { 0.1012285362903763, 0.2223810344533745, 0.3137066458778873, 0.3626837833783620, 0.3626837833783620, 0.3137066458778873, 0.2223810344533745, 0.1012285362903763 };

        /// <summary>Discharge across the segment a-b toward its right, by 8-point Gauss-Legendre quadrature on each of its equal parts.</summary>
        internal static double FluxAcross(Domain d, Complex a, Complex b, int step, int parts)
        {
            double len = (b - a).Magnitude;
            if (len == 0) return 0;
            Complex n = -Complex.ImaginaryOne * (b - a) / len, h = (b - a) / parts;
            double q = 0;
            for (int p = 0; p < parts; p++)
            {
                for (int i = 0; i < GaussX.Length; i++)
                {
                    q += GaussW[i] * new Probe(d, a + h * (p + 0.5 + 0.5 * GaussX[i])).Qn(step, n);
                }
            }
            return q * len / parts / 2;
        }

        /// <summary>
        /// Vertical leakage over a domain's outline (source "Domain") or a polygon (coordinates
        /// text) in a step, positive downward: [0] into the top of the model, [k] through the
        /// bottom of level k. The area is sampled at about the given number of points on a grid
        /// and their mean times the area taken, level by level where domains lie.
        /// </summary>
        public double[] VerticalLeakagePolygon(string source, int points, string domain, string coords, int timeIndex)
        {
            Func<Complex, bool> inside;
            double area;
            List<Complex> extent;
            if (source == "Domain")
            {
                Domain d = Domains.FirstOrDefault(x => x.Label == domain) ?? throw new InputException("dtLeakagePolygonArea: unknown domain '" + domain + "'");
                inside = d.InOutline;
                area = d.Area(out _);
                extent = d.Loops.SelectMany(l => l).ToList();
            }
            else
            {
                Complex[] poly = ParseCoordinates(coords, "dtLeakagePolygonArea Coordinates", 3);
                inside = z => Domain.InLoop(poly, z);
                area = Math.Abs(Enumerable.Range(0, poly.Length).Sum(i => poly[i].Real * poly[(i + 1) % poly.Length].Imaginary - poly[(i + 1) % poly.Length].Real * poly[i].Imaginary) / 2);
                extent = poly.ToList();
            }
            double x0 = extent.Min(z => z.Real), x1 = extent.Max(z => z.Real), y0 = extent.Min(z => z.Imaginary), y1 = extent.Max(z => z.Imaginary);
            double s = Math.Sqrt((x1 - x0) * (y1 - y0) / Math.Max(1, points));
            var sum = new double[MaximumLevel + 1];
            int n = 0;
            for (double x = x0 + s / 2; x < x1; x += s)
            {
                for (double y = y0 + s / 2; y < y1; y += s)
                {
                    if (!inside(new Complex(x, y))) continue;
                    n++;
                    bool top = true;
                    for (int level = 1; level <= MaximumLevel; level++)
                    {
                        int i = InsideDomain(x, y, level);
                        if (i < 0) continue;
                        double[] l = VerticalLeakage(new Spot(Domains[i], new DoubleComplex(x, y), true, false), timeIndex);
                        if (top) sum[0] -= l[0];
                        top = false;
                        sum[level] += l[1];
                    }
                }
            }
            return sum.Select(v => n == 0 ? 0 : v * area / n).ToArray();
        }

        /// <summary>VerticalLeakagePolygon of every row of the leakage-area table (named by its domain for Domain rows, else its label) in every solved step.</summary>
        public string WriteLeakagePolygonAreas(Program p, string mode, string file)
        {
            const string title = "Vertical leakage over areas (positive downward)";
            if (MaxSolveTimeStep < 0) return title + ": the model is not solved";
            var rows = new List<object[]>();
            try
            {
                foreach (DataRow r in p.dtLeakagePolygonArea.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted))
                {
                    var row = new InputRow(r);
                    string source = row.Text("Polygon_Source"), name = source == "Domain" ? row.Text("Domain") : row.Label;
                    for (int k = 0; k <= MaxSolveTimeStep; k++)
                    {
                        double[] l = VerticalLeakagePolygon(source, row.Int("Points_Evaluated", 2500), row.Text("Domain"), row.Text("Coordinates"), k);
                        rows.Add(new[] { name, TimeOf(k) }.Concat(l.Cast<object>()).ToArray());
                    }
                }
            }
            catch (InputException e)
            {
                return title + ": input error: " + e.Message;
            }
            if (rows.Count == 0) return title + ": no leakage areas given";
            var header = new[] { "Area", "Time", "Into top of model" }.Concat(Enumerable.Range(1, MaximumLevel).Select(k => "Through bottom of level " + k.ToString(CultureInfo.InvariantCulture))).ToArray();
            return Table(mode, file, title, header, rows);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>
    /// Pathlines traced through the solved velocities (v = Q / (saturated thickness x porosity))
    /// from the start points of the pathline tables, downstream (forward) or upstream (backward).
    /// The tracer is two-dimensional: a pathline stays on the level of its Start_level (1.5 = the
    /// middle of level 1) and moves from domain to domain of that level; its elevation keeps the
    /// start's relative depth in the saturated thickness. It ends when captured by a well that is
    /// a sink in the tracing direction (within the well radius, or a thousandth of the longest
    /// step) or by crossing a line-sink piece that is one, when it leaves every domain of the
    /// level or the plot window, at the total time, at a stagnation point, or (transient, not
    /// frozen) at the end or start of the solved time.
    /// </summary>
    public static class Pathline
    {
        public static List<PathlineArchive> pathlineArchives = new List<PathlineArchive>();
        public static List<double[]> areaxpoly = new List<double[]>(), areaypoly = new List<double[]>();
        public static List<string> arealabel = new List<string>();
        /// <summary>Every pathline traced last, including those Capture_constrain leaves out.</summary>
        static readonly List<PathlineArchive> traced = new List<PathlineArchive>();
        static double startTime, totalTime = 1e30, markerIncrement = 1e30, maxStep = 1;
        static bool freeze, constrain, backward;
        /// <summary>Capture_wells, Capture_lines and the selected ones (Wells_Selected and LineBoundaries_Selected); null when blank.</summary>
        static string[] captureWells, captureLines, selected;
        const int MaxSteps = 20000;

        /// <summary>Reads the settings; the longest step is Magnitude_longest times the window length.</summary>
        public static void Settings(DataTable dt, double windowLength)
        {
            var r = new InputRow(dt.Rows[0]);
            startTime = r.Real("Start_time", 0);
            freeze = r.Flag("Freeze_transient");
            constrain = r.Flag("Capture_constrain");
            backward = r.Text("Direction") == "upstream";
            totalTime = r.Real("Total_time", 1e30);
            markerIncrement = r.Real("Time_marker_increment", 1e30);
            maxStep = r.Real("Magnitude_longest", 0.01) * windowLength;
            captureWells = Names(r.Text("Capture_wells"));
            captureLines = Names(r.Text("Capture_lines"));
            selected = Names(r.Text("Wells_Selected") + "," + r.Text("LineBoundaries_Selected"));
        }

        static string[] Names(string text)
        {
            string[] n = text.Split(Constant.Comma).Select(s => s.Trim()).Where(s => s != "").ToArray();
            return n.Length == 0 ? null : n;
        }

        /// <summary>Start levels from a comma list, e.g. "1.5, 2.25"; throws FormatException for anything else.</summary>
        public static double[] SetPathlineLevels(string text)
        {
            return text.Split(Constant.Comma).Select(s => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
        }

        static IEnumerable<InputRow> Rows(DataTable dt) => dt.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => new InputRow(r));

        static double[] Levels(InputRow r) => r.Text("Start_level") == "" ? new[] { 1.5 } : SetPathlineLevels(r.Text("Start_level"));

        static IEnumerable<(string, Well)> AllWells(Model m) => m.BCSWellQ.Select(w => (w.Label, w.Well)).Concat(m.BCSWellH.Select(w => (w.Label, w.Well)))
            .Concat(m.BCMWellQ.SelectMany(w => w.Well.Select(x => (w.Label, x))));

        /// <summary>
        /// Traces the pathlines of the tables: single points, Number points along a line, points
        /// at Spacing inside an area (whose polygon is kept for drawing when plotAreaPolygons),
        /// Points_per_circle points on a circle, and on a circle of twice the radius around each
        /// well named (on the well's level when Start_level is blank). With startPointsOnly the
        /// archives hold only the start points.
        /// </summary>
        public static void LoadPathlineTables(DataTable single, DataTable line, DataTable area, DataTable circle, DataTable well, double[] window, bool plotAreaPolygons, bool startPointsOnly)
        {
            Model m = Model.It;
            foreach (var list in new System.Collections.IList[] { pathlineArchives, areaxpoly, areaypoly, arealabel, traced }) list.Clear();
            var starts = new List<(string label, Complex z, double[] levels)>();
            foreach (InputRow r in Rows(single)) starts.Add((r.Label, r.Point("X,Y"), Levels(r)));
            foreach (InputRow r in Rows(line)) starts.AddRange(AlongLine(r.Coordinates(), r.Int("Number", 10)).Select(z => (r.Label, z, Levels(r))));
            foreach (InputRow r in Rows(area))
            {
                Complex[] c = r.Coordinates();
                double s = r.Real("Spacing");
                if (s <= 0) throw r.Error("Spacing must be positive");
                for (double x = c.Min(p => p.Real) + s / 2; x < c.Max(p => p.Real); x += s)
                {
                    for (double y = c.Min(p => p.Imaginary) + s / 2; y < c.Max(p => p.Imaginary); y += s)
                    {
                        if (Domain.InLoop(c, new Complex(x, y))) starts.Add((r.Label, new Complex(x, y), Levels(r)));
                    }
                }
                if (!plotAreaPolygons) continue;
                Complex[] closed = Model.Closed(c).ToArray();
                areaxpoly.Add(closed.Select(p => p.Real).ToArray());
                areaypoly.Add(closed.Select(p => p.Imaginary).ToArray());
                arealabel.Add(r.Label);
            }
            foreach (InputRow r in Rows(circle)) starts.AddRange(Ring(r.Point("X,Y"), r.Real("Radius"), r.Int("Points_per_circle", 8)).Select(z => (r.Label, z, Levels(r))));
            foreach (InputRow r in Rows(well))
            {
                foreach (string name in r.Text("Well_Labels").Split(Constant.Comma).Select(s => s.Trim()))
                {
                    List<Well> ws = AllWells(m).Where(x => x.Item1 == name).Select(x => x.Item2).ToList();
                    bool own = r.Text("Start_level") == "";
                    foreach (Well w in ws.Where((w, i) => own || ws.FindIndex(x => x.Spwell.C == w.Spwell.C) == i))
                        starts.AddRange(Ring(w.Spwell.C, 2 * w.Radius, r.Int("Points_per_circle", 8)).Select(z => (r.Label, z, own ? new[] { w.Domain.Level + 0.5 } : Levels(r))));
                }
            }
            foreach (var s in starts)
            {
                foreach (double level in s.levels)
                {
                    PathlineArchive a = Trace(m, s.label, s.z, level, window, startPointsOnly);
                    if (a == null) continue;
                    traced.Add(a);
                    if (!constrain || (selected == null ? Listed(a) : a.CapturedBy != null && selected.Contains(a.CapturedBy))) pathlineArchives.Add(a);
                }
            }
        }

        static IEnumerable<Complex> Ring(Complex c, double radius, int n) => Enumerable.Range(0, n).Select(k => c + Complex.FromPolarCoordinates(radius, 2 * Math.PI * k / n));

        /// <summary>n points evenly spaced along the polyline, from its start to its end.</summary>
        static IEnumerable<Complex> AlongLine(Complex[] c, int n)
        {
            double total = Enumerable.Range(1, c.Length - 1).Sum(i => (c[i] - c[i - 1]).Magnitude);
            for (int k = 0; k < n; k++)
            {
                double s = n < 2 ? 0 : total * k / (n - 1);
                int i = 1;
                for (; i < c.Length - 1 && s > (c[i] - c[i - 1]).Magnitude; i++) s -= (c[i] - c[i - 1]).Magnitude;
                double len = (c[i] - c[i - 1]).Magnitude;
                yield return c[i - 1] + (len == 0 ? 0 : Math.Min(1, s / len)) * (c[i] - c[i - 1]);
            }
        }

        /// <summary>Captured by a well or line named in Capture_wells / Capture_lines (any, when blank).</summary>
        static bool Listed(PathlineArchive a) => a.CapturedBy != null && ((a.ByWell ? captureWells : captureLines)?.Contains(a.CapturedBy) ?? true);

        /// <summary>Time step whose velocities move a pathline from time t in the direction dir.</summary>
        static int Step(Model m, double t, double dir)
        {
            if (m.Steady) return 0;
            int last = Math.Max(0, m.MaxSolveTimeStep);
            for (int k = 0; k < last; k++)
            {
                if (dir > 0 ? t < m.Times[k + 1] : t <= m.Times[k + 1]) return k;
            }
            return last;
        }

        static Complex Velocity(Domain d, Complex p, int step, out double head)
        {
            var probe = new Probe(d, p);
            head = probe.Head(step);
            return probe.Discharge(step) / (Math.Max(d.SatThickness(head), d.AlmostDry * d.Thickness) * d.Porosity);
        }

        /// <summary>Elevation at relative depth f (0 top, 1 bottom) of the saturated (fresh) thickness.</summary>
        static double Elevation(Domain d, double head, double f)
        {
            double i = d.InterfaceElevation(head);
            return (i < 1e99 ? Math.Max(d.Bottom, i) : d.Bottom) + (1 - f) * d.SatThickness(head);
        }

        static double Cross(Complex a, Complex b) => a.Real * b.Imaginary - a.Imaginary * b.Real;

        /// <summary>Where segment p-q crosses segment a-b, as a fraction of p-q in (0, 1].</summary>
        static bool Crosses(Complex p, Complex q, Complex a, Complex b, out double s)
        {
            Complex r = q - p, e = b - a;
            double den = Cross(r, e);
            s = den == 0 ? double.NaN : Cross(a - p, e) / den;
            double u = den == 0 ? double.NaN : Cross(a - p, r) / den;
            return s > 0 && s <= 1 && u >= 0 && u <= 1;
        }

        static PathlineArchive Trace(Model m, string label, Complex z, double startLevel, double[] window, bool startOnly)
        {
            int level = (int)Math.Floor(startLevel);
            double f = startLevel - level, dir = backward ? -1 : 1;
            bool InWindow(Complex p) => p.Real >= window[0] && p.Real <= window[2] && p.Imaginary >= window[1] && p.Imaginary <= window[3];
            int k0 = m.InsideDomain(z.Real, z.Imaginary, level);
            if (k0 < 0 || !InWindow(z)) return null;
            Domain d = m.Domains[k0];
            Domain At(Complex p)
            {
                int k = m.InsideDomain(p.Real, p.Imaginary, level);
                return k < 0 ? d : m.Domains[k];
            }
            var wells = AllWells(m).Where(w => w.Item2.Domain.Level == level).ToList();
            var pieces = m.LineBoundaries().Where(b => !b.External && !(b is BCLineHeter) && b.Domain.Level == level)
                .SelectMany(b => b.Linesink.Where(e => !e.Doublet).Select(e => (b.Label, e))).ToList();
            double t = startTime, elapsed = 0, nextMarker = markerIncrement;
            int step = Step(m, freeze ? startTime : t, dir);
            Complex v = Velocity(d, z, step, out double head);
            double zEl = Elevation(d, head, f);
            var a = new PathlineArchive { PathlineLabel = label, StartPoint = Tuple.Create(z.Real, z.Imaginary, zEl, "Pathline start: " + label + ", level " + Constant.SingleString(startLevel)) };
            a.PathLine.Add(Tuple.Create(z.Real, z.Imaginary, zEl, 0.0));
            if (startOnly) return a;
            string end = null;
            for (int n = 0; end == null; n++)
            {
                if (n == MaxSteps) { end = "stopped after " + MaxSteps + " steps"; break; }
                if (!(v.Magnitude > 0)) { end = "stagnation point"; break; }
                var sinks = wells.Where(w => w.Item2.Q(step) * dir > 0).ToList();
                double ds = sinks.Select(w => 0.25 * (w.Item2.Spwell.C - z).Magnitude).Concat(new[] { maxStep }).Min();
                double dt = Math.Min(ds / v.Magnitude, totalTime - elapsed);
                if (!m.Steady && !freeze)
                {
                    double left = dir * ((dir > 0 ? m.Times[step + 1] : m.Times[step]) - t);
                    if (left > 0) dt = Math.Min(dt, left);
                }
                Complex F(Complex p) => dir * Velocity(At(p), p, step, out _);
                Complex k1 = dir * v, k2 = F(z + dt / 2 * k1), k3 = F(z + dt / 2 * k2), k4 = F(z + dt * k3);
                Complex zn = z + dt / 6 * (k1 + 2 * k2 + 2 * k3 + k4);
                double frac = 1;
                if (!InWindow(zn) || m.InsideDomain(zn.Real, zn.Imaginary, level) < 0)
                {
                    end = m.InsideDomain(zn.Real, zn.Imaginary, level) < 0 ? "left the model" : "left the plot window";
                    double lo = 0, hi = 1;
                    for (int i = 0; i < 30; i++)
                    {
                        double mid = (lo + hi) / 2;
                        Complex p = z + mid * (zn - z);
                        if (InWindow(p) && m.InsideDomain(p.Real, p.Imaginary, level) >= 0) lo = mid; else hi = mid;
                    }
                    frac = lo;
                }
                foreach (var (name, e) in pieces)
                {
                    if (e.PerLength(step) * dir > 0 && Crosses(z, zn, e.Sp1.C, e.Sp2.C, out double s) && s <= frac)
                    {
                        frac = s;
                        end = "captured by line " + name;
                        a.CapturedBy = name;
                    }
                }
                Complex zEnd = z + frac * (zn - z);
                for (; nextMarker <= elapsed + frac * dt; nextMarker += markerIncrement)
                {
                    Complex p = z + (nextMarker - elapsed) / dt * (zn - z);
                    a.VertexArrowLocations.Add(Tuple.Create(p.Real, p.Imaginary, zEl, v.Phase, label + ": time " + Constant.SingleString(nextMarker)));
                }
                foreach (var (name, w) in sinks.Where(w => LineBoundary.DistanceToSegment(w.Item2.Spwell.C, z, zEnd) <= Math.Max(w.Item2.Radius, 1e-3 * maxStep)))
                {
                    end = "captured by well " + name;
                    a.CapturedBy = name;
                    a.ByWell = true;
                    zEnd = w.Spwell.C;
                }
                z = zEnd;
                elapsed += frac * dt;
                t += dir * frac * dt;
                step = Step(m, freeze ? startTime : t, dir);
                d = At(z);
                if (!a.ByWell)
                {
                    v = Velocity(d, z, step, out head);
                    zEl = Elevation(d, head, f);
                }
                a.PathLine.Add(Tuple.Create(z.Real, z.Imaginary, zEl, elapsed));
                if (end != null) break;
                if (elapsed >= totalTime * (1 - 1e-12)) end = "total time reached";
                else if (!m.Steady && !freeze && dir > 0 && t >= m.Times[Math.Max(0, m.MaxSolveTimeStep) + 1]) end = "end of the solved time";
                else if (!m.Steady && !freeze && dir < 0 && t <= 0) end = "start of the simulation";
            }
            a.TerminatePoint = Tuple.Create(z.Real, z.Imaginary, zEl, "Pathline end: " + label + ", " + end + ", travel time " + Constant.SingleString(elapsed));
            return a;
        }

        /// <summary>Adds the time markers of every pathline whose projection falls on the profile line c0-c1 as (distance from c0, elevation).</summary>
        public static void ProfileArrowCoords(DoubleComplex c0, DoubleComplex c1, ChartSeries series)
        {
            foreach (var p in pathlineArchives.SelectMany(a => a.VertexArrowLocations)) PathlineArchive.AddProjected(c0, c1, p.Item1, p.Item2, p.Item3, series);
        }

        /// <summary>
        /// Which wells and lines captured how many of the pathlines traced last, for the run log:
        /// those of Capture_wells and Capture_lines (every capturing one when blank).
        /// </summary>
        public static string CapturedSummary()
        {
            if (traced.Count == 0) return "No pathlines have been traced; plot pathlines first.";
            var sb = new StringBuilder("Pathlines traced " + (backward ? "upstream" : "downstream") + ": " + traced.Count);
            foreach (bool byWell in new[] { true, false })
            {
                var by = traced.Where(a => a.CapturedBy != null && a.ByWell == byWell).ToList();
                foreach (string name in (byWell ? captureWells : captureLines) ?? by.Select(a => a.CapturedBy).Distinct().ToArray())
                    sb.Append("\n  captured by " + (byWell ? "well " : "line ") + name + ": " + by.Count(a => a.CapturedBy == name));
            }
            int other = traced.Count(a => a.CapturedBy != null && !Listed(a));
            if (other > 0) sb.Append("\n  captured by other wells or lines: " + other);
            sb.Append("\n  not captured: " + traced.Count(a => a.CapturedBy == null));
            return sb.ToString();
        }
    }
}

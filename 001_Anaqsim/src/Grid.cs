using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using CenterSpace.NMath.Core;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdPrimaries;

namespace Anaqsim
{
    /// <summary>
    /// A regular grid over the plot window of one level, at Model.It's plotted step: a surface
    /// to contour ("h" (also when blank), "dh" = head change over the step, "extraction",
    /// "interface", "SVAS top/bottom condition" of a surface) or the magnitudes and directions of
    /// a vector field ("v", "q", "Q"). Points outside every domain of the level are NaN.
    /// RA[i, j] is the value at x = Xmin + i dx, y = Ymin + j dy.
    /// </summary>
    public class Grid
    {
        public int Nx, Ny;
        public double Xmin, Xmax, Ymin, Ymax;
        public double[,] RA;
        public double MinValue = double.NaN, MaxValue = double.NaN, MinContour, MaxContour, ActualIncrement;
        /// <summary>Why SubtractGrid refused, for the run log.</summary>
        public string Message = "";
        string surface;
        Complex[,] vectors;
        /// <summary>The grid file SaveBinary wrote last: the saved grid that SubtractGrid uses.</summary>
        static string savedFile;
        const string FileTag = "AnAqSim contour grid 1";

        Grid() { }

        /// <summary>The grid over window {xmin, ymin, xmax, ymax} with npoints along its longer side (square cells).</summary>
        public Grid(double[] window, int npoints, string surface, int level, int surfaceIndex)
        {
            this.surface = surface;
            Xmin = window[0]; Ymin = window[1]; Xmax = window[2]; Ymax = window[3];
            double cell = Math.Max(Xmax - Xmin, Ymax - Ymin) / (Math.Max(npoints, 2) - 1);
            Nx = Math.Max(2, (int)Math.Round((Xmax - Xmin) / cell) + 1);
            Ny = Math.Max(2, (int)Math.Round((Ymax - Ymin) / cell) + 1);
            RA = new double[Nx, Ny];
            if (surface == "v" || surface == "q" || surface == "Q") vectors = new Complex[Nx, Ny];
            Model m = Model.It;
            int step = m.PlotStep;
            Parallel.For(0, Ny, j =>
            {
                for (int i = 0; i < Nx; i++)
                {
                    double v = Evaluate(m, i, j, level, step, surfaceIndex);
                    RA[i, j] = double.IsInfinity(v) ? double.NaN : v;
                }
            });
            Statistics();
        }

        double X(int i) => Xmin + i * (Xmax - Xmin) / (Nx - 1);
        double Y(int j) => Ymin + j * (Ymax - Ymin) / (Ny - 1);

        double Evaluate(Model m, int i, int j, int level, int step, int surfaceIndex)
        {
            var z = new Complex(X(i), Y(j));
            int k = m.InsideDomain(z.Real, z.Imaginary, level);
            if (k < 0) return double.NaN;
            Domain d = m.Domains[k];
            if (surface == "SVAS top/bottom condition") return m.SVASSurfaces[surfaceIndex].Value(z);
            if (surface == "extraction") return m.Extraction(new Spot(d, new DoubleComplex(z.Real, z.Imaginary), false, false), step);
            var p = new Probe(d, z);
            double head = p.Head(step);
            if (surface == "dh") return head - m.PreviousHead(p, step);
            if (surface == "interface")
            {
                double e = d.InterfaceElevation(head);
                return e > 1e99 ? double.NaN : e;
            }
            if (vectors == null) return head;
            Complex q = p.Discharge(step);
            if (surface != "Q") q /= Math.Max(d.SatThickness(head), d.AlmostDry * d.Thickness);
            if (surface == "v") q /= d.Porosity;
            vectors[i, j] = q;
            return q.Magnitude;
        }

        IEnumerable<double> Values => RA.Cast<double>().Where(v => !double.IsNaN(v));

        void Statistics()
        {
            bool any = Values.Any();
            MinValue = any ? Values.Min() : double.NaN;
            MaxValue = any ? Values.Max() : double.NaN;
        }

        /// <summary>
        /// Applies the contour Subtract option ("no", "yes: this - saved", "yes: saved - this")
        /// with the grid SaveBinary saved last; false, with Message saying why, when there is
        /// none or it has another shape or window.
        /// </summary>
        public bool SubtractGrid(string subtract)
        {
            Message = "";
            if (string.IsNullOrEmpty(subtract) || subtract == "no") return true;
            Grid saved;
            try
            {
                saved = savedFile == null ? null : Load(savedFile);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidDataException)
            {
                Message = "The saved contour grid " + savedFile + " can't be read: " + e.Message;
                return false;
            }
            if (saved == null)
            {
                Message = "No contour grid has been saved (Save Contour Grid Data), so none can be subtracted.";
                return false;
            }
            double tol = 1e-9 * (Math.Abs(Xmax - Xmin) + Math.Abs(Ymax - Ymin));
            if (saved.Nx != Nx || saved.Ny != Ny || new[] { saved.Xmin - Xmin, saved.Xmax - Xmax, saved.Ymin - Ymin, saved.Ymax - Ymax }.Any(v => Math.Abs(v) > tol))
            {
                Message = "The saved contour grid " + savedFile + " has " + saved.Nx + " x " + saved.Ny + " points over x " + Constant.SingleString(saved.Xmin) + " to " + Constant.SingleString(saved.Xmax) +
                    ", y " + Constant.SingleString(saved.Ymin) + " to " + Constant.SingleString(saved.Ymax) + "; this grid has " + Nx + " x " + Ny + " over another window or spacing, so they can't be subtracted.";
                return false;
            }
            double sign = subtract.Contains("saved - this") ? -1 : 1;
            for (int i = 0; i < Nx; i++)
            {
                for (int j = 0; j < Ny; j++) RA[i, j] = sign * (RA[i, j] - saved.RA[i, j]);
            }
            Statistics();
            return true;
        }

        /// <summary>Writes the grid as a binary .cgd file (tag, Nx, Ny, window, values) and makes it the saved grid that SubtractGrid uses.</summary>
        public void SaveBinary(string file)
        {
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write(FileTag);
                w.Write(Nx);
                w.Write(Ny);
                foreach (double v in new[] { Xmin, Xmax, Ymin, Ymax }) w.Write(v);
                for (int j = 0; j < Ny; j++)
                {
                    for (int i = 0; i < Nx; i++) w.Write(RA[i, j]);
                }
            }
            savedFile = file;
        }

        static Grid Load(string file)
        {
            using (var r = new BinaryReader(File.OpenRead(file)))
            {
                if (r.ReadString() != FileTag) throw new InvalidDataException("not a contour grid file");
                var g = new Grid { Nx = r.ReadInt32(), Ny = r.ReadInt32(), Xmin = r.ReadDouble(), Xmax = r.ReadDouble(), Ymin = r.ReadDouble(), Ymax = r.ReadDouble() };
                g.RA = new double[g.Nx, g.Ny];
                for (int j = 0; j < g.Ny; j++)
                {
                    for (int i = 0; i < g.Nx; i++) g.RA[i, j] = r.ReadDouble();
                }
                return g;
            }
        }

        /// <summary>Writes "x, y, value" rows (tab-separated for a .txt file) of the points inside the model.</summary>
        public void SaveAscii(string file)
        {
            string sep = file.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) ? "\t" : ",";
            Func<double, string> f = v => v.ToString(CultureInfo.InvariantCulture);
            using (var w = new StreamWriter(file))
            {
                w.WriteLine("x" + sep + "y" + sep + (surface ?? "value"));
                for (int j = 0; j < Ny; j++)
                {
                    for (int i = 0; i < Nx; i++)
                    {
                        if (!double.IsNaN(RA[i, j])) w.WriteLine(f(X(i)) + sep + f(Y(j)) + sep + f(RA[i, j]));
                    }
                }
            }
        }

        /// <summary>
        /// Sets the contour levels: the increment (0 or less: 1, 2 or 5 times a power of ten
        /// giving about 20 levels over the values) and the lowest and highest levels (NaN: the
        /// multiples of the increment inside the values).
        /// </summary>
        void Levels(double increment, double min, double max)
        {
            double range = MaxValue - MinValue;
            ActualIncrement = increment;
            if (!(increment > 0))
            {
                double raw = range > 0 ? range / 20 : 1, mag = Math.Pow(10, Math.Floor(Math.Log10(raw)));
                ActualIncrement = new[] { 1, 2, 5, 10 }.Select(f => f * mag).First(v => v >= raw * (1 - 1e-12));
            }
            MinContour = double.IsNaN(min) ? Math.Ceiling(MinValue / ActualIncrement - 1e-9) * ActualIncrement : min;
            MaxContour = double.IsNaN(max) ? Math.Floor(MaxValue / ActualIncrement + 1e-9) * ActualIncrement : max;
        }

        /// <summary>
        /// Contours by marching squares, one polyline per connected piece with the level as
        /// tooltip; levels at multiples of 5 increments go on "AnAqSim Contours-Heavy", the others
        /// on "AnAqSim Contours".
        /// </summary>
        public void DrawContours(vdScrollableControl.vdScrollableControl vd, double increment, double min, double max)
        {
            if (double.IsNaN(MinValue)) return;
            Levels(increment, min, max);
            var doc = vd.BaseControl.ActiveDocument;
            vdLayer thin = doc.Layers.Add("AnAqSim Contours"), heavy = doc.Layers.Add("AnAqSim Contours-Heavy");
            for (int n = 0; MinContour + n * ActualIncrement <= MaxContour + 1e-9 * ActualIncrement; n++)
            {
                double c = MinContour + n * ActualIncrement, five = c / (5 * ActualIncrement);
                if (Math.Abs(c) < 1e-12 * ActualIncrement) c = 0;
                vdLayer layer = Math.Abs(five - Math.Round(five)) < 1e-6 ? heavy : thin;
                foreach (List<Complex> line in Trace(c))
                {
                    vdPolyline pl = Model.AddPolyline(doc, line, surface + " contour: " + Constant.SingleString(c));
                    pl.Layer = layer;
                }
            }
        }

        /// <summary>The contour lines of one level, chained from the cell crossings (edge points shared by neighbouring cells).</summary>
        List<List<Complex>> Trace(double c)
        {
            var pos = new Dictionary<int, Complex>();
            var adj = new Dictionary<int, List<int>>();
            void Link(int a, int b)
            {
                foreach (var (p, q) in new[] { (a, b), (b, a) })
                {
                    if (!adj.TryGetValue(p, out var l)) adj[p] = l = new List<int>();
                    l.Add(q);
                }
            }
            for (int j = 0; j + 1 < Ny; j++)
            {
                for (int i = 0; i + 1 < Nx; i++)
                {
                    // corners: a (i, j), b (i+1, j), cc (i+1, j+1), d (i, j+1); edges bottom, right, top, left
                    double a = RA[i, j], b = RA[i + 1, j], cc = RA[i + 1, j + 1], d = RA[i, j + 1];
                    if (double.IsNaN(a + b + cc + d)) continue;
                    int[] id = { 2 * (j * Nx + i), 2 * (j * Nx + i + 1) + 1, 2 * ((j + 1) * Nx + i), 2 * (j * Nx + i) + 1 };
                    double[] v0 = { a, b, d, a }, v1 = { b, cc, cc, d };
                    Complex[] p0 = { new Complex(X(i), Y(j)), new Complex(X(i + 1), Y(j)), new Complex(X(i), Y(j + 1)), new Complex(X(i), Y(j)) };
                    Complex[] p1 = { p0[1], new Complex(X(i + 1), Y(j + 1)), new Complex(X(i + 1), Y(j + 1)), p0[2] };
                    var cut = new List<int>();
                    for (int k = 0; k < 4; k++)
                    {
                        if ((v0[k] >= c) == (v1[k] >= c)) continue;
                        cut.Add(id[k]);
                        pos[id[k]] = p0[k] + (c - v0[k]) / (v1[k] - v0[k]) * (p1[k] - p0[k]);
                    }
                    if (cut.Count == 2) Link(cut[0], cut[1]);
                    else if (cut.Count == 4 && ((a + b + cc + d) / 4 >= c) == (a >= c))
                    {
                        Link(cut[0], cut[1]);
                        Link(cut[2], cut[3]);
                    }
                    else if (cut.Count == 4)
                    {
                        Link(cut[0], cut[3]);
                        Link(cut[1], cut[2]);
                    }
                }
            }
            var lines = new List<List<Complex>>();
            var seen = new HashSet<int>();
            foreach (int start in adj.Keys.OrderBy(k => adj[k].Count).ToList())
            {
                if (seen.Contains(start)) continue;
                var line = new List<Complex>();
                for (int cur = start; cur >= 0;)
                {
                    seen.Add(cur);
                    line.Add(pos[cur]);
                    int next = adj[cur].Where(n => !seen.Contains(n)).DefaultIfEmpty(-1).First();
                    if (next < 0 && line.Count > 2 && adj[cur].Contains(start)) line.Add(pos[start]);
                    cur = next;
                }
                lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// Draws an arrow at each grid point inside the model on the active layer, the largest
        /// scale times the grid spacing long, with the magnitude as tooltip.
        /// </summary>
        public void DrawVectors(vdScrollableControl.vdScrollableControl vd, double scale)
        {
            if (vectors == null || !(MaxValue > 0)) return;
            var doc = vd.BaseControl.ActiveDocument;
            double longest = scale * Math.Min((Xmax - Xmin) / (Nx - 1), (Ymax - Ymin) / (Ny - 1));
            for (int i = 0; i < Nx; i++)
            {
                for (int j = 0; j < Ny; j++)
                {
                    if (double.IsNaN(RA[i, j]) || RA[i, j] == 0) continue;
                    Complex tail = new Complex(X(i), Y(j)), arrow = vectors[i, j] * longest / MaxValue, tip = tail + arrow;
                    Complex barb = -0.3 * arrow;
                    var pts = new[] { tip + barb * Complex.FromPolarCoordinates(1, 0.4), tip, tip + barb * Complex.FromPolarCoordinates(1, -0.4), tip, tail };
                    Model.AddPolyline(doc, pts, surface + " = " + Constant.SingleString(RA[i, j]));
                }
            }
        }
    }
}

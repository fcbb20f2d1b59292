/*
 * Samples a polyline at evenly spaced distances on one level, evaluates one chosen quantity at
 * each sample for every solved step, and turns that points-by-steps grid into a csv file or chart
 * series. Points fixes the sample positions and segment tangents. Values finds the domain under
 * each sample and calls Value once per step. Save and Series both rebuild the same grid from
 * Points and Values, and the public Save and Make methods only choose the quantity key. The grid
 * has MaxSolveTimeStep + 1 step columns, so it is empty until the model has been solved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using CenterSpace.NMath.Core;
using VectorDraw.Professional.vdFigures;

namespace Anaqsim
{
    /// <summary>
    /// A transient line-conditions line (dtLineConditionsTransient): Points_on_line points spaced
    /// evenly along a polyline on one level, where head, discharge tangent and normal to the line
    /// (normal: toward its right), extraction, leakage and storage flux are reported for every
    /// solved step, as csv files '&lt;root&gt;_TransientLine_&lt;Label&gt;_&lt;Suffix&gt;.csv' or charts.
    /// </summary>
    public class LineConditionsTransient
    {
        public string Label;
        public int Level;
        readonly Model m;
        readonly Complex[] vertices;
        readonly int points;

        /// <summary>
        /// Only Series reads this map, and only when several quantities are charted together, so
        /// any key passed that way must be listed here.
        /// </summary>
        static readonly Dictionary<string, string> Quantities = new Dictionary<string, string>
        {
            { "Head", "Head" }, { "DischargeTangent", "Discharge tangent to line" }, { "DischargeNormal", "Discharge normal to line" },
            { "ExtractionModel", "Extraction (model)" }, { "ExtractionHBased", "Extraction (from heads)" },
            { "LeakageTop", "Leakage out of top" }, { "LeakageBottom", "Leakage out of bottom" }, { "StorageFlux", "Flux into storage" },
        };

        internal LineConditionsTransient(Model m, string label, int level, Complex[] vertices, int points)
        {
            this.m = m;
            Label = label;
            Level = level;
            this.vertices = vertices;
            this.points = points;
        }

        /// <summary>The points: distance along the line, position and unit tangent of the segment they lie on.</summary>
        internal List<Tuple<double, Complex, Complex>> Points()
        {
            // Total polyline length, which spreads the sample points from the first vertex to the
            // last.
            double total = 0;
            for (int i = 1; i < vertices.Length; i++) total += (vertices[i] - vertices[i - 1]).Magnitude;
            var list = new List<Tuple<double, Complex, Complex>>();
            int seg = 1;
            double start = 0;
            for (int p = 0; p < points; p++)
            {
                // Points_on_line is at least 2 when read, so the divisor is never zero; with total
                // 30 and 4 points, d is 0, 10, 20 and 30.
                double d = total * p / (points - 1);
                // Moves to the segment holding d. The strict > keeps a point that falls exactly on
                // a vertex at the end of the earlier segment. The seg bound keeps the last point,
                // or one past the end by rounding, on the final segment. With vertices (0,0),
                // (10,0), (10,20), d = 20 moves to the second segment with start 10, giving
                // (10,10).
                while (seg < vertices.Length - 1 && d > start + (vertices[seg] - vertices[seg - 1]).Magnitude)
                {
                    start += (vertices[seg] - vertices[seg - 1]).Magnitude;
                    seg++;
                }
                Complex a = vertices[seg - 1], t = (vertices[seg] - a) / (vertices[seg] - a).Magnitude;
                // The position is the segment start plus the distance past that start, measured
                // along the unit tangent.
                list.Add(Tuple.Create(d, a + t * (d - start), t));
            }
            return list;
        }

        /// <summary>A quantity (a key of Quantities) at each point [p] in each solved step [k]; NaN where no domain of the level is.</summary>
        internal double[,] Values(string what)
        {
            var pts = Points();
            var v = new double[pts.Count, m.MaxSolveTimeStep + 1];
            for (int p = 0; p < pts.Count; p++)
            {
                Complex z = pts[p].Item2, t = pts[p].Item3;
                // A negative index means no domain of this level holds the point, so its whole row
                // stays NaN.
                int d = m.InsideDomain(z.Real, z.Imaginary, Level);
                // One Spot per point is built and reused for every step.
                var sp = d < 0 ? null : new Spot(m.Domains[d], new DoubleComplex(z.Real, z.Imaginary), true, true);
                for (int k = 0; k <= m.MaxSolveTimeStep; k++) v[p, k] = sp == null ? double.NaN : Value(what, sp, k, t);
            }
            return v;
        }

        double Value(string what, Spot sp, int k, Complex t)
        {
            switch (what)
            {
                case "Head": return Model.HeadAt(sp, k);
                case "DischargeTangent":
                case "DischargeNormal":
                    // -i times the tangent turns it clockwise, to the line's right: an eastward
                    // tangent 1 gives the normal -i, southward. The dot product then projects the
                    // discharge onto that direction.
                    Complex q = new Probe(sp.Domain, sp.C).Discharge(k), dir = what == "DischargeTangent" ? t : -Complex.ImaginaryOne * t;
                    return q.Real * dir.Real + q.Imaginary * dir.Imaginary;
                case "ExtractionModel": return m.Extraction(sp, k);
                case "ExtractionHBased": return m.Extraction2(sp, k);
                case "LeakageTop": return m.VerticalLeakage(sp, k)[0];
                case "LeakageBottom": return m.VerticalLeakage(sp, k)[1];
                // Any key not matched above gives the flux into storage.
                default: return m.FluxIntoStorage(sp, k);
            }
        }

        /// <summary>
        /// Times[k + 1] is the end time of step k, the same offset Model.TimeOf uses.
        /// </summary>
        string StepName(int k) => m.Steady ? "steady state" : "time " + Constant.SingleString(m.Times[k + 1]);

        /// <summary>
        /// Writes '&lt;fileRoot&gt;_TransientLine_&lt;Label&gt;_&lt;what&gt;.csv': distance, x, y, then the
        /// value of each solved step, one row per point. A file that can't be written throws.
        /// </summary>
        internal void Save(string fileRoot, string what)
        {
            var pts = Points();
            double[,] v = Values(what);
            var header = new[] { "Distance", "X", "Y" }.Concat(Enumerable.Range(0, v.GetLength(1)).Select(StepName)).ToArray();
            var rows = pts.Select((p, i) => new object[] { p.Item1, p.Item2.Real, p.Item2.Imaginary }.Concat(Enumerable.Range(0, v.GetLength(1)).Select(k => (object)v[i, k])).ToArray());
            // This calls TableLines directly rather than Model.Table, so a write failure is thrown
            // to the caller instead of being returned as text.
            System.IO.File.WriteAllLines(fileRoot + "_TransientLine_" + Label + "_" + what + ".csv", Model.TableLines(true, header, rows));
        }

        /// <summary>One series per solved step of the quantities along the line, against distance.</summary>
        internal List<ChartSeries> Series(params string[] what)
        {
            var pts = Points();
            var list = new List<ChartSeries>();
            foreach (string w in what)
            {
                double[,] v = Values(w);
                for (int k = 0; k < v.GetLength(1); k++)
                {
                    // Series names carry the quantity label only when several quantities share a
                    // chart, as for extraction.
                    var s = new ChartSeries((what.Length > 1 ? Quantities[w] + ", " : "") + StepName(k));
                    for (int p = 0; p < pts.Count; p++)
                    {
                        // Points with no domain are left out rather than plotted, so the series
                        // simply joins the points on either side of the gap.
                        if (!double.IsNaN(v[p, k])) s.XY.Add(new[] { pts[p].Item1, v[p, k] });
                    }
                    list.Add(s);
                }
            }
            return list;
        }

        void Chart(string yTitle, params string[] what)
        {
            new WindowChart(Series(what), new[] { "Distance along line", yTitle }, yTitle + " along line: " + Label);
        }

        public void SaveHeadData(string fileRoot) => Save(fileRoot, "Head");
        public void SaveDischargeTangentData(string fileRoot) => Save(fileRoot, "DischargeTangent");
        public void SaveDischargeNormalData(string fileRoot) => Save(fileRoot, "DischargeNormal");
        public void SaveLeakageTopData(string fileRoot) => Save(fileRoot, "LeakageTop");
        public void SaveLeakageBottomData(string fileRoot) => Save(fileRoot, "LeakageBottom");
        public void SaveStorageFluxData(string fileRoot) => Save(fileRoot, "StorageFlux");

        public void SaveExtractionData(string fileRoot)
        {
            // Both extraction estimates are written, each to its own file named by its key.
            Save(fileRoot, "ExtractionModel");
            Save(fileRoot, "ExtractionHBased");
        }

        public void MakeHeadPlot() => Chart("Head", "Head");
        public void MakeDischargeTangentPlot() => Chart("Discharge tangent to line", "DischargeTangent");
        public void MakeDischargeNormalPlot() => Chart("Discharge normal to line", "DischargeNormal");
        /// <summary>
        /// Plots the model extraction and the head-based extraction together, so each series name
        /// starts with its quantity label.
        /// </summary>
        public void MakeExtractionPlot() => Chart("Extraction", "ExtractionModel", "ExtractionHBased");
        public void MakeLeakageTopPlot() => Chart("Leakage out of top", "LeakageTop");
        public void MakeLeakageBottomPlot() => Chart("Leakage out of bottom", "LeakageBottom");
        public void MakeStorageFluxPlot() => Chart("Flux into storage", "StorageFlux");

        /// <summary>Draws the line on the active layer; its tooltip lets a drag write the new coordinates back to the table.</summary>
        public void PlotLine(vdScrollableControl.vdScrollableControl vd)
        {
            var doc = vd.BaseControl.ActiveDocument;
            var line = new vdPolyline();
            // Before its vertices are added, the polyline is bound to the document and given the
            // document's defaults. Its colour then follows its layer.
            line.SetUnRegisterDocument(doc);
            line.setDocumentDefaults();
            foreach (Complex z in vertices) line.AppendVertex(new VectorDraw.Geometry.Vertex(z.Real, z.Imaginary, 0));
            line.PenColor.ByLayer = true;
            line.ToolTip = "Transient Line Conditions: " + Label;
            doc.ActiveLayOut.Entities.AddItem(line);
        }
    }
}

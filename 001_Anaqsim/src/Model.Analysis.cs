using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>
    /// Analysis inputs read with the model (hydrograph points, transient line conditions), the
    /// hydrographs, and the table writer every report uses: mode "log" returns the text, mode
    /// "csv" writes the file and returns a line naming it.
    /// </summary>
    public partial class Model
    {
        public List<HydrographPoint> HydrographPts = new List<HydrographPoint>();
        public List<LineConditionsTransient> LineCondTrans = new List<LineConditionsTransient>();

        internal static IEnumerable<InputRow> InputRows(DataSet ds, string table) =>
            ds.Tables[table].Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => new InputRow(r));

        /// <summary>True for a row whose Show box is ticked, or for any row of a table without one.</summary>
        internal static bool Shown(DataRow r) => !r.Table.Columns.Contains("Show") || (r["Show"] is bool b && b);

        /// <summary>A spot of the domain on the row's level that holds its X,Y.</summary>
        internal Spot SpotOf(InputRow r, bool discharge = false)
        {
            Complex z = r.Point("X,Y");
            int level = r.Int("Level", 1), d = InsideDomain(z.Real, z.Imaginary, level);
            if (d < 0) throw r.Error("X,Y is in no domain of level " + level);
            return new Spot(Domains[d], new DoubleComplex(z.Real, z.Imaginary), true, discharge);
        }

        /// <summary>Reads the hydrograph points and the transient line conditions; called when the model is read.</summary>
        internal void ReadAnalysisInputs(DataSet ds)
        {
            foreach (InputRow r in InputRows(ds, "dtHydrographs")) HydrographPts.Add(new HydrographPoint { Label = r.Label, Sp = SpotOf(r) });
            foreach (InputRow r in InputRows(ds, "dtLineConditionsTransient"))
            {
                int n = r.Int("Points_on_line", 100);
                if (n < 2) throw r.Error("Points_on_line must be at least 2");
                LineCondTrans.Add(new LineConditionsTransient(this, r.Label, r.Int("Level", 1), r.Coordinates(), n));
            }
        }

        /// <summary>Head at a spot in a step, from a probe of its own (thread-safe, the spot unchanged).</summary>
        internal static double HeadAt(Spot sp, int step) => new Probe(sp.Domain, sp.C).Head(step);

        /// <summary>Hydrographs of every hydrograph point: head, or drawdown (initial head minus head), per solved step.</summary>
        public string HeadHydrographs(string mode, string file, bool drawdown)
        {
            return Report(mode, file, drawdown ? "Drawdown hydrographs" : "Head hydrographs", HydrographPts.Select(h => h.Label).ToList(),
                (k, j) => Hydro(HydrographPts[j].Sp, k, drawdown));
        }

        double Hydro(Spot sp, int step, bool drawdown) => drawdown ? InitialHead(sp.Domain, sp.C) - HeadAt(sp, step) : HeadAt(sp, step);

        /// <summary>One series per hydrograph point whose row of the table is shown: the start (time 0) and each solved step.</summary>
        internal List<ChartSeries> HydrographSeries(bool drawdown, DataTable dt)
        {
            var shown = dt.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && Shown(r)).Select(r => Convert.ToString(r["Label"], CultureInfo.InvariantCulture)).ToList();
            var list = new List<ChartSeries>();
            foreach (HydrographPoint h in HydrographPts.Where(h => shown.Contains(h.Label)))
            {
                var s = new ChartSeries(h.Label);
                s.XY.Add(new[] { 0, drawdown ? 0 : InitialHead(h.Sp.Domain, h.Sp.C) });
                for (int k = 0; k <= MaxSolveTimeStep; k++) s.XY.Add(new[] { Times[k + 1], Hydro(h.Sp, k, drawdown) });
                list.Add(s);
            }
            return list;
        }

        public void HydrographsToGraph(bool drawdown, DataTable dt)
        {
            new WindowChart(HydrographSeries(drawdown, dt), new[] { "Time", drawdown ? "Drawdown" : "Head" }, drawdown ? "Drawdown hydrographs" : "Head hydrographs");
        }

        /// <summary>A table of one row per solved step (time, then a value per name); see Table.</summary>
        internal string Report(string mode, string file, string title, List<string> names, Func<int, int, double> value)
        {
            if (names.Count == 0) return title + ": none in the model";
            if (MaxSolveTimeStep < 0) return title + ": the model is not solved";
            var rows = Enumerable.Range(0, MaxSolveTimeStep + 1).Select(k => new[] { TimeOf(k) }.Concat(names.Select((n, j) => (object)value(k, j))).ToArray());
            return Table(mode, file, title, new[] { "Time" }.Concat(names).ToArray(), rows);
        }

        /// <summary>The end time of a step, or "steady state".</summary>
        internal object TimeOf(int step) => Steady ? "steady state" : (object)Times[step + 1];

        /// <summary>
        /// Mode "log": the title, the header and the rows, tab separated, numbers in single
        /// precision. Mode "csv": the header and rows written to the file and a line naming it.
        /// </summary>
        internal static string Table(string mode, string file, string title, string[] header, IEnumerable<object[]> rows)
        {
            if (mode != "csv") return title + "\n" + string.Join("\n", TableLines(false, header, rows));
            try
            {
                File.WriteAllLines(file, TableLines(true, header, rows));
                return title + " written to csv file: " + file;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return title + ": csv file " + file + " can't be written: " + e.Message;
            }
        }

        /// <summary>The header and rows as lines: csv (numbers in full, NaN blank, texts quoted where needed) or tab separated.</summary>
        internal static IEnumerable<string> TableLines(bool csv, string[] header, IEnumerable<object[]> rows)
        {
            string Cell(object o)
            {
                if (o is double v) return double.IsNaN(v) ? "" : csv ? v.ToString("R", CultureInfo.InvariantCulture) : Constant.SingleString(v);
                string s = Convert.ToString(o, CultureInfo.InvariantCulture);
                return csv && (s.Contains(",") || s.Contains("\"")) ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;
            }
            return new[] { header.Cast<object>().ToArray() }.Concat(rows).Select(r => string.Join(csv ? "," : "\t", r.Select(Cell)));
        }

        /// <summary>Lines of "x, y" (or "x y") as points; at least three for a polygon.</summary>
        internal static Complex[] ParseCoordinates(string text, string what, int min)
        {
            var pts = new List<Complex>();
            foreach (string line in (text ?? "").Split(Constant.Newline, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] v = line.Split(Constant.Delimiters, StringSplitOptions.RemoveEmptyEntries);
                if (v.Length == 0) continue;
                if (v.Length < 2 || !double.TryParse(v[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double x) || !double.TryParse(v[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
                    throw new InputException(what + ": '" + line + "' is not two numbers x, y");
                pts.Add(new Complex(x, y));
            }
            if (pts.Count < min) throw new InputException(what + ": needs at least " + min + " points");
            return pts.ToArray();
        }
    }
}

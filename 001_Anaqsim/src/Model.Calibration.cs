/*
 * Reads the calibration tables into targets, works out the modeled value and residual of each
 * target at the solved step nearest its time, and reports them as text or chart data. Every kind
 * of target is built with a way to compute its modeled value for a step. Head and velocity targets
 * get their own types. Head-difference, well and line targets get closures over heads, wells or a
 * line boundary. StepAtTime maps a target time to a step, and CalibrationTargets merges the three
 * lists. CalibrationText and CalibrationSeries then group the targets by the kinds in
 * CalibrationKinds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Anaqsim
{
    /// <summary>Calibration targets read from the calibration tables, their residuals and statistics, as text or chart.</summary>
    public partial class Model
    {
        public List<HeadCalibrationPoint> HeadCalibrationPts = new List<HeadCalibrationPoint>();
        public List<VelocityCalibrationPoint> VelocityCalibrationPts = new List<VelocityCalibrationPoint>();
        /// <summary>Head-difference, well-discharge and line-discharge targets.</summary>
        internal List<CalibrationTarget> OtherCalibrationTargets = new List<CalibrationTarget>();

        /// <summary>
        /// CalibrationText and CalibrationSeries loop over this array, so its order is the order of
        /// the report and chart. Only targets whose Kind is one of these strings appear.
        /// </summary>
        static readonly string[] CalibrationKinds = { "Head", "Head difference", "Velocity", "Well discharge", "Line discharge" };

        /// <summary>
        /// Reads the calibration tables (heads, head differences between head targets named by
        /// label, velocities, well discharges by well label, line-boundary discharges by line
        /// label) in place of the targets read before. Throws InputException; Program's
        /// LoadCalibrationInput calls it.
        /// </summary>
        public void ReadCalibration(DataSet ds)
        {
            // New targets are collected in locals and assigned only after every table is read, so
            // a row that throws leaves the earlier targets in place.
            var heads = new List<HeadCalibrationPoint>();
            var velocities = new List<VelocityCalibrationPoint>();
            var others = new List<CalibrationTarget>();
            // Head targets are read first because the head-difference rows look them up by label.
            foreach (InputRow r in InputRows(ds, "dtCalibrateHeads")) heads.Add(new HeadCalibrationPoint(this, r.Label, r.Real("Time"), r.Real("Observed_Head"), r.Flag("Show"), SpotOf(r)));
            foreach (InputRow r in InputRows(ds, "dtCalibrateHeadDifferences"))
            {
                HeadCalibrationPoint a = HeadTarget(heads, r, "Label1"), b = HeadTarget(heads, r, "Label2");
                // The closure keeps the two head targets, and the modeled difference is their head
                // difference at whatever step is asked for.
                others.Add(new CalibrationTarget(this, "Head difference", r.Label, r.Real("Time", 0), r.Real("Observed_Difference"), true, k => HeadAt(a.Sp, k) - HeadAt(b.Sp, k)));
            }
            foreach (InputRow r in InputRows(ds, "dtCalibrateVelocities"))
                velocities.Add(new VelocityCalibrationPoint(this, r.Label, r.Real("Time"), r.Real("Velocity"), r.Real("Velocity_direction", 0), r.Flag("Show"), SpotOf(r, true)));
            foreach (InputRow r in InputRows(ds, "dtCalibrateWellQs"))
            {
                string name = r.Text("Well Label");
                // Gathers every well with this label from the three well lists, with each BCMWellQ
                // entry able to give several. The modeled discharge is their summed Q.
                var wells = BCSWellQ.Where(w => w.Label == name).Select(w => w.Well).Concat(BCSWellH.Where(w => w.Label == name).Select(w => w.Well)).Concat(BCMWellQ.Where(w => w.Label == name).SelectMany(w => w.Well)).ToList();
                if (wells.Count == 0) throw r.Error("unknown well '" + name + "'");
                others.Add(new CalibrationTarget(this, "Well discharge", r.Label, r.Real("Time", 0), r.Real("Observed_Discharge"), true, k => wells.Sum(w => w.Q(k))));
            }
            foreach (InputRow r in InputRows(ds, "dtCalibrateInternalLineQs"))
            {
                string name = r.Text("Line_Label");
                // The first line boundary with the label is used, and its TotalQ gives the modeled
                // discharge per step.
                LineBoundary line = LineBoundaries().FirstOrDefault(b => b.Label == name) ?? throw r.Error("unknown line boundary '" + name + "'");
                others.Add(new CalibrationTarget(this, "Line discharge", r.Label, r.Real("Time", 0), r.Real("Observed_Discharge"), true, line.TotalQ));
            }
            HeadCalibrationPts = heads;
            VelocityCalibrationPts = velocities;
            OtherCalibrationTargets = others;
        }

        static HeadCalibrationPoint HeadTarget(List<HeadCalibrationPoint> heads, InputRow r, string column)
        {
            // When labels repeat, the first head target with the label is used.
            return heads.FirstOrDefault(h => h.Label == r.Text(column)) ?? throw r.Error(column + " '" + r.Text(column) + "' is no head calibration target");
        }

        /// <summary>The solved step whose end time is nearest to t (0 for a steady model); -1 when it is not solved.</summary>
        internal int StepAtTime(double t)
        {
            int best = 0;
            // In a steady model the loop never runs, so step 0 is returned. Ties keep the earlier
            // step because of the strict <. With end times 1, 2, 4 for steps 0 to 2, t = 3 is 1
            // away from both steps 1 and 2, and step 1 is kept.
            for (int k = 1; k < NTimeStepsTotal && !Steady; k++)
            {
                if (Math.Abs(Times[k + 1] - t) < Math.Abs(Times[best + 1] - t)) best = k;
            }
            // If the nearest step lies beyond the last solved step, the result is -1 even when an
            // earlier step is solved.
            return best <= MaxSolveTimeStep ? best : -1;
        }

        internal IEnumerable<CalibrationTarget> CalibrationTargets(bool selected)
        {
            return HeadCalibrationPts.Cast<CalibrationTarget>().Concat(VelocityCalibrationPts).Concat(OtherCalibrationTargets).Where(t => !selected || t.Show);
        }

        /// <summary>Count, mean, mean absolute value and root mean square of residuals.</summary>
        internal static double[] Statistics(IList<double> r)
        {
            // Residuals 1 and -3 give count 2, mean -1, mean absolute 2 and RMS √5 ≈ 2.236. With
            // no residuals, the count is 0 and the other three values are NaN.
            return r.Count == 0 ? new double[] { 0, double.NaN, double.NaN, double.NaN } : new[] { r.Count, r.Average(), r.Average(Math.Abs), Math.Sqrt(r.Average(x => x * x)) };
        }

        /// <summary>Each target (all, or those shown) with observed, modeled and residual, and the statistics of each kind of target.</summary>
        public string CalibrationText(bool selected)
        {
            var all = CalibrationTargets(selected).ToList();
            if (all.Count == 0) return "Calibration: no " + (selected ? "selected " : "") + "calibration targets";
            var text = new List<string> { "Calibration" + (selected ? " (selected targets)" : "") + ": residual = modeled - observed" };
            foreach (string kind in CalibrationKinds)
            {
                var list = all.Where(t => t.Kind == kind).ToList();
                if (list.Count == 0) continue;
                bool v = kind == "Velocity";
                text.Add(kind + " targets:\nLabel\tTime\tObserved\tModeled\tResidual" + (v ? "\tObserved direction\tModeled direction\tDirection residual" : ""));
                foreach (CalibrationTarget t in list)
                {
                    string line = t.Label + "\t" + Constant.SingleString(t.Time) + "\t" + Constant.SingleString(t.Observed) + "\t";
                    // Targets at an unsolved step are listed but left out of the statistics below.
                    if (t.Step < 0) text.Add(line + "not solved at this time");
                    else if (t is VelocityCalibrationPoint vp) text.Add(line + string.Join("\t", new[] { vp.Modeled, vp.Residual, vp.ObservedDirection, vp.ModeledDirection, vp.DirectionResidual }.Select(Constant.SingleString)));
                    else text.Add(line + Constant.SingleString(t.Modeled) + "\t" + Constant.SingleString(t.Residual));
                }
                var solved = list.Where(t => t.Step >= 0).ToList();
                double[] st = Statistics(solved.Select(t => t.Residual).ToList());
                string stats = kind + " statistics: count " + st[0] + ", mean residual " + Constant.SingleString(st[1]) + ", mean absolute residual " + Constant.SingleString(st[2]) + ", RMS residual " + Constant.SingleString(st[3]);
                // The ratio to the observed range is added only when that range is positive. A
                // single target or equal observations have a range of 0, and dividing by it is
                // avoided.
                double range = solved.Count == 0 ? 0 : solved.Max(t => t.Observed) - solved.Min(t => t.Observed);
                text.Add(stats + (range > 0 ? ", RMS / range of observed " + Constant.SingleString(st[3] / range) : ""));
            }
            return string.Join("\n", text);
        }

        /// <summary>Point series per kind of target of modeled (or, residuals true, the residual) against observed, with the line they should lie on.</summary>
        internal List<ChartSeries> CalibrationSeries(bool selected, bool residuals)
        {
            // Only targets at a solved step are plotted. A kind with no such points gets no
            // series.
            var solved = CalibrationTargets(selected).Where(t => t.Step >= 0).ToList();
            var list = new List<ChartSeries>();
            foreach (string kind in CalibrationKinds)
            {
                var s = new ChartSeries(kind + " targets") { Kind = "Point" };
                s.XY.AddRange(solved.Where(t => t.Kind == kind).Select(t => new[] { t.Observed, residuals ? t.Residual : t.Modeled }));
                if (s.XY.Count > 0) list.Add(s);
            }
            if (solved.Count == 0) return list;
            // The reference line spans the observed range of all plotted kinds, on y = x for
            // modeled values or on y = 0 for residuals.
            double lo = solved.Min(t => t.Observed), hi = solved.Max(t => t.Observed);
            var line = new ChartSeries(residuals ? "Zero residual" : "Modeled = observed");
            line.XY.Add(new[] { lo, residuals ? 0 : lo });
            line.XY.Add(new[] { hi, residuals ? 0 : hi });
            list.Add(line);
            return list;
        }

        /// <summary>Charts the targets (all, or those shown) of the model file: modeled, or with residuals true the residual, against observed.</summary>
        public void CalibrationPlot(bool selected, string file, bool residuals)
        {
            new WindowChart(CalibrationSeries(selected, residuals), new[] { "Observed", residuals ? "Residual (modeled - observed)" : "Modeled" },
                "Calibration" + (selected ? " (selected targets)" : "") + (file == null ? "" : ": " + Path.GetFileName(file)));
        }
    }
}

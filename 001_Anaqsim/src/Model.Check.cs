/*
 * Measures how closely the last solved step meets its conditions, as residuals (modeled minus
 * specified). ReadCheckSettings loads the tolerances, thresholds and step size; until it runs, the
 * field defaults apply. Check collects residuals in titled groups for line boundaries, wells and
 * area sinks. It can replace Convergence_Data with each residual's ratio to its tolerance, and it
 * writes flagged lines and a summary of the worst ratio to the run log. LineBCSeries samples one
 * piece of a line boundary at 41 points for a chart, which CheckLineBC shows. RiverFlux and
 * DrainFlux give the specified flux in both Check and LineBCSeries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>
    /// How well the solution meets its conditions: residuals (modeled minus specified) at every
    /// control point, reported against the check tolerances and thresholds, kept for the
    /// convergence plot, and charted along one picked piece of a line boundary.
    /// </summary>
    public partial class Model
    {
        /// <summary>Per residual: x, y, |residual| / its check tolerance (below 1 is good), tooltip.</summary>
        public List<Tuple<double, double, double, string>> Convergence_Data = new List<Tuple<double, double, double, string>>();
        /// <summary>
        /// Defaults used until ReadCheckSettings overwrites them; the tolerances later divide
        /// residuals, so they must stay positive.
        /// </summary>
        internal double QTolerance = 0.001, QnTolerance = 0.001, ExtractionTolerance = 0.001, HeadThreshold = 1, RatioThreshold = 1, StepSize = 0.001;

        /// <summary>
        /// Reads the check tolerances (dtSolution) and the check settings (dtCheck): a head
        /// residual is flagged above Head_check_threshold, a flux residual above
        /// Ratio_check_threshold times the specified flux; Step_size is the distance off a line,
        /// relative to a piece's length, where CheckLineBC evaluates. Throws InputException.
        /// </summary>
        public void ReadCheckSettings(DataSet ds)
        {
            // Only the first row of each table is read; a table with no rows throws before any
            // field is changed.
            InputRow s = InputRows(ds, "dtSolution").FirstOrDefault() ?? throw new InputException("dtSolution has no row"), c = InputRows(ds, "dtCheck").FirstOrDefault() ?? throw new InputException("dtCheck has no row");
            HeadTolerance = s.Real("Head_check_tolerance", 0.001);
            QTolerance = s.Real("Q_check_tolerance", 0.001);
            QnTolerance = s.Real("Qn_check_tolerance", 0.001);
            ExtractionTolerance = s.Real("Extraction_check_tolerance", 0.001);
            // All four tolerances are checked together, but any earlier ones already read are
            // stored before the throw.
            if (Math.Min(Math.Min(HeadTolerance, QTolerance), Math.Min(QnTolerance, ExtractionTolerance)) <= 0) throw s.Error("the check tolerances must be positive");
            HeadThreshold = c.Real("Head_check_threshold", 1);
            RatioThreshold = c.Real("Ratio_check_threshold", 1);
            StepSize = c.Real("Step_size", 0.001);
            // Step_size is a fraction of a piece's length, e.g. 0.001 on a 50-long piece puts
            // chart points 0.05 off the line.
            if (HeadThreshold <= 0 || RatioThreshold <= 0 || StepSize <= 0) throw c.Error("Head_check_threshold, Ratio_check_threshold and Step_size must be positive");
        }

        /// <summary>
        /// One checked condition; Head picks the absolute head threshold rather than the
        /// flux-relative one when flagging.
        /// </summary>
        class Residual
        {
            internal string Where;
            internal Complex Z;
            internal double Spec, Modeled, Tolerance;
            internal bool Head;
            /// <summary>
            /// Positive when the model exceeds the specified value, e.g. specified 10, modeled 10.3
            /// gives 0.3.
            /// </summary>
            internal double R => Modeled - Spec;
        }

        /// <summary>
        /// Checks the conditions of the last solved step: line boundaries and wells (lines true),
        /// area sinks against the extraction from heads (areas true). With p the residuals go to
        /// its run log; with convergence true Convergence_Data is filled anew. cancelled (may be
        /// null) is asked between conditions.
        /// </summary>
        public void Check(Program p, bool lines, bool areas, bool convergence, Func<bool> cancelled)
        {
            // A negative MaxSolveTimeStep means nothing is solved; returning here leaves
            // Convergence_Data as it was.
            if (MaxSolveTimeStep < 0)
            {
                p?.RunLogAddLine("Check of the conditions at the control points: the model is not solved");
                return;
            }
            // s indexes time-step results (heads, fluxes); per indexes the period-based specified
            // values.
            int s = MaxSolveTimeStep, per = PeriodFromTimeStep(s);
            var groups = new List<Tuple<string, List<Residual>>>();
            List<Residual> g = null;
            // Add appends to g, the group made by the latest Group call, so Group must come before
            // any Add of its residuals.
            void Group(string title) => groups.Add(Tuple.Create(title, g = new List<Residual>()));
            void Add(string where, Complex z, double spec, double modeled, double tol, bool head) =>
                g.Add(new Residual { Where = where, Z = z, Spec = spec, Modeled = modeled, Tolerance = tol, Head = head });
            // Piece labels are one-based for the log.
            string Piece(int i) => "piece " + (i + 1);
            foreach (LineBoundary b in lines ? LineBoundaries() : Enumerable.Empty<LineBoundary>())
            {
                // A cancel stops only the line-boundary loop; wells and area sinks are still
                // checked afterwards.
                if (cancelled != null && cancelled()) break;
                // Discharge-specified lines get no group or residual here.
                if (b is BCLineQspec) continue;
                Group(KindName(b) + " '" + b.Label + "'");
                for (int i = 0; i < b.Linesink.Count; i++)
                {
                    LineElement e = b.Linesink[i];
                    // h falls back to 0 when piece i has no control probe; f is the piece's
                    // fraction along the whole boundary.
                    double f = b.Fraction[i], h = b.Control.Count > i ? b.Control[i].Head(s) : 0, perLength = e.PerLength(s);
                    switch (b)
                    {
                        case BCLinesinkHspec l: Add(Piece(i) + " head", e.Mid, l.Head(i, per), h, HeadTolerance, true); break;
                        case BCLineQnspec l: Add(Piece(i) + " normal flux", e.Mid, LineBoundary.Along(l.QStart, l.QEnd, f, per), b.Control[i].Qn(s, l.Outward(i)), QnTolerance, false); break;
                        case BCLine3rdType l:
                            // Conductance times head difference, e.g. conductance 2, head 12,
                            // reference head 10 gives 4.
                            double flux3 = LineBoundary.Along(l.CStart, l.CEnd, f, per) * (h - LineBoundary.Along(l.HStart, l.HEnd, f, per));
                            // An external 3rd-type line is checked as normal flux at its control
                            // point; an internal one against the element's discharge per length.
                            if (b.External) Add(Piece(i) + " normal flux", e.Mid, flux3, b.Control[i].Qn(s, -LineBoundary.SideOf(e, b.Domain) * e.Normal), QnTolerance, false);
                            else Add(Piece(i) + " discharge/length", e.Mid, flux3, perLength, QTolerance, false);
                            break;
                        // The specified value depends on the modeled head h through RiverFlux.
                        case BCLineRiver l: Add(Piece(i) + " discharge/length", e.Mid, RiverFlux(l, f, per, h), perLength, QTolerance, false); break;
                        case BCLineDrain l: Add(Piece(i) + " discharge/length", e.Mid, DrainFlux(l, f, per, h), perLength, QTolerance, false); break;
                        case BCLineLeakyBarrier l:
                            // Specified flux is conductance times left minus right head, e.g. 0.5
                            // × (11 − 9) = 1, compared with the flux along the piece's normal.
                            Add(Piece(i) + " flux across", e.Mid, LineBoundary.Along(l.CStart, l.CEnd, f, per) * (l.Left[i].Head(s) - l.Right[i].Head(s)), b.Control[i].Qn(s, e.Normal), QnTolerance, false);
                            break;
                        case BCLineHeter l:
                            foreach (BCLineHeter.Pair pr in l.Pairs)
                            {
                                string side = " (" + pr.Left.Label + " | " + pr.Right.Label + ")";
                                // For inter-domain lines the right side's value stands as
                                // "specified" and the left's as "modeled", so continuity means a
                                // zero residual.
                                Add(Piece(i) + " head" + side, e.Mid, pr.RightProbes[i].Head(s), pr.LeftProbes[i].Head(s), HeadTolerance, true);
                                // Both fluxes are taken along the left piece's normal so that
                                // equal flux gives a zero residual rather than a sign flip.
                                Add(Piece(i) + " normal flux" + side, e.Mid, pr.RightProbes[i].Qn(s, pr.LeftPieces[i].Normal), pr.LeftProbes[i].Qn(s, pr.LeftPieces[i].Normal), QnTolerance, false);
                            }
                            break;
                    }
                }
            }
            // The wells group is only made when there are head-specified single wells or
            // multi-domain wells.
            if (lines && BCSWellH.Count + BCMWellQ.Count > 0)
            {
                Group("Wells");
                // The period index is clamped to the last entry, e.g. a one-entry array in period
                // 3 uses entry 0.
                foreach (BCSingleWellHspec w in BCSWellH) Add("head-specified well '" + w.Label + "' head", w.Well.Spwell.C, w.HeadAtWell[Math.Min(per, w.HeadAtWell.Length - 1)], w.Well.AtRadius.Head(s), HeadTolerance, true);
                foreach (BCMultiWellQspec w in BCMWellQ)
                {
                    // Starts at 1: every other domain's head at the well is compared with the head
                    // in the first domain.
                    for (int i = 1; i < w.Well.Length; i++) Add("multi-domain well '" + w.Label + "' head in " + w.Well[i].Domain.Label, w.Well[i].Spwell.C, w.Well[0].AtRadius.Head(s), w.Well[i].AtRadius.Head(s), HeadTolerance, true);
                    // The discharges of all parts are summed and compared with the specified
                    // total.
                    Add("multi-domain well '" + w.Label + "' total discharge", w.Well[0].Spwell.C, w.Total[Math.Min(per, w.Total.Length - 1)], w.Well.Sum(x => x.Q(s)), QTolerance, false);
                }
            }
            // Only domains with a uniform area sink are checked.
            foreach (Domain d in areas ? Domains.Where(d => d.Uniform != null) : Enumerable.Empty<Domain>())
            {
                Group("Area sink of domain '" + d.Label + "' (extraction against extraction from heads)");
                var pts = d.Samples.Select(v => new Spot(d, new DoubleComplex(v.P.Z.Real, v.P.Z.Imaginary), true, false)).ToList();
                // Without spatially variable basis terms the uniform strength is compared with the
                // mean extraction from heads; otherwise each sample point is compared with the
                // summed area-sink extraction.
                if (d.Basis.Count == 0) Add("mean over " + pts.Count + " points", d.Center, pts.Average(sp => Extraction2(sp, s)), d.Uniform.S[s], ExtractionTolerance, false);
                else foreach (Spot sp in pts) Add("point (" + Constant.SingleString(sp.X) + ", " + Constant.SingleString(sp.Y) + ")", sp.C, Extraction2(sp, s), Extraction(sp, s), ExtractionTolerance, false);
            }
            if (convergence)
            {
                // Ratios below 1 are within tolerance, e.g. residual −0.002 with tolerance 0.001
                // gives 2.
                Convergence_Data = groups.SelectMany(t => t.Item2.Select(r => Tuple.Create(r.Z.Real, r.Z.Imaginary, Math.Abs(r.R) / r.Tolerance,
                    t.Item1 + ", " + r.Where + ": residual " + Constant.SingleString(r.R) + " (tolerance " + Constant.SingleString(r.Tolerance) + ")"))).ToList();
            }
            // Convergence data is already filled, so a null program only skips logging.
            if (p == null) return;
            p.RunLogAddLine("Check of the conditions at the control points" + (Steady ? "" : ", " + PeriodAndStepandTime[s + 1]) + ": residual = modeled - specified; '**' marks a head residual above "
                + Constant.SingleString(HeadThreshold) + " or a flux residual above " + Constant.SingleString(RatioThreshold) + " times the specified flux");
            foreach (var t in groups)
            {
                p.RunLogAddLine(t.Item1);
                foreach (Residual r in t.Item2)
                {
                    // Fluxes are judged relative to the larger of |specified| and the tolerance,
                    // so specified 0, tolerance 0.001, ratio 1 flags above 0.001, while specified
                    // 5 flags above 5.
                    bool flag = r.Head ? Math.Abs(r.R) > HeadThreshold : Math.Abs(r.R) > RatioThreshold * Math.Max(Math.Abs(r.Spec), r.Tolerance);
                    p.RunLogAddLine("  " + r.Where + " at (" + Constant.SingleString(r.Z.Real) + ", " + Constant.SingleString(r.Z.Imaginary) + "): specified " + Constant.SingleString(r.Spec)
                        + ", modeled " + Constant.SingleString(r.Modeled) + ", residual " + Constant.SingleString(r.R) + (flag ? " **" : ""));
                }
            }
            var all = groups.SelectMany(t => t.Item2.Select(r => Tuple.Create(t.Item1 + ", " + r.Where, Math.Abs(r.R) / r.Tolerance))).ToList();
            if (all.Count > 0)
            {
                // OrderByDescending is stable, so on equal ratios the first residual collected is
                // reported.
                var worst = all.OrderByDescending(x => x.Item2).First();
                // Counts ratios strictly below 1 against all residuals in every group.
                p.RunLogAddLine(all.Count(x => x.Item2 < 1) + " of " + all.Count + " residuals within their check tolerance; largest residual/tolerance " + Constant.SingleString(worst.Item2) + " at " + worst.Item1);
            }
        }

        static string KindName(LineBoundary b)
        {
            // Any type not listed falls to the inter-domain name.
            string kind = b is BCLinesinkHspec ? "Head-specified line" : b is BCLineQnspec ? "Normal-flux line" : b is BCLine3rdType ? "3rd-type line" : b is BCLineRiver ? "River"
                : b is BCLineDrain ? "Drain" : b is BCLineLeakyBarrier ? "Leaky barrier" : "Inter-domain line";
            // External lines get "External " plus the lower-cased kind.
            return (b.External ? "External " + kind.ToLowerInvariant() : kind);
        }

        /// <summary>What a river takes per length for a head (the condition the solve imposes), at a fraction along it.</summary>
        static double RiverFlux(BCLineRiver l, double f, int per, double h)
        {
            double c = LineBoundary.Along(l.CStart, l.CEnd, f, per), stage = LineBoundary.Along(l.StageStart, l.StageEnd, f, per), bottom = LineBoundary.Along(l.BaseStart, l.BaseEnd, f, per);
            // Above the bottom the flux follows the head; below it the flux is 0 if the river
            // dries up, else fixed at c × (bottom − stage), e.g. c 1, stage 10, bottom 8 gives −2
            // for any lower head.
            return h >= bottom ? c * (h - stage) : l.DriesUp ? 0 : c * (bottom - stage);
        }

        static double DrainFlux(BCLineDrain l, double f, int per, double h)
        {
            double hd = LineBoundary.Along(l.HStart, l.HEnd, f, per);
            // A drain only takes water when the head is strictly above its level, e.g. conductance
            // 3, level 5, head 6 gives 3; at or below 5 it gives 0.
            return h > hd ? LineBoundary.Along(l.CStart, l.CEnd, f, per) * (h - hd) : 0;
        }

        /// <summary>
        /// Chart data of the condition along one piece of a line boundary in the last solved step,
        /// against distance from the piece's start: for kind Head, Qn, 3rdType, River, Drain and
        /// LeakyBarrier the "Specified" value (from the modeled heads where it depends on them) and
        /// the "Modeled" one; for InterDomain the heads, for InterDomainQn the normal discharge,
        /// on both sides. Points lie Step_size times the piece length inside an external line, or
        /// on either side of a leaky barrier or inter-domain line.
        /// </summary>
        internal List<ChartSeries> LineBCSeries(string kind, int bcNo, int seg, out string[] axes, out string title)
        {
            // Clamped to step 0 so an unsolved model still indexes valid arrays.
            int s = Math.Max(0, MaxSolveTimeStep), per = PeriodFromTimeStep(s);
            // Any kind not matched, including "InterDomain" and "InterDomainQn", indexes the
            // inter-domain list.
            LineBoundary b = kind == "Head" ? BCLH[bcNo] : kind == "Qn" ? BCLQn[bcNo] : kind == "3rdType" ? BCL3rd[bcNo] : kind == "River" ? BCLR[bcNo]
                : kind == "Drain" ? BCLD[bcNo] : kind == "LeakyBarrier" ? BCLLB[bcNo] : (LineBoundary)BCLHet[bcNo];
            LineElement e = b.Linesink[seg];
            double total = b.Linesink.Sum(x => x.L), off = StepSize * e.L;
            // Zero for internal lines, so their probes sit on the line itself.
            Complex inward = b.External ? LineBoundary.SideOf(e, b.Domain) * e.Normal : 0;
            var spec = new ChartSeries("Specified");
            var model = new ChartSeries("Modeled");
            var list = new List<ChartSeries> { spec, model };
            string y = "Discharge per length";
            if (kind.StartsWith("InterDomain"))
            {
                // Inter-domain charts drop the Specified and Modeled series for two per pair, at
                // list indices 2i and 2i+1.
                list.Clear();
                foreach (BCLineHeter.Pair pr in ((BCLineHeter)b).Pairs)
                {
                    list.Add(new ChartSeries((kind == "InterDomain" ? "Head" : "Normal discharge") + " on left (" + pr.Left.Label + ")"));
                    list.Add(new ChartSeries((kind == "InterDomain" ? "Head" : "Normal discharge") + " on right (" + pr.Right.Label + ")"));
                }
            }
            // 41 points at the centres of 41 equal parts, so neither end node is sampled.
            for (int k = 0; k <= 40; k++)
            {
                // At t = 0.5 f equals the piece's stored fraction; ends shift by half the piece's
                // share, e.g. length 50 of total 200 gives about ±0.122.
                double t = (k + 0.5) / 41, f = b.Fraction[seg] + (t - 0.5) * e.L / total, x = t * e.L;
                Complex z = e.Sp1.C + t * (e.Sp2.C - e.Sp1.C), zi = z + off * inward;
                var pr = new Probe(b.Domain, zi);
                double h = pr.Head(s), sv, mv;
                switch (b)
                {
                    case BCLinesinkHspec l:
                        y = "Head";
                        // With no end head the head follows the gradient: start head plus gradient
                        // times the projection of (z − first vertex) onto Direction.
                        sv = l.HEnd == null ? l.HStart[Math.Min(per, l.HStart.Length - 1)] + l.Gradient * ((z - l.Vertices[0]) * Complex.Conjugate(l.Direction)).Real : LineBoundary.Along(l.HStart, l.HEnd, f, per);
                        mv = h;
                        break;
                    case BCLineQnspec l:
                        y = "Normal discharge";
                        sv = LineBoundary.Along(l.QStart, l.QEnd, f, per);
                        mv = pr.Qn(s, l.Outward(seg));
                        break;
                    case BCLine3rdType l:
                        y = b.External ? "Normal discharge" : y;
                        sv = LineBoundary.Along(l.CStart, l.CEnd, f, per) * (h - LineBoundary.Along(l.HStart, l.HEnd, f, per));
                        // Same choice as in Check: normal flux just inside an external line,
                        // element discharge per length otherwise.
                        mv = b.External ? pr.Qn(s, -inward) : e.PerLength(s);
                        break;
                    case BCLineRiver l: sv = RiverFlux(l, f, per, h); mv = e.PerLength(s); break;
                    case BCLineDrain l: sv = DrainFlux(l, f, per, h); mv = e.PerLength(s); break;
                    case BCLineLeakyBarrier l:
                        y = "Discharge across (to the right)";
                        // Heads are read off the line on both sides along the normal, and their
                        // difference times conductance is compared with the flux across the
                        // barrier.
                        sv = LineBoundary.Along(l.CStart, l.CEnd, f, per) * (new Probe(b.Domain, z - off * e.Normal).Head(s) - new Probe(b.Domain, z + off * e.Normal).Head(s));
                        mv = pr.Qn(s, e.Normal);
                        break;
                    default:
                        var pairs = ((BCLineHeter)b).Pairs;
                        for (int i = 0; i < pairs.Count; i++)
                        {
                            Probe left = new Probe(pairs[i].Left, z - off * e.Normal), right = new Probe(pairs[i].Right, z + off * e.Normal);
                            // Each side is read in its own domain at an offset point across the
                            // line; the Qn kind uses the piece's normal on both sides.
                            list[2 * i].XY.Add(new[] { x, kind == "InterDomain" ? left.Head(s) : left.Qn(s, e.Normal) });
                            list[2 * i + 1].XY.Add(new[] { x, kind == "InterDomain" ? right.Head(s) : right.Qn(s, e.Normal) });
                        }
                        y = kind == "InterDomain" ? "Head" : "Normal discharge (to the right)";
                        // continue skips the Specified/Modeled points, which were removed from the
                        // list anyway.
                        continue;
                }
                spec.XY.Add(new[] { x, sv });
                model.XY.Add(new[] { x, mv });
            }
            axes = new[] { "Distance along piece", y };
            // Transient models add the step's period-and-time label to the title.
            title = "Check of " + KindName(b).ToLowerInvariant() + " '" + b.Label + "', piece " + (seg + 1) + (Steady ? "" : ", " + PeriodAndStepandTime[s + 1]);
            return list;
        }

        /// <summary>The chart of LineBCSeries, already shown (WindowChart shows itself).</summary>
        public WindowChart CheckLineBC(string kind, int bcNo, int seg)
        {
            // The axis labels and title come out of LineBCSeries along with the series.
            var data = LineBCSeries(kind, bcNo, seg, out string[] axes, out string title);
            return new WindowChart(data, axes, title);
        }
    }
}

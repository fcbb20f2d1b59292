using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>
    /// The analytic-element model with subdomains: each domain's discharge potential is the sum
    /// of its own elements, whose strengths (one per time step) come from the conditions at
    /// control points. Model.It is the model the program works on.
    /// </summary>
    public partial class Model
    {
        public static Model It = new Model();

        public List<Domain> Domains = new List<Domain>();
        public List<BCLinesinkHspec> BCLH = new List<BCLinesinkHspec>();
        public List<BCLineQnspec> BCLQn = new List<BCLineQnspec>();
        public List<BCLine3rdType> BCL3rd = new List<BCLine3rdType>();
        public List<BCLineQspec> BCLQ = new List<BCLineQspec>();
        public List<BCLineRiver> BCLR = new List<BCLineRiver>();
        public List<BCLineDrain> BCLD = new List<BCLineDrain>();
        public List<BCLineLeakyBarrier> BCLLB = new List<BCLineLeakyBarrier>();
        public List<BCLineHeter> BCLHet = new List<BCLineHeter>();
        public List<BCSingleWellQspec> BCSWellQ = new List<BCSingleWellQspec>();
        public List<BCSingleWellHspec> BCSWellH = new List<BCSingleWellHspec>();
        public List<BCMultiWellQspec> BCMWellQ = new List<BCMultiWellQspec>();
        public List<BCASUniGiven> BCASUgiv = new List<BCASUniGiven>();
        public List<SVASDomain> SvasDomain = new List<SVASDomain>();
        public List<SVASPolygon> SvasPolygon = new List<SVASPolygon>();
        public List<SVASSurface> SVASSurfaces = new List<SVASSurface>();
        public string[] SurfaceList => SVASSurfaces.Select(s => s.Label).ToArray();

        public bool Steady = true;
        /// <summary>Time at the step boundaries: step k runs from Times[k] to Times[k + 1].</summary>
        public double[] Times = { 0, 0 };
        public int NTimeStepsTotal = 1;
        /// <summary>"period p, step s, time t" at the end of step k in entry k + 1; entry 0 is the start.</summary>
        public string[] PeriodAndStepandTime = { "period 1, step 0, time 0", "steady state" };
        /// <summary>Last solved time step, -1 before any.</summary>
        public int MaxSolveTimeStep = -1;
        internal int[] StepPeriod = { 0 };
        internal int Unknowns;
        internal int MaxIterations = 10;
        internal double Relaxation = 1, HeadTolerance = 0.001, StartingHead;
        /// <summary>Initial heads read from a file: level, x, y, head.</summary>
        internal List<double[]> InitialHeads;

        /// <summary>Reads a model from the input tables. Throws InputException for an input error.</summary>
        public static Model FromTables(DataSet ds)
        {
            var m = new Model();
            new ModelReader(ds, m).Read();
            m.ReadAnalysisInputs(ds);
            return m;
        }

        public int MaximumLevel => Domains.Count == 0 ? 1 : Domains.Max(d => d.Level);

        /// <summary>Extent of all outlines: xmin, ymin, xmax, ymax.</summary>
        public double[] Limits
        {
            get
            {
                var all = Domains.SelectMany(d => d.Loops).SelectMany(l => l).ToList();
                if (all.Count == 0) return new double[] { -5000, -5000, 5000, 5000 };
                return new[] { all.Min(z => z.Real), all.Min(z => z.Imaginary), all.Max(z => z.Real), all.Max(z => z.Imaginary) };
            }
        }

        public Domain GetDomain(int index)
        {
            return Domains[index];
        }

        /// <summary>Index of the domain of the level that contains the point, -1 if none.</summary>
        public int InsideDomain(double x, double y, int level)
        {
            return Domains.FindIndex(d => d.Inside(x, y, level));
        }

        /// <summary>Indexes of the domains below ([0]) and above ([1]) the point, -1 where none.</summary>
        public int[] NextDomainsBelowAndAbove(double x, double y, int level)
        {
            return new[] { InsideDomain(x, y, level + 1), InsideDomain(x, y, level - 1) };
        }

        public TopBotCondition[] TopAndBottomCondition(Spot sp)
        {
            return Conditions(sp.Domain, sp.C);
        }

        /// <summary>The domain's top and bottom conditions at a point, with the values of the surfaces of a spatially variable area sink there.</summary>
        internal TopBotCondition[] Conditions(Domain d, Complex z)
        {
            SVASSurface top = null, bottom = null;
            foreach (SVASDomain s in SvasDomain.Where(s => s.Domain == d))
            {
                top = s.Top ?? top;
                bottom = s.Bottom ?? bottom;
            }
            foreach (SVASPolygon p in SvasPolygon.Where(p => p.Domain == d && Domain.InLoop(p.Polygon, z)))
            {
                top = p.Top ?? top;
                bottom = p.Bottom ?? bottom;
            }
            return new[] { With(d.TopCondition, top), With(d.BottomCondition, bottom) };
        }

        static TopBotCondition With(TopBotCondition c, SVASSurface s)
        {
            return s == null ? c : new TopBotCondition(c.SpecFlux, c.Values, s);
        }

        public int PeriodFromTimeStep(int step)
        {
            return StepPeriod[Math.Max(0, Math.Min(step, StepPeriod.Length - 1))];
        }

        internal IEnumerable<LineBoundary> LineBoundaries()
        {
            return BCLH.Cast<LineBoundary>().Concat(BCLQn).Concat(BCL3rd).Concat(BCLQ).Concat(BCLR).Concat(BCLD).Concat(BCLLB).Concat(BCLHet);
        }

        /// <summary>Evaluates the solution of the last solved step (step 0 before any) at the spot.</summary>
        public void ContributionTotal(Spot sp)
        {
            ContributionTotal(sp, Math.Max(0, MaxSolveTimeStep));
        }

        /// <summary>Fills in the spot's head, discharge (Qx + iQy), its magnitudes and the interface elevation for a time step.</summary>
        public void ContributionTotal(Spot sp, int timeIndex)
        {
            var p = new Probe(sp.Domain, sp.C);
            Domain d = sp.Domain;
            sp.Step = timeIndex;
            sp.Head = p.Head(timeIndex);
            sp.InterfaceElevation = d.InterfaceElevation(sp.Head);
            if (!sp.WantDischarge) return;
            Complex q = p.Discharge(timeIndex);
            sp.QxQy = new DoubleComplex(q.Real, q.Imaginary);
            sp.Qmagnitude = q.Magnitude;
            sp.qmagnitude = sp.Qmagnitude / Math.Max(d.SatThickness(sp.Head), d.AlmostDry * d.Thickness);
            sp.vmagnitude = sp.qmagnitude / d.Porosity;
        }

        /// <summary>Head the model starts from at a point: the constant, or the nearest head of the file on the level.</summary>
        internal double InitialHead(Domain d, Complex z)
        {
            if (InitialHeads == null) return StartingHead;
            double[] best = InitialHeads.Where(r => (int)r[0] == d.Level).OrderBy(r => (new Complex(r[1], r[2]) - z).Magnitude).FirstOrDefault();
            return best == null ? StartingHead : best[3];
        }

        /// <summary>Head at a probe at the end of the step before the given one (the initial head before step 0).</summary>
        internal double PreviousHead(Probe p, int step)
        {
            return step == 0 ? InitialHead(p.D, p.Z) : p.Head(step - 1);
        }

        internal double StepLength(int step)
        {
            return Steady ? 0 : Times[step + 1] - Times[step];
        }

        /// <summary>
        /// Points where the model needs initial heads (level, x, y): where area sinks balance
        /// storage, and the well radii.
        /// </summary>
        internal List<double[]> HeadLocations()
        {
            var pts = Domains.SelectMany(d => d.Samples).Select(v => v.P).Concat(Domains.SelectMany(d => d.Elements).OfType<Well>().Select(w => w.AtRadius));
            return pts.Select(p => new double[] { p.D.Level, p.Z.Real, p.Z.Imaginary }).ToList();
        }

        /// <summary>Writes points as a count, then level (int) and x, y and, for a heads file, the head (doubles) of each.</summary>
        internal static void WriteHeads(string file, List<double[]> rows)
        {
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write(rows.Count);
                foreach (double[] r in rows)
                {
                    w.Write((int)r[0]);
                    for (int i = 1; i < r.Length; i++) w.Write(r[i]);
                }
            }
        }

        /// <summary>Reads a heads file (head true) or a head-locations file.</summary>
        internal static List<double[]> ReadHeads(string file, bool head = true)
        {
            try
            {
                using (var r = new BinaryReader(File.OpenRead(file)))
                {
                    var list = new List<double[]>();
                    for (int n = r.ReadInt32(); n > 0; n--)
                    {
                        double[] row = new double[head ? 4 : 3];
                        for (int i = 0; i < row.Length; i++) row[i] = i == 0 ? r.ReadInt32() : r.ReadDouble();
                        list.Add(row);
                    }
                    return list;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                throw new InputException("Heads file '" + file + "' can't be read: " + e.Message);
            }
        }

        /// <summary>
        /// Reads head locations (.ihl) and writes the heads of the last solved step there as an
        /// initial-heads file (.hds); locations outside every domain are left out. False when
        /// nothing is solved or a file can't be read or written.
        /// </summary>
        public bool SaveInitialHeads(string ihlFile, string hdsFile)
        {
            if (MaxSolveTimeStep < 0) return false;
            try
            {
                var rows = new List<double[]>();
                foreach (double[] r in ReadHeads(ihlFile, false))
                {
                    int d = InsideDomain(r[1], r[2], (int)r[0]);
                    if (d >= 0) rows.Add(new[] { r[0], r[1], r[2], new Probe(Domains[d], new Complex(r[1], r[2])).Head(MaxSolveTimeStep) });
                }
                WriteHeads(hdsFile, rows);
                return true;
            }
            catch (Exception e) when (e is InputException || e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>Writes the strengths of every element in every solved step: element count, step count, then each element's strengths.</summary>
        public void SaveSolution(string file)
        {
            var all = Domains.SelectMany(d => d.Elements).ToList();
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write(all.Count);
                w.Write(MaxSolveTimeStep + 1);
                foreach (Element e in all)
                {
                    for (int k = 0; k <= MaxSolveTimeStep; k++) w.Write(e.S[k]);
                }
            }
        }

        /// <summary>Reads a saved solution into this model, which must be read from the same input.</summary>
        public void LoadSolution(string file)
        {
            var all = Domains.SelectMany(d => d.Elements).ToList();
            using (var r = new BinaryReader(File.OpenRead(file)))
            {
                int n = r.ReadInt32(), steps = r.ReadInt32();
                if (n != all.Count || steps > NTimeStepsTotal) throw new InvalidDataException("The solution in " + file + " does not belong to this model input (" + n + " elements, " + steps + " steps; the input has " + all.Count + " and " + NTimeStepsTotal + ").");
                foreach (Element e in all)
                {
                    for (int k = 0; k < steps; k++) e.S[k] = r.ReadDouble();
                }
                MaxSolveTimeStep = steps - 1;
            }
        }

        /// <summary>
        /// Solves every time step by Picard iteration: each iteration solves the linear system
        /// of the conditions linearised about the last iterate and moves the strengths by the
        /// underrelaxation factor; a step ends when no control-point head changes more than the
        /// head tolerance. Returns false when cancelled (after an iteration).
        /// </summary>
        public bool Solve(Action<string> log, Func<bool> cancelled)
        {
            MaxSolveTimeStep = -1;
            var unknown = Domains.SelectMany(d => d.Elements).Where(e => e.Unknown >= 0).ToList();
            var probes = LineBoundaries().SelectMany(b => b.Control).Concat(Domains.SelectMany(d => d.Samples).Select(v => v.P)).ToList();
            double guess = GuessHead();
            for (int step = 0; step < NTimeStepsTotal; step++)
            {
                foreach (Element e in unknown) e.S[step] = step == 0 ? 0 : e.S[step - 1];
                if (step == 0)
                {
                    foreach (Domain d in Domains) d.Constant.S[0] = d.PhiFromHead(Math.Max(guess, d.Bottom + 0.5 * d.Thickness));
                }
                for (int it = 1; it <= MaxIterations; it++)
                {
                    var s = new Solver(Unknowns, step, StepPeriod[step]);
                    Equations(s);
                    double[] x = s.Solve();
                    double[] before = probes.Select(p => p.Head(step)).ToArray();
                    foreach (Element e in unknown) e.S[step] += Relaxation * (x[e.Unknown] - e.S[step]);
                    double change = probes.Count == 0 ? 0 : probes.Select((p, i) => Math.Abs(p.Head(step) - before[i])).Max();
                    log?.Invoke((Steady ? "" : PeriodAndStepandTime[step + 1] + ": ") + "iteration " + it + ", largest head change " + Constant.SingleString(change));
                    if (cancelled != null && cancelled()) return false;
                    if (change < HeadTolerance && it > 1) break;
                }
                MaxSolveTimeStep = step;
            }
            return true;
        }

        /// <summary>Starting iterate: the mean of the heads given on lines and wells, else the starting head.</summary>
        double GuessHead()
        {
            var heads = BCLH.SelectMany(b => b.HStart.Concat(b.HEnd ?? new double[0])).Concat(BCSWellH.SelectMany(w => w.HeadAtWell)).ToList();
            return heads.Count > 0 ? heads.Average() : StartingHead;
        }

        void Equations(Solver s)
        {
            foreach (LineBoundary b in LineBoundaries()) b.Equations(s);
            foreach (BCSingleWellHspec w in BCSWellH) w.Equations(s);
            foreach (BCMultiWellQspec w in BCMWellQ) w.Equations(s);
            foreach (Domain d in Domains) DomainEquations(d, s);
        }

        /// <summary>
        /// The domain's equations: its outline strengths sum to zero (which fixes its constant);
        /// a uniform area sink equals the mean leakage and storage flux of its sample points; a
        /// variable one, a0 + sum a_k |z - p_k|, equals them at each basis point, with the a_k
        /// summing to zero.
        /// </summary>
        void DomainEquations(Domain d, Solver s)
        {
            s.Row();
            foreach (LineElement e in d.Perimeter) s.Strength(e, e.L * e.Stretch);
            if (d.Uniform == null) return;
            double dt = StepLength(s.Step);
            if (d.Basis.Count == 0)
            {
                s.Row();
                s.Strength(d.Uniform, 1);
                foreach (VerticalPoint v in d.Samples) v.Add(s, -1.0 / d.Samples.Count, dt, PreviousHead(v.P, s.Step));
                return;
            }
            foreach (VerticalPoint v in d.Samples)
            {
                s.Row();
                Complex zeta = d.ToLocal(v.P.Z);
                s.Strength(d.Uniform, 1);
                foreach (AreaElement e in d.Basis) s.Strength(e, e.UnitExtraction(zeta));
                v.Add(s, -1, dt, PreviousHead(v.P, s.Step));
            }
            s.Row();
            foreach (AreaElement e in d.Basis) s.Strength(e, 1);
        }

        /// <summary>Non-Dupuit interface elevation for interface domains (see Domain.InterfaceElevationNonDupuit).</summary>
        internal double NonDupuitInterface(Spot sp, double salt, double nu, double bottom)
        {
            var p = new Probe(sp.Domain, sp.C);
            double h = p.Head(sp.Step);
            double depth = (h - salt) / nu, g = p.Discharge(sp.Step).Magnitude / (nu * sp.Domain.K);
            double z = salt - Math.Sqrt(depth * depth + g * g);
            return z < bottom || h < salt ? 1e100 : z;
        }
    }
}

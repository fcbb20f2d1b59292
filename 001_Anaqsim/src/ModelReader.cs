/*
 * Turns the input tables into a model, following the fixed order in Read. Time steps come first
 * because every element is created with one strength per step. Domains come next, then their
 * lines, which are chained into each domain's closed outlines. Boundary elements, wells, spatially
 * variable area-sink basis points and area sinks follow, in an order where each stage reads lists
 * the earlier ones filled. Finally every element marked -2 is given a consecutive unknown index
 * for the solver. The `byName`, `given`, `basis` and `uncovered` dictionaries carry data between
 * these stages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Numerics;

namespace Anaqsim
{
    /// <summary>
    /// Builds a model from the input tables: time steps and solve settings, domains with the
    /// outlines chained from the lines that name them, every boundary, well and area sink, and
    /// the unknowns of the solve. Input errors are thrown as InputException with the row's label.
    /// </summary>
    internal class ModelReader
    {
        readonly DataSet ds;
        readonly Model m;
        /// <summary>
        /// Number of time steps, set by ReadTime. Every element's strength array is sized with it,
        /// so it must be set before any element is made.
        /// </summary>
        int steps;
        /// <summary>
        /// Domain labels to domains, filled by ReadDomains. Every later "Domain" column is resolved
        /// through DomainNamed, so a domain must be read before anything that names it.
        /// </summary>
        readonly Dictionary<string, Domain> byName = new Dictionary<string, Domain>();

        internal ModelReader(DataSet ds, Model m)
        {
            this.ds = ds;
            this.m = m;
        }

        IEnumerable<InputRow> Rows(string table)
        {
            return Model.InputRows(ds, table);
        }

        Domain DomainNamed(InputRow r, string name)
        {
            if (byName.TryGetValue(name, out Domain d)) return d;
            throw r.Error("unknown domain '" + name + "'");
        }

        /// <summary>
        /// The order of the steps below matters. ReadWells must precede ReadSvas, which looks wells
        /// up by label. MakeBoundaryElements must precede both ReadSvas and ReadAreaSinks, whose
        /// SamplePoints may use Perimeter[0]. ReadSvas must precede ReadAreaSinks, which consumes
        /// `basis` and `uncovered`. Number must come last, so that every -2 element exists.
        /// </summary>
        internal void Read()
        {
            ReadTime();
            // Enumerable.First throws InvalidOperationException, not InputException, if the table
            // yields no row.
            InputRow solve = Rows("dtSolution").First();
            m.MaxIterations = solve.Int("Maximum_iterations", 10);
            m.Relaxation = solve.Real("Underrelaxation", 1);
            m.HeadTolerance = solve.Real("Head_check_tolerance", 0.001);
            double dry = solve.Real("Almost_dry_fraction", 0.01);
            InputRow general = Rows("dtGeneral").First();
            m.StartingHead = general.Real("Starting_head", 0);
            // InitialHeads and StartingHead are set here, before ReadWells calls m.InitialHead for
            // Hwell_initial.
            if (general.Text("Starting_heads_source") == "file") m.InitialHeads = Model.ReadHeads(general.Text("Starting_heads_file"));

            ReadDomains("dtConfinedUnconfinedDomains", dry);
            ReadDomains("dtConfinedInterfaceDomains", dry);
            ReadDomains("dtUnconfinedInterfaceDomains", dry);
            if (m.Domains.Count == 0) throw new InputException("The model has no domains");
            var lines = ReadLines();
            Outlines(lines);
            foreach (Domain d in m.Domains)
            {
                // Only the centre is kept from Area; the area itself is discarded.
                d.Area(out d.Center);
                // Each domain gets one constant element with Unknown -2, which Number later turns
                // into a solver index. Solve seeds its step-0 strength from a head guess.
                var c = new AreaElement(d, 0, 0, steps) { Unknown = -2 };
                d.Elements.Add(c);
                d.Constant = c;
            }
            MakeBoundaryElements();
            ReadWells();
            ReadSvas();
            ReadAreaSinks();
            Number();
        }

        /// <summary>
        /// With no period rows the model is steady: Times {0, 0}, one step in period 0, and text
        /// "steady state".
        /// </summary>
        void ReadTime()
        {
            var periods = Rows("dtTimeSteps").ToList();
            m.Steady = periods.Count == 0;
            var times = new List<double> { 0 };
            var text = new List<string> { "period 1, step 0, time 0" };
            var stepPeriod = new List<int>();
            for (int p = 0; p < periods.Count; p++)
            {
                double length = periods[p].Real("Period_length");
                int n = periods[p].Int("Steps_in_period", 1);
                double mult = periods[p].Real("Step_multiplier", 1);
                if (length <= 0 || n < 1 || mult < 1) throw periods[p].Error("Period_length must be positive, Steps_in_period at least 1 and Step_multiplier at least 1");
                // Steps grow by the multiplier and sum to the period length: dt·(mult^n − 1)/(mult
                // − 1) = length. For example, length 7, 3 steps and multiplier 2 give dt 1, so the
                // steps are 1, 2 and 4.
                double dt = mult == 1 ? length / n : length * (mult - 1) / (Math.Pow(mult, n) - 1);
                for (int k = 1; k <= n; k++)
                {
                    // The last step ends at the period start plus the length. When k == n,
                    // times[times.Count - k] is that start, so rounding in the dt sums doesn't
                    // drift the period end. With the example above the times are 0, 1, 3, 7.
                    times.Add(k == n ? times[times.Count - k] + length : times[times.Count - 1] + dt);
                    stepPeriod.Add(p);
                    text.Add("period " + (p + 1) + ", step " + k + ", time " + Constant.SingleString(times[times.Count - 1]));
                    dt *= mult;
                }
            }
            if (m.Steady)
            {
                times.Add(0);
                stepPeriod.Add(0);
                text.Add("steady state");
            }
            m.Times = times.ToArray();
            m.StepPeriod = stepPeriod.ToArray();
            m.PeriodAndStepandTime = text.ToArray();
            // Times has one more entry than there are steps, and PeriodAndStepandTime likewise,
            // its entry 0 being the start.
            m.NTimeStepsTotal = stepPeriod.Count;
            steps = stepPeriod.Count;
        }

        void ReadDomains(string table, double dry)
        {
            foreach (InputRow r in Rows(table))
            {
                Domain d;
                if (table == "dtConfinedUnconfinedDomains")
                {
                    string kind = r.Text("Domain_Type");
                    // An empty Domain_Type is read as "confined".
                    d = new DomainConfinedUnconfined { Kind = kind == "" ? "confined" : kind };
                }
                else
                {
                    // Nu is the density ratio minus one, so a ratio of 1.025 gives Nu 0.025. A
                    // ratio of 1 or less is rejected.
                    double nu = r.Real("DensityRatio") - 1, salt = r.Real("Salt_elevation");
                    if (nu <= 0) throw r.Error("DensityRatio must be above 1");
                    d = table == "dtConfinedInterfaceDomains" ? (Domain)new DomainConfinedInterface { Salt = salt, Nu = nu } : new DomainUnconfinedInterface { Salt = salt, Nu = nu };
                }
                d.Label = r.Label;
                // Empty or repeated labels are rejected because byName lookups must be
                // unambiguous.
                if (d.Label == "" || byName.ContainsKey(d.Label)) throw r.Error("Label_unique must be given and unique");
                d.Level = r.Int("Level", 1);
                d.Top = r.Real("Top_elevation");
                d.Bottom = r.Real("Bottom_elevation");
                if (d.Top <= d.Bottom) throw r.Error("Top_elevation must be above Bottom_elevation");
                double k1 = r.Real("K1_horizontal");
                double k2 = r.Relative("K2_horizontal", "K1", k1);
                if (k1 <= 0 || k2 <= 0) throw r.Error("hydraulic conductivities must be positive");
                d.SetPlane(k1, k2, r.Real("Angle_K1_to_x_axis", 0));
                d.K3Top = r.Relative("K3_vertical_top_half", "K1", k1);
                d.K3Bottom = r.Relative("K3_vertical_bottom_half", "K1", k1);
                d.Porosity = r.Real("Porosity", 0.3);
                string sto = r.Text("Storativity");
                // A value "Ss:x" is a specific storage, turned into a storativity by multiplying
                // by the domain's Thickness. The elevations are set above for this. With Ss 1e-5
                // and a Thickness of 20, S is 2e-4.
                if (!sto.StartsWith("Ss:")) d.S = r.Real("Storativity", 0);
                else if (double.TryParse(sto.Substring(3), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double ss)) d.S = ss * d.Thickness;
                else throw r.Error("Storativity '" + sto + "' is not a number");
                d.Sy = r.Real("Specific_yield", 0);
                d.AlmostDry = dry;
                // SpecFlux is true for any text other than "Head_dependent_flux", including an
                // empty cell.
                d.TopCondition = new TopBotCondition(r.Text("Condition_Top") != "Head_dependent_flux", r.Reals("Top_flux_or_head", 0), null);
                d.BottomCondition = new TopBotCondition(r.Text("Condition_Bottom") != "Head_dependent_flux", r.Reals("Bottom_flux_or_head", 0), null);
                // Index equals the domain's position in m.Domains, which is what InsideDomain
                // returns.
                d.Index = m.Domains.Count;
                m.Domains.Add(d);
                byName[d.Label] = d;
            }
        }

        /// <summary>Reads every line table; returns each line with the rows' domain names.</summary>
        List<LineBoundary> ReadLines()
        {
            var all = new List<LineBoundary>();
            // Only tables passed true for hasExternal read the External flag. The gradient table
            // below sets External afterwards, so its lines always count as external.
            foreach (InputRow r in Rows("dtLineHspec")) all.Add(Line(r, new BCLinesinkHspec { HStart = r.Reals("h_start"), HEnd = r.Reals("h_end") }, m.BCLH, true));
            foreach (InputRow r in Rows("dtLineExternalHspecGradient"))
            {
                double angle = r.Real("Gradient_direction", 0) * Math.PI / 180;
                var b = new BCLinesinkHspec { HStart = r.Reals("h_start"), Gradient = r.Real("Gradient", 0), Direction = Complex.FromPolarCoordinates(1, angle) };
                all.Add(Line(r, b, m.BCLH, false));
                b.External = true;
            }
            foreach (InputRow r in Rows("dtLineQnspec")) all.Add(Line(r, new BCLineQnspec { QStart = r.Reals("Normal_flux_start"), QEnd = r.Reals("Normal_flux_end") }, m.BCLQn, true));
            foreach (InputRow r in Rows("dtLine3rdType2"))
            {
                double[] c = r.Reals("Conductance_start");
                all.Add(Line(r, new BCLine3rdType { HStart = r.Reals("h*_start"), HEnd = r.Reals("h*_end"), CStart = c, CEnd = r.RelativeReals("Conductance_end", "start", c) }, m.BCL3rd, true));
            }
            foreach (InputRow r in Rows("dtLineQspec"))
            {
                var b = Line(r, new BCLineQspec(), m.BCLQ, false);
                all.Add(b);
                // Specified discharges are kept by line in `given` until MakeBoundaryElements has
                // made the line's pieces and can set their strengths.
                given[b] = new[] { r.Reals("Discharge/length_start"), r.Reals("Discharge/length_end") };
            }
            foreach (InputRow r in Rows("dtLineRiver"))
            {
                double[] c = r.Reals("Conductance_start");
                all.Add(Line(r, new BCLineRiver
                {
                    StageStart = r.Reals("Stage_start"), StageEnd = r.Reals("Stage_end"), CStart = c, CEnd = r.RelativeReals("Conductance_end", "start", c),
                    BaseStart = r.Reals("Base_resisting_layer_start"), BaseEnd = r.Reals("Base_resisting_layer_end"), DriesUp = r.Flag("Dries_up")
                }, m.BCLR, false));
            }
            foreach (InputRow r in Rows("dtLineDrain2"))
            {
                double[] c = r.Reals("Conductance_start");
                all.Add(Line(r, new BCLineDrain { HStart = r.Reals("h_start"), HEnd = r.Reals("h_end"), CStart = c, CEnd = r.RelativeReals("Conductance_end", "start", c) }, m.BCLD, false));
            }
            foreach (InputRow r in Rows("dtLineLeakyBarrier2"))
            {
                double[] c = r.Reals("Conductance_start");
                all.Add(Line(r, new BCLineLeakyBarrier { CStart = c, CEnd = r.RelativeReals("Conductance_end", "start", c) }, m.BCLLB, false));
            }
            foreach (InputRow r in Rows("dtLineHeter"))
            {
                // Inter-domain lines skip Line(), so they have no single Domain column and no
                // External flag.
                var b = new BCLineHeter();
                all.Add(b);
                Geometry(r, b);
                m.BCLHet.Add(b);
                var left = Names(r, "Domains_left");
                var right = Names(r, "Domains_right");
                foreach (Domain dl in left)
                {
                    // Each left domain is paired with the first right domain on its own level. A
                    // left domain without one is an error, while right domains left unpaired are
                    // ignored.
                    Domain dr = right.FirstOrDefault(x => x.Level == dl.Level) ?? throw r.Error("no domain on the right on level " + dl.Level + " for '" + dl.Label + "'");
                    b.Pairs.Add(new BCLineHeter.Pair { Left = dl, Right = dr });
                }
                if (b.Pairs.Count == 0) throw r.Error("Domains_left and Domains_right must name domains");
                // The first pair's left domain stands as the line's Domain.
                b.Domain = b.Pairs[0].Left;
            }
            return all;
        }

        readonly Dictionary<LineBoundary, double[][]> given = new Dictionary<LineBoundary, double[][]>();

        List<Domain> Names(InputRow r, string column)
        {
            // Empty entries between commas are dropped, and each name is trimmed before lookup.
            return r.Text(column).Split(Constant.Comma, StringSplitOptions.RemoveEmptyEntries).Select(n => DomainNamed(r, n.Trim())).ToList();
        }

        void Geometry(InputRow r, LineBoundary b)
        {
            b.Label = r.Label;
            b.Vertices = r.Coordinates();
            // Parameters_per_line below 1 is raised to 1.
            b.PerSegment = Math.Max(1, r.Int("Parameters_per_line", 1));
        }

        T Line<T>(InputRow r, T b, List<T> list, bool hasExternal) where T : LineBoundary
        {
            Geometry(r, b);
            b.Domain = DomainNamed(r, r.Text("Domain"));
            b.External = hasExternal && r.Flag("External");
            list.Add(b);
            return b;
        }

        /// <summary>Chains each domain's external and inter-domain lines into closed loops.</summary>
        void Outlines(List<LineBoundary> lines)
        {
            foreach (Domain d in m.Domains)
            {
                var pieces = new List<Complex[]>();
                foreach (LineBoundary b in lines)
                {
                    if ((b.External && b.Domain == d) || (b is BCLineHeter h && h.Pairs.Any(p => p.Left == d || p.Right == d))) pieces.Add(b.Vertices);
                }
                if (pieces.Count == 0) throw new InputException("Domain '" + d.Label + "': no external or inter-domain line names it, so it has no outline");
                // A length scale for the join tolerance: the largest vertex distance from the
                // origin plus the largest distance from the first vertex. Joints closer than 1e-9
                // of it count as the same point.
                double size = pieces.SelectMany(p => p).Max(z => z.Magnitude) + pieces.SelectMany(p => p).Max(z => (z - pieces[0][0]).Magnitude);
                double tol = 1e-9 * size;
                // Loops are built greedily. A loop starts with the first piece left, then the
                // piece whose start or end meets the loop's end is repeatedly appended (reversed
                // when it meets by its end) until the loop returns to its start. Several loops per
                // domain are possible.
                while (pieces.Count > 0)
                {
                    var loop = new List<Complex>(pieces[0]);
                    pieces.RemoveAt(0);
                    while ((loop[loop.Count - 1] - loop[0]).Magnitude > tol)
                    {
                        Complex end = loop[loop.Count - 1];
                        int i = pieces.FindIndex(p => (p[0] - end).Magnitude <= tol || (p[p.Length - 1] - end).Magnitude <= tol);
                        if (i < 0) throw new InputException("Domain '" + d.Label + "': its boundary lines do not close; the outline ends at (" + Constant.SingleString(end.Real) + ", " + Constant.SingleString(end.Imaginary) + ")");
                        Complex[] next = pieces[i];
                        // Example: the loop (0,0)-(10,0)-(10,10) meets the piece
                        // (0,0)-(0,10)-(10,10) at its end. The piece is reversed and appended
                        // without its shared first vertex, closing the loop at (0,0).
                        if ((next[0] - end).Magnitude > tol) next = Enumerable.Reverse(next).ToArray();
                        loop.AddRange(next.Skip(1));
                        pieces.RemoveAt(i);
                    }
                    // The closing vertex duplicates the first one and is dropped. The 4-corner
                    // example above keeps 4 vertices.
                    loop.RemoveAt(loop.Count - 1);
                    d.Loops.Add(loop.ToArray());
                }
            }
        }

        void MakeBoundaryElements()
        {
            // Lines are visited in LineBoundaries order (head-specified lines first), which fixes
            // the order of perimeter elements and control probes.
            foreach (LineBoundary b in m.LineBoundaries())
            {
                if (b is BCLineHeter h)
                {
                    foreach (BCLineHeter.Pair p in h.Pairs)
                    {
                        // Each pair has its own pieces on both sides of the line. They are probed
                        // just left (-1) and just right (+1) and belong to each side's perimeter,
                        // so the line closes the outlines of both domains.
                        p.LeftPieces = b.MakePieces(p.Left, false, true, steps);
                        p.RightPieces = b.MakePieces(p.Right, false, true, steps);
                        p.LeftProbes = LineBoundary.Probes(p.LeftPieces, p.Left, -1);
                        p.RightProbes = LineBoundary.Probes(p.RightPieces, p.Right, 1);
                        p.Left.Perimeter.AddRange(p.LeftPieces);
                        p.Right.Perimeter.AddRange(p.RightPieces);
                    }
                    // The line's Linesink is the first pair's left pieces.
                    b.Linesink = h.Pairs[0].LeftPieces;
                    continue;
                }
                // Leaky barriers and internal normal-flux lines are made as doublets. The third
                // argument is false only for discharge-specified lines.
                bool doublet = b is BCLineLeakyBarrier || (b is BCLineQnspec && !b.External);
                b.Linesink = b.MakePieces(b.Domain, doublet, !(b is BCLineQspec), steps);
                if (b.External)
                {
                    b.Domain.Perimeter.AddRange(b.Linesink);
                    // Control points of external lines sit 1e-7 of the piece length off the
                    // midpoint, along the normal toward the domain's side, so they are evaluated
                    // inside the domain.
                    foreach (LineElement e in b.Linesink) b.Control.Add(new Probe(b.Domain, e.Mid + LineBoundary.SideOf(e, b.Domain) * 1e-7 * e.L * e.Normal));
                }
                else b.Control = LineBoundary.Probes(b.Linesink, b.Domain, 0);
                if (b is BCLineLeakyBarrier lb)
                {
                    lb.Left = LineBoundary.Probes(b.Linesink, b.Domain, -1);
                    lb.Right = LineBoundary.Probes(b.Linesink, b.Domain, 1);
                }
                // Strengths of discharge-specified lines are set for every step from the start and
                // end values at the piece's fraction along the line. Each is divided by Stretch
                // because DomainEquations weights strengths by L times Stretch.
                if (given.TryGetValue(b, out double[][] q))
                {
                    for (int i = 0; i < b.Linesink.Count; i++)
                    {
                        for (int k = 0; k < steps; k++) b.Linesink[i].S[k] = LineBoundary.Along(q[0], q[1], b.Fraction[i], m.StepPeriod[k]) / b.Linesink[i].Stretch;
                    }
                }
            }
        }

        void ReadWells()
        {
            foreach (InputRow r in Rows("dtWellQspec"))
            {
                // Discharge-specified single wells are known (Unknown -1); their strengths come
                // from the per-period discharges.
                Well w = NewWell(r, DomainNamed(r, r.Text("Domain")), false);
                Given(w, r.Reals("Discharge"));
                m.BCSWellQ.Add(new BCSingleWellQspec { Label = r.Label, Well = w, Hwell_initial = m.InitialHead(w.Domain, w.Spwell.C) });
            }
            foreach (InputRow r in Rows("dtWellHspec"))
            {
                // Head-specified wells are unknowns (-2), solved to meet HeadAtWell.
                m.BCSWellH.Add(new BCSingleWellHspec { Label = r.Label, Well = NewWell(r, DomainNamed(r, r.Text("Domain")), true), HeadAtWell = r.Reals("Head_at_well") });
            }
            foreach (InputRow r in Rows("dtWellQspecMulti"))
            {
                // A multi-domain well is one well per named domain, each unknown, and Total holds
                // the given discharge. Hwell_initial is taken at the first domain's well.
                var wells = Names(r, "Domains").Select(d => NewWell(r, d, true)).ToArray();
                if (wells.Length == 0) throw r.Error("Domains must name at least one domain");
                m.BCMWellQ.Add(new BCMultiWellQspec { Label = r.Label, Well = wells, Total = r.Reals("Discharge"), Hwell_initial = m.InitialHead(wells[0].Domain, wells[0].Spwell.C) });
            }
        }

        Well NewWell(InputRow r, Domain d, bool unknown)
        {
            // Radius defaults to 0.1 and must be positive.
            double radius = r.Real("Radius", 0.1);
            if (radius <= 0) throw r.Error("Radius must be positive");
            var w = new Well(d, r.Point("X,Y"), radius, steps) { Unknown = unknown ? -2 : -1 };
            d.Elements.Add(w);
            return w;
        }

        void Given(Element e, double[] perPeriod)
        {
            // Each step takes its period's value, and the last value repeats when fewer periods
            // are given. For example, {100, 50} over three periods gives 100, 50, 50.
            for (int k = 0; k < steps; k++) e.S[k] = perPeriod[Math.Min(m.StepPeriod[k], perPeriod.Length - 1)];
        }

        void ReadAreaSinks()
        {
            // Given uniform area sinks have strength bottom flux minus top flux per period,
            // padding the shorter list with its last value. Top {0.001} and bottom {0, 0.0005}
            // give {-0.001, -0.0005}.
            foreach (InputRow r in Rows("dtAreaUni"))
            {
                Domain d = DomainNamed(r, r.Text("Domain"));
                double[] top = r.Reals("Top_flux", 0), bottom = r.Reals("Bottom_flux", 0);
                var a = new AreaElement(d, 0, 2, steps);
                int n = Math.Max(top.Length, bottom.Length);
                Given(a, Enumerable.Range(0, n).Select(p => bottom[Math.Min(p, bottom.Length - 1)] - top[Math.Min(p, top.Length - 1)]).ToArray());
                d.Elements.Add(a);
                m.BCASUgiv.Add(new BCASUniGiven { Label = r.Label, Domain = d, Area = a });
            }
            foreach (Domain d in m.Domains)
            {
                // A domain with a given uniform sink gets no unknown uniform sink, basis elements
                // or samples here. Basis points collected for it by ReadSvas go unused.
                if (m.BCASUgiv.Any(g => g.Domain == d)) continue;
                d.Uniform = new AreaElement(d, 0, 2, steps) { Unknown = -2 };
                d.Elements.Add(d.Uniform);
                // With basis points, elements and samples are placed at the basis points plus the
                // still-uncovered sample points. This gives as many samples as basis elements, so
                // the DomainEquations rows (one per sample plus the zero-sum row) match the
                // unknowns (the uniform sink plus one per basis element).
                List<Complex> b = basis.TryGetValue(d, out var list) && list.Count > 0 ? list.Concat(uncovered[d]).ToList() : null;
                // Without basis points, the samples are up to 16 grid points, whose mean balances
                // the uniform sink.
                List<Complex> pts = b ?? SamplePoints(d);
                foreach (Complex z in b ?? new List<Complex>())
                {
                    var e = new AreaElement(d, d.ToLocal(z), 3, steps) { Unknown = -2 };
                    d.Elements.Add(e);
                    d.Basis.Add(e);
                }
                d.Samples = pts.Select(z => new VerticalPoint(m, d, z)).ToList();
            }
        }

        readonly Dictionary<Domain, List<Complex>> basis = new Dictionary<Domain, List<Complex>>();
        /// <summary>A domain's sample points (10 by 10) farther than a spacing from its basis points: basis points too, where the domain's own conditions and storage are balanced.</summary>
        readonly Dictionary<Domain, List<Complex>> uncovered = new Dictionary<Domain, List<Complex>>();

        /// <summary>
        /// Spatially variable area sinks: their surfaces, and basis points on a grid of the given
        /// spacing over a domain or inside a polygon (and a band around it as wide as the domain's
        /// own points are apart), and on rings around listed wells (radius spacing, 2 spacing, ...
        /// up to the given radius, points about a spacing apart). A point within half its spacing of an earlier one is left out.
        /// </summary>
        void ReadSvas()
        {
            foreach (InputRow r in Rows("dtSVASSurfaces"))
            {
                var pts = r.Rows("Surface_data_points", 3);
                // Rows shorter than three values are rejected.
                if (pts.Any(p => p.Length < 3)) throw r.Error("Surface_data_points needs x, y, value on each row");
                m.SVASSurfaces.Add(new SVASSurface { Label = r.Label, Points = pts });
            }
            foreach (InputRow r in Rows("dtAreaVarDom"))
            {
                Domain d = DomainNamed(r, r.Text("Domain"));
                m.SvasDomain.Add(new SVASDomain { Label = r.Label, Domain = d, Top = Surface(r, "Top_surface"), Bottom = Surface(r, "Bottom_surface") });
                // The grid covers the domain's extent, and every point is passed on. AddBasis
                // later keeps only points inside the outline.
                AddBasis(r, d, GridPoints(r, d.Loops.SelectMany(l => l), z => true));
            }
            foreach (InputRow r in Rows("dtAreaVarPoly"))
            {
                Domain d = DomainNamed(r, r.Text("Domain"));
                var p = new SVASPolygon { Label = r.Label, Domain = d, Polygon = r.Coordinates(), Top = Surface(r, "Top_surface"), Bottom = Surface(r, "Bottom_surface") };
                m.SvasPolygon.Add(p);
                // The grid goes on beyond the polygon as far as the domain's own points are apart (its extent over 10), and at least a spacing;
                // its points there hold the extraction to the domain's own conditions.
                var all = d.Loops.SelectMany(l => l).ToList();
                // Example: a domain 1000 by 600 with Spacing 50 gives s = max(50, 100) = 100.
                double s = Math.Max(r.Real("Spacing"), Math.Max(all.Max(z => z.Real) - all.Min(z => z.Real), all.Max(z => z.Imaginary) - all.Min(z => z.Imaginary)) / 10);
                // The grid keeps Spacing as its step over the polygon's box grown by s on each
                // side. It keeps points inside the polygon or within s of a segment joining
                // consecutive listed vertices.
                AddBasis(r, d, GridPoints(r, p.Polygon.SelectMany(z => new[] { z - new Complex(s, s), z + new Complex(s, s) }),
                    z => Domain.InLoop(p.Polygon, z) || p.Polygon.Zip(p.Polygon.Skip(1), (a, b) => LineBoundary.DistanceToSegment(z, a, b)).Min() < s));
            }
            foreach (InputRow r in Rows("dtWellBasisPoints"))
            {
                double spacing = r.Real("Spacing"), radius = r.Real("Radius");
                if (spacing <= 0 || radius < spacing) throw r.Error("Spacing must be positive and Radius at least Spacing");
                foreach (string label in r.Text("Well_Labels").Split(Constant.Comma, StringSplitOptions.RemoveEmptyEntries))
                {
                    // A label is matched against all three well lists. A multi-domain well yields
                    // one well per domain, each getting its own ring in its own domain.
                    var wells = m.BCSWellQ.Where(w => w.Label == label.Trim()).Select(w => w.Well).Concat(m.BCSWellH.Where(w => w.Label == label.Trim()).Select(w => w.Well))
                        .Concat(m.BCMWellQ.Where(w => w.Label == label.Trim()).SelectMany(w => w.Well)).ToList();
                    if (wells.Count == 0) throw r.Error("unknown well '" + label.Trim() + "'");
                    foreach (Well w in wells)
                    {
                        var ring = new List<Complex>();
                        // Rings lie at spacing, 2·spacing, and so on up to the radius; the 1e-9
                        // slack keeps the last ring despite rounding in the sum.
                        for (double rr = spacing; rr <= radius * (1 + 1e-9); rr += spacing)
                        {
                            // Each ring has about one point per spacing of circumference, at least
                            // 4. Spacing 10 and radius 30 give rings of 6, 13 and 19 points
                            // (2π·rr/10 rounded).
                            int n = Math.Max(4, (int)Math.Round(2 * Math.PI * rr / spacing));
                            for (int k = 0; k < n; k++) ring.Add(w.Spwell.C + Complex.FromPolarCoordinates(rr, 2 * Math.PI * k / n));
                        }
                        AddBasis(r, w.Domain, ring);
                    }
                }
            }
        }

        SVASSurface Surface(InputRow r, string column)
        {
            string name = r.Text(column);
            // An empty name means no surface (null). A name that matches no surface is an error.
            return name == "" ? null : m.SVASSurfaces.FirstOrDefault(s => s.Label == name) ?? throw r.Error("unknown surface '" + name + "'");
        }

        static List<Complex> GridPoints(InputRow r, IEnumerable<Complex> extent, Func<Complex, bool> inside)
        {
            double s = r.Real("Spacing");
            if (s <= 0) throw r.Error("Spacing must be positive");
            var all = extent.ToList();
            double x0 = all.Min(z => z.Real), x1 = all.Max(z => z.Real), y0 = all.Min(z => z.Imaginary), y1 = all.Max(z => z.Imaginary);
            var pts = new List<Complex>();
            // Points are cell centres starting half a spacing in from the minimum corner, stopping
            // before the maximum. An extent of 0 to 100 with spacing 30 gives x = 15, 45, 75.
            for (double x = x0 + s / 2; x < x1; x += s)
            {
                for (double y = y0 + s / 2; y < y1; y += s)
                {
                    if (inside(new Complex(x, y))) pts.Add(new Complex(x, y));
                }
            }
            return pts;
        }

        void AddBasis(InputRow r, Domain d, List<Complex> pts)
        {
            // On a domain's first basis points, its uncovered set starts as its 10 by 10 sample
            // points.
            if (!basis.ContainsKey(d))
            {
                basis[d] = new List<Complex>();
                uncovered[d] = SamplePoints(d, 10);
            }
            double s = r.Real("Spacing");
            // Points outside the outline are dropped. Kept points are compared only with points
            // from earlier calls, because ToList finishes the filter before AddRange adds any;
            // points of one call are not checked against each other.
            basis[d].AddRange(pts.Where(z => d.InOutline(z) && basis[d].All(b => (b - z).Magnitude >= s / 2)).ToList());
            // Sample points closer than this row's Spacing to any basis point stop being
            // uncovered.
            uncovered[d].RemoveAll(z => basis[d].Any(b => (b - z).Magnitude < s));
            // The limit is checked after adding, so the row that passes 3000 points is the one
            // reported.
            if (basis[d].Count > 3000) throw r.Error("gives domain '" + d.Label + "' " + basis[d].Count + " basis points; at most 3000 (a larger spacing is needed)");
        }

        /// <summary>Up to n * n points inside the domain on an n by n grid over its extent, where a uniform area sink is balanced (4 by 4).</summary>
        static List<Complex> SamplePoints(Domain d, int n = 4)
        {
            var all = d.Loops.SelectMany(l => l).ToList();
            double x0 = all.Min(z => z.Real), x1 = all.Max(z => z.Real), y0 = all.Min(z => z.Imaginary), y1 = all.Max(z => z.Imaginary);
            var pts = new List<Complex>();
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    // Cell centres of an n by n grid over the outline's bounding box. Only those
                    // inside the outline are kept.
                    var z = new Complex(x0 + (i + 0.5) * (x1 - x0) / n, y0 + (j + 0.5) * (y1 - y0) / n);
                    if (d.InOutline(z)) pts.Add(z);
                }
            }
            if (pts.Count == 0)
            {
                // When no cell centre lies inside, one point is taken 1% of the first perimeter
                // element's length off its midpoint, on the domain's side. This needs the
                // perimeter made by MakeBoundaryElements.
                LineElement e = d.Perimeter[0];
                pts.Add(e.Mid + LineBoundary.SideOf(e, d) * 0.01 * e.L * e.Normal);
            }
            return pts;
        }

        void Number()
        {
            // Unknowns are numbered in domain order, then element order within each domain.
            // Elements at -1 stay known, and m.Unknowns sizes the solver's system.
            int n = 0;
            foreach (Domain d in m.Domains)
            {
                foreach (Element e in d.Elements)
                {
                    if (e.Unknown == -2) e.Unknown = n++;
                }
            }
            m.Unknowns = n;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>
    /// A line boundary: a polyline whose vertex-to-vertex segments are split into
    /// Parameters_per_line pieces of uniform strength, with values given at its start and end
    /// (one per stress period) and interpolated along its length.
    /// </summary>
    public abstract class LineBoundary
    {
        public string Label;
        public Domain Domain;
        public bool External;
        internal Complex[] Vertices;
        internal int PerSegment = 1;
        public List<LineElement> Linesink = new List<LineElement>();
        /// <summary>Position of each piece's middle along the line, 0 at the start and 1 at the end.</summary>
        internal List<double> Fraction = new List<double>();
        /// <summary>Probes at the control points, on the inside of an external line.</summary>
        internal List<Probe> Control = new List<Probe>();

        internal abstract void Equations(Solver s);

        internal static double Along(double[] start, double[] end, double fraction, int period)
        {
            return start[Math.Min(period, start.Length - 1)] * (1 - fraction) + end[Math.Min(period, end.Length - 1)] * fraction;
        }

        /// <summary>Splits the line into pieces of domain d; unknown pieces are numbered by the model.</summary>
        internal List<LineElement> MakePieces(Domain d, bool doublet, bool unknown, int steps)
        {
            var pieces = new List<LineElement>();
            double total = 0, done = 0;
            for (int i = 1; i < Vertices.Length; i++) total += (Vertices[i] - Vertices[i - 1]).Magnitude;
            bool fill = Fraction.Count == 0;
            for (int i = 1; i < Vertices.Length; i++)
            {
                Complex a = Vertices[i - 1], step = (Vertices[i] - a) / PerSegment;
                for (int k = 0; k < PerSegment; k++)
                {
                    var e = new LineElement(d, a + k * step, a + (k + 1) * step, doublet, steps);
                    if (unknown) e.Unknown = -2;
                    d.Elements.Add(e);
                    pieces.Add(e);
                    if (fill) Fraction.Add((done + (k + 0.5) * step.Magnitude) / total);
                }
                done += (Vertices[i] - a).Magnitude;
            }
            return pieces;
        }

        /// <summary>Control probes just off each piece on the side given (+1 right, -1 left), or on it (0).</summary>
        internal static List<Probe> Probes(List<LineElement> pieces, Domain d, int side)
        {
            var list = new List<Probe>();
            foreach (LineElement e in pieces) list.Add(new Probe(d, e.Mid + side * 1e-7 * e.L * e.Normal));
            return list;
        }

        /// <summary>+1 when the domain lies to the right of the line's direction, -1 when to the left.</summary>
        internal static int SideOf(LineElement e, Domain d)
        {
            return d.InOutline(e.Mid + 1e-6 * e.L * e.Normal) ? 1 : -1;
        }

        /// <summary>Index of a piece closer to z than d (and d set to its distance), else -1.</summary>
        public int ClosestSegment(DoubleComplex z, ref double d)
        {
            int found = -1;
            Complex p = new Complex(z.Real, z.Imag);
            for (int i = 0; i < Linesink.Count; i++)
            {
                double dist = DistanceToSegment(p, Linesink[i].Sp1.C, Linesink[i].Sp2.C);
                if (dist < d)
                {
                    d = dist;
                    found = i;
                }
            }
            return found;
        }

        internal static double DistanceToSegment(Complex p, Complex a, Complex b)
        {
            Complex ab = b - a;
            double t = Math.Max(0, Math.Min(1, ((p - a) * Complex.Conjugate(ab)).Real / (ab.Magnitude * ab.Magnitude)));
            return (p - (a + t * ab)).Magnitude;
        }

        /// <summary>
        /// The line's vertices stepped back a thousandth of the piece length to the left (inside
        /// true) or to the right, as spots of the line's domain, for Model.QbetweenPolyline; those
        /// to the right run backwards, so that flow to their right is always flow out of the domain.
        /// </summary>
        public Spot[] ExternalQBPolylinePts(List<LineElement> lines, bool inside)
        {
            var pts = new List<Spot>();
            double side = inside ? -1 : 1;
            for (int i = 0; i <= lines.Count; i++)
            {
                LineElement e = lines[Math.Min(i, lines.Count - 1)];
                Complex z = (i < lines.Count ? e.Sp1.C : e.Sp2.C) + side * e.L / 1000 * e.Normal;
                pts.Add(new Spot(Domain, new DoubleComplex(z.Real, z.Imaginary), true, true));
            }
            if (!inside) pts.Reverse();
            return pts.ToArray();
        }

        /// <summary>
        /// Water the line takes from the aquifer in a step: the sum of its line sinks, or, for
        /// an external line, the discharge out of the domain across it, integrated by
        /// Gauss-Legendre quadrature along each piece just inside it (where the control points are).
        /// </summary>
        public virtual double TotalQ(int timeIndex)
        {
            double q = 0;
            foreach (LineElement e in Linesink)
            {
                if (!External)
                {
                    q += e.PerLength(timeIndex) * e.L;
                    continue;
                }
                int side = SideOf(e, Domain);
                Complex off = side * 1e-7 * e.L * e.Normal;
                q -= side * Model.FluxAcross(Domain, e.Sp1.C + off, e.Sp2.C + off, timeIndex, 2);
            }
            return q;
        }
    }
}

using System;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>
    /// One piece of a line boundary, with a uniform strength: a line sink (extraction per length
    /// of the domain plane) or, for leaky barriers, a line doublet (the jump of the potential from
    /// its right side to its left). The control point is the middle of the piece.
    /// </summary>
    public class LineElement : Element
    {
        public Spot Sp1;
        public Spot Sp2;
        /// <summary>Unit normal, to the right of the direction from Sp1 to Sp2.</summary>
        public DoubleComplex N;
        public double L;
        internal bool Doublet;
        internal Complex Mid;
        Complex z1, z2;
        /// <summary>Length in the domain plane over length in the plane of the map.</summary>
        internal double Stretch;

        internal LineElement(Domain d, Complex a, Complex b, bool doublet, int steps)
        {
            Domain = d;
            Doublet = doublet;
            Sp1 = new Spot(d, new DoubleComplex(a.Real, a.Imaginary), false, false);
            Sp2 = new Spot(d, new DoubleComplex(b.Real, b.Imaginary), false, false);
            L = (b - a).Magnitude;
            Complex n = -Complex.ImaginaryOne * (b - a) / L;
            N = new DoubleComplex(n.Real, n.Imaginary);
            Mid = (a + b) / 2;
            z1 = d.ToLocal(a);
            z2 = d.ToLocal(b);
            Stretch = (z2 - z1).Magnitude / L;
            S = new double[steps];
        }

        /// <summary>Unit normal to the right as a System.Numerics value.</summary>
        internal Complex Normal => new Complex(N.Real, N.Imag);

        /// <summary>Extraction per length of the map from the strength in a step (sinks only).</summary>
        internal double PerLength(int step) => S[step] * Stretch;

        internal override void Unit(Complex zeta, out double phi, out Complex w)
        {
            Complex d = z2 - z1;
            double len = d.Magnitude;
            Complex Z = (2 * zeta - z1 - z2) / d;
            if (Doublet)
            {
                phi = (Complex.Log(Z - 1) - Complex.Log(Z + 1)).Imaginary / (2 * Math.PI);
                w = 2 * Complex.ImaginaryOne / (Math.PI * (Z * Z - 1) * d);
                return;
            }
            phi = len / (4 * Math.PI) * (XLogX(Z + 1) - XLogX(Z - 1) - 2 + 2 * Math.Log(len / 2));
            w = -len / (2 * Math.PI * d) * (Complex.Log(Z + 1) - Complex.Log(Z - 1));
        }

        /// <summary>Re(z ln z), zero at z = 0.</summary>
        static double XLogX(Complex z)
        {
            double m = z.Magnitude;
            return m == 0 ? 0 : z.Real * Math.Log(m) - z.Imaginary * z.Phase;
        }
    }
}

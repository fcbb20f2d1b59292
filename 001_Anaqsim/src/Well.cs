using System;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>A well in one domain: a point sink whose strength is its discharge (pumping positive).</summary>
    public class Well : Element
    {
        public Spot Spwell;
        internal double Radius;
        internal Complex Zeta;
        /// <summary>Where the head of the well is read: the well's radius east of its centre.</summary>
        internal Probe AtRadius;
        /// <summary>The radius in the domain plane (toward AtRadius): inside it the well's own term keeps its value there.</summary>
        readonly double radiusLocal;

        internal Well(Domain d, Complex z, double radius, int steps)
        {
            Domain = d;
            Spwell = new Spot(d, new DoubleComplex(z.Real, z.Imaginary), true, false);
            Radius = radius;
            Zeta = d.ToLocal(z);
            AtRadius = new Probe(d, z + radius);
            radiusLocal = (d.ToLocal(z + radius) - Zeta).Magnitude;
            S = new double[steps];
        }

        public double Q(int timeIndex)
        {
            return S[timeIndex];
        }

        internal override void Unit(Complex zeta, out double phi, out Complex w)
        {
            Complex dz = zeta - Zeta;
            if (dz.Magnitude < radiusLocal)
            {
                phi = Math.Log(radiusLocal) / (2 * Math.PI);
                w = 0;
                return;
            }
            phi = Math.Log(dz.Magnitude) / (2 * Math.PI);
            w = -1 / (2 * Math.PI * dz);
        }
    }
}

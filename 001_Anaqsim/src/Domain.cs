using System;
using System.Collections.Generic;
using System.Numerics;

namespace Anaqsim
{
    /// <summary>
    /// An aquifer domain of one level: its outline, its aquifer properties and the relation
    /// between head and discharge potential, and the plane in which its elements are evaluated
    /// (rotated to the K1 direction and scaled so that flow there is isotropic with K = sqrt(K1 K2)).
    /// </summary>
    public abstract class Domain
    {
        public string Label;
        public int Level;
        internal int Index;
        internal double Top, Bottom;
        internal double K, K3Top, K3Bottom, Porosity, S, Sy, AlmostDry;
        internal TopBotCondition TopCondition, BottomCondition;
        /// <summary>Closed loops of the outline (outer boundary and holes), in map coordinates.</summary>
        internal List<Complex[]> Loops = new List<Complex[]>();
        internal List<Element> Elements = new List<Element>();
        /// <summary>The uniform area sink of unknown strength that carries leakage and storage; null when the domain has another.</summary>
        internal AreaElement Uniform;
        internal AreaElement Constant;
        /// <summary>Basis functions |z - p|^3/9 of a spatially variable area sink; Uniform is then its constant part.</summary>
        internal List<AreaElement> Basis = new List<AreaElement>();
        /// <summary>The domain's own pieces along its outline.</summary>
        internal List<LineElement> Perimeter = new List<LineElement>();
        internal Complex Center;
        Complex rotation = 1;
        double scaleX = 1, scaleY = 1;
        /// <summary>Points where the area sink's leakage and storage are balanced: averaged for a uniform one, at each basis point of a variable one.</summary>
        internal List<VerticalPoint> Samples = new List<VerticalPoint>();

        /// <summary>Discharge potential for a head.</summary>
        internal abstract double PhiFromHead(double h);
        /// <summary>Head for a discharge potential.</summary>
        internal abstract double HeadFromPhi(double phi);
        public abstract double SatThickness(double head);
        public abstract double Storativity(double head);

        internal double Thickness => Top - Bottom;

        /// <summary>dPhi/dh, never below that of the almost-dry thickness.</summary>
        internal double Transmissivity(double h)
        {
            return K * Math.Max(SatThickness(h), AlmostDry * Thickness);
        }

        internal void SetPlane(double k1, double k2, double angleDegrees)
        {
            K = Math.Sqrt(k1 * k2);
            rotation = Complex.FromPolarCoordinates(1, -angleDegrees * Math.PI / 180);
            scaleX = Math.Sqrt(k1 / K);
            scaleY = Math.Sqrt(k2 / K);
        }

        /// <summary>Map point to the domain plane.</summary>
        internal Complex ToLocal(Complex z)
        {
            Complex r = (z - Center) * rotation;
            return new Complex(r.Real / scaleX, r.Imaginary / scaleY);
        }

        /// <summary>Discharge vector Qx + iQy on the map from W = Qx - iQy of the domain plane.</summary>
        internal Complex DischargeToMap(Complex w)
        {
            return new Complex(scaleX * w.Real, -scaleY * w.Imaginary) / rotation;
        }

        public bool HasBCAsUniUnk => Uniform != null && Basis.Count == 0;
        public virtual bool IsConfinedInterface => false;
        public virtual bool IsUnconfinedInterface => false;

        public bool Inside(double x, double y, int level)
        {
            return level == Level && InOutline(new Complex(x, y));
        }

        /// <summary>Even-odd rule over all loops, so holes are outside.</summary>
        internal bool InOutline(Complex p)
        {
            bool inside = false;
            foreach (Complex[] loop in Loops)
            {
                if (InLoop(loop, p)) inside = !inside;
            }
            return inside;
        }

        public double AveTransmissivity()
        {
            return K * Thickness;
        }

        /// <summary>Resistance of the upper half of the domain to vertical flow.</summary>
        public double VertResistFactTop()
        {
            return 0.5 * Thickness / K3Top;
        }

        public double VertResistFactBot()
        {
            return 0.5 * Thickness / K3Bottom;
        }

        /// <summary>Leakage factor of two domains, one above the other: sqrt(c T1 T2 / (T1 + T2)).</summary>
        public static double LeakageFactorTwo(Domain above, Domain below)
        {
            double c = above.VertResistFactBot() + below.VertResistFactTop();
            double t1 = above.AveTransmissivity(), t2 = below.AveTransmissivity();
            return Math.Sqrt(c * t1 * t2 / (t1 + t2));
        }

        /// <summary>Elevation of the fresh/salt interface for a head; above 1e99 where there is none.</summary>
        public virtual double InterfaceElevation(double head)
        {
            return 1e100;
        }

        /// <summary>
        /// The interface corrected for vertical flow near the toe: the depth below the salt
        /// reference grows to sqrt(d^2 + (Q / (nu K))^2), Q the discharge there (Glover).
        /// </summary>
        public virtual double InterfaceElevationNonDupuit(Spot sp)
        {
            return 1e100;
        }

        public double[] TopBottomElevations()
        {
            return new[] { Top, Bottom };
        }

        /// <summary>Area and centroid of the outline; a loop inside another is a hole.</summary>
        internal double Area(out Complex centroid)
        {
            double a = 0;
            Complex c = 0;
            foreach (Complex[] loop in Loops)
            {
                double la = 0;
                Complex lc = 0;
                for (int i = 0, j = loop.Length - 1; i < loop.Length; j = i++)
                {
                    double cross = loop[j].Real * loop[i].Imaginary - loop[i].Real * loop[j].Imaginary;
                    la += cross / 2;
                    lc += (loop[j] + loop[i]) * cross / 6;
                }
                double sign = IsHole(loop) ? -1 : 1;
                a += Math.Abs(la) * sign;
                c += lc * Math.Sign(la) * sign;
            }
            centroid = a == 0 ? 0 : c / a;
            return a;
        }

        bool IsHole(Complex[] loop)
        {
            int n = 0;
            foreach (Complex[] other in Loops)
            {
                if (other != loop && InLoop(other, loop[0])) n++;
            }
            return n % 2 == 1;
        }

        internal static bool InLoop(Complex[] loop, Complex p)
        {
            bool inside = false;
            for (int i = 0, j = loop.Length - 1; i < loop.Length; j = i++)
            {
                if ((loop[i].Imaginary > p.Imaginary) != (loop[j].Imaginary > p.Imaginary) &&
                    p.Real < (loop[j].Real - loop[i].Real) * (p.Imaginary - loop[i].Imaginary) / (loop[j].Imaginary - loop[i].Imaginary) + loop[i].Real)
                    inside = !inside;
            }
            return inside;
        }
    }
}

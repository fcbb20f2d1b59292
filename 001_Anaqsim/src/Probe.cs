using System.Numerics;

namespace Anaqsim
{
    /// <summary>
    /// A point of one domain used by the solve: the unit potential and discharge of each of the
    /// domain's elements there, computed once, so the potential, head and discharge of any step
    /// are sums.
    /// </summary>
    internal class Probe
    {
        internal readonly Domain D;
        internal readonly Complex Z;
        double[] phi;
        Complex[] w;

        internal Probe(Domain d, Complex z)
        {
            D = d;
            Z = z;
        }

        internal double[] UnitPhi { get { Fill(); return phi; } }
        internal Complex[] UnitW { get { Fill(); return w; } }

        void Fill()
        {
            if (phi != null) return;
            int n = D.Elements.Count;
            var p = new double[n];
            var u = new Complex[n];
            Complex zeta = D.ToLocal(Z);
            for (int i = 0; i < n; i++) D.Elements[i].Unit(zeta, out p[i], out u[i]);
            w = u;
            System.Threading.Volatile.Write(ref phi, p);
        }

        internal double Phi(int step)
        {
            double[] u = UnitPhi;
            double sum = 0;
            for (int i = 0; i < u.Length; i++) sum += u[i] * D.Elements[i].S[step];
            return sum;
        }

        internal double Head(int step) => D.HeadFromPhi(Phi(step));

        /// <summary>Discharge vector Qx + iQy on the map.</summary>
        internal Complex Discharge(int step)
        {
            Complex[] u = UnitW;
            Complex sum = 0;
            for (int i = 0; i < u.Length; i++) sum += u[i] * D.Elements[i].S[step];
            return D.DischargeToMap(sum);
        }

        /// <summary>Discharge in a step across a unit normal n on the map.</summary>
        internal double Qn(int step, Complex n) => Across(Discharge(step), n);

        /// <summary>Discharge of element i at unit strength across a unit normal n on the map.</summary>
        internal double UnitQn(int i, Complex n) => Across(D.DischargeToMap(UnitW[i]), n);

        static double Across(Complex q, Complex n) => q.Real * n.Real + q.Imaginary * n.Imaginary;
    }
}

using System.Numerics;
using MathNet.Numerics.LinearAlgebra;

namespace Anaqsim
{
    /// <summary>
    /// The linear system of one Picard iteration of one time step: one row per unknown
    /// strength. Head terms are linearised about the present iterate, h = h0 + (Phi - Phi0) / T0,
    /// which is exact in confined domains.
    /// </summary>
    internal class Solver
    {
        internal readonly int Step, Period;
        readonly Matrix<double> a;
        readonly double[] b;
        int row = -1;

        internal Solver(int unknowns, int step, int period)
        {
            Step = step;
            Period = period;
            a = Matrix<double>.Build.Dense(unknowns, unknowns);
            b = new double[unknowns];
        }

        internal void Row() { row++; }

        internal void Rhs(double v) { b[row] += v; }

        /// <summary>Adds coef times an element's strength.</summary>
        internal void Strength(Element e, double coef)
        {
            if (e.Unknown >= 0) a[row, e.Unknown] += coef;
            else b[row] -= coef * e.S[Step];
        }

        /// <summary>Adds coef times the discharge potential at the probe.</summary>
        internal void Phi(Probe p, double coef)
        {
            double[] u = p.UnitPhi;
            for (int i = 0; i < u.Length; i++) Strength(p.D.Elements[i], coef * u[i]);
        }

        /// <summary>Adds coef times the head at the probe, linearised about the present iterate.</summary>
        internal void Head(Probe p, double coef)
        {
            double phi0 = p.Phi(Step);
            double h0 = p.D.HeadFromPhi(phi0);
            double t0 = p.D.Transmissivity(h0);
            Phi(p, coef / t0);
            b[row] -= coef * (h0 - phi0 / t0);
        }

        /// <summary>Adds coef times the discharge across the unit normal n (map coordinates) at the probe.</summary>
        internal void Qn(Probe p, Complex n, double coef)
        {
            for (int i = 0; i < p.UnitPhi.Length; i++) Strength(p.D.Elements[i], coef * p.UnitQn(i, n));
        }

        internal double[] Solve()
        {
            return a.LU().Solve(MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(b)).ToArray();
        }
    }
}

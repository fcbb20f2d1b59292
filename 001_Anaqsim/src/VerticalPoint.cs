using System.Numerics;

namespace Anaqsim
{
    /// <summary>
    /// Vertical exchange of a domain at one point: leakage out of its top and bottom (to the
    /// domains above and below through both half-thickness resistances, or by the domain's top
    /// and bottom conditions where there is none) and the flux into storage. Each is linear in
    /// heads, so the same terms give the solve's equations and the reported values.
    /// </summary>
    internal class VerticalPoint
    {
        internal readonly Domain D;
        internal readonly Probe P, Above, Below;
        readonly TopBotCondition top, bottom;

        internal VerticalPoint(Model m, Domain d, Complex z)
        {
            D = d;
            P = new Probe(d, z);
            int[] next = m.NextDomainsBelowAndAbove(z.Real, z.Imaginary, d.Level);
            if (next[0] >= 0) Below = new Probe(m.Domains[next[0]], z);
            if (next[1] >= 0) Above = new Probe(m.Domains[next[1]], z);
            TopBotCondition[] c = m.Conditions(d, z);
            top = c[0];
            bottom = c[1];
        }

        /// <summary>
        /// Calls term(probe, coef) for each head and returns the constant, so that the quantity
        /// is the constant plus the sum of coef times head: which 0 = out of the top, 1 = out of
        /// the bottom, 2 = into storage over a step of length dt from the head hPrev.
        /// </summary>
        internal double Terms(int which, int period, double dt, double hPrev, double h0, System.Action<Probe, double> term)
        {
            if (which == 2)
            {
                if (dt <= 0) return 0;
                double s = D.Storativity(h0) / dt;
                term(P, s);
                return -s * hPrev;
            }
            Probe other = which == 0 ? Above : Below;
            if (other != null)
            {
                double r = which == 0 ? D.VertResistFactTop() + other.D.VertResistFactBot() : D.VertResistFactBot() + other.D.VertResistFactTop();
                term(P, 1 / r);
                term(other, -1 / r);
                return 0;
            }
            TopBotCondition c = which == 0 ? top : bottom;
            double v = c.SpecValue(new CenterSpace.NMath.Core.DoubleComplex(P.Z.Real, P.Z.Imaginary), period);
            if (c.SpecFlux) return which == 0 ? -v : v;
            double rc = which == 0 ? D.VertResistFactTop() : D.VertResistFactBot();
            term(P, 1 / rc);
            return -v / rc;
        }

        /// <summary>Adds scale times the sum of the three quantities to the solver's row.</summary>
        internal void Add(Solver s, double scale, double dt, double hPrev)
        {
            double h0 = P.Head(s.Step);
            for (int which = 0; which < 3; which++)
            {
                s.Rhs(-scale * Terms(which, s.Period, dt, hPrev, h0, (p, c) => s.Head(p, scale * c)));
            }
        }

        /// <summary>Value of one quantity from the heads of a step.</summary>
        internal double Value(int which, int step, int period, double dt, double hPrev)
        {
            double sum = 0;
            double c0 = Terms(which, period, dt, hPrev, P.Head(step), (p, c) => sum += c * p.Head(step));
            return sum + c0;
        }
    }
}

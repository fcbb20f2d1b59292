using System.Collections.Generic;

namespace Anaqsim
{
    /// <summary>
    /// A normal-flux-specified line. External: the flux out of the domain across its outline
    /// pieces. Inside a domain: line doublets that hold the flux across the line (toward its
    /// right side) at the value, e.g. zero for a barrier.
    /// </summary>
    public class BCLineQnspec : LineBoundary
    {
        internal double[] QStart, QEnd;

        public List<LineElement> LineEl => Linesink;

        internal override void Equations(Solver s)
        {
            for (int i = 0; i < Linesink.Count; i++)
            {
                s.Row();
                s.Qn(Control[i], Outward(i), 1);
                s.Rhs(Along(QStart, QEnd, Fraction[i], s.Period));
            }
        }

        internal System.Numerics.Complex Outward(int i)
        {
            return External ? -SideOf(Linesink[i], Domain) * Linesink[i].Normal : Linesink[i].Normal;
        }
    }
}

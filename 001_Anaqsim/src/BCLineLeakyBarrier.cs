using System.Collections.Generic;

namespace Anaqsim
{
    /// <summary>
    /// A leaky barrier: line doublets with the flux across each piece (left to right) equal to
    /// conductance times the head on its left minus the head on its right.
    /// </summary>
    public class BCLineLeakyBarrier : LineBoundary
    {
        internal double[] CStart, CEnd;
        internal List<Probe> Left, Right;

        internal override void Equations(Solver s)
        {
            for (int i = 0; i < Linesink.Count; i++)
            {
                double c = Along(CStart, CEnd, Fraction[i], s.Period);
                s.Row();
                s.Qn(Control[i], Linesink[i].Normal, 1);
                s.Head(Left[i], -c);
                s.Head(Right[i], c);
            }
        }
    }
}

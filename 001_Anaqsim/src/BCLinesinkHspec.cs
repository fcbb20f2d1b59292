using System.Numerics;

namespace Anaqsim
{
    /// <summary>
    /// A head-specified line: inside a domain, line sinks of unknown strength; on the outline
    /// (external), the domain's own outline pieces. The head is interpolated from h_start to
    /// h_end, or, for a line with a gradient, h_start plus Gradient times the distance from the
    /// first vertex in the direction Gradient_direction (degrees from the x axis).
    /// </summary>
    public class BCLinesinkHspec : LineBoundary
    {
        internal double[] HStart, HEnd;
        internal double Gradient;
        internal Complex Direction;

        internal double Head(int piece, int period)
        {
            if (HEnd == null) return HStart[System.Math.Min(period, HStart.Length - 1)] + Gradient * ((Linesink[piece].Mid - Vertices[0]) * Complex.Conjugate(Direction)).Real;
            return Along(HStart, HEnd, Fraction[piece], period);
        }

        internal override void Equations(Solver s)
        {
            for (int i = 0; i < Linesink.Count; i++)
            {
                s.Row();
                s.Head(Control[i], 1);
                s.Rhs(Head(i, s.Period));
            }
        }
    }
}

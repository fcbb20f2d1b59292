using System.Collections.Generic;

namespace Anaqsim
{
    /// <summary>
    /// An inter-domain line: for each pair of domains on its left and right (by level), both
    /// domains carry their own outline pieces along it, whose strengths make the head equal on
    /// both sides and the discharge across it continuous.
    /// </summary>
    public class BCLineHeter : LineBoundary
    {
        internal class Pair
        {
            internal Domain Left, Right;
            internal List<LineElement> LeftPieces, RightPieces;
            internal List<Probe> LeftProbes, RightProbes;
        }

        internal List<Pair> Pairs = new List<Pair>();

        internal override void Equations(Solver s)
        {
            foreach (Pair p in Pairs)
            {
                for (int i = 0; i < p.LeftPieces.Count; i++)
                {
                    s.Row();
                    s.Head(p.LeftProbes[i], 1);
                    s.Head(p.RightProbes[i], -1);
                    s.Row();
                    s.Qn(p.LeftProbes[i], p.LeftPieces[i].Normal, 1);
                    s.Qn(p.RightProbes[i], p.LeftPieces[i].Normal, -1);
                }
            }
        }
    }
}

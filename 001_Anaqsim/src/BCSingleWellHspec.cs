namespace Anaqsim
{
    /// <summary>A head-specified well: its discharge is unknown and makes the head at the well radius the given head.</summary>
    public class BCSingleWellHspec
    {
        public string Label;
        public Well Well;
        internal double[] HeadAtWell;

        internal void Equations(Solver s)
        {
            s.Row();
            s.Head(Well.AtRadius, 1);
            s.Rhs(HeadAtWell[System.Math.Min(s.Period, HeadAtWell.Length - 1)]);
        }
    }
}

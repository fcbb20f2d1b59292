namespace Anaqsim
{
    /// <summary>
    /// A discharge-specified well screened in several domains: one unknown discharge per domain,
    /// with the same head at the well radius in all of them and the given total.
    /// </summary>
    public class BCMultiWellQspec
    {
        public string Label;
        public Well[] Well;
        public double Hwell_initial;
        internal double[] Total;

        internal void Equations(Solver s)
        {
            for (int i = 0; i + 1 < Well.Length; i++)
            {
                s.Row();
                s.Head(Well[i].AtRadius, 1);
                s.Head(Well[i + 1].AtRadius, -1);
            }
            s.Row();
            foreach (Well w in Well) s.Strength(w, 1);
            s.Rhs(Total[System.Math.Min(s.Period, Total.Length - 1)]);
        }
    }
}

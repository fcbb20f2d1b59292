namespace Anaqsim
{
    /// <summary>
    /// A river: line sinks taking conductance times (h - stage) per length. Below the base of
    /// the resisting layer the head no longer matters: the river loses conductance times
    /// (base - stage), or nothing when it dries up.
    /// </summary>
    public class BCLineRiver : LineBoundary
    {
        internal double[] StageStart, StageEnd, CStart, CEnd, BaseStart, BaseEnd;
        internal bool DriesUp;

        internal override void Equations(Solver s)
        {
            for (int i = 0; i < Linesink.Count; i++)
            {
                double f = Fraction[i];
                double c = Along(CStart, CEnd, f, s.Period), stage = Along(StageStart, StageEnd, f, s.Period), bottom = Along(BaseStart, BaseEnd, f, s.Period);
                s.Row();
                s.Strength(Linesink[i], Linesink[i].Stretch);
                if (Control[i].Head(s.Step) >= bottom)
                {
                    s.Head(Control[i], -c);
                    s.Rhs(-c * stage);
                }
                else if (!DriesUp) s.Rhs(c * (bottom - stage));
            }
        }
    }
}

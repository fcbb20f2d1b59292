namespace Anaqsim
{
    /// <summary>A drain: line sinks taking conductance times (h - drain head) per length where the head is above the drain, nothing elsewhere.</summary>
    public class BCLineDrain : LineBoundary
    {
        internal double[] HStart, HEnd, CStart, CEnd;

        internal override void Equations(Solver s)
        {
            for (int i = 0; i < Linesink.Count; i++)
            {
                double c = Along(CStart, CEnd, Fraction[i], s.Period), hd = Along(HStart, HEnd, Fraction[i], s.Period);
                s.Row();
                s.Strength(Linesink[i], Linesink[i].Stretch);
                if (Control[i].Head(s.Step) > hd)
                {
                    s.Head(Control[i], -c);
                    s.Rhs(-c * hd);
                }
            }
        }
    }
}

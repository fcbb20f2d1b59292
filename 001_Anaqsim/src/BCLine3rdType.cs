namespace Anaqsim
{
    /// <summary>
    /// A head-dependent normal flux (3rd type) line: the flux out of the domain is
    /// conductance times (h - h*). External: across the domain's outline pieces; inside a domain:
    /// line sinks taking conductance times (h - h*) per length.
    /// </summary>
    public class BCLine3rdType : LineBoundary
    {
        internal double[] HStart, HEnd, CStart, CEnd;

        internal override void Equations(Solver s)
        {
            for (int i = 0; i < Linesink.Count; i++)
            {
                double c = Along(CStart, CEnd, Fraction[i], s.Period);
                s.Row();
                if (External) s.Qn(Control[i], -SideOf(Linesink[i], Domain) * Linesink[i].Normal, 1);
                else s.Strength(Linesink[i], Linesink[i].Stretch);
                s.Head(Control[i], -c);
                s.Rhs(-c * Along(HStart, HEnd, Fraction[i], s.Period));
            }
        }
    }
}

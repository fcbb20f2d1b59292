namespace Anaqsim
{
    /// <summary>
    /// A uniform area source/sink given for a domain: its extraction is Bottom_flux minus
    /// Top_flux (both positive downward) in each period, in place of the domain's unknown one.
    /// </summary>
    public class BCASUniGiven
    {
        public string Label;
        public Domain Domain;
        internal AreaElement Area;
    }
}

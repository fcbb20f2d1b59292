namespace Anaqsim
{
    /// <summary>A discharge-specified well in one domain.</summary>
    public class BCSingleWellQspec
    {
        public string Label;
        public Well Well;
        public double Hwell_initial;
    }
}

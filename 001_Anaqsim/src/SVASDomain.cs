namespace Anaqsim
{
    /// <summary>
    /// A spatially variable area source/sink over a whole domain: its leakage and storage are
    /// carried by a0 + sum a_k |z - p_k| over basis points at the given spacing, and its top and
    /// bottom condition values may come from surfaces.
    /// </summary>
    public class SVASDomain
    {
        public string Label;
        public Domain Domain;
        internal SVASSurface Top, Bottom;
    }
}

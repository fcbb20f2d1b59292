using System.Numerics;

namespace Anaqsim
{
    /// <summary>
    /// A term of one domain's discharge potential: its strength in each time step and the
    /// potential and complex discharge of unit strength in the domain's own (isotropic) plane.
    /// </summary>
    public abstract class Element
    {
        public Domain Domain;
        /// <summary>Column of the strength among the unknowns of the solve; -1 when given.</summary>
        internal int Unknown = -1;
        /// <summary>Strength in each time step.</summary>
        internal double[] S;

        /// <summary>Potential and W = Qx - iQy of unit strength at zeta in the domain plane.</summary>
        internal abstract void Unit(Complex zeta, out double phi, out Complex w);

        /// <summary>Extraction (water removed per area) of unit strength at zeta; zero for all but area terms.</summary>
        internal virtual double UnitExtraction(Complex zeta) { return 0; }
    }
}

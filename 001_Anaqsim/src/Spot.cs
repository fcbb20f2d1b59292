using System.Numerics;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>
    /// A point of a domain where the solution is evaluated. Model.ContributionTotal fills in the
    /// head (when asked for) and the discharge and its magnitudes (when asked for).
    /// </summary>
    public class Spot
    {
        public Domain Domain;
        public DoubleComplex Z;
        public double X, Y;
        internal bool WantHead, WantDischarge;
        internal int Step;
        public double Head;
        /// <summary>Discharge per width as Qx + iQy.</summary>
        public DoubleComplex QxQy;
        public double Qmagnitude, qmagnitude, vmagnitude;
        public double InterfaceElevation = 1e100;

        public Spot(Domain domain, DoubleComplex z, bool head, bool discharge)
        {
            Domain = domain;
            Z = z;
            X = z.Real;
            Y = z.Imag;
            WantHead = head;
            WantDischarge = discharge;
        }

        public int Level => Domain.Level;

        internal Complex C => new Complex(X, Y);
    }
}

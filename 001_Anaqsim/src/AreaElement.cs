using System;
using System.Numerics;

namespace Anaqsim
{
    /// <summary>
    /// Area terms of a domain: the constant (power 0), a uniform extraction E r^2/4 (power 2) and
    /// a basis function |z - p|^3/9 of a spatially variable extraction (power 3), which removes
    /// |z - p| per unit strength.
    /// </summary>
    public class AreaElement : Element
    {
        internal Complex Center;
        internal int Power;

        internal AreaElement(Domain d, Complex center, int power, int steps)
        {
            Domain = d;
            Center = center;
            Power = power;
            S = new double[steps];
        }

        internal override void Unit(Complex zeta, out double phi, out Complex w)
        {
            Complex dz = zeta - Center;
            double r = dz.Magnitude;
            switch (Power)
            {
                case 0: phi = 1; w = 0; break;
                case 2: phi = r * r / 4; w = -Complex.Conjugate(dz) / 2; break;
                default: phi = r * r * r / 9; w = -r / 3 * Complex.Conjugate(dz); break;
            }
        }

        internal override double UnitExtraction(Complex zeta)
        {
            return Power == 0 ? 0 : Power == 2 ? 1 : (zeta - Center).Magnitude;
        }
    }
}

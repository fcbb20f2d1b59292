using System;
using CenterSpace.NMath.Core;

namespace Anaqsim
{

    public class DFMath
    {
        public DFMath()
        {

        }
        /// <summary>
        /// compute r squared for the complex z
        /// </summary>
        public static double RSquared(DoubleComplex z)
        {
            return z.Real * z.Real + z.Imag * z.Imag;
        }

        /// <summary>
        /// Treats both numbers as plane vectors, so (1+2i)·(3+4i) gives 3 + 8 = 11.
        /// </summary>
        public static double DotProd(DoubleComplex z1, DoubleComplex z2)
        {
            return z1.Real * z2.Real + z1.Imag * z2.Imag;
        }

        public static DoubleComplex SquareRoot(DoubleComplex z)
        {
            return DoubleComplex.FromPolar(Math.Sqrt(DoubleComplex.Norm(z)), DoubleComplex.Arg(z) / 2);
        }

        public static DoubleComplex UnitVector(DoubleComplex z)
        {
            // z must be nonzero, since it is divided by its own modulus.
            return z / NMathFunctions.Abs(z);
        }

        /// <summary>
        /// Compute the inverse of the specified complex number
        /// </summary>
        /// <param name="z">complex number as input</param>
        /// <returns>Inverse of the input</returns>
        public static DoubleComplex inverse(DoubleComplex z)
        {
            // 1/z is the conjugate over |z|²; e.g. 3+4i gives 0.12-0.16i. Zero input yields NaN
            // parts.
            double module = RSquared(z);
            double re = z.Real / module;
            double im = -z.Imag / module;
            return new DoubleComplex(re, im);
        }
        /// <summary>
        /// Divides a complex number with an integer
        /// </summary>
        /// <param name="z">The complex number</param>
        /// <param name="divisor">The dividint integer</param>
        public static DoubleComplex Divint(DoubleComplex z, int divisor)
        {
            // Each part is divided as a double, so no integer truncation occurs.
            return new DoubleComplex(z.Real / divisor, z.Imag / divisor);
        }
    }
}

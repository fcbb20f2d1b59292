// Stand-in for CenterSpace NMath (outside library, not served by any registry): the complex-number
// members the program calls, handing the arithmetic on to System.Numerics.Complex.
using System.Numerics;

namespace CenterSpace.NMath.Core
{
    public struct DoubleComplex
    {
        internal readonly Complex c;

        public DoubleComplex(double real, double imag) { c = new Complex(real, imag); }
        private DoubleComplex(Complex value) { c = value; }

        public double Real => c.Real;
        public double Imag => c.Imaginary;

        public static double Arg(DoubleComplex z) => z.c.Phase;
        public static double Norm(DoubleComplex z) => z.c.Magnitude * z.c.Magnitude;
        public static DoubleComplex FromPolar(double r, double theta) => new DoubleComplex(Complex.FromPolarCoordinates(r, theta));

        public static DoubleComplex operator +(DoubleComplex a, DoubleComplex b) => new DoubleComplex(a.c + b.c);
        public static DoubleComplex operator -(DoubleComplex a, DoubleComplex b) => new DoubleComplex(a.c - b.c);
        public static DoubleComplex operator -(DoubleComplex a) => new DoubleComplex(-a.c);
        public static DoubleComplex operator *(DoubleComplex a, DoubleComplex b) => new DoubleComplex(a.c * b.c);
        public static DoubleComplex operator *(double a, DoubleComplex b) => new DoubleComplex(a * b.c);
        public static DoubleComplex operator *(DoubleComplex a, double b) => new DoubleComplex(a.c * b);
        public static DoubleComplex operator /(DoubleComplex a, double b) => new DoubleComplex(a.c / b);

        public override string ToString() => "(" + Real.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Imag.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
    }

    public static class NMathFunctions
    {
        public static double Abs(DoubleComplex z) => Complex.Abs(z.c);
        public static double Arg(DoubleComplex z) => DoubleComplex.Arg(z);
    }
}

namespace CenterSpace.NMath.Matrix
{
    // Window1.cs imports this namespace; nothing is used from it.
    internal static class NamespacePlaceholder { }
}

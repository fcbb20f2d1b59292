using System.Globalization;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>
    /// Shared constants: the imaginary unit, the separators used to split typed and pasted text,
    /// and the short number format of the read-outs and messages.
    /// </summary>
    public static class Constant
    {
        public static readonly DoubleComplex Ci = new DoubleComplex(0, 1);
        public static readonly char[] Comma = { ',' };
        public static readonly char[] Newline = { '\n', '\r' };
        public static readonly char[] Tab = { '\t' };
        /// <summary>Separators between the numbers of one line: "x y", "x, y" or "x\ty".</summary>
        public static readonly char[] Delimiters = { ' ', ',', '\t' };
        /// <summary>Commas and line ends, and the blanks that the line-check text may use instead of commas.</summary>
        public static readonly char[] CommaNewline = { ',', '\n', '\r', ' ', '\t' };

        /// <summary>A number in single precision, e.g. 1234.5678912 gives "1234.568".</summary>
        public static string SingleString(double v)
        {
            return ((float)v).ToString(CultureInfo.InvariantCulture);
        }
    }
}

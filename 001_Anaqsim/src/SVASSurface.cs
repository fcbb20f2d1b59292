using System.Collections.Generic;
using System.Numerics;

namespace Anaqsim
{
    /// <summary>
    /// A surface of top or bottom condition values given at data points (x, y, value),
    /// interpolated by inverse squared distance (exact at the points).
    /// </summary>
    public class SVASSurface
    {
        public string Label;
        internal List<double[]> Points;

        internal double Value(Complex z)
        {
            double sw = 0, sv = 0;
            foreach (double[] p in Points)
            {
                double d2 = (z.Real - p[0]) * (z.Real - p[0]) + (z.Imaginary - p[1]) * (z.Imaginary - p[1]);
                if (d2 == 0) return p[2];
                sw += 1 / d2;
                sv += p[2] / d2;
            }
            return sv / sw;
        }

        /// <summary>Draws each data point (block "AnAqSim Surface Data Point") on the active layer with its value as tooltip.</summary>
        public void DrawDataPoints(vdScrollableControl.vdScrollableControl vd)
        {
            foreach (double[] p in Points) Model.AddInsert(vd, "AnAqSim Surface Data Point", new Complex(p[0], p[1]), 0, Label + ": " + Constant.SingleString(p[2]));
        }
    }
}

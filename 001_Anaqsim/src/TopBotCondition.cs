using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>
    /// Condition at the top or bottom of a domain where no domain lies beyond: a specified flux
    /// (positive downward) or a head-dependent flux through the domain's half-thickness
    /// resistance, with a value per stress period or, inside a spatially variable area sink, from
    /// a surface.
    /// </summary>
    public class TopBotCondition
    {
        public bool SpecFlux;
        public bool SpecHead => !SpecFlux;
        internal double[] Values;
        internal SVASSurface Surface;

        internal TopBotCondition(bool specFlux, double[] values, SVASSurface surface)
        {
            SpecFlux = specFlux;
            Values = values;
            Surface = surface;
        }

        public double SpecValue(DoubleComplex z, int period)
        {
            if (Surface != null) return Surface.Value(new System.Numerics.Complex(z.Real, z.Imag));
            return Values[System.Math.Min(period, Values.Length - 1)];
        }
    }
}

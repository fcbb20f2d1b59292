using System;

namespace Anaqsim
{
    /// <summary>
    /// A velocity calibration target (dtCalibrateVelocities): observed average linear velocity
    /// and its direction (degrees counter-clockwise from the x axis) at a point of a level; the
    /// residual is that of the magnitude.
    /// </summary>
    public class VelocityCalibrationPoint : CalibrationTarget
    {
        public Spot Sp;
        internal double ObservedDirection;

        internal VelocityCalibrationPoint(Model m, string label, double time, double observed, double direction, bool show, Spot sp) : base(m, "Velocity", label, time, observed, show, null)
        {
            Sp = sp;
            ObservedDirection = direction;
        }

        internal override double ModeledAt(int step)
        {
            M.ContributionTotal(Sp, step);
            return Sp.vmagnitude;
        }

        /// <summary>Modeled direction in degrees counter-clockwise from the x axis, NaN when not solved.</summary>
        internal double ModeledDirection
        {
            get
            {
                if (Step < 0) return double.NaN;
                M.ContributionTotal(Sp, Step);
                return Math.Atan2(Sp.QxQy.Imag, Sp.QxQy.Real) * 180 / Math.PI;
            }
        }

        /// <summary>Modeled minus observed direction, in -180..180 degrees.</summary>
        internal double DirectionResidual => Math.IEEERemainder(ModeledDirection - ObservedDirection, 360);

        /// <summary>
        /// Draws the modeled and observed velocity vector blocks at the target, the larger
        /// magnitude size long and the other in proportion, with both magnitudes as text.
        /// </summary>
        public void VelocitySymbolAndText(vdScrollableControl.vdScrollableControl vd, double size)
        {
            double mod = Modeled, big = Math.Max(Math.Abs(mod), Math.Abs(Observed));
            double scale = big > 0 ? size / big : size;
            string tip = "Velocity calibration target " + Label + ": observed " + Constant.SingleString(Observed) + " at " + Constant.SingleString(ObservedDirection)
                + " degrees, modeled " + Constant.SingleString(mod) + " at " + Constant.SingleString(ModeledDirection) + " degrees";
            CadDraw.Insert(vd, "AnAqSim modeled velocity vector", Sp.X, Sp.Y, ModeledDirection * Math.PI / 180, mod * scale, tip);
            CadDraw.Insert(vd, "AnAqSim observed velocity vector", Sp.X, Sp.Y, ObservedDirection * Math.PI / 180, Observed * scale, tip);
            CadDraw.Text(vd, Sp.X + size / 2, Sp.Y - size / 4, size / 8, "obs " + Constant.SingleString(Observed) + ", mod " + Constant.SingleString(mod));
        }
    }
}

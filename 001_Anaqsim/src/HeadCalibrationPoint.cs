namespace Anaqsim
{
    /// <summary>A head calibration target (dtCalibrateHeads) at a point of a level.</summary>
    public class HeadCalibrationPoint : CalibrationTarget
    {
        public Spot Sp;

        internal HeadCalibrationPoint(Model m, string label, double time, double observed, bool show, Spot sp) : base(m, "Head", label, time, observed, show, null)
        {
            Sp = sp;
        }

        internal override double ModeledAt(int step) => Model.HeadAt(Sp, step);

        /// <summary>Draws the 'AnAqSim calibrationpt' block at the target and its residual beside it, text of height size.</summary>
        public void ResidualText(vdScrollableControl.vdScrollableControl vd, double size)
        {
            string r = Constant.SingleString(Residual);
            CadDraw.Insert(vd, "AnAqSim calibrationpt", Sp.X, Sp.Y, 0, 1, "Head calibration target " + Label + ": observed " + Constant.SingleString(Observed)
                + ", modeled " + Constant.SingleString(Modeled) + ", residual " + r);
            CadDraw.Text(vd, Sp.X + size, Sp.Y - size / 2, size, r);
        }
    }
}

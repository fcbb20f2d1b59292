using System;

namespace Anaqsim
{
    /// <summary>
    /// An unconfined domain over salt water with a sharp interface (Ghyben-Herzberg). With
    /// nu = DensityRatio - 1 and s the salt reference elevation, the fresh zone below head h is
    /// (h - s)(1 + nu)/nu thick until the interface reaches the bottom at HToe, and h - bottom
    /// above; it vanishes at HMin = s.
    /// </summary>
    public class DomainUnconfinedInterface : Domain
    {
        internal double Salt, Nu;
        public double HMin => Salt;
        public double HToe => Salt + Nu * (Salt - Bottom);
        double Alpha => (1 + Nu) / Nu;
        double Dry => AlmostDry * Thickness;
        double HDry => Salt + Dry / Alpha;
        double PhiToe => K * Alpha * (HToe - Salt) * (HToe - Salt) / 2;

        public override bool IsUnconfinedInterface => true;

        internal override double PhiFromHead(double h)
        {
            if (h >= HToe) return PhiToe + K * ((h - Bottom) * (h - Bottom) - (HToe - Bottom) * (HToe - Bottom)) / 2;
            if (h >= HDry) return K * Alpha * (h - Salt) * (h - Salt) / 2;
            return K * Alpha * (HDry - Salt) * (HDry - Salt) / 2 + K * Dry * (h - HDry);
        }

        internal override double HeadFromPhi(double phi)
        {
            if (phi >= PhiToe) return Bottom + Math.Sqrt(2 * (phi - PhiToe) / K + (HToe - Bottom) * (HToe - Bottom));
            double phiDry = K * Alpha * (HDry - Salt) * (HDry - Salt) / 2;
            if (phi >= phiDry) return Salt + Math.Sqrt(2 * phi / (K * Alpha));
            return HDry + (phi - phiDry) / (K * Dry);
        }

        public override double SatThickness(double head)
        {
            return head >= HToe ? head - Bottom : Math.Max(0, (head - Salt) * Alpha);
        }

        /// <summary>Below HToe the interface moves too: porosity / nu adds to the specific yield.</summary>
        public override double Storativity(double head)
        {
            return head >= HToe ? Sy : Sy + Porosity / Nu;
        }

        public override double InterfaceElevation(double head)
        {
            return head >= HToe ? 1e100 : Salt - (head - Salt) / Nu;
        }

        public override double InterfaceElevationNonDupuit(Spot sp)
        {
            return Model.It.NonDupuitInterface(sp, Salt, Nu, Bottom);
        }
    }
}

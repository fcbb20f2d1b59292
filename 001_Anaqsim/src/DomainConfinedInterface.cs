using System;

namespace Anaqsim
{
    /// <summary>
    /// A confined domain with a sharp fresh/salt interface (Ghyben-Herzberg). The interface is at
    /// s - (h - s)/nu: it meets the top at HMin and the bottom at HToe; between them the fresh
    /// zone is (h - HMin)/nu thick, above HToe the whole thickness.
    /// </summary>
    public class DomainConfinedInterface : Domain
    {
        internal double Salt, Nu;
        public double HMin => Salt + Nu * (Salt - Top);
        public double HToe => Salt + Nu * (Salt - Bottom);
        double Dry => AlmostDry * Thickness;
        double HDry => HMin + Nu * Dry;
        double PhiToe => K * (HToe - HMin) * (HToe - HMin) / (2 * Nu);

        public override bool IsConfinedInterface => true;

        internal override double PhiFromHead(double h)
        {
            if (h >= HToe) return PhiToe + K * Thickness * (h - HToe);
            if (h >= HDry) return K * (h - HMin) * (h - HMin) / (2 * Nu);
            return K * (HDry - HMin) * (HDry - HMin) / (2 * Nu) + K * Dry * (h - HDry);
        }

        internal override double HeadFromPhi(double phi)
        {
            if (phi >= PhiToe) return HToe + (phi - PhiToe) / (K * Thickness);
            double phiDry = K * (HDry - HMin) * (HDry - HMin) / (2 * Nu);
            if (phi >= phiDry) return HMin + Math.Sqrt(2 * Nu * phi / K);
            return HDry + (phi - phiDry) / (K * Dry);
        }

        public override double SatThickness(double head)
        {
            return head >= HToe ? Thickness : Math.Max(0, (head - HMin) / Nu);
        }

        public override double Storativity(double head)
        {
            return head >= HToe ? S : S + Porosity / Nu;
        }

        public override double InterfaceElevation(double head)
        {
            return head >= HToe ? 1e100 : Math.Min(Top, Salt - (head - Salt) / Nu);
        }

        public override double InterfaceElevationNonDupuit(Spot sp)
        {
            return Math.Min(Top, Model.It.NonDupuitInterface(sp, Salt, Nu, Bottom));
        }
    }
}

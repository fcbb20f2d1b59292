using System;

namespace Anaqsim
{
    /// <summary>
    /// A confined, unconfined or confined/unconfined domain. Confined: Phi = K b (h - bottom).
    /// Unconfined: Phi = K (h - bottom)^2 / 2, linear below the almost-dry thickness. The
    /// confined/unconfined kind is unconfined below its top and confined above it, with Phi and
    /// its slope continuous at the top.
    /// </summary>
    public class DomainConfinedUnconfined : Domain
    {
        public string Kind;
        public double TopEl => Top;
        public double BottomEl => Bottom;

        double Dry => AlmostDry * Thickness;
        bool ConfinedAt(double h) => Kind == "confined" || (Kind == "confined/unconfined" && h >= Top);

        internal override double PhiFromHead(double h)
        {
            if (ConfinedAt(h)) return K * Thickness * (h - Bottom) - (Kind == "confined" ? 0 : K * Thickness * Thickness / 2);
            double s = h - Bottom;
            return s >= Dry ? K * s * s / 2 : K * Dry * Dry / 2 + K * Dry * (s - Dry);
        }

        internal override double HeadFromPhi(double phi)
        {
            double b = Thickness;
            if (Kind == "confined") return Bottom + phi / (K * b);
            if (Kind == "confined/unconfined" && phi >= K * b * b / 2) return Bottom + phi / (K * b) + b / 2;
            double phiDry = K * Dry * Dry / 2;
            return phi >= phiDry ? Bottom + Math.Sqrt(2 * phi / K) : Bottom + Dry + (phi - phiDry) / (K * Dry);
        }

        public override double SatThickness(double head)
        {
            if (ConfinedAt(head)) return Thickness;
            return Math.Max(0, head - Bottom);
        }

        public override double Storativity(double head)
        {
            return ConfinedAt(head) ? S : Sy;
        }
    }
}

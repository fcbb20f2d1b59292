using System;
using System.Linq;

namespace Anaqsim
{
    /// <summary>Vertical exchange and area extraction at a spot, from the solution of a step.</summary>
    public partial class Model
    {
        VerticalPoint At(Spot sp) => new VerticalPoint(this, sp.Domain, sp.C);

        /// <summary>[0] leakage out of the top, [1] out of the bottom, from the heads of a step.</summary>
        public double[] VerticalLeakage(Spot sp, int timeIndex)
        {
            VerticalPoint v = At(sp);
            double prev = PreviousHead(v.P, timeIndex);
            return new[] { v.Value(0, timeIndex, PeriodFromTimeStep(timeIndex), 0, prev), v.Value(1, timeIndex, PeriodFromTimeStep(timeIndex), 0, prev) };
        }

        /// <summary>Flux into storage, storativity times the head rise over the step length (zero when steady).</summary>
        public double FluxIntoStorage(Spot sp, int timeIndex)
        {
            VerticalPoint v = At(sp);
            return v.Value(2, timeIndex, PeriodFromTimeStep(timeIndex), StepLength(timeIndex), PreviousHead(v.P, timeIndex));
        }

        /// <summary>Extraction computed from heads: leakage out of top and bottom plus flux into storage.</summary>
        public double Extraction2(Spot sp, int timeIndex)
        {
            return VerticalLeakage(sp, timeIndex).Sum() + FluxIntoStorage(sp, timeIndex);
        }

        /// <summary>Fills in the spot at the plotted time step.</summary>
        public void ContributionTotalOutput(Spot sp)
        {
            ContributionTotal(sp, PlotStep);
        }

        /// <summary>The extraction of the domain's area sinks at the spot at the plotted time step.</summary>
        public double ExtractionOutput(Spot sp)
        {
            return Extraction(sp, PlotStep);
        }

        /// <summary>The extraction of the domain's area sinks at the spot in the last solved step.</summary>
        public double Extraction(Spot sp)
        {
            return Extraction(sp, Math.Max(0, MaxSolveTimeStep));
        }

        /// <summary>The extraction of the domain's area sinks (uniform and spatially variable) at the spot in a step.</summary>
        public double Extraction(Spot sp, int timeIndex)
        {
            var zeta = sp.Domain.ToLocal(sp.C);
            return sp.Domain.Elements.Sum(e => e.S[timeIndex] * e.UnitExtraction(zeta));
        }
    }
}

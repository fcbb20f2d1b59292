using System;

namespace Anaqsim
{
    /// <summary>
    /// A calibration target: an observed value at a time and the model's value there, at the
    /// solved step whose end time is nearest. Residual = modeled - observed. Head differences,
    /// well discharges and line-boundary discharges are targets of this class; heads and
    /// velocities are the subclasses drawn on the plot.
    /// </summary>
    public class CalibrationTarget
    {
        public string Label;
        public double Time;
        /// <summary>"Head", "Head difference", "Velocity", "Well discharge" or "Line discharge".</summary>
        internal string Kind;
        internal double Observed;
        /// <summary>Whether the row's Show box is ticked (always for tables without one).</summary>
        internal bool Show = true;
        internal Model M;
        readonly Func<int, double> modeled;

        internal CalibrationTarget(Model m, string kind, string label, double time, double observed, bool show, Func<int, double> modeled)
        {
            M = m;
            Kind = kind;
            Label = label;
            Time = time;
            Observed = observed;
            Show = show;
            this.modeled = modeled;
        }

        /// <summary>The step the time falls to, -1 when it is not solved.</summary>
        internal int Step => M.StepAtTime(Time);

        internal virtual double ModeledAt(int step) => modeled(step);

        /// <summary>The modeled value, NaN when the step is not solved.</summary>
        internal double Modeled => Step < 0 ? double.NaN : ModeledAt(Step);

        internal double Residual => Modeled - Observed;
    }
}

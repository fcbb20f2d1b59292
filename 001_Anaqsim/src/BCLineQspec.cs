namespace Anaqsim
{
    /// <summary>A discharge-specified line: line sinks of given extraction per length, interpolated along it.</summary>
    public class BCLineQspec : LineBoundary
    {
        internal override void Equations(Solver s) { }
    }
}

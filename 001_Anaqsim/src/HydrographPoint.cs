namespace Anaqsim
{
    /// <summary>A hydrograph observation point (dtHydrographs): where HeadHydrographs reports head or drawdown.</summary>
    public class HydrographPoint
    {
        public string Label;
        public Spot Sp;

        /// <summary>Draws the 'AnAqSim Hydrograph Point' block at the point (dragging it moves the row's X,Y) and its label, text of height size.</summary>
        public void PlotPoint(vdScrollableControl.vdScrollableControl vd, double size)
        {
            CadDraw.Insert(vd, "AnAqSim Hydrograph Point", Sp.X, Sp.Y, 0, 1, "Hydrograph Point: " + Label);
            CadDraw.Text(vd, Sp.X + size, Sp.Y + size / 2, size, Label);
        }
    }
}

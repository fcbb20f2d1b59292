using System.Collections.Generic;

namespace Anaqsim
{
    /// <summary>One data series of a chart: its label (unique in the chart), an optional kind ("Point" for a point chart) and its {x, y} pairs.</summary>
    public class ChartSeries
    {
        public string Label;
        public string Kind;
        public List<double[]> XY = new List<double[]>();

        public ChartSeries(string label)
        {
            Label = label;
        }
    }
}

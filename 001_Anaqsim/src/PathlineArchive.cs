using System;
using System.Collections.Generic;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>One traced pathline: its start and end (x, y, z, tooltip), its vertices (x, y, z, travel time since the start) and its time markers (x, y, z, flow direction in radians, tooltip).</summary>
    public class PathlineArchive
    {
        public string PathlineLabel;
        public Tuple<double, double, double, string> StartPoint, TerminatePoint;
        public List<Tuple<double, double, double, double>> PathLine = new List<Tuple<double, double, double, double>>();
        public List<Tuple<double, double, double, double, string>> VertexArrowLocations = new List<Tuple<double, double, double, double, string>>();
        /// <summary>Label of the well or line that captured the pathline; null when none did.</summary>
        internal string CapturedBy;
        internal bool ByWell;

        /// <summary>Adds the vertices whose projection falls on the profile line c0-c1 as (distance from c0, elevation).</summary>
        public void ProfileCoords(DoubleComplex c0, DoubleComplex c1, ChartSeries series)
        {
            foreach (var p in PathLine) AddProjected(c0, c1, p.Item1, p.Item2, p.Item3, series);
        }

        internal static void AddProjected(DoubleComplex c0, DoubleComplex c1, double x, double y, double z, ChartSeries series)
        {
            DoubleComplex d = c1 - c0;
            double length = NMathFunctions.Abs(d), s = ((x - c0.Real) * d.Real + (y - c0.Imag) * d.Imag) / length;
            if (s >= 0 && s <= length) series.XY.Add(new[] { s, z });
        }
    }
}

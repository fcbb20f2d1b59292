/*
 * Holds plotting choices as static fields of Window1, so every instance shares one chosen level,
 * strength index, period and readiness flag.
 */
using System.Windows;
using System.Windows.Controls;


using System.Linq.Expressions;

using Excel = Microsoft.Office.Interop.Excel;

using System.Windows.Forms.DataVisualization.Charting;

using System.Windows.Forms.Integration;
using VectorDraw.Geometry;
using VectorDraw.Serialize;
using VectorDraw.Professional.Constants;
using VectorDraw.Actions;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Render;
using VectorDraw.Geometry.TransformMatrix;
using VectorDraw.Professional.vdUndoRedo;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.ActionUtilities;

using Microsoft.Win32;




namespace Anaqsim
{
    public partial class Window1 : Window
    {
        /// <summary>
        /// Defaults to 1, and a change made from any window applies to all of them.
        /// </summary>
        public static int plottedLevel = 1; // choice for above- or under-grade levels
        public static int plottedStrengthIndex = 0; // for TVI purposes
        public static int plottedPeriod = 0; // for TVI purposes
        /// <summary>
        /// Starts false and stays false until other code sets it.
        /// </summary>
        public static bool plotReadyForTVI = false; // for TVI purposes
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Anaqsim
{
    /// <summary>
    /// The program's input and output controller: the input tables the data grid shows, the
    /// open file, the plot settings read from the one-record tables, and the run log. The parts
    /// that reach the main window are in Program.Window.cs; this part names no WPF type.
    /// </summary>
    public partial class Program
    {
        public DataSet dsModelInput;
        public DataTable dtGeneral, dtSolution, dtCheck, dtTimeSteps, dtConfinedUnconfinedDomains, dtConfinedInterfaceDomains, dtUnconfinedInterfaceDomains,
            dtWellQspec, dtWellHspec, dtWellQspecMulti, dtLineHspec, dtLineExternalHspecGradient, dtLineQnspec, dtLine3rdType2, dtLineQspec, dtLineRiver,
            dtLineDrain2, dtLineLeakyBarrier2, dtLineHeter, dtAreaUni, dtAreaVarDom, dtAreaVarPoly, dtWellBasisPoints, dtSVASSurfaces, dtWhatToPlot,
            dtContours, dtVectors, dtPathlineSettings, dtSinglePathlines, dtLinePathlines, dtAreaPathlines, dtCirclePathlines, dtWellPathlines, dtHydrographs,
            dtLineConditionsTransient, dtCalibrateHeads, dtCalibrateHeadDifferences, dtCalibrateVelocities, dtCalibrateWellQs, dtCalibrateInternalLineQs,
            dtLeakagePolygonArea;
        /// <summary>The table the data grid shows.</summary>
        public DataTable dtcurrent;
        public string fileModelInput;
        public bool AutomatedRun;
        /// <summary>Where an automated run also writes the run log (the file named by the output-control file).</summary>
        public StreamWriter outputfile;
        public License NewLicense = new License();
        public BackgroundWorker BWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        /// <summary>Receives the run log's text; set by the main window.</summary>
        internal Action<string> LogSink;

        /// <summary>The input tables, each one-record table with its row of starting values.</summary>
        internal Program()
        {
            dsModelInput = InputTables.Build();
            foreach (FieldInfo f in GetType().GetFields().Where(f => f.FieldType == typeof(DataTable) && f.Name != "dtcurrent")) f.SetValue(this, dsModelInput.Tables[f.Name]);
        }

        /// <summary>Path of the open model without its extension but with the dot, e.g. "C:/m/model." for "C:/m/model.anaq".</summary>
        public string FileModelRoot => fileModelInput == null ? null : InputTables.FileRoot(fileModelInput);

        public void RunLogAddLine(string s)
        {
            RunLogAddText(s + "\n");
        }

        public void RunLogAddText(string s)
        {
            if (AutomatedRun && outputfile != null) outputfile.Write(s);
            LogSink?.Invoke(s);
        }

        public void ModelInputSetSingleRows()
        {
            InputTables.SetSingleRows(dsModelInput);
        }

        public void ModelInputSave(string file)
        {
            InputTables.Write(dsModelInput, file);
            RunLogAddLine("Model input saved to " + file);
        }

        public void SetDataItem(DataTable dt, int row, int col, object value)
        {
            dt.Rows[row][col] = value;
        }

        public void ShiftModel(double x, double y)
        {
            InputTables.Shift(dsModelInput, x, y);
            RunLogAddLine("Model shifted by " + Constant.SingleString(x) + ", " + Constant.SingleString(y));
        }

        /// <summary>Rebuilds Model.It from the input tables; an input error goes to the run log and leaves the model as it was.</summary>
        public bool LoadModelInput()
        {
            return Read(() => Model.It = Model.FromTables(dsModelInput));
        }

        /// <summary>Loads the model to solve it; on an input error an automated run writes its reports now, as after a solve, and then ends.</summary>
        internal bool LoadModelToSolve()
        {
            if (LoadModelInput()) return true;
            if (AutomatedRun) WriteRequestedReports();
            return false;
        }

        /// <summary>Reads the check settings into the solved model; false, with the reason in the run log, when there is no solution or a setting is bad.</summary>
        public bool LoadCheckInfo()
        {
            return Read(() =>
            {
                if (Model.It.MaxSolveTimeStep < 0) throw new InputException("there is no solution to check; solve the model first");
                Model.It.ReadCheckSettings(dsModelInput);
            });
        }

        public bool LoadCalibrationInput()
        {
            return Read(() => Model.It.ReadCalibration(dsModelInput));
        }

        bool Read(Action read)
        {
            try
            {
                read();
                return true;
            }
            catch (InputException e)
            {
                RunLogAddLine("Input error: " + e.Message);
                return false;
            }
        }

        public void SaveSolution(string file)
        {
            Model.It.SaveSolution(file);
            RunLogAddLine("Solution saved to " + file);
        }

        /// <summary>Loads the model from the tables and reads a saved solution into it; throws when either fails.</summary>
        public void LoadSolution(string file)
        {
            if (!LoadModelInput()) throw new InvalidDataException("The model input has errors (see the run log).");
            Model.It.LoadSolution(file);
            RunLogAddLine("Solution loaded from " + file);
        }

        /// <summary>Writes where the model from the tables needs initial heads (.ihl).</summary>
        public void SaveHeadLocations(string file)
        {
            if (!LoadModelInput()) return;
            List<double[]> locations = Model.It.HeadLocations();
            Model.WriteHeads(file, locations);
            RunLogAddLine(locations.Count + " head locations saved to " + file);
        }

        /// <summary>Writes the contour grid of a level as the binary .cgd that contour Subtract reads back.</summary>
        public void SaveContourGridDataBinary(string file, int level)
        {
            new Grid(WindowCoords, NContourPoints, ContourSurface, level, 0).SaveBinary(file);
            RunLogAddLine("Contour grid saved to " + file);
        }

        public void SaveContourGridDataAscii(string file, int level)
        {
            new Grid(WindowCoords, NContourPoints, ContourSurface, level, 0).SaveAscii(file);
            RunLogAddLine("Contour grid saved to " + file);
        }

        /// <summary>Writes the pathlines as X, Y, Z, Time rows, or only their start points.</summary>
        public void SavePathlineDataAscii(string file, bool justStartPoints)
        {
            using (var w = new StreamWriter(file))
            {
                w.WriteLine(justStartPoints ? "Label, X, Y, Z" : "Label, X, Y, Z, Time");
                foreach (PathlineArchive a in Pathline.pathlineArchives)
                {
                    if (justStartPoints) w.WriteLine(string.Join(", ", a.PathlineLabel, F(a.StartPoint.Item1), F(a.StartPoint.Item2), F(a.StartPoint.Item3)));
                    else foreach (var p in a.PathLine) w.WriteLine(string.Join(", ", a.PathlineLabel, F(p.Item1), F(p.Item2), F(p.Item3), F(p.Item4)));
                }
            }
            RunLogAddLine("Pathline data saved to " + file);
        }

        static string F(double v) => v.ToString(CultureInfo.InvariantCulture);

        public void WritePathlinesCapturedToRunLog()
        {
            RunLogAddLine(Pathline.CapturedSummary());
        }

        /// <summary>Writes the reports the output-control file asks for to the run log (and so to the output file).</summary>
        internal void WriteRequestedReports()
        {
            Model m = Model.It;
            foreach (string name in requestedReports)
            {
                switch (name)
                {
                    case "Check": if (LoadCheckInfo()) m.Check(this, true, true, false, null); break;
                    case "CheckHSpecWellQ": RunLogAddLine(m.CheckHSpecWellQ("log", null)); break;
                    case "CheckQSpecWellH": RunLogAddLine(m.CheckQSpecWellH("log", null)); break;
                    case "CheckQSpecMultiWellQs": RunLogAddLine(m.CheckQSpecMultiWellQs("log", null)); break;
                    case "CheckHSpecLinesinkQ": RunLogAddLine(m.CheckHSpecLinesinkQ("log", null)); break;
                    case "CheckRiverLinesinkQ": RunLogAddLine(m.CheckRiverLinesinkQ(true, "log", null)); break;
                    case "DischargesAcrossExternalBoundaries": RunLogAddLine(m.DischargesAcrossExternalBoundaries("log", null)); break;
                    case "HeadHydrographs": RunLogAddLine(m.HeadHydrographs("log", null, false)); break;
                    case "DrawdownHydrographs": RunLogAddLine(m.Steady ? "Model is steady, not transient: Could not create Drawdown Hydrographs" : m.HeadHydrographs("log", null, true)); break;
                    case "WriteLeakagePolygonAreas": RunLogAddLine(m.WriteLeakagePolygonAreas(this, "log", null)); break;
                    case "CalibrationText": if (LoadCalibrationInput()) RunLogAddLine(m.CalibrationText(false)); break;
                    default: RunLogAddLine("Output control: unknown report '" + name + "'"); break;
                }
            }
        }

        /// <summary>Reports an automated run writes when its solve ends, as named in the output-control file.</summary>
        string[] requestedReports = new string[0];

        /// <summary>
        /// Reads the output-control file of an automated run: its first line names the output
        /// file (relative to the control file's folder), each further line a report written to
        /// it when the solve ends. False, with the reason in the run log, when it can't be used.
        /// </summary>
        public bool OutputControlSetup(string file)
        {
            try
            {
                string[] lines = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l != "").ToArray();
                if (lines.Length == 0) throw new IOException("it names no output file");
                outputfile = new StreamWriter(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), lines[0]));
                requestedReports = lines.Skip(1).ToArray();
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                RunLogAddLine("Output control file " + file + " can't be used: " + e.Message);
                return false;
            }
        }

        object Setting(DataTable dt, string column) => dt.Rows.Count == 0 ? DBNull.Value : dt.Rows[0][column];

        string Text(DataTable dt, string column) => Convert.ToString(Setting(dt, column), CultureInfo.InvariantCulture);

        bool Flag(string column) => Setting(dtWhatToPlot, column) is bool b && b;

        /// <summary>A number of a one-record table; blank or unreadable gives the default.</summary>
        double Number(DataTable dt, string column, double blank) =>
            double.TryParse(Text(dt, column), NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : blank;

        public string PlotElements => Text(dtWhatToPlot, "Elements");
        public string PlotBasemap => Text(dtWhatToPlot, "Basemap");
        public string PlotBasemapFile => Text(dtWhatToPlot, "Basemap_File");
        public bool PlotContours => Flag("Contours");
        public bool PlotVectors => Flag("Vectors");
        public bool PlotPathlines => Flag("Pathlines");
        public bool PlotAreaPathlinePolygons => Flag("Area_pathline_polygons");
        public bool PlotSVASPolygons => Flag("SVAS_polygons");
        public bool PlotCalibration => Flag("Calibration");
        public bool PlotAnalysisInput => Flag("Analysis_inputs");
        public bool PlotConvergence => Flag("Convergence");

        /// <summary>The plot window xmin, ymin, xmax, ymax: the "Window" setting, or the model's extent when blank.</summary>
        public double[] WindowCoords
        {
            get
            {
                string[] parts = Text(dtWhatToPlot, "Window").Split(Constant.Comma, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 4) return Model.It.Limits;
                return parts.Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            }
        }

        /// <summary>The longer side of the plot window.</summary>
        public double WindowLength
        {
            get
            {
                double[] w = WindowCoords;
                return Math.Max(w[2] - w[0], w[3] - w[1]);
            }
        }

        /// <summary>Snap grid spacing, kept with the plot settings.</summary>
        public double SnapGridSpacing
        {
            get => Number(dtWhatToPlot, "Snap_grid_spacing", 10);
            set => dtWhatToPlot.Rows[0]["Snap_grid_spacing"] = value.ToString(CultureInfo.InvariantCulture);
        }

        public string ContourSurface => Text(dtContours, "Surface");
        public int NContourPoints => (int)Number(dtContours, "Grid_points", 100);
        /// <summary>Contour interval; 0 when blank, for an interval chosen from the values.</summary>
        public double ContourIncrement => Number(dtContours, "Increment", 0);
        /// <summary>Lowest and highest contour levels; NaN when blank, for the grid's own range.</summary>
        public double ContourMinimum => Number(dtContours, "Minimum", double.NaN);
        public double ContourMaximum => Number(dtContours, "Maximum", double.NaN);
        public string ContourSubtract => Text(dtContours, "Subtract") == "" ? "no" : Text(dtContours, "Subtract");
        public string VectorType => Text(dtVectors, "Vector_Type");
        public int NVectorPoints => (int)Number(dtVectors, "Grid_points", 25);
        public double VectorScale => Number(dtVectors, "Scale", 1);

        static string[] Labels(params DataTable[] tables) => tables.SelectMany(t => t.Rows.Cast<DataRow>())
            .Select(r => Convert.ToString(r[r.Table.Columns.Contains("Label") ? "Label" : "Label_unique"], CultureInfo.InvariantCulture)).Where(l => l != "").ToArray();

        public string[] DomainNameList() => Labels(dtConfinedUnconfinedDomains, dtConfinedInterfaceDomains, dtUnconfinedInterfaceDomains);

        public string[] SurfaceNameList() => Labels(dtSVASSurfaces);

        /// <summary>Labels of the wells, or only those named as capturing pathlines (Capture_wells).</summary>
        public string[] WellNameList(bool captured)
        {
            string[] all = Labels(dtWellQspec, dtWellHspec, dtWellQspecMulti);
            return captured ? all.Where(Text(dtPathlineSettings, "Capture_wells").Split(Constant.Comma).Select(n => n.Trim()).Contains).ToArray() : all;
        }

        /// <summary>Labels of the line sinks inside domains, or only those named as capturing pathlines (Capture_lines).</summary>
        public string[] InternalLineBoundaryNameList(bool captured)
        {
            var internals = new[] { dtLineHspec, dtLine3rdType2 }.SelectMany(t => t.Rows.Cast<DataRow>().Where(r => !(r["External"] is bool b && b)))
                .Concat(new[] { dtLineQspec, dtLineRiver, dtLineDrain2 }.SelectMany(t => t.Rows.Cast<DataRow>()))
                .Select(r => Convert.ToString(r["Label"], CultureInfo.InvariantCulture)).Where(l => l != "").ToArray();
            return captured ? internals.Where(Text(dtPathlineSettings, "Capture_lines").Split(Constant.Comma).Select(n => n.Trim()).Contains).ToArray() : internals;
        }
    }
}

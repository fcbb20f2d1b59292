/*
 * Declares the whole input schema as data. Specs lists each table as its name followed by column
 * specs. Build turns these into typed DataTable columns, then SetSingleRows adds the starting
 * record of each one-record table from SingleRows. Domain, Line and Join only assemble the spec
 * arrays, sharing the runs of columns common to related tables. Write and Read move a DataSet to
 * and from an .anaq XML file, with Read keeping the schema built here rather than the file's, and
 * Shift edits the coordinate text in place.
 */
using System;
using System.Data;
using System.Globalization;

namespace Anaqsim
{
    /// <summary>
    /// The model-input tables: names, columns and column types of every table the data grid
    /// shows, built the same way for the program and for the engine's readers. Numbers are kept
    /// as text, as typed (a cell may hold a comma list with one value per stress period, or forms
    /// such as "=K1*2"); ":b" marks a check-box column (unticked until set) and ":i" a whole-number column.
    /// </summary>
    public static class InputTables
    {
        /// <summary>
        /// Leading columns shared by the two single-domain well tables; dtWellQspecMulti spells out
        /// its own list because it takes Domains.
        /// </summary>
        static readonly string[] Wells = { "Label", "Domain", "X,Y", "Radius" };

        /// <summary>
        /// Each array names a table and then its columns in order. A column's position here is the
        /// index SetSingleRows writes to, so inserting a column into a one-record table moves which
        /// starting value lands where unless SingleRows changes with it.
        /// </summary>
        static readonly string[][] Specs =
        {
            new[] { "dtGeneral", "Starting_heads_source", "Starting_head", "Starting_heads_file" },
            new[] { "dtSolution", "Maximum_iterations:i", "Underrelaxation", "Almost_dry_fraction", "Head_check_tolerance", "Q_check_tolerance", "Qn_check_tolerance", "Extraction_check_tolerance" },
            new[] { "dtCheck", "Head_check_threshold", "Ratio_check_threshold", "Step_size" },
            new[] { "dtTimeSteps", "Period_length", "Steps_in_period:i", "Step_multiplier" },
            Domain("dtConfinedUnconfinedDomains", "Domain_Type"),
            Domain("dtConfinedInterfaceDomains", "Salt_elevation", "DensityRatio"),
            Domain("dtUnconfinedInterfaceDomains", "Salt_elevation", "DensityRatio"),
            Join("dtWellQspec", Wells, "Discharge"),
            Join("dtWellHspec", Wells, "Head_at_well"),
            new[] { "dtWellQspecMulti", "Label", "Domains", "X,Y", "Radius", "Discharge" },
            Line("dtLineHspec", "Domain", "External:b", "h_start", "h_end"),
            Line("dtLineExternalHspecGradient", "Domain", "h_start", "Gradient", "Gradient_direction"),
            Line("dtLineQnspec", "Domain", "External:b", "Normal_flux_start", "Normal_flux_end"),
            Line("dtLine3rdType2", "Domain", "External:b", "h*_start", "h*_end", "Conductance_start", "Conductance_end"),
            Line("dtLineQspec", "Domain", "Discharge/length_start", "Discharge/length_end"),
            Line("dtLineRiver", "Domain", "Dries_up:b", "Stage_start", "Stage_end", "Conductance_start", "Conductance_end", "Base_resisting_layer_start", "Base_resisting_layer_end"),
            Line("dtLineDrain2", "Domain", "h_start", "h_end", "Conductance_start", "Conductance_end"),
            Line("dtLineLeakyBarrier2", "Domain", "Conductance_start", "Conductance_end"),
            Line("dtLineHeter", "Domains_left", "Domains_right"),
            new[] { "dtAreaUni", "Label", "Domain", "Top_flux", "Bottom_flux" },
            new[] { "dtAreaVarDom", "Label", "Domain", "Spacing", "Top_surface", "Bottom_surface" },
            new[] { "dtAreaVarPoly", "Label", "Domain", "Spacing", "Top_surface", "Bottom_surface", "Coordinates" },
            new[] { "dtWellBasisPoints", "Label", "Well_Labels", "Radius", "Spacing" },
            new[] { "dtSVASSurfaces", "Label", "Surface_data_points" },
            new[] { "dtWhatToPlot", "Window", "Elements", "Basemap", "Basemap_File", "Contours:b", "Vectors:b", "Pathlines:b", "Area_pathline_polygons:b", "SVAS_polygons:b", "Calibration:b", "Analysis_inputs:b", "Convergence:b", "Snap_grid_spacing" },
            new[] { "dtContours", "Surface", "Grid_points:i", "Increment", "Minimum", "Maximum", "Subtract" },
            new[] { "dtVectors", "Vector_Type", "Grid_points:i", "Scale" },
            new[] { "dtPathlineSettings", "Start_time", "Freeze_transient:b", "Capture_constrain:b", "Direction", "Total_time", "Time_marker_increment", "Magnitude_longest", "Capture_wells", "Capture_lines", "Wells_Selected", "LineBoundaries_Selected" },
            new[] { "dtSinglePathlines", "Label", "X,Y", "Start_level" },
            new[] { "dtLinePathlines", "Label", "Number:i", "Start_level", "Coordinates" },
            new[] { "dtAreaPathlines", "Label", "Spacing", "Start_level", "Coordinates" },
            new[] { "dtCirclePathlines", "Label", "X,Y", "Radius", "Points_per_circle:i", "Start_level" },
            new[] { "dtWellPathlines", "Label", "Well_Labels", "Points_per_circle:i", "Start_level" },
            new[] { "dtHydrographs", "Label", "Level:i", "X,Y", "Show:b" },
            new[] { "dtLineConditionsTransient", "Label", "Level:i", "Points_on_line:i", "Coordinates" },
            new[] { "dtCalibrateHeads", "Label", "Level:i", "X,Y", "Time", "Observed_Head", "Show:b" },
            new[] { "dtCalibrateHeadDifferences", "Label", "Label1", "Label2", "Time", "Observed_Difference" },
            new[] { "dtCalibrateVelocities", "Label", "Level:i", "X,Y", "Time", "Velocity", "Velocity_direction", "Show:b" },
            new[] { "dtCalibrateWellQs", "Label", "Well Label", "Time", "Observed_Discharge" },
            new[] { "dtCalibrateInternalLineQs", "Label", "Line_Label", "Time", "Observed_Discharge" },
            new[] { "dtLeakagePolygonArea", "Label", "Polygon_Source", "Domain", "Points_Evaluated:i", "Coordinates" },
        };

        /// <summary>Tables of one record, with the values a new model starts from.</summary>
        static readonly string[][] SingleRows =
        {
            new[] { "dtGeneral", "constant", "0", "" },
            new[] { "dtSolution", "10", "1.0", "0.01", "0.001", "0.001", "0.001", "0.001" },
            new[] { "dtCheck", "1", "1", "0.001" },
            new[] { "dtWhatToPlot", "", "elements", "none", "", "true", "false", "false", "false", "false", "false", "false", "false", "10" },
            new[] { "dtContours", "h", "100", "", "", "", "no" },
            new[] { "dtVectors", "v", "25", "1" },
            new[] { "dtPathlineSettings", "0.0", "false", "false", "downstream", "1e30", "1e30", "0.01", "", "", "", "" },
        };

        static string[] Domain(string name, params string[] kind)
        {
            // Domain tables start with Label_unique and Level, then the kind-specific columns,
            // then the shared ones. For example, dtConfinedInterfaceDomains gets Label_unique,
            // Level:i, Salt_elevation, DensityRatio, Top_elevation and so on.
            return Join(name, new[] { "Label_unique", "Level:i" }, kind, new[] { "Top_elevation", "Bottom_elevation", "K1_horizontal", "K2_horizontal", "Angle_K1_to_x_axis",
                "K3_vertical_top_half", "K3_vertical_bottom_half", "Porosity", "Storativity", "Specific_yield",
                "Condition_Top", "Top_flux_or_head", "Condition_Bottom", "Bottom_flux_or_head" });
        }

        static string[] Line(string name, params string[] columns)
        {
            // Every line table ends with Parameters_per_line and Coordinates, after its own
            // columns.
            return Join(name, new[] { "Label" }, columns, new[] { "Parameters_per_line:i", "Coordinates" });
        }

        static string[] Join(string name, params object[] parts)
        {
            var all = new System.Collections.Generic.List<string> { name };
            foreach (object p in parts)
            {
                // A string argument is added as one column, and any other part is cast to a string
                // array and flattened, so Join(n, Wells, "Discharge") gives n, Label, Domain, X,Y,
                // Radius, Discharge.
                if (p is string s) all.Add(s); else all.AddRange((string[])p);
            }
            return all.ToArray();
        }

        /// <summary>Every input table, empty, in the order the Excel export and the file keep.</summary>
        public static DataSet Build()
        {
            DataSet ds = new DataSet("AnAqSimModel");
            foreach (string[] spec in Specs)
            {
                DataTable dt = ds.Tables.Add(spec[0]);
                for (int i = 1; i < spec.Length; i++)
                {
                    // The suffix after ':' picks the type: none gives a string column, "b" a bool
                    // one and any other suffix an int one, so "Steps_in_period:i" becomes the int
                    // column Steps_in_period.
                    string[] nt = spec[i].Split(':');
                    Type type = nt.Length == 1 ? typeof(string) : nt[1] == "b" ? typeof(bool) : typeof(int);
                    // Bool columns default to false so that a new row's check box reads unticked.
                    // Other columns default to DBNull, which InputRow reads as a blank cell.
                    dt.Columns.Add(nt[0], type).DefaultValue = type == typeof(bool) ? (object)false : DBNull.Value;
                }
            }
            // Without this step the one-record tables would start empty.
            SetSingleRows(ds);
            return ds;
        }

        /// <summary>Writes the tables with their schema (an .anaq file).</summary>
        public static void Write(DataSet ds, string file)
        {
            ds.WriteXml(file, XmlWriteMode.WriteSchema);
        }

        /// <summary>Replaces the tables' rows with those of an .anaq file; columns the file lacks stay blank. A file that can't be read throws and leaves the tables as they were.</summary>
        public static void Read(DataSet ds, string file)
        {
            // Clone copies the tables and columns without rows, so the file is read into a
            // separate set and ds is changed only after ReadXml has succeeded.
            DataSet read = ds.Clone();
            // IgnoreSchema reads the data into the tables and columns built here and disregards
            // any schema in the file. Column types therefore stay those of Build, and data
            // matching no known table or column is dropped.
            read.ReadXml(file, XmlReadMode.IgnoreSchema);
            ds.Clear();
            ds.Merge(read);
            // If the file lacks a one-record table, that table gets its starting row again.
            SetSingleRows(ds);
        }

        /// <summary>A file's path without its extension but with the dot: "C:/m/model." for "C:/m/model.anaq".</summary>
        public static string FileRoot(string file)
        {
            // The extension's length is trimmed off, so "a.b.c" gives "a.b.", and a name with no
            // extension, "notes", gives "notes.".
            return file.Substring(0, file.Length - System.IO.Path.GetExtension(file).Length) + ".";
        }

        /// <summary>Moves every coordinate of the input (X,Y cells and the rows of coordinate and surface texts) by (dx, dy).</summary>
        public static void Shift(DataSet ds, double dx, double dy)
        {
            foreach (DataTable dt in ds.Tables)
            {
                foreach (string column in new[] { "X,Y", "Coordinates", "Surface_data_points" })
                {
                    // Only the three text columns that hold coordinates are touched; every other
                    // cell keeps its text.
                    if (!dt.Columns.Contains(column)) continue;
                    foreach (DataRow row in dt.Rows)
                    {
                        if (row[column] == DBNull.Value) continue;
                        var lines = Convert.ToString(row[column], CultureInfo.InvariantCulture).Split(Constant.Newline, StringSplitOptions.RemoveEmptyEntries);
                        // Lines are rejoined with "\n" and values with ", ", so the cell's own
                        // separators and number formatting are replaced by invariant-culture text.
                        row[column] = string.Join("\n", Array.ConvertAll(lines, line =>
                        {
                            string[] v = line.Split(Constant.Delimiters, StringSplitOptions.RemoveEmptyEntries);
                            // Only the first two numbers on a line are x and y; any further
                            // numbers, such as a surface value, are kept. For example, the values
                            // 10, 20 and 5 with dx = 1 and dy = -2 become "11, 18, 5".
                            v[0] = (double.Parse(v[0], CultureInfo.InvariantCulture) + dx).ToString(CultureInfo.InvariantCulture);
                            v[1] = (double.Parse(v[1], CultureInfo.InvariantCulture) + dy).ToString(CultureInfo.InvariantCulture);
                            return string.Join(", ", v);
                        }));
                    }
                }
            }
        }

        /// <summary>Gives each one-record table its row of starting values when it has none.</summary>
        public static void SetSingleRows(DataSet ds)
        {
            foreach (string[] values in SingleRows)
            {
                DataTable dt = ds.Tables[values[0]];
                // A table that already holds a row is left alone, so the file's values survive
                // Read and the call can safely be repeated.
                if (dt.Rows.Count > 0) continue;
                DataRow row = dt.NewRow();
                for (int i = 1; i < values.Length; i++)
                {
                    // Values are placed by position, with values[i] going to column i-1 to match
                    // the order in Specs. The DataRow converts text such as "10" or "true" to the
                    // int or bool type of its column.
                    row[i - 1] = values[i];
                }
                dt.Rows.Add(row);
            }
        }
    }
}

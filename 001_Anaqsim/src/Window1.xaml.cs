/*
 * Code-behind for the main window: menu handlers that show the model's input tables in one shared
 * data grid, run checks and write hydrograph and calibration reports, and prepare the drawing
 * document. SetDGVMode is the hub for the tables. It selects the data tab, binds a DataTable to
 * dataGrid and records that table in program.dtcurrent. The column editors read program.dtcurrent
 * later. As the grid generates columns, dataGrid_AutoGeneratingColumn swaps in combo boxes for
 * fixed choices and buttons for fields edited in a separate window. Each button handler finds its
 * DataRow through CurrentDataRow, opens its dialog, and writes the result back into that row only
 * when the dialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;
using System.Drawing;
using System.Data;
using Microsoft.Win32;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    public partial class Window1 : Window
    {

        /// <summary>
        /// Shows dt in the shared grid. When adddeletrows is true, the grid behaves as a list the
        /// user can grow and shrink, and the first column stays frozen while scrolling sideways.
        /// When it is false, the table is a fixed settings record. Those tables are opened with
        /// false by the settings menus below.
        /// </summary>
        private void SetDGVMode(bool adddeletrows, DataTable dt, string title)
        {
            setDataView();  // to data view mode
            // Before the source is replaced, pending edits on the old table are committed. Any
            // edit still open is then cancelled, so no edit transaction is left on the old view
            // when ItemsSource changes.
            if (dataGrid.ItemsSource != null)
            {
                dataGrid.CommitEdit();
                dataGrid.CancelEdit();
            }
            labelDataGrid.Content = "Data: " + title;
            dataGrid.ItemsSource = dt.DefaultView;
            dataGrid.CanUserAddRows = adddeletrows;
            dataGrid.CanUserDeleteRows = adddeletrows;
            // program.dtcurrent must track the displayed table, because the button handlers and
            // CurrentDataRow look up columns and rows in it rather than in the grid.
            program.dtcurrent = dt;
            if (adddeletrows)
            {
                dataGrid.FrozenColumnCount = 1;
            }
            else
            {
                dataGrid.FrozenColumnCount = 0;
                // Without add-rows there is no placeholder row, so an empty settings table would
                // give the user nothing to type into. One blank row is added only when the table
                // has none.
                if (dt.Rows.Count == 0)  // add a blank row
                {
                    dt.Rows.Add(dt.NewRow());
                }
            }
        }

        private void menuCheckBCs_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers the whole check. The check runs only when LoadCheckInfo
            // reports success; on false, nothing further happens apart from restoring the arrow
            // cursor.
            Mouse.OverrideCursor = Cursors.Wait;
            if (program.LoadCheckInfo())  // check if Model variables are loaded, if not then load them from dgvs
            {
                Model.It.Check(program, true, true, false, null);
            }
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void menuHeadHydrographGraph_Click(object sender, RoutedEventArgs e)
        {
            // The first argument selects heads (false) or drawdowns (true, as in the drawdown menu
            // below); the points come from the hydrograph points table.
            Model.It.HydrographsToGraph(false, program.dtHydrographs);
        }

        private void menuWriteHeadHydrographsLog_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // The "log" mode with no file name returns text that is appended to the run log. The
            // log tab is then brought forward so the result is visible.
            program.RunLogAddLine(Model.It.HeadHydrographs("log", null, false));
            setLogView();
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void menuWriteHeadHydrographsCsv_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "comma-delimited (*.csv)|*.csv",
                FilterIndex = 1,
                Title = "Save head hydrographs to csv file...",
                CheckFileExists = false,
                OverwritePrompt = true
            };
            // ShowDialog returns a nullable bool, so only an explicit false counts as cancel. The
            // cursor is restored on that path because it was set to wait before the dialog opened.
            if (false == saveFileDialog.ShowDialog())
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                return; // user clicked cancel
            }
            setLogView();
            // This is the same report as the log version, in "csv" mode with the chosen path. The
            // returned text still goes to the run log.
            program.RunLogAddLine(Model.It.HeadHydrographs("csv", saveFileDialog.FileName, false));
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void menuDrawdownHydrographGraph_Click(object sender, RoutedEventArgs e)
        {
            Model.It.HydrographsToGraph(true, program.dtHydrographs);
        }

        private void menuWriteDrawdownHydrographsLog_Click(object sender, RoutedEventArgs e)
        {
            // Drawdowns need a transient run, so a steady model is refused with a message before
            // any cursor change or report call.
            if (Model.It.Steady)
            {
                System.Windows.MessageBox.Show(this, "Model is steady, not transient: Could not create Drawdown Hydrographs", "Drawdown Hydrograph Error", MessageBoxButton.OK);
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            // The final argument true asks HeadHydrographs for drawdowns instead of heads; the log
            // and csv paths are otherwise the same as for heads.
            program.RunLogAddLine(Model.It.HeadHydrographs("log", null, true));
            setLogView();
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void menuWriteDrawdownHydrographsCsv_Click(object sender, RoutedEventArgs e)
        {
            // This is the same steady-model guard as the drawdown log handler, applied before the
            // save dialog is shown.
            if (Model.It.Steady)
            {
                System.Windows.MessageBox.Show(this, "Model is steady, not transient: Could not create Drawdown Hydrographs", "Drawdown Hydrograph Error", MessageBoxButton.OK);
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "comma-delimited (*.csv)|*.csv",
                FilterIndex = 1,
                Title = "Save drawdown hydrographs to csv file...",
                CheckFileExists = false,
                OverwritePrompt = true
            };
            if (false == saveFileDialog.ShowDialog())
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                return; // user clicked cancel
            }
            setLogView();
            program.RunLogAddLine(Model.It.HeadHydrographs("csv", saveFileDialog.FileName, true));
            Mouse.OverrideCursor = Cursors.Arrow;
        }
        
        private void menuCalibRunLog_Click(object sender, RoutedEventArgs e)
        {
            // If the calibration input cannot be loaded, the handler stops before switching tabs.
            // Otherwise the calibration text is appended to the run log.
            if (!program.LoadCalibrationInput())
                return;
            setLogView();
            program.RunLogAddLine(Model.It.CalibrationText(false));
        }

        private void menuSumDischargePolyline_Click(object sender, RoutedEventArgs e)
        {
            // Clipboard text is expected to hold one "x y" or "x,y" point per line, read with
            // invariant culture. A line with fewer than two values or a non-numeric value shows
            // an error and sums nothing.
            string[] pts_txt = Clipboard.GetText().Trim().Split(Constant.Newline, System.StringSplitOptions.RemoveEmptyEntries);
            // Each line becomes one complex point, x as the real part and y as the imaginary part;
            // for example the line "10 20" gives 10 + 20i. Any exception inside the loop leads to
            // the single error message below.
            var pts = new DoubleComplex[pts_txt.Length];
            try
            {
                for (int i = 0; i < pts_txt.Length; i++)
                {
                    string[] pt = pts_txt[i].Split(Constant.Delimiters, StringSplitOptions.RemoveEmptyEntries);
                    pts[i] = new DoubleComplex(Convert.ToDouble(pt[0], CultureInfo.InvariantCulture), Convert.ToDouble(pt[1], CultureInfo.InvariantCulture));
                }
            }
            catch
            {
                MessageBox.Show("The clipboard must hold the polyline's points, one x,y pair per line.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The points are summed at plottedLevel, the level currently shown in the plot, and
            // the result is then shown in the log tab.
            program.SumDischargePolyline(pts, plottedLevel);
            setLogView();
        }

        private void menuModelGeneral_Click(object sender, RoutedEventArgs e)
        {
            // The settings menus below open fixed single-record tables with false; the element,
            // pathline and analysis menus open growable lists with true.
            SetDGVMode(false, program.dtGeneral, "general");
        }
        private void menuModelTimeSteps_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtTimeSteps, "time steps");
        }
        private void menuModelWellQspec_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtWellQspec, "discharge-specified wells");
        }
        private void menuModelWellQspecMulti_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtWellQspecMulti, "discharge-specified wells, multi-domain");
        }
        private void menuModelWellHspec_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtWellHspec, "head-specified wells");
        }
        private void menuModelLineHspec_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtLineHspec, "head-specified lines");
        }
        private void menuModelLineQnspec_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtLineQnspec, "normal flux-specified lines");
        }
        private void menuModelLineQspec_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtLineQspec, "discharge-specified lines");
        }
        private void menuModelLineRiver_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtLineRiver, "river lines");
        }
        private void menuModelLineDrain_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtLineDrain2, "drain lines");
        }
        private void menuModelLineLeakyBarrier_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtLineLeakyBarrier2, "leaky barrier lines");
        }
        private void menuModelLineInterDom_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtLineHeter, "inter-domain lines");
        }
        private void menuModelASuni_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtAreaUni, "uniform area source/sink, by domain");
        }
        private void menuModelASvarDom_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtAreaVarDom, "spatially-variable area source/sink, by domain");
        }
        private void menuModelASvarPoly_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtAreaVarPoly, "spatially-variable area source/sink, by polygon");
        }

        private void menuPlotSetPathSingle_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtSinglePathlines, "single pathlines");
        }
        private void menuPlotSetPathLine_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtLinePathlines, "line pathlines");
        }
        private void menuPlotSetPathArea_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtAreaPathlines, "area pathlines");
        }
        private void menuPlotSetPathCircle_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtCirclePathlines, "circle pathlines");
        }
        private void menuPlotSetPathWell_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtWellPathlines, "well pathlines");
        }

        private void menuAnalysisHydrographPts_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtHydrographs, "hydrograph points");
        }
        private void menuAnalysisCalibHead_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtCalibrateHeads, "calibration heads");
        }
        private void menuAnalysisCalibHeadDiff_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(true, program.dtCalibrateHeadDifferences, "calibration head differences");
        }

        /// <summary>
        /// Parses every delimited token in text as an invariant-culture double and discards the
        /// values. The parse itself is the check: a bad token such as "1.5x" throws, and an empty
        /// or blank text passes.
        /// </summary>
        private void CheckTransientReals(string text)
        {
            string[] chtimestr = text.Trim().Split(Constant.Delimiters, StringSplitOptions.RemoveEmptyEntries);
            foreach (string ct in chtimestr)
            {
                Convert.ToDouble(ct, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Accepts a delimited list of time-period numbers. It throws when a number is below 1, or
        /// when the model is transient and the number exceeds imaxperiod. For example, "2,5" with
        /// imaxperiod 4 throws on 5 in a transient model but passes in a steady one.
        /// </summary>
        private void CheckTimePeriodList(string text, int imaxperiod)
        {
            string[] stptext = text.Trim().Split(Constant.Delimiters, StringSplitOptions.RemoveEmptyEntries);
            int ichk;
            foreach (string st in stptext)
            {
                ichk = Convert.ToInt32(st);
                // && binds tighter than ||, so the upper limit applies only to transient models,
                // while the lower limit of 1 applies always. Convert.ToInt32 also throws on
                // non-integer tokens.
                if (ichk < 1 || !(Model.It.Steady) && ichk > imaxperiod) { throw new System.SystemException(); }
            }
        }

        // column editors for the data grid: lists of choices, and buttons for columns edited in their own window
        private void dataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // The switch runs on the raw property name, before the underscores are doubled at the
            // end of this method.
            string header = e.Column.Header.ToString();
            switch(header)
            {
                case "Parameters_per_line":
                    e.Column = NewComboBoxColumn(header, new object[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });
                    break;
                case "Starting_heads_source":
                    e.Column = NewComboBoxColumn(header, new object[] { "file", "constant" });
                    break;
                case "Basemap":
                    e.Column = NewComboBoxColumn(header, new object[] { "color", "gray", "none" });
                    break;
                case "Domain_Type":
                    e.Column = NewComboBoxColumn(header, new object[] { "confined", "confined/unconfined", "unconfined" });
                    break;
                case "Elements":
                    e.Column = NewComboBoxColumn(header, new object[] { "elements", "elements (all levels)", "elements w/ details", "elements w/ details, control points", "none" });
                    break;
                case "Top_level": case "Bottom_level": case "Level":
                    e.Column = NewComboBoxColumn(header, new object[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 });
                    break;
                case "Condition_Top": case "Condition_Bottom":
                    e.Column = NewComboBoxColumn(header, new object[] { "Flux", "Head_dependent_flux" });
                    break;
                case "Top_surface": case "Bottom_surface":
                    // Surface, domain, well and calibration-label choices are read from the
                    // current tables each time a column is generated, so they reflect names
                    // entered so far.
                    e.Column = NewComboBoxColumn(header, program.SurfaceNameList());
                    break;
                case "Surface":
                    e.Column = NewComboBoxColumn(header, new object[] { "h", "dh", "extraction", "interface" });
                    break;
                case "Subtract":
                    e.Column = NewComboBoxColumn(header, new object[] { "no", "yes: this - saved", "yes: saved - this" });
                    break;
                case "Direction":
                    e.Column = NewComboBoxColumn(header, new object[] { "upstream", "downstream" });
                    break;
                case "Vector_Type":
                    e.Column = NewComboBoxColumn(header, new object[] { "v", "q", "Q" });
                    break;
                case "Points_Evaluated":
                    e.Column = NewComboBoxColumn(header, new object[] { 300, 600, 1250, 2500, 5000, 10000, 20000, 40000, 80000 });
                    break;
                case "Maximum_iterations":
                    e.Column = NewComboBoxColumn(header, new object[] { 5, 10, 20, 40 });
                    break;
                case "Polygon_Source":
                    e.Column = NewComboBoxColumn(header, new object[] { "Domain", "Coordinates" });
                    break;
                case "Points_per_circle":
                    e.Column = NewComboBoxColumn(header, new object[] { 4, 6, 8, 10 });
                    break;
                case "Surface_data_points": case "Coordinates": // open a window editor for them
                    // Field editing is delegated to a button; ButtonColumn attaches the handler
                    // that matches this header.
                    e.Column = ButtonColumn("Edit", header);
                    break;
                case "Domain":
                    e.Column = NewComboBoxColumn(header, program.DomainNameList());
                    break;
                case "Well Label":
                    e.Column = NewComboBoxColumn(header, program.WellNameList(false));
                    break;
                case "Top_Surface": case "Bottom_Surface":
                    e.Column = NewComboBoxColumn(header, program.SurfaceNameList());
                    break;
                case "Label1": case "Label2":
                    e.Column = NewComboBoxColumn(header, CalibrationHeadTargetNameList());
                    break;
                case "Domains": case "Well_Labels": case "Domains_left": case "Basemap_File": // select them in their own window
                case "Domains_right": case "Capture_wells": case "Capture_lines": case "Wells_Selected": case "LineBoundaries_Selected": 
                    e.Column = ButtonColumn("Select", header);
                    break;
                default: // a binding path reads "/" as a separator, so such a column binds by indexer
                    // A column named, for example, "Q/L" is bound as "[Q/L]", so the whole name is
                    // used as a key.
                    if (e.PropertyName.Contains("/")) ((DataGridBoundColumn)e.Column).Binding = new Binding("[" + e.PropertyName + "]");
                    break;
            }
            // WPF treats a single underscore in header text as an access-key marker and hides it.
            // Doubling the underscore makes "Top_level" display as written. The button handlers
            // undo this with HeaderSingleUnderscore to find the table column.
            e.Column.Header = header.Replace("_", "__");
        }

        /// <summary>
        /// Returns the "Label" value of every calibration-head row, in row order, as the choices
        /// for Label1 and Label2 in the head-difference table. An empty calibration table gives an
        /// empty list.
        /// </summary>
        private string[] CalibrationHeadTargetNameList()
        {
            int iname = program.dtCalibrateHeads.Columns.IndexOf("Label");
            var lis = new string[program.dtCalibrateHeads.Rows.Count];
            for (int i = 0; i < program.dtCalibrateHeads.Rows.Count; i++)
            {
                lis[i] = Convert.ToString(program.dtCalibrateHeads.Rows[i].ItemArray[iname]);
            }
            return lis;
        }

        /// <summary>
        /// Builds a template column whose cells each hold a button labelled buttonLabel. Several
        /// headers share one handler, and the handlers read dataGrid.CurrentCell to learn which
        /// column was clicked. A header not listed in the switch gets a button with no click
        /// handler.
        /// </summary>
        private DataGridTemplateColumn ButtonColumn(string buttonLabel, string colHeader)
        {
            var dataGridTemplateColumn = new DataGridTemplateColumn();
            var dataTemplate = new DataTemplate();

            var buttonFactory = new FrameworkElementFactory(typeof(Button));
            dataTemplate.VisualTree = buttonFactory;
            switch (colHeader)
            {
                // The handler is attached through the factory, so every button the template
                // creates for every row carries it.
                case "Coordinates": buttonFactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(HandleCoordButtonClick)); break;
                case "Surface_data_points": buttonFactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(HandleSurfaceDataButtonClick)); break;
                case "Domains": case "Domains_left": case "Domains_right": buttonFactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(HandleDomainsButtonClick)); break;
                case "Well_Labels": case "Capture_wells": case "Wells_Selected": buttonFactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(HandleWellsButtonClick)); break;
                case "Capture_lines": case "LineBoundaries_Selected": buttonFactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(HandleLineBoundsButtonClick)); break;
                // basemap file
                case "Basemap_File": buttonFactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(HandleBasemapFileButtonClick)); break;
            }
            buttonFactory.SetValue(Button.ContentProperty, buttonLabel);

            dataGridTemplateColumn.CellTemplate = dataTemplate;
            return dataGridTemplateColumn;
        }

        /// <summary>
        /// Opens the coordinate editor on the Coordinates field of the clicked row. The edited text
        /// is stored only when the dialog returns true; a false or null result leaves the row
        /// unchanged.
        /// </summary>
        private void HandleCoordButtonClick(object sender, RoutedEventArgs e)
        {
            string badregmes = "Error with coordinate editing operation.  The new row must be registered with the database before clicking the button.  Register the row by pressing enter after editing one of the other cells.  When registered, a new blank row appears below this row.";
            // Handle button click for this row.
            try
            {
                DataRow dr = CurrentDataRow();
                // If the lookup misses, the current row edit is committed, which adds a new row to
                // the table, and the lookup is tried once more. A row still not found makes the
                // indexing below throw, which lands in the catch and its message.
                if (dr == null) // CurrentDataRow fails when the new row, which allows coordinates to be entered, is not registered in the data table
                {
                    dataGrid.CommitEdit(DataGridEditingUnit.Row, false);
                    dr = CurrentDataRow();
                }
                int icoord = program.dtcurrent.Columns.IndexOf("Coordinates");
                string text = dr[icoord].ToString();
                if (text == null) { text = ""; }
                // The second argument is false here and true in the surface-data handler; it is
                // the only difference between the two editor calls.
                WindowCoordinates wcoord = new WindowCoordinates(text, false);
                wcoord.ShowDialog();
                if (wcoord.DialogResult != null)
                {
                    if ((bool)wcoord.DialogResult)
                    {
                        dr[icoord] = wcoord.textBoxCoordinates.Text;
                    }
                }
            }
            catch
            {
                MessageBox.Show(badregmes, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Works the same way as the coordinate handler, but on the Surface_data_points field and
        /// with the editor's second argument set to true.
        /// </summary>
        private void HandleSurfaceDataButtonClick(object sender, RoutedEventArgs e)
        {
            string badregmes = "Error with surface data editing operation.  The new row must be registered with the database before clicking the button.  Register the row by pressing enter after editing one of the other cells.  When registered, a new blank row appears below this row.";
            // Handle button click for this row.
            try
            {
                DataRow dr = CurrentDataRow();
                if (dr == null) // CurrentDataRow fails when the new row is not registered in the data table
                {
                    dataGrid.CommitEdit(DataGridEditingUnit.Row, false);
                    dr = CurrentDataRow();
                }
                int icoord = program.dtcurrent.Columns.IndexOf("Surface_data_points");
                string text = dr[icoord].ToString();
                if (text == null) { text = ""; }
                WindowCoordinates wcoord = new WindowCoordinates(text, true);
                wcoord.ShowDialog();
                if (wcoord.DialogResult != null)
                {
                    if ((bool)wcoord.DialogResult)
                    {
                        dr[icoord] = wcoord.textBoxCoordinates.Text;
                    }
                }
            }
            catch
            {
                MessageBox.Show(badregmes, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Lets the user pick domains from program.DomainNameList for whichever column was clicked
        /// (Domains, Domains_left or Domains_right). The choice is saved as a comma-joined list:
        /// picking A and B stores "A,B", and confirming with nothing selected stores an empty
        /// string.
        /// </summary>
        private void HandleDomainsButtonClick(object sender, RoutedEventArgs e)
        {
            string badregmes = "Error with domain selection operation. The new row must be registered with the database before clicking the button.  Register the row by pressing enter after editing one of the other cells.  When registered, a new blank row appears below this row.";
            try
            {
                DataRow dr = CurrentDataRow();
                if (dr == null) // CurrentDataRow() fails when the new row is not registered in the data table
                {
                    dataGrid.CommitEdit(DataGridEditingUnit.Row, false);
                    dr = CurrentDataRow();
                }
                if (dr == null) { throw new Exception(); } // should have a row by now
                string text = "";
                // The displayed header has doubled underscores, so it is converted back to the
                // table's column name before indexing.
                string colname = HeaderSingleUnderscore((string)dataGrid.CurrentCell.Column.Header);
                if (dr[program.dtcurrent.Columns.IndexOf(colname)] != null) { text = dr[program.dtcurrent.Columns.IndexOf(colname)].ToString(); }
                // The existing field text is passed in, along with the full list of domain names.
                WindowSelectFromList wselect = new WindowSelectFromList("Select Domain(s)", text, program.DomainNameList(), true, false);
                wselect.ShowDialog();
                if (wselect.DialogResult != null)
                {
                    if ((bool)wselect.DialogResult)
                    {
                        string selected = "";
                        for (int i = 0; i < wselect.listBoxSelect.SelectedItems.Count; i++)
                        {
                            selected += (wselect.listBoxSelect.SelectedItems[i].ToString());
                            if (i < wselect.listBoxSelect.SelectedItems.Count - 1) { selected += ","; }
                        }
                        // Only a true dialog result reaches this point; cancelling keeps the
                        // previous value.
                        dr[program.dtcurrent.Columns.IndexOf(colname)] = selected;
                    }
                }
            }
            catch
            {
                MessageBox.Show(badregmes, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// This is the well counterpart of the domain handler, serving the Well_Labels,
        /// Capture_wells and Wells_Selected columns and storing the picks as a comma-joined list.
        /// </summary>
        private void HandleWellsButtonClick(object sender, RoutedEventArgs e)
        {
            string badregmes = "Error with well selection operation. The new row must be registered with the database before clicking the button.  Register the row by pressing enter after editing one of the other cells.  When registered, a new blank row appears below this row.";
            // Handle button click for this row.
            try
            {
                DataRow dr = CurrentDataRow();
                if (dr == null) // CurrentDataRow() fails when the new row is not registered in the data table
                {
                    dataGrid.CommitEdit(DataGridEditingUnit.Row, false);
                    dr = CurrentDataRow();
                }
                string colname = HeaderSingleUnderscore((string)dataGrid.CurrentCell.Column.Header);
                string text = dr[program.dtcurrent.Columns.IndexOf(colname)].ToString();
                if (text == null) { text = ""; }
                // Every other well column passes false, so it is offered the list WellNameList
                // returns for false.
                bool capwell = (colname == "Wells_Selected"); // only allow captured wells to be selected
                WindowSelectFromList wselect = new WindowSelectFromList("Select well(s)", text, program.WellNameList(capwell), true, true);
                wselect.ShowDialog();
                if (wselect.DialogResult != null)
                {
                    if ((bool)wselect.DialogResult)
                    {
                        string selected = "";
                        for (int i = 0; i < wselect.listBoxSelect.SelectedItems.Count; i++)
                        {
                            selected += (wselect.listBoxSelect.SelectedItems[i].ToString());
                            if (i < wselect.listBoxSelect.SelectedItems.Count - 1) { selected += ","; }
                        }
                        dr[program.dtcurrent.Columns.IndexOf(colname)] = selected;
                    }
                }
            }
            catch
            {
                MessageBox.Show(badregmes, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Serves the Capture_lines and LineBoundaries_Selected columns, offering names from
        /// InternalLineBoundaryNameList. The selection is joined with commas as in the other
        /// selection handlers.
        /// </summary>
        private void HandleLineBoundsButtonClick(object sender, RoutedEventArgs e)
        {
            string badregmes = "Error with line boundary selection operation.";
            // Handle button click for this row.
            try
            {
                DataRow dr = CurrentDataRow();
                if (dr == null) // CurrentDataRow fails when the new row is not registered in the data table
                {
                    dataGrid.CommitEdit(DataGridEditingUnit.Row, false);
                    dr = CurrentDataRow();
                }
                string colname = HeaderSingleUnderscore((string)dataGrid.CurrentCell.Column.Header);
                string text = dr[program.dtcurrent.Columns.IndexOf(colname)].ToString();
                if (text == null) { text = ""; }
                bool captureline = (colname == "LineBoundaries_Selected"); // only allow captured lines to be selected
                // captureline is true only for LineBoundaries_Selected, which changes the list
                // requested; Capture_lines gets the list for false.
                WindowSelectFromList wselect = new WindowSelectFromList("Select Line Boundary(s)", text, program.InternalLineBoundaryNameList(captureline), true, true);
                wselect.ShowDialog();
                if (wselect.DialogResult != null)
                {
                    if ((bool)wselect.DialogResult)
                    {
                        string selected = "";
                        for (int i = 0; i < wselect.listBoxSelect.SelectedItems.Count; i++)
                        {
                            selected += (wselect.listBoxSelect.SelectedItems[i].ToString());
                            if (i < wselect.listBoxSelect.SelectedItems.Count - 1) { selected += ","; }
                        }
                        dr[program.dtcurrent.Columns.IndexOf(colname)] = selected;
                    }
                }
            }
            catch
            {
                MessageBox.Show(badregmes, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Picks a DXF basemap and writes its full path into the Basemap_File field of the current
        /// row. Cancel returns before any row lookup. Unlike the other handlers, there is no retry
        /// by committing an unregistered new row, so a missing row ends in the error message.
        /// </summary>
        private void HandleBasemapFileButtonClick(object sender, RoutedEventArgs e)
        {
            string badregmes = "Error with basemap file selection.";
            // Handle button click for this row.
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    Filter = "DXF (drawing exchange format) files (*.dxf)|*.dxf",
                    FilterIndex = 1, // 1-based choice
                    Title = "Select Basemap File",
                    CheckFileExists = true, // error if the file does not exist
                    FileName = program.PlotBasemapFile // initial filename
                };
                if (false == openFileDialog.ShowDialog())
                    return; // user clicked cancel
                DataRow dr = CurrentDataRow();
                dr[program.dtcurrent.Columns.IndexOf("Basemap_File")] = openFileDialog.FileName;
            }
            catch
            {
                MessageBox.Show(badregmes, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Maps the grid's current item to a row of program.dtcurrent by comparing every field as a
        /// string, and returns the first row where all fields match, or null if none does. Two rows
        /// with identical values both match, and the first of them is returned. A current item that
        /// is not a DataRowView makes the cast throw; the callers catch that.
        /// </summary>
        private DataRow CurrentDataRow()
        {
            // With no current item, any open edit is committed first so that a pending new row can
            // become the current item before the cast.
            if (dataGrid.CurrentItem == null) { dataGrid.CommitEdit(); } // ensure current data row is in data table: fail otherwise
            DataRowView drv = (DataRowView)(dataGrid.CurrentItem);
            foreach (DataRow dr in program.dtcurrent.Rows)
            {
                bool isrow = true;
                for (int i = 0; i < dr.ItemArray.Length; i++)
                {
                    // Fields are compared through ToString, so for example DBNull and an empty
                    // string both become empty text and count as equal.
                    if (dr.ItemArray[i].ToString() != drv.Row.ItemArray[i].ToString()) { isrow = false; }
                }
                if (isrow) { return dr; }
            }
            return null;
        }

        /// <summary>
        /// The choices go into the list, and SelectedValueBinding ties the pick to the row field of
        /// the same name. Choosing 3 under "Level" therefore stores 3 in that row's Level field.
        /// The header set here is later replaced with its doubled-underscore form.
        /// </summary>
        private DataGridComboBoxColumn NewComboBoxColumn(string header, object[] list)
        {
            return new DataGridComboBoxColumn()
            {
                Header = header,
                ItemsSource = list,
                SelectedValueBinding = new Binding(header)
            };
        }

        private void menuModelSolveSettings_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(false, program.dtSolution, "solve settings");
        }
        
        private void menuModelCheckSettings_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(false, program.dtCheck, "solution check settings");
        }

        /// <summary>
        /// These three helpers switch the main tab control to the data grid, plot or log tab. The
        /// handlers above call them to show where their output appears.
        /// </summary>
        public void setDataView()
        {
            TabControl1.SelectedItem = tabData;
        }

        public void setPlotView()
        {
            TabControl1.SelectedItem = tabPlot;
        }

        public void setLogView()
        {
            TabControl1.SelectedItem = tabLog;
        }

        private void menuWhattoPlot_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(false, program.dtWhatToPlot, "what to plot");
        }

        private void menuContours_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(false, program.dtContours, "contour settings");
        }

        private void menuPathlineSettings_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(false, program.dtPathlineSettings, "pathline settings");
        }

        private void menuVectorSettings_Click(object sender, RoutedEventArgs e)
        {
            SetDGVMode(false, program.dtVectors, "vector settings");
        }

        // convenience function 
        private void newvdDoc()
        {
            // Sets up the active drawing document's selection, snap and colour options and adds
            // two layers. The snap spacing is program.SnapGridSpacing on both axes, and snapping
            // is on only when the Snap Grid menu item is checked at call time.
            VectorDraw.Professional.vdObjects.vdDocument doc = vdScrollableControl1.BaseControl.ActiveDocument;
            doc.LockLayerMethod = (vdDocument.LockLayerMethodEnum)48;
            doc.GlobalRenderProperties.SelectionPreview = (VectorDraw.Render.vdRenderGlobalProperties.SelectionPreviewFlags)1;
            doc.GlobalRenderProperties.SelectionPreviewColor = Color.Black;
            doc.EntitySelectMode = (VectorDraw.Render.PickEntityMode)1;
            doc.SnapMode = this.menuSnapGrid.IsChecked;
            doc.SnapSpaceX = program.SnapGridSpacing;
            doc.SnapSpaceY = program.SnapGridSpacing;
            doc.osnapMode = (VectorDraw.Geometry.OsnapMode)1;
            // The second assignment ORs another flag into the mode set on the line above, so both
            // snap kinds stay active.
            doc.osnapMode = doc.osnapMode | (VectorDraw.Geometry.OsnapMode)4;
            doc.GlobalRenderProperties.OsnapColor = Color.Orange;
            doc.GlobalRenderProperties.GripColor = Color.Purple;
            doc.Palette.Background = Color.White;
            doc.ToolTipDispProps.SetOffsetXY(12, -12);
            // The annotation layer is locked, and its colour is black and applied by layer, so
            // entities on it take the layer colour and cannot be edited through the drawing.
            vdLayer anno = doc.Layers.Add("AnAqSim Annotation");
            anno.PenColor.SystemColor = Color.Black;
            anno.PenColor.ByLayer = true;
            anno.Lock = true;
            VectorDraw.Professional.vdPrimaries.vdLayer layY = doc.Layers.Add("AnAqSim Digitized Data");
            layY.PenColor.SystemColor = Color.Yellow;
            // The initial view is the square from -5000 to 5000 on both axes, centred on the
            // origin.
            doc.ZoomWindow(new VectorDraw.Geometry.gPoint(-5000, -5000), new VectorDraw.Geometry.gPoint(5000, 5000));
        }

        private void menuPlotFileOpen_Click(object sender, RoutedEventArgs e)
        {
            VectorDraw.Professional.vdObjects.vdDocument doc = vdScrollableControl1.BaseControl.ActiveDocument;
            // The file dialog returns null on cancel, and the handler then returns without
            // changing the document.
            object open = doc.GetOpenFileNameDlg(0, "", 0);
            if (open == null) { return; }
            string filename = (string)open;
            if (doc.Open(filename))
            {
                doc.Redraw(true);
                // After a successful open, the yellow digitized-data layer is added in the same
                // way newvdDoc adds it.
                VectorDraw.Professional.vdPrimaries.vdLayer layY = doc.Layers.Add("AnAqSim Digitized Data");
                layY.PenColor.SystemColor = Color.Yellow;
            }
        }

        private void menuPlotFileSave_Click(object sender, RoutedEventArgs e)
        {
            VectorDraw.Professional.vdObjects.vdDocument doc = this.vdScrollableControl1.BaseControl.ActiveDocument;
            // Saves back to the document's own file name; a null or blank name means there is no
            // file to save to, and nothing happens.
            if (doc.FileName != null && doc.FileName.Trim() != "") { doc.SaveAs(doc.FileName); }
        }
    }
}

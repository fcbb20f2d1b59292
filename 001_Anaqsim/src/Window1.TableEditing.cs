using CenterSpace.NMath.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VectorDraw.Actions.CommandLine;
using VectorDraw.Geometry;
using VectorDraw.Professional.ActionClass;

namespace Anaqsim {
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : System.Windows.Window {

        /// <summary>
		/// event handler for cell edit ending
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {	// cell editing ended
			// The message is set before each conversion so the catch at the bottom shows the rule
			// for this column. A parse error from Convert and the SystemException thrown for an
			// out-of-range value both end up there.
			string input = ""; // for possible error message
			double x;	// value read from the cell
			TextBox textbox = e.EditingElement as TextBox;	// get all the user input
			string columnHeader = HeaderSingleUnderscore(e.Column.Header.ToString());	// get column header

			try {
				switch(columnHeader) {
					case "Top_elevation":	// for area sink boundary
					case "Observed_Head":	// calibration targets
                    case "Bottom_elevation":	// for area sink boundary
                    case "Salt_elevation":	// for area sink boundary
					case "Average_head":	// for calibration targets
					case "Base_resisting_layer_start":  // for semi-confined well
					case "Base_resisting_layer_end":  // for semi-confined well
					case "Increment":	// for variable grid spacing, analytic element line
					case "Top_flux":	// semi-confined well
					case "Gradient":	// for head-specified external line with gradient, and in the calibration
					case "Bottom_flux":	// semi-confined well
                    case "Observed_Difference":	// calibration
					case "Gradient_direction": // for head-specified external line with gradient
						input = "value must be a real number";
						// InvariantCulture means a period is always the decimal separator,
						// whatever the machine's regional settings; "1,5" does not parse as one
						// and a half.
						x = Convert.ToDouble(textbox.Text, CultureInfo.InvariantCulture);
						break;
					case "Minimum":	// grid minimum window
					case "Maximum":	// grid maximum window
						input = "value must be a real number or blank";
						// A blank cell is accepted here, while every other real-number column
						// rejects it.
						if(textbox.Text != "") {
							x = Convert.ToDouble(textbox.Text, CultureInfo.InvariantCulture);
						}
						break;
					case "Top_flux_or_head":	// semi-confined well
					case "Head_at_well":	// for well
					case "Discharge":	// for well
					case "Stage_end":	// for river line boundary
                    case "h*_start":	// for river line boundary
                    case "Stage_start":	// for river line boundary
					case "Bottom_flux_or_head":	// semi-confined well
                    case "Normal_flux_start":	// for general flux-specified line
                    case "h_start":	// for drain line boundary
                    case "h_end":	// for drain line boundary
                    case "h*_end":	// for river line boundary
                    case "Normal_flux_end":	// for general flux-specified line
                    case "Discharge/length_start":	// for discharge-specified line
                    case "Discharge/length_end":	// for discharge-specified line
					case "Conductance_start":	// for leaky barrier, drain, and river line boundaries
						input = "value must a real number, or real numbers separated by commas (for transient values, one value per time period)";
						// These columns take either one number or a comma list with one value per
						// time period, so the list check replaces a single conversion.
						CheckTransientReals(textbox.Text);
						break;
					case "Period_length":	// for time marching
					case "K1_horizontal":	// hydraulic conductivity
                    case "Max_node_spacing":	// variable grid spacing - node spacing
                    case "Label_Distance":	// for line options
					case "Specific_yield":	// for layer
                    case "Node_spacing":	// grid
					case "Retardation_times_porosity":  // for transport
					case "Extraction_check_tolerance":	// nonlinear options
                    case "Porosity":    // for transport, analytic element lines
					case "Qn_check_tolerance":	// nonlinear options
					case "Spacing":	// spatially variable areal recharge
					case "Radius":	// spatially variable areal recharge
					case "Head_check_threshold":	// nonlinear options
					case "Head_check_tolerance":	// nonlinear options
					case "Magnitude_longest":	// for pathline options
					case "Q_check_tolerance":	// nonlinear options
					case "Ratio_check_threshold":	// nonlinear options
                    case "Time_marker_increment":   // total time added
                    case "Total_time":	// total time of simulation
						input = "value must be a positive real number";
						x = Convert.ToDouble(textbox.Text, CultureInfo.InvariantCulture);
						// Zero is rejected along with negatives.
						if(x <= 0) {
							throw new SystemException();
						}
						break;
					case "K2_horizontal":	// hydraulic conductivity
					case "K3_vertical_top_half":	// hydraulic conductivity
					case "K3_vertical_bottom_half":	// hydraulic conductivity
						// The literal "=K1" is accepted as is. A value with the prefix "=K1*" has
						// that 4-character prefix stripped: "=K1*2.5" leaves 2.5, which must be
						// above zero.
						if(textbox.Text != "=K1") {
							if(textbox.Text.StartsWith("=K1*")) {
								input = "multiplication factor must be a positive real number";
								x = Convert.ToDouble(textbox.Text.Substring(4, textbox.Text.Length - 4), CultureInfo.InvariantCulture);
								if(x <= 0) {
									throw new SystemException();
								}
							} else {
								input = "value must be a positive real number, '=K1', or '=K1*D' where D is a positive real number";
								x = Convert.ToDouble(textbox.Text, CultureInfo.InvariantCulture);
								if(x <= 0) {
									throw new SystemException();
								}
							}
						}
						break;
					case "Conductance_end":	// for leaky barrier, drain, and river line boundaries
						// The same rule as for K, with the 7-character prefix "=start*":
						// "=start*0.5" leaves 0.5. Any other text is checked as a transient list.
						if(textbox.Text != "=start") {
							if(textbox.Text.StartsWith("=start*")) {
								input = "multiplication factor must be a positive real number";
								x = Convert.ToDouble(textbox.Text.Substring(7, textbox.Text.Length - 7), CultureInfo.InvariantCulture);
								if(x <= 0) {
									throw new SystemException();
								}
							} else {
								input = "value must a real number, or real numbers separated by commas (for transient values, one value per time period)";
								CheckTransientReals(textbox.Text);
							}
						}
						break;
					case "Underrelaxation":	// nonlinear options
						input = "value must be a real number from 0.1 to 1.0";
						x = Convert.ToDouble(textbox.Text, CultureInfo.InvariantCulture);
						// Both ends are inclusive, so 0.1 and 1.0 are allowed.
						if(x < 0.1 || x > 1.0) {
							throw new SystemException();
						}
						break;
					case "Almost_dry_fraction":	// nonlinear options
						input = "value must be a real number from 0.0001 to 0.05";
						x = Convert.ToDouble(textbox.Text, CultureInfo.InvariantCulture);
						if(x < 0.0001 || x > 0.05) {
							throw new SystemException();
						}
						break;
					case "Storativity":	// for layer
						// A leading "Ss:" is stripped before parsing. "Ss:1e-5" is read as 1e-5
						// and must still be positive.
						input = "value must be a positive real number";
						if(textbox.Text.StartsWith("Ss:")) {
							x = Convert.ToDouble(textbox.Text.Substring(3, textbox.Text.Length - 3), CultureInfo.InvariantCulture);
						} else {
							x = Convert.ToDouble(textbox.Text, CultureInfo.InvariantCulture);
						}
						if(x <= 0) {
							throw new SystemException();
						}
						break;
					case "Angle_K1_to_x_axis":	// hydraulic conductivity
						input = "value must be a real number from -90 to 90";
						x = Convert.ToDouble(textbox.Text, CultureInfo.InvariantCulture);
						// The check uses the absolute value, so -90 and 90 both pass and 90.5
						// fails.
						if(Math.Abs(x) > 90.0) {
							throw new SystemException();
						}
						break;
					case "Step_multiplier":	// for variable spacing grid, analytic element line
						input = "value must be a real number from 1 to 2";
						x = Convert.ToDouble(textbox.Text, CultureInfo.InvariantCulture);
						if(x < 1.0 || x > 2.0) {
							throw new SystemException();
						}
						break;
                    case "DensityRatio":    // for transport, hydraulics
                        input = "value must be a real number greater than 1.00 (fresh) and less than 1.21 (brine)";
                        x = Convert.ToDouble(textbox.Text, CultureInfo.InvariantCulture);
                        // Both bounds are exclusive: 1.0 and 1.21 are rejected, while 1.025
                        // passes.
                        if(x <= 1.0 || x >= 1.21) {
                            throw new SystemException();
                        }
                        break;
					case "Step_size":	// for nonlinear options, on boundary
						input = "value must be a real number from 0.0001 to 0.01";
						x = Convert.ToDouble(textbox.Text, CultureInfo.InvariantCulture);
						if(x < 0.0001 || x > 0.01) {
							throw new SystemException();
						}
						break;
                    case "Start_level":	// for pathlines
						input = "values, separated by commas, must be real numbers from 1 (top of level 1) to less than 16 (bottom of level 15)";
						double[] StartLevels = Pathline.SetPathlineLevels(textbox.Text);
						foreach(double StartLevel in StartLevels) {
							// The lower end is inclusive and the upper end exclusive: 1 and 15.99
							// pass, 16 fails. Every value in the comma list must pass.
							if(StartLevel < 1 || StartLevel >= 16) {
								throw new SystemException();
							}
						}
						break;
					case "Start_time":  // for time marching
					case "Time":	// for transient initial conditions
						input = "value must be a real number from zero up to the maximum time in the simulation (sum of time period lengths)";
                        double Time = Convert.ToDouble(textbox.Text, CultureInfo.InvariantCulture);
						// In a steady model only the parse is checked. In a transient model the
						// upper limit is the entry at index NTimeStepsTotal of the times array.
						if(!Model.It.Steady && (Time < 0.0 || Time > Model.It.Times[Model.It.NTimeStepsTotal])) {
							throw new SystemException();
						}
						break;
                    case "X,Y":	// for column marked X,Y
                        input = "must be two real numbers separated by a comma";
                        // Empty pieces are dropped, so "3,,4" counts as two numbers. "3,4,5" fails
                        // the count.
                        string[] cords = textbox.Text.Split(Constant.Comma, StringSplitOptions.RemoveEmptyEntries);
                        if(cords.Length != 2) {
                            throw new SystemException();
                        }
                        foreach(string cord in cords) {
                            double value = Convert.ToDouble(cord, CultureInfo.InvariantCulture);
                        }
                        break;
					case "Window":	// for grid
						input = "must be blank, or four real numbers separated by commas: xmin,ymin,xmax,ymax";
						if(textbox.Text != "") {
							string[] strWindow = textbox.Text.Split(Constant.Comma, StringSplitOptions.RemoveEmptyEntries);
							if(strWindow.Length != 4) {
								throw new SystemException();
							}
							double[] coords = new double[4];
							for(int i = 0; i < 4; i++) {
								coords[i] = Convert.ToDouble(strWindow[i], CultureInfo.InvariantCulture);
							}
							// Min must be strictly less than max on both axes. "0,0,100,50"
							// passes; "0,0,0,50" fails.
							if(coords[0] >= coords[2] || coords[1] >= coords[3]) {
								throw new SystemException();
							}
						}
						break;
                    case "Nesting_level":	// for inhomogeneity or interface between unconfined domains
						input = "value must be from 1 to 5";
						// Convert.ToInt32 accepts only whole numbers, so "2.5" fails and the range
						// message is shown.
						int NL = Convert.ToInt32(textbox.Text);
						if(NL < 1 || NL > 5) {
							throw new SystemException();
						}
						break;
					case "Points_on_line":	// for plotting inhomogeneities, interfaces between unconfined domains
						input = "value must be from 1 to 1000";
						int Npts = Convert.ToInt32(textbox.Text);
						if(Npts < 1 || Npts > 1000) {
							throw new SystemException();
						}
						break;
                    case "Steps_in_period":	// for time marching
						input = "value must be from 1 to 20";
						int NSteps = Convert.ToInt32(textbox.Text);
						if(NSteps < 1 || NSteps > 20) {
							throw new SystemException();
						}
						break;
					case "Label_Skip":	// for streamtubes
						input = "value must be from 0 to 10";
						int LabelSkip = Convert.ToInt32(textbox.Text);
						if(LabelSkip < 0 || LabelSkip > 10) {
							throw new SystemException();
						}
						break;
					case "Number":	// when new points created
						input = "value must be from 2 to 100";
						int NNum = Convert.ToInt32(textbox.Text);
						if(NNum < 2 || NNum > 100) {
							throw new SystemException();
						}
						break;
					case "Off_periods":	// transient well
						// Math.Max keeps the upper limit at least 1 even when the time-period
						// table has no rows.
						int n = Math.Max(1, program.dtTimeSteps.Rows.Count);
						input = "Values must be between 1 and " + n.ToString(CultureInfo.InvariantCulture);
						CheckTimePeriodList(textbox.Text, n);	// list of allowed values of the correct length
						break;
					default:	// no error message
						break;
				}
			} catch {	// bad input
				// Any exception from the switch lands here, whether it is a format error, an
				// overflow or a range failure. Only the message last assigned to input is shown.
				System.Windows.MessageBox.Show(this, input);
				// Cancelling the edit-ending event keeps the cell in edit mode with the typed
				// text, so the bad value is not committed to the row.
				e.Cancel = true;	// just to clarify what's happening
			}
		}

		/// <summary>
		/// event handler to copy all rows to clipboard
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void cmenuCopyAllRows_Click(object sender, RoutedEventArgs e) {
            try {
                string CopyLine = "";
				// Each cell is followed by a tab and each row ends with a newline. This is the
				// same layout the paste handler splits on.
				for(int i = 0; i < program.dtcurrent.Rows.Count; i++) {	// row number in dataset
					for(int j = 0; j < program.dtcurrent.Columns.Count; j++) { // column number in dataset
						// The Coordinates column is copied as an empty cell, so the columns after
						// it stay aligned when pasted.
						if(program.dtcurrent.Columns[j].ColumnName == "Coordinates") {
							CopyLine += "\t";	// add a tab to copy to a new table cell
						} else {
							CopyLine = CopyLine + program.dtcurrent.Rows[i].ItemArray[j].ToString() + "\t";	// change to a space if doing copy as text
						}
					}
					CopyLine += "\n";
				}
				System.Windows.Clipboard.SetText(CopyLine);	// system clipboard
			} catch {	// failure to copy
				System.Windows.MessageBox.Show("Error copying rows");
			}
        }

		/// <summary>
		/// event handler for paste
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cmenuPasteNewRows_Click(object sender, RoutedEventArgs e) {
			// Tables that do not allow new rows are left untouched.
			if(!dataGrid.CanUserAddRows) {
				return;	// not possible to add new rows
			}
			try {
				string[] ClipRows = System.Windows.Clipboard.GetText().Split(new char[] { '\n' });
				foreach(string ClipRow in ClipRows) {
					// Empty pieces are skipped, such as the one after the trailing newline written
					// by the copy handlers.
					if(ClipRow.Length > 0) {
						string[] ClipCells = ClipRow.Split(Constant.Tab);
						foreach(string ClipCell in ClipCells) {
							// Extra cells beyond the grid's column count are cut off. A row with
							// fewer cells fills only the leading columns.
							if(ClipCells.Length > dataGrid.Columns.Count) {
								Array.Resize(ref ClipCells, dataGrid.Columns.Count);
							}
						}
						// Rows.Add converts each string to its column type, which can throw.
						program.dtcurrent.Rows.Add(ClipCells);
					}
				}
			} catch(Exception ex) when (ex is FormatException || ex is ArgumentException) {
				System.Windows.MessageBox.Show("Error in pasting the data from the clipboard.");
			}
		}

		/// <summary>
		/// event handler for before deleting selected rows
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e) {
			try {
				// check whether on a row click or in a cell - will be in a cell if in TextBox control
				TextBox test = (TextBox)e.OriginalSource;	// throws if not a TextBox, avoids HitTest()
			} catch {	// on a row click
				if(e.Key == Key.Delete && dataGrid.SelectedIndex != -1) {
					MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure want to delete entire selected row(s)?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question);
					// Marking the event handled when the answer is No stops the grid from deleting
					// the selected rows. Yes lets the deletion go ahead.
					e.Handled = result == MessageBoxResult.No;
				}
			}
		}

		/// <summary>
		/// event handler to copy selected rows to clipboard
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cmenuCopySelectedRows_Click(object sender, RoutedEventArgs e) {
			try {
				string CopyLine = "";
				// Rows are written in the order they appear in SelectedItems.
				for(int i = 0; i < dataGrid.SelectedItems.Count; i++) {	// index in dataGrid.SelectedItems
					DataRowView dataRowView = (DataRowView)dataGrid.SelectedItems[i];
					for(int j = 0; j < program.dtcurrent.Columns.Count; j++) { // column number in program.dtcurrent
						if(program.dtcurrent.Columns[j].ColumnName == "Coordinates") {
							CopyLine += "\t";	// add a tab to copy to a new table cell
						} else {
							CopyLine = CopyLine + dataRowView.Row.ItemArray[j].ToString() + "\t";	// would be a space if doing copy as text
						}
					}
					CopyLine += "\n";
				}
				System.Windows.Clipboard.SetText(CopyLine);	// system clipboard
			} catch {	// failure to copy
				System.Windows.MessageBox.Show("Error copying rows");
			}
		}

		/// <summary>
		/// event handler for clicking on Spatially Variable Sink/Source Surfaces
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuSVASSurfaces_Click(object sender, RoutedEventArgs e) {
			SetDGVMode(true, program.dtSVASSurfaces, "Spatially-variable area sink top/bottom condition surfaces");
		}

		/// <summary>
		/// event handler for save pathline start point data in ASCII format
		/// </summary>
		/// <param name="sender">calls this event handler</param>
		/// <param name="e"></param>
		private void menuSavePathlineStartPointDataAscii_Click(object sender, RoutedEventArgs e) {
			SavePathlineDataAscii(true);
		}

		/// <summary>
		/// event handler for save pathline informtion in ASCII format
		/// </summary>
		/// <param name="sender">calls this event handler</param>
		/// <param name="e"></param>
		private void menuSavePathlineDataAscii_Click(object sender, RoutedEventArgs e) {
			SavePathlineDataAscii(false);
		}

		/// <summary>
		/// event handler for edit well
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cmenuEditWell_Click(object sender, RoutedEventArgs e) {
			DoubleComplex z = new DoubleComplex(rightClickPt.x, rightClickPt.y);
            DataTable dtEd = program.dtWellQspec;
			bool wellFound = false;
			string name = "";

			double dist;
			double distmin = 1e+50;	// initialize
			int rowPick = 0;
			int row = 0;

			// find nearest well
			// q-specified wells
			foreach(BCSingleWellQspec bcs in Model.It.BCSWellQ) {
				dist = NMathFunctions.Abs(z - bcs.Well.Spwell.Z);
				// A well at the same distance replaces the current pick only when it lies on the
				// plotted level. This breaks ties between wells stacked at one location in
				// different levels.
				if(dist < distmin || (dist == distmin && bcs.Well.Spwell.Level == plottedLevel)) {
					dtEd = program.dtWellQspec;
					name = "discharge-specified wells";
					rowPick = row;
					distmin = dist;
					wellFound = true;
				}
				// The row counter is the index within this collection, and it is used as the row
				// index of the matching table.
				row++;
			}

			// h-specified wells
			row = 0;
			foreach(BCSingleWellHspec bcs in Model.It.BCSWellH) {
				dist = NMathFunctions.Abs(z - bcs.Well.Spwell.Z);
				if(dist < distmin || (dist == distmin && bcs.Well.Spwell.Level == plottedLevel)) {
					dtEd = program.dtWellHspec;
					name = "head-specified wells";
					rowPick = row;
					distmin = dist;
					wellFound = true;
				}
				row++;
			}

			// q-specified multi-domain wells
			row = 0;
			foreach(BCMultiWellQspec bcs in Model.It.BCMWellQ) {
				// Multi-domain wells are located by their first well only, and an equal distance
				// does not replace the pick.
				dist = NMathFunctions.Abs(z - bcs.Well[0].Spwell.Z);
				if(dist < distmin) {
					dtEd = program.dtWellQspecMulti;
					name = "discharge-specified wells, multi-domain";
					rowPick = row;
					distmin = dist;
					wellFound = true;
				}
				row++;
			}

			// make the change to the data grid
			if(wellFound) {
				SetDGVMode(true, dtEd, name);
				dataGrid.SelectedIndex = rowPick;
			}
		}

		/// <summary>
		/// event handler to edit a line boundary
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cmenuEditLineBoundary_Click(object sender, RoutedEventArgs e) {
			string name = "";
            DataTable dtEd = program.dtLineHspec;
			string typeBdy; 
			int rowPick;
			int ElPick;
			pickLineBoundary(rightClickPt, out typeBdy, out rowPick, out ElPick);
			// Both a type and valid indices are required. The picker's outputs with -1 mean
			// nothing was found.
			if(typeBdy != "" && typeBdy != null && rowPick > -1 && ElPick > -1 ) {
				switch(typeBdy) {
					case "Head":
						dtEd = program.dtLineHspec;
						name = "head-specified lines";
						break;
					case "Qn":
						dtEd = program.dtLineQnspec;
						name = "normal flux-specified lines";
						break;
					case "Q":
						dtEd = program.dtLineQspec;
						name = "discharge-specified lines";
						break;
					case "3rdType":
						dtEd = program.dtLine3rdType2;
						name = "head-dependent normal flux (3rd Type) lines";
						break;
					case "River":
						dtEd = program.dtLineRiver;
						name = "river lines";
						break;
					case "Drain":
						dtEd = program.dtLineDrain2;
						name = "drain lines";
						break;
					case "LeakyBarrier":
						dtEd = program.dtLineLeakyBarrier2;
						name = "leaky barrier lines";
						break;
                    case "InterDomain":
                        dtEd = program.dtLineHeter;
                        name = "inter-domain lines";
                        break;
                }
                // When the head-specified index runs past that table's rows, the pick is taken as
                // belonging to the external-gradient table, whose lines follow the head-specified
                // ones in the model, and its row is the index less the head-specified rows.
                if(dtEd.Rows.Count <= rowPick && name == "head-specified lines" && program.dtLineExternalHspecGradient.Rows.Count > 0) {
                    dtEd = program.dtLineExternalHspecGradient;
                    name = "head-specified external lines with gradient";
                    rowPick -= program.dtLineHspec.Rows.Count;
                }
                // The row is selected only if the index falls inside the chosen table.
                if(dtEd.Rows.Count > rowPick) {
                    SetDGVMode(true, dtEd, name);
                    dataGrid.SelectedIndex = rowPick;
                }
            }
		}

		/// <summary>
		/// event handler for Excel file conversion
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuExportToExcel_Click(object sender, RoutedEventArgs e) {
			Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.ApplicationClass();	// start an Excel application
			Microsoft.Office.Interop.Excel.Workbook worKbooK = excel.Workbooks.Add(Type.Missing);	// create worbook

			try {
				// make list of boundary conditions and control data
				List<DataTable> dataTables = new List<DataTable>(){
					program.dtSVASSurfaces, program.dtWellBasisPoints, program.dtAreaVarPoly, program.dtAreaVarDom, program.dtAreaUni,
					program.dtLineHeter, program.dtLine3rdType2, program.dtLineDrain2, program.dtLineLeakyBarrier2, program.dtLineRiver,
					program.dtLineQnspec, program.dtLineQspec, program.dtLineExternalHspecGradient, program.dtLineHspec, program.dtWellHspec,
					program.dtWellQspecMulti, program.dtWellQspec, program.dtUnconfinedInterfaceDomains,
					program.dtConfinedInterfaceDomains, program.dtConfinedUnconfinedDomains, program.dtTimeSteps, program.dtCheck,
					program.dtSolution, program.dtGeneral
				};
				// loop through list of tables
				foreach(DataTable dataTable in dataTables) {
					// Empty tables get no sheet.
					if(dataTable.Rows.Count > 0) {
						// Sheets.Add with no arguments inserts the new sheet before the active one, so
						// the sheets end up in the reverse of the list order.
						Microsoft.Office.Interop.Excel.Worksheet worKsheeT = (Microsoft.Office.Interop.Excel.Worksheet)(worKbooK.Sheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing));	// make an Excel sheet for this table
						worKsheeT.Name = dataTable.TableName;
						// write header
						for(int i = 1; i < dataTable.Columns.Count + 1; i++) {
							// Excel cells are 1-based. Row 1 holds the column names and data start at
							// row 2.
							worKsheeT.Cells[1, i] = dataTable.Columns[i - 1].ColumnName;	// boundary condition attributes with headings
						}
						// write data
						for(int i = 0; i < dataTable.Rows.Count; i++) {
							for(int j = 0; j < dataTable.Columns.Count; j++) { // do not display points, like Z, Z1, Z2
								if(dataTable.Columns[j].ColumnName == "Coordinates") {
									worKsheeT.Cells[i + 2, j + 1] = "";	// leave the cell empty
								} else if(dataTable.Rows[i].ItemArray[j].ToString().Length > 0) {
									// A leading "=" would make Excel read the cell as a formula, so it
									// is removed: "=K1*2" is written as "K1*2".
									if(dataTable.Rows[i].ItemArray[j].ToString().Substring(0, 1) == "=") {	// cannot assign a spreadsheet formula!
										worKsheeT.Cells[i + 2, j + 1] = dataTable.Rows[i].ItemArray[j].ToString().Substring(1);	// remove the "=" sign
									} else {	// normal, not a formula
										worKsheeT.Cells[i + 2, j + 1] = dataTable.Rows[i].ItemArray[j].ToString();
									}
								}
							}
						}
					}
				}

				// save
				worKbooK.SaveAs(program.FileModelRoot + "xlsx");	// must work - user would have been warned
				worKbooK.Close();
			} finally {
				// Quit closes the Excel instance started above, also when a step fails.
				excel.Quit();
			}
		}

		/// <summary>
		/// event handler to make the plot in the same window
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuMakePlotSame_Click(object sender, RoutedEventArgs e) {
			// A negative MaxSolveTimeStep in a transient model means no time step has been solved.
			if(!Model.It.Steady && Model.It.MaxSolveTimeStep < 0) {
				System.Windows.MessageBox.Show("No solution for even the first time step, so no plot can be made.", "No Solution", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			MakePlot(plottedLevel, false, false);	// same window
			// This flag must be set after the plot is made, or transient viewing will not update
			// the plot.
			plotReadyForTVI = true;	// no update if go to change mode without this being set to true
		}

		/// <summary>
		/// event handler to write pathlines captured
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuWritePathlinesCaptured_Click(object sender, RoutedEventArgs e) {
			program.WritePathlinesCapturedToRunLog();
		}

		/// <summary>
		/// event handler to save contour grid as Surfer Grid ASCII file
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuSaveContourGridDataSurfer_Click(object sender, RoutedEventArgs e) {
			// file location and name
			SaveFileDialog fileSetName = new SaveFileDialog();
			fileSetName.Filter = "surfer ascii grid (*.grd)|*.grd";
			fileSetName.FilterIndex = 1;
			fileSetName.Title = "Save Contour Grid Data As Surfer Grid ASCII File...";
			fileSetName.CheckFileExists = false;
			fileSetName.OverwritePrompt = true;
			bool? dialogResult = fileSetName.ShowDialog();
			if(dialogResult == true) {
				Grid contourGrid = new Grid(program.WindowCoords, program.NContourPoints, program.ContourSurface, plottedLevel, 0);
				StreamWriter writer = new StreamWriter(fileSetName.FileName);
				// Surfer ASCII grid layout: a "DSAA" tag, then nx ny, xmin xmax, ymin ymax, and
				// zmin zmax.
				writer.WriteLine("DSAA");
				writer.WriteLine(contourGrid.Nx.ToString(CultureInfo.InvariantCulture) + " " + contourGrid.Ny.ToString(CultureInfo.InvariantCulture));
				writer.WriteLine(contourGrid.Xmin.ToString(CultureInfo.InvariantCulture) + " " + contourGrid.Xmax.ToString(CultureInfo.InvariantCulture));
				writer.WriteLine(contourGrid.Ymin.ToString(CultureInfo.InvariantCulture) + " " + contourGrid.Ymax.ToString(CultureInfo.InvariantCulture));
				writer.WriteLine(contourGrid.MinValue.ToString(CultureInfo.InvariantCulture) + " " + contourGrid.MaxValue.ToString(CultureInfo.InvariantCulture));
				// Values are written one per line, with x varying fastest inside each y row,
				// starting at Ymin; a node with no value gets Surfer's blank, 1.70141e38.
				for(int j = 0; j < contourGrid.Ny; j++) {
					for(int i = 0; i < contourGrid.Nx; i++) {
						writer.WriteLine((double.IsNaN(contourGrid.RA[i, j]) ? 1.70141e38 : contourGrid.RA[i, j]).ToString(CultureInfo.InvariantCulture));
					}
				}
				writer.Close();
			}
		}

		/// <summary>
		/// event handler for analysis calibration well discharges
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuAnalysisCalibWellQ_Click(object sender, RoutedEventArgs e) {
			SetDGVMode(true, program.dtCalibrateWellQs, "calibration well discharges");
		}

		/// <summary>
		/// event handler for analysis calibration line boundary discharges
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuAnalysisCalibLineBoundQ_Click(object sender, RoutedEventArgs e) {
			SetDGVMode(true, program.dtCalibrateInternalLineQs, "calibration internal line boundary discharges");
		}

		/// <summary>
		/// event handler for csv discharges across external boundaries
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuWriteDischargesAcrossExternalBoundariesCsv_Click(object sender, RoutedEventArgs e) {
			Mouse.OverrideCursor = Cursors.Wait;
			// file location and name
			SaveFileDialog fileSetName = new SaveFileDialog();
			fileSetName.Filter = "comma-delimited (*.csv)|*.csv";
			fileSetName.FilterIndex = 1;
			fileSetName.Title = "Save external boundary discharges to csv file...";
			fileSetName.CheckFileExists = false;
			fileSetName.OverwritePrompt = true;
			// On cancel the wait cursor is reset before returning, so it is not left stuck.
			if(fileSetName.ShowDialog() == false) {
				Mouse.OverrideCursor = Cursors.Arrow;
				return;
			}

			// make the summary and discharges
			setLogView();
			program.RunLogAddLine(Model.It.DischargesAcrossExternalBoundaries("csv", fileSetName.FileName));
			Mouse.OverrideCursor = Cursors.Arrow;
		}

		/// <summary>
		/// event handler for log discharges across external boundaries
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuWriteDischargesAcrossExternalBoundariesLog_Click(object sender, RoutedEventArgs e) {
			Mouse.OverrideCursor = Cursors.Wait;
			// make the summary and discharges
			program.RunLogAddLine(Model.It.DischargesAcrossExternalBoundaries("log", null));
			setLogView();
			Mouse.OverrideCursor = Cursors.Arrow;
		}

		/// <summary>
		/// event handler to plot discharges across external boundaries
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuGraphDischargesAcrossExternalBoundaries_Click(object sender, RoutedEventArgs e)
		{
			// The chart needs time steps, so a steady model is rejected.
			if (Model.It.Steady)
			{
				System.Windows.MessageBox.Show(this, "Model is steady, not transient", "Error",
					MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			// count the external boundaries
			int extCount = 0;
			List<string> extNames = new List<string>();
			foreach (BCLinesinkHspec bc in Model.It.BCLH)
			{
				if (bc.External)
				{
					extCount++;
					extNames.Add(bc.Label);
				}
			}
			foreach (BCLineQnspec bc in Model.It.BCLQn)
			{
				if (bc.External)
				{
					extCount++;
					extNames.Add(bc.Label);
				}
			}
			foreach (BCLine3rdType bc in Model.It.BCL3rd)
			{
				if (bc.External)
				{
					extCount++;
					extNames.Add(bc.Label);
				}
			}
			// Only head-specified, normal-flux and 3rd-type lines can be external, so when none
			// are flagged there is nothing to list.
			if (extNames.Count == 0)
			{
				System.Windows.MessageBox.Show(this, "No external boundaries to display", "Error",
					MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			// dialog to select boundary
			string[] selection = new string[extNames.Count];
			for (int i = 0; i < extNames.Count; i++)
			{
				selection[i] = extNames[i];
			}
			WindowSelectFromList selectBC = new WindowSelectFromList("Select Boundary", "", selection, false, false);
			selectBC.ShowDialog();
			// DialogResult is false when the dialog is cancelled or closed.
			if (selectBC.DialogResult == false)	// cancelled
			{
				return;
			}
			string selectBCname = selectBC.listBoxSelect.SelectedItem.ToString();

			List<ChartSeries> cSeries = new List<ChartSeries>();
			ChartSeries XY = new ChartSeries(selectBC.listBoxSelect.SelectedItem.ToString());

			// pick the line element according to the user's item
			foreach (BCLinesinkHspec bc in Model.It.BCLH)
			{
				if (bc.Label == selectBCname)
				{
					// The point lies just off the first element's midpoint, stepped back along the
					// normal by one thousandth of its length. Its domain membership tells which
					// side of the line is inside.
					DoubleComplex CentImg = (bc.Linesink[0].Sp1.Z + bc.Linesink[0].Sp2.Z) / 2.0
						- bc.Linesink[0].N * bc.Linesink[0].L / 1000.0;	// image point
					bool InDomLevel = bc.Domain.Inside(CentImg.Real, CentImg.Imag, bc.Domain.Level);

					Spot[] InnerPts = bc.ExternalQBPolylinePts(bc.Linesink, InDomLevel);	// step back distance done there
					double[] dischAcrossEachStep = new double[Model.It.MaxSolveTimeStep + 1];
					// Each iteration writes only its own index, so the steps can run in parallel
					// without locking.
					Parallel.For(0, Model.It.MaxSolveTimeStep + 1, (j) =>
					{
						dischAcrossEachStep[j] = Model.It.QbetweenPolyline(InnerPts, j);
					}
					);

					// Two points per step draw a flat segment from the step's start time to its
					// end time. A step from 0 to 10 with Q = 5 gives (0,5) and (10,5). Times must
					// hold MaxSolveTimeStep + 2 entries.
					for (int n = 0; n < Model.It.MaxSolveTimeStep + 1; n++)
					{
						XY.XY.Add(new double[] { Model.It.Times[n], dischAcrossEachStep[n] });
						XY.XY.Add(new double[] { Model.It.Times[n + 1], dischAcrossEachStep[n] });
					}
					// The first boundary with a matching label is used, and the rest of this
					// collection is skipped.
					break;
				}
			}
			foreach (BCLineQnspec bc in Model.It.BCLQn)
			{
				if (bc.Label == selectBCname)
				{
					DoubleComplex CentImg = (bc.LineEl[0].Sp1.Z + bc.LineEl[0].Sp2.Z) / 2.0
						- bc.LineEl[0].N * bc.LineEl[0].L / 1000.0;	// image point
					bool InDomLevel = bc.Domain.Inside(CentImg.Real, CentImg.Imag, bc.Domain.Level);

					Spot[] InnerPts = bc.ExternalQBPolylinePts(bc.LineEl, InDomLevel);	// step back distance done there

					double[] dischAcrossEachStep = new double[Model.It.MaxSolveTimeStep + 1];
					Parallel.For(0, Model.It.MaxSolveTimeStep + 1, (j) =>
					{
						dischAcrossEachStep[j] = Model.It.QbetweenPolyline(InnerPts, j);
					}
					);

					for (int n = 0; n < Model.It.MaxSolveTimeStep + 1; n++)
					{
						XY.XY.Add(new double[] { Model.It.Times[n], dischAcrossEachStep[n] });
						XY.XY.Add(new double[] { Model.It.Times[n + 1], dischAcrossEachStep[n] });
					}
					break;
				}
			}
			foreach (BCLine3rdType bc in Model.It.BCL3rd)
			{
				if (bc.Label == selectBCname)
				{
					DoubleComplex CentImg = (bc.Linesink[0].Sp1.Z + bc.Linesink[0].Sp2.Z) / 2.0
						- bc.Linesink[0].N * bc.Linesink[0].L / 1000.0;	// image point
					bool InDomLevel = bc.Domain.Inside(CentImg.Real, CentImg.Imag, bc.Domain.Level);

					Spot[] InnerPts = bc.ExternalQBPolylinePts(bc.Linesink, InDomLevel);	// step back distance done there
					double[] dischAcrossEachStep = new double[Model.It.MaxSolveTimeStep + 1];
					Parallel.For(0, Model.It.MaxSolveTimeStep + 1, (j) =>
					{
						dischAcrossEachStep[j] = Model.It.QbetweenPolyline(InnerPts, j);
					}
					);

					for (int n = 0; n < Model.It.MaxSolveTimeStep + 1; n++)
					{
						XY.XY.Add(new double[] { Model.It.Times[n], dischAcrossEachStep[n] });
						XY.XY.Add(new double[] { Model.It.Times[n + 1], dischAcrossEachStep[n] });
					}
					break;
				}
			}
			cSeries.Add(XY);
			WindowChart winChart = new WindowChart(cSeries, new string[] { "Time", "Discharge" }, "Transient discharge at external boundary: " + selectBCname);
			if (winChart != null)
			{
				winChart.Show();
			}
		}
	}
}

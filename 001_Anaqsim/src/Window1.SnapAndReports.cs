/*
 * Window handlers for snapping, layer locking, vertex editing, boundary reports, transient well
 * graphs, river data import, solution save and load, and calibration output. Each handler reads or
 * changes shared state: the `program` object, the model singleton `Model.It`, and the active
 * VectorDraw document. Context menu handlers also use `rightClickPt` and `plottedLevel`. Report
 * handlers send the text returned by the model to the run log. The csv variants first ask for a
 * file name and return when the dialog is cancelled. River import checks the whole clipboard text
 * before it adds any table row.
 */
using CenterSpace.NMath.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace Anaqsim {
	/// <summary>
	/// Interaction logic for Window1.xaml
	/// </summary>
	public partial class Window1 : Window {

		/// <summary>
		/// The value is read in invariant culture, so a decimal point is always '.' whatever the
		/// user's locale. A valid value goes to both the program and the document's X and Y snap
		/// spacing, which keeps the snap grid square.
		/// </summary>
		private void menuSnapGridSpacing_Click_1(object sender, RoutedEventArgs e) {
			var inputWindow = new WindowTextInput(program.SnapGridSpacing.ToString(CultureInfo.InvariantCulture), "Edit the snap grid spacing below, then press OK.  Value must be at least 0.001.");
			// A cancelled dialog changes nothing.
			if (inputWindow.ShowDialog() != true)
				return;
			try {
				var spacing = Convert.ToDouble(inputWindow.TextBox1.Text, CultureInfo.InvariantCulture);
				// Values below the minimum are thrown so they reach the same message as unparsable
				// text. For example, "0.0005" is rejected and "0.5" becomes the new spacing.
				if (spacing < 0.001)
					throw new SystemException();
				program.SnapGridSpacing = spacing;
				vdScrollableControl1.BaseControl.ActiveDocument.SnapSpaceX = program.SnapGridSpacing;
				vdScrollableControl1.BaseControl.ActiveDocument.SnapSpaceY = program.SnapGridSpacing;
			}
			catch {
				MessageBox.Show(this, "Error in input of snap grid spacing. Must be a real number, at least 0.001.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			inputWindow.Close();
		}

		/// <summary>
		/// A checked item unlocks the three element-related layers, and an unchecked one locks
		/// them; in this code a locked layer is one whose figures can't be picked. A layer that
		/// doesn't exist in the document is skipped.
		/// </summary>
		private void menuSnapElements_Click(object sender, RoutedEventArgs e) {
			vdLayer lay;
			lay = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Elements");
			if (lay != null) lay.Lock = !menuSnapElements.IsChecked;
			lay = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim SVAS Polygons");
			if (lay != null) lay.Lock = !menuSnapElements.IsChecked;
			lay = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Area Pathline Polygons");
			if (lay != null) lay.Lock = !menuSnapElements.IsChecked;
			// The flag is set even if none of the layers were found, so it records the menu state
			// rather than the layers' state.
			LockElementLayer = !menuSnapElements.IsChecked;
		}

		/// <summary>
		/// Same pattern as element snapping, applied to the single basemap layer.
		/// </summary>
		private void menuSnapBaseMap_Click(object sender, RoutedEventArgs e) {
			vdLayer lay;
			lay = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Basemap");
			if (lay != null) lay.Lock = !menuSnapBaseMap.IsChecked;
			LockBasemapLayer = !menuSnapBaseMap.IsChecked;
		}

		/// <summary>
		/// Same pattern as element snapping, applied to the digitized data layer.
		/// </summary>
		private void menuSnapDigitized_Click(object sender, RoutedEventArgs e) {
			vdLayer lay;
			lay = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Digitized Data");
			if (lay != null) lay.Lock = !menuSnapDigitized.IsChecked;
			LockDigitizeLayer = !menuSnapDigitized.IsChecked;

		}

		/// <summary>
		/// The menu item's header text picks insert or delete, so it must match the strings tested
		/// in InsertDeleteVertex exactly.
		/// </summary>
		private void menuInsertDeleteVertex_Click(object sender, RoutedEventArgs e) {
			string header;
			header = ((MenuItem)sender).Header.ToString();
			InsertDeleteVertex(header, true);
		}

		/// <summary>
		/// Works on a Vertexes copy of the selected polyline's list and assigns it back at the end.
		/// Exactly one polyline must be in the last selection. A header that matches neither branch
		/// writes the list back unchanged.
		/// </summary>
		private void InsertDeleteVertex(string header, bool withInstructions) {
			vdDocument doc;
			doc = vdScrollableControl1.BaseControl.ActiveDocument;
			vdSelection sel;
			sel = doc.Selections.Last;
			if (sel == null || sel.Count != 1 || !(sel[0] is vdPolyline)) {
				MessageBox.Show(this, "Before inserting or deleting a vertex, you must first select one and only one line boundary. Try again.", "Error selecting line boundary", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			var lb = ((vdPolyline)sel[0]);
			Vertexes lbVertexes = new Vertexes(lb.VertexList);
			if (header == "Insert Vertex") {
				if (withInstructions && MessageBox.Show(this, "Select a point on the line boundary where you want to insert the new vertex.  The point must be on the line boundary (you can move it off to the side later).", "Select new vertex", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
					return;
				// Turn off selectablity of elements
				vdLayer lay;
				// The element layer is locked while the user picks, so the click lands on a point
				// rather than selecting another element.
				lay = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Elements");
				lay.Lock = true;

				gPoint newPoint;
				gPoint nearPoint;
				doc.ActionUtility.getUserPoint(out newPoint);
				if (newPoint != null) {
					// The pick is projected onto the polyline, and the segment holding that
					// projection is found with tolerance 1.0. The vertex goes in at index+1,
					// between the segment's two ends: a pick on segment 0 places it at position 1.
					// A cancelled pick (null) inserts nothing.
					nearPoint = lb.getClosestPointTo(newPoint);
					var ind = lb.SegmentIndexFromPoint(nearPoint, 1.0);
					lbVertexes.InsertAt(ind + 1, new Vertex(nearPoint));
				}
				// Turn back on selectablity of elements
				lay.Lock = false;
				// Unlocking the layer again means element snapping is on, so the menu check is set
				// to match.
				menuSnapElements.IsChecked = true;
			}
			else if (header == "Delete Vertex") {
				// At least three vertexes are needed so the line still has two after a deletion.
				if (lbVertexes.Count < 3) {
					MessageBox.Show(this, "You need a minimum of 3 vertexes in order to delete one.", "Not enough vertexes", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
				if (withInstructions && MessageBox.Show(this, "Select the vertex you want deleted.", "Select vertex to delete", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
					return;

				gPoint deletePoint;
				doc.ActionUtility.getUserPoint(out deletePoint);
				// A cancelled pick leaves the list as it was, and so does a point that matches no
				// vertex.
				if (deletePoint != null) {
					for (int i = 0; i < lbVertexes.Count; i++) {
						// Coordinates must match exactly, so the picked point has to land on the
						// vertex itself, in practice by snapping to it.
						// Only the first matching vertex is deleted, so of a point that stands
						// twice, as the shared start and end of a closed line, one copy stays.
						if (deletePoint.x == lbVertexes[i].x && deletePoint.y == lbVertexes[i].y) {
							lbVertexes.RemoveAt(i);
							break;
						}
					}
				}
			}
			// Assigning the edited list, then updating and invalidating, redraws the figure.
			// UpdateLineBoundaryCoordinates then passes the new vertexes on through its own code.
			lb.VertexList = lbVertexes;
			lb.Update();
			lb.Invalidate();
			UpdateLineBoundaryCoordinates(lb, lb.VertexList);
			return;
		}

		private void doc_ActionStart(object sender, string actionName, ref bool cancel) {
			// Disable mouse-mode selection rectangle (to avoid pick confusion), keeping
			// transform tools and 'select point' and 'polyline' mouse options.
			if (actionName == "BaseAction_ActionGetRectFromPointSelectDCS") {
				// Setting the ref flag stops the action from starting; every other action name
				// passes through untouched.
				cancel = true;
				return;
			}
		}

		/// <summary>
		/// The "log" variants pass no file name and only append the model's report text to the run
		/// log.
		/// </summary>
		private void menuWriteHSpecWellQLog_Click(object sender, RoutedEventArgs e) {
			setLogView();
			program.RunLogAddLine(Model.It.CheckHSpecWellQ("log", null));
		}

		/// <summary>
		/// The dialog comes before anything else, so a cancel leaves the view and the log as they
		/// were.
		/// </summary>
		private void menuWriteHSpecWellQCsv_Click(object sender, RoutedEventArgs e) {
			var dlg = new Microsoft.Win32.SaveFileDialog() { Filter = "comma-delimited (*.csv)|*.csv", FilterIndex = 1, Title = "Save Discharges from H spec wells to csv file...", CheckFileExists = false, OverwritePrompt = true };
			if (dlg.ShowDialog() == false)
				return;
			setLogView();
			program.RunLogAddLine(Model.It.CheckHSpecWellQ("csv", dlg.FileName));
		}

		private void menuWriteQSpecWellHLog_Click(object sender, RoutedEventArgs e) {
			setLogView();
			program.RunLogAddLine(Model.It.CheckQSpecWellH("log", null));
		}

		private void menuWriteQSpecWellHCsv_Click(object sender, RoutedEventArgs e) {
			setLogView();
			var dlg = new Microsoft.Win32.SaveFileDialog() { Filter = "comma-delimited (*.csv)|*.csv", FilterIndex = 1, Title = "Save Heads from Q spec Wells to csv file...", CheckFileExists = false, OverwritePrompt = true };
			if (dlg.ShowDialog() == false)
				return;
			setLogView();
			program.RunLogAddLine(Model.It.CheckQSpecWellH("csv", dlg.FileName));
		}

		private void menuWriteHSpecLinesinkQLog_Click(object sender, RoutedEventArgs e) {
			setLogView();
			program.RunLogAddLine(Model.It.CheckHSpecLinesinkQ("log", null));
		}

		private void menuWriteHSpecLinesinkQCsv_Click(object sender, RoutedEventArgs e) {
			setLogView();
			var dlg = new Microsoft.Win32.SaveFileDialog() { Filter = "comma-delimited (*.csv)|*.csv", FilterIndex = 1, Title = "Save Discharges from H specified Line Boundaries to csv file...", CheckFileExists = false, OverwritePrompt = true };
			if (dlg.ShowDialog() == false)
				return;
			setLogView();
			program.RunLogAddLine(Model.It.CheckHSpecLinesinkQ("csv", dlg.FileName));
		}

		/// <summary>
		/// The first argument is true for reports of individual river reaches; the grouped handlers
		/// below pass false, as their csv titles show.
		/// </summary>
		private void menuWriteRiverLinesinkQLog_Click(object sender, RoutedEventArgs e) {
			setLogView();
			program.RunLogAddLine(Model.It.CheckRiverLinesinkQ(true, "log", null));
		}
		private void menuWriteRiverLineGroupedsinkQLog_Click(object sender, RoutedEventArgs e) {
			setLogView();
			program.RunLogAddLine(Model.It.CheckRiverLinesinkQ(false, "log", null));
		}

		private void menuWriteRiverLinesinkQCsv_Click(object sender, RoutedEventArgs e) {
			var dlg = new Microsoft.Win32.SaveFileDialog() { Filter = "comma-delimited (*.csv)|*.csv", FilterIndex = 1, Title = "Save Individual River reach discharges to csv file...", CheckFileExists = false, OverwritePrompt = true };
			if (dlg.ShowDialog() == false)
				return;
			setLogView();
			program.RunLogAddLine(Model.It.CheckRiverLinesinkQ(true, "csv", dlg.FileName));
		}
		private void menuWriteRiverLineGroupedsinkQCsv_Click(object sender, RoutedEventArgs e) {
			setLogView();
			var dlg = new Microsoft.Win32.SaveFileDialog() { Filter = "comma-delimited (*.csv)|*.csv", FilterIndex = 1, Title = "Save Grouped River reach discharges to csv file...", CheckFileExists = false, OverwritePrompt = true };
			if (dlg.ShowDialog() == false)
				return;
			program.RunLogAddLine(Model.It.CheckRiverLinesinkQ(false, "csv", dlg.FileName));
		}


		/// <summary>
		/// Builds a step chart of discharge against time, with one series per level of the chosen
		/// well, named after that level's domain. It first needs at least one such well and a
		/// transient model.
		/// </summary>
		private void menuGraphTransientQSpecMultiWellQs_Click(object sender, RoutedEventArgs e) {
			if (Model.It.BCMWellQ.Count == 0) {
				MessageBox.Show(this, "No discharge-specified multi-level wells to display", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			if (Model.It.Steady) {
				MessageBox.Show(this, "Model is steady, not transient", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			var wellNames = new string[Model.It.BCMWellQ.Count];
			for (int i = 0; i < Model.It.BCMWellQ.Count; i++) {
				wellNames[i] = Model.It.BCMWellQ[i].Label;
			}
			WindowSelectFromList win;
			win = new WindowSelectFromList("Select Well", "", wellNames, false, false);
			win.ShowDialog();
			// The list was filled in BCMWellQ order, so the selected index addresses the same
			// well.
			if (win.DialogResult == false) return;
			var iWell = win.listBoxSelect.SelectedIndex;
			var dataChartSet = new List<ChartSeries>();
			for (int iLevel = 0; iLevel < Model.It.BCMWellQ[iWell].Well.Length; iLevel++) {
				ChartSeries series = new ChartSeries(Model.It.BCMWellQ[iWell].Well[iLevel].Domain.Label);
				// Each step adds two points with the same discharge, at the step's start and end
				// times, so the line is flat across each step. With Times 0, 1, 3 and Q(0)=5,
				// Q(1)=7, the points are (0,5), (1,5), (1,7), (3,7). Times therefore needs
				// MaxSolveTimeStep + 2 entries.
				for (int it = 0; it < Model.It.MaxSolveTimeStep + 1; it++) {
					series.XY.Add(new double[] { Model.It.Times[it], Model.It.BCMWellQ[iWell].Well[iLevel].Q(it) });
					series.XY.Add(new double[] { Model.It.Times[it + 1], Model.It.BCMWellQ[iWell].Well[iLevel].Q(it) });
				}
				dataChartSet.Add(series);
			}
			WindowChart winChart;
			winChart = new WindowChart(dataChartSet, new string[] { "Time", "Discharge" }, "Transient discharges at discharge-specified multi-domain well: " + win.listBoxSelect.SelectedItem.ToString());
			if (winChart != null) winChart.Show();
			return;
		}

		/// <summary>
		/// Parses tab-separated clipboard text. The first line holds label, domain, parameters per
		/// line and dries_up. Each later line holds x and y, optionally followed by conductance,
		/// resisting-layer base and stage. Each line carrying data ends one river reach and starts
		/// the next. Lines with only coordinates add interior points to the current reach.
		/// </summary>
		private void menuImportRiverData_Click(object sender, RoutedEventArgs e) {
			List<RiverData> data = new List<RiverData>();
			string[] s = Clipboard.GetText().Split(Constant.Newline, StringSplitOptions.RemoveEmptyEntries);

			int line = 0; int irow = 1;
			IEnumerable<string> domainNames;
			string label = "";
			string domain = "";
			bool domainFound = false;
			int parameters = 3;
			bool driesUp = false;
			string[] fields;
			string conductSMust0 = "";
			string sedbaseSMust0 = "";
			string stageS = "";
			string conductE = "";
			string sedbaseE = "";
			string stageE = "";
			string coords = "";
			string errorString = "";
			// Before each check, errorString is set to name the step being checked, so the message
			// describes the step that failed.
			try {
				foreach (string row in s) {
					fields = s[line].Split(Constant.Tab, StringSplitOptions.RemoveEmptyEntries);
					if (line == 0) {
						errorString = "error in first line of input: \n" + s[line] + "\nThe line should contain: 'label, domain, parameters_per_line (1 to 10), dries_up ('true' or 'false')'. Please correct and try again.";
						label = fields[0];
						domain = fields[1];
						domainNames = program.DomainNameList();
						// The domain must equal one of the program's domain names exactly,
						// including case.
						foreach (string dom in domainNames) {
							if (dom == domain) domainFound = true;
						}
						if (!domainFound) throw new Exception();
						parameters = Convert.ToInt32(fields[2]);
						// The parameter count must lie from 1 to 10; a count outside that range,
						// or missing fields, throws into the catch.
						if (parameters < 1 || parameters > 10) throw new Exception();
						driesUp = Convert.ToBoolean(fields[3]);
					}
					else {
						errorString = "error in x, y coordinates in this line of input: \n" + s[line] + "\nPlease correct and try again.";
						// These conversions discard their results and serve only to reject lines
						// whose coordinates aren't numbers.
						Convert.ToDouble(fields[0], CultureInfo.InvariantCulture);
						Convert.ToDouble(fields[1], CultureInfo.InvariantCulture);
						coords = coords + fields[0] + ", " + fields[1] + "\n";
						errorString = "Error in conductance, sed_base, or stage data in this line of input: \n" + s[line] + "\nPlease correct and try again.";
						// The first coordinate line must carry data, because it supplies the start
						// values of the first reach. A conductance that isn't positive is
						// rejected. A line that is too short throws when an index is out of range.
						if (line == 1) {
							conductSMust0 = fields[2];
							if (Convert.ToDouble(conductSMust0, CultureInfo.InvariantCulture) <= 0d)
								throw new Exception();
							sedbaseSMust0 = fields[3];
							Convert.ToDouble(sedbaseSMust0, CultureInfo.InvariantCulture);
							stageS = fields[4];
							CheckTransientReals(stageS);
						}
						else if (fields.Length > 2) {
							conductE = fields[2];
							if (Convert.ToDouble(conductE, CultureInfo.InvariantCulture) <= 0d)
								throw new Exception();
							sedbaseE = fields[3];
							Convert.ToDouble(sedbaseE, CultureInfo.InvariantCulture);
							stageE = fields[4];
							CheckTransientReals(stageE);
							// Reaches are labelled with the label, ":#" and a count starting at 1.
							// The reach gets the start values from earlier lines and the end
							// values from this line.
							data.Add(new RiverData(label + ":#" + irow.ToString(CultureInfo.InvariantCulture), domain, parameters, driesUp, stageS, stageE, conductSMust0, conductE, sedbaseSMust0, sedbaseE, coords));
							// The end values of the reach just added become the start values of
							// the next one. Its coordinates restart at this vertex, so
							// neighbouring reaches share it. For data lines A, B (coordinates
							// only), C and D, reach #1 runs A,B,C and reach #2 runs C,D.
							conductSMust0 = conductE;
							sedbaseSMust0 = sedbaseE;
							stageS = stageE;
							coords = fields[0] + ", " + fields[1] + "\n";
							irow++;
						}
						// The last line must carry data, otherwise its trailing coordinate-only
						// points would belong to no reach.
						if (line == s.Length - 1 && fields.Length < 5)
							throw new Exception();
					}
					line++;
				}
			}
			catch (Exception ex) {
				// The body shows errorString and the exception message goes into the caption.
				// Nothing has been added to the table at this point.
				MessageBox.Show(this, errorString, "Error loading river data. Exception text: " + ex.Message, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			// Rows are appended to the river table only after the whole text has parsed; existing
			// rows stay.
			foreach (RiverData d in data) {
				DataRow r = program.dtLineRiver.NewRow();
				r["Label"] = d.Label;
				r["Domain"] = d.Domain;
				r["Parameters_per_line"] = d.Parameters;
				r["Dries_up"] = d.DriesUp;
				r["Stage_start"] = d.StageS;
				r["Stage_end"] = d.StageE;
				r["Conductance_start"] = d.ConductS;
				r["Conductance_end"] = d.ConductE;
				r["Base_resisting_layer_start"] = d.SedbaseS;
				r["Base_resisting_layer_end"] = d.SedbaseE;
				r["Coordinates"] = d.Coords;
				program.dtLineRiver.Rows.Add(r);
			}
		}

		/// <summary>
		/// Replace works left to right without overlap: "a__b" becomes "a_b", but "a___b" becomes
		/// "a__b".
		/// </summary>
		public string HeaderSingleUnderscore(string doubleUnderscoreHeader) {
			return doubleUnderscoreHeader.Replace("__", "_");
		}

		/// <summary>
		/// Writes the contour grid of the level currently plotted; a cancelled dialog writes
		/// nothing.
		/// </summary>
		private void menuSaveContourGridDataAscii_Click(object sender, RoutedEventArgs e) {
			var dlg = new Microsoft.Win32.SaveFileDialog() { Filter = "comma-delimited (*.csv)|*.csv|tab-delimited (*.txt)|*.txt", FilterIndex = 1, Title = "Save Contour Grid Data As X,Y,Z ASCII File...", CheckFileExists = false, OverwritePrompt = true };
			if (dlg.ShowDialog() == true) {
				program.SaveContourGridDataAscii(dlg.FileName, plottedLevel);
			}
		}

		/// <summary>
		/// The flag is passed unchanged to the program's writer; a cancelled dialog returns first.
		/// </summary>
		private void SavePathlineDataAscii(bool justStartPoints) {
			var dlg = new Microsoft.Win32.SaveFileDialog() { Filter = "comma-delimited (*.csv)|*.csv|tab-delimited (*.txt)|*.txt", FilterIndex = 1, Title = "Save Pathline Data As X,Y,Z,time ASCII File...", CheckFileExists = false, OverwritePrompt = true };
			if (dlg.ShowDialog() == false)
				return;
			program.SavePathlineDataAscii(dlg.FileName, justStartPoints);
		}

		/// <summary>
		/// These handlers show the named table in the data grid, with the text as its description.
		/// </summary>
		private void menuModelConfinedUnconfinedDomains_Click(object sender, RoutedEventArgs e) {
			SetDGVMode(true, program.dtConfinedUnconfinedDomains, "confined and/or unconfined domains");
		}

		private void menuModelLineExternalHspecGradient_Click(object sender, RoutedEventArgs e) {
			SetDGVMode(true, program.dtLineExternalHspecGradient, "head-specified external lines with gradient");
		}

		private void menuModelWellBasisPoints_Click(object sender, RoutedEventArgs e) {
			SetDGVMode(true, program.dtWellBasisPoints, "basis point spacings near wells");
		}

		private void menu3rdType_Click(object sender, RoutedEventArgs e) {
			SetDGVMode(true, program.dtLine3rdType2, "head-dependent normal flux (3rd Type) lines");
		}

		/// <summary>
		/// Finds the domain under the right-clicked point at the plotted level. The Domains list is
		/// then scanned for that same object by reference. The object's interface kind picks which
		/// table to open, and the grid selects the row whose Label_unique equals the domain's
		/// label.
		/// </summary>
		private void cmenuEditDomain_Click(object sender, RoutedEventArgs e) {
			int ind = Model.It.InsideDomain(rightClickPt.x, rightClickPt.y, plottedLevel);
			if (ind < 0) {
				MessageBox.Show(this, "Could not find domain at the location selected.", "No Domain", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			Domain dom;
			dom = Model.It.GetDomain(ind);
			DataTable dt;
			bool foundL; foundL = false;
			for (int i = 0; i < Model.It.Domains.Count; i++) {
				if ((object)dom == (object)Model.It.Domains[i]) {
					string title;
					if (dom.IsConfinedInterface) {
						dt = program.dtConfinedInterfaceDomains;
						title = "confined interface domains";
					}
					else if (dom.IsUnconfinedInterface) {
						dt = program.dtUnconfinedInterfaceDomains;
						title = "unconfined interface domains";
					}
					else {
						dt = program.dtConfinedUnconfinedDomains;
						title = "confined and/or unconfined domains";
					}
					int j = 0;

					foreach (var item in dt.Rows) {
						// j counts the rows before the match, so it is the matching row's position
						// in table order.
						if (Convert.ToString(((DataRow)item).ItemArray[dt.Columns.IndexOf("Label_unique")]) == dom.Label) {
							foundL = true;
							break;
						}
						++j;
					}
					if (!foundL) {
						MessageBox.Show(this, "Error selecting domain at this location.  Edits may have been made to the domain table after the plot was made.  Make plot then try again.", "Domain Selection Error", MessageBoxButton.OK, MessageBoxImage.Error);
						continue;
					}
					SetDGVMode(true, dt, title);
					dataGrid.SelectedIndex = j;
				}
			}
		}

		private void cmenuHydrographXY_Click(object sender, RoutedEventArgs e) {
			// The clicked point is passed as a complex number, with x as the real part and y as
			// the imaginary part.
			DoubleComplex pt = new DoubleComplex(rightClickPt.x, rightClickPt.y);
			program.HydrographXY(pt);
		}

		private void cmenuCheckLineBoundary_Click(object sender, RoutedEventArgs e) {
			string type; int ind;
			int indSeg;
			// The boundary type, its index and the segment picked near the click go straight to
			// checkLineBC.
			pickLineBoundary(rightClickPt, out type, out ind, out indSeg);
			checkLineBC(type, ind, indSeg);
		}

		/// <summary>
		/// The context-menu versions pass false, which skips the instruction prompts that the main
		/// menu versions show.
		/// </summary>
		private void menuDigitizePoint_ContextMenu_Click(object sender, RoutedEventArgs e) {
			DigitizePoint(false);
		}

		private void menuDigitizePolyline_ContextMenu_Click(object sender, RoutedEventArgs e) {
			DigitizePolyline(false);
		}

		private void menuInsertDeleteVertex_ContextMenu_Click(object sender, RoutedEventArgs e) {
			string header;
			header = ((MenuItem)sender).Header.ToString();
			InsertDeleteVertex(header, false);
		}

		private void menuSetPlotWindowEntire_Click(object sender, RoutedEventArgs e) {
			double[] lim;
			lim = Model.It.Limits;
			// Joins the four model limits, in Limits order, into one comma-separated string.
			string str_left = lim[0].ToString(CultureInfo.InvariantCulture) + ", " + lim[1].ToString(CultureInfo.InvariantCulture) + ", " + lim[2].ToString(CultureInfo.InvariantCulture) + ", " + lim[3].ToString(CultureInfo.InvariantCulture);
			// ItemArray returns a copy, so the changed array must be assigned back for the first
			// cell of the first row to change.
			var prevContents = program.dtWhatToPlot.Rows[0].ItemArray;
			prevContents[0] = str_left;
			program.dtWhatToPlot.Rows[0].ItemArray = prevContents;
			return;
		}

		private void menuSaveSolution_Click(object sender, RoutedEventArgs e)
		{
			try {
				// The solution file name is the model root with "solu" appended; a root of
				// "case1." gives "case1.solu".
				if (MessageBox.Show(this, "Proceed with saving solution to file " + program.FileModelRoot + "solu?\n", "Save solution", MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.Cancel)
					return;
				Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
				program.SaveSolution(program.FileModelRoot + "solu");
				setLogView();
				Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
			}
			catch (Exception ex) {
				// The cursor is reset here too, so a failed write doesn't leave the wait cursor
				// showing.
				Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
				MessageBox.Show(this, "Error opening solution file or writing it. Exception text: " + ex.Message, "Error writing solution", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void menuLoadSolution_Click(object sender, RoutedEventArgs e) {
			try {
				if (MessageBox.Show(this, "Proceed with loading solution from file " + program.FileModelRoot + "solu?\n", "Load solution", MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.Cancel)
					return;
				Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
				program.LoadSolution(program.FileModelRoot + "solu");
				setLogView();
				// Solve-dependent menus are turned on only after a load that didn't throw.
				SolveMenuEnable(true);
				Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
			}
			catch (Exception ex) {
				Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
				MessageBox.Show(this, "An input file needs to be open and the saved solution file " + program.FileModelRoot + "solu must exist. Exception text: " + ex.Message, "Error loading solution from a file", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void cmenuCheckWellQandH_Click(object sender, RoutedEventArgs e) {
			DoubleComplex pt = new DoubleComplex(rightClickPt.x, rightClickPt.y);
			// Checks the well near the clicked point on the level currently plotted.
			program.CheckWellQandH(pt, plottedLevel);
			return;
		}

		private void menuCalibRunLogSelected_Click(object sender, RoutedEventArgs e) {
			// A false return from loading the calibration input stops the handler before any
			// output.
			if (!program.LoadCalibrationInput())
				return;
			setLogView();
			program.RunLogAddLine(Model.It.CalibrationText(true));
		}

		private void menuCalibGraphAll_Click(object sender, RoutedEventArgs e) {
			if (!program.LoadCalibrationInput()) return;
			// The first argument is false for all calibration targets; the handler for selected
			// targets passes true.
			Model.It.CalibrationPlot(false, program.fileModelInput, false);
		}

		private void menuCalibGraphSelected_Click(object sender, RoutedEventArgs e) {
			if (!program.LoadCalibrationInput()) return;
			Model.It.CalibrationPlot(true, program.fileModelInput, false);
		}

	}
}

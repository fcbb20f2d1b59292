/*
 * Menu and context-menu handlers on the main window for area sources/sinks, plotting,
 * vertical-leakage areas and shifting the model. Most handlers switch the shared data grid to one
 * of the program's tables through SetDGVMode, sometimes also selecting a row. Leakage areas are
 * read from the dtLeakagePolygonArea table, and three handlers use it: one writes them to the run
 * log or a csv file, one graphs them over every solved time step, and one draws coordinate-defined
 * polygons on the drawing control. The handlers share static window state: the right-click point
 * and the plotted level, strength index and period, plus the plotReadyForTVI flag that is set
 * after each plot.
 */
using CenterSpace.NMath.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace Anaqsim
{
	public partial class Window1 : Window
	{
		private void menuAnalysisCalibVelocity_Click(object sender, RoutedEventArgs e)
		{
			this.SetDGVMode(true, this.program.dtCalibrateVelocities, "calibration velocities");
		}

		/// <summary>
		/// Looks for what lies under the last right-click point, in a fixed order: uniform area
		/// sinks by domain first, then spatially-variable polygons, then spatially-variable
		/// domains. The first match opens its table. The position in the model collection is used
		/// as the grid row, so this relies on the collection order matching the table rows. If
		/// nothing matches, the grid mode is left unchanged.
		/// </summary>
		private void cmenuEditAreaSink_Click(object sender, RoutedEventArgs e)
		{
			int rowIndex = 0;
			foreach (BCASUniGiven areaSink in Model.It.BCASUgiv)
			{
				if (areaSink.Domain.Inside(Window1.rightClickPt.x, Window1.rightClickPt.y, areaSink.Domain.Level))
				{
					this.SetDGVMode(true, this.program.dtAreaUni, "uniform area source/sink, by domain");
					this.dataGrid.SelectedIndex = rowIndex;
					return;
				}
				rowIndex++;
			}
			// The point is wrapped in a Spot on the first domain only so it can be passed to the
			// polygon containment test.
			Spot spot = new Spot(Model.It.Domains[0], new DoubleComplex(Window1.rightClickPt.x, Window1.rightClickPt.y), false, false);
			// Walking backwards means the last-listed polygon that contains the point is chosen.
			// If its label matches no table row, the search goes on to earlier polygons.
			for (int i = Model.It.SvasPolygon.Count - 1; i >= 0; i--)
			{
				if (Model.It.SvasPolygon[i].InThisSVASPolygon(spot))
				{
					rowIndex = 0;
					foreach (DataRow row in this.program.dtAreaVarPoly.Rows)
					{
						if (Model.It.SvasPolygon[i].Label == Convert.ToString(row.ItemArray[this.program.dtAreaVarPoly.Columns.IndexOf("Label")]))
						{
							this.SetDGVMode(true, this.program.dtAreaVarPoly, "spatially-variable area source/sink, by polygon");
							this.dataGrid.SelectedIndex = rowIndex;
							return;
						}
						rowIndex++;
					}
				}
			}
			rowIndex = 0;
			foreach (SVASDomain svasDomain in Model.It.SvasDomain)
			{
				if (svasDomain.Domain.Inside(Window1.rightClickPt.x, Window1.rightClickPt.y, svasDomain.Domain.Level))
				{
					this.SetDGVMode(true, this.program.dtAreaVarDom, "spatially-variable area source/sink, by domain");
					this.dataGrid.SelectedIndex = rowIndex;
					break;
				}
				rowIndex++;
			}
		}

		private void menuMakePlotEntire_Click(object sender, RoutedEventArgs e)
		{
			// For a transient model, a MaxSolveTimeStep below zero means not even the first step
			// was solved.
			if (!Model.It.Steady && Model.It.MaxSolveTimeStep < 0)
			{
				MessageBox.Show("No solution for even the first time step, so no plot can be made.", "No Solution", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			bool? dialogResult = new WindowSetPlotLevelTime(Window1.plottedLevel, Window1.plottedStrengthIndex).ShowDialog(); 

			// Only an explicit false cancels; a null dialog result still goes on to plot.
			if (dialogResult == false)
			{
				return;
			}

			if (Model.It.Steady)
			{
				Window1.plottedPeriod = 0;
			}
			else
			{
				// A transient plot takes its stress period from the chosen time-step index; steady
				// models always use period 0.
				Window1.plottedPeriod = Model.It.PeriodFromTimeStep(Window1.plottedStrengthIndex);
			}
			this.MakePlot(Window1.plottedLevel, false, false);
			Window1.plotReadyForTVI = true;
		}

		private void menuAnalysisVerticalLeakagePolygon_Click(object sender, RoutedEventArgs e)
		{
			this.SetDGVMode(true, this.program.dtLeakagePolygonArea, "vertical leakage over domain or polygon areas");
		}

		/// <summary>
		/// Returns the polygon's area as text, or an empty string after an error message when there
		/// are fewer than 3 nonblank lines. Each line must hold exactly an x and a y value in
		/// invariant-culture format. For example, "0 0", "1 0", "1 1", "0 1" gives an area of 1.
		/// </summary>
		public string PolylinePolygonArea(string coords)
		{
			string[] parts;
			string[] lines = coords.Split(Constant.Newline, StringSplitOptions.RemoveEmptyEntries);
			if (lines.Length < 3)
			{
				MessageBox.Show("Polygon must have at least 3 vertexes to measure its area.", "Error measuring polygon area", MessageBoxButton.OK, MessageBoxImage.Hand);
				return "";
			}
			vdPolyline polyline = new vdPolyline();
			for (int i = 0; i < lines.Length; i++)
			{
				lines[i] = lines[i].Trim();
				parts = lines[i].Split(Constant.Delimiters, 2, StringSplitOptions.RemoveEmptyEntries);
				polyline.AppendVertex(new Vertex(Convert.ToDouble(parts[0], CultureInfo.InvariantCulture), Convert.ToDouble(parts[1], CultureInfo.InvariantCulture), 0.0));
			}
			// Abs discards any sign Area returns, so the vertex order does not affect the result.
			return Constant.SingleString(Math.Abs(polyline.Area()));
		}

		private void menuWriteLeakagePolygonAreasLog_Click(object sender, RoutedEventArgs e)
		{
			Mouse.OverrideCursor = Cursors.Wait;
			// A null file name is passed because log output goes to the run log rather than a
			// file.
			this.program.RunLogAddLine(Model.It.WriteLeakagePolygonAreas(this.program, "log", null));
			this.setLogView();
			Mouse.OverrideCursor = Cursors.Arrow;
		}

		private void menuWriteLeakagePolygonAreasCsv_Click(object sender, RoutedEventArgs e)
		{
			Mouse.OverrideCursor = Cursors.Wait;
			SaveFileDialog saveFileDialog = new SaveFileDialog{
				Filter = "comma-delimited (*.csv)|*.csv",
				FilterIndex = 1,
				Title = "Save vertical leakage to csv file...",
				CheckFileExists = false,
				OverwritePrompt = true
			};
			bool? dialogResult = saveFileDialog.ShowDialog();
			if (dialogResult == false)
			{
				// The wait cursor is reset before returning so a cancelled save does not leave it
				// showing.
				Mouse.OverrideCursor = Cursors.Arrow;
				return;
			}
			this.program.RunLogAddLine(Model.It.WriteLeakagePolygonAreas(this.program, "csv", saveFileDialog.FileName));
			this.setLogView();
			Mouse.OverrideCursor = Cursors.Arrow;
		}

		private void menuGraphLeakagePolygonAreas_Click(object sender, RoutedEventArgs e)
		{
			// Counts the rows to size the name array, stopping early with a message when there are
			// none.
			int count = 0;
			foreach (DataRow row in this.program.dtLeakagePolygonArea.Rows)
			{
				count++;
			}
			if (count == 0)
			{
				MessageBox.Show(this, "No leakage polygons to display", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			if (Model.It.Steady)
			{
				MessageBox.Show(this, "Model is steady, not transient", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			string[] areaNames = new string[count];
			int nameIndex = 0;
			foreach (DataRow row2 in this.program.dtLeakagePolygonArea.Rows)
			{
				string source = Convert.ToString(row2.ItemArray[this.program.dtLeakagePolygonArea.Columns.IndexOf("Polygon_Source")]);
				string domainName = Convert.ToString(row2.ItemArray[this.program.dtLeakagePolygonArea.Columns.IndexOf("Domain")]);
				// Rows whose source is a domain are listed by their domain name, and all other
				// rows by their label.
				if (source == "Domain")
				{
					areaNames[nameIndex] = domainName;
					nameIndex++;
					continue;
				}
				areaNames[nameIndex] = Convert.ToString(row2.ItemArray[this.program.dtLeakagePolygonArea.Columns.IndexOf("Label")]);
				nameIndex++;
			}
			WindowSelectFromList windowSelectFromList = new WindowSelectFromList("Select Leakage area", "", areaNames, false, false);
			windowSelectFromList.ShowDialog();
			bool? dialogResult = windowSelectFromList.DialogResult;
			if (dialogResult == false)
			{
				return;
			}
			List<ChartSeries> seriesList = new List<ChartSeries>();
			// Rows are levels 0 to MaximumLevel and columns are time steps 0 to MaxSolveTimeStep.
			// For example, MaximumLevel 2 and MaxSolveTimeStep 4 give a 3×5 array.
			double[,] leakage = new double[Model.It.MaximumLevel + 1, Model.It.MaxSolveTimeStep + 1];
			string coordinates = "";
			// The names were built in table-row order, so the list index selects the matching row
			// directly.
			DataRow dataRow = this.program.dtLeakagePolygonArea.Rows[windowSelectFromList.listBoxSelect.SelectedIndex];
			string polygonSource = Convert.ToString(dataRow.ItemArray[this.program.dtLeakagePolygonArea.Columns.IndexOf("Polygon_Source")]);
			string domain = Convert.ToString(dataRow.ItemArray[this.program.dtLeakagePolygonArea.Columns.IndexOf("Domain")]);
			if (polygonSource != "Domain")
			{
				coordinates = Convert.ToString(dataRow.ItemArray[this.program.dtLeakagePolygonArea.Columns.IndexOf("Coordinates")]);
			}
			for (int i = 0; i < Model.It.MaxSolveTimeStep + 1; i++)
			{
				// Recomputes leakage per level for each time step. Only the first
				// levelLeakage.Length levels are filled, and any others stay at zero.
				double[] levelLeakage = Model.It.VerticalLeakagePolygon(polygonSource, Convert.ToInt32(dataRow.ItemArray[this.program.dtLeakagePolygonArea.Columns.IndexOf("Points_Evaluated")]), domain, coordinates, i);
				for (int j = 0; j < levelLeakage.Length; j++)
				{
					leakage[j, i] = levelLeakage[j];
				}
			}
			for (int k = 0; k <= Model.It.MaximumLevel; k++)
			{
				ChartSeries chartSeries;
				// Level 0 is leakage into the top of the model, and level k is leakage through the
				// bottom of layer k.
				if (k == 0)
				{
					chartSeries = new ChartSeries(windowSelectFromList.listBoxSelect.SelectedItem.ToString() + ": Leakage into top of model");
				}
				else
				{
					chartSeries = new ChartSeries(windowSelectFromList.listBoxSelect.SelectedItem.ToString() + ": Leakage through bottom of layer " + k.ToString(CultureInfo.InvariantCulture));
				}
				for (int l = 0; l < Model.It.MaxSolveTimeStep + 1; l++)
				{
					// The times are offset by one from the step index, so step 0 is plotted at
					// Times[1].
					chartSeries.XY.Add(new double[]
					{
						Model.It.Times[l + 1],
						leakage[k, l]
					});
				}
				seriesList.Add(chartSeries);
			}
			WindowChart windowChart = new WindowChart(seriesList, new string[]
			{
				"Time",
				"Leakage"
			}, "Vertical Leakage for area: " + windowSelectFromList.listBoxSelect.SelectedItem.ToString());
			// Show, not ShowDialog, so the chart stays open without blocking the main window.
			windowChart.Show();
		}

		/// <summary>
		/// Adds a polyline for each table row whose source is "Coordinates". Rows defined by a
		/// domain are skipped.
		/// </summary>
		private void DrawLeakagePolygonAreas(vdScrollableControl.vdScrollableControl vdsc)
		{
			foreach (DataRow dataRow in this.program.dtLeakagePolygonArea.Rows)
			{
				if (Convert.ToString(dataRow.ItemArray[this.program.dtLeakagePolygonArea.Columns.IndexOf("Polygon_Source")]) == "Coordinates")
				{
					vdDocument activeDocument = vdsc.BaseControl.ActiveDocument;
					vdPolyline polyline = new vdPolyline();
					// The polyline is tied to the active document and given its defaults before
					// vertices are added, and its colour follows the layer.
					polyline.SetUnRegisterDocument(activeDocument);
					polyline.setDocumentDefaults();
					polyline.PenColor.ByLayer = true;
					polyline.ToolTip = "Vertical Leakage Polygon: " + Convert.ToString(dataRow.ItemArray[this.program.dtLeakagePolygonArea.Columns.IndexOf("Label")]);
					string[] lines = Convert.ToString(dataRow.ItemArray[this.program.dtLeakagePolygonArea.Columns.IndexOf("Coordinates")]).Split(Constant.Newline, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < lines.Length; i++)
					{
						lines[i] = lines[i].Trim();
						string[] parts = lines[i].Split(Constant.Delimiters, 2, StringSplitOptions.RemoveEmptyEntries);
						polyline.AppendVertex(new Vertex(Convert.ToDouble(parts[0], CultureInfo.InvariantCulture), Convert.ToDouble(parts[1], CultureInfo.InvariantCulture), 0.0));
					}
					// Added to the active layout's entities so it is drawn with the rest of the
					// plot.
					activeDocument.ActiveLayOut.Entities.AddItem(polyline);
				}
			}
		}

		private void menuModelShift_Click(object sender, RoutedEventArgs e)
		{
			WindowShift windowShift = new WindowShift();
			windowShift.Owner = this;
			// A cancelled or null dialog result leaves the model unchanged.
			if (!windowShift.ShowDialog().GetValueOrDefault())
			{
				return;
			}
			double x = windowShift.X;
			double y = windowShift.Y;
			this.program.ShiftModel(x, y);
			// After shifting, the input is reloaded and the plot window is reset to the full
			// extent. Elements are replotted only when a solution exists, meaning a steady model
			// or at least one solved transient step.
			this.program.LoadModelInput();
			this.menuSetPlotWindowEntire_Click(null, null);
			if (!Model.It.Steady && Model.It.MaxSolveTimeStep < 0)
			{
				return;
			}
			this.menuPlotElements_Click(null, null);
			Window1.plotReadyForTVI = true;
		}
	}
}

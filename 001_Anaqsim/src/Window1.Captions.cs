/*
 * Sets the visible text of the main window's menus, plot context menu, tabs, labels and coordinate
 * read-out tree after InitializeComponent has built the controls. Three groups of items are
 * captioned by position, pairing arrays with the item collections of cmenuPlot, menuMain and
 * menuMapPlot, so each array's order must match the order in which those items are declared. The
 * rest are named fields set one by one. The read-out tree gets composite format strings rather
 * than fixed text, so later code only has to set each item's Header to a value. The snap check
 * marks are seeded from the Lock*Layer fields, which must already hold their starting values when
 * this runs.
 */
using System.Windows.Controls;

namespace Anaqsim
{
    public partial class Window1
    {
        /// <summary>
        /// The captions of what InitializeComponent builds without them: menu items, tabs, labels
        /// and the read-out items (whose Header holds the value, shown after its caption). The
        /// snap items are check marks, set to match the layers' starting lock states.
        /// </summary>
        private void SetCaptions()
        {
            // Fourteen captions, matched by index to the first fourteen items of the plot context
            // menu. That menu must hold at least that many items, and each of them must be a
            // MenuItem, since a Separator among them would fail the cast. Any items after the
            // fourteenth keep the headers they were built with.
            string[] plotMenu = { "Edit Domain", "Edit Well", "Edit Line Boundary", "Edit Area Source/Sink", "Digitize Point", "Digitize Polyline",
                "Clear Digitized Data", "Insert Vertex", "Delete Vertex", "Set Plot Window to Current View", "Set Plot Window to Entire Model",
                "Check Well Q and H", "Check Line Boundary Condition", "Hydrograph at this Point" };
            // Resources here is the window's own resource dictionary (FrameworkElement.Resources),
            // not the Properties.Resources image class. The context menu is looked up by its key,
            // so renaming that key in the markup breaks this lookup.
            ItemCollection items = ((ContextMenu)Resources["cmenuPlot"]).Items;
            // Only Header changes; each item's click handler, name and other properties stay as
            // the markup set them.
            for (int i = 0; i < plotMenu.Length; i++) ((MenuItem)items[i]).Header = plotMenu[i];
            // The underscore before a letter makes it the menu's access key (Alt plus that
            // letter). The nine keys here, F, M, P, I, S, C, L, A and H, are all distinct: Make
            // Plot marks its l because P already belongs to Plot Input.
            string[] mainMenu = { "_File", "_Model Input", "_Plot Input", "Analysis _Input", "_Solve", "_Cancel Solve", "Make P_lot", "_Analysis", "_Help" };
            // Assigns by index into menuMain.Items, so its first nine items must be MenuItems in
            // this order, File first and Help last.
            for (int i = 0; i < mainMenu.Length; i++) ((MenuItem)menuMain.Items[i]).Header = mainMenu[i];
            // With no underscores, the plot view's four menus get no access keys; their order must
            // still match the items of menuMapPlot.
            string[] plotViewMenu = { "File", "Digitize", "Annotate", "Zoom" };
            for (int i = 0; i < plotViewMenu.Length; i++) ((MenuItem)menuMapPlot.Items[i]).Header = plotViewMenu[i];

            // From here on, items are captioned through their named fields, so their order and
            // position in the markup do not matter. The file extensions in these captions are only
            // text, and nothing here ties them to a dialog filter.
            menuSaveHeadLocations.Header = "Save Head Locations (.ihl)...";
            menuWriteTransientHeads.Header = "Write Initial Transient Heads (.hds)...";
            menuSaveSolution.Header = "Save Solution";
            menuLoadSolution.Header = "Load Solution";
            menuExportToExcel.Header = "Export Input to Excel";
            menuExit.Header = "Exit";

            menuModelGeneral.Header = "General";
            menuModelSolveSettings.Header = "Solve Settings";
            menuModelCheckSettings.Header = "Solution Check Settings";
            menuModelTimeSteps.Header = "Time Steps";
            menuModelConfinedUnconfinedDomains.Header = "Confined and/or Unconfined Domains";
            menuModelConfinedInterfaceDomains.Header = "Confined Interface Domains";
            menuModelUnconfinedInterfaceDomains.Header = "Unconfined Interface Domains";
            menuModelWellQspec.Header = "Discharge-Specified Wells";
            menuModelWellQspecMulti.Header = "Discharge-Specified Wells, Multi-Domain";
            menuModelWellHspec.Header = "Head-Specified Wells";
            menuModelLineHspec.Header = "Head-Specified Lines";
            menuModelLineQnspec.Header = "Normal Flux-Specified Lines";
            menu3rdType.Header = "Head-Dependent Normal Flux (3rd Type) Lines";
            menuModelLineQspec.Header = "Discharge-Specified Lines";
            menuModelLineRiver.Header = "River Lines";
            menuModelLineDrain.Header = "Drain Lines";
            menuModelLeakyBarrier.Header = "Leaky Barrier Lines";
            menuModelLineInterDom.Header = "Inter-Domain Lines";
            menuModelLineExternalHspecGradient.Header = "Head-Specified External Lines with Gradient";
            menuImportRiverData.Header = "Import River Data from Clipboard";
            menuModelASuni.Header = "Uniform Area Source/Sink, by Domain";
            menuModelASvarDom.Header = "Spatially-Variable Area Source/Sink, by Domain";
            menuModelASvarPoly.Header = "Spatially-Variable Area Source/Sink, by Polygon";
            menuModelWellBasisPoints.Header = "Basis Point Spacings near Wells";
            menuSVASSurfaces.Header = "Area Sink Top/Bottom Condition Surfaces";
            menuModelShift.Header = "Shift Model...";

            menuWhattoPlot.Header = "What to Plot";
            menuDigitizeWindow.Header = "Set Plot Window to Current View";
            menuSetPlotWindowEntire.Header = "Set Plot Window to Entire Model";
            menuContours.Header = "Contour Settings";
            menuPathlineSettings.Header = "Pathline Settings";
            menuVectorSettings.Header = "Vector Settings";
            menuPlotSetPathSingle.Header = "Single Pathlines";
            menuPlotSetPathLine.Header = "Line Pathlines";
            menuPlotSetPathArea.Header = "Area Pathlines";
            menuPlotSetPathCircle.Header = "Circle Pathlines";
            menuPlotSetPathWell.Header = "Well Pathlines";

            menuAnalysisHydrographPts.Header = "Hydrograph Points";
            menuAnalysisTransientLine.Header = "Transient Line Conditions";
            menuAnalysisCalibHead.Header = "Calibration Heads";
            menuAnalysisCalibHeadDiff.Header = "Calibration Head Differences";
            menuAnalysisCalibVelocity.Header = "Calibration Velocities";
            menuAnalysisCalibWellQ.Header = "Calibration Well Discharges";
            menuAnalysisCalibLineBoundQ.Header = "Calibration Internal Line Boundary Discharges";
            menuAnalysisVerticalLeakagePolygon.Header = "Vertical Leakage over Domain or Polygon Areas";

            menuMakePlotSame.Header = "Same Level and Time";
            menuMakePlotEntire.Header = "Choose Level and Time...";
            menuPlotElements.Header = "Elements Only...";
            menuPlotSVASSurface.Header = "Area Sink Condition Surface...";

            menuCheckBCatCP.Header = "Check Boundary Conditions at Control Points";
            // Analysis output items come in groups of run log, CSV and graph for each quantity.
            // Each is set by name, so an item added to the markup shows whatever header the markup
            // gives it unless a caption is added here too.
            menuWriteHSpecWellQLog.Header = "Head-Specified Well Discharges to Run Log";
            menuWriteHSpecWellQCSV.Header = "Head-Specified Well Discharges to CSV...";
            menuGraphTransientHSpecWellQ.Header = "Graph Head-Specified Well Discharge...";
            menuWriteQSpecWellHLog.Header = "Discharge-Specified Well Heads to Run Log";
            menuWriteQSpecWellHCSV.Header = "Discharge-Specified Well Heads to CSV...";
            menuGraphTransientQSpecWellH.Header = "Graph Discharge-Specified Well Head...";
            menuTransientQSpecMultiWellQsLog.Header = "Multi-Domain Well Discharges to Run Log";
            menuTransientQSpecMultiWellQsCSV.Header = "Multi-Domain Well Discharges to CSV...";
            menuGraphTransientQSpecMultiWellQs.Header = "Graph Multi-Domain Well Discharges...";
            menuWriteHSpecLinesinkQLog.Header = "Head-Specified Line Discharges to Run Log";
            menuWriteHSpecLinesinkQCSV.Header = "Head-Specified Line Discharges to CSV...";
            menuCheckHSpecLinesinkQ.Header = "Graph Head-Specified Line Discharge...";
            menuWriteRiverLinesinkQIndivLog.Header = "River Discharges by Reach to Run Log";
            menuWriteRiverLinesinkQIndivCSV.Header = "River Discharges by Reach to CSV...";
            menuCheckRiverLinesinkQ.Header = "Graph River Discharge...";
            menuWriteRiverLinesinkQGroupedLog.Header = "River Discharges Grouped to Run Log";
            menuWriteRiverLinesinkQCSVGroupedCSV.Header = "River Discharges Grouped to CSV...";
            menuCSVTransientHeadAlongLine.Header = "Transient Line Heads to CSV";
            menuCSVTransientDischargeTangentAlongLine.Header = "Transient Line Tangent Discharges to CSV";
            menuCSVTransientDischargeNormalAlongLine.Header = "Transient Line Normal Discharges to CSV";
            menuCSVTransientExtractionAlongLine.Header = "Transient Line Extractions to CSV";
            menuCSVTransientLeakageTopAlongLine.Header = "Transient Line Top Leakages to CSV";
            menuCSVTransientLeakageBottomAlongLine.Header = "Transient Line Bottom Leakages to CSV";
            menuCSVTransientStorageFluxAlongLine.Header = "Transient Line Storage Fluxes to CSV";
            menuGraphTransientHeadAlongLine.Header = "Graph Transient Line Heads";
            menuGraphTransientDischargeTangentAlongLine.Header = "Graph Transient Line Tangent Discharges";
            menuGraphTransientDischargeNormalAlongLine.Header = "Graph Transient Line Normal Discharges";
            menuGraphTransientExtractionAlongLine.Header = "Graph Transient Line Extractions";
            menuGraphTransientLeakageTopAlongLine.Header = "Graph Transient Line Top Leakages";
            menuGraphTransientLeakageBottomAlongLine.Header = "Graph Transient Line Bottom Leakages";
            menuGraphTransientStorageFluxAlongLine.Header = "Graph Transient Line Storage Fluxes";
            menuGraphAlongLine.Header = "Graph Conditions Along a Line...";
            menuSumDischargePolyline.Header = "Sum Discharge Across Clipboard Polyline";
            menuWriteDischargesAcrossExternalBoundariesLog.Header = "External Boundary Discharges to Run Log";
            menuWriteDischargesAcrossExternalBoundariesCsv.Header = "External Boundary Discharges to CSV...";
            menuGraphDischargesAcrossExternalBoundaries.Header = "Graph External Boundary Discharge...";
            menuWriteLeakagePolygonAreasLog.Header = "Vertical Leakage over Areas to Run Log";
            menuWriteLeakagePolygonAreasCsv.Header = "Vertical Leakage over Areas to CSV...";
            menuGraphLeakagePolygonAreas.Header = "Graph Vertical Leakage over an Area...";
            menuWritePathlinesCaptured.Header = "Captured Pathlines to Run Log";
            menuWriteHeadHydrographsLog.Header = "Head Hydrographs to Run Log";
            menuWriteHeadHydrographsCsv.Header = "Head Hydrographs to CSV...";
            menuHeadHydrographGraph.Header = "Graph Head Hydrographs";
            menuWriteDrawdownHydrographsLog.Header = "Drawdown Hydrographs to Run Log";
            menuWriteDrawdownHydrographsCsv.Header = "Drawdown Hydrographs to CSV...";
            menuDrawdownHydrographGraph.Header = "Graph Drawdown Hydrographs";
            menuCalibRunLog.Header = "Calibration Statistics to Run Log";
            menuCalibRunLogSelected.Header = "Calibration Statistics of Selected Targets to Run Log";
            menuCalibGraphAll.Header = "Graph Calibration";
            menuCalibGraphSelected.Header = "Graph Calibration of Selected Targets";

            menuLicenseInfo.Header = "License Information";
            menuLicenseKeyInfo.Header = "License Key Information...";
            menuActivateLicense.Header = "Activate License...";
            menuDeActivateLicense.Header = "De-activate License...";
            menuUserGuide.Header = "User Guide";
            // programName is read when this runs, so it must be assigned first. Were it null,
            // string concatenation would leave the caption as "About " with nothing after it.
            menuAboutAnAqSim.Header = "About " + programName;

            menuPlotFileOpen.Header = "Open Drawing...";
            menuPlotFileSave.Header = "Save Drawing";
            menuPlotFileSaveAs.Header = "Save Drawing As...";
            menuPlotFileClear.Header = "Clear Drawing";
            menuPlotFilePrint.Header = "Print...";
            menuSaveContourGridData.Header = "Save Contour Grid (.cgd)...";
            menuSaveContourGridDataAscii.Header = "Save Contour Grid as Text...";
            menuSaveContourGridDataSurfer.Header = "Save Contour Grid as Surfer Grid...";
            menuSavePathlineStartPointDataAscii.Header = "Save Pathline Start Points as Text...";
            menuSavePathlineDataAscii.Header = "Save Pathlines as Text...";
            menuPlotLayerManager.Header = "Layer Manager...";

            // Of the items below, only the four snap items are made checkable further down; Snap
            // Grid Spacing is left as the markup built it.
            menuDigitizePoint.Header = "Point";
            menuDigitizePolyline.Header = "Polyline";
            menuDigitizePolygon.Header = "Circle Polygon...";
            menuDigitizeEllipse.Header = "Ellipse Polygon...";
            menuDigitizeSurface.Header = "Surface Points";
            menuDigitizeClear.Header = "Clear Digitized Data";
            menuSnapElements.Header = "Snap to Elements";
            menuSnapBaseMap.Header = "Snap to Basemap";
            menuSnapDigitized.Header = "Snap to Digitized Data";
            menuSnapGrid.Header = "Snap to Grid";
            menuSnapGridSpacing.Header = "Snap Grid Spacing...";
            menuInsertVertex.Header = "Insert Vertex";
            menuDeleteVertex.Header = "Delete Vertex";
            // IsCheckable lets a click toggle IsChecked; without it, the check marks set below
            // would show but would not change on click.
            foreach (MenuItem snap in new[] { menuSnapElements, menuSnapBaseMap, menuSnapDigitized, menuSnapGrid }) snap.IsCheckable = true;
            // A check means snapping is on, which corresponds to the layer being unlocked, hence
            // the negations. The lock states are read once here, so later changes to the Lock
            // fields are not reflected by these lines, and Snap to Grid keeps the IsChecked value
            // the markup gave it.
            menuSnapElements.IsChecked = !LockElementLayer;
            menuSnapBaseMap.IsChecked = !LockBasemapLayer;
            menuSnapDigitized.IsChecked = !LockDigitizeLayer;

            menuPlotPolyline.Header = "Polyline";
            menuRectangle.Header = "Rectangle";
            menuCircle.Header = "Circle";
            menuEllipse.Header = "Ellipse";
            menuPlotText.Header = "Text";
            menuAnnotationClear.Header = "Clear Annotation";
            menuClipPlot.Header = "Crop Plot to Polygon";
            menuPlotUndoAnnotations.Header = "Undo";
            menuPlotRedoAnnotations.Header = "Redo";
            menuPlotTextStyle.Header = "Text Style...";
            menuPlotInfo.Header = "Plot Information";

            menuPlotZoomAll.Header = "Extents";
            menuPlotZoomWindow.Header = "Window";
            menuPlotZoomOut.Header = "Out";
            menuPlotZoomPrevious.Header = "Previous";

            // These context-menu items are looked up by field name like the others, unlike the
            // indexed cmenuPlot items above.
            cmenuPasteNewRows.Header = "Paste New Rows";
            cmenuCopySelectedRows.Header = "Copy Selected Rows";
            cmenuCopyAllRows.Header = "Copy All Rows";

            // Tab headers are plain text, with no access-key underscore.
            tabPlot.Header = "Plot";
            tabData.Header = "Data";
            tabLog.Header = "Run Log";
            // Labels show Content rather than Header, so their captions go there.
            labelDataGrid.Content = "Data";
            labelRunLog.Content = "Run Log";

            // Twenty-two composite format strings, one per read-out item in tvXYData order. WPF
            // substitutes the item's Header for {0}, so setting the fifth item's Header to 12.5
            // displays "Head: 12.5". A literal brace in a caption would have to be doubled, or
            // formatting fails.
            string[] readOut = { "x, y: {0}", "Level: {0}", "Period, step, time: {0}", "Domain: {0}", "Head: {0}", "Head above - head: {0}", "Head - head below: {0}",
                "Saturated thickness: {0}", "Average linear velocity: {0}", "Specific discharge: {0}", "Interface elevation: {0}", "Discharge: {0}",
                "Flow direction (degrees): {0}", "Top: {0}", "Bottom: {0}", "Modeled extraction: {0}", "Extraction from heads: {0}",
                "Leakage out of top: {0}", "Leakage out of bottom: {0}", "Flux into storage: {0}", "Leakage factor up: {0}", "Leakage factor down: {0}" };
            // Items are indexed and cast directly, so tvXYData must hold at least twenty-two
            // TreeViewItem containers rather than bound data items. Items past the twenty-second
            // keep any format they already had.
            for (int i = 0; i < readOut.Length; i++) ((TreeViewItem)tvXYData.Items[i]).HeaderStringFormat = readOut[i];
        }
    }
}

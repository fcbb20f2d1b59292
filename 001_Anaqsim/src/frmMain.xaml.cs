/*
 * Builds the main window's interface in code: a main menu docked at the top, above a tab control
 * with plot, data and run log tabs. InitializeComponent creates every control, stores references
 * in the internal fields for the rest of the partial class, and wires Click handlers through
 * AddMenuItem, which adds the item to its parent first and returns it. File Open, Save, Save As
 * and Close run through routed commands rather than Click handlers. The right-click menu for the
 * plot is kept only in the window's Resources under the key "cmenuPlot", so other code must look
 * it up by that key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Anaqsim
{
    public partial class Window1 : Window
    {
        #region Layout elements

        // main menu
        internal Menu menuMain;
        /// <summary>
        /// These four items get no Click handler; each is given an ApplicationCommands command, and
        /// the window's CommandBindings send it to menuOpen_Click, menuSave_Click, menuSaveAs_Click
        /// or menuClose_Click, so the commands' standard key gestures reach the same handlers.
        /// </summary>
        internal MenuItem menuOpen;
        internal MenuItem menuSave;
        internal MenuItem menuSaveAs;
        internal MenuItem menuClose;
        /// <summary>
        /// Unlike the four items above, the remaining File items are wired straight to Click
        /// handlers.
        /// </summary>
        internal MenuItem menuSaveHeadLocations;
        internal MenuItem menuWriteTransientHeads;
        internal MenuItem menuSaveSolution;
        internal MenuItem menuLoadSolution;
        internal MenuItem menuExportToExcel;
        internal MenuItem menuExit;

        // model input
        internal MenuItem menuModelInput;
        internal MenuItem menuModelGeneral;
        internal MenuItem menuModelSolveSettings;
        internal MenuItem menuModelCheckSettings;
        internal MenuItem menuModelTimeSteps;
        internal MenuItem menuModelConfinedUnconfinedDomains;
        internal MenuItem menuModelConfinedInterfaceDomains;
        internal MenuItem menuModelUnconfinedInterfaceDomains;
        internal MenuItem menuModelWellQspec;
        internal MenuItem menuModelWellQspecMulti;
        internal MenuItem menuModelWellHspec;
        internal MenuItem menuModelLineHspec;
        internal MenuItem menuModelLineQnspec;
        internal MenuItem menu3rdType;
        internal MenuItem menuModelLineQspec;
        internal MenuItem menuModelLineRiver;
        internal MenuItem menuModelLineDrain;
        /// <summary>
        /// This item is wired to menuModelLineLeakyBarrier_Click, a handler whose name differs from
        /// the field's.
        /// </summary>
        internal MenuItem menuModelLeakyBarrier;
        internal MenuItem menuModelLineInterDom;
        internal MenuItem menuModelLineExternalHspecGradient;
        internal MenuItem menuImportRiverData;
        internal MenuItem menuModelASuni;
        internal MenuItem menuModelASvarDom;
        internal MenuItem menuModelASvarPoly;
        internal MenuItem menuModelWellBasisPoints;
        internal MenuItem menuSVASSurfaces;
        internal MenuItem menuModelShift;

        // plot settings
        internal MenuItem menuPlotSettings;
        internal MenuItem menuWhattoPlot;
        /// <summary>
        /// The handlers for this item and the next are also attached to the plot context menu, so
        /// they run from either place.
        /// </summary>
        internal MenuItem menuDigitizeWindow;
        internal MenuItem menuSetPlotWindowEntire;
        internal MenuItem menuContours;
        internal MenuItem menuPathlineSettings;
        internal MenuItem menuVectorSettings;
        internal MenuItem menuPlotSetPathSingle;
        internal MenuItem menuPlotSetPathLine;
        internal MenuItem menuPlotSetPathArea;
        internal MenuItem menuPlotSetPathCircle;
        internal MenuItem menuPlotSetPathWell;

        // analysis settings
        internal MenuItem menuAnalysisSettings;
        internal MenuItem menuAnalysisHydrographPts;
        internal MenuItem menuAnalysisTransientLine;
        internal MenuItem menuAnalysisCalibHead;
        internal MenuItem menuAnalysisCalibHeadDiff;
        internal MenuItem menuAnalysisCalibVelocity;
        internal MenuItem menuAnalysisCalibWellQ;
        internal MenuItem menuAnalysisCalibLineBoundQ;
        internal MenuItem menuAnalysisVerticalLeakagePolygon;

        // solve and plot
        internal MenuItem menuSolve;
        /// <summary>
        /// menuSolve and menuCancelSolve sit directly on the menu bar with their own handlers,
        /// while the other top-level items are created with a null handler and only open submenus.
        /// </summary>
        internal MenuItem menuCancelSolve;
        internal MenuItem menuMakePlot;
        internal MenuItem menuMakePlotSame;
        internal MenuItem menuMakePlotEntire;
        internal MenuItem menuPlotElements;
        internal MenuItem menuPlotSVASSurface;

        // analysis
        internal MenuItem menuAnalysis;
        /// <summary>
        /// Wired to menuCheckBCs_Click; several fields below also map to handlers with different
        /// names, such as the grouped river items to menuWriteRiverLineGroupedsinkQLog_Click and
        /// its Csv counterpart.
        /// </summary>
        internal MenuItem menuCheckBCatCP;
        internal MenuItem menuWriteHSpecWellQLog;
        internal MenuItem menuWriteHSpecWellQCSV;
        internal MenuItem menuGraphTransientHSpecWellQ;
        internal MenuItem menuWriteQSpecWellHLog;
        internal MenuItem menuWriteQSpecWellHCSV;
        internal MenuItem menuGraphTransientQSpecWellH;
        internal MenuItem menuTransientQSpecMultiWellQsLog;
        internal MenuItem menuTransientQSpecMultiWellQsCSV;
        internal MenuItem menuGraphTransientQSpecMultiWellQs;
        internal MenuItem menuWriteHSpecLinesinkQLog;
        internal MenuItem menuWriteHSpecLinesinkQCSV;
        internal MenuItem menuCheckHSpecLinesinkQ;
        internal MenuItem menuWriteRiverLinesinkQIndivLog;
        internal MenuItem menuWriteRiverLinesinkQIndivCSV;
        internal MenuItem menuCheckRiverLinesinkQ;
        internal MenuItem menuWriteRiverLinesinkQGroupedLog;
        internal MenuItem menuWriteRiverLinesinkQCSVGroupedCSV;
        internal MenuItem menuCSVTransientHeadAlongLine;
        internal MenuItem menuCSVTransientDischargeTangentAlongLine;
        internal MenuItem menuCSVTransientDischargeNormalAlongLine;
        internal MenuItem menuCSVTransientExtractionAlongLine;
        internal MenuItem menuCSVTransientLeakageTopAlongLine;
        internal MenuItem menuCSVTransientLeakageBottomAlongLine;
        internal MenuItem menuCSVTransientStorageFluxAlongLine;
        internal MenuItem menuGraphTransientHeadAlongLine;
        internal MenuItem menuGraphTransientDischargeTangentAlongLine;
        internal MenuItem menuGraphTransientDischargeNormalAlongLine;
        internal MenuItem menuGraphTransientExtractionAlongLine;
        internal MenuItem menuGraphTransientLeakageTopAlongLine;
        internal MenuItem menuGraphTransientLeakageBottomAlongLine;
        internal MenuItem menuGraphTransientStorageFluxAlongLine;
        internal MenuItem menuGraphAlongLine;
        internal MenuItem menuSumDischargePolyline;
        internal MenuItem menuWriteDischargesAcrossExternalBoundariesLog;
        internal MenuItem menuWriteDischargesAcrossExternalBoundariesCsv;
        internal MenuItem menuGraphDischargesAcrossExternalBoundaries;
        internal MenuItem menuWriteLeakagePolygonAreasLog;
        internal MenuItem menuWriteLeakagePolygonAreasCsv;
        internal MenuItem menuGraphLeakagePolygonAreas;
        internal MenuItem menuWritePathlinesCaptured;
        internal MenuItem menuWriteHeadHydrographsLog;
        internal MenuItem menuWriteHeadHydrographsCsv;
        internal MenuItem menuHeadHydrographGraph;
        internal MenuItem menuWriteDrawdownHydrographsLog;
        internal MenuItem menuWriteDrawdownHydrographsCsv;
        internal MenuItem menuDrawdownHydrographGraph;
        internal MenuItem menuCalibRunLog;
        internal MenuItem menuCalibRunLogSelected;
        internal MenuItem menuCalibGraphAll;
        internal MenuItem menuCalibGraphSelected;

        // license and help
        internal MenuItem menuLicenseInfo;
        internal MenuItem menuLicenseKeyInfo;
        internal MenuItem menuActivateLicense;
        internal MenuItem menuDeActivateLicense;
        internal MenuItem menuUserGuide;
        internal MenuItem menuAboutAnAqSim;

        // tabs
        internal TabControl TabControl1;
        /// <summary>
        /// The content is a DockPanel holding the map menu at the top, tvXYData on the left and
        /// MainGrid in the space left over.
        /// </summary>
        internal TabItem tabPlot;

        // plot menu
        internal Menu menuMapPlot;
        internal MenuItem menuPlotFileOpen;
        internal MenuItem menuPlotFileSave;
        internal MenuItem menuPlotFileSaveAs;
        internal MenuItem menuPlotFileClear;
        internal MenuItem menuPlotFilePrint;
        internal MenuItem menuSaveContourGridData;
        internal MenuItem menuSaveContourGridDataAscii;
        internal MenuItem menuSaveContourGridDataSurfer;
        internal MenuItem menuSavePathlineStartPointDataAscii;
        internal MenuItem menuSavePathlineDataAscii;
        internal MenuItem menuPlotLayerManager;
        internal MenuItem menuDigitizePoint;
        internal MenuItem menuDigitizePolyline;
        internal MenuItem menuDigitizePolygon;
        internal MenuItem menuDigitizeEllipse;
        internal MenuItem menuDigitizeSurface;
        internal MenuItem menuDigitizeClear;
        internal MenuItem menuSnapElements;
        internal MenuItem menuSnapBaseMap;
        internal MenuItem menuSnapDigitized;
        /// <summary>
        /// This item and menuSnapGridSpacing use handlers whose names end in _Click_1.
        /// </summary>
        internal MenuItem menuSnapGrid;
        internal MenuItem menuSnapGridSpacing;
        /// <summary>
        /// Insert and delete share menuInsertDeleteVertex_Click, so that handler has to tell them
        /// apart by sender; the two matching plot context menu items likewise share one handler.
        /// </summary>
        internal MenuItem menuInsertVertex;
        internal MenuItem menuDeleteVertex;
        internal MenuItem menuPlotPolyline;
        internal MenuItem menuRectangle;
        internal MenuItem menuCircle;
        internal MenuItem menuEllipse;
        internal MenuItem menuPlotText;
        internal MenuItem menuAnnotationClear;
        internal MenuItem menuClipPlot;
        internal MenuItem menuPlotUndoAnnotations;
        internal MenuItem menuPlotRedoAnnotations;
        internal MenuItem menuPlotTextStyle;
        internal MenuItem menuPlotInfo;
        internal MenuItem menuPlotZoomAll;
        internal MenuItem menuPlotZoomWindow;
        internal MenuItem menuPlotZoomOut;
        internal MenuItem menuPlotZoomPrevious;

        // plot data tree
        internal TreeView tvXYData;
        /// <summary>
        /// Tree items are created empty, and their order in tvXYData follows the order of the
        /// AddTreeItem calls.
        /// </summary>
        internal TreeViewItem tviCoordinates;
        internal TreeViewItem tviLevel;
        internal TreeViewItem tviPeriodStepTime;
        internal TreeViewItem tviDomain;
        internal TreeViewItem tviHead;
        internal TreeViewItem tviHeadAboveMinusHead;
        internal TreeViewItem tviHeadMinusHeadBelow;
        internal TreeViewItem tviSaturatedThickness;
        internal TreeViewItem tviAveLinearVelocity;
        internal TreeViewItem tviSpecificDischarge;
        internal TreeViewItem tviInterfaceElevation;
        internal TreeViewItem tviDomainDischarge;
        internal TreeViewItem tviFlowDirection;
        internal TreeViewItem tviTopCondition;
        internal TreeViewItem tviBottomCondition;
        internal TreeViewItem tviModeledExtraction;
        internal TreeViewItem tviHeadsExtraction;
        internal TreeViewItem tviTopLeakage;
        internal TreeViewItem tviBottomLeakage;
        internal TreeViewItem tviFluxIntoStorage;
        internal TreeViewItem tviLeakageFactorUp;
        internal TreeViewItem tviLeakageFactorDown;

        /// <summary>
        /// Added to plotPanel last, so with DockPanel's default LastChildFill it takes all the
        /// space not used by the map menu and the tree.
        /// </summary>
        internal System.Windows.Controls.Grid MainGrid;

        // data tab
        internal TabItem tabData;
        internal Label labelDataGrid;
        /// <summary>
        /// Handles AutoGeneratingColumn, PreviewKeyDown and CellEditEnding, and fills the data tab
        /// below labelDataGrid because it is the panel's last child.
        /// </summary>
        internal DataGrid dataGrid;
        /// <summary>
        /// Attached as dataGrid's ContextMenu, with items for pasting new rows and copying selected
        /// or all rows.
        /// </summary>
        internal ContextMenu cmenuDataGrid;
        internal MenuItem cmenuPasteNewRows;
        internal MenuItem cmenuCopySelectedRows;
        internal MenuItem cmenuCopyAllRows;

        // run log tab
        internal TabItem tabLog;
        internal Label labelRunLog;
        /// <summary>
        /// Added last to its DockPanel, so it fills the run log tab below labelRunLog.
        /// </summary>
        internal TextBox textboxRunLog;

        #endregion

        #region Layout

        /// <summary>
        /// Builds the whole visual tree in a fixed order, because each DockPanel lets its last
        /// child fill the remaining space: TabControl1 follows menuMain, and MainGrid, dataGrid and
        /// textboxRunLog are each added after their docked siblings. Window_Closing is hooked
        /// first, and the plot context menu is filled and placed in Resources before any layout is
        /// built. The command bindings must stay on the window, so that menuOpen, menuSave,
        /// menuSaveAs and menuClose, which carry only a Command, find their handlers.
        /// </summary>
        private void InitializeComponent()
        {
            Closing += Window_Closing;

            // plot context menu
            ContextMenu cmenuPlot = new ContextMenu();
            AddMenuItem(cmenuPlot, cmenuEditDomain_Click);
            AddMenuItem(cmenuPlot, cmenuEditWell_Click);
            AddMenuItem(cmenuPlot, cmenuEditLineBoundary_Click);
            AddMenuItem(cmenuPlot, cmenuEditAreaSink_Click);
            AddMenuItem(cmenuPlot, menuDigitizePoint_ContextMenu_Click);
            AddMenuItem(cmenuPlot, menuDigitizePolyline_ContextMenu_Click);
            AddMenuItem(cmenuPlot, menuDigitizeClear_Click);
            AddMenuItem(cmenuPlot, menuInsertDeleteVertex_ContextMenu_Click);
            AddMenuItem(cmenuPlot, menuInsertDeleteVertex_ContextMenu_Click);
            AddMenuItem(cmenuPlot, menuDigitizeWindow_Click);
            AddMenuItem(cmenuPlot, menuSetPlotWindowEntire_Click);
            AddMenuItem(cmenuPlot, cmenuCheckWellQandH_Click);
            AddMenuItem(cmenuPlot, cmenuCheckLineBoundary_Click);
            AddMenuItem(cmenuPlot, cmenuHydrographXY_Click);
            Resources.Add("cmenuPlot", cmenuPlot);

            // file commands
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, menuSave_Click));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, menuSaveAs_Click));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, menuOpen_Click));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, menuClose_Click));

            DockPanel rootPanel = new DockPanel();
            Content = rootPanel;

            // main menu
            menuMain = new Menu();
            DockPanel.SetDock(menuMain, Dock.Top);
            rootPanel.Children.Add(menuMain);

            MenuItem menuFile = AddMenuItem(menuMain, null);
            menuOpen = AddMenuItem(menuFile, null);
            menuOpen.Command = ApplicationCommands.Open;
            menuSave = AddMenuItem(menuFile, null);
            menuSave.Command = ApplicationCommands.Save;
            menuSaveAs = AddMenuItem(menuFile, null);
            menuSaveAs.Command = ApplicationCommands.SaveAs;
            menuClose = AddMenuItem(menuFile, null);
            menuClose.Command = ApplicationCommands.Close;
            menuSaveHeadLocations = AddMenuItem(menuFile, menuSaveHeadLocations_Click);
            menuWriteTransientHeads = AddMenuItem(menuFile, menuWriteTransientHeads_Click);
            menuSaveSolution = AddMenuItem(menuFile, menuSaveSolution_Click);
            menuLoadSolution = AddMenuItem(menuFile, menuLoadSolution_Click);
            menuExportToExcel = AddMenuItem(menuFile, menuExportToExcel_Click);
            menuExit = AddMenuItem(menuFile, menuExit_Click);

            // model input
            menuModelInput = AddMenuItem(menuMain, null);
            menuModelGeneral = AddMenuItem(menuModelInput, menuModelGeneral_Click);
            menuModelSolveSettings = AddMenuItem(menuModelInput, menuModelSolveSettings_Click);
            menuModelCheckSettings = AddMenuItem(menuModelInput, menuModelCheckSettings_Click);
            menuModelTimeSteps = AddMenuItem(menuModelInput, menuModelTimeSteps_Click);
            menuModelConfinedUnconfinedDomains = AddMenuItem(menuModelInput, menuModelConfinedUnconfinedDomains_Click);
            menuModelConfinedInterfaceDomains = AddMenuItem(menuModelInput, menuModelConfinedInterfaceDomains_Click);
            menuModelUnconfinedInterfaceDomains = AddMenuItem(menuModelInput, menuModelUnconfinedInterfaceDomains_Click);
            menuModelWellQspec = AddMenuItem(menuModelInput, menuModelWellQspec_Click);
            menuModelWellQspecMulti = AddMenuItem(menuModelInput, menuModelWellQspecMulti_Click);
            menuModelWellHspec = AddMenuItem(menuModelInput, menuModelWellHspec_Click);
            menuModelLineHspec = AddMenuItem(menuModelInput, menuModelLineHspec_Click);
            menuModelLineQnspec = AddMenuItem(menuModelInput, menuModelLineQnspec_Click);
            menu3rdType = AddMenuItem(menuModelInput, menu3rdType_Click);
            menuModelLineQspec = AddMenuItem(menuModelInput, menuModelLineQspec_Click);
            menuModelLineRiver = AddMenuItem(menuModelInput, menuModelLineRiver_Click);
            menuModelLineDrain = AddMenuItem(menuModelInput, menuModelLineDrain_Click);
            menuModelLeakyBarrier = AddMenuItem(menuModelInput, menuModelLineLeakyBarrier_Click);
            menuModelLineInterDom = AddMenuItem(menuModelInput, menuModelLineInterDom_Click);
            menuModelLineExternalHspecGradient = AddMenuItem(menuModelInput, menuModelLineExternalHspecGradient_Click);
            menuImportRiverData = AddMenuItem(menuModelInput, menuImportRiverData_Click);
            menuModelASuni = AddMenuItem(menuModelInput, menuModelASuni_Click);
            menuModelASvarDom = AddMenuItem(menuModelInput, menuModelASvarDom_Click);
            menuModelASvarPoly = AddMenuItem(menuModelInput, menuModelASvarPoly_Click);
            menuModelWellBasisPoints = AddMenuItem(menuModelInput, menuModelWellBasisPoints_Click);
            menuSVASSurfaces = AddMenuItem(menuModelInput, menuSVASSurfaces_Click);
            menuModelShift = AddMenuItem(menuModelInput, menuModelShift_Click);

            // plot settings
            menuPlotSettings = AddMenuItem(menuMain, null);
            menuWhattoPlot = AddMenuItem(menuPlotSettings, menuWhattoPlot_Click);
            menuDigitizeWindow = AddMenuItem(menuPlotSettings, menuDigitizeWindow_Click);
            menuSetPlotWindowEntire = AddMenuItem(menuPlotSettings, menuSetPlotWindowEntire_Click);
            menuContours = AddMenuItem(menuPlotSettings, menuContours_Click);
            menuPathlineSettings = AddMenuItem(menuPlotSettings, menuPathlineSettings_Click);
            menuVectorSettings = AddMenuItem(menuPlotSettings, menuVectorSettings_Click);
            menuPlotSetPathSingle = AddMenuItem(menuPlotSettings, menuPlotSetPathSingle_Click);
            menuPlotSetPathLine = AddMenuItem(menuPlotSettings, menuPlotSetPathLine_Click);
            menuPlotSetPathArea = AddMenuItem(menuPlotSettings, menuPlotSetPathArea_Click);
            menuPlotSetPathCircle = AddMenuItem(menuPlotSettings, menuPlotSetPathCircle_Click);
            menuPlotSetPathWell = AddMenuItem(menuPlotSettings, menuPlotSetPathWell_Click);

            // analysis settings
            menuAnalysisSettings = AddMenuItem(menuMain, null);
            menuAnalysisHydrographPts = AddMenuItem(menuAnalysisSettings, menuAnalysisHydrographPts_Click);
            menuAnalysisTransientLine = AddMenuItem(menuAnalysisSettings, menuAnalysisTransientLine_Click);
            menuAnalysisCalibHead = AddMenuItem(menuAnalysisSettings, menuAnalysisCalibHead_Click);
            menuAnalysisCalibHeadDiff = AddMenuItem(menuAnalysisSettings, menuAnalysisCalibHeadDiff_Click);
            menuAnalysisCalibVelocity = AddMenuItem(menuAnalysisSettings, menuAnalysisCalibVelocity_Click);
            menuAnalysisCalibWellQ = AddMenuItem(menuAnalysisSettings, menuAnalysisCalibWellQ_Click);
            menuAnalysisCalibLineBoundQ = AddMenuItem(menuAnalysisSettings, menuAnalysisCalibLineBoundQ_Click);
            menuAnalysisVerticalLeakagePolygon = AddMenuItem(menuAnalysisSettings, menuAnalysisVerticalLeakagePolygon_Click);

            // solve
            menuSolve = AddMenuItem(menuMain, menuSolve_Click);
            menuCancelSolve = AddMenuItem(menuMain, menuCancelSolve_Click);

            // make plot
            menuMakePlot = AddMenuItem(menuMain, null);
            menuMakePlotSame = AddMenuItem(menuMakePlot, menuMakePlotSame_Click);
            menuMakePlotEntire = AddMenuItem(menuMakePlot, menuMakePlotEntire_Click);
            menuPlotElements = AddMenuItem(menuMakePlot, menuPlotElements_Click);
            menuPlotSVASSurface = AddMenuItem(menuMakePlot, menuPlotSVASSurface_Click);

            // analysis
            menuAnalysis = AddMenuItem(menuMain, null);
            menuCheckBCatCP = AddMenuItem(menuAnalysis, menuCheckBCs_Click);
            menuWriteHSpecWellQLog = AddMenuItem(menuAnalysis, menuWriteHSpecWellQLog_Click);
            menuWriteHSpecWellQCSV = AddMenuItem(menuAnalysis, menuWriteHSpecWellQCsv_Click);
            menuGraphTransientHSpecWellQ = AddMenuItem(menuAnalysis, menuGraphTransientHSpecWellQ_Click);
            menuWriteQSpecWellHLog = AddMenuItem(menuAnalysis, menuWriteQSpecWellHLog_Click);
            menuWriteQSpecWellHCSV = AddMenuItem(menuAnalysis, menuWriteQSpecWellHCsv_Click);
            menuGraphTransientQSpecWellH = AddMenuItem(menuAnalysis, menuGraphTransientQSpecWellH_Click);
            menuTransientQSpecMultiWellQsLog = AddMenuItem(menuAnalysis, menuTransientQSpecMultiWellQsLog_Click);
            menuTransientQSpecMultiWellQsCSV = AddMenuItem(menuAnalysis, menuTransientQSpecMultiWellQsCsv_Click);
            menuGraphTransientQSpecMultiWellQs = AddMenuItem(menuAnalysis, menuGraphTransientQSpecMultiWellQs_Click);
            menuWriteHSpecLinesinkQLog = AddMenuItem(menuAnalysis, menuWriteHSpecLinesinkQLog_Click);
            menuWriteHSpecLinesinkQCSV = AddMenuItem(menuAnalysis, menuWriteHSpecLinesinkQCsv_Click);
            menuCheckHSpecLinesinkQ = AddMenuItem(menuAnalysis, menuCheckHSpecLinesinkQ_Click);
            menuWriteRiverLinesinkQIndivLog = AddMenuItem(menuAnalysis, menuWriteRiverLinesinkQLog_Click);
            menuWriteRiverLinesinkQIndivCSV = AddMenuItem(menuAnalysis, menuWriteRiverLinesinkQCsv_Click);
            menuCheckRiverLinesinkQ = AddMenuItem(menuAnalysis, menuCheckRiverLinesinkQ_Click);
            menuWriteRiverLinesinkQGroupedLog = AddMenuItem(menuAnalysis, menuWriteRiverLineGroupedsinkQLog_Click);
            menuWriteRiverLinesinkQCSVGroupedCSV = AddMenuItem(menuAnalysis, menuWriteRiverLineGroupedsinkQCsv_Click);
            menuCSVTransientHeadAlongLine = AddMenuItem(menuAnalysis, menuCSVTransientHeadAlongLine_Click);
            menuCSVTransientDischargeTangentAlongLine = AddMenuItem(menuAnalysis, menuCSVTransientDischargeTangentAlongLine_Click);
            menuCSVTransientDischargeNormalAlongLine = AddMenuItem(menuAnalysis, menuCSVTransientDischargeNormalAlongLine_Click);
            menuCSVTransientExtractionAlongLine = AddMenuItem(menuAnalysis, menuCSVTransientExtractionAlongLine_Click);
            menuCSVTransientLeakageTopAlongLine = AddMenuItem(menuAnalysis, menuCSVTransientLeakageTopAlongLine_Click);
            menuCSVTransientLeakageBottomAlongLine = AddMenuItem(menuAnalysis, menuCSVTransientLeakageBottomAlongLine_Click);
            menuCSVTransientStorageFluxAlongLine = AddMenuItem(menuAnalysis, menuCSVTransientStorageFluxAlongLine_Click);
            menuGraphTransientHeadAlongLine = AddMenuItem(menuAnalysis, menuGraphTransientHeadAlongLine_Click);
            menuGraphTransientDischargeTangentAlongLine = AddMenuItem(menuAnalysis, menuGraphTransientDischargeTangentAlongLine_Click);
            menuGraphTransientDischargeNormalAlongLine = AddMenuItem(menuAnalysis, menuGraphTransientDischargeNormalAlongLine_Click);
            menuGraphTransientExtractionAlongLine = AddMenuItem(menuAnalysis, menuGraphTransientExtractionAlongLine_Click);
            menuGraphTransientLeakageTopAlongLine = AddMenuItem(menuAnalysis, menuGraphTransientLeakageTopAlongLine_Click);
            menuGraphTransientLeakageBottomAlongLine = AddMenuItem(menuAnalysis, menuGraphTransientLeakageBottomAlongLine_Click);
            menuGraphTransientStorageFluxAlongLine = AddMenuItem(menuAnalysis, menuGraphTransientStorageFluxAlongLine_Click);
            menuGraphAlongLine = AddMenuItem(menuAnalysis, menuGraphAlongLine_Click);
            menuSumDischargePolyline = AddMenuItem(menuAnalysis, menuSumDischargePolyline_Click);
            menuWriteDischargesAcrossExternalBoundariesLog = AddMenuItem(menuAnalysis, menuWriteDischargesAcrossExternalBoundariesLog_Click);
            menuWriteDischargesAcrossExternalBoundariesCsv = AddMenuItem(menuAnalysis, menuWriteDischargesAcrossExternalBoundariesCsv_Click);
            menuGraphDischargesAcrossExternalBoundaries = AddMenuItem(menuAnalysis, menuGraphDischargesAcrossExternalBoundaries_Click);
            menuWriteLeakagePolygonAreasLog = AddMenuItem(menuAnalysis, menuWriteLeakagePolygonAreasLog_Click);
            menuWriteLeakagePolygonAreasCsv = AddMenuItem(menuAnalysis, menuWriteLeakagePolygonAreasCsv_Click);
            menuGraphLeakagePolygonAreas = AddMenuItem(menuAnalysis, menuGraphLeakagePolygonAreas_Click);
            menuWritePathlinesCaptured = AddMenuItem(menuAnalysis, menuWritePathlinesCaptured_Click);
            menuWriteHeadHydrographsLog = AddMenuItem(menuAnalysis, menuWriteHeadHydrographsLog_Click);
            menuWriteHeadHydrographsCsv = AddMenuItem(menuAnalysis, menuWriteHeadHydrographsCsv_Click);
            menuHeadHydrographGraph = AddMenuItem(menuAnalysis, menuHeadHydrographGraph_Click);
            menuWriteDrawdownHydrographsLog = AddMenuItem(menuAnalysis, menuWriteDrawdownHydrographsLog_Click);
            menuWriteDrawdownHydrographsCsv = AddMenuItem(menuAnalysis, menuWriteDrawdownHydrographsCsv_Click);
            menuDrawdownHydrographGraph = AddMenuItem(menuAnalysis, menuDrawdownHydrographGraph_Click);
            menuCalibRunLog = AddMenuItem(menuAnalysis, menuCalibRunLog_Click);
            menuCalibRunLogSelected = AddMenuItem(menuAnalysis, menuCalibRunLogSelected_Click);
            menuCalibGraphAll = AddMenuItem(menuAnalysis, menuCalibGraphAll_Click);
            menuCalibGraphSelected = AddMenuItem(menuAnalysis, menuCalibGraphSelected_Click);

            // license and help
            MenuItem menuHelp = AddMenuItem(menuMain, null);
            menuLicenseInfo = AddMenuItem(menuHelp, menuLicenseInfo_Click);
            menuLicenseKeyInfo = AddMenuItem(menuHelp, menuLicenseKeyInfo_Click);
            menuActivateLicense = AddMenuItem(menuHelp, menuActivateLicense_Click);
            menuDeActivateLicense = AddMenuItem(menuHelp, menuDeActivateLicense_Click);
            menuUserGuide = AddMenuItem(menuHelp, menuUserGuide_Click);
            menuAboutAnAqSim = AddMenuItem(menuHelp, menuAboutAnAqSim_Click);

            // tabs
            TabControl1 = new TabControl();
            rootPanel.Children.Add(TabControl1);

            // plot tab
            tabPlot = new TabItem();
            TabControl1.Items.Add(tabPlot);
            DockPanel plotPanel = new DockPanel();
            tabPlot.Content = plotPanel;

            menuMapPlot = new Menu();
            DockPanel.SetDock(menuMapPlot, Dock.Top);
            plotPanel.Children.Add(menuMapPlot);

            MenuItem menuPlotFile = AddMenuItem(menuMapPlot, null);
            menuPlotFileOpen = AddMenuItem(menuPlotFile, menuPlotFileOpen_Click);
            menuPlotFileSave = AddMenuItem(menuPlotFile, menuPlotFileSave_Click);
            menuPlotFileSaveAs = AddMenuItem(menuPlotFile, menuPlotFileSaveAs_Click);
            menuPlotFileClear = AddMenuItem(menuPlotFile, menuPlotFileClear_Click);
            menuPlotFilePrint = AddMenuItem(menuPlotFile, menuPlotFilePrint_Click);
            menuSaveContourGridData = AddMenuItem(menuPlotFile, menuSaveContourGridData_Click);
            menuSaveContourGridDataAscii = AddMenuItem(menuPlotFile, menuSaveContourGridDataAscii_Click);
            menuSaveContourGridDataSurfer = AddMenuItem(menuPlotFile, menuSaveContourGridDataSurfer_Click);
            menuSavePathlineStartPointDataAscii = AddMenuItem(menuPlotFile, menuSavePathlineStartPointDataAscii_Click);
            menuSavePathlineDataAscii = AddMenuItem(menuPlotFile, menuSavePathlineDataAscii_Click);
            menuPlotLayerManager = AddMenuItem(menuPlotFile, menuPlotLayerManager_Click);

            MenuItem menuPlotDigitize = AddMenuItem(menuMapPlot, null);
            menuDigitizePoint = AddMenuItem(menuPlotDigitize, menuDigitizePoint_Click);
            menuDigitizePolyline = AddMenuItem(menuPlotDigitize, menuDigitizePolyline_Click);
            menuDigitizePolygon = AddMenuItem(menuPlotDigitize, menuDigitizePolygon_Click);
            menuDigitizeEllipse = AddMenuItem(menuPlotDigitize, menuDigitizeEllipse_Click);
            menuDigitizeSurface = AddMenuItem(menuPlotDigitize, menuDigitizeSurface_Click);
            menuDigitizeClear = AddMenuItem(menuPlotDigitize, menuDigitizeClear_Click);
            menuSnapElements = AddMenuItem(menuPlotDigitize, menuSnapElements_Click);
            menuSnapBaseMap = AddMenuItem(menuPlotDigitize, menuSnapBaseMap_Click);
            menuSnapDigitized = AddMenuItem(menuPlotDigitize, menuSnapDigitized_Click);
            menuSnapGrid = AddMenuItem(menuPlotDigitize, menuSnapGrid_Click_1);
            menuSnapGridSpacing = AddMenuItem(menuPlotDigitize, menuSnapGridSpacing_Click_1);
            menuInsertVertex = AddMenuItem(menuPlotDigitize, menuInsertDeleteVertex_Click);
            menuDeleteVertex = AddMenuItem(menuPlotDigitize, menuInsertDeleteVertex_Click);

            MenuItem menuPlotAnnotate = AddMenuItem(menuMapPlot, null);
            menuPlotPolyline = AddMenuItem(menuPlotAnnotate, menuPlotPolyline_Click);
            menuRectangle = AddMenuItem(menuPlotAnnotate, menuRectangle_Click);
            menuCircle = AddMenuItem(menuPlotAnnotate, menuCircle_Click);
            menuEllipse = AddMenuItem(menuPlotAnnotate, menuEllipse_Click);
            menuPlotText = AddMenuItem(menuPlotAnnotate, menuPlotText_Click);
            menuAnnotationClear = AddMenuItem(menuPlotAnnotate, menuAnnotationClear_Click);
            menuClipPlot = AddMenuItem(menuPlotAnnotate, menuClipPlot_Click);
            menuPlotUndoAnnotations = AddMenuItem(menuPlotAnnotate, menuPlotUndoAnnotations_Click);
            menuPlotRedoAnnotations = AddMenuItem(menuPlotAnnotate, menuPlotRedoAnnotations_Click);
            menuPlotTextStyle = AddMenuItem(menuPlotAnnotate, menuPlotTextStyle_Click);
            menuPlotInfo = AddMenuItem(menuPlotAnnotate, menuPlotInfo_Click);

            MenuItem menuPlotZoom = AddMenuItem(menuMapPlot, null);
            menuPlotZoomAll = AddMenuItem(menuPlotZoom, menuPlotZoomAll_Click);
            menuPlotZoomWindow = AddMenuItem(menuPlotZoom, menuPlotZoomWindow_Click);
            menuPlotZoomOut = AddMenuItem(menuPlotZoom, menuPlotZoomOut_Click);
            menuPlotZoomPrevious = AddMenuItem(menuPlotZoom, menuPlotZoomPrevious_Click);

            // plot data tree
            tvXYData = new TreeView();
            DockPanel.SetDock(tvXYData, Dock.Left);
            plotPanel.Children.Add(tvXYData);

            tviCoordinates = AddTreeItem(tvXYData);
            tviLevel = AddTreeItem(tvXYData);
            tviPeriodStepTime = AddTreeItem(tvXYData);
            tviDomain = AddTreeItem(tvXYData);
            tviHead = AddTreeItem(tvXYData);
            tviHeadAboveMinusHead = AddTreeItem(tvXYData);
            tviHeadMinusHeadBelow = AddTreeItem(tvXYData);
            tviSaturatedThickness = AddTreeItem(tvXYData);
            tviAveLinearVelocity = AddTreeItem(tvXYData);
            tviSpecificDischarge = AddTreeItem(tvXYData);
            tviInterfaceElevation = AddTreeItem(tvXYData);
            tviDomainDischarge = AddTreeItem(tvXYData);
            tviFlowDirection = AddTreeItem(tvXYData);
            tviTopCondition = AddTreeItem(tvXYData);
            tviBottomCondition = AddTreeItem(tvXYData);
            tviModeledExtraction = AddTreeItem(tvXYData);
            tviHeadsExtraction = AddTreeItem(tvXYData);
            tviTopLeakage = AddTreeItem(tvXYData);
            tviBottomLeakage = AddTreeItem(tvXYData);
            tviFluxIntoStorage = AddTreeItem(tvXYData);
            tviLeakageFactorUp = AddTreeItem(tvXYData);
            tviLeakageFactorDown = AddTreeItem(tvXYData);

            MainGrid = new System.Windows.Controls.Grid();
            plotPanel.Children.Add(MainGrid);

            // data tab
            tabData = new TabItem();
            TabControl1.Items.Add(tabData);
            DockPanel dataPanel = new DockPanel();
            tabData.Content = dataPanel;

            labelDataGrid = new Label();
            DockPanel.SetDock(labelDataGrid, Dock.Top);
            dataPanel.Children.Add(labelDataGrid);

            dataGrid = new DataGrid();
            dataGrid.AutoGeneratingColumn += dataGrid_AutoGeneratingColumn;
            dataGrid.PreviewKeyDown += dataGrid_PreviewKeyDown;
            dataGrid.CellEditEnding += dataGrid_CellEditEnding;
            dataPanel.Children.Add(dataGrid);

            cmenuDataGrid = new ContextMenu();
            cmenuPasteNewRows = AddMenuItem(cmenuDataGrid, cmenuPasteNewRows_Click);
            cmenuCopySelectedRows = AddMenuItem(cmenuDataGrid, cmenuCopySelectedRows_Click);
            cmenuCopyAllRows = AddMenuItem(cmenuDataGrid, cmenuCopyAllRows_Click);
            dataGrid.ContextMenu = cmenuDataGrid;

            // run log tab
            tabLog = new TabItem();
            TabControl1.Items.Add(tabLog);
            DockPanel logPanel = new DockPanel();
            tabLog.Content = logPanel;

            labelRunLog = new Label();
            DockPanel.SetDock(labelRunLog, Dock.Top);
            logPanel.Children.Add(labelRunLog);

            textboxRunLog = new TextBox();
            logPanel.Children.Add(textboxRunLog);
        }

        /// <summary>
        /// Creates a MenuItem, adds it to parent and returns it so the caller can keep it in a
        /// field or add children to it.
        /// </summary>
        private static MenuItem AddMenuItem(ItemsControl parent, RoutedEventHandler click)
        {
            MenuItem item = new MenuItem();
            // A null click handler is allowed and leaves the item with no Click handler, as for
            // submenu headers and command-bound items.
            if (click != null) item.Click += click;
            parent.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Creates an empty TreeViewItem and appends it to parent, so the calls' order sets the
        /// tree's display order.
        /// </summary>
        private static TreeViewItem AddTreeItem(ItemsControl parent)
        {
            TreeViewItem item = new TreeViewItem();
            parent.Items.Add(item);
            return item;
        }

        #endregion
    }
}

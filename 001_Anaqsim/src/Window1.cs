/*
 * Main window of the groundwater model program. It hosts a VectorDraw drawing control inside a
 * WinForms host in the WPF grid, creates the Program and License objects, and reads the command
 * line to choose an interactive or automated solve. After the window loads, mouse moves over the
 * drawing ask the shared Model.It for the domain, boundary conditions and, once a solution can be
 * plotted, the computed heads and fluxes at the cursor, and show them in tree-view items. File
 * menu handlers open, save and close model input through the Program, and closing resets the
 * shared plot state (plottedLevel, plottedStrengthIndex, plotReadyForTVI).
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using System.Runtime.ExceptionServices;
using System.Security;
using vdScrollableControl;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using System.Windows.Forms.DataVisualization.Charting;
using VectorDraw.Actions;
using Microsoft.Win32.SafeHandles;
using Anaqsim;
using System.Net.Http;
using Newtonsoft.Json;
using CenterSpace.NMath.Matrix;
using Path = System.IO.Path;

namespace Anaqsim
{
    public partial class Window1 : System.Windows.Window {
        /// <summary>
        /// Created in the constructor with this window passed in; the menu handlers read its input
        /// path, input dataset, output file and automated-run flag.
        /// </summary>
        public Program program;
        public License license;
        public VdConstImg Display { get; set; }
        public readonly string programName = "AnAqSim";
        public string windowTextInputReturnValue = "";
        private string plotinfo;

        /// <summary>
        /// Created in InitializeVectorDrawControl; its mouse and key events are wired only in
        /// MainWindow_Loaded, after the window has loaded.
        /// </summary>
        public vdScrollableControl.vdScrollableControl vdScrollableControl1;

        /// <summary>
        /// Cursor position in drawing coordinates, captured on each right mouse click just before
        /// the plot context menu opens.
        /// </summary>
        private static gPoint rightClickPt;
        private bool LockElementLayer = false;
        private bool LockDigitizeLayer = false;
        private bool LockBasemapLayer = true;
        /// <summary>
        /// The constructor shows the window itself, which is why App.Application_Startup only
        /// creates the object. The Loaded handler is attached before Show so that it runs when the
        /// window first loads.
        /// </summary>
        public Window1( string[] args) {
            InitializeComponent();
            SetCaptions();
            InitializeVectorDrawControl();
            program = new Program(true,this);
            license = new License();
            this.Title = programName;
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
            this.Show();
            setPlotView();

            // No arguments or one argument (the model file) gives an interactive session. Two
            // arguments open the model file and then set up output control from the second one;
            // only if that setup succeeds is the run marked automated and solved at once. With
            // more than two arguments nothing is opened, and AutomatedRun keeps whatever value
            // Program gave it.
            switch(args.Length) {
                case 0:
                    program.AutomatedRun = false;
                    return;
                case 1:
                    program.AutomatedRun = false;
                    program.OpenInputFile(args[0]);
                    return;
                case 2:
                    program.OpenInputFile(args[0]);
                    if (program.OutputControlSetup(args[1]))
                    {
                        program.AutomatedRun = true;
                        // The Solve menu handler is called directly with a placeholder sender, so
                        // the whole solve runs from inside the constructor.
                        menuSolve_Click(new object(), new RoutedEventArgs());
                    }
                    return;
                default:
                    return;
             }            
        }
        /// <summary>
        /// The WinForms control is wrapped in a WindowsFormsHost, which is the only way it can sit
        /// in the WPF MainGrid; DockStyle.Fill makes it fill the host.
        /// </summary>
        private void InitializeVectorDrawControl()
        {
            vdScrollableControl1 = new vdScrollableControl.vdScrollableControl();
            vdScrollableControl1.Dock = DockStyle.Fill;
            System.Windows.Forms.Integration.WindowsFormsHost host =
                new System.Windows.Forms.Integration.WindowsFormsHost();
            host.Child = vdScrollableControl1;
            MainGrid.Children.Add(host);
        }
        /// <summary>
        /// The output file is flushed and closed before the save prompt, and any error from that is
        /// ignored, so the file is closed even when the user then cancels the exit. Automated runs
        /// close without a prompt.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (program.outputfile != null)
            {
                try
                {
                    program.outputfile.Flush();
                    program.outputfile.Close();
                }
                catch { }
            }
            if (!program.AutomatedRun)
            {
                MessageBoxResult result = System.Windows.MessageBox.Show(this,
                            "Save your input before exiting?", "Exit",
                            MessageBoxButton.YesNoCancel,
                            MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel)
                {
                    // Setting Cancel keeps the window open.
                    e.Cancel = true;
                }
                else if (result == MessageBoxResult.Yes)
                {
                    // Saving goes through menuSave_Click, so an unsaved new model shows the Save
                    // As dialog. Dismissing that dialog does not stop the window from closing.
                    menuSave_Click(sender, new RoutedEventArgs());
                }
            }
        }
        /// <summary>
        /// Tries to open the file for exclusive read-write access. Any IOException gives true, and
        /// so does a file that does not exist, because FileNotFoundException derives from
        /// IOException. Other exceptions, such as a permission failure, are not caught here.
        /// </summary>
        protected virtual bool IsFileinUse(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return false;
        }
        /// <summary>
        /// Runs once the window is loaded: it hooks up mouse and key events, sets how the active
        /// document looks and behaves, and then starts a new drawing with newvdDoc.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            vdScrollableControl1.BaseControl.MouseMoveAfter += new VectorDraw.Professional.Control.MouseMoveAfterEventHandler(BaseControl_MouseMoveAfter);
            vdScrollableControl1.BaseControl.MouseDown += BaseControl_MouseDown;
            vdScrollableControl1.BaseControl.vdKeyDown += BaseControl_vdKeyDown;
            VectorDraw.Professional.vdObjects.vdDocument doc = this.vdScrollableControl1.BaseControl.ActiveDocument;
            #region Make Window1 appearance good
            doc.Palette.Background = System.Drawing.Color.White;
            doc.ShowUCSAxis = false;
            vdScrollableControl1.SetShowLayoutTab(false);
            doc.EnableAutoGripOn = true;
            // These document events route figure filtering, object modification and action start
            // through this window's handlers.
            doc.OnFilterFigure += Doc_OnFilterFigure;
            doc.OnBeforeModifyObject += Doc_OnBeforeModifyObject;
            doc.ActionStart += doc_ActionStart;
            doc.MouseWheelZoomScale = 1.05;
            #endregion Make Window1 appearance good
            this.newvdDoc();
        }
        /// <summary>
        /// Fills the status tree with values at the cursor on each mouse move. The domain under the
        /// cursor at plottedLevel sets the label, top and bottom conditions and leakage factors.
        /// The head, discharge and leakage values are computed only when plotReadyForTVI is set.
        /// </summary>
        private void BaseControl_MouseMoveAfter(System.Windows.Forms.MouseEventArgs e)
        {
            gPoint xy = vdScrollableControl1.BaseControl.ActiveDocument.CCS_CursorPos();
            double x = xy.x;
            double y = xy.y;
            tviCoordinates.Header = Constant.SingleString(x) + ", " + Constant.SingleString(y);
            // The level is formatted with the invariant culture so that it looks the same under
            // any regional settings.
            tviLevel.Header = plottedLevel.ToString(System.Globalization.CultureInfo.InvariantCulture);
            try
            {
                // A negative index means no domain contains (x, y) at this level, and the else
                // branch blanks every field.
                int didx = Model.It.InsideDomain(x, y, plottedLevel);
                if (didx >= 0)
                {
                    tviDomain.Header = Model.It.GetDomain(didx).Label;
                    int time;
                    if (Model.It.Steady)
                    {
                        tviPeriodStepTime.Header = "";
                        time = 0;
                    }
                    else
                    {
                        // The label list is read one past the strength index, so index 0 shows
                        // entry 1. A steady model uses time 0 and shows no period label.
                        tviPeriodStepTime.Header = Model.It.PeriodAndStepandTime[plottedStrengthIndex + 1];
                        time = plottedStrengthIndex;
                    }
                    Domain d = Model.It.GetDomain(didx);
                    Spot spot = new Spot(d, new CenterSpace.NMath.Core.DoubleComplex(
                        x, y), true, true);
                    // Element 0 is used as the top condition and element 1 as the bottom
                    // condition. Each one is either a specified flux or a head-dependent flux, and
                    // its value is evaluated at the spot's elevation for the current period.
                    TopBotCondition[] outcomes = Model.It.TopAndBottomCondition(spot);
                    int period = Model.It.PeriodFromTimeStep(time);
                    if (outcomes[0].SpecFlux)
                        tviTopCondition.Header = "Spec. flux: " + Constant.SingleString(
                            outcomes[0].SpecValue(spot.Z, period));
                    else
                        tviTopCondition.Header = "h-dep. flux head: " + Constant.SingleString(
                            outcomes[0].SpecValue(spot.Z, period));
                    if (outcomes[1].SpecFlux)
                        tviBottomCondition.Header = "Spec. flux: " + Constant.SingleString(
                            outcomes[1].SpecValue(spot.Z, period));
                    else
                        tviBottomCondition.Header = "h-dep. flux head: " + Constant.SingleString(
                            outcomes[1].SpecValue(spot.Z, period));
                    // Element 0 is the domain below and element 1 the domain above. A negative
                    // value means there is no domain on that side.
                    int[] idxs = Model.It.NextDomainsBelowAndAbove(x, y, plottedLevel);
                    if (idxs[0] < 0)
                    {
                        // With no domain below, a factor is shown only for a specified-head
                        // bottom: sqrt(AveTransmissivity × VertResistFactBot). For example, 100
                        // and 400 give sqrt(40000) = 200.
                        if (outcomes[1] != null && outcomes[1].SpecHead)
                        {
                            tviLeakageFactorDown.Header = Constant.SingleString(Math.Sqrt(
                                d.AveTransmissivity() * d.VertResistFactBot()));
                        }
                        else
                            tviLeakageFactorDown.Header = "";
                    }
                    else
                    {
                        // LeakageFactorTwo always gets the upper domain first: (d, dBelow) here
                        // and (dAbove, d) for the upward factor.
                        Domain dBelow = Model.It.GetDomain(idxs[0]);
                        tviLeakageFactorDown.Header = Constant.SingleString(
                            Domain.LeakageFactorTwo(d, dBelow));
                    }
                    if (idxs[1] < 0)
                    {
                        if (outcomes[0] != null && outcomes[0].SpecHead)
                        {
                            tviLeakageFactorUp.Header = Constant.SingleString(
                                Math.Sqrt(d.AveTransmissivity() * d.VertResistFactTop()));
                        }
                        else
                            tviLeakageFactorUp.Header = "";
                    }
                    else
                    {
                        Domain dAbove = Model.It.GetDomain(idxs[1]);
                        tviLeakageFactorUp.Header = Constant.SingleString(
                            Domain.LeakageFactorTwo(dAbove, d));
                    }
                    // plotReadyForTVI is cleared in fileCloseActions, so a closed model is never
                    // evaluated from mouse moves.
                    if (plotReadyForTVI)
                    {                        
                        // ContributionTotalOutput fills the spot's head and discharge values.
                        // Every field read below depends on it, so it must come first.
                        Model.It.ContributionTotalOutput(spot);
                        double sath = d.SatThickness(spot.Head);
                        // The angle of the complex discharge QxQy, in degrees between -180 and
                        // 180, measured counterclockwise from the x axis. For example, Qx = 0 and
                        // Qy = 5 give 90.
                        double Dir = CenterSpace.NMath.Core.NMathFunctions.Arg(spot.QxQy)
                            * 180.0 / Math.PI;
                        double ze = d.InterfaceElevation(spot.Head);
                        tviHead.Header = Constant.SingleString(spot.Head);
                        tviSaturatedThickness.Header = Constant.SingleString(sath);
                        tviSpecificDischarge.Header = Constant.SingleString(spot.qmagnitude);
                        tviAveLinearVelocity.Header = Constant.SingleString(spot.vmagnitude);
                        tviDomainDischarge.Header = Constant.SingleString(spot.Qmagnitude);
                        tviFlowDirection.Header = Constant.SingleString(Dir);
                        if (idxs[0] < 0)
                            tviHeadMinusHeadBelow.Header = "";
                        else
                        {

                            // The last constructor argument is false for the neighbour spots and
                            // true for the main spot. A positive difference means this domain's
                            // head is above the head below, for example 12.5 - 10 = 2.5.
                            Spot spotBelow = new Spot(Model.It.GetDomain(idxs[0]),
                                new CenterSpace.NMath.Core.DoubleComplex(x, y), true, false);
                            Model.It.ContributionTotalOutput(spotBelow);
                            double diff = spot.Head - spotBelow.Head;
                            tviHeadMinusHeadBelow.Header = Constant.SingleString(diff);
                        }
                        if (idxs[1] < 0)
                            tviHeadAboveMinusHead.Header = "";
                        else
                        {
                            Spot spotAbove = new Spot(Model.It.GetDomain(idxs[1]),
                                new CenterSpace.NMath.Core.DoubleComplex(x, y), true, false);
                            Model.It.ContributionTotalOutput(spotAbove);
                            double diff = spotAbove.Head - spot.Head;
                            tviHeadAboveMinusHead.Header = Constant.SingleString(diff);
                        }
                        tviModeledExtraction.Header = Constant.SingleString(Model.It.ExtractionOutput(spot));
                        // The condition comes down to a steady model or a transient time index
                        // above 0, so the first transient index shows this field blank.
                        if (spot.Domain.HasBCAsUniUnk && 
                            (Model.It.Steady || (!Model.It.Steady && plottedStrengthIndex > 0)))
                            tviHeadsExtraction.Header = Constant.SingleString(Model.It.Extraction2(spot, plottedStrengthIndex));
                        else
                            tviHeadsExtraction.Header = "";
                        double[] VertLeakage = Model.It.VerticalLeakage(spot, plottedStrengthIndex);
                        // These headers get raw doubles rather than SingleString text, so they are
                        // shown with default number formatting.
                        tviTopLeakage.Header = VertLeakage[0];
                        tviBottomLeakage.Header = VertLeakage[1];
                        tviFluxIntoStorage.Header = Model.It.FluxIntoStorage(spot, plottedStrengthIndex);
                        // Interface elevations above 1e99 are shown as a blank field.
                        if (ze > 1e99)
                            tviInterfaceElevation.Header = "";
                        else
                            tviInterfaceElevation.Header = Constant.SingleString(ze);
                    }
                    else
                    {
                        tviHead.Header = "";
                        tviSaturatedThickness.Header = "";
                        tviSpecificDischarge.Header = "";
                        tviAveLinearVelocity.Header = "";
                        tviDomainDischarge.Header = "";
                        tviFlowDirection.Header = "";
                        tviModeledExtraction.Header = "";
                        tviHeadsExtraction.Header = "";
                        tviHeadMinusHeadBelow.Header = "";
                        tviInterfaceElevation.Header = "";
                        tviPeriodStepTime.Header = "";
                    }

                }
                else
                {
                    tviDomain.Header = "";
                    tviHead.Header = "";
                    tviSaturatedThickness.Header = "";
                    tviSpecificDischarge.Header = "";
                    tviAveLinearVelocity.Header = "";
                    tviDomainDischarge.Header = "";
                    tviFlowDirection.Header = "";
                    tviTopCondition.Header = "";
                    tviBottomCondition.Header = "";
                    tviModeledExtraction.Header = "";
                    tviHeadsExtraction.Header = "";
                    tviHeadMinusHeadBelow.Header = "";
                    tviHeadAboveMinusHead.Header = "";
                    tviTopLeakage.Header = "";
                    tviBottomLeakage.Header = "";
                    tviFluxIntoStorage.Header = "";
                    tviLeakageFactorDown.Header = "";
                    tviLeakageFactorUp.Header = "";
                    tviInterfaceElevation.Header = "";
                    tviPeriodStepTime.Header = "";
                }
            }
            catch
            {
                tviHead.Header = "";
                tviSaturatedThickness.Header = "";
                tviSpecificDischarge.Header = "";
                tviAveLinearVelocity.Header = "";
                tviDomainDischarge.Header = "";
                tviFlowDirection.Header = "";
                tviModeledExtraction.Header = "";
                tviHeadsExtraction.Header = "";
                tviHeadMinusHeadBelow.Header = "";
                tviInterfaceElevation.Header = "";
                tviPeriodStepTime.Header = "";
            }
        }
        /// <summary>
        /// Enter posts an empty command string to the active document.
        /// </summary>
        private void BaseControl_vdKeyDown(System.Windows.Forms.KeyEventArgs e, ref bool cancel)
        {
            // Enter posts an empty command string to the active document.
            if (e.KeyCode == Keys.Enter)
            {
                vdScrollableControl1.BaseControl.ActiveDocument.PostCommandActionString(vdScrollableControl1.BaseControl, "");
            }
        }
        /// <summary>
        /// The context menu resource is looked up on every mouse down, but it opens, at the mouse
        /// position, only for the right button.
        /// </summary>
        private void BaseControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            System.Windows.Controls.ContextMenu contextMenu = (System.Windows.Controls.ContextMenu)FindResource("cmenuPlot");
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                    rightClickPt = vdScrollableControl1.BaseControl.ActiveDocument.CCS_CursorPos();
                    contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                    contextMenu.IsOpen = true;
            }
        }
        private void menuOpen_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "AnAqSim model files (*.anaq)|*.anaq",
                FilterIndex = 1,
                Title = "Open Existing Model File",
                CheckFileExists = true
            };

            System.Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                program.OpenInputFile(dlg.FileName);
            }
        }
        /// <summary>
        /// A model without a file path goes through Save As to get one.
        /// </summary>
        private void menuSave_Click(object sender, RoutedEventArgs e)
        {
            if (program.fileModelInput == null)
                menuSaveAs_Click(sender, e);
            else
                program.ModelInputSave(program.fileModelInput);
        }
        private void menuSaveAs_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "AnAqSim model files (*.anaq)|*.anaq",
                FilterIndex = 1,
                Title = "Save File As...",
                CheckFileExists = false,
                OverwritePrompt = true
            };

            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                // The path is stored before saving and the title updated after, so the title shows
                // the file that was just written.
                program.fileModelInput = dlg.FileName;
                program.ModelInputSave(program.fileModelInput);
                this.Title = this.programName + ": " + program.fileModelInput;
            }
        }
        /// <summary>
        /// Cancel stops here, Yes saves first (which can show Save As) and No closes without
        /// saving.
        /// </summary>
        private async void menuClose_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show(this,
                            "Save current model file before closing it?", "Close Model",
                            MessageBoxButton.YesNoCancel,
                            MessageBoxImage.Information);
            if (result == MessageBoxResult.Cancel)
            {
                return;
            }
            else if (result == MessageBoxResult.Yes)
            {
                menuSave_Click(sender, e);
            }
            // The path is logged before fileCloseActions sets it to null, so this line must stay
            // before the await.
            program.RunLogAddLine(program.fileModelInput + " closed\n");
            await fileCloseActions();
        }
        /// <summary>
        /// Resets the window to the no-model state. plotReadyForTVI is cleared first, so mouse
        /// moves stop evaluating the model while the input dataset is cleared and given its single
        /// rows again. The plot goes back to level 1 and strength index 0, the drawing layers are
        /// cleared, and the log view is shown.
        /// </summary>
        public async System.Threading.Tasks.Task fileCloseActions()
        {
            plotReadyForTVI = false;
            program.dsModelInput.Clear();
            program.ModelInputSetSingleRows();
            Title = programName;
            program.fileModelInput = null;
            menuOpen.IsEnabled = true;
            menuSaveSolution.IsEnabled = false;
            menuLoadSolution.IsEnabled = false;
            menuMakePlotSame.IsEnabled = false;
            menuMakePlotEntire.IsEnabled = false;
            plottedLevel = 1;
            plottedStrengthIndex = 0;
            await ClearAllLayers();
            setLogView();
        }
        private void menuSaveHeadLocations_Click(object sender, RoutedEventArgs e)
        {
            // Head locations can be saved only after the model has a file path, because the
            // default name is built from it.
            if (program.fileModelInput == null)
            {
                System.Windows.MessageBox.Show(this,
                    "Can't save head locations without an open file",
                    "No Heads to Save", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return;
            }
            // The default name drops the last five characters, which removes a ".anaq" extension:
            // "model.anaq" becomes "model".
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "Initial head locations binary files (*.ihl)|*.ihl",
                FileName = program.fileModelInput.Substring(0,program.fileModelInput.Length-5),
                FilterIndex = 1,
                Title = "Save Initial Head Locations File As...",
                CheckFileExists = false,
                OverwritePrompt = true
            };

            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                program.SaveHeadLocations(dlg.FileName);
                setLogView();
            }
        }
    
        /// <summary>
        /// Close raises Window_Closing, so exiting from the menu gets the same output-file flush
        /// and save prompt.
        /// </summary>
        private void menuExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}

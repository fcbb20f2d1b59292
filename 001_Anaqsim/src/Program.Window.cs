using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Numerics;
using CenterSpace.NMath.Core;

namespace Anaqsim
{
    /// <summary>The parts of Program that reach the main window: its run log, title, menus and charts, and the solve in the background.</summary>
    public partial class Program
    {
        /// <summary>The main window, kept untyped so that Program has no field of a WPF type.</summary>
        readonly object window;
        Window1 Window => (Window1)window;

        /// <summary>With withRunLog true the run log's text goes to the window's run-log box.</summary>
        public Program(bool withRunLog, Window1 w) : this()
        {
            window = w;
            if (withRunLog) LogSink = s => w.Dispatcher.Invoke(() =>
            {
                w.textboxRunLog.AppendText(s);
                w.textboxRunLog.ScrollToEnd();
            });
            BWorker.DoWork += (o, e) => e.Result = ((Model)e.Argument).Solve(s => BWorker.ReportProgress(0, s), () => BWorker.CancellationPending);
            BWorker.ProgressChanged += (o, e) => RunLogAddLine((string)e.UserState);
            BWorker.RunWorkerCompleted += SolveCompleted;
        }

        /// <summary>Reads an .anaq file into the tables and loads the model from it.</summary>
        public void OpenInputFile(string file)
        {
            try
            {
                InputTables.Read(dsModelInput, file);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Xml.XmlException || e is ArgumentException || e is FormatException)
            {
                RunLogAddLine("Error opening " + file + ": " + e.Message);
                return;
            }
            fileModelInput = file;
            Window.Title = Window.programName + ": " + file;
            Window.menuLoadSolution.IsEnabled = true;
            RunLogAddLine(file + " opened");
            LoadModelInput();
        }

        /// <summary>Loads the model from the tables and solves every step in the background; the menus come back when it ends, and an automated run then ends too.</summary>
        public void Solve()
        {
            RunLogAddLine("Solve started " + DateTime.Now);
            if (BWorker.IsBusy || !LoadModelToSolve())
            {
                Window.SolveMenuEnable(true);
                if (AutomatedRun) Window.Close();
                return;
            }
            BWorker.RunWorkerAsync(Model.It);
        }

        void SolveCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null) RunLogAddLine("Solve failed: " + e.Error.Message);
            else if ((bool)e.Result) RunLogAddLine("Solve complete " + DateTime.Now);
            else RunLogAddLine("Solve cancelled; " + (Model.It.MaxSolveTimeStep + 1) + " time step(s) solved");
            Window.SolveMenuEnable(true);
            if (!AutomatedRun) return;
            WriteRequestedReports();
            Window.Close();
        }

        /// <summary>Discharge across the polyline on a level, at the plotted time step, to the run log.</summary>
        public void SumDischargePolyline(DoubleComplex[] pts, int level)
        {
            Spot[] spots = SpotsOnLevel(pts, level);
            if (spots == null) return;
            RunLogAddLine("Discharge across the polyline (to the right of its direction) on level " + level + ": " + Constant.SingleString(Model.It.QbetweenPolyline(spots, Window1.plottedStrengthIndex)));
        }

        Spot[] SpotsOnLevel(IEnumerable<DoubleComplex> pts, int level)
        {
            var spots = new List<Spot>();
            foreach (DoubleComplex p in pts)
            {
                int d = Model.It.InsideDomain(p.Real, p.Imag, level);
                if (d < 0)
                {
                    RunLogAddLine("Point (" + Constant.SingleString(p.Real) + ", " + Constant.SingleString(p.Imag) + ") is in no domain of level " + level);
                    return null;
                }
                spots.Add(new Spot(Model.It.GetDomain(d), p, true, true));
            }
            return spots.ToArray();
        }

        /// <summary>Charts the head at the point on the plotted level through every solved step.</summary>
        public void HydrographXY(DoubleComplex pt)
        {
            Spot[] sp = SpotsOnLevel(new[] { pt }, Window1.plottedLevel);
            if (sp == null) return;
            var series = new ChartSeries("Head at " + Constant.SingleString(pt.Real) + ", " + Constant.SingleString(pt.Imag));
            for (int k = 0; k <= Model.It.MaxSolveTimeStep; k++)
            {
                Model.It.ContributionTotal(sp[0], k);
                series.XY.Add(new[] { Model.It.Times[k + 1], sp[0].Head });
            }
            new WindowChart(new List<ChartSeries> { series }, new[] { "Time", "Head" }, "Hydrograph on level " + Window1.plottedLevel);
        }

        /// <summary>Discharge and head of the well nearest the point on the level, at the plotted time step, to the run log.</summary>
        public void CheckWellQandH(DoubleComplex pt, int level)
        {
            var wells = Model.It.BCSWellQ.Select(w => (w.Label, w.Well)).Concat(Model.It.BCSWellH.Select(w => (w.Label, w.Well)))
                .Concat(Model.It.BCMWellQ.SelectMany(w => w.Well.Select(x => (w.Label, x)))).Where(w => w.Item2.Domain.Level == level).ToList();
            if (wells.Count == 0)
            {
                RunLogAddLine("No well on level " + level);
                return;
            }
            var z = new Complex(pt.Real, pt.Imag);
            var (label, well) = wells.OrderBy(w => (w.Item2.Spwell.C - z).Magnitude).First();
            int step = Window1.plottedStrengthIndex;
            RunLogAddLine("Well " + label + " in domain " + well.Domain.Label + ": discharge " + Constant.SingleString(well.Q(step)) + ", head at the well radius " + Constant.SingleString(well.AtRadius.Head(step)));
        }
    }
}

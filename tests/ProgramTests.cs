/*
 * Exercises the Program layer, which holds the input tables and builds the shared Model.It from
 * them. The tests cover saving and reading .anaq files, loading and rejecting input, and saving
 * and reloading solutions. They also cover automated runs driven by an output control file, and
 * shifting every coordinate. WithModel gives each test a fresh Program with a square domain of
 * side 100 on level 1, head 8 on its edge, one well and two time-step periods. Messages are caught
 * through LogSink.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Anaqsim;
using Xunit;

public class ProgramTests
{
    /// <summary>A program whose tables hold a small solvable model.</summary>
    static Program WithModel(string logTo = null)
    {
        var p = new Program();
        // A closed square from 0 to 100 in x and y, with the first corner repeated.
        double[] sq = { 0, 0, 100, 0, 100, 100, 0, 100, 0, 0 };
        // Two periods, which make the model transient: 3 units in 2 steps growing by 1.2, then 2
        // units in one step.
        p.dsModelInput.Domain("D", 10, 0, 5).Line("dtLineHspec", "D", "edge", sq, "External", true, "h_start", "8", "h_end", "8")
            .Add("dtWellQspec", "Label", "W", "Domain", "D", "X,Y", "40, 60", "Radius", "0.3", "Discharge", "20, 40")
            .Add("dtTimeSteps", "Period_length", "3", "Steps_in_period", 2, "Step_multiplier", "1.2")
            .Add("dtTimeSteps", "Period_length", "2", "Steps_in_period", 1, "Step_multiplier", "1");
        p.dtConfinedUnconfinedDomains.Rows[0]["Storativity"] = "Ss:1e-5";
        return p;
    }

    [Fact]
    public void AnaqFileGivesBackTheTablesAndItsRoot()
    {
        Program p = WithModel();
        p.fileModelInput = Path.Combine(Path.GetTempPath(), "roundtrip.anaq");
        p.ModelInputSave(p.fileModelInput);
        try
        {
            var q = new Program();
            // Read fills the empty tables of a new Program, so row counts and item arrays can be
            // compared table by table.
            InputTables.Read(q.dsModelInput, p.fileModelInput);
            foreach (DataTable t in p.dsModelInput.Tables)
            {
                DataTable u = q.dsModelInput.Tables[t.TableName];
                Assert.Equal(t.Rows.Count, u.Rows.Count);
                for (int i = 0; i < t.Rows.Count; i++) Assert.Equal(t.Rows[i].ItemArray, u.Rows[i].ItemArray);
            }
            // FileModelRoot is the file name without its 4-character extension:
            // ".../roundtrip.anaq" gives ".../roundtrip".
            Assert.Equal(p.fileModelInput.Substring(0, p.fileModelInput.Length - 4), p.FileModelRoot);
        }
        finally
        {
            File.Delete(p.fileModelInput);
        }
    }

    [Fact]
    public void AFileThatCantBeReadLeavesTheOpenModel()
    {
        Program p = WithModel();
        string file = Path.GetTempFileName();
        try
        {
            File.WriteAllText(file, "not a model");
            // Text that isn't XML fails in the XML reader.
            Assert.Throws<System.Xml.XmlException>(() => InputTables.Read(p.dsModelInput, file));
            File.WriteAllText(file, "<AnAqSimModel><dtHydrographs><Label>H</Label><Level>one</Level></dtHydrographs></AnAqSimModel>");
            // Well-formed XML with a Level of "one" fails when the value is converted to a number.
            Assert.Throws<FormatException>(() => InputTables.Read(p.dsModelInput, file));
            // The failed read leaves no hydrograph row behind, and the tables still load as a
            // model with its one well.
            Assert.Empty(p.dtHydrographs.Rows);
            Assert.True(p.LoadModelInput());
            Assert.Single(Model.It.BCSWellQ);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void CalibrationRowsReadAsMakePlotReadsThem()
    {
        Program p = WithModel();
        p.dsModelInput.Add("dtCalibrateHeads", "Label", "A", "Level", 1, "X,Y", "20, 50", "Observed_Head", "9.5");
        // A new calibration row has Show set to false by default.
        Assert.Equal(false, p.dtCalibrateHeads.Rows[0]["Show"]);
        string log = "";
        p.LogSink = s => log += s;
        Assert.True(p.LoadModelInput());
        // The row has no Time, so calibration input fails even though the model input loads. The
        // message names the table, the label and the empty value, and ends in a newline.
        Assert.False(p.LoadCalibrationInput());
        Assert.Equal("Input error: dtCalibrateHeads 'A': Time '' is not a number\n", log);
    }

    [Fact]
    public void SavedSolutionLoadsBackIntoTheSameInputOnly()
    {
        Program p = WithModel();
        Assert.True(p.LoadModelInput());
        // Model.It is the model that LoadModelInput just built.
        Model solved = Model.It;
        Assert.True(solved.Solve(null, null));
        string file = Path.GetTempFileName();
        try
        {
            solved.SaveSolution(file);
            Model loaded = Model.FromTables(p.dsModelInput);
            loaded.LoadSolution(file);
            Assert.Equal(solved.MaxSolveTimeStep, loaded.MaxSolveTimeStep);
            // Heads at (70, 20) on level 1 match at every solved step, to 12 digits.
            for (int k = 0; k <= solved.MaxSolveTimeStep; k++) Assert.Equal(solved.At(70, 20, 1, k).Head, loaded.At(70, 20, 1, k).Head, 12);
            p.dtWellQspec.Rows.Clear();
            // With the well row gone the tables no longer match the saved solution, and loading it
            // throws InvalidDataException.
            Assert.Throws<InvalidDataException>(() => Model.FromTables(p.dsModelInput).LoadSolution(file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void InputErrorsComeBackAsRunLogMessages()
    {
        Program p = WithModel();
        string log = "";
        p.LogSink = s => log += s;
        Model before = Model.It;
        // An unknown domain fails the input load. Model.It stays the same object it was before the
        // call.
        p.dtWellQspec.Rows[0]["Domain"] = "E";
        Assert.False(p.LoadModelInput());
        Assert.Same(before, Model.It);
        Assert.Equal("Input error: dtWellQspec 'W': unknown domain 'E'\n", log);
    }

    [Fact]
    public void AutomatedRunWritesTheRunLogAndItsReportsToTheOutputFile()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        try
        {
            // The control file names the output file on its first line and a report on the next.
            File.WriteAllText(Path.Combine(dir, "control.txt"), "results.txt\nDrawdownHydrographs\n");
            Program p = WithModel();
            // Clearing the time steps and giving a single discharge makes the model steady.
            p.dtTimeSteps.Rows.Clear();
            p.dtWellQspec.Rows[0]["Discharge"] = "20";
            Assert.True(p.LoadModelInput() && Model.It.Solve(null, null));
            // A missing control file gives false.
            Assert.False(p.OutputControlSetup(Path.Combine(dir, "missing.txt")));
            Assert.True(p.OutputControlSetup(Path.Combine(dir, "control.txt")));
            p.AutomatedRun = true;
            p.dtWellQspec.Rows[0]["Domain"] = "E";
            // With AutomatedRun set, the input error goes to the output file. The drawdown report
            // then fails because the model is steady, and that message follows.
            Assert.False(p.LoadModelToSolve());
            // Closing writes the file out before it is read back.
            p.outputfile.Close();
            Assert.Equal("Input error: dtWellQspec 'W': unknown domain 'E'\nModel is steady, not transient: Could not create Drawdown Hydrographs\n", File.ReadAllText(Path.Combine(dir, "results.txt")));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ShiftMovesEveryCoordinateOfTheModel()
    {
        Program p = WithModel();
        // The square 0 to 100 shifted by (1000, -50) gives the limits xmin, ymin, xmax, ymax =
        // 1000, -50, 1100, 50. The well at (40, 60) moves to (1040, 10).
        p.ShiftModel(1000, -50);
        Assert.True(p.LoadModelInput());
        Assert.Equal(new double[] { 1000, -50, 1100, 50 }, Model.It.Limits);
        Assert.Equal("1040, 10", p.dtWellQspec.Rows[0]["X,Y"]);
    }
}

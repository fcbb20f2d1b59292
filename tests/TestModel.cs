using System.Data;
using System.Globalization;
using System.Linq;
using Anaqsim;
using CenterSpace.NMath.Core;

// Model.It and the pathline archives are shared by the whole program, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds input tables the way the data grid fills them, and reads a solved model back.</summary>
static class TestModel
{
    public static DataSet New() => InputTables.Build();

    /// <summary>Adds a row: column name, value, column name, value, ...</summary>
    public static DataSet Add(this DataSet ds, string table, params object[] cells)
    {
        DataRow row = ds.Tables[table].NewRow();
        for (int i = 0; i < cells.Length; i += 2) row[(string)cells[i]] = cells[i + 1] is double d ? d.ToString(CultureInfo.InvariantCulture) : cells[i + 1];
        ds.Tables[table].Rows.Add(row);
        return ds;
    }

    public static DataSet Set(this DataSet ds, string table, string column, object value)
    {
        ds.Tables[table].Rows[0][column] = value;
        return ds;
    }

    public static string Coords(params double[] xy) =>
        string.Join("\n", Enumerable.Range(0, xy.Length / 2).Select(i => xy[2 * i].ToString(CultureInfo.InvariantCulture) + ", " + xy[2 * i + 1].ToString(CultureInfo.InvariantCulture)));

    /// <summary>A closed 24-sided polygon of the radius at the origin, counter-clockwise.</summary>
    public static double[] Ring(double radius) =>
        Enumerable.Range(0, 25).SelectMany(i => new[] { radius * System.Math.Cos(i * System.Math.PI / 12), radius * System.Math.Sin(i * System.Math.PI / 12) }).ToArray();

    public static DataSet Domain(this DataSet ds, string label, double top, double bottom, double k, string type = "confined", int level = 1) =>
        ds.Add("dtConfinedUnconfinedDomains", "Label_unique", label, "Level", level, "Domain_Type", type, "Top_elevation", top, "Bottom_elevation", bottom, "K1_horizontal", k);

    /// <summary>A closed square of side a at the origin, as external lines of one table (head lines take values).</summary>
    public static DataSet Line(this DataSet ds, string table, string domain, string label, double[] xy, params object[] cells) =>
        ds.Add(table, new object[] { "Label", label, "Domain", domain, "Coordinates", Coords(xy), "Parameters_per_line", 4 }.Concat(cells).ToArray());

    public static Model Solve(this DataSet ds)
    {
        Model m = Model.FromTables(ds);
        Model.It = m;
        Assert.True(m.Solve(null, null));
        return m;
    }

    public static Spot At(this Model m, double x, double y, int level = 1, int step = 0)
    {
        var sp = new Spot(m.GetDomain(m.InsideDomain(x, y, level)), new DoubleComplex(x, y), true, true);
        m.ContributionTotal(sp, step);
        return sp;
    }

    static class Assert
    {
        public static void True(bool b) => Xunit.Assert.True(b);
    }
}

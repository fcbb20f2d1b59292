/*
 * Wraps one DataRow of an input table and turns its cells into typed values for the engine's
 * readers. Every reader goes through Text, which maps DBNull to an empty string and trims, so
 * blank and missing cells are treated alike. A cell that can't be parsed leads to an
 * InputException built by Error, whose message names the table and the row's Label. Real, Reals,
 * Relative, Point and Rows parse with the invariant culture, so the decimal separator is '.'
 * whatever the computer's settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Numerics;

namespace Anaqsim
{
    /// <summary>
    /// Reads the cells of one input row as numbers, lists of per-period numbers, flags and
    /// coordinates, reporting a bad cell with the table and the row's label.
    /// </summary>
    internal class InputRow
    {
        readonly DataRow row;
        internal readonly string Label;

        internal InputRow(DataRow row)
        {
            this.row = row;
            DataColumnCollection c = row.Table.Columns;
            // Label comes from the "Label" column, else from "Label_unique" (the domain tables),
            // else from the 1-based row position, so the third row gives "row 3".
            Label = c.Contains("Label") ? Text("Label") : c.Contains("Label_unique") ? Text("Label_unique") : "row " + (row.Table.Rows.IndexOf(row) + 1);
        }

        internal InputException Error(string what)
        {
            return new InputException(row.Table.TableName + " '" + Label + "': " + what);
        }

        internal string Text(string column)
        {
            object v = row[column];
            return v == DBNull.Value ? "" : Convert.ToString(v, CultureInfo.InvariantCulture).Trim();
        }

        internal double Real(string column, double? blank = null)
        {
            string t = Text(column);
            // With no blank value given, an empty cell is not accepted and throws below like any
            // other text that is not a number.
            if (t == "" && blank.HasValue) return blank.Value;
            if (double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out double v)) return v;
            throw Error(column + " '" + t + "' is not a number");
        }

        /// <summary>One value, or one value per stress period separated by commas.</summary>
        internal double[] Reals(string column, double? blank = null)
        {
            string t = Text(column);
            // A blank cell gives a one-element array, the same shape as a cell holding a single
            // number.
            if (t == "" && blank.HasValue) return new[] { blank.Value };
            var list = new List<double>();
            foreach (string s in t.Split(Constant.Comma))
            {
                // One bad piece rejects the whole cell, and the message shows the full cell text
                // rather than the piece.
                if (!double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double v)) throw Error(column + " '" + t + "' is not a number or a list of numbers");
                list.Add(v);
            }
            return list.ToArray();
        }

        /// <summary>A value that may be written relative to another: "=name" or "=name*factor".</summary>
        internal double Relative(string column, string name, double reference)
        {
            string t = Text(column);
            // With name "K1" and reference 10: blank or "=K1" gives 10, and "=K1*2" gives 20,
            // because the factor is the text after the name plus the two characters '=' and '*'.
            // "5" gives 5, and "=K2" falls through to Real and throws.
            if (t == "" || t == "=" + name) return reference;
            if (t.StartsWith("=" + name + "*"))
            {
                if (double.TryParse(t.Substring(name.Length + 2), NumberStyles.Float, CultureInfo.InvariantCulture, out double f)) return reference * f;
                throw Error(column + " '" + t + "' has no number after '*'");
            }
            return Real(column);
        }

        internal double[] RelativeReals(string column, string name, double[] reference)
        {
            string t = Text(column);
            if (t == "" || t == "=" + name) return reference;
            if (!t.StartsWith("=" + name + "*")) return Reals(column);
            // Relative with reference 1 yields just the factor, so reference {1, 2} with "=K1*3"
            // gives {3, 6}. A blank cell or a bare "=name" returns the reference array itself, not
            // a copy.
            double f = Relative(column, name, 1);
            return Array.ConvertAll(reference, v => v * f);
        }

        internal int Int(string column, int blank)
        {
            object v = row[column];
            return v == DBNull.Value ? blank : Convert.ToInt32(v, CultureInfo.InvariantCulture);
        }

        internal bool Flag(string column)
        {
            object v = row[column];
            // An empty cell reads as false.
            return v != DBNull.Value && Convert.ToBoolean(v, CultureInfo.InvariantCulture);
        }

        internal Complex Point(string column)
        {
            string[] xy = Text(column).Split(Constant.Delimiters, StringSplitOptions.RemoveEmptyEntries);
            if (xy.Length == 2 && double.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
                && double.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double y)) return new Complex(x, y);
            throw Error(column + " '" + Text(column) + "' is not two numbers x, y");
        }

        /// <summary>Lines of "x, y" (more numbers per line are kept for surfaces); at least min rows.</summary>
        internal List<double[]> Rows(string column, int min)
        {
            var list = new List<double[]>();
            foreach (string line in Text(column).Split(Constant.Newline, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = line.Split(Constant.Delimiters, StringSplitOptions.RemoveEmptyEntries);
                // A line made only of delimiters splits into nothing and is skipped instead of
                // failing.
                if (parts.Length == 0) continue;
                double[] values = new double[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])) throw Error(column + ": '" + line + "' is not a row of numbers");
                }
                list.Add(values);
            }
            if (list.Count < min) throw Error(column + " needs at least " + min + " rows of numbers");
            return list;
        }

        internal Complex[] Coordinates(string column = "Coordinates")
        {
            // At least two rows are needed. Numbers past the second on a row are dropped, and a
            // row with a single number throws.
            return Rows(column, 2).ConvertAll(r => r.Length >= 2 ? new Complex(r[0], r[1]) : throw Error(column + " needs x, y on each row")).ToArray();
        }
    }
}

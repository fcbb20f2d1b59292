// Stand-in for Microsoft Excel's automation interface (Microsoft.Office.Interop.Excel; Excel is a
// host program, not rebuilt): the members the program's export calls. The workbook lives in memory
// (ClosedXML) and SaveAs writes a real .xlsx file.
using System;
using System.Globalization;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        Workbooks Workbooks { get; }
        void Quit();
    }

    public interface Workbooks { Workbook Add(object Template); }

    public interface Workbook
    {
        Sheets Sheets { get; }
        void SaveAs(object Filename);
        void Close();
    }

    public interface Sheets
    {
        /// <summary>With no Before/After, the new sheet goes before the active one and becomes active.</summary>
        object Add(object Before, object After, object Count, object Type);
    }

    public interface Worksheet
    {
        string Name { get; set; }
        Range Cells { get; }
    }

    public interface Range { object this[object row, object col] { get; set; } }

    public class ApplicationClass : Application, Workbooks
    {
        public Workbooks Workbooks => this;
        public Workbook Add(object Template) => new Book();
        public void Quit() { }

        /// <summary>A new workbook holds one sheet, "Sheet1", as in Excel.</summary>
        class Book : Workbook, Sheets
        {
            readonly XLWorkbook wb = new XLWorkbook();
            public Book() => wb.Worksheets.Add("Sheet1");
            public Sheets Sheets => this;

            public object Add(object Before, object After, object Count, object Type)
            {
                // The active sheet is always the newest, which is first: so each new sheet goes first.
                return new Sheet(wb.Worksheets.Add("Sheet" + (wb.Worksheets.Count + 1), 1));
            }

            public void SaveAs(object Filename) => wb.SaveAs(Convert.ToString(Filename, CultureInfo.InvariantCulture));
            public void Close() => wb.Dispose();
        }

        class Sheet : Worksheet, Range
        {
            readonly IXLWorksheet ws;
            public Sheet(IXLWorksheet ws) => this.ws = ws;
            public string Name { get => ws.Name; set => ws.Name = value; }
            public Range Cells => this;

            /// <summary>1-based; numbers given as text are stored as numbers, as Excel does.</summary>
            public object this[object row, object col]
            {
                get => ws.Cell(Convert.ToInt32(row), Convert.ToInt32(col)).Value.ToString();
                set
                {
                    var cell = ws.Cell(Convert.ToInt32(row), Convert.ToInt32(col));
                    string s = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) cell.Value = d;
                    else cell.Value = s;
                }
            }
        }
    }
}

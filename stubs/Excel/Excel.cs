// Stand-in for Excel (Microsoft.Office.Interop.Excel), a host program that can't be had here.
// Workbooks.Open reads a CSV or text file into a sheet; a workbook made with Workbooks.Add is
// written, after every cell the program sets, to Book<N>.csv in the folder that the
// EXCEL_STANDIN_DIR variable names (default: <temp>/excel-standin).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Imitates the Excel interop objects the program drives: each workbook holds one sheet whose
    /// cells sit in a dictionary keyed by zero-based row and column, and ranges read and write
    /// those cells.
    /// </summary>
    public enum XlPlatform { xlMacintosh = 1, xlWindows = 2, xlMSDOS = 3 }

    public enum XlWindowState { xlMaximized = -4137, xlMinimized = -4140, xlNormal = -4143 }

    public interface Application
    {
        Workbooks Workbooks { get; }
        bool Visible { get; set; }
        XlWindowState WindowState { get; set; }
        Range ActiveCell { get; }
        void Quit();
    }

    public class ApplicationClass : Application
    {
        public ApplicationClass() => Workbooks = new Workbooks(this);
        public Workbooks Workbooks { get; }
        public bool Visible { get; set; }
        public XlWindowState WindowState { get; set; }
        public Range ActiveCell { get; internal set; }
        public void Quit() => ActiveCell = null;
    }

    public class Workbooks
    {
        private readonly ApplicationClass application;

        internal Workbooks(ApplicationClass application) => this.application = application;

        /// <summary>Reads the file as comma separated rows; the other arguments don't apply to a CSV.</summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            // Only comma-separated text is parsed and every argument but Filename is ignored,
            // unlike Excel, which opens its own workbook formats.
            var sheet = new Worksheet(application, null);
            string[] lines = File.ReadAllLines(Filename);
            for (int row = 0; row < lines.Length; row++)
            {
                var cells = Regex.Matches(lines[row], "(?:^|,)(\"(?:[^\"]|\"\")*\"|[^,]*)").Cast<Match>().ToList();
                for (int col = 0; col < cells.Count; col++)
                {
                    string text = cells[col].Groups[1].Value;
                    if (text.StartsWith("\"")) text = text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
                    if (text.Length > 0) sheet.Cells[(row, col)] = text;
                }
            }
            return new Workbook(sheet);
        }

        public Workbook Add(object Template)
        {
            // Template is ignored and a CSV file is written at once, unlike Excel, which keeps a
            // new workbook in memory until it is saved.
            string folder = Environment.GetEnvironmentVariable("EXCEL_STANDIN_DIR") ?? Path.Combine(Path.GetTempPath(), "excel-standin");
            Directory.CreateDirectory(folder);
            int n = 1;
            while (File.Exists(Path.Combine(folder, "Book" + n + ".csv"))) n++;
            var sheet = new Worksheet(application, Path.Combine(folder, "Book" + n + ".csv"));
            sheet.Save();
            return new Workbook(sheet);
        }
    }

    public class Workbook
    {
        internal Workbook(Worksheet sheet) => ActiveSheet = sheet;
        public object ActiveSheet { get; }
    }

    public interface _Worksheet
    {
        Range get_Range(object Cell1, object Cell2);
    }

    public class Worksheet : _Worksheet
    {
        internal readonly Dictionary<(int Row, int Col), object> Cells = new Dictionary<(int, int), object>();
        internal readonly ApplicationClass Application;
        private readonly string csvPath;

        internal Worksheet(ApplicationClass application, string csvPath)
        {
            Application = application;
            this.csvPath = csvPath;
        }

        /// <summary>One cell in A1 form; Cell2 is not used by the program.</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            // Cell2 is ignored, so the range is always the single cell Cell1, unlike Excel, which
            // spans Cell1 to Cell2.
            Match a1 = Regex.Match(Cell1.ToString().ToUpperInvariant(), "^([A-Z]+)([0-9]+)$");
            int col = a1.Groups[1].Value.Aggregate(0, (sum, c) => sum * 26 + c - 'A' + 1) - 1;
            return new Range(this, int.Parse(a1.Groups[2].Value) - 1, col);
        }

        internal void Save()
        {
            if (csvPath == null) return;
            int rows = Cells.Count == 0 ? 0 : Cells.Keys.Max(k => k.Row) + 1, cols = Cells.Count == 0 ? 0 : Cells.Keys.Max(k => k.Col) + 1;
            var text = new StringBuilder();
            for (int row = 0; row < rows; row++)
                text.AppendLine(string.Join(",", Enumerable.Range(0, cols).Select(col =>
                    Cells.TryGetValue((row, col), out object v) && v != null ? "\"" + v.ToString().Replace("\"", "\"\"") + "\"" : "")));
            File.WriteAllText(csvPath, text.ToString());
        }
    }

    public class Range
    {
        private readonly Worksheet sheet;
        private readonly int row, col;

        internal Range(Worksheet sheet, int row, int col)
        {
            if (row < 0 || col < 0) throw new ArgumentOutOfRangeException(nameof(row), "The cell lies outside the sheet.");
            this.sheet = sheet;
            this.row = row;
            this.col = col;
        }

        public object Value
        {
            get => get_Value(null);
            set
            {
                sheet.Cells[(row, col)] = value is DBNull ? null : value;
                // Every set rewrites the whole CSV file, which Excel does not do on a cell change.
                sheet.Save();
            }
        }

        public object get_Value(object RangeValueDataType) => sheet.Cells.TryGetValue((row, col), out object v) ? v : null;

        public OffsetCells Offset => new OffsetCells(this);

        public Range get_Offset(object RowOffset, object ColumnOffset) =>
            new Range(sheet, row + Convert.ToInt32(RowOffset), col + Convert.ToInt32(ColumnOffset));

        public object Activate() { sheet.Application.ActiveCell = this; return true; }

        public object Select() => Activate();

        public class OffsetCells
        {
            private readonly Range from;
            internal OffsetCells(Range from) => this.from = from;
            public Range this[object RowOffset, object ColumnOffset] => from.get_Offset(RowOffset, ColumnOffset);
        }
    }
}

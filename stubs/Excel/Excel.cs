// Stand-in for Excel's COM interface (Microsoft.Office.Interop.Excel): an application with
// workbooks whose first sheet keeps its cells' values and formats. No Excel window can open
// here: a workbook whose application is made visible is written, as tab-separated rows of its
// cells' values, to "<workbook name>.txt" in the current folder, and again after each change.
// Not Microsoft's code; written from the calls in ExportBOMtoExcel.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        bool mVisible;

        public Application() { Workbooks = new Workbooks(this); }

        public Workbooks Workbooks { get; }

        public bool Visible
        {
            get { return mVisible; }
            set
            {
                mVisible = value;
                foreach (Workbook workbook in Workbooks.Items) workbook.Changed();
            }
        }
    }

    public class Workbooks
    {
        readonly Application mApplication;

        internal Workbooks(Application application) { mApplication = application; }

        internal List<Workbook> Items { get; } = new List<Workbook>();

        /// <summary>
        /// Template is ignored, and a blank one-sheet workbook is always made; Excel instead opens
        /// a named template file or uses a sheet-type constant.
        /// </summary>
        public Workbook Add(object Template)
        {
            var workbook = new Workbook(mApplication, "Book" + (Items.Count + 1));
            Items.Add(workbook);
            workbook.Changed();
            return workbook;
        }
    }

    public class Workbook
    {
        readonly Application mApplication;

        internal Workbook(Application application, string name)
        {
            mApplication = application;
            Name = name;
            // There is just one sheet, so Worksheets[2] fails here; a new Excel workbook gets as
            // many sheets as the SheetsInNewWorkbook setting.
            Worksheets = new Sheets(new Worksheet(this));
        }

        public string Name { get; }
        public Sheets Worksheets { get; }

        internal void Changed()
        {
            if (!mApplication.Visible) return;
            var text = new StringBuilder();
            Worksheet sheet = (Worksheet)Worksheets[1];
            int rows = sheet.CellsByPosition.Keys.Select(k => k.Key).DefaultIfEmpty(0).Max();
            int columns = sheet.CellsByPosition.Keys.Select(k => k.Value).DefaultIfEmpty(0).Max();
            for (int row = 1; row <= rows; row++)
            {
                var values = new List<string>();
                for (int column = 1; column <= columns; column++)
                {
                    Cell cell;
                    sheet.CellsByPosition.TryGetValue(new KeyValuePair<int, int>(row, column), out cell);
                    values.Add(cell == null ? "" : Convert.ToString(cell.Value2, CultureInfo.InvariantCulture));
                }
                text.Append(string.Join("\t", values)).Append('\n');
            }
            File.WriteAllText(Name + ".txt", text.ToString());
        }
    }

    public class Sheets
    {
        readonly List<Worksheet> mSheets;

        internal Sheets(params Worksheet[] sheets) { mSheets = sheets.ToList(); }

        /// <summary>Sheets are numbered from 1.</summary>
        public object this[object Index] { get { return mSheets[Convert.ToInt32(Index) - 1]; } }
    }

    internal class Cell
    {
        public object Value2;
        public object BorderColorIndex;
        public object InteriorColorIndex;
        public object Bold;
    }

    public class Worksheet
    {
        internal Worksheet(Workbook workbook)
        {
            Workbook = workbook;
            Cells = new Range(this, 1, 1, int.MaxValue, int.MaxValue);
            Range = new RangeIndexer(this);
        }

        internal Workbook Workbook { get; }
        internal Dictionary<KeyValuePair<int, int>, Cell> CellsByPosition { get; } = new Dictionary<KeyValuePair<int, int>, Cell>();
        internal Dictionary<int, double> ColumnWidths { get; } = new Dictionary<int, double>();

        /// <summary>Every cell of the sheet; Cells[row, column] is one cell.</summary>
        public Range Cells { get; }

        /// <summary>Range[cell1, cell2] is the block the two cells span.</summary>
        public RangeIndexer Range { get; }
    }

    public class RangeIndexer
    {
        readonly Worksheet mSheet;

        internal RangeIndexer(Worksheet sheet) { mSheet = sheet; }

        public Range this[object Cell1, object Cell2]
        {
            get
            {
                // Both arguments must be Range objects; an address string such as "A1", which
                // Excel accepts, throws InvalidCastException here.
                Range first = (Range)Cell1, second = (Range)Cell2;
                return new Range(mSheet, Math.Min(first.Row, second.Row), Math.Min(first.Column, second.Column),
                                 Math.Max(first.LastRow, second.LastRow), Math.Max(first.LastColumn, second.LastColumn));
            }
        }
    }

    public class Range
    {
        readonly Worksheet mSheet;

        internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn)
        {
            mSheet = sheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        public int Row { get; }
        public int Column { get; }
        internal int LastRow { get; }
        internal int LastColumn { get; }

        /// <summary>The cell at row and column counted from this range's first cell, from 1.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int row = Row + Convert.ToInt32(RowIndex) - 1, column = Column + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(mSheet, row, column, row, column);
            }
        }

        /// <summary>Reads the first cell; writing sets every cell of the range.</summary>
        public object Value2
        {
            get
            {
                Cell cell;
                // For a range of several cells, this gives only the first cell's value; Excel
                // returns a two-dimensional array of all of them.
                return mSheet.CellsByPosition.TryGetValue(new KeyValuePair<int, int>(Row, Column), out cell) ? cell.Value2 : null;
            }
            // An assigned array is stored whole in each cell, while Excel spreads a
            // two-dimensional array's elements over the range.
            set { ForEachCell(cell => cell.Value2 = value); }
        }

        public Borders Borders { get { return new Borders(this); } }
        public Interior Interior { get { return new Interior(this); } }
        public Font Font { get { return new Font(this); } }
        public Range Columns { get { return this; } }

        /// <summary>Sets each column's width to its longest text among the range's cells.</summary>
        public object AutoFit()
        {
            foreach (var position in mSheet.CellsByPosition.Keys.Where(Contains))
            {
                // The width is a character count that only grows; Excel measures the displayed
                // text in the cell's font and can narrow a column.
                double width = Convert.ToString(mSheet.CellsByPosition[position].Value2, CultureInfo.InvariantCulture).Length;
                double current;
                mSheet.ColumnWidths.TryGetValue(position.Value, out current);
                mSheet.ColumnWidths[position.Value] = Math.Max(current, width);
            }
            return true;
        }

        internal void ForEachCell(Action<Cell> change)
        {
            for (int row = Row; row <= LastRow; row++)
                for (int column = Column; column <= LastColumn; column++)
                    change(CellAt(row, column));
            mSheet.Workbook.Changed();
        }

        bool Contains(KeyValuePair<int, int> position)
        {
            return position.Key >= Row && position.Key <= LastRow && position.Value >= Column && position.Value <= LastColumn;
        }

        Cell CellAt(int row, int column)
        {
            var position = new KeyValuePair<int, int>(row, column);
            Cell cell;
            if (!mSheet.CellsByPosition.TryGetValue(position, out cell)) mSheet.CellsByPosition[position] = cell = new Cell();
            return cell;
        }
    }

    public class Borders
    {
        readonly Range mRange;

        internal Borders(Range range) { mRange = range; }

        public object ColorIndex { set { mRange.ForEachCell(cell => cell.BorderColorIndex = value); } }
    }

    public class Interior
    {
        readonly Range mRange;

        internal Interior(Range range) { mRange = range; }

        public object ColorIndex { set { mRange.ForEachCell(cell => cell.InteriorColorIndex = value); } }
    }

    public class Font
    {
        readonly Range mRange;

        internal Font(Range range) { mRange = range; }

        public object Bold { set { mRange.ForEachCell(cell => cell.Bold = value); } }
    }
}

// Stand-in for NetOffice's ExcelApi over an in-memory workbook: worksheets of cells and text shapes,
// and chart sheets.
using System;
using System.Collections.Generic;
using System.Linq;
using NetOffice.OfficeApi.Enums;

namespace NetOffice.ExcelApi
{
    public delegate void AppEvents_WindowActivateEventHandler(Workbook Wb, Window Wn);

    public class Application : COMObject
    {
        public Application()
        {
            ActiveWorkbook = new Workbook();
            ActiveWindow = new Window();
            ShowWindowsInTaskbar = true;
        }

        public event AppEvents_WindowActivateEventHandler WindowActivateEvent;

        public Workbook ActiveWorkbook { get; private set; }

        public Window ActiveWindow { get; private set; }

        public bool ShowWindowsInTaskbar { get; set; }

        /// <summary>The keys sent to Excel, in order; {F7} is Excel's own spelling check.</summary>
        public List<string> SentKeys { get; } = new List<string>();

        public void SendKeys(object Keys, object Wait = null)
        {
            SentKeys.Add((string)Keys);
        }

        public void RaiseWindowActivate()
        {
            WindowActivateEvent?.Invoke(ActiveWorkbook, ActiveWindow);
        }
    }

    public class Window : COMObject
    {
    }

    public class Workbook : COMObject
    {
        public Workbook()
        {
            Sheets = new Sheets();
        }

        public Sheets Sheets { get; private set; }

        /// <summary>Closes the workbook's window; its sheets stay readable here.</summary>
        public void Close()
        {
        }
    }

    /// <summary>Worksheets and chart sheets, in their order in the workbook.</summary>
    public class Sheets : Collection<object>
    {
    }

    /// <summary>A chart sheet: a sheet of its own that holds a chart and no cells.</summary>
    public class Chart : COMObject
    {
    }

    public class Worksheet : COMObject
    {
        internal readonly Dictionary<Tuple<int, int>, object> cells = new Dictionary<Tuple<int, int>, object>();

        public Worksheet(string name)
        {
            Name = name;
            Shapes = new Shapes();
        }

        public string Name { get; set; }

        public Shapes Shapes { get; private set; }

        public Range Cells
        {
            get { return new Range(this, 1, 1, 1048576, 16384); }
        }

        /// <summary>The rectangle from the first to the last filled cell (A1 in an empty sheet).</summary>
        public Range UsedRange
        {
            get
            {
                var filled = cells.Where(c => c.Value != null && !"".Equals(c.Value)).Select(c => c.Key).ToList();
                if (filled.Count == 0)
                    return new Range(this, 1, 1, 1, 1);
                int row = filled.Min(k => k.Item1), column = filled.Min(k => k.Item2);
                return new Range(this, row, column, filled.Max(k => k.Item1) - row + 1, filled.Max(k => k.Item2) - column + 1);
            }
        }
    }

    public class Range : COMObject
    {
        private readonly Worksheet sheet;
        private readonly int rows;
        private readonly int columns;
        private readonly int count;

        internal Range(Worksheet sheet, int row, int column, int rows, int columns, int count = -1)
        {
            this.sheet = sheet;
            Row = row;
            Column = column;
            this.rows = rows;
            this.columns = columns;
            this.count = count < 0 ? rows * columns : count;
        }

        public int Row { get; private set; }

        public int Column { get; private set; }

        public int Count
        {
            get { return count; }
        }

        public Range Rows
        {
            get { return new Range(sheet, Row, Column, rows, columns, rows); }
        }

        public Range Columns
        {
            get { return new Range(sheet, Row, Column, rows, columns, columns); }
        }

        /// <summary>The cell at (row, column) counted from this range's first cell, from 1.</summary>
        public Range this[object RowIndex, object ColumnIndex]
        {
            get { return new Range(sheet, Row + (int)RowIndex - 1, Column + (int)ColumnIndex - 1, 1, 1); }
        }

        public object Value2
        {
            get
            {
                object value;
                return sheet.cells.TryGetValue(Tuple.Create(Row, Column), out value) ? value : null;
            }
            set { sheet.cells[Tuple.Create(Row, Column)] = value; }
        }
    }

    public class Shapes : Collection<Shape>
    {
        public Shape AddTextbox(string text)
        {
            var shape = new Shape { Type = MsoShapeType.msoTextBox, TextFrame = new TextFrame { Text = text } };
            Add(shape);
            return shape;
        }
    }

    public class Shape : COMObject
    {
        public MsoShapeType Type { get; internal set; }

        public TextFrame TextFrame { get; internal set; }
    }

    public class TextFrame : COMObject
    {
        internal string Text;

        /// <summary>Missing for both arguments covers the whole text.</summary>
        public Characters Characters(object Start = null, object Length = null)
        {
            return new Characters(this);
        }
    }

    public class Characters : COMObject
    {
        private readonly TextFrame frame;

        internal Characters(TextFrame frame)
        {
            this.frame = frame;
        }

        public string Text
        {
            get { return frame.Text; }
            set { frame.Text = value; }
        }
    }
}

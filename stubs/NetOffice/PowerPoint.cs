// Stand-in for NetOffice's PowerPointApi over an in-memory presentation: slides of text boxes and
// tables whose cells hold shapes, each text frame with its text and font.
using System;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi.Enums;

namespace NetOffice.PowerPointApi.Enums
{
    public enum PpSelectionType { ppSelectionNone = 0, ppSelectionSlides = 1, ppSelectionShapes = 2, ppSelectionText = 3 }
}

namespace NetOffice.PowerPointApi
{
    public delegate void EApplication_WindowActivateEventHandler(Presentation Pres, DocumentWindow Wn);

    public class Application : COMObject
    {
        public Application()
        {
            ActiveWindow = new DocumentWindow();
            ActivePresentation = new Presentation();
        }

        public event EApplication_WindowActivateEventHandler WindowActivateEvent;

        public DocumentWindow ActiveWindow { get; private set; }

        public Presentation ActivePresentation { get; private set; }

        public bool Active { get; private set; }

        public void Activate()
        {
            Active = true;
        }

        public void RaiseWindowActivate()
        {
            WindowActivateEvent?.Invoke(ActivePresentation, ActiveWindow);
        }
    }

    public class DocumentWindow : COMObject
    {
        public DocumentWindow()
        {
            Selection = new Selection();
        }

        public Selection Selection { get; private set; }
    }

    public class Selection : COMObject
    {
        public PpSelectionType Type { get; private set; }

        public TextRange TextRange { get; private set; }

        /// <summary>The user selects text in a shape; null clears the selection.</summary>
        public void Select(TextRange range)
        {
            TextRange = range;
            Type = range == null ? PpSelectionType.ppSelectionNone : PpSelectionType.ppSelectionText;
        }
    }

    public class Presentation : COMObject
    {
        public Presentation()
        {
            Slides = new Slides();
        }

        public Slides Slides { get; private set; }
    }

    public class Slides : Collection<Slide>
    {
    }

    public class Slide : COMObject
    {
        public Slide()
        {
            Shapes = new Shapes();
            NotesPage = new NotesPage();
        }

        public Shapes Shapes { get; private set; }

        public NotesPage NotesPage { get; private set; }
    }

    public class NotesPage : COMObject
    {
        public NotesPage()
        {
            Shapes = new Shapes();
        }

        public Shapes Shapes { get; private set; }
    }

    public class Shapes : Collection<Shape>
    {
        public Shape AddTextbox(string text)
        {
            var shape = new Shape(MsoShapeType.msoTextBox, text);
            Add(shape);
            return shape;
        }

        public Shape AddPlaceholder(string text)
        {
            var shape = new Shape(MsoShapeType.msoPlaceholder, text);
            Add(shape);
            return shape;
        }

        /// <summary>A chart whose data sheet holds the given row of cells.</summary>
        public Shape AddChart(params string[] cells)
        {
            var sheet = new ExcelApi.Worksheet("Sheet1");
            for (int i = 0; i < cells.Length; i++)
                sheet.Cells[1, i + 1].Value2 = cells[i];
            var chart = new Chart();
            ((ExcelApi.Workbook)chart.ChartData.Workbook).Sheets.Add(sheet);
            var shape = new Shape(MsoShapeType.msoChart, null) { Chart = chart };
            Add(shape);
            return shape;
        }

        /// <summary>A table; one inserted through a content placeholder reports the placeholder's type.</summary>
        public Table AddTable(bool inPlaceholder = false)
        {
            var shape = new Shape(inPlaceholder ? MsoShapeType.msoPlaceholder : MsoShapeType.msoTable, null) { Table = new Table() };
            Add(shape);
            return shape.Table;
        }
    }

    public class Shape : COMObject
    {
        public Shape(MsoShapeType type, string text)
        {
            Type = type;
            if (text != null)
                TextFrame = new TextFrame(text);
        }

        public MsoShapeType Type { get; private set; }

        public TextFrame TextFrame { get; private set; }

        public Table Table { get; internal set; }

        public Chart Chart { get; internal set; }

        public MsoTriState HasTextFrame
        {
            get { return TextFrame != null ? MsoTriState.msoTrue : MsoTriState.msoFalse; }
        }

        public MsoTriState HasTable
        {
            get { return Table != null ? MsoTriState.msoTrue : MsoTriState.msoFalse; }
        }

        public MsoTriState HasChart
        {
            get { return Chart != null ? MsoTriState.msoTrue : MsoTriState.msoFalse; }
        }
    }

    public class Chart : COMObject
    {
        public Chart()
        {
            ChartData = new ChartData();
        }

        public ChartData ChartData { get; private set; }
    }

    public class ChartData : COMObject
    {
        public ChartData()
        {
            Workbook = new ExcelApi.Workbook();
        }

        public object Workbook { get; private set; }

        public bool Activated { get; private set; }

        public void Activate()
        {
            Activated = true;
        }
    }

    public class TextFrame : COMObject
    {
        internal TextFrame(string text)
        {
            TextRange = new TextRange(text) { Parent = this };
        }

        public MsoTriState HasText
        {
            get { return TextRange.Text.Length > 0 ? MsoTriState.msoTrue : MsoTriState.msoFalse; }
        }

        public TextRange TextRange { get; private set; }
    }

    public class TextRange : COMObject
    {
        internal TextRange(string text)
        {
            Text = text;
            Font = new Font { Name = "Arial" };
        }

        public string Text { get; set; }

        /// <summary>The text frame that holds the range.</summary>
        public object Parent { get; internal set; }

        /// <summary>Position of the range's first character in its text frame, from 1.</summary>
        public int Start
        {
            get { return 1; }
        }

        public Font Font { get; private set; }
    }

    public class Font : COMObject
    {
        public string Name { get; set; }
    }

    public class Table : COMObject
    {
        public Table()
        {
            Rows = new Rows();
        }

        public Rows Rows { get; private set; }

        public void AddRow(params string[] cells)
        {
            var row = new Row();
            foreach (var text in cells)
                row.Cells.Add(new Cell { Shape = new Shape(MsoShapeType.msoTextBox, text) });
            Rows.Add(row);
        }
    }

    public class Rows : Collection<Row>
    {
    }

    public class Row : COMObject
    {
        public Row()
        {
            Cells = new CellRange();
        }

        public CellRange Cells { get; private set; }
    }

    public class CellRange : Collection<Cell>
    {
    }

    public class Cell : COMObject
    {
        public Shape Shape { get; internal set; }
    }
}

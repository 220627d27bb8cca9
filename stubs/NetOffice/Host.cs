// Stand-in for the Office application itself: it opens a text file in stand-in Word, PowerPoint,
// Excel or Outlook,
// loads add-ins by ProgId and runs Office's sequence (OnConnection; GetCustomUI and the ribbon's
// onLoad; CTPFactoryAvailable; OnAddInsUpdate; OnStartupComplete), shows one window with the
// ribbon, the document, the task panes and the "Text" context menu, and on close runs
// OnDisconnection and saves the text back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Tools;
using NetOffice.Tools;
using NetOffice.Tools.Native;

namespace NetOffice.StandIn
{
    public class OfficeHost
    {
        private Array custom = new object[0];
        private readonly string text;

        public OfficeHost(string applicationName, string file)
        {
            FileName = file;
            Name = applicationName.ToLowerInvariant();
            Panes = new CTPFactoryHost();
            text = File.Exists(file) ? File.ReadAllText(file) : "";
            if (Name == "word")
                Application = new WordApi.Application();
            else if (Name == "powerpoint")
                Application = Documents.ReadPresentation(text);
            else if (Name == "excel")
                Application = Documents.ReadWorkbook(text);
            else if (Name == "outlook")
            {
                Application = new OutlookApi.Application();
                Outlook.Open(text);
            }
            else
                throw new ArgumentException("Unknown application " + applicationName);
        }

        public string Name { get; private set; }

        public string FileName { get; private set; }

        public COMObject Application { get; private set; }

        public CTPFactoryHost Panes { get; private set; }

        public List<AddinConnection> Addins { get; } = new List<AddinConnection>();

        public WordApi.Application Word
        {
            get { return Application as WordApi.Application; }
        }

        public PowerPointApi.Application PowerPoint
        {
            get { return Application as PowerPointApi.Application; }
        }

        public ExcelApi.Application Excel
        {
            get { return Application as ExcelApi.Application; }
        }

        public OutlookApi.Application Outlook
        {
            get { return Application as OutlookApi.Application; }
        }

        private static readonly Dictionary<string, string> ribbonIds = new Dictionary<string, string>
        {
            { "word", "Microsoft.Word.Document" }, { "powerpoint", "Microsoft.PowerPoint.Presentation" },
            { "excel", "Microsoft.Excel.Workbook" }, { "outlook", "Microsoft.Outlook.Mail.Compose" }
        };

        /// <summary>Office's start: each add-in is connected in the order named, then all are told
        /// that start-up is complete, then the document named on the command line opens.</summary>
        public void Load(params string[] progIds)
        {
            foreach (var progId in progIds)
            {
                var addin = Activator.CreateInstance(Registration.FindType(progId));
                var connection = new AddinConnection(addin);
                Addins.Add(connection);
                ((IDTExtensibility2)addin).OnConnection(Application, ext_ConnectMode.ext_cm_Startup, connection, ref custom);
                var ribbonXml = (addin as IRibbonExtensibility)?.GetCustomUI(ribbonIds[Name]);
                if (!string.IsNullOrEmpty(ribbonXml))
                    connection.Ribbon = new RibbonHost(addin, ribbonXml);
                (addin as ICustomTaskPaneConsumer)?.CTPFactoryAvailable(Panes);
            }
            foreach (var connection in Addins)
                ((IDTExtensibility2)connection.Addin).OnAddInsUpdate(ref custom);
            foreach (var connection in Addins)
                ((IDTExtensibility2)connection.Addin).OnStartupComplete(ref custom);
            if (Word != null)
                Word.Open(text, !File.Exists(FileName), Path.GetFileName(FileName));
        }

        public void RaiseWindowActivate()
        {
            Word?.RaiseWindowActivate();
            PowerPoint?.RaiseWindowActivate();
            Excel?.RaiseWindowActivate();
        }

        public string DocumentText
        {
            get
            {
                var document = Word != null ? Word.ActiveDocument : (WordApi.Document)Outlook?.ActiveInspector().WordEditor;
                if (document != null)
                    return document.Content.Text.TrimEnd('\r').Replace("\r", Environment.NewLine);
                if (Excel != null)
                    return Documents.WriteWorkbook(Excel.ActiveWorkbook);
                return Documents.WritePresentation(PowerPoint.ActivePresentation);
            }
        }

        /// <summary>Office's shut-down: every add-in is disconnected, and the document is saved.</summary>
        public void Close()
        {
            foreach (var connection in Addins)
                ((IDTExtensibility2)connection.Addin).OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            File.WriteAllText(FileName, DocumentText + Environment.NewLine);
        }

        /// <summary>What regasm does: calls the add-in's [ComRegisterFunction] or [ComUnregisterFunction].</summary>
        public static void Register(string progId, bool register)
        {
            var type = Registration.FindType(progId);
            var attribute = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
            foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                if (method.IsDefined(attribute, false))
                    method.Invoke(null, new object[] { type });
        }

        /// <summary>The command line of the example: word|powerpoint FILE PROGID... [--register|--unregister].</summary>
        public static int Run(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: word|powerpoint FILE PROGID... [--register|--unregister]");
                return 2;
            }
            var progIds = args.Skip(2).Where(a => !a.StartsWith("--")).ToArray();
            if (args.Contains("--register") || args.Contains("--unregister"))
            {
                foreach (var progId in progIds)
                    Register(progId, args.Contains("--register"));
                return 0;
            }
            System.Windows.Forms.Application.EnableVisualStyles();
            var host = new OfficeHost(args[0], args[1]);
            host.Load(progIds);
            System.Windows.Forms.Application.Run(new HostWindow(host));
            return 0;
        }
    }

    public class AddinConnection : COMObject
    {
        public AddinConnection(object addin)
        {
            Addin = addin;
        }

        public object Addin { get; private set; }

        public RibbonHost Ribbon { get; internal set; }
    }

    /// <summary>The plainest text forms of the documents: for PowerPoint, a text box a line, "| a | b |"
    /// lines for the rows of a table, "notes: " and "chart: a | b" lines for a slide's notes and a
    /// chart's data; for Excel, tab-separated rows and "@" lines for text boxes; "---" between slides
    /// or sheets.</summary>
    public static class Documents
    {
        public static ExcelApi.Application ReadWorkbook(string text)
        {
            var application = new ExcelApi.Application();
            int sheetNumber = 0;
            foreach (var block in text.Replace("\r", "").Split(new[] { "\n---\n" }, StringSplitOptions.None))
            {
                var sheet = new ExcelApi.Worksheet("Sheet" + ++sheetNumber);
                application.ActiveWorkbook.Sheets.Add(sheet);
                int row = 0;
                foreach (var line in block.Split('\n').Where(l => l != ""))
                {
                    if (line.StartsWith("@"))
                    {
                        sheet.Shapes.AddTextbox(line.Substring(1));
                        continue;
                    }
                    var cells = line.Split('\t');
                    row++;
                    for (int i = 0; i < cells.Length; i++)
                    {
                        double number;
                        if (cells[i] != "")
                            sheet.Cells[row, i + 1].Value2 = double.TryParse(cells[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number) ? (object)number : cells[i];
                    }
                }
            }
            return application;
        }

        public static string WriteWorkbook(ExcelApi.Workbook workbook)
        {
            var sheets = new List<string>();
            foreach (var sheet in workbook.Sheets.OfType<ExcelApi.Worksheet>())
            {
                var used = sheet.UsedRange;
                var lines = new List<string>();
                for (int row = 1; row < used.Row + used.Rows.Count; row++)
                    lines.Add(string.Join("\t", Enumerable.Range(1, used.Column + used.Columns.Count - 1)
                        .Select(column => Convert.ToString(sheet.Cells[row, column].Value2, System.Globalization.CultureInfo.InvariantCulture))));
                lines.AddRange(sheet.Shapes.Select(s => "@" + s.TextFrame.Characters().Text));
                sheets.Add(string.Join(Environment.NewLine, lines));
            }
            return string.Join(Environment.NewLine + "---" + Environment.NewLine, sheets);
        }

        public static PowerPointApi.Application ReadPresentation(string text)
        {
            var application = new PowerPointApi.Application();
            var slide = new PowerPointApi.Slide();
            application.ActivePresentation.Slides.Add(slide);
            PowerPointApi.Table table = null;
            foreach (var line in text.Replace("\r", "").Split('\n'))
            {
                if (line.Trim() == "---")
                {
                    slide = new PowerPointApi.Slide();
                    application.ActivePresentation.Slides.Add(slide);
                    table = null;
                }
                else if (line.StartsWith("notes: "))
                    slide.NotesPage.Shapes.AddPlaceholder(line.Substring(7));
                else if (line.StartsWith("chart: "))
                    slide.Shapes.AddChart(line.Substring(7).Split('|').Select(c => c.Trim()).ToArray());
                else if (line.StartsWith("|"))
                {
                    table = table ?? slide.Shapes.AddTable();
                    table.AddRow(line.Trim().Trim('|').Split('|').Select(c => c.Trim()).ToArray());
                }
                else if (line.Trim() != "")
                {
                    slide.Shapes.AddTextbox(line);
                    table = null;
                }
            }
            return application;
        }

        public static string WritePresentation(PowerPointApi.Presentation presentation)
        {
            var lines = new List<string>();
            foreach (var slide in presentation.Slides)
            {
                if (lines.Count > 0)
                    lines.Add("---");
                foreach (var shape in slide.Shapes)
                {
                    if (shape.Chart != null)
                    {
                        var data = (ExcelApi.Worksheet)((ExcelApi.Workbook)shape.Chart.ChartData.Workbook).Sheets[1];
                        lines.Add("chart: " + string.Join(" | ", Enumerable.Range(1, data.UsedRange.Columns.Count).Select(c => data.Cells[1, c].Value2)));
                    }
                    else if (shape.Table == null)
                        lines.Add(shape.TextFrame.TextRange.Text);
                    else
                        foreach (var row in shape.Table.Rows)
                            lines.Add("| " + string.Join(" | ", row.Cells.Select(c => c.Shape.TextFrame.TextRange.Text)) + " |");
                }
                lines.AddRange(slide.NotesPage.Shapes.Select(s => "notes: " + s.TextFrame.TextRange.Text));
            }
            return string.Join(Environment.NewLine, lines);
        }
    }

    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }

    /// <summary>One control of the ribbon as the host last asked the add-in about it.</summary>
    public class RibbonItem
    {
        internal XElement Element;
        public Control Control;
        public string Id;
        public bool Enabled = true;
        public bool Visible = true;
        public bool Pressed;
        public string Label;
        public Image Image;
    }

    /// <summary>The ribbon from an add-in's customUI XML; its callbacks are asked again on Invalidate.</summary>
    public class RibbonHost : NetOffice.OfficeApi.Native.IRibbonUI
    {
        private readonly object addin;
        private readonly Dictionary<string, RibbonItem> items = new Dictionary<string, RibbonItem>();

        public RibbonHost(object addin, string xml)
        {
            this.addin = addin;
            Panel = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Top };
            var root = XDocument.Parse(xml).Root;
            foreach (var group in root.Descendants().Where(e => e.Name.LocalName == "group"))
            {
                var box = new GroupBox { Text = (string)group.Attribute("label"), AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
                var flow = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Location = new Point(6, 18), WrapContents = false };
                box.Controls.Add(flow);
                Panel.Controls.Add(box);
                Add(group, box);
                foreach (var element in group.Elements())
                    flow.Controls.Add(Add(element, Create(element)).Control);
            }
            var onLoad = (string)root.Attribute("onLoad");
            if (onLoad != null)
                Call(onLoad, this);
            Invalidate();
        }

        public FlowLayoutPanel Panel { get; private set; }

        public RibbonItem this[string id]
        {
            get { return items[id]; }
        }

        public void Invalidate()
        {
            foreach (var id in items.Keys.ToList())
                InvalidateControl(id);
        }

        public void InvalidateControl(string ControlID)
        {
            RibbonItem item;
            if (!items.TryGetValue(ControlID, out item))
                return;
            var control = new RibbonControl(item.Id);
            var e = item.Element;
            item.Enabled = Ask(e, "getEnabled", control, (bool?)e.Attribute("enabled") ?? true);
            item.Visible = Ask(e, "getVisible", control, (bool?)e.Attribute("visible") ?? true);
            item.Label = Ask(e, "getLabel", control, (string)e.Attribute("label"));
            item.Pressed = Ask(e, "getPressed", control, false);
            item.Image = Ask<Image>(e, "getImage", control, null);
            item.Control.Enabled = item.Enabled;
            item.Control.Visible = item.Visible;
            if (!(item.Control is GroupBox))
                item.Control.Text = item.Label;
            if (item.Control is Button)
                ((Button)item.Control).Image = item.Image;
            if (item.Control is CheckBox)
                ((CheckBox)item.Control).Checked = item.Pressed;
        }

        /// <summary>A click on the control, as the user makes it.</summary>
        public void Click(string id)
        {
            var item = items[id];
            if (!item.Enabled || !item.Visible)
                return;
            var onAction = (string)item.Element.Attribute("onAction");
            if (onAction == null)
                return;
            if (item.Element.Name.LocalName == "checkBox")
            {
                item.Pressed = !item.Pressed;
                Call(onAction, new RibbonControl(id), item.Pressed);
            }
            else
                Call(onAction, new RibbonControl(id));
        }

        private RibbonItem Add(XElement element, Control control)
        {
            var item = new RibbonItem { Element = element, Control = control, Id = (string)element.Attribute("id") };
            items[item.Id] = item;
            return item;
        }

        private Control Create(XElement element)
        {
            string id = (string)element.Attribute("id");
            switch (element.Name.LocalName)
            {
                case "checkBox":
                    var check = new CheckBox { AutoSize = true, AutoCheck = false };
                    check.Click += (s, a) => Click(id);
                    return check;
                case "labelControl":
                    return new Label { AutoSize = true };
                default:
                    var button = new Button { AutoSize = true, TextImageRelation = TextImageRelation.ImageAboveText };
                    button.Click += (s, a) => Click(id);
                    return button;
            }
        }

        private T Ask<T>(XElement element, string attribute, IRibbonControl control, T otherwise)
        {
            var callback = (string)element.Attribute(attribute);
            if (callback == null)
                return otherwise;
            var answer = Call(callback, control);
            return answer is T ? (T)answer : otherwise;
        }

        private object Call(string name, params object[] arguments)
        {
            var comAddin = addin as COMAddin;
            if (comAddin != null)
                return comAddin.CallbackInvoke(name, arguments);
            return addin.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, addin, arguments);
        }
    }

    /// <summary>The application's window: the ribbons, the document's text, the visible task panes,
    /// and in Word the "Text" context menu on a right-click.</summary>
    public class HostWindow : Form
    {
        private readonly OfficeHost host;
        private readonly TextBox view;
        private readonly Panel panes;

        public HostWindow(OfficeHost host)
        {
            this.host = host;
            Text = host.Application.GetType().Namespace.Replace("NetOffice.", "").Replace("Api", "") + " (stand-in)";
            Size = new Size(1000, 700);
            view = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, Font = new Font(FontFamily.GenericSansSerif, 11) };
            panes = new Panel { Dock = DockStyle.Right, Width = 300, Visible = false };
            Controls.Add(view);
            Controls.Add(panes);
            foreach (var connection in host.Addins.Where(c => c.Ribbon != null).Reverse())
                Controls.Add(connection.Ribbon.Panel);
            host.Panes.Changed += p => ShowPanes();
            ShowPanes();
            if (host.Word != null)
            {
                view.ContextMenu = null;
                view.ContextMenuStrip = new ContextMenuStrip();
                view.ContextMenuStrip.Items.Add("");
                view.ContextMenuStrip.Opening += (s, e) => e.Cancel = !FillContextMenu(view.ContextMenuStrip);
                view.MouseDown += (s, e) => MoveCaret(e);
            }
            var timer = new Timer { Interval = 300, Enabled = true };
            timer.Tick += (s, e) => { string text = host.DocumentText; if (view.Text != text) view.Text = text; };
            Activated += (s, e) => host.RaiseWindowActivate();
            FormClosed += (s, e) => host.Close();
            view.Text = host.DocumentText;
            view.Select(0, 0);
        }

        private void ShowPanes()
        {
            panes.Controls.Clear();
            var visible = host.Panes.Panes.Where(p => p.Visible && !p.Deleted).ToList();
            foreach (var pane in visible)
            {
                var control = (Control)pane.ContentControl;
                control.Dock = visible.Count == 1 ? DockStyle.Fill : DockStyle.Top;
                control.Height = Math.Max(ClientSize.Height / 2, 300);
                panes.Width = Math.Max(pane.Width, 250);
                panes.Controls.Add(control);
            }
            panes.Visible = panes.Controls.Count > 0;
        }

        /// <summary>As in Word, a right-click outside the selection puts the caret where it falls.</summary>
        private void MoveCaret(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            int clicked = view.GetCharIndexFromPosition(e.Location);
            if (clicked < view.SelectionStart || clicked >= view.SelectionStart + view.SelectionLength)
                view.Select(clicked, 0);
        }

        /// <summary>Word asks the add-ins first, with the caret's position, then shows the "Text" menu.</summary>
        private bool FillContextMenu(ContextMenuStrip menu)
        {
            int caret = view.SelectionStart;
            caret -= view.Text.Substring(0, Math.Min(caret, view.Text.Length)).Count(c => c == '\n') * (Environment.NewLine.Length - 1);
            if (host.Word.RaiseWindowBeforeRightClick(caret))
                return false;
            menu.Items.Clear();
            foreach (var control in host.Word.CommandBars["Text"].Controls)
            {
                var item = control;
                menu.Items.Add(item.Caption, null, (s, e) => item.Execute());
            }
            return true;
        }
    }
}

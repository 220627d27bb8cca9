// Stand-in for NetOffice's WordApi over an in-memory Word: a document is its text, paragraphs ended
// by '\r', with a font for every character. Ranges are live: an edit moves the ranges after it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using NetOffice.OfficeApi;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi.Enums
{
    public enum WdUnits { wdCharacter = 1, wdWord = 2, wdParagraph = 4 }
}

namespace NetOffice.WordApi
{
    public delegate void Application_WindowActivateEventHandler(Document Doc, Window Wn);
    public delegate void Application_DocumentOpenEventHandler(Document Doc);
    public delegate void Application_NewDocumentEventHandler(Document Doc);
    public delegate void Application_WindowBeforeRightClickEventHandler(Selection Sel, ref bool Cancel);

    public class _Application : COMObject
    {
        public Template NormalTemplate { get; protected set; }
    }

    public class Application : _Application
    {
        public Application()
        {
            CommandBars = new CommandBars("Text", "Table text");
            NormalTemplate = new Template();
            ShowWindowsInTaskbar = true;
            ActiveWindow = new Window();
            Options = new Options();
            Documents = new Documents();
        }

        public Options Options { get; private set; }

        public Documents Documents { get; private set; }

        public int ScreenRefreshes { get; private set; }

        public void ScreenRefresh()
        {
            ScreenRefreshes++;
        }

        public event Application_WindowActivateEventHandler WindowActivateEvent;
        public event Application_DocumentOpenEventHandler DocumentOpenEvent;
        public event Application_NewDocumentEventHandler NewDocumentEvent;
        public event Application_WindowBeforeRightClickEventHandler WindowBeforeRightClickEvent;

        public CommandBars CommandBars { get; private set; }

        public bool ShowWindowsInTaskbar { get; set; }

        public Document ActiveDocument { get; private set; }

        public Window ActiveWindow { get; private set; }

        public Selection Selection { get; private set; }

        /// <summary>The host opens a document (one paragraph a line of text).</summary>
        public Document Open(string text, bool isNew = false, string name = "Document1")
        {
            ActiveDocument = new Document(this, text) { Name = name };
            Documents.Add(ActiveDocument);
            Selection = new Selection(ActiveDocument);
            if (isNew)
                NewDocumentEvent?.Invoke(ActiveDocument);
            else
                DocumentOpenEvent?.Invoke(ActiveDocument);
            return ActiveDocument;
        }

        public void RaiseWindowActivate()
        {
            WindowActivateEvent?.Invoke(ActiveDocument, ActiveWindow);
        }

        /// <summary>A right-click in the document: the caret goes to the click, then Word asks the add-ins.</summary>
        public bool RaiseWindowBeforeRightClick(int position)
        {
            Selection.SetRange(position, position);
            bool cancel = false;
            WindowBeforeRightClickEvent?.Invoke(Selection, ref cancel);
            return cancel;
        }
    }

    public class Template : COMObject
    {
        public bool Saved { get; set; }
    }

    public class Options : COMObject
    {
        public bool CheckSpellingAsYouType { get; set; }
        public bool SuggestSpellingCorrections { get; set; }
        public bool CheckGrammarAsYouType { get; set; }
    }

    public class Documents : Collection<Document>
    {
    }

    public class Window : COMObject
    {
    }

    public class Document : COMObject
    {
        private readonly StringBuilder text = new StringBuilder();
        private readonly List<string> fonts = new List<string>();
        private readonly List<WeakReference> ranges = new List<WeakReference>();

        /// <summary>Wraps the document behind a late-bound proxy, such as an Outlook inspector's WordEditor.</summary>
        public Document(ICOMObject parentObject, object comProxy, Type comProxyType)
        {
            var document = (Document)comProxy;
            Application = document.Application;
            Name = document.Name;
            text = document.text;
            fonts = document.fonts;
            ranges = document.ranges;
        }

        internal Document(Application application, string content)
        {
            Application = application;
            var body = content.Replace("\r\n", "\r").Replace('\n', '\r');
            if (!body.EndsWith("\r"))
                body += "\r";
            Replace(0, 0, body, "Times New Roman");
        }

        public Application Application { get; private set; }

        public string Name { get; set; }

        public bool SpellingChecked { get; set; }

        public bool ShowSpellingErrors { get; set; }

        public bool LanguageDetected { get; set; }

        public bool TrackRevisions { get; set; }

        public bool TrackFormatting { get; set; }

        /// <summary>Spelling itself is Word's: the stand-in only marks the document checked.</summary>
        public void CheckSpelling()
        {
            SpellingChecked = true;
        }

        public void Activate()
        {
        }

        public Range Content
        {
            get { return Range(0, text.Length); }
        }

        public Paragraphs Paragraphs
        {
            get
            {
                var paragraphs = new Paragraphs();
                int start = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] != '\r')
                        continue;
                    paragraphs.Add(new Paragraph(Range(start, i + 1)));
                    start = i + 1;
                }
                return paragraphs;
            }
        }

        public Range Range(object Start = null, object End = null)
        {
            return new Range(this, Start is int ? (int)Start : 0, End is int ? (int)End : text.Length);
        }

        internal void Track(Range range)
        {
            ranges.RemoveAll(r => !r.IsAlive);
            ranges.Add(new WeakReference(range));
        }

        internal string GetText(int start, int end)
        {
            return text.ToString(start, end - start);
        }

        internal string GetFont(int start, int end)
        {
            string font = start < fonts.Count ? fonts[start] : "";
            for (int i = start; i < end && i < fonts.Count; i++)
                if (fonts[i] != font)
                    return "";
            return font;
        }

        internal void SetFont(int start, int end, string font)
        {
            for (int i = start; i < end; i++)
                fonts[i] = font;
        }

        /// <summary>Replaces [start, end) and moves every live range that lies after the edit.</summary>
        internal void Replace(int start, int end, string value, string font)
        {
            text.Remove(start, end - start).Insert(start, value);
            fonts.RemoveRange(start, end - start);
            fonts.InsertRange(start, System.Linq.Enumerable.Repeat(font, value.Length));
            int delta = value.Length - (end - start);
            foreach (var reference in ranges)
            {
                var range = (Range)reference.Target;
                if (range == null)
                    continue;
                if (range.start >= end && !(range.start == start && range.end == end))
                    range.start += delta;
                if (range.end >= end)
                    range.end += delta;
            }
        }
    }

    public class Paragraphs : Collection<Paragraph>
    {
    }

    public class Paragraph : COMObject
    {
        internal Paragraph(Range range)
        {
            Range = range;
        }

        public Range Range { get; private set; }
    }

    public class Range : COMObject
    {
        internal readonly Document document;
        internal int start;
        internal int end;

        internal Range(Document document, int start, int end)
        {
            this.document = document;
            this.start = start;
            this.end = end;
            document.Track(this);
        }

        public int Start
        {
            get { return start; }
        }

        public int End
        {
            get { return end; }
        }

        public string Text
        {
            get { return document.GetText(start, end); }
            set
            {
                string font = document.GetFont(start, Math.Max(start + 1, end));
                document.Replace(start, end, value, font == "" ? "Times New Roman" : font);
            }
        }

        public Font Font
        {
            get { return new Font(this); }
        }

        private static readonly XNamespace w = "http://schemas.microsoft.com/office/word/2003/wordml";

        /// <summary>The range as WordprocessingML: a paragraph for every '\r', a run for every font.</summary>
        public string get_XML(bool DataOnly = false)
        {
            var body = new XElement(w + "body");
            XElement paragraph = null;
            for (int i = start; i < end; i++)
            {
                paragraph = paragraph ?? new XElement(w + "p");
                char c = document.GetText(i, i + 1)[0];
                if (c == '\r')
                {
                    body.Add(paragraph);
                    paragraph = null;
                    continue;
                }
                string font = document.GetFont(i, i + 1);
                var run = paragraph.Elements().LastOrDefault();
                if (run == null || (string)run.Element(w + "rPr").Element(w + "rFonts").Attribute(w + "ascii") != font)
                    paragraph.Add(run = new XElement(w + "r", new XElement(w + "rPr", new XElement(w + "rFonts", new XAttribute(w + "ascii", font))), new XElement(w + "t", "")));
                run.Element(w + "t").Value += c;
            }
            if (paragraph != null)
                body.Add(paragraph);
            return new XDocument(new XElement(w + "wordDocument", new XAttribute(XNamespace.Xmlns + "w", w), body)).ToString();
        }

        /// <summary>Replaces the range with the paragraphs and runs of WordprocessingML.</summary>
        public void InsertXML(string XML, object Transform = null)
        {
            int at = start, oldEnd = end;
            var paragraphs = XDocument.Parse(XML).Descendants(w + "p").ToList();
            document.Replace(start, end, "", "");
            foreach (var paragraph in paragraphs)
            {
                foreach (var run in paragraph.Elements(w + "r"))
                {
                    string value = string.Concat(run.Elements(w + "t").Select(t => t.Value));
                    document.Replace(at, at, value, (string)run.Descendants(w + "rFonts").Select(f => f.Attribute(w + "ascii")).FirstOrDefault() ?? "Times New Roman");
                    at += value.Length;
                }
                document.Replace(at, at, "\r", "Times New Roman");
                at++;
            }
            end = at;
        }
    }

    public class Font : COMObject
    {
        private readonly Range range;

        internal Font(Range range)
        {
            this.range = range;
        }

        public string Name
        {
            get { return range.document.GetFont(range.start, range.end); }
            set { range.document.SetFont(range.start, range.end, value); }
        }
    }

    public class Selection : Range
    {
        internal Selection(Document document) : base(document, 0, 0)
        {
        }

        public Range Range
        {
            get { return document.Range(start, end); }
        }

        public void SetRange(int Start, int End)
        {
            start = Start;
            end = End;
        }

        /// <summary>wdWord widens the selection to the whole word under it, with the spaces after it.</summary>
        public int Expand(object Unit)
        {
            if ((WdUnits)Unit != WdUnits.wdWord)
                return 0;
            string all = document.GetText(0, document.Content.End);
            int oldLength = end - start;
            while (start > 0 && char.IsLetterOrDigit(all[start - 1]))
                start--;
            while (end < all.Length && char.IsLetterOrDigit(all[end]))
                end++;
            while (end < all.Length && all[end] == ' ')
                end++;
            return end - start - oldLength;
        }

        public int MoveEnd(object Unit, object Count)
        {
            end = Math.Max(start, end + (int)Count);
            return (int)Count;
        }
    }
}

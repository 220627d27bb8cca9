// Stand-in for NetOffice's WordApi over an in-memory Word: a document is its text, paragraphs ended
// by '\r', with a font for every character. Ranges are live: an edit moves the ranges after it.
using System;
using System.Collections.Generic;
using System.Text;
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

    public class Application : COMObject
    {
        public Application()
        {
            CommandBars = new CommandBars("Text", "Table text");
            NormalTemplate = new Template();
            ShowWindowsInTaskbar = true;
            ActiveWindow = new Window();
        }

        public event Application_WindowActivateEventHandler WindowActivateEvent;
        public event Application_DocumentOpenEventHandler DocumentOpenEvent;
        public event Application_NewDocumentEventHandler NewDocumentEvent;
        public event Application_WindowBeforeRightClickEventHandler WindowBeforeRightClickEvent;

        public CommandBars CommandBars { get; private set; }

        public Template NormalTemplate { get; private set; }

        public bool ShowWindowsInTaskbar { get; set; }

        public Document ActiveDocument { get; private set; }

        public Window ActiveWindow { get; private set; }

        public Selection Selection { get; private set; }

        /// <summary>The host opens a document (one paragraph a line of text).</summary>
        public Document Open(string text, bool isNew = false)
        {
            ActiveDocument = new Document(this, text);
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

    public class Window : COMObject
    {
    }

    public class Document : COMObject
    {
        private readonly StringBuilder text = new StringBuilder();
        private readonly List<string> fonts = new List<string>();
        private readonly List<WeakReference> ranges = new List<WeakReference>();

        internal Document(Application application, string content)
        {
            Application = application;
            var body = content.Replace("\r\n", "\r").Replace('\n', '\r');
            if (!body.EndsWith("\r"))
                body += "\r";
            Replace(0, 0, body, "Times New Roman");
        }

        public Application Application { get; private set; }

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
            ranges.RemoveAll(r => !r.IsAlive);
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

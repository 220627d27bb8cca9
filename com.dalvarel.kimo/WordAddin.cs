using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.dalvarel.kimo.Properties;
using NetOffice.WordApi;

namespace com.dalvarel.kimo
{
    /// <summary>
    /// Word's side of btnKimo and btnFixBaiti: the selection, or else every paragraph of the active
    /// document, goes through the same dialogs, filters, progress and service calls as PowerPointAddin.
    /// </summary>
    internal class WordAddin
    {
        public void ConvertToMongolianScript(NetOffice.WordApi.Application app)
        {
            try
            {
                KimoConvertForm form = new KimoConvertForm();
                DialogResult result = form.ShowDialog();

                bool useVariableWords = form.checkBox1.Checked;
                bool convertNumbers = form.checkBox2.Checked;
                form.Dispose();
                if (result != DialogResult.Yes)
                {
                    return;
                }

                Convert(app, text => ConverterAPI.ContainsCyrillic(text),
                    (texts, progressForm, ct) => new PowerPointAddin().ConvertTexts(null, texts, useVariableWords, convertNumbers, progressForm, ct));
            }
            catch (Exception exc)
            {
                Task.Run(() => ControlAPI.SendException(exc));
                MessageBox.Show(Resources.ErrorInKimo, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        public void ConvertBaitiToTungaamal(NetOffice.WordApi.Application app)
        {
            try
            {
                DialogResult result = MessageBox.Show(Resources.AgreeToConvertUnicode, "Microsoft Office Word", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result != DialogResult.Yes)
                {
                    return;
                }

                Convert(app, text => text.Length > 0,
                    (texts, progressForm, ct) => new PowerPointAddin().FixTexts(null, texts, progressForm, ct));
            }
            catch (Exception exc)
            {
                Task.Run(() => ControlAPI.SendException(exc));
                MessageBox.Show(Resources.ErrorInKimo, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void Convert(NetOffice.WordApi.Application app, Predicate<string> filter,
            Func<List<string>, ConvertProgress, CancellationToken, (string[], bool)> work)
        {
            var ranges = new List<Range>();
            Selection selection = app.Selection;
            if (selection != null && selection.End > selection.Start)
            {
                ranges.Add(Trimmed(app.ActiveDocument, selection.Range));
            }
            else
            {
                foreach (Paragraph paragraph in app.ActiveDocument.Paragraphs)
                {
                    ranges.Add(Trimmed(app.ActiveDocument, paragraph.Range));
                }
            }

            ranges.RemoveAll(range => !filter(range.Text));
            if (ranges.Count == 0)
            {
                MessageBox.Show(Resources.NoTextToConvert, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var progressForm = new ConvertProgress();
            progressForm.progressBar1.Maximum = ranges.Count;
            var cts = new CancellationTokenSource();
            List<string> texts = ranges.ConvertAll(range => range.Text);
            var conversionTask = Task.Run(() => work(texts, progressForm, cts.Token));

            DialogResult dialogResult = progressForm.ShowDialog();
            progressForm.Dispose();
            if (dialogResult == DialogResult.Abort)
            {
                cts.Cancel();
                return;
            }

            var (converted, success) = conversionTask.GetAwaiter().GetResult();
            if (!success)
            {
                return;
            }

            for (int i = 0; i < ranges.Count; i++)
            {
                ranges[i].Font.Name = "MongolianScript";
                ranges[i].Text = converted[i];
            }
            MessageBox.Show(Resources.FileConverted, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>The range without the paragraph marks, cell marks and spaces at its ends, which stay as they are.</summary>
        private static Range Trimmed(Document document, Range range)
        {
            char[] marks = { '\u0007', '\r', ' ', '\n' };
            string text = range.Text;
            int lead = text.Length - text.TrimStart(marks).Length;
            int trail = text.Length - text.TrimEnd(marks).Length;
            return document.Range(range.Start + lead, Math.Max(range.Start + lead, range.End - trail));
        }
    }
}

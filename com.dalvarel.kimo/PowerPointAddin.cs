/*
 * Converts text in the active PowerPoint presentation and writes the results back in the
 * MongolianScript font, with one flow for Cyrillic text and one for any non-empty text. Each entry
 * method asks the user to confirm, then takes either the selected text or every range gathered by
 * CollectTextRanges, filters and deduplicates those ranges, and copies their trimmed text into
 * plain strings. A background task converts the strings one by one while a modal progress dialog
 * blocks the calling thread. The worker reports progress and closes that dialog, and a shared
 * CancellationToken carries an abort back to it. Ranges are rewritten only after the worker
 * returns success.
 */
using NetOffice;
using NetOffice.PowerPointApi;
using NetOffice.PowerPointApi.Enums;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.dalvarel.kimo.Properties;

namespace com.dalvarel.kimo
{
  internal class PowerPointAddin
	{
		public async void ConvertToMongolianScript(NetOffice.PowerPointApi.Application app)
		{
			try
			{
				KimoConvertForm form = new KimoConvertForm();
				DialogResult result = form.ShowDialog();

				// The checkbox states are read before the form is disposed. Any result other than
				// Yes returns before the presentation is touched.
				bool useVariableWords = form.checkBox1.Checked;
				bool convertNumbers = form.checkBox2.Checked;
				form.Dispose();
				if (result != DialogResult.Yes)
				{
					return;
				}

				Selection selection = app.ActiveWindow.Selection;
				var textRanges = new List<TextRange>();

				var presentation = app.ActivePresentation;
				// A text selection converts only that range. Any other selection type converts
				// every eligible range in the whole presentation.
				if (selection.Type == PpSelectionType.ppSelectionText)
				{
					textRanges.Add(selection.TextRange);
				}
				else
				{
					// Collect text in text Shapes
					textRanges = CollectTextRanges(presentation);
				}

				// Keep only the texts in Cyrillic
				textRanges.RemoveAll(range => !ConverterAPI.ContainsCyrillic(range.Text));

				// This keeps the same text from being rewritten twice when two collected range
				// objects point at the same text.
				textRanges = DeduplicateRanges(textRanges);

				if (textRanges.Count == 0)
				{
					MessageBox.Show(Resources.NoTextToConvert, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}


				// Convert
				var progressForm = new ConvertProgress();
				// The maximum equals the number of texts, so the worker's Report(i + 1, count)
				// fills the bar exactly at the last text.
				progressForm.progressBar1.Maximum = textRanges.Count;

				var cts = new System.Threading.CancellationTokenSource();
				var ct = cts.Token;

				// The strings are copied here so the worker gets plain text rather than COM
				// ranges. Bell, CR, space and newline characters are stripped from both ends, so
				// "Сайн\r" is sent as "Сайн".
				List<string> texts = textRanges.ConvertAll(range => range.Text.Trim('\u0007', '\r', ' ', '\n'));

				var conversionTask = System.Threading.Tasks.Task.Run(() => ConvertTexts(app, texts, useVariableWords, convertNumbers, progressForm, ct));

				// This blocks until the worker closes the form or the user aborts. On Abort the
				// token is cancelled so the worker stops at its next check, and no range is
				// written.
				DialogResult dialogResult = progressForm.ShowDialog();
				progressForm.Dispose();

				if (dialogResult == DialogResult.Abort)
				{
					cts.Cancel(); 
					return;
				}

				// The converted array is indexed like textRanges, so element i replaces the text
				// of range i.
				var (converted, success) = conversionTask.GetAwaiter().GetResult(); // Wait for conversion to complete

				if (!success)
				{
					cts.Cancel(); 
					return;
				}

				for (int i = 0; i < textRanges.Count; i++)
				{
					var range = textRanges[i];
					range.Font.Name = "MongolianScript";
					range.Text = converted[i];
				}
				MessageBox.Show(Resources.FileConverted, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception exc)
			{
				System.Threading.Tasks.Task.Run(() => ControlAPI.SendException(exc));
				MessageBox.Show(Resources.ErrorInKimo, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Walks the shapes on every slide. It takes the whole text frame of text boxes,
		/// placeholders and auto shapes only when they report having text. For tables it adds every
		/// cell's range without checking it, and the callers' filters drop the empty cells
		/// afterwards.
		/// </summary>
		internal List<TextRange> CollectTextRanges(Presentation presentation)
		{
			var textRanges = new List<TextRange>();

			// Loop through all slides
			foreach (Slide slide in presentation.Slides)
			{
				foreach (var shape in slide.Shapes)
				{
					if (shape.Type == NetOffice.OfficeApi.Enums.MsoShapeType.msoTextBox || shape.Type == NetOffice.OfficeApi.Enums.MsoShapeType.msoPlaceholder ||
						shape.Type == NetOffice.OfficeApi.Enums.MsoShapeType.msoAutoShape)
					{
						if (shape.HasTextFrame == NetOffice.OfficeApi.Enums.MsoTriState.msoTrue && shape.TextFrame.HasText == NetOffice.OfficeApi.Enums.MsoTriState.msoTrue)
						{
							textRanges.Add(shape.TextFrame.TextRange);
						}
					}
					if (shape.HasTable == NetOffice.OfficeApi.Enums.MsoTriState.msoTrue)
					{
						foreach (Row row in shape.Table.Rows)
						{
							foreach (Cell cell in row.Cells)
							{
								textRanges.Add(cell.Shape.TextFrame.TextRange);
							}
						}
					}
				}
			}
			return textRanges;
		}




		/// <summary>
		/// Runs on the background task. Each text is passed to ConverterAPI.Convert on its own task
		/// and waited for synchronously, so the texts are converted strictly in order. A non-empty
		/// error string stops the loop and returns success false with the later slots left null.
		/// The finally block closes the progress form on every path, which is what lets the
		/// caller's ShowDialog return.
		/// </summary>
		internal (string[], bool success) ConvertTexts(NetOffice.PowerPointApi.Application app, List<string> texts, bool shouldUseVariable, bool convertNumbers, ConvertProgress progressForm, System.Threading.CancellationToken ct)
		{
			string[] converted = new string[texts.Count];
			bool success = true;

			try
			{
				// A cancel that arrives before the first text returns at once with an all-null
				// array.
				ct.ThrowIfCancellationRequested(); // Exit if canceled
				for (int i = 0; i < texts.Count; i++)
				{
					if (ct.IsCancellationRequested)
					{
						ct.ThrowIfCancellationRequested();
					}

					var (result, error) = System.Threading.Tasks.Task.Run(() => ConverterAPI.Convert(texts[i], shouldUseVariable, convertNumbers)).GetAwaiter().GetResult();

					if (error != "")
					{
						// DefaultDesktopOnly shows the box without an owner window, since this
						// runs off the UI thread.
						MessageBox.Show(Resources.ErrorInKimo, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
						success = false;
						break;
					}

					converted[i] = result;

					if (ct.IsCancellationRequested)
					{
						ct.ThrowIfCancellationRequested();
					}
					// Progress counts finished texts: after the first of four texts the report is
					// 1 of 4.
					progressForm.Report(i + 1, texts.Count);
				}
			}
			catch (OperationCanceledException)
			{
				// Conversion was canceled
				return (converted, false);
			}
			catch (Exception ex)
			{
				System.Threading.Tasks.Task.Run(() => ControlAPI.SendException(ex));
				MessageBox.Show(Resources.ErrorInKimo, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return (converted, false);
			}
			finally
			{
				// Close the progress form when done
				progressForm.Close();
			}

			return (converted, success);
		}


        /// <summary>
        /// Removes duplicate TextRange objects by comparing COM references and text position in their frame.
        /// </summary>
        private static List<TextRange> DeduplicateRanges(List<TextRange> ranges)
        {
            var unique = new List<TextRange>();
            foreach (var range in ranges)
            {
                bool isDuplicate = false;
                // Each range is compared with every range already kept. First occurrences
                // therefore win and the original order is preserved. For n ranges this costs up to
                // n(n−1)/2 comparisons.
                foreach (var existing in unique)
                {
                    // Compare COM references first, then fall back to text comparison
                    if ((COMObject)range == (COMObject)existing)
                    {
                        isDuplicate = true;
                        break;
                    }

                    // Compare by text frame, start position and text content
                    if ((COMObject)range.Parent == (COMObject)existing.Parent && range.Start == existing.Start && range.Text == existing.Text)
                    {
                        // For example, two range objects from the same frame that both start at 1
                        // and hold equal text count as one.
                        isDuplicate = true;
                        break;
                    }
                }
                if (!isDuplicate)
                {
                    unique.Add(range);
                }
            }
            return unique;
        }

        /// <summary>
        /// Follows the same flow as ConvertToMongolianScript with two differences. Confirmation
        /// comes from a Yes/No message box with no options. Ranges are kept whenever their text is
        /// non-empty, not only when they contain Cyrillic.
        /// </summary>
        public async void ConvertBaitiToTungaamal(NetOffice.PowerPointApi.Application app)
		{
			try
			{
				DialogResult result = MessageBox.Show(Resources.AgreeToConvertUnicode, "Microsoft Office Word", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if (result != DialogResult.Yes)
				{
					return;
				}

				Selection selection = app.ActiveWindow.Selection;
				var textRanges = new List<TextRange>();

				var presentation = app.ActivePresentation;
				if (selection.Type == PpSelectionType.ppSelectionText)
				{
					textRanges.Add(selection.TextRange);
				}
				else
				{
					// Collect text in text Shapes
					textRanges = CollectTextRanges(presentation);
				}

				// Only zero-length text is dropped here. A range holding just "\r" has length 1,
				// so it is kept and sent as an empty string after trimming.
				textRanges.RemoveAll(range => range.Text.Length == 0);
				textRanges = DeduplicateRanges(textRanges);

				if (textRanges.Count == 0)
				{
					MessageBox.Show(Resources.NoTextToConvert, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}

				// Convert  
				var progressForm = new ConvertProgress();
				progressForm.progressBar1.Maximum = textRanges.Count;

				var cts = new System.Threading.CancellationTokenSource();
				var ct = cts.Token;

				List<string> texts = textRanges.ConvertAll(range => range.Text.Trim('\u0007', '\r', ' ', '\n'));

				var conversionTask = System.Threading.Tasks.Task.Run(() => FixTexts(app, texts, progressForm, ct));

				DialogResult dialogResult = progressForm.ShowDialog();
				progressForm.Dispose();

				if (dialogResult == DialogResult.Abort)
				{
					cts.Cancel(); 
					return;
				}

				var (converted, success) = conversionTask.GetAwaiter().GetResult(); // Wait for conversion to complete

				if (!success)
				{
					cts.Cancel();
					return;
				}

				for (int i = 0; i < textRanges.Count; i++)
				{
					var range = textRanges[i];
					range.Font.Name = "MongolianScript";
					range.Text = converted[i];
				}
				MessageBox.Show(Resources.FileConverted, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception exc)
			{
				System.Threading.Tasks.Task.Run(() => ControlAPI.SendException(exc));
				MessageBox.Show(Resources.ErrorInKimo, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Mirrors ConvertTexts but calls ConverterAPI.ConvertBaitiToTungaamal and takes no
		/// options. On the error and cancel paths the progress form is closed inside the branch and
		/// then again in finally.
		/// </summary>
		internal (string[], bool success) FixTexts(NetOffice.PowerPointApi.Application app, List<string> texts, ConvertProgress progressForm, System.Threading.CancellationToken ct)
		{
			string[] converted = new string[texts.Count];
			bool success = true;

			try
			{
				ct.ThrowIfCancellationRequested(); // Exit if canceled
				for (int i = 0; i < texts.Count; i++)
				{
					if (ct.IsCancellationRequested)
					{
						ct.ThrowIfCancellationRequested();
					}

					var (result, error) = System.Threading.Tasks.Task.Run(() => ConverterAPI.ConvertBaitiToTungaamal(texts[i])).GetAwaiter().GetResult();

					// An empty error string means success. Anything else aborts the whole batch,
					// so no range is rewritten.
					if (error != "")
					{
						progressForm.Close();
						MessageBox.Show(Resources.ErrorInKimo, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
						success = false;
						break;
					}

					converted[i] = result;

					if (ct.IsCancellationRequested)
					{
						ct.ThrowIfCancellationRequested();
					}
					progressForm.Report(i + 1, texts.Count);
				}
			}
			catch (OperationCanceledException)
			{
				// Conversion was canceled
				progressForm.Close();
				return (converted, false);
			}
			catch (Exception ex)
			{
				System.Threading.Tasks.Task.Run(() => ControlAPI.SendException(ex));
				MessageBox.Show(Resources.ErrorInKimo, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				progressForm.Close();
				return (converted, false);
			}
			finally
			{
				// Close the progress form when done
				progressForm.Close();
			}

			// This is reached after the loop completes or after an error break. In the break case
			// success is false and the caller writes nothing.
			return (converted, success);
		}
	}
}

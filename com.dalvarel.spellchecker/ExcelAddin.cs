/*
 * Converts the text of every worksheet in the active workbook through CharsetConverter.win2utf8 once
 * the user confirms, and can also open the spreadsheet's spelling check. convertToUtf8 walks each
 * sheet's used range cell by cell. It then rewrites the text of autoshapes and text boxes, and
 * finally shows either a success or an error message. checkDoc sends the F7 key to the application
 * and logs any failure rather than showing it.
 */
using com.dalvarel.spellchecker.Properties;
using NetOffice.ExcelApi;
using System;
using System.Timers;
using System.Windows.Forms;

namespace com.dalvarel.spellchecker
{
    internal class ExcelAddin
    {
        public void convertToUtf8(NetOffice.ExcelApi.Application app)
        {
            // Only a Yes answer starts the conversion; No leaves the workbook untouched.
            if (MessageBox.Show(Resources.AgreeToConvertUnicode, "Microsoft Office Excel", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                // Any exception ends the whole pass, so later sheets stay unconverted while values
                // already written remain changed.
                try
                {
                    app.SendKeys("{ENTER}");
                    // Missing.Value passed as both Characters arguments makes the call cover the
                    // shape's whole text.
                    object missing = System.Reflection.Missing.Value;
                    Worksheet sheet;
                    foreach (var item in app.ActiveWorkbook.Sheets)
                    {
                        sheet = item as Worksheet;
                        // A chart sheet has no cells or text shapes of its own.
                        if (sheet == null)
                        {
                            continue;
                        }
                        int row = sheet.UsedRange.Row;
                        int column = sheet.UsedRange.Column;
                        // The used range may not start at row 1; one starting at row 3 and
                        // spanning 5 rows gives lastRow = 5 + 3 - 1 = 7, so rows 3 to 7 are
                        // visited.
                        int lastRow = (sheet.UsedRange.Rows.Count + row) - 1;
                        int lastColumn = (sheet.UsedRange.Columns.Count + column) - 1;
                        for (int i = row; i <= lastRow; i++)
                        {
                            for (int j = column; j <= lastColumn; j++)
                            {
                                // Numbers, booleans and empty cells are skipped; only string
                                // values are rewritten.
                                if (sheet.Cells[i, j].Value2 is string)
                                {
                                    string converted = CharsetConverter.win2utf8((string)sheet.Cells[i, j].Value2);
                                    Range range = sheet.Cells[i, j] as Range;
                                    string value = converted;
                                    // A null conversion result is written as an empty string,
                                    // which clears the cell.
                                    if (converted == null)
                                    {
                                        value = "";
                                    }
                                    range.Value2 = value;
                                }
                            }
                        }
                        foreach (Shape shape in sheet.Shapes)
                        {
                            // Shapes of any other type are left as they are.
                            if ((shape.Type != NetOffice.OfficeApi.Enums.MsoShapeType.msoAutoShape) && (shape.Type != NetOffice.OfficeApi.Enums.MsoShapeType.msoTextBox))
                            {
                                continue;
                            }
                            string text = CharsetConverter.win2utf8(shape.TextFrame.Characters(missing, missing).Text);
                            shape.TextFrame.Characters(missing, missing).Text = text;
                        }
                    }
                    MessageBox.Show(Resources.FileConverted, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                catch
                {
                    MessageBox.Show(Resources.ErrorInUtf8, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }


        internal void checkDoc(NetOffice.ExcelApi.Application app)
        {
            try
            {
                app.SendKeys("{F7}");
                System.Timers.Timer timer = new System.Timers.Timer(100.0) { AutoReset = false };
                timer.Elapsed += (Sender, ent) => { };
                timer.Start();
            }
            catch (Exception exception)
            {
                // Failures are only logged; the user sees no message.
                Utility.writeLog(exception.Message, true);
            }
        }
    }
}

/*
 * After a Yes/No confirmation, walks every slide of the active presentation and passes its text
 * through CharsetConverter.win2utf8, writing each result back in place. It covers text in text
 * boxes, autoshapes and placeholders, every table cell, string cells in the worksheets behind
 * charts, and placeholder text on notes pages. One try block wraps the whole walk, so an exception
 * ends it and reports the exception text to the user.
 */
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi.Enums;
using System;
using System.Windows.Forms;

namespace com.dalvarel.spellchecker
{
    class PowerPointAddin
    {
        public void convertToUtf8(NetOffice.PowerPointApi.Application app)
        {
            // Any answer other than Yes returns at once and leaves the presentation untouched.
            if (MessageBox.Show(com.dalvarel.spellchecker.Properties.Resources.AgreeToConvertUnicode,
                "Microsoft Office PowerPoint", MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                // Changes are written back shape by shape and nothing is rolled back, so text
                // converted before an exception stays converted.
                try
                {
                    foreach (NetOffice.PowerPointApi.Slide slide in app.ActivePresentation.Slides)
                    {
                        foreach (NetOffice.PowerPointApi.Shape shape in slide.Shapes)
                        {                         
                            // The type filter only limits this text-frame step; the table and
                            // chart checks below run for every shape, whatever its type.
                            if (shape.Type == MsoShapeType.msoTextBox || 
                                shape.Type == MsoShapeType.msoAutoShape || 
                                shape.Type == MsoShapeType.msoPlaceholder)
                            {
                                
                                // The && short-circuit keeps TextFrame from being read on shapes
                                // that lack one, and frames with no text are skipped.
                                if (shape.HasTextFrame == NetOffice.OfficeApi.Enums.MsoTriState.msoTrue && shape.TextFrame.HasText == NetOffice.OfficeApi.Enums.MsoTriState.msoTrue)
                                {
                                    string txt = CharsetConverter.win2utf8(shape.TextFrame.TextRange.Text);
                                    shape.TextFrame.TextRange.Text = txt;
                                }
                            }

                            if (shape.HasTable == NetOffice.OfficeApi.Enums.MsoTriState.msoTrue)
                            {
                                // Table cells are converted without a HasText check, so empty
                                // cells also go through the converter.
                                foreach (NetOffice.PowerPointApi.Row row in shape.Table.Rows)
                                {
                                    foreach (NetOffice.PowerPointApi.Cell cell in row.Cells)
                                    {
                                        string txt = CharsetConverter.win2utf8(cell.Shape.TextFrame.TextRange.Text);
                                        cell.Shape.TextFrame.TextRange.Text = txt;
                                    }
                                }
                            }

                            if(shape.HasChart == NetOffice.OfficeApi.Enums.MsoTriState.msoTrue)
                            {
                                NetOffice.PowerPointApi.ChartData chartData = shape.Chart.ChartData;
                                // The chart's data is reached through the Workbook that follows
                                // this Activate call, and that workbook is closed after all its
                                // sheets are done.
                                chartData.Activate();
                                foreach (NetOffice.ExcelApi.Worksheet sheet in ((NetOffice.ExcelApi.Workbook)chartData.Workbook).Sheets)
                                {
                                    // Working with cells
                                    int rFirst = sheet.UsedRange.Row; // Start Row
                                    // UsedRange need not start at A1, so the bounds come from its
                                    // first row and column plus its size.
                                    int cFirst = sheet.UsedRange.Column; // Start Column
                                    // For a used range starting at B3 with 4 rows and 2 columns,
                                    // rFirst is 3 and rLast is 3 + 4 - 1 = 6.
                                    int rLast = sheet.UsedRange.Rows.Count + rFirst - 1; // End Row
                                    // With the same range, cFirst is 2 and cLast is 2 + 2 - 1 = 3,
                                    // so the loops visit rows 3 to 6 and columns 2 to 3.
                                    int cLast = sheet.UsedRange.Columns.Count + cFirst - 1; // End Column
                                    for (int rCnt = rFirst; rCnt <= rLast; rCnt++)
                                    {
                                        for (int cCnt = cFirst; cCnt <= cLast; cCnt++)
                                        {
                                            // Only string values are converted; numbers, dates and
                                            // empty cells are left as they are.
                                            if (sheet.Cells[rCnt, cCnt].Value2 is string) // checking whether cell contains string data
                                            {
                                                string txt = CharsetConverter.win2utf8((string)sheet.Cells[rCnt, cCnt].Value2);
                                                // A null result from the converter is stored as an
                                                // empty string.
                                                sheet.Cells[rCnt, cCnt].Value2 = txt != null ? txt : "";
                                            }
                                        }
                                    }
                                }
                                ((NetOffice.ExcelApi.Workbook)chartData.Workbook).Close();
                            }
                        }

                        // On notes pages only placeholder shapes that have text are converted;
                        // tables and charts there are not visited.
                        foreach (NetOffice.PowerPointApi.Shape shape in slide.NotesPage.Shapes)
                        {
                            if (shape.Type == MsoShapeType.msoPlaceholder)
                            {
                                if (shape.HasTextFrame == NetOffice.OfficeApi.Enums.MsoTriState.msoTrue && shape.TextFrame.HasText == NetOffice.OfficeApi.Enums.MsoTriState.msoTrue)
                                {
                                    string txt = CharsetConverter.win2utf8(shape.TextFrame.TextRange.Text);
                                    shape.TextFrame.TextRange.Text = txt;
                                }
                            }
                        }
                    }
                    // PowerPoint is activated again before the success message, after chart data
                    // workbooks may have been opened.
                    app.Activate();
                    MessageBox.Show(com.dalvarel.spellchecker.Properties.Resources.FileConverted,
                        com.dalvarel.spellchecker.Properties.Resources.ValmerelTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);

                }
                catch (Exception ex)
                {
                    // The error text is the resource message followed directly by the exception
                    // message.
                    MessageBox.Show(com.dalvarel.spellchecker.Properties.Resources.ErrorInUtf8 + ex.Message,
                        com.dalvarel.spellchecker.Properties.Resources.ValmerelTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
    }
}

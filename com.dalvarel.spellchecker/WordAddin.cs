/*
 * Runs two actions on the active Word document: a whole-document text conversion and a spelling
 * pass. convertToUtf8 asks for confirmation, exports the content as XML, swaps some font names,
 * passes the text through CharsetConverter.win2utf8 and writes it back. checkDoc starts Word's
 * spell check and reports when it finishes.
 */
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using System;
using System.Windows.Forms;

namespace com.dalvarel.spellchecker
{
    class WordAddin
    {
        internal void convertToUtf8(NetOffice.WordApi.Application app)
        {
            Document currentDoc = app.ActiveDocument;
            if (MessageBox.Show(currentDoc.Name +  Properties.Resources.AgreeToConvertUnicode, "Microsoft Office Word", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                try
                {
                    // Passing false exports Word's formatting markup along with the text, so
                    // InsertXML can restore a formatted body.
                    string textBefore = currentDoc.Content.get_XML(false);
                    //Fix allowd fonts
                    string tmpTexts = textBefore.Replace("Arial Mon","Arial").Replace("Times New Roman Mon", "Times New Roman").Replace("PragmaticaCTT","Tahoma");
                    string textAfter = CharsetConverter.win2utf8(tmpTexts);
                    // Inserting over the whole Content range replaces the document body with the
                    // converted XML.
                    currentDoc.Content.InsertXML(textAfter);

                    currentDoc.Activate();
                    MessageBox.Show(Properties.Resources.FileConverted, Properties.Resources.ValmerelTitle, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                catch
                {
                    // Any exception during export, conversion or insert shows this message instead
                    // of the success dialog.
                    MessageBox.Show(Properties.Resources.ErrorInUtf8, Properties.Resources.ValmerelTitle, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        internal void checkDoc(NetOffice.WordApi.Application app)
        {
            try
            {
                Document currentDoc = app.ActiveDocument;
                currentDoc.CheckSpelling();
                // The completion message appears only when Word reports the document as
                // spell-checked after the pass; errors are logged.
                if (currentDoc.SpellingChecked)
                {
                    MessageBox.Show(Properties.Resources.CompletedTheDoc, Properties.Resources.ValmerelTitle, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                Utility.writeLog(ex.Message);
            }
        }

    }
}

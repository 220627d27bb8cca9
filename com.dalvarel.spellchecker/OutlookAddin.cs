/*
 * Acts on the mail item open in the active Outlook inspector through NetOffice: it converts the
 * body text's encoding or runs a spell check on it. Both public methods take the inspector's
 * WordEditor as a raw COM object and wrap it in a NetOffice Word Document. Any exception during
 * the work is logged through Utility.writeLog instead of being raised. The static Instance and
 * Invoker members hold the COM object whose invoker is used for late-bound calls.
 */
using System;
using System.Security.Principal;
using System.Windows.Forms;
using NetOffice.OutlookApi;
using NetOffice.WordApi;

namespace com.dalvarel.spellchecker
{
    class OutlookAddin
    {
        /// <summary>
        /// Once set to a non-null value, the stored COM object serves as the source of Invoker.
        /// </summary>
        private static NetOffice.COMObject _instance;
        internal static NetOffice.COMObject Instance
        {
            get
            {
                return _instance;
            }
            // Assignment only takes effect when the slot is empty or the new value is null, so the
            // first non-null object stays until it is cleared with null.
            set
            {
                if (null == value || null == _instance)
                    _instance = value;
            }
        }

        /// <summary>
        /// Uses the stored object's invoker, or NetOffice's default invoker while Instance is null.
        /// </summary>
        internal static NetOffice.Invoker Invoker
        {
            get
            {
                if (null != _instance)
                    return _instance.Invoker;
                else
                    return NetOffice.Invoker.Default;
            }
        }

        /// <summary>
        /// Rewrites the open item's body text with CharsetConverter.win2utf8 applied and confirms
        /// with a message box; nothing happens when WordEditor returns null.
        /// </summary>
        public void convertToUtf8(NetOffice.OutlookApi.Application app)
        {
            object item = null;
            try
            {
                _Inspector inspector = app.ActiveInspector();

                // WordEditor is read late-bound, so the raw COM object comes back untyped.
                item = Invoker.PropertyGet(inspector, "WordEditor", null);

                if (item != null)
                {
                    object[] parameters = new object[3];
                    parameters[0] = inspector;
                    parameters[1] = item;
                    parameters[2] = item.GetType();

                    // The arguments are parent object, COM proxy and proxy type, which the
                    // Document constructor uses to wrap the raw editor object.
                    Document doc = Activator.CreateInstance(typeof(Document), parameters) as Document;

                    string docStr = CharsetConverter.win2utf8(doc.Content.Text);

                    doc.Content.Text = docStr;
                    MessageBox.Show(Properties.Resources.FileConverted, Properties.Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception e)
            {
                Utility.writeLog(e.Message, true);
            }
        }

        /// <summary>
        /// Runs spell checking on the open item's editor document and shows a completion message
        /// only when the document reports its spelling as checked afterwards.
        /// </summary>
        public void checkDoc(NetOffice.OutlookApi.Application app)
        {
            Document doc = null;
            object item = null;
            try
            {
                _Inspector inspector = app.ActiveInspector();

                item = Invoker.PropertyGet(inspector, "WordEditor", null);

                if (item != null)
                {
                    object[] parameters = new object[3];
                    parameters[0] = inspector;
                    parameters[1] = item;
                    parameters[2] = item.GetType();

                    doc = Activator.CreateInstance(typeof(Document), parameters) as Document;

                    if (doc != null)
                    {
                        doc.CheckSpelling();
                        // SpellingChecked is read after CheckSpelling returns, so the message
                        // appears only when the check finished with the document marked as
                        // checked.
                        if (doc.SpellingChecked)
                        {
                            MessageBox.Show(Properties.Resources.CompletedTheDoc, Properties.Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utility.writeLog(e.Message, true);
            }
        }
    }
}

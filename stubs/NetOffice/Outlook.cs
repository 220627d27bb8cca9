// Stand-in for NetOffice's OutlookApi: an inspector on a mail whose body is a stand-in Word document,
// reached late-bound through its "WordEditor" property, as in Outlook.
namespace NetOffice.OutlookApi
{
    public class Application : COMObject
    {
        private _Inspector inspector;

        public _Inspector ActiveInspector()
        {
            return inspector;
        }

        /// <summary>The host opens a mail for editing.</summary>
        public void Open(string body)
        {
            var word = new WordApi.Application();
            inspector = new _Inspector(word.Open(body, false, "Message"));
        }
    }

    public class _Inspector : COMObject
    {
        internal _Inspector(WordApi.Document wordEditor)
        {
            WordEditor = wordEditor;
        }

        public object WordEditor { get; private set; }
    }
}

namespace NetOffice.OutlookApi.Enums
{
    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
}

using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
namespace com.dalvarel.spellchecker.PelribexToliService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "PelribexDictServiceBinding", Namespace = "http://old.dictionary.example/wsdl")]
    public class PelribexDictService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        public PelribexDictService()
        {
            this.Url = global::com.dalvarel.spellchecker.Properties.Settings.Default.ValmeRelExcelPlugin_PelribexToliService_PelribexDictService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true))
            {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else
            {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        private new string Url
        {
            get
            {
                return base.Url;
            }
            set
            {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true)
                            && (this.useDefaultCredentialsSetExplicitly == false))
                            && (this.IsLocalFileSystemWebService(value) == false)))
                {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        private new bool UseDefaultCredentials
        {
            get
            {
                return base.UseDefaultCredentials;
            }
            set
            {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        private System.Threading.SendOrPostCallback getWordFromPelribexDictOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
                
        private event getWordFromPelribexDictCompletedEventHandler getWordFromPelribexDictCompleted;
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://old.dictionary.example/service/index.php/getWordFromPelribexDict", RequestNamespace = "http://old.dictionary.example/wsdl", ResponseNamespace = "http://old.dictionary.example/wsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string[] getWordFromPelribexDict(string wordstr, string direction)
        {
            try
            {
                object[] results = this.Invoke("getWordFromPelribexDict", new object[] {
                        wordstr,
                        direction});
                return ((string[])(results[0]));
            }
            catch (Exception ex)
            {
                Utility.writeLog("toli: " + ex.Message);
                return null;
            }
        }

        private void getWordFromPelribexDictAsync(string wordstr, string direction)
        {
            this.getWordFromPelribexDictAsync(wordstr, direction, null);
        }
        
        private void getWordFromPelribexDictAsync(string wordstr, string direction, object userState)
        {
            if ((this.getWordFromPelribexDictOperationCompleted == null))
            {
                this.getWordFromPelribexDictOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetWordFromPelribexDictOperationCompleted);
            }
            this.InvokeAsync("getWordFromPelribexDict", new object[] {
                        wordstr,
                        direction}, this.getWordFromPelribexDictOperationCompleted, userState);
        }

        private void OngetWordFromPelribexDictOperationCompleted(object arg)
        {
            if ((this.getWordFromPelribexDictCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getWordFromPelribexDictCompleted(this, new getWordFromPelribexDictCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        private void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }

        private bool IsLocalFileSystemWebService(string url)
        {
            if (((url == null)
                        || (url == string.Empty)))
            {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024)
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0)))
            {
                return true;
            }
            return false;
        }
    }
}
namespace com.dalvarel.spellchecker.PelribexToliService
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    internal delegate void getWordFromPelribexDictCompletedEventHandler(object sender, getWordFromPelribexDictCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class getWordFromPelribexDictCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {

        private object[] results;

        internal getWordFromPelribexDictCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }
        
        internal string[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((string[])(this.results[0]));
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace com.dalvarel.spellchecker.ValmeRelService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ValmeRelServiceBinding", Namespace="http://spell.vendor.example/wsdl")]
    internal class ValmeRelService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback addWordOperationCompleted;
        
        private System.Threading.SendOrPostCallback addWordV14OperationCompleted;

        private System.Threading.SendOrPostCallback sendErrorListOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;

        public ValmeRelService() {
            this.Url = global::com.dalvarel.spellchecker.Properties.Settings.Default.ValmeRelExcelPlugin_ValmeRelService_ValmeRelService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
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
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        private new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        private event addWordCompletedEventHandler addWordCompleted;

        private event addWordV14CompletedEventHandler addWordV14Completed;
                
        private event sendErrorListCompletedEventHandler sendErrorListCompleted;
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://spell.vendor.example/services/crowdword.php/addWord", RequestNamespace="http://spell.vendor.example/wsdl", ResponseNamespace="http://spell.vendor.example/wsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        private string addWord(string wordstr, string sentBy) {
            object[] results = this.Invoke("addWord", new object[] {
                        wordstr,
                        sentBy});
            return ((string)(results[0]));
        }
        
        private void addWordAsync(string wordstr, string sentBy) {
            this.addWordAsync(wordstr, sentBy, null);
        }
        
        private void addWordAsync(string wordstr, string sentBy, object userState) {
            if ((this.addWordOperationCompleted == null)) {
                this.addWordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddWordOperationCompleted);
            }
            this.InvokeAsync("addWord", new object[] {
                        wordstr,
                        sentBy}, this.addWordOperationCompleted, userState);
        }
        
        private void OnaddWordOperationCompleted(object arg) {
            if ((this.addWordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addWordCompleted(this, new addWordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://spell.vendor.example/services/crowdword.php/addWordV14", RequestNamespace="http://spell.vendor.example/wsdl", ResponseNamespace="http://spell.vendor.example/wsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        private string addWordV14(string[] words, string sentBy) {
            object[] results = this.Invoke("addWordV14", new object[] {
                        words,
                        sentBy});
            return ((string)(results[0]));
        }
        
        private void addWordV14Async(string[] words, string sentBy) {
            this.addWordV14Async(words, sentBy, null);
        }
        
        private void addWordV14Async(string[] words, string sentBy, object userState) {
            if ((this.addWordV14OperationCompleted == null)) {
                this.addWordV14OperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddWordV14OperationCompleted);
            }
            this.InvokeAsync("addWordV14", new object[] {
                        words,
                        sentBy}, this.addWordV14OperationCompleted, userState);
        }
        
        private void OnaddWordV14OperationCompleted(object arg) {
            if ((this.addWordV14Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addWordV14Completed(this, new addWordV14CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://spell.vendor.example/services/crowdword.php/sendErrorList", RequestNamespace="http://spell.vendor.example/wsdl", ResponseNamespace="http://spell.vendor.example/wsdl")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        private string sendErrorList(string[] words) {
            object[] results = this.Invoke("sendErrorList", new object[] {
                        words});
            return ((string)(results[0]));
        }
        
        private void sendErrorListAsync(string[] words) {
            this.sendErrorListAsync(words, null);
        }
        
        private void sendErrorListAsync(string[] words, object userState) {
            if ((this.sendErrorListOperationCompleted == null)) {
                this.sendErrorListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendErrorListOperationCompleted);
            }
            this.InvokeAsync("sendErrorList", new object[] {
                        words}, this.sendErrorListOperationCompleted, userState);
        }
        
        private void OnsendErrorListOperationCompleted(object arg) {
            if ((this.sendErrorListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendErrorListCompleted(this, new sendErrorListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        private void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    internal class addWordCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal addWordCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        private string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    internal class addWordV14CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal addWordV14CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        private string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}

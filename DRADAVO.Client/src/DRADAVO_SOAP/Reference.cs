namespace DRADAVO.Client.DRADAVO_SOAP {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Proxy of the TORTEBEX web service (SOAP 1.1, document/literal, namespace http://norlaza.net/).
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="TORTEBEXServicesSoap", Namespace="http://norlaza.net/")]
    public partial class TORTEBEXServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public TORTEBEXServices() {
            this.Url = global::DRADAVO.Client.Properties.Settings.Default.DRADAVO_Client_DRADAVO_SOAP_TORTEBEXServices;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://norlaza.net/Login", RequestNamespace="http://norlaza.net/", ResponseNamespace="http://norlaza.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Login(string username, string password) {
            object[] results = this.Invoke("Login", new object[] {
                        username,
                        password});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://norlaza.net/GetClientConfig", RequestNamespace="http://norlaza.net/", ResponseNamespace="http://norlaza.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ClientConfig GetClientConfig() {
            object[] results = this.Invoke("GetClientConfig", new object[0]);
            return ((ClientConfig)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://norlaza.net/SetClientConfig", RequestNamespace="http://norlaza.net/", ResponseNamespace="http://norlaza.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetClientConfig(ClientConfig clientConfig) {
            this.Invoke("SetClientConfig", new object[] {
                        clientConfig});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://norlaza.net/CheckReceiveFiles", RequestNamespace="http://norlaza.net/", ResponseNamespace="http://norlaza.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckReceiveFiles() {
            object[] results = this.Invoke("CheckReceiveFiles", new object[0]);
            return ((bool)(results[0]));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://norlaza.net/")]
    public partial class ClientConfig {
        
        public string LocalRoot { get; set; }
        
        public ChannelConfig[] Channels { get; set; }
        
        public bool EnableMailReporting { get; set; }
        
        public bool KeepAlive { get; set; }
        
        public string MailBCCRecipients { get; set; }
        
        public string MailRecipients { get; set; }
        
        public string SMTPServer { get; set; }
        
        public int TCPTimeOut { get; set; }
        
        public int TransferIntervalBusy { get; set; }
        
        public int TransferIntervalIdleMin { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://norlaza.net/")]
    public partial class ChannelConfig {
        
        public string Name { get; set; }
        
        public string Alias { get; set; }
        
        public string LocalSend { get; set; }
        
        public string LocalReceive { get; set; }
        
        public string[] FilePatterns { get; set; }
        
        public string[] CleanPatterns { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CheckReceiveFilesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal CheckReceiveFilesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetAccountCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal GetAccountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetClientConfigCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal GetClientConfigCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetStatusReportCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal GetStatusReportCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetTotalStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal GetTotalStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetUserConfigCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal GetUserConfigCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LoginCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal LoginCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
}

namespace CustomDesktop.CCMMAgentContactWS {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReadContactRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReadContact", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentContactWS.ReadContactRequestBody Body;
        
        public ReadContactRequest() {
        }
        
        public ReadContactRequest(CustomDesktop.CCMMAgentContactWS.ReadContactRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ReadContactRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string id;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string sessionKey;
        
        public ReadContactRequestBody() {
        }
        
        public ReadContactRequestBody(string id, string sessionKey) {
            this.id = id;
            this.sessionKey = sessionKey;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReadContactResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReadContactResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentContactWS.ReadContactResponseBody Body;
        
        public ReadContactResponse() {
        }
        
        public ReadContactResponse(CustomDesktop.CCMMAgentContactWS.ReadContactResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ReadContactResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public CustomDesktop.CCMMAgentContactWS.AWContact ReadContactResult;
        
        public ReadContactResponseBody() {
        }
        
        public ReadContactResponseBody(CustomDesktop.CCMMAgentContactWS.AWContact ReadContactResult) {
            this.ReadContactResult = ReadContactResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CloseContactRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CloseContact", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentContactWS.CloseContactRequestBody Body;
        
        public CloseContactRequest() {
        }
        
        public CloseContactRequest(CustomDesktop.CCMMAgentContactWS.CloseContactRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CloseContactResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CloseContactResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentContactWS.CloseContactResponseBody Body;
        
        public CloseContactResponse() {
        }
        
        public CloseContactResponse(CustomDesktop.CCMMAgentContactWS.CloseContactResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAllClosedReasonCodesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAllClosedReasonCodes", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentContactWS.GetAllClosedReasonCodesRequestBody Body;
        
        public GetAllClosedReasonCodesRequest() {
        }
        
        public GetAllClosedReasonCodesRequest(CustomDesktop.CCMMAgentContactWS.GetAllClosedReasonCodesRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAllClosedReasonCodesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAllClosedReasonCodesResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentContactWS.GetAllClosedReasonCodesResponseBody Body;
        
        public GetAllClosedReasonCodesResponse() {
        }
        
        public GetAllClosedReasonCodesResponse(CustomDesktop.CCMMAgentContactWS.GetAllClosedReasonCodesResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AWContact", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com")]
    public class AWContact : object {
        
        private string mailFromField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string mailFrom {
            get {
                return this.mailFromField;
            }
            set {
                this.mailFromField = value;
            }
        }
        
        private string mailToField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string mailTo {
            get {
                return this.mailToField;
            }
            set {
                this.mailToField = value;
            }
        }
        
        private string mailCCField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string mailCC {
            get {
                return this.mailCCField;
            }
            set {
                this.mailCCField = value;
            }
        }
        
        private string mailBCCField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string mailBCC {
            get {
                return this.mailBCCField;
            }
            set {
                this.mailBCCField = value;
            }
        }
        
        private string subjectField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        private string textField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        private CustomDesktop.CCMMAgentContactWS.ArrayOfAWAttachment attachmentsField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public CustomDesktop.CCMMAgentContactWS.ArrayOfAWAttachment attachments {
            get {
                return this.attachmentsField;
            }
            set {
                this.attachmentsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfAWAttachment", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com", ItemName="AWAttachment")]
    public class ArrayOfAWAttachment : System.Collections.Generic.List<CustomDesktop.CCMMAgentContactWS.AWAttachment> {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AWAttachment", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com")]
    public class AWAttachment : object {
        
        private string displayFileNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string displayFileName {
            get {
                return this.displayFileNameField;
            }
            set {
                this.displayFileNameField = value;
            }
        }
        
        private string internalFilenameField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string internalFilename {
            get {
                return this.internalFilenameField;
            }
            set {
                this.internalFilenameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfAWClosedReasonCode", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com", ItemName="AWClosedReasonCode")]
    public class ArrayOfAWClosedReasonCode : System.Collections.Generic.List<CustomDesktop.CCMMAgentContactWS.AWClosedReasonCode> {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AWClosedReasonCode", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com")]
    public class AWClosedReasonCode : object {
        
    }
}

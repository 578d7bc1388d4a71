namespace CustomDesktop.CCMMAgentEmailWS {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReplyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Reply", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ReplyRequestBody Body;
        
        public ReplyRequest() {
        }
        
        public ReplyRequest(CustomDesktop.CCMMAgentEmailWS.ReplyRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ReplyRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string id;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string subject;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string body;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string sessionKey;
        
        public ReplyRequestBody() {
        }
        
        public ReplyRequestBody(string id, string subject, string body, string sessionKey) {
            this.id = id;
            this.subject = subject;
            this.body = body;
            this.sessionKey = sessionKey;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReplyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReplyResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ReplyResponseBody Body;
        
        public ReplyResponse() {
        }
        
        public ReplyResponse(CustomDesktop.CCMMAgentEmailWS.ReplyResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ReplyResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long ReplyResult;
        
        public ReplyResponseBody() {
        }
        
        public ReplyResponseBody(long ReplyResult) {
            this.ReplyResult = ReplyResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReplyAllRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReplyAll", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ReplyAllRequestBody Body;
        
        public ReplyAllRequest() {
        }
        
        public ReplyAllRequest(CustomDesktop.CCMMAgentEmailWS.ReplyAllRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ReplyAllRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string id;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string subject;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string body;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string sessionKey;
        
        public ReplyAllRequestBody() {
        }
        
        public ReplyAllRequestBody(string id, string subject, string body, string sessionKey) {
            this.id = id;
            this.subject = subject;
            this.body = body;
            this.sessionKey = sessionKey;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReplyAllResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReplyAllResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ReplyAllResponseBody Body;
        
        public ReplyAllResponse() {
        }
        
        public ReplyAllResponse(CustomDesktop.CCMMAgentEmailWS.ReplyAllResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ReplyAllResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long ReplyAllResult;
        
        public ReplyAllResponseBody() {
        }
        
        public ReplyAllResponseBody(long ReplyAllResult) {
            this.ReplyAllResult = ReplyAllResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ForwardRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Forward", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ForwardRequestBody Body;
        
        public ForwardRequest() {
        }
        
        public ForwardRequest(CustomDesktop.CCMMAgentEmailWS.ForwardRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ForwardRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string id;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string subject;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string body;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string mailTo;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string mailCC;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string mailBCC;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string sessionKey;
        
        public ForwardRequestBody() {
        }
        
        public ForwardRequestBody(string id, string subject, string body, string mailTo, string mailCC, string mailBCC, string sessionKey) {
            this.id = id;
            this.subject = subject;
            this.body = body;
            this.mailTo = mailTo;
            this.mailCC = mailCC;
            this.mailBCC = mailBCC;
            this.sessionKey = sessionKey;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ForwardResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ForwardResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ForwardResponseBody Body;
        
        public ForwardResponse() {
        }
        
        public ForwardResponse(CustomDesktop.CCMMAgentEmailWS.ForwardResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ForwardResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long ForwardResult;
        
        public ForwardResponseBody() {
        }
        
        public ForwardResponseBody(long ForwardResult) {
            this.ForwardResult = ForwardResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class OriginateMailRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="OriginateMail", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.OriginateMailRequestBody Body;
        
        public OriginateMailRequest() {
        }
        
        public OriginateMailRequest(CustomDesktop.CCMMAgentEmailWS.OriginateMailRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class OriginateMailRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string subject;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string body;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string mailTo;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string mailCC;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string mailBCC;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string mailFrom;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string charSet;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string username;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string sSkillsetID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string sClosedReasonCode;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string sessionKey;
        
        public OriginateMailRequestBody() {
        }
        
        public OriginateMailRequestBody(string subject, string body, string mailTo, string mailCC, string mailBCC, string mailFrom, string charSet, string username, string sSkillsetID, string sClosedReasonCode, string sessionKey) {
            this.subject = subject;
            this.body = body;
            this.mailTo = mailTo;
            this.mailCC = mailCC;
            this.mailBCC = mailBCC;
            this.mailFrom = mailFrom;
            this.charSet = charSet;
            this.username = username;
            this.sSkillsetID = sSkillsetID;
            this.sClosedReasonCode = sClosedReasonCode;
            this.sessionKey = sessionKey;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class OriginateMailResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="OriginateMailResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.OriginateMailResponseBody Body;
        
        public OriginateMailResponse() {
        }
        
        public OriginateMailResponse(CustomDesktop.CCMMAgentEmailWS.OriginateMailResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class OriginateMailResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ArrayOfString OriginateMailResult;
        
        public OriginateMailResponseBody() {
        }
        
        public OriginateMailResponseBody(CustomDesktop.CCMMAgentEmailWS.ArrayOfString OriginateMailResult) {
            this.OriginateMailResult = OriginateMailResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class OriginateMailWithAttachmentsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="OriginateMailWithAttachments", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.OriginateMailWithAttachmentsRequestBody Body;
        
        public OriginateMailWithAttachmentsRequest() {
        }
        
        public OriginateMailWithAttachmentsRequest(CustomDesktop.CCMMAgentEmailWS.OriginateMailWithAttachmentsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class OriginateMailWithAttachmentsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string subject;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string body;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string mailTo;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string mailCC;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string mailBCC;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string mailFrom;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string charSet;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string username;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string sSkillsetID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string sClosedReasonCode;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string sessionKey;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public CustomDesktop.CCMMAgentEmailWS.ArrayOfAWAttachment attachments;
        
        public OriginateMailWithAttachmentsRequestBody() {
        }
        
        public OriginateMailWithAttachmentsRequestBody(string subject, string body, string mailTo, string mailCC, string mailBCC, string mailFrom, string charSet, string username, string sSkillsetID, string sClosedReasonCode, string sessionKey, CustomDesktop.CCMMAgentEmailWS.ArrayOfAWAttachment attachments) {
            this.subject = subject;
            this.body = body;
            this.mailTo = mailTo;
            this.mailCC = mailCC;
            this.mailBCC = mailBCC;
            this.mailFrom = mailFrom;
            this.charSet = charSet;
            this.username = username;
            this.sSkillsetID = sSkillsetID;
            this.sClosedReasonCode = sClosedReasonCode;
            this.sessionKey = sessionKey;
            this.attachments = attachments;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class OriginateMailWithAttachmentsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="OriginateMailWithAttachmentsResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.OriginateMailWithAttachmentsResponseBody Body;
        
        public OriginateMailWithAttachmentsResponse() {
        }
        
        public OriginateMailWithAttachmentsResponse(CustomDesktop.CCMMAgentEmailWS.OriginateMailWithAttachmentsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReplyWithAttachmentsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReplyWithAttachments", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ReplyWithAttachmentsRequestBody Body;
        
        public ReplyWithAttachmentsRequest() {
        }
        
        public ReplyWithAttachmentsRequest(CustomDesktop.CCMMAgentEmailWS.ReplyWithAttachmentsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ReplyWithAttachmentsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string id;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string subject;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string body;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string sessionKey;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public CustomDesktop.CCMMAgentEmailWS.ArrayOfAWAttachment attachments;
        
        public ReplyWithAttachmentsRequestBody() {
        }
        
        public ReplyWithAttachmentsRequestBody(string id, string subject, string body, string sessionKey, CustomDesktop.CCMMAgentEmailWS.ArrayOfAWAttachment attachments) {
            this.id = id;
            this.subject = subject;
            this.body = body;
            this.sessionKey = sessionKey;
            this.attachments = attachments;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReplyWithAttachmentsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReplyWithAttachmentsResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ReplyWithAttachmentsResponseBody Body;
        
        public ReplyWithAttachmentsResponse() {
        }
        
        public ReplyWithAttachmentsResponse(CustomDesktop.CCMMAgentEmailWS.ReplyWithAttachmentsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReplyAllWithAttachmentsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReplyAllWithAttachments", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ReplyAllWithAttachmentsRequestBody Body;
        
        public ReplyAllWithAttachmentsRequest() {
        }
        
        public ReplyAllWithAttachmentsRequest(CustomDesktop.CCMMAgentEmailWS.ReplyAllWithAttachmentsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ReplyAllWithAttachmentsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string id;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string subject;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string body;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string sessionKey;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public CustomDesktop.CCMMAgentEmailWS.ArrayOfAWAttachment attachments;
        
        public ReplyAllWithAttachmentsRequestBody() {
        }
        
        public ReplyAllWithAttachmentsRequestBody(string id, string subject, string body, string sessionKey, CustomDesktop.CCMMAgentEmailWS.ArrayOfAWAttachment attachments) {
            this.id = id;
            this.subject = subject;
            this.body = body;
            this.sessionKey = sessionKey;
            this.attachments = attachments;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReplyAllWithAttachmentsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ReplyAllWithAttachmentsResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ReplyAllWithAttachmentsResponseBody Body;
        
        public ReplyAllWithAttachmentsResponse() {
        }
        
        public ReplyAllWithAttachmentsResponse(CustomDesktop.CCMMAgentEmailWS.ReplyAllWithAttachmentsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ForwardWithAttachmentsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ForwardWithAttachments", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ForwardWithAttachmentsRequestBody Body;
        
        public ForwardWithAttachmentsRequest() {
        }
        
        public ForwardWithAttachmentsRequest(CustomDesktop.CCMMAgentEmailWS.ForwardWithAttachmentsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ForwardWithAttachmentsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string id;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string subject;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string body;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string mailTo;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string mailCC;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string mailBCC;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string sessionKey;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public CustomDesktop.CCMMAgentEmailWS.ArrayOfAWAttachment attachments;
        
        public ForwardWithAttachmentsRequestBody() {
        }
        
        public ForwardWithAttachmentsRequestBody(string id, string subject, string body, string mailTo, string mailCC, string mailBCC, string sessionKey, CustomDesktop.CCMMAgentEmailWS.ArrayOfAWAttachment attachments) {
            this.id = id;
            this.subject = subject;
            this.body = body;
            this.mailTo = mailTo;
            this.mailCC = mailCC;
            this.mailBCC = mailBCC;
            this.sessionKey = sessionKey;
            this.attachments = attachments;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ForwardWithAttachmentsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ForwardWithAttachmentsResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ForwardWithAttachmentsResponseBody Body;
        
        public ForwardWithAttachmentsResponse() {
        }
        
        public ForwardWithAttachmentsResponse(CustomDesktop.CCMMAgentEmailWS.ForwardWithAttachmentsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAllSkillSetsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAllSkillSets", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.GetAllSkillSetsRequestBody Body;
        
        public GetAllSkillSetsRequest() {
        }
        
        public GetAllSkillSetsRequest(CustomDesktop.CCMMAgentEmailWS.GetAllSkillSetsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAllSkillSetsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAllSkillSetsResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.GetAllSkillSetsResponseBody Body;
        
        public GetAllSkillSetsResponse() {
        }
        
        public GetAllSkillSetsResponse(CustomDesktop.CCMMAgentEmailWS.GetAllSkillSetsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfString", Namespace="http://nortel.com/CCMMAgentWebservices/", ItemName="string")]
    public class ArrayOfString : System.Collections.Generic.List<string> {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfAWAttachment", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com", ItemName="AWAttachment")]
    public class ArrayOfAWAttachment : System.Collections.Generic.List<CustomDesktop.CCMMAgentEmailWS.AWAttachment> {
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
        
        private byte[] dataField;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public byte[] data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfAWSkillset", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com", ItemName="AWSkillset")]
    public class ArrayOfAWSkillset : System.Collections.Generic.List<CustomDesktop.CCMMAgentEmailWS.AWSkillset> {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AWSkillset", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com")]
    public class AWSkillset : object {
        
    }
}

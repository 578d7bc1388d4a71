namespace CustomDesktop.CCMMAgentEmailWS {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class OriginateMailWithAttachmentsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ArrayOfString OriginateMailWithAttachmentsResult;
        
        public OriginateMailWithAttachmentsResponseBody() {
        }
        
        public OriginateMailWithAttachmentsResponseBody(CustomDesktop.CCMMAgentEmailWS.ArrayOfString OriginateMailWithAttachmentsResult) {
            this.OriginateMailWithAttachmentsResult = OriginateMailWithAttachmentsResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ReplyWithAttachmentsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long ReplyWithAttachmentsResult;
        
        public ReplyWithAttachmentsResponseBody() {
        }
        
        public ReplyWithAttachmentsResponseBody(long ReplyWithAttachmentsResult) {
            this.ReplyWithAttachmentsResult = ReplyWithAttachmentsResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ReplyAllWithAttachmentsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long ReplyAllWithAttachmentsResult;
        
        public ReplyAllWithAttachmentsResponseBody() {
        }
        
        public ReplyAllWithAttachmentsResponseBody(long ReplyAllWithAttachmentsResult) {
            this.ReplyAllWithAttachmentsResult = ReplyAllWithAttachmentsResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class ForwardWithAttachmentsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long ForwardWithAttachmentsResult;
        
        public ForwardWithAttachmentsResponseBody() {
        }
        
        public ForwardWithAttachmentsResponseBody(long ForwardWithAttachmentsResult) {
            this.ForwardWithAttachmentsResult = ForwardWithAttachmentsResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class GetAllSkillSetsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sessionKey;
        
        public GetAllSkillSetsRequestBody() {
        }
        
        public GetAllSkillSetsRequestBody(string sessionKey) {
            this.sessionKey = sessionKey;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class GetAllSkillSetsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public CustomDesktop.CCMMAgentEmailWS.ArrayOfAWSkillset GetAllSkillSetsResult;
        
        public GetAllSkillSetsResponseBody() {
        }
        
        public GetAllSkillSetsResponseBody(CustomDesktop.CCMMAgentEmailWS.ArrayOfAWSkillset GetAllSkillSetsResult) {
            this.GetAllSkillSetsResult = GetAllSkillSetsResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AgentEmailWSSoapClient : System.ServiceModel.ClientBase<CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap>, CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap {
        
        public AgentEmailWSSoapClient() {
        }
        
#if NETFRAMEWORK
        public AgentEmailWSSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AgentEmailWSSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AgentEmailWSSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
#endif
        
        public AgentEmailWSSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentEmailWS.ReplyResponse CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap.Reply(CustomDesktop.CCMMAgentEmailWS.ReplyRequest request) {
            return base.Channel.Reply(request);
        }
        
        public long Reply(string id, string subject, string body, string sessionKey) {
            CustomDesktop.CCMMAgentEmailWS.ReplyRequest inValue = new CustomDesktop.CCMMAgentEmailWS.ReplyRequest();
            inValue.Body = new CustomDesktop.CCMMAgentEmailWS.ReplyRequestBody();
            inValue.Body.id = id;
            inValue.Body.subject = subject;
            inValue.Body.body = body;
            inValue.Body.sessionKey = sessionKey;
            CustomDesktop.CCMMAgentEmailWS.ReplyResponse retVal = ((CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap)(this)).Reply(inValue);
            return retVal.Body.ReplyResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentEmailWS.ReplyAllResponse CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap.ReplyAll(CustomDesktop.CCMMAgentEmailWS.ReplyAllRequest request) {
            return base.Channel.ReplyAll(request);
        }
        
        public long ReplyAll(string id, string subject, string body, string sessionKey) {
            CustomDesktop.CCMMAgentEmailWS.ReplyAllRequest inValue = new CustomDesktop.CCMMAgentEmailWS.ReplyAllRequest();
            inValue.Body = new CustomDesktop.CCMMAgentEmailWS.ReplyAllRequestBody();
            inValue.Body.id = id;
            inValue.Body.subject = subject;
            inValue.Body.body = body;
            inValue.Body.sessionKey = sessionKey;
            CustomDesktop.CCMMAgentEmailWS.ReplyAllResponse retVal = ((CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap)(this)).ReplyAll(inValue);
            return retVal.Body.ReplyAllResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentEmailWS.ForwardResponse CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap.Forward(CustomDesktop.CCMMAgentEmailWS.ForwardRequest request) {
            return base.Channel.Forward(request);
        }
        
        public long Forward(string id, string subject, string body, string mailTo, string mailCC, string mailBCC, string sessionKey) {
            CustomDesktop.CCMMAgentEmailWS.ForwardRequest inValue = new CustomDesktop.CCMMAgentEmailWS.ForwardRequest();
            inValue.Body = new CustomDesktop.CCMMAgentEmailWS.ForwardRequestBody();
            inValue.Body.id = id;
            inValue.Body.subject = subject;
            inValue.Body.body = body;
            inValue.Body.mailTo = mailTo;
            inValue.Body.mailCC = mailCC;
            inValue.Body.mailBCC = mailBCC;
            inValue.Body.sessionKey = sessionKey;
            CustomDesktop.CCMMAgentEmailWS.ForwardResponse retVal = ((CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap)(this)).Forward(inValue);
            return retVal.Body.ForwardResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentEmailWS.OriginateMailResponse CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap.OriginateMail(CustomDesktop.CCMMAgentEmailWS.OriginateMailRequest request) {
            return base.Channel.OriginateMail(request);
        }
        
        public CustomDesktop.CCMMAgentEmailWS.ArrayOfString OriginateMail(string subject, string body, string mailTo, string mailCC, string mailBCC, string mailFrom, string charSet, string username, string sSkillsetID, string sClosedReasonCode, string sessionKey) {
            CustomDesktop.CCMMAgentEmailWS.OriginateMailRequest inValue = new CustomDesktop.CCMMAgentEmailWS.OriginateMailRequest();
            inValue.Body = new CustomDesktop.CCMMAgentEmailWS.OriginateMailRequestBody();
            inValue.Body.subject = subject;
            inValue.Body.body = body;
            inValue.Body.mailTo = mailTo;
            inValue.Body.mailCC = mailCC;
            inValue.Body.mailBCC = mailBCC;
            inValue.Body.mailFrom = mailFrom;
            inValue.Body.charSet = charSet;
            inValue.Body.username = username;
            inValue.Body.sSkillsetID = sSkillsetID;
            inValue.Body.sClosedReasonCode = sClosedReasonCode;
            inValue.Body.sessionKey = sessionKey;
            CustomDesktop.CCMMAgentEmailWS.OriginateMailResponse retVal = ((CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap)(this)).OriginateMail(inValue);
            return retVal.Body.OriginateMailResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentEmailWS.OriginateMailWithAttachmentsResponse CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap.OriginateMailWithAttachments(CustomDesktop.CCMMAgentEmailWS.OriginateMailWithAttachmentsRequest request) {
            return base.Channel.OriginateMailWithAttachments(request);
        }
        
        public CustomDesktop.CCMMAgentEmailWS.ArrayOfString OriginateMailWithAttachments(string subject, string body, string mailTo, string mailCC, string mailBCC, string mailFrom, string charSet, string username, string sSkillsetID, string sClosedReasonCode, string sessionKey, CustomDesktop.CCMMAgentEmailWS.ArrayOfAWAttachment attachments) {
            CustomDesktop.CCMMAgentEmailWS.OriginateMailWithAttachmentsRequest inValue = new CustomDesktop.CCMMAgentEmailWS.OriginateMailWithAttachmentsRequest();
            inValue.Body = new CustomDesktop.CCMMAgentEmailWS.OriginateMailWithAttachmentsRequestBody();
            inValue.Body.subject = subject;
            inValue.Body.body = body;
            inValue.Body.mailTo = mailTo;
            inValue.Body.mailCC = mailCC;
            inValue.Body.mailBCC = mailBCC;
            inValue.Body.mailFrom = mailFrom;
            inValue.Body.charSet = charSet;
            inValue.Body.username = username;
            inValue.Body.sSkillsetID = sSkillsetID;
            inValue.Body.sClosedReasonCode = sClosedReasonCode;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.attachments = attachments;
            CustomDesktop.CCMMAgentEmailWS.OriginateMailWithAttachmentsResponse retVal = ((CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap)(this)).OriginateMailWithAttachments(inValue);
            return retVal.Body.OriginateMailWithAttachmentsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentEmailWS.ReplyWithAttachmentsResponse CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap.ReplyWithAttachments(CustomDesktop.CCMMAgentEmailWS.ReplyWithAttachmentsRequest request) {
            return base.Channel.ReplyWithAttachments(request);
        }
        
        public long ReplyWithAttachments(string id, string subject, string body, string sessionKey, CustomDesktop.CCMMAgentEmailWS.ArrayOfAWAttachment attachments) {
            CustomDesktop.CCMMAgentEmailWS.ReplyWithAttachmentsRequest inValue = new CustomDesktop.CCMMAgentEmailWS.ReplyWithAttachmentsRequest();
            inValue.Body = new CustomDesktop.CCMMAgentEmailWS.ReplyWithAttachmentsRequestBody();
            inValue.Body.id = id;
            inValue.Body.subject = subject;
            inValue.Body.body = body;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.attachments = attachments;
            CustomDesktop.CCMMAgentEmailWS.ReplyWithAttachmentsResponse retVal = ((CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap)(this)).ReplyWithAttachments(inValue);
            return retVal.Body.ReplyWithAttachmentsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentEmailWS.ReplyAllWithAttachmentsResponse CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap.ReplyAllWithAttachments(CustomDesktop.CCMMAgentEmailWS.ReplyAllWithAttachmentsRequest request) {
            return base.Channel.ReplyAllWithAttachments(request);
        }
        
        public long ReplyAllWithAttachments(string id, string subject, string body, string sessionKey, CustomDesktop.CCMMAgentEmailWS.ArrayOfAWAttachment attachments) {
            CustomDesktop.CCMMAgentEmailWS.ReplyAllWithAttachmentsRequest inValue = new CustomDesktop.CCMMAgentEmailWS.ReplyAllWithAttachmentsRequest();
            inValue.Body = new CustomDesktop.CCMMAgentEmailWS.ReplyAllWithAttachmentsRequestBody();
            inValue.Body.id = id;
            inValue.Body.subject = subject;
            inValue.Body.body = body;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.attachments = attachments;
            CustomDesktop.CCMMAgentEmailWS.ReplyAllWithAttachmentsResponse retVal = ((CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap)(this)).ReplyAllWithAttachments(inValue);
            return retVal.Body.ReplyAllWithAttachmentsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentEmailWS.ForwardWithAttachmentsResponse CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap.ForwardWithAttachments(CustomDesktop.CCMMAgentEmailWS.ForwardWithAttachmentsRequest request) {
            return base.Channel.ForwardWithAttachments(request);
        }
        
        public long ForwardWithAttachments(string id, string subject, string body, string mailTo, string mailCC, string mailBCC, string sessionKey, CustomDesktop.CCMMAgentEmailWS.ArrayOfAWAttachment attachments) {
            CustomDesktop.CCMMAgentEmailWS.ForwardWithAttachmentsRequest inValue = new CustomDesktop.CCMMAgentEmailWS.ForwardWithAttachmentsRequest();
            inValue.Body = new CustomDesktop.CCMMAgentEmailWS.ForwardWithAttachmentsRequestBody();
            inValue.Body.id = id;
            inValue.Body.subject = subject;
            inValue.Body.body = body;
            inValue.Body.mailTo = mailTo;
            inValue.Body.mailCC = mailCC;
            inValue.Body.mailBCC = mailBCC;
            inValue.Body.sessionKey = sessionKey;
            inValue.Body.attachments = attachments;
            CustomDesktop.CCMMAgentEmailWS.ForwardWithAttachmentsResponse retVal = ((CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap)(this)).ForwardWithAttachments(inValue);
            return retVal.Body.ForwardWithAttachmentsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentEmailWS.GetAllSkillSetsResponse CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap.GetAllSkillSets(CustomDesktop.CCMMAgentEmailWS.GetAllSkillSetsRequest request) {
            return base.Channel.GetAllSkillSets(request);
        }
        
        public CustomDesktop.CCMMAgentEmailWS.ArrayOfAWSkillset GetAllSkillSets(string sessionKey) {
            CustomDesktop.CCMMAgentEmailWS.GetAllSkillSetsRequest inValue = new CustomDesktop.CCMMAgentEmailWS.GetAllSkillSetsRequest();
            inValue.Body = new CustomDesktop.CCMMAgentEmailWS.GetAllSkillSetsRequestBody();
            inValue.Body.sessionKey = sessionKey;
            CustomDesktop.CCMMAgentEmailWS.GetAllSkillSetsResponse retVal = ((CustomDesktop.CCMMAgentEmailWS.AgentEmailWSSoap)(this)).GetAllSkillSets(inValue);
            return retVal.Body.GetAllSkillSetsResult;
        }
    }
}

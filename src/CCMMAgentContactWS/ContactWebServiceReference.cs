#pragma warning disable 1591

namespace CustomDesktop.CCMMAgentContactWS {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class CloseContactRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string id;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string closureText;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public long closedReasonCodeValue;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public bool closedReasonCodeSpecified;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string sessionKey;
        
        public CloseContactRequestBody() {
        }
        
        public CloseContactRequestBody(string id, string closureText, long closedReasonCodeValue, bool closedReasonCodeSpecified, string sessionKey) {
            this.id = id;
            this.closureText = closureText;
            this.closedReasonCodeValue = closedReasonCodeValue;
            this.closedReasonCodeSpecified = closedReasonCodeSpecified;
            this.sessionKey = sessionKey;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class CloseContactResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public long CloseContactResult;
        
        public CloseContactResponseBody() {
        }
        
        public CloseContactResponseBody(long CloseContactResult) {
            this.CloseContactResult = CloseContactResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class GetAllClosedReasonCodesRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string sessionKey;
        
        public GetAllClosedReasonCodesRequestBody() {
        }
        
        public GetAllClosedReasonCodesRequestBody(string sessionKey) {
            this.sessionKey = sessionKey;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class GetAllClosedReasonCodesResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfAWClosedReasonCode GetAllClosedReasonCodesResult;
        
        public GetAllClosedReasonCodesResponseBody() {
        }
        
        public GetAllClosedReasonCodesResponseBody(ArrayOfAWClosedReasonCode GetAllClosedReasonCodesResult) {
            this.GetAllClosedReasonCodesResult = GetAllClosedReasonCodesResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AgentContactWSSoapClient : System.ServiceModel.ClientBase<AgentContactWSSoap>, AgentContactWSSoap {
        
        public AgentContactWSSoapClient() {
        }
        
#if NETFRAMEWORK
        public AgentContactWSSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AgentContactWSSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AgentContactWSSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
#endif
        
        public AgentContactWSSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentContactWS.ReadContactResponse AgentContactWSSoap.ReadContact(CustomDesktop.CCMMAgentContactWS.ReadContactRequest request) {
            return base.Channel.ReadContact(request);
        }
        
        public AWContact ReadContact(string id, string sessionKey) {
            CustomDesktop.CCMMAgentContactWS.ReadContactRequest inValue = new CustomDesktop.CCMMAgentContactWS.ReadContactRequest();
            inValue.Body = new CustomDesktop.CCMMAgentContactWS.ReadContactRequestBody();
            inValue.Body.id = id;
            inValue.Body.sessionKey = sessionKey;
            CustomDesktop.CCMMAgentContactWS.ReadContactResponse retVal = ((CustomDesktop.CCMMAgentContactWS.AgentContactWSSoap)(this)).ReadContact(inValue);
            return retVal.Body.ReadContactResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentContactWS.CloseContactResponse AgentContactWSSoap.CloseContact(CustomDesktop.CCMMAgentContactWS.CloseContactRequest request) {
            return base.Channel.CloseContact(request);
        }
        
        public long CloseContact(string id, string closureText, long closedReasonCodeValue, bool closedReasonCodeSpecified, string sessionKey) {
            CustomDesktop.CCMMAgentContactWS.CloseContactRequest inValue = new CustomDesktop.CCMMAgentContactWS.CloseContactRequest();
            inValue.Body = new CustomDesktop.CCMMAgentContactWS.CloseContactRequestBody();
            inValue.Body.id = id;
            inValue.Body.closureText = closureText;
            inValue.Body.closedReasonCodeValue = closedReasonCodeValue;
            inValue.Body.closedReasonCodeSpecified = closedReasonCodeSpecified;
            inValue.Body.sessionKey = sessionKey;
            CustomDesktop.CCMMAgentContactWS.CloseContactResponse retVal = ((CustomDesktop.CCMMAgentContactWS.AgentContactWSSoap)(this)).CloseContact(inValue);
            return retVal.Body.CloseContactResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentContactWS.GetAllClosedReasonCodesResponse AgentContactWSSoap.GetAllClosedReasonCodes(CustomDesktop.CCMMAgentContactWS.GetAllClosedReasonCodesRequest request) {
            return base.Channel.GetAllClosedReasonCodes(request);
        }
        
        public ArrayOfAWClosedReasonCode GetAllClosedReasonCodes(string sessionKey) {
            CustomDesktop.CCMMAgentContactWS.GetAllClosedReasonCodesRequest inValue = new CustomDesktop.CCMMAgentContactWS.GetAllClosedReasonCodesRequest();
            inValue.Body = new CustomDesktop.CCMMAgentContactWS.GetAllClosedReasonCodesRequestBody();
            inValue.Body.sessionKey = sessionKey;
            CustomDesktop.CCMMAgentContactWS.GetAllClosedReasonCodesResponse retVal = ((CustomDesktop.CCMMAgentContactWS.AgentContactWSSoap)(this)).GetAllClosedReasonCodes(inValue);
            return retVal.Body.GetAllClosedReasonCodesResult;
        }
    }
}
#pragma warning restore 1591

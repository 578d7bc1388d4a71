namespace CustomDesktop.CCMMAgentUtilityWS {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AgentDesktopLoginRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AgentDesktopLogin", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLoginRequestBody Body;
        
        public AgentDesktopLoginRequest() {
        }
        
        public AgentDesktopLoginRequest(CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLoginRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class AgentDesktopLoginRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string username;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string password;
        
        public AgentDesktopLoginRequestBody() {
        }
        
        public AgentDesktopLoginRequestBody(string username, string password) {
            this.username = username;
            this.password = password;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AgentDesktopLoginResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AgentDesktopLoginResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLoginResponseBody Body;
        
        public AgentDesktopLoginResponse() {
        }
        
        public AgentDesktopLoginResponse(CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLoginResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class AgentDesktopLoginResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string AgentDesktopLoginResult;
        
        public AgentDesktopLoginResponseBody() {
        }
        
        public AgentDesktopLoginResponseBody(string AgentDesktopLoginResult) {
            this.AgentDesktopLoginResult = AgentDesktopLoginResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AgentDesktopLogoffRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AgentDesktopLogoff", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLogoffRequestBody Body;
        
        public AgentDesktopLogoffRequest() {
        }
        
        public AgentDesktopLogoffRequest(CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLogoffRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/")]
    public class AgentDesktopLogoffRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string username;
        
        public AgentDesktopLogoffRequestBody() {
        }
        
        public AgentDesktopLogoffRequestBody(string username) {
            this.username = username;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AgentDesktopLogoffResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AgentDesktopLogoffResponse", Namespace="http://nortel.com/CCMMAgentWebservices/", Order=0)]
        public CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLogoffResponseBody Body;
        
        public AgentDesktopLogoffResponse() {
        }
        
        public AgentDesktopLogoffResponse(CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLogoffResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class AgentDesktopLogoffResponseBody {
        
        public AgentDesktopLogoffResponseBody() {
        }
    }
}

namespace CustomDesktop.CCMMAgentUtilityWS {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class AgentUtilityWSSoapClient : System.ServiceModel.ClientBase<CustomDesktop.CCMMAgentUtilityWS.AgentUtilityWSSoap>, CustomDesktop.CCMMAgentUtilityWS.AgentUtilityWSSoap {
        
        public AgentUtilityWSSoapClient() {
        }
        
#if NETFRAMEWORK
        public AgentUtilityWSSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AgentUtilityWSSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AgentUtilityWSSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
#endif
        
        public AgentUtilityWSSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLoginResponse CustomDesktop.CCMMAgentUtilityWS.AgentUtilityWSSoap.AgentDesktopLogin(CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLoginRequest request) {
            return base.Channel.AgentDesktopLogin(request);
        }
        
        public string AgentDesktopLogin(string username, string password) {
            CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLoginRequest inValue = new CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLoginRequest();
            inValue.Body = new CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLoginRequestBody();
            inValue.Body.username = username;
            inValue.Body.password = password;
            CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLoginResponse retVal = ((CustomDesktop.CCMMAgentUtilityWS.AgentUtilityWSSoap)(this)).AgentDesktopLogin(inValue);
            return retVal.Body.AgentDesktopLoginResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLogoffResponse CustomDesktop.CCMMAgentUtilityWS.AgentUtilityWSSoap.AgentDesktopLogoff(CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLogoffRequest request) {
            return base.Channel.AgentDesktopLogoff(request);
        }
        
        public void AgentDesktopLogoff(string username) {
            CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLogoffRequest inValue = new CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLogoffRequest();
            inValue.Body = new CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLogoffRequestBody();
            inValue.Body.username = username;
            CustomDesktop.CCMMAgentUtilityWS.AgentDesktopLogoffResponse retVal = ((CustomDesktop.CCMMAgentUtilityWS.AgentUtilityWSSoap)(this)).AgentDesktopLogoff(inValue);
        }
    }
}

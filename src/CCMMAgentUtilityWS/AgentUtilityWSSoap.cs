namespace CustomDesktop.CCMMAgentUtilityWS {
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/", ConfigurationName="CCMMAgentUtilityWS.AgentUtilityWSSoap")]
    public interface AgentUtilityWSSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/AgentDesktopLogin", ReplyAction="*")]
        AgentDesktopLoginResponse AgentDesktopLogin(AgentDesktopLoginRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/AgentDesktopLogoff", ReplyAction="*")]
        AgentDesktopLogoffResponse AgentDesktopLogoff(AgentDesktopLogoffRequest request);
    }
}

namespace CustomDesktop.CCMMAgentEmailWS {
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/", ConfigurationName="CCMMAgentEmailWS.AgentEmailWSSoap")]
    public interface AgentEmailWSSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/Reply", ReplyAction="*")]
        ReplyResponse Reply(ReplyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/ReplyAll", ReplyAction="*")]
        ReplyAllResponse ReplyAll(ReplyAllRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/Forward", ReplyAction="*")]
        ForwardResponse Forward(ForwardRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/OriginateMail", ReplyAction="*")]
        OriginateMailResponse OriginateMail(OriginateMailRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/OriginateMailWithAttachments", ReplyAction="*")]
        OriginateMailWithAttachmentsResponse OriginateMailWithAttachments(OriginateMailWithAttachmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/ReplyWithAttachments", ReplyAction="*")]
        ReplyWithAttachmentsResponse ReplyWithAttachments(ReplyWithAttachmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/ReplyAllWithAttachments", ReplyAction="*")]
        ReplyAllWithAttachmentsResponse ReplyAllWithAttachments(ReplyAllWithAttachmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/ForwardWithAttachments", ReplyAction="*")]
        ForwardWithAttachmentsResponse ForwardWithAttachments(ForwardWithAttachmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/GetAllSkillSets", ReplyAction="*")]
        GetAllSkillSetsResponse GetAllSkillSets(GetAllSkillSetsRequest request);
    }
}

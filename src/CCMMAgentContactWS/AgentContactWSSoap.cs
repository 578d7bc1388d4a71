namespace CustomDesktop.CCMMAgentContactWS {
    using System.Runtime.Serialization;
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AWCallbackStatus", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com")]
    public enum AWCallbackStatus : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        No_Callback = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Call_Completed = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Call_Not_Answered = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Wrong_Telephone_Number = 4,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        No_Number_Selected = 5,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Busy = 6,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other = 7,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMail_In_Queue = 8,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMail_Sent = 9,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMail_Undeliverable = 10,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMail_Not_Sent = 11,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMail_Address_Not_Provided = 12,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMail_Received = 13,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMail_Send_In_Progress = 14,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Fax_In_Queue = 15,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Fax_Sent = 16,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Wrong_Fax_Number = 17,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Fax_Not_Sent = 18,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mail_Posted = 19,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Response_Cancelled = 20,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Web_reply = 21,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contact_Closed = 22,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contact_ReOpened = 23,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contact_Transferred = 24,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contact_Barred = 25,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Agent_Note = 26,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Chat_Response = 27,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Done = 28,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Created = 29,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Received = 30,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unspecified = 31,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AWContactPriority", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com")]
    public enum AWContactPriority : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Priority_1_Highest = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Priority_2_High = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Priority_3_Medium_High = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Priority_4_Medium_Low = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Priority_5_Low = 4,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Priority_6_Lowest = 5,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unspecified = 6,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AWContactSource", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com")]
    public enum AWContactSource : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotAvailable = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMail = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        AgentCreated = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Web = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unspecified = 4,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AWContactStatus", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com")]
    public enum AWContactStatus : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        New = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Open = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Closed = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Waiting = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unspecified = 4,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AWContactType", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com")]
    public enum AWContactType : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Fax = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SMS = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        VoiceMail = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        WhiteMail = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other = 4,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ScheduledCallback = 5,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Voice = 6,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email = 7,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Web_Communications = 8,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Outbound = 9,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Video = 10,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unspecified = 11,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AWActionSource", Namespace="http://datatypes.agentwebservices.ccmm.applications.nortel.com")]
    public enum AWActionSource : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Not_Available = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Automated_Response = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMail_from_Customer = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMail_from_Agent_to_Customer = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Phone_from_Customer = 4,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Phone_from_Agent_to_Customer = 5,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text_Chat_from_Customer = 6,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text_Chat_from_Agent_to_Customer = 7,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other_from_Customer = 8,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other_from_Agent_to_Customer = 9,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Transfer_to_Agent = 10,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Transfer_to_Skillset = 11,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Transfer_to_External_Agent = 12,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Agent_Created_Contact = 13,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Agent_Created = 14,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Callback_Request_from_Customer = 15,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Password_Reminder_to_Customer = 16,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Outbound_Voice_Call_Not_Made = 17,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Supervisor_Closed = 18,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Customer_Abandoned_WebOnHold = 19,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Closed_By_Custom_Application = 20,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unspecified = 21,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://nortel.com/CCMMAgentWebservices/", ConfigurationName="CCMMAgentContactWS.AgentContactWSSoap")]
    public interface AgentContactWSSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/ReadContact", ReplyAction="*")]
        ReadContactResponse ReadContact(ReadContactRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/CloseContact", ReplyAction="*")]
        CloseContactResponse CloseContact(CloseContactRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://nortel.com/CCMMAgentWebservices/GetAllClosedReasonCodes", ReplyAction="*")]
        GetAllClosedReasonCodesResponse GetAllClosedReasonCodes(GetAllClosedReasonCodesRequest request);
    }
}

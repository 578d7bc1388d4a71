/*
 * Defines each request the desktop sends. JEncoder writes a request as {"type": its class name}
 * plus the request's own properties, so apiVersion and body become top-level keys. Enums go out
 * through StringEnumConverter as their EnumMember strings, so apiVersion = JSapiVersion.v1_0 is
 * written "apiVersion":"1.0". An enum left unset holds its first member, which sends "1.0",
 * "normal" or "contact".
 */
using System.Runtime.Serialization;
using EncoderDecoder.Requests;
using Newtonsoft.Json;

namespace EncoderDecoder.Requests
{
    /// <summary>
    /// What every request to the multimedia server carries, and the enums its bodies use. Each
    /// enum value names the string it is sent as.
    /// </summary>
    public abstract class BaseRequest
    {
        /// <summary>
        /// Left unset, this holds v1_0 and is sent as "1.0", so a request that needs another
        /// version must set it.
        /// </summary>
        public JSapiVersion apiVersion { get; set; }

        /// <summary>
        /// Member names stand as they are; only the EnumMember string goes on the wire, so value is
        /// sent as "1.2".
        /// </summary>
        public enum JSapiVersion
        {
            [EnumMember(Value = "1.0")]
            v1_0,
            [EnumMember(Value = "1.3")]
            Item_1_3,
            [EnumMember(Value = "1.2")]
            value,
            [EnumMember(Value = "1")]
            JSAPIVERSION_1,
            [EnumMember(Value = "cd-1.0")]
            CDAPI_V1
        }

        public enum JSclientType
        {
            [EnumMember(Value = "desktop")]
            desktop
        }

        public enum JSmessageType
        {
            [EnumMember(Value = "normal")]
            JSMESSAGETYPE_NORMAL,
            [EnumMember(Value = "whisper")]
            JSMESSAGETYPE_WHISPER
        }

        /// <summary>
        /// agent and AGENT are the same value.
        /// </summary>
        public enum JSdestinationType
        {
            [EnumMember(Value = "contact")]
            contact,
            [EnumMember(Value = "conference")]
            conference,
            [EnumMember(Value = "agent")]
            agent,
            /// <summary>
            /// AGENT has no EnumMember of its own and shares agent's underlying number, so either
            /// one stores the same value in a body.
            /// </summary>
            AGENT = agent,
            [EnumMember(Value = "skillset")]
            SKILLSET
        }

        public enum JSjoinType
        {
            [EnumMember(Value = "observe")]
            OBSERVE
        }

        public enum JSpagePushDestination
        {
            [EnumMember(Value = "all")]
            JSPAGEPUSHDESTINATION_ALL
        }
    }

    /// <summary>
    /// A body that holds only the chat's guid.
    /// </summary>
    public class GuidBody
    {
        /// <summary>
        /// Written as "body":{"guid":...}; a guid left unset is sent as 0.
        /// </summary>
        public long guid { get; set; }
    }

    public class AgentLoginRequest : BaseRequest
    {
        /// <summary>
        /// body starts non-null, so its fields can be set right after the request is constructed.
        /// </summary>
        public Body body { get; set; } = new Body();

        public class Body
        {
            public string agentId { get; set; }
            public string password { get; set; }
            /// <summary>
            /// desktop is the only member, so this is always sent as "desktop".
            /// </summary>
            public JSclientType clientType { get; set; }
            /// <summary>
            /// Sent as false unless it is set.
            /// </summary>
            public bool reconnect { get; set; }
        }
    }

    public class AgentDataRequest : BaseRequest
    {
        public Body body { get; set; } = new Body();

        /// <summary>
        /// The empty Body still serializes as {}, so the message carries a "body" key.
        /// </summary>
        public class Body
        {
        }
    }

    public class NewMessageRequest : BaseRequest
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            public string message { get; set; }
            /// <summary>
            /// Unset, this is sent as "normal"; JSMESSAGETYPE_WHISPER sends "whisper".
            /// </summary>
            public JSmessageType messageType { get; set; }
        }
    }

    public class IsTypingRequest : BaseRequest
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            public bool isTyping { get; set; }
            public JSmessageType messageType { get; set; }
        }
    }

    public class NewPagePushRequest : BaseRequest
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            /// <summary>
            /// JSPAGEPUSHDESTINATION_ALL is the only member, so this is always sent as "all".
            /// </summary>
            public JSpagePushDestination destination { get; set; }
            public string url { get; set; }
        }
    }

    /// <summary>
    /// agentNote and closedReasonCode are left out of the message while unset.
    /// </summary>
    public class AgentSetClosedReasonRequest : BaseRequest
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            public bool sendTranscript { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string agentNote { get; set; }
            /// <summary>
            /// Being nullable, this is left out of the message while unset, whereas an explicit 0
            /// is sent as 0.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public int? closedReasonCode { get; set; }
        }
    }

    public class AgentOperationRequest : BaseRequest
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            /// <summary>
            /// Unset, this is sent as "contact".
            /// </summary>
            public JSdestinationType destinationType { get; set; }
            public string destinationId { get; set; }
        }
    }

    public class AgentDropPassiveParticipantRequest : BaseRequest
    {
        public GuidBody body { get; set; } = new GuidBody();
    }

    public class AgentChangeConferenceOwnerRequest : BaseRequest
    {
        public GuidBody body { get; set; } = new GuidBody();
    }

    public class AgentLeaveRoomRequest : BaseRequest
    {
        public GuidBody body { get; set; } = new GuidBody();
    }

    public class AgentQuitChatRequest : BaseRequest
    {
        public GuidBody body { get; set; } = new GuidBody();
    }

    public class AgentConferenceCloseRequest : BaseRequest
    {
        public GuidBody body { get; set; } = new GuidBody();
    }

    public class GetDestinationsRequest : BaseRequest
    {
        public GuidBody body { get; set; } = new GuidBody();
    }

    public class ReadCustomerHistoryRequest : BaseRequest
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            /// <summary>
            /// Sent as 0 unless it is set.
            /// </summary>
            public int amount { get; set; }
        }
    }

    public class AgentJoinRoomRequest : BaseRequest
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            /// <summary>
            /// OBSERVE is the only member, so this is always sent as "observe".
            /// </summary>
            public JSjoinType joinType { get; set; }
        }
    }
}

namespace EncoderDecoder
{
    // MainWindow, which imports EncoderDecoder but not EncoderDecoder.Requests, builds these two.

    public class AgentLogoutRequest : BaseRequest
    {
        /// <summary>
        /// JEncoder uses only GetType().Name for "type", so this namespace does not change what is
        /// sent: this request goes out as "AgentLogoutRequest".
        /// </summary>
        public Body body { get; set; } = new Body();

        public class Body
        {
        }
    }

    public class ScreenPopRequest : BaseRequest
    {
        public GuidBody body { get; set; } = new GuidBody();
    }
}

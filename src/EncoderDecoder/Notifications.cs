/*
 * Gives each server message a class for JDecoder to fill. JDecoder looks the message's "type" up
 * as a class name in this namespace, so it must match a class name exactly, and then reads the
 * whole message object into that class, so the "body" key lands in the body property. Property
 * names here are the wire keys, and the nested classes mirror the body's JSON shape. Transcript
 * entries are the one part whose class depends on content: JDecoder's converter makes each one a
 * TranscriptMessage or a TranscriptPagePush.
 */
using System.Collections.Generic;

namespace EncoderDecoder.Notifications
{
    /// <summary>
    /// Every message the multimedia server sends implements this, so a handler can take any of
    /// them and test its type.
    /// </summary>
    public interface IBaseNotification
    {
    }

    /// <summary>
    /// Who sent a message; type is "customer" or "agent" (readers compare it upper-cased).
    /// </summary>
    public class Sender
    {
        public string type { get; set; }
    }

    /// <summary>
    /// The closed reasons offered when a chat ends; codes exists from construction.
    /// </summary>
    public class ClosedReasonCodes
    {
        public int defaultReasonCode { get; set; }
        /// <summary>
        /// Newtonsoft's default object creation handling adds the codes read from a message to this
        /// existing list, so a message without a codes key leaves it empty rather than null.
        /// </summary>
        public List<Code> codes { get; set; } = new List<Code>();
    }

    public class Code
    {
        public int id { get; set; }
        public string closedReason { get; set; }
    }

    public class AgentLoginNotification : IBaseNotification
    {
        /// <summary>
        /// Body starts non-null, so a login reply without a body key reads as loginSuccess false
        /// rather than as a null body.
        /// </summary>
        public Body body { get; set; } = new Body();

        public class Body
        {
            public bool loginSuccess { get; set; }
        }
    }

    public class ErrorNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            /// <summary>
            /// A reply without a code key leaves code at 0, and one without errorMessage leaves it
            /// null.
            /// </summary>
            public int code { get; set; }
            public string errorMessage { get; set; }
        }
    }

    /// <summary>
    /// A chat message; messageType is "normal", "whisper", "welcomeMessage" or "comfortMessage".
    /// </summary>
    public class NewMessageNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            /// <summary>
            /// guid names the chat; requests carry a guid of the same long type in their bodies.
            /// </summary>
            public long guid { get; set; }
            public string messageType { get; set; }
            public string message { get; set; }
            /// <summary>
            /// Milliseconds since 1970-01-01 UTC: JDecoder.ConvertFromUnixTime turns 3723000 into
            /// 01:02:03 UTC, shown in the machine's local time.
            /// </summary>
            public long timestamp { get; set; }
            public string displayName { get; set; }
            /// <summary>
            /// sender stays null when the message has no sender key, so code that reads sender.type
            /// has to check sender first.
            /// </summary>
            public Sender sender { get; set; }
        }
    }

    public class NewPagePushNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            /// <summary>
            /// Same shape as NewMessageNotification.Body, with url in place of message and
            /// messageType.
            /// </summary>
            public long guid { get; set; }
            public string url { get; set; }
            public long timestamp { get; set; }
            public string displayName { get; set; }
            public Sender sender { get; set; }
        }
    }

    /// <summary>
    /// Sent when this agent joins a chat room: the chat's details and its transcript so far.
    /// </summary>
    public class AgentJoinRoomNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            /// <summary>
            /// Every list and object below stays null when its key is missing from the message;
            /// only body itself starts non-null.
            /// </summary>
            public long guid { get; set; }
            public string deviceType { get; set; }
            public List<CustomField> customFields { get; set; }
            public TimerList timerList { get; set; }
            public CurrentParticipantList currentParticipantList { get; set; }
            public List<FrequentlyUsedPhraseList> frequentlyUsedPhraseList { get; set; }
            public List<PagePushURLList> pagePushURLList { get; set; }
            public ConversationTranscript conversationTranscript { get; set; }
            public Resources resources { get; set; }
        }

        public class CustomField
        {
            public string title { get; set; }
            public string value { get; set; }
        }

        public class TimerList
        {
            public bool emailChatLogToCustomer { get; set; }
        }

        public class CurrentParticipantList
        {
            /// <summary>
            /// Declared as object, so each participant stays untyped JSON; an object entry comes
            /// through as a JObject, not as a class of its own.
            /// </summary>
            public List<object> participants { get; set; }
        }

        public class FrequentlyUsedPhraseList
        {
            public List<Phrases> phrases { get; set; }
        }

        public class Phrases
        {
            public string name { get; set; }
            public string phraseText { get; set; }
        }

        public class PagePushURLList
        {
            public List<Url> urls { get; set; }
        }

        public class Url
        {
            public string description { get; set; }
            public string url { get; set; }
        }

        public class ConversationTranscript
        {
            /// <summary>
            /// Entries keep the order they have in the JSON array, and each is a TranscriptMessage
            /// or a TranscriptPagePush, never the abstract base.
            /// </summary>
            public List<TranscriptEvent> messages { get; set; }
        }

        /// <summary>
        /// One entry of the transcript: a TranscriptMessage or a TranscriptPagePush.
        /// </summary>
        public abstract class TranscriptEvent
        {
            /// <summary>
            /// Kept on the base so an entry's time can be read without first knowing which kind of
            /// entry it is.
            /// </summary>
            public long timestamp { get; set; }
        }

        /// <summary>
        /// Chosen for every entry whose type is not exactly "pagePush", including an entry with no
        /// type key; JSON keys with no matching property, such as type, are ignored.
        /// </summary>
        public class TranscriptMessage : TranscriptEvent
        {
            public Sender sender { get; set; }
            public string displayName { get; set; }
            public string message { get; set; }
            public string messageType { get; set; }
        }

        /// <summary>
        /// Chosen only when the entry's type equals "pagePush"; the comparison is case-sensitive,
        /// so "PagePush" becomes a TranscriptMessage.
        /// </summary>
        public class TranscriptPagePush : TranscriptEvent
        {
            public Sender sender { get; set; }
            public string displayName { get; set; }
            public string url { get; set; }
        }

        public class Resources
        {
            public string agentLabel { get; set; }
            public string customerLabel { get; set; }
        }
    }

    public class CustomerDisconnectNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            /// <summary>
            /// Stays null if the message has no closedReasonCodes; only an object that is present
            /// gets a prefilled codes list.
            /// </summary>
            public ClosedReasonCodes closedReasonCodes { get; set; }
        }
    }

    public class AgentQuitChatNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            /// <summary>
            /// Same rule as in CustomerDisconnectNotification: null when absent, and a non-null
            /// codes list when present.
            /// </summary>
            public ClosedReasonCodes closedReasonCodes { get; set; }
        }
    }

    public class CustomerConnectionStatusNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            /// <summary>
            /// A missing isConnected key reads as false.
            /// </summary>
            public bool isConnected { get; set; }
        }
    }

    public class AgentExitRoomNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            public string agentId { get; set; }
        }
    }

    public class AgentChangeConferenceOwnerNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            public string newOwner { get; set; }
        }
    }

    public class IsTypingNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            public string messageType { get; set; }
            public Sender sender { get; set; }
        }
    }

    /// <summary>
    /// Another user became active in a chat; userType is e.g. "SUPERVISOR_OBSERVE",
    /// "PASSIVE_PARTICIPANT" or "SUPERVISOR_BARGE".
    /// </summary>
    public class AgentActiveNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            public string agentId { get; set; }
            public string userType { get; set; }
        }
    }

    public class SupervisorBargeNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            public string supervisorId { get; set; }
        }
    }

    public class ScreenPopsNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            /// <summary>
            /// Null when the message has no screenPops key, and empty when the array is empty.
            /// </summary>
            public List<ScreenPops> screenPops { get; set; }
        }

        public class ScreenPops
        {
            public string name { get; set; }
            public string path { get; set; }
            /// <summary>
            /// A missing forceLaunch key reads as false.
            /// </summary>
            public bool forceLaunch { get; set; }
        }
    }

    public class GetDestinationsNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public bool allowTransferToSkillset { get; set; }
            /// <summary>
            /// Each queue carries its own agents list, which is null when that queue has no agents
            /// key.
            /// </summary>
            public List<Queue> queues { get; set; }
        }

        public class Queue
        {
            public long queueId { get; set; }
            public long queueCCMSId { get; set; }
            public string queueName { get; set; }
            public string routepoint { get; set; }
            public List<Agent> agents { get; set; }
        }

        public class Agent
        {
            public string agentId { get; set; }
            public string displayName { get; set; }
        }
    }

    public class ReadCustomerHistoryNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public long guid { get; set; }
            public List<History> history { get; set; }
        }

        public class History
        {
            public long startTime { get; set; }
            public string transcript { get; set; }
            public string source { get; set; }
            public string contactType { get; set; }
        }
    }

    /// <summary>
    /// The supervisor's view of the supervised agents' chats, with the thresholds they are
    /// measured against.
    /// </summary>
    public class AgentDataNotification : IBaseNotification
    {
        public Body body { get; set; } = new Body();

        public class Body
        {
            public Thresholds thresholds { get; set; }
            public List<Agent> agents { get; set; }
        }

        public class Thresholds
        {
            /// <summary>
            /// Every threshold shares its name with a Conversation field, so a conversation's
            /// figure can be set against the threshold of the same name, for example a
            /// conversationLength_inSeconds of 300 against a threshold of 240.
            /// </summary>
            public int conversationLength_inSeconds { get; set; }
            public int lastMessageIn_inSeconds { get; set; }
            public int lastMessageOut_inSeconds { get; set; }
            public int numberOfAgentMessages { get; set; }
            public int numberOfUnansweredCustomerMessages { get; set; }
        }

        public class Agent
        {
            public string agentId { get; set; }
            public List<Conversation> conversations { get; set; }
        }

        public class Conversation
        {
            /// <summary>
            /// One entry per chat of the agent, identified by guid; any number the message leaves
            /// out reads as 0.
            /// </summary>
            public long guid { get; set; }
            public int conversationLength_inSeconds { get; set; }
            public int lastMessageIn_inSeconds { get; set; }
            public int lastMessageOut_inSeconds { get; set; }
            public int numberOfAgentMessages { get; set; }
            public int numberOfUnansweredCustomerMessages { get; set; }
        }
    }
}

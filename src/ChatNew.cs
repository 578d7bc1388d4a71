/*
 * Holds one supervised chat: its contact guid, terminal connection state, toolkit contact,
 * terminal and connection objects, consult details and the latest intrinsic data. Read-only string
 * properties format it for display. Each threshold pair shows one intrinsic value against the
 * matching static limit on ChatIntrinsics, and returns the colour name Red once the value reaches
 * the limit, Black below it.
 */
using EncoderDecoder.Notifications;
using log4net;
using Nortel.CCT;


namespace CustomDesktop
{
    public class ChatNew
    {
        /// <summary>
        /// Key for the chat in an agent's agentChats map. CCTSupervisor fills it from the contact
        /// ID, and UpdateChatData and RemoveChatData match on it.
        /// </summary>
        private long _guid;
        public long guid
        {
            get { return _guid; }
            set
            {
                _guid = value;
            }
        }

        /// <summary>
        /// A DROPPED value from a terminal event makes CCTSupervisor remove the chat instead of
        /// storing it.
        /// </summary>
        private TerminalConnectionState _status;
        public TerminalConnectionState status
        {
            get { return _status; }
            set
            {
                _status = value;
            }
        }


        private IContact _chatContact;
        public IContact chatContact
        {
            get { return _chatContact; }
            set
            {
                _chatContact = value;
            }
        }

        private ITerminal _chatTerminal;
        public ITerminal chatTerminal
        {
            get { return _chatTerminal; }
            set
            {
                _chatTerminal = value;
            }
        }

        private IConnection _chatConnection;
        public IConnection chatConnection
        {
            get { return _chatConnection; }
            set
            {
                _chatConnection = value;
            }
        }

        /// <summary>
        /// Terminal events never set this or the consult and intrinsic fields. When a chat with the
        /// same guid replaces a stored one, UpdateChatData copies them across, so they survive
        /// state changes.
        /// </summary>
        private string _IntrinsicsFlag;
        public string IntrinsicsFlag
        {
            get { return _IntrinsicsFlag; }
            set
            {
                _IntrinsicsFlag = value;
            }
        }

        /// <summary>
        /// isConsult and parentID are set together when the contact's intrinsics contain
        /// ConsultContactParentId.
        /// </summary>
        private bool _isConsult;
        public bool isConsult
        {
            get { return _isConsult; }
            set
            {
                _isConsult = value;
            }
        }

        private long _parentID;
        public long parentID
        {
            get { return _parentID; }
            set
            {
                _parentID = value;
            }
        }

        /// <summary>
        /// Set only by UpdateChatIntrinsics, or carried over from an earlier entry with the same
        /// guid; every threshold property below reads it.
        /// </summary>
        private AgentDataNotification.Conversation _intrinsicData;
        public AgentDataNotification.Conversation intrinsicData
        {
            get { return _intrinsicData; }
            set
            {
                _intrinsicData = value;
            }
        }

        public string ToDisplayChat
        {            
            get
            {
                // Consult chats show the parent ID instead of their own guid. Example: guid 42
                // with consult parent 17 gives "Consulting on: 17", then "Status: " plus the state
                // name on the next line; a non-consult chat gives "GUID: 42" instead.
                if (isConsult)
                {
                    return $"Consulting on: {parentID}" + "\n" +                           
                           $"Status: {status.ToString()}";
                }
                else
                {
                    return $"GUID: {guid}" + "\n"+                           
                           $"Status: {status.ToString()}";
                }
            }
        }

        public string ToDisplayIntrinsics
        {
            get
            {
                // Separates lines with \r\n, unlike ToDisplayChat, which uses \n.
                return $"conversationLength_inSeconds: {intrinsicData.conversationLength_inSeconds}\r\nlastMessageIn_inSeconds: {intrinsicData.lastMessageIn_inSeconds}" +
                    $"\r\nlastMessageOut_inSeconds: {intrinsicData.lastMessageOut_inSeconds}\r\nnumberOfAgentMessages: {intrinsicData.numberOfAgentMessages}" +
                    $"\r\nnumberOfUnansweredCustomerMessages: {intrinsicData.numberOfUnansweredCustomerMessages}";
            }
        }

        /*
        * Intrinsic Thresholds
        */

        public string intrin_clis_text
        {
            get
            {
                // Formats as value/limit, for example 120/300 for 120 seconds against a 300-second
                // limit.
                return $"conversationLength_inSeconds: {intrinsicData.conversationLength_inSeconds}/{ChatIntrinsics.conversationLength_inSeconds}";
            }
        }

        public string intrin_clis_colour
        {
            get
            {
                // The comparison is >=, so reaching the limit already gives Red. Example: limit
                // 300 with value 300 gives Red; value 299 gives Black.
                if (intrinsicData.conversationLength_inSeconds >= ChatIntrinsics.conversationLength_inSeconds)
                {
                    return "Red";
                }
                else
                {
                    return "Black";
                }
            }
        }

        /*
        * Intrinsic Thresholds
        */
        public string intrin_noam_text
        {
            get
            {
                return $"numberOfAgentMessages: {intrinsicData.numberOfAgentMessages}/{ChatIntrinsics.numberOfAgentMessages}";
            }
        }

        public string intrin_noam_colour
        {
            get
            {
                // Same >= rule, applied to the agent message count against its limit.
                if (intrinsicData.numberOfAgentMessages >= ChatIntrinsics.numberOfAgentMessages)
                {
                    return "Red";
                }
                else
                {
                    return "Black";
                }
            }
        }

        /*
        * Intrinsic Thresholds
        */
        public string intrin_noucm_text
        {
            get
            {
                return $"numberOfUnansweredCustomerMessages: {intrinsicData.numberOfUnansweredCustomerMessages}/{ChatIntrinsics.numberOfUnansweredCustomerMessages}";
            }
        }

        public string intrin_noucm_colour
        {
            get
            {
                // Same >= rule, applied to the unanswered customer message count.
                if (intrinsicData.numberOfUnansweredCustomerMessages >= ChatIntrinsics.numberOfUnansweredCustomerMessages)
                {
                    return "Red";
                }
                else
                {
                    return "Black";
                }
            }
        }

        /*
        * Intrinsic Thresholds
        */
        public string intrin_lmo_text
        {
            get
            {
                return $"lastMessageOut_inSeconds: {intrinsicData.lastMessageOut_inSeconds}/{ChatIntrinsics.lastMessageOut_inSeconds}";
            }
        }

        public string intrin_lmo_colour
        {
            get
            {
                // Same >= rule, applied to seconds since the last outgoing message.
                if (intrinsicData.lastMessageOut_inSeconds >= ChatIntrinsics.lastMessageOut_inSeconds)
                {
                    return "Red";
                }
                else
                {
                    return "Black";
                }
            }
        }

        /*
        * Intrinsic Thresholds
        */
        public string intrin_lmi_text
        {
            get
            {
                return $"lastMessageIn_inSeconds: {intrinsicData.lastMessageIn_inSeconds}/{ChatIntrinsics.lastMessageIn_inSeconds}";
            }
        }

        public string intrin_lmi_colour
        {
            get
            {
                // Same >= rule, applied to seconds since the last incoming message.
                if (intrinsicData.lastMessageIn_inSeconds >= ChatIntrinsics.lastMessageIn_inSeconds)
                {
                    return "Red";
                }
                else
                {
                    return "Black";
                }
            }
        }
    }
}

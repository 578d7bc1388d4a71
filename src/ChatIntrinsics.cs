using EncoderDecoder.Notifications;
using log4net;
using System.Reflection;

namespace CustomDesktop
{
    /// <summary>
    /// The thresholds a supervised chat's live statistics are measured against, as the last
    /// agent data notification gave them, and the flag a chat gets from them.
    /// </summary>
    public class ChatIntrinsics
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static int conversationLength_inSeconds;
        public static int numberOfAgentMessages;
        public static int numberOfUnansweredCustomerMessages;
        public static int lastMessageOut_inSeconds;
        public static int lastMessageIn_inSeconds;

        /// <summary>
        /// Replaces every threshold with the values the server sent.
        /// </summary>
        public static void UpdateThresholdValues(AgentDataNotification.Thresholds thresholds)
        {
            conversationLength_inSeconds = thresholds.conversationLength_inSeconds;
            numberOfAgentMessages = thresholds.numberOfAgentMessages;
            numberOfUnansweredCustomerMessages = thresholds.numberOfUnansweredCustomerMessages;
            lastMessageOut_inSeconds = thresholds.lastMessageOut_inSeconds;
            lastMessageIn_inSeconds = thresholds.lastMessageIn_inSeconds;
        }

        /// <summary>
        /// Sets the chat's flag to "Red" when any of its statistics is at or over its threshold
        /// (the rule of ChatNew's colour properties), else to "Black".
        /// </summary>
        public void UpdateFlagBasedOnIntrinsics(ChatNew chat)
        {
            AgentDataNotification.Conversation data = chat.intrinsicData;
            if (data.conversationLength_inSeconds >= conversationLength_inSeconds ||
                data.numberOfAgentMessages >= numberOfAgentMessages ||
                data.numberOfUnansweredCustomerMessages >= numberOfUnansweredCustomerMessages ||
                data.lastMessageOut_inSeconds >= lastMessageOut_inSeconds ||
                data.lastMessageIn_inSeconds >= lastMessageIn_inSeconds)
            {
                chat.IntrinsicsFlag = "Red";
            }
            else
            {
                chat.IntrinsicsFlag = "Black";
            }
            log.Debug(string.Format("Intrinsics flag of chat {0} is {1}", chat.guid, chat.IntrinsicsFlag));
        }
    }
}

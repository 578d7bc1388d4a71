/*
 * Holds one supervised agent's identity, login flag, ready state and user type, plus that agent's
 * chats keyed by a long value, and formats a multi-line summary.
 */
using Nortel.CCT;
using System.Collections.Generic;

namespace CustomDesktop {
    public class SupervisedAgentNew {
        private string agentIdField;
        private string agentFirstNameField;
        private string agentLastNameField;
        private string agentFullNameField;
        private bool loggedInField;
        private AgentReadyState readyStateField;
        private UserType userTypeField;
        public string agentId { get => agentIdField; set => agentIdField = value; }
        public string agentFirstName { get => agentFirstNameField; set => agentFirstNameField = value; }
        public string agentLastName { get => agentLastNameField; set => agentLastNameField = value; }
        public string agentFullName { get => agentFullNameField; set => agentFullNameField = value; }
        public bool loggedIn { get => loggedInField; set => loggedInField = value; }
        public AgentReadyState readyState { get => readyStateField; set => readyStateField = value; }
        public UserType userType { get => userTypeField; set => userTypeField = value; }
        /// <summary>
        /// Reads the properties on each call, so it reflects the latest values; a null name or id
        /// appears as empty text, and loggedIn prints as True or False.
        /// </summary>
        public string ToDisplayAgent {
            get {
                return "Agent: " + agentFullName + " [" + agentId + "]\nLoggedIn?: " + loggedIn + "\nReady State: " + readyState;
            }
        }
        /// <summary>
        /// Starts empty rather than null, so callers can add chats directly; Add with an existing
        /// key throws.
        /// </summary>
        public Dictionary<long, ChatNew> agentChats = new Dictionary<long, ChatNew>();
    }
}

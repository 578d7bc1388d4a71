/*
 * Keeps the supervisor's view of its agents and their chats in one static dictionary keyed by
 * agent ID, and pushes that dictionary to listeners through a static event. Every instance shares
 * the same dictionary and event. CCTSupervisor feeds it: AddAgent registers an agent, the status
 * methods change a field and refresh listeners, and the chat methods add, replace or remove
 * ChatNew entries in each agent's agentChats map, keyed by chat guid. An agent must be added
 * before its chats or status can be updated, because those methods look the agent up first. Every
 * method except UpdateSidebar logs and swallows its own exceptions, so a failed update leaves
 * earlier state in place.
 */
using EncoderDecoder.Notifications;
using log4net;
using Nortel.CCT;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CustomDesktop
{
    class CCTEntities
    {
        #region Variables

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static, so every CCTEntities instance reads and writes the same map. UpdateSidebar hands
        /// listeners this live dictionary, not a copy.
        /// </summary>
        public static Dictionary<string, SupervisedAgentNew> listOfMyAgents = new Dictionary<string, SupervisedAgentNew>();

        private List<ChatNew> chatsWhenLoggingIn = new List<ChatNew>();
        private ChatIntrinsics intrinsics = new ChatIntrinsics();

        #endregion

        #region Delegates

        public delegate void pushSupervisorTabUpdate(Dictionary<string, SupervisedAgentNew> listOfMyAgents);
        /// <summary>
        /// Static event, so one subscription receives updates raised through any instance. It stays
        /// null until something subscribes.
        /// </summary>
        public static event pushSupervisorTabUpdate SupervisorTabUpdateEvent = null;

        #endregion

        #region Constructor

        public CCTEntities()
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a new agent to be supervised
        /// </summary>
        public void AddAgent(SupervisedAgentNew newAgent)
        {
            try
            {
                log.Debug(string.Format("Adding new agent to supervise with ID {0}", newAgent.agentId));
                // Removing first makes the call a replace rather than a duplicate-key failure. The
                // new object does not take over the old entry's agentChats, so chats stored under
                // that ID are no longer reachable.
                if (listOfMyAgents.ContainsKey(newAgent.agentId))
                {
                    log.Debug(string.Format("ID {0} found in map so removing", newAgent.agentId));
                    listOfMyAgents.Remove(newAgent.agentId);
                }

                listOfMyAgents.Add(newAgent.agentId, newAgent);
            }
            catch (Exception e)
            {
                log.Error("Exception in AddAgent", e);
            }
        }

        public void UpdateAgentLoggedInStatus(string agentId, bool loggedIn)
        {
            try
            {
                log.Debug(string.Format("Updating logged in status of agent {0}", agentId));
                // The indexer throws KeyNotFoundException for an unknown ID. The catch logs it,
                // and the sidebar is not refreshed.
                SupervisedAgentNew agent = listOfMyAgents[agentId];
                agent.loggedIn = loggedIn;
                UpdateSidebar();
            }
            catch (Exception e)
            {
                log.Error("Exception in UpdateAgentLoggedInStatus", e);
            }
        }

        public void UpdateAgentReadyStatus(string agentId, AgentReadyState readyStatus)
        {
            try
            {
                log.Debug(string.Format("Updating readystatus of agent {0}", agentId));
                // Same lookup rule as the logged-in update: an unknown ID is logged and no refresh
                // happens.
                SupervisedAgentNew agent = listOfMyAgents[agentId];
                agent.readyState = readyStatus;
                UpdateSidebar();
            }
            catch (Exception e)
            {
                log.Error("Exception in UpdateAgentReadyStatus", e);
            }
        }

        public void UpdateChatData(string agentId, ChatNew chatToAddOrUpdate)
        {
            try
            {
                log.Debug(string.Format("Updating chat {0} belonging to agent {1}", chatToAddOrUpdate.guid, agentId));
                if (listOfMyAgents.ContainsKey(agentId))
                {
                    SupervisedAgentNew agent = listOfMyAgents[agentId];
                    // A chat already stored under this guid is being replaced. CCTSupervisor
                    // builds a fresh ChatNew for each event, and that object holds none of the
                    // gathered data. So the intrinsic data, flag and consult details are copied
                    // onto the incoming object first.
                    if (agent.agentChats.ContainsKey(chatToAddOrUpdate.guid))
                    {
                        // New Ajax agent and chat frag, pull intrinsics from storage
                        chatToAddOrUpdate.intrinsicData = agent.agentChats[chatToAddOrUpdate.guid].intrinsicData;
                        chatToAddOrUpdate.IntrinsicsFlag = agent.agentChats[chatToAddOrUpdate.guid].IntrinsicsFlag;
                        chatToAddOrUpdate.parentID = agent.agentChats[chatToAddOrUpdate.guid].parentID;
                        chatToAddOrUpdate.isConsult = agent.agentChats[chatToAddOrUpdate.guid].isConsult;

                        // Remove then Add swaps the new object in under the same guid; Add alone
                        // would throw on the existing key.
                        agent.agentChats.Remove(chatToAddOrUpdate.guid);
                        agent.agentChats.Add(chatToAddOrUpdate.guid, chatToAddOrUpdate);                       
                    }
                    else
                    {
                        // New Chat and CCMA fragment, set consult flag
                        if (chatToAddOrUpdate.chatContact.Intrinsics != null)
                        {
                            // A key equal to ConsultContactParentId marks the chat as a consult
                            // and parses its value as the parent ID. A non-numeric value makes
                            // Int64.Parse throw; the catch logs it and the chat is never added.
                            foreach (string s in chatToAddOrUpdate.chatContact.Intrinsics.Keys)
                            {
                                if (s.Equals("ConsultContactParentId"))
                                {
                                    chatToAddOrUpdate.isConsult = true;
                                    chatToAddOrUpdate.parentID = Int64.Parse(chatToAddOrUpdate.chatContact.Intrinsics[s]);
                                }
                            }
                        }
                    
                        agent.agentChats.Add(chatToAddOrUpdate.guid, chatToAddOrUpdate);
                    }
                }
                else
                {
                    log.Error(string.Format("Could not find agent {0}", agentId));
                }
            }
            catch (Exception e)
            {
                log.Error("Exception in UpdateChatData", e);
            }
        }
        

        public void RemoveChatData(string agentId, ChatNew chatToRemove)
        {
            try
            {
                log.Debug(string.Format("Removing chat {0} belonging to agent {1}", chatToRemove.guid, agentId));
                // An unknown agent throws and is logged. Remove on a guid the agent does not hold
                // just returns false, so a repeated drop changes nothing.
                SupervisedAgentNew agent = listOfMyAgents[agentId];                
                agent.agentChats.Remove(chatToRemove.guid);
            }
            catch (Exception e)
            {
                log.Error("Exception in RemoveChatData", e);
            }
        }

        /// <summary>
        /// Attaches intrinsic data to a chat the agent already holds. It never creates a chat, so
        /// data for an unknown agent or guid is only logged.
        /// </summary>
        public void UpdateChatIntrinsics(string agentId, long guid, AgentDataNotification.Conversation chatIntrinsics)
        {
            try
            {
                // New Ajax agent fragment containing intrinsics
                if (listOfMyAgents.ContainsKey(agentId))
                {
                    SupervisedAgentNew agent = listOfMyAgents[agentId];
                    if (agent.agentChats.ContainsKey(guid))
                    {
                        // There is the chance we're receving an update to a chat frag which is ending.
                        // The race condition here is the intrinsics showing but the drop event has begun
                        // removing the chat from the map.
                        log.Debug(string.Format("Updating chat intrinsics for agent {0} on chat {1}",agentId, guid));
                        ChatNew existingChat = agent.agentChats[guid];
                        existingChat.intrinsicData = chatIntrinsics;
                        // The stored object is changed in place, then handed to the shared
                        // ChatIntrinsics instance. The sidebar is not refreshed here.
                        intrinsics.UpdateFlagBasedOnIntrinsics(existingChat);
                    }
                    else
                    {
                        log.Error(string.Format("Could not find chat {0} belonging to agent {1} to update chat intrinsics", guid, agentId));
                    }
                }
                else
                {
                    log.Error(string.Format("Could not find agent {0} to update chat intrinsics",agentId));
                }
            }            
            catch(Exception e)
            {
                log.Error("Exception in UpdateChatIntrinsics", e);
            }
        }

        /// <summary>
        /// This updates the side bar
        /// </summary>
        public void UpdateSidebar()
        {
            // With no subscribers the null-conditional call does nothing. UpdateChatData,
            // RemoveChatData and UpdateChatIntrinsics do not call this themselves, so after them
            // the caller must invoke it for listeners to see the change.
            SupervisorTabUpdateEvent?.Invoke(listOfMyAgents);
        }

        #endregion
    }
}

/*
 * Connects toolkit events for supervised agents to the CCTEntities store. The constructor wraps
 * four handlers through the toolkit. SubscribeUserForEvents records a user's state, attaches the
 * user-property handler, attaches terminal handlers when the user is logged in, and registers the
 * agent. Terminal state events then add, replace or remove chats, while user property events react
 * to login and ready-state changes by subscribing or unsubscribing the terminal handlers. At
 * supervisor login, GetInitialAgentData scans the session for ongoing chats into a static map, and
 * AddExistingChats waits on a static flag until that scan ends before replaying an agent's chats
 * into the store.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using EncoderDecoder.Notifications;
using log4net;
using Nortel.CCT;
using System.Linq;

namespace CustomDesktop
{
    class CCTSupervisor
    {

        #region Variables

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Toolkit cctToolkit;
        private CCTEntities cctEntities;
        /// <summary>
        /// agentId, agentName, readyState, userType and loggedIn hold the user passed to the latest
        /// SubscribeUserForEvents call on this instance. Every handler below files its updates
        /// under this agentId rather than reading an ID from the event.
        /// </summary>
        private string agentId;
        private string agentName;
        private AgentReadyState readyState;
        private UserType userType;
        /// <summary>
        /// Cached login status. SubscribeAgentForEvents checks this field, not the agent, and
        /// SupervisedUserPropertyEvent compares it with the agent to detect a real change.
        /// </summary>
        private bool loggedIn;
        /// <summary>
        /// Static, so one scan by any instance releases AddExistingChats waiters in every instance.
        /// Its default is false, so AddExistingChats blocks until some GetInitialAgentData call
        /// finishes.
        /// </summary>
        private static bool completedProcessingInitialData;

        /// <summary>
        /// Hold on to event handlers that will be subscribed and unsubscribed
        /// </summary>
        private UserPropertyEventHandler SupervisedUserPropertyEventHandler = null;
        private TermConnStateEventHandler SupervisedTermConnStateEventHandler = null;
        private TermConnPropertyEventHandler SupervisedTermConnPropertyEventHandler = null;
        private TerminalPropertyEventHandler SupervisedTerminalPropertyEventHandler = null;

        #endregion

        #region Constructor and Destructor

        public CCTSupervisor(Toolkit toolkit)
        {
            cctToolkit = toolkit;
            cctEntities = new CCTEntities();

            // Each wrapped handler is stored in a field so that later -= calls remove the same
            // instances that += added.
            SupervisedUserPropertyEventHandler = cctToolkit.CreateEventHandler(new UserPropertyEventHandler(SupervisedUserPropertyEvent));
            SupervisedTermConnStateEventHandler = cctToolkit.CreateEventHandler(new TermConnStateEventHandler(SupervisedTermConnStateEvent));
            SupervisedTermConnPropertyEventHandler = cctToolkit.CreateEventHandler(new TermConnPropertyEventHandler(SupervisedTermConnPropertyEvent));
            SupervisedTerminalPropertyEventHandler = cctToolkit.CreateEventHandler(new TerminalPropertyEventHandler(SupervisedTerminalPropertyEvent));
        }

        #endregion

        #region Public Methods

        public void SubscribeUserForEvents(IUser user)
        {
            log.Info($"Adding user {user.UserID} to base event");
            //Subscribe all agents on the supervised skillset to user property event
            user.UserPropertyChanged += SupervisedUserPropertyEventHandler;

            // The cast throws InvalidCastException for a user that is not an IAgent, and nothing
            // here catches it. The fields must be set before SubscribeAgentForEvents, which reads
            // loggedIn.
            IAgent agent = (IAgent)user;
            loggedIn = agent.IsLoggedIn;
            readyState = agent.ReadyState;
            agentId = user.UserID;
            agentName = user.FullName;
            userType = user.UserType;

            if (loggedIn)
            {
                SubscribeAgentForEvents(user);
            }

            SupervisedAgentNew supervisedAgent = new SupervisedAgentNew();
            supervisedAgent.agentId = user.UserID;
            supervisedAgent.agentFirstName = user.FirstName;
            supervisedAgent.agentLastName = user.LastName;
            supervisedAgent.agentFullName = user.FullName;
            supervisedAgent.loggedIn = agent.IsLoggedIn;
            supervisedAgent.readyState = agent.ReadyState;
            supervisedAgent.userType = user.UserType;

            // AddAgent replaces any earlier entry for this ID but does not notify listeners, hence
            // the explicit sidebar refresh.
            cctEntities.AddAgent(supervisedAgent);
            cctEntities.UpdateSidebar();
        }

        public void SubscribeAgentForEvents(IUser user)
        {
            IAgent agent = (IAgent)user;
            // Gated on the cached field, so callers must set loggedIn first. Only the first
            // terminal is wired, and an agent with no terminals throws IndexOutOfRangeException
            // here.
            if (loggedIn)
            {
                log.Info($"Subscribing user {user.UserID} to events");
                //Subscribe all agents on the supervised skillset to their terminal connected events too
                agent.Terminals[0].TermConnStateChanged += SupervisedTermConnStateEventHandler;
                agent.Terminals[0].TermConnPropertyChanged += SupervisedTermConnPropertyEventHandler;
                agent.Terminals[0].PropertyChanged += SupervisedTerminalPropertyEventHandler;
            }
        }

        public void UnsubscribeAgentForEvents(IUser user)
        {
            IAgent agent = (IAgent)user;
            // Cleared before detaching, so SubscribeAgentForEvents stays a no-op until a later
            // login sets it true again.
            loggedIn = false;

            log.Info($"Unsubscribing user {user.UserID} to events");
            //Un-Subscribe all agents on the supervised skillset to their terminal connected events too
            agent.Terminals[0].TermConnStateChanged -= SupervisedTermConnStateEventHandler;
            agent.Terminals[0].TermConnPropertyChanged -= SupervisedTermConnPropertyEventHandler;
            agent.Terminals[0].PropertyChanged -= SupervisedTerminalPropertyEventHandler;
        }

        /// <summary>
        /// Triggered in response to TermConnStateEvents on the supervised skillset.
        /// </summary>        
        public void SupervisedTermConnStateEvent(TermConnStateEventArgs e)
        {
            ChatNew chat = new ChatNew();
            // guid is the contact ID converted to long, the same key GetInitialAgentData uses, so
            // replayed and live chats for one contact meet in the same entry.
            chat.guid = Convert.ToInt64(e.Contact.ID);
            chat.status = e.NewState;
            chat.chatContact = e.Contact;
            chat.chatTerminal = e.TerminalConnection.Terminal;
            chat.chatConnection = e.Connection;
            // DROPPED removes the chat by guid. Every other state goes through UpdateChatData,
            // which keeps intrinsic and consult data from an existing entry with the same guid.
            // The sidebar is refreshed either way, since neither store call does it.
            if (e.NewState == TerminalConnectionState.DROPPED)
            {
                cctEntities.RemoveChatData(agentId, chat);
            }
            else
            {
                cctEntities.UpdateChatData(agentId, chat);
            }

            cctEntities.UpdateSidebar();
        }

        public void SupervisedTermConnPropertyEvent(TermConnPropertyEventArgs e)
        {
            // Only logs; terminal-connection property changes do not touch the store.
            log.Debug("In SupervisedTermConnPropertyEvent");
        }

        public void SupervisedTerminalPropertyEvent(TerminalPropertyEventArgs e)
        {
            log.Debug("In SupervisedTerminalPropertyEvent");

        }

        public void SupervisedUserPropertyEvent(UserPropertyEventArgs e)
        {
            // e.Sender is cast to IAgent, so a non-agent sender throws. Login changes act only
            // when the cached flag differs from the agent, so a repeated notification with the
            // same status does not attach the terminal handlers a second time.
            IAgent agent = (IAgent)e.Sender;

            if (e.ChangedProperty is LoginStatusAgentProperty)
            {
                // Detecting login status 2 way Ajaxian/ CCMA
                if (loggedIn != agent.IsLoggedIn)
                {
                    UpdateEventsBasedOnLoginLogout(e.Sender);
                }
            }

            // Ready-state changes update the store directly. A login change also refreshes ready
            // state inside UpdateEventsBasedOnLoginLogout.
            if (e.ChangedProperty is ReadyStatusAgentProperty)
            {
                UpdateBaseAgentStatus(e.Sender);
            }
        }

        private void UpdateEventsBasedOnLoginLogout(IUser user)
        {
            IAgent agent = (IAgent)user;
            UpdateBaseAgentStatus(user);

            // The field is updated before SubscribeAgentForEvents, which returns without
            // subscribing unless loggedIn is already true. Example: cached false, agent now logged
            // in; the field becomes true, the store marks the agent logged in and refreshes the
            // sidebar, then the handlers attach.
            loggedIn = agent.IsLoggedIn;
            if (loggedIn)
            {
                cctEntities.UpdateAgentLoggedInStatus(agentId, true);
                SubscribeAgentForEvents(user);
            }
            else
            {
                cctEntities.UpdateAgentLoggedInStatus(agentId, false);
                UnsubscribeAgentForEvents(user);
            }

        }

        private void UpdateBaseAgentStatus(IUser user)
        {
            IAgent agent = (IAgent)user;

            // Writes under the cached agentId, not user.UserID.
            cctEntities.UpdateAgentReadyStatus(agentId, agent.ReadyState);
        }

        public void GetInitialAgentData(ISession session)
        {
            try
            {
                log.Info("Getting initial CCT data when supervisor logs in");
                // Reset so that AddExistingChats calls arriving during the scan wait for it.
                completedProcessingInitialData = false;

                foreach (ISupervisor supervisor in session.Supervisors)
                {
                    // Only the supervisor whose UserID matches Globals.agentID as a string is
                    // scanned. Every other supervisor in the session just logs an error.
                    if (supervisor.UserID.Equals(Globals.agentID.ToString()))
                    {
                        log.Info("Found myself as supervisor");

                        IAgent[] agents = supervisor.Agents;
                        log.Info($"Amount of Agents - {agents.Length}");
                        foreach (IAgent agent in agents)
                        {
                            IAgentTerminal[] terminals = agent.Terminals;
                            // Agents without terminals are skipped. For the rest, every connection
                            // on every terminal becomes a ChatNew queued under the agent's UserID;
                            // nothing reaches CCTEntities yet.
                            if (terminals.Length < 1)
                            {
                                continue;
                            }
                            else
                            {
                                foreach (IAgentTerminal terminal in terminals)
                                {
                                    ITerminalConnection[] terminalConnections = terminal.TerminalConnections;
                                    if (terminalConnections.Length > 0)
                                    {
                                        foreach (ITerminalConnection terminalConnection in terminalConnections)
                                        {
                                            ChatNew chat = new ChatNew();
                                            chat.status = terminalConnection.CurrentState;
                                            chat.guid = Convert.ToInt64(terminalConnection.ContactID);
                                            chat.chatConnection = terminalConnection.Connection;
                                            chat.chatContact = terminalConnection.Contact;
                                            chat.chatTerminal = terminalConnection.Terminal;
                                            chat.status = terminalConnection.CurrentState;

                                            log.Info($"Found an ongoing chat on contact {terminalConnection.ContactID} so adding to to be populated later");
                                            AddToExistingChatMap(agent.UserID, chat);

                                        }
                                    }

                                }
                            }
                        }

                        log.Info($"Completed getting initial CCT data when supervisor logs in");
                        log.Info("UPDATE-SIDEBAR from GetInitialAgentData");
                        // Refreshes listeners once per matching supervisor. The queued chats reach
                        // the store only later, through AddExistingChats.
                        cctEntities.UpdateSidebar();
                    }
                    else
                    {
                        log.Error("Other supervisor");
                    }
                }

            }
            catch (Exception e)
            {
                // An exception stops the scan part-way and leaves whatever was queued so far. The
                // finally block still releases waiters.
                log.Error($"Exception in get agent data - {e}");
            }
            finally
            {
                // Set however the scan ends, matched or not, so AddExistingChats never waits forever.
                completedProcessingInitialData = true;
            }
        }

        /// <summary>
        /// Static map of agent UserID to the chats found at login, shared by all instances.
        /// GetInitialAgentData does not clear it, so a second scan appends to the existing lists.
        /// </summary>
        private static Dictionary<string, List<ChatNew>> existingChats = new Dictionary<string, List<ChatNew>>();
        private void AddToExistingChatMap(string key, ChatNew value)
        {
            log.Info("Trying to AddToExistingChatMap - Key-" + key);
            List<ChatNew> list;
            if (existingChats.ContainsKey(key))
            {
                log.Info($"existingChats.ContainsKey true");
                // Contains compares by reference because ChatNew does not override Equals. A newly
                // built ChatNew for the same contact is therefore still appended.
                list = existingChats[key];
                // check to see the map already contains the supervised skillset
                if (!list.Contains(value))
                {
                    log.Info("!list.Contains(value)");
                    list.Add(value);
                }
                //trick to make sure that the dictionary is updated. weird bug with C# and C++ COM objects
                log.Info("Removing and adding list");
                existingChats.Remove(key);
                existingChats.Add(key, list);
            }
            else
            {
                log.Info($"existingChats.ContainsKey false");
                list = new List<ChatNew>();
                list.Add(value);
                existingChats.Add(key, list);
            }

        }

        public void AddExistingChats(string agentId)
        {
            // Polls every 100 ms on the calling thread until the static flag is set by the finally
            // block of whichever GetInitialAgentData call finishes.
            while (!completedProcessingInitialData)
            {
                log.Info("Not finished getting initial data");
                Thread.Sleep(100);
            }
            try
            {
                // Agents with no queued chats return quietly. Each queued chat goes through
                // UpdateChatData, which logs and skips it if the agent is not yet in the store.
                // The sidebar then refreshes once.
                if (existingChats.ContainsKey(agentId))
                {
                    log.Info($"Populating initial chats for agent {agentId}");
                    List<ChatNew> list = existingChats[agentId];
                    foreach (ChatNew chat in list)
                    {
                        cctEntities.UpdateChatData(agentId, chat);
                    }

                    cctEntities.UpdateSidebar();
                }
            }
            catch (Exception e)
            {
                log.Error($"Unable to add an existing chat. Prob due to the agent not let being stored in the map due to timings", e);
            }
        }

        #endregion

    }
}

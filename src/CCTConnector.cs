/*
 * Connects the desktop to the telephony toolkit server and keeps one agent's contacts, consults
 * and ready state in step with it. Connect opens the session. With exactly one registered agent it
 * calls SetAgent; with several, the caller picks one and calls SetAgent itself. SetAgent logs that
 * agent in, fills Globals, and subscribes handlers to the agent and to every terminal of the
 * session. The handlers run on the toolkit's thread, update shared dictionaries under one lock,
 * and raise the desktop events after releasing it. Desktop actions look up a contact's live
 * terminal connection and mark contacts this agent leaves on purpose, so the drop that follows
 * stays silent.
 */
using log4net;
using Nortel.CCT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static CustomDesktop.CDEntities;

namespace CustomDesktop
{
    /// <summary>
    /// Logs the agent in to the telephony toolkit server and turns the toolkit's agent and terminal
    /// events into the desktop's contact, consult and state events. Toolkit events arrive on the
    /// toolkit's thread; the handlers marshal to the UI themselves.
    /// </summary>
    public class CCTConnector : ICCTConnector
    {
        /// <summary>
        /// The logger is named after the declaring type, found through reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sent with ConnectionStateChanged: CONNECTED from SetAgent, DISCONNECTED_BY_APPLICATION
        /// from Disconnect, and DISCONNECTED_OTHER from SessionDropped.
        /// </summary>
        public enum CCTConnectionState
        {
            CONNECTED,
            DISCONNECTED_BY_APPLICATION,
            DISCONNECTED_OTHER
        }

        /// <summary>
        /// Static, so GetCCTSession and GetCCTAddress work without an instance. Connect sets it and
        /// Close does not clear it, so it keeps the last session after a disconnect.
        /// </summary>
        private static ISession cctSession;
        /// <summary>
        /// The first address of the session, or null when the session has none.
        /// </summary>
        private static IAddress cctAddress;

        /// <summary>
        /// Observe connections of a supervisor, keyed by contact ID.
        /// </summary>
        public static Dictionary<string, IConnection> observingChats = new Dictionary<string, IConnection>();

        /// <summary>
        /// Set when the server drops the session; the desktop clears it when it shows the logged
        /// out controls.
        /// </summary>
        public static bool connectionToActiveDropped = false;

        /// <summary>
        /// Guards the six contact collections below. The toolkit-thread handlers and the desktop's
        /// calls both touch them, and every event is raised only after the lock is released.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// Null means not connected: Disconnect returns at once and IsConnected is false.
        /// SessionDropped compares the sender with this field, so drops from any other toolkit are
        /// ignored.
        /// </summary>
        private Toolkit toolkit;
        private IAgent agent;
        /// <summary>
        /// Agents offered when more than one is registered, returned by GetReceivedAgents; Close
        /// resets it to empty.
        /// </summary>
        private IAgent[] receivedAgents = new IAgent[0];
        /// <summary>
        /// True only when SetAgent itself performed the login. Disconnect therefore logs out only
        /// such an agent, and an agent already logged in on this session's terminal stays logged
        /// in.
        /// </summary>
        private bool agentLoggedInHere;
        /// <summary>
        /// Remembered so Unsubscribe detaches from exactly the terminals SetAgent subscribed to.
        /// </summary>
        private readonly List<ITerminal> subscribedTerminals = new List<ITerminal>();
        /// <summary>
        /// Known contacts by ID. Entries are added when a contact rings, when an unknown leg turns
        /// active, or by AddObserveContact. They are removed only by RejectContact, RemoveContact
        /// and Close, never by a drop event.
        /// </summary>
        private readonly Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
        /// <summary>
        /// The latest terminal connection of this terminal per contact. An entry means this
        /// terminal has a live leg on the contact, and a DROPPED state removes it.
        /// </summary>
        private readonly Dictionary<long, ITerminalConnection> terminalConnections = new Dictionary<long, ITerminalConnection>();
        // Consults this agent made, and those of them the other agent has not yet answered.
        private readonly Dictionary<long, Contact> originatedConsults = new Dictionary<long, Contact>();
        /// <summary>
        /// An ID leaves this set at the first Active or DROPPED state of another party's
        /// connection, or when our own consult leg drops.
        /// </summary>
        private readonly HashSet<long> pendingConsults = new HashSet<long>();
        // The address of the agent that offered each consult received here.
        private readonly Dictionary<long, string> consultingAddresses = new Dictionary<long, string>();
        // Contacts this agent is leaving on purpose; their drop raises nothing.
        private readonly HashSet<long> leaving = new HashSet<long>();

        /// <summary>
        /// The delegates returned by toolkit.CreateEventHandler are kept so Unsubscribe can remove
        /// the same instances it added.
        /// </summary>
        private UserPropertyEventHandler userPropertyHandler;
        private TermConnStateEventHandler termConnStateHandler;
        private ConnStateEventHandler connStateHandler;

        /// <summary>
        /// Raised with ?.Invoke, so having no subscriber is harmless. Handlers run on the toolkit's
        /// thread.
        /// </summary>
        public event contactReceived ContactReceived;
        public event consultCreated ConsultCreated;
        public event consultContactReceived ConsultContactReceived;
        public event contactDropped ContactDropped;
        public event conferenceComplete ConferenceComplete;
        public event transferComplete TransferComplete;
        public event readyStateChanged ReadyStateChanged;
        public event loginStateChanged LoginStateChanged;
        public event connectionStateChanged ConnectionStateChanged;
        public event consultRejected ConsultRejected;
        public event consultAccepted ConsultAccepted;

        /// <summary>
        /// Null before the first successful Connect.
        /// </summary>
        public static ISession GetCCTSession()
        {
            return cctSession;
        }

        public static IAddress GetCCTAddress()
        {
            return cctAddress;
        }

        #region Connection

        /// <summary>
        /// Opens a session for the user (or the current Windows user) and goes on with the one
        /// agent registered for it. With several agents it returns CCT_MULTIPLE_AGENTS_REGISTERED
        /// and waits for SetAgent.
        /// </summary>
        public ResultCode Connect(LoginDetails details)
        {
            ResultCode result = new ResultCode();
            try
            {
                log.Info($"Connecting to CCT with {details}");
                Toolkit newToolkit = new Toolkit();
                newToolkit.Server = details.server;
                // int.Parse throws on a non-numeric port. The general catch below turns that into
                // CCT_EXCEPTION.
                newToolkit.Port = int.Parse(details.port);
                // With useCurrentUser, the Windows domain and user name are sent and no password
                // is given.
                newToolkit.Credentials = details.useCurrentUser
                    ? new Credentials(Environment.UserDomainName, Environment.UserName)
                    : new Credentials(details.domain, details.user, details.password);
                // Attached before connecting, but SessionDropped ignores every sender until the
                // toolkit field is assigned after Connect returns.
                newToolkit.SessionDisconnected += SessionDropped;

                ISession session = newToolkit.Connect();
                toolkit = newToolkit;
                cctSession = session;
                cctAddress = session.Addresses.Length > 0 ? session.Addresses[0] : null;

                IAgent[] agents = session.Agents;
                if (agents.Length == 0)
                {
                    log.Error("No agent is registered for this user");
                    // With no agent, the session just opened is ended again.
                    Close();
                    result.ResultType = ResultCode.ResultCodeType.CCT_NO_AGENT_FOUND;
                }
                else if (agents.Length > 1)
                {
                    log.Info($"{agents.Length} agents are registered for this user");
                    // The session stays open and no agent is set until the caller passes its
                    // choice to SetAgent.
                    receivedAgents = agents;
                    result.ResultType = ResultCode.ResultCodeType.CCT_MULTIPLE_AGENTS_REGISTERED;
                }
                else
                {
                    // With exactly one agent, SetAgent's result becomes Connect's result.
                    result = SetAgent(agents[0]);
                }
            }
            catch (ServerUnreachableException e)
            {
                // Unreachable-server and credential failures each return their own code, carrying
                // the exception's message.
                log.Error("CCT server not reachable", e);
                result.ResultType = ResultCode.ResultCodeType.CCT_NOT_REACHABLE;
                result.Message = e.Message;
            }
            catch (CredentialsException e)
            {
                log.Error("CCT refused the credentials", e);
                result.ResultType = ResultCode.ResultCodeType.CCT_CREDENTIALS_ERROR;
                result.Message = e.Message;
            }
            catch (Exception e)
            {
                log.Error("Exception connecting to CCT", e);
                // Close also ends a session already opened, for example when reading the agents
                // throws.
                Close();
                result.ResultType = ResultCode.ResultCodeType.CCT_EXCEPTION;
                result.Message = e.Message;
            }
            return result;
        }

        /// <summary>
        /// Goes on with the chosen agent: refuses one logged in on another terminal, logs it in on
        /// this session's terminal, sets the globals, subscribes to its events and reports its
        /// state. A supervisor also starts the supervised agents' view.
        /// </summary>
        public ResultCode SetAgent(IAgent chosen)
        {
            ResultCode result = new ResultCode();
            try
            {
                // Every terminal of the session is subscribed below, and the first one is used for
                // a login.
                ITerminal[] terminals = cctSession.Terminals;
                // A logged-in agent is refused only when its first terminal is not among this
                // session's. An agent logged in on one of the session's terminals is taken over
                // without a new login, and agentLoggedInHere stays false.
                if (chosen.IsLoggedIn && !terminals.Contains(chosen.Terminals[0]))
                {
                    log.Error($"Agent {chosen.UserID} is logged in on another terminal");
                    result.ResultType = ResultCode.ResultCodeType.CCT_AGENT_ALREADY_LOGGED_IN;
                    return result;
                }
                if (!chosen.IsLoggedIn)
                {
                    chosen.Login(terminals[0]);
                    agentLoggedInHere = true;
                }
                agent = chosen;

                // long.Parse throws for a non-numeric UserID. The catch below then returns
                // CCT_EXCEPTION after any login above has already happened.
                Globals.agentID = long.Parse(agent.UserID);
                Globals.usertype = agent.UserType;
                Globals.agentFirstName = agent.FirstName;
                Globals.agentLastName = agent.LastName;

                // The handlers must exist before they are attached to the agent and the terminals
                // below.
                userPropertyHandler = toolkit.CreateEventHandler(new UserPropertyEventHandler(AgentPropertyChanged));
                termConnStateHandler = toolkit.CreateEventHandler(new TermConnStateEventHandler(TermConnStateChanged));
                connStateHandler = toolkit.CreateEventHandler(new ConnStateEventHandler(ConnStateChanged));
                agent.UserPropertyChanged += userPropertyHandler;
                foreach (ITerminal terminal in terminals)
                {
                    terminal.TermConnStateChanged += termConnStateHandler;
                    terminal.ConnStateChanged += connStateHandler;
                    subscribedTerminals.Add(terminal);
                }

                log.Info($"Logged in to CCT as agent {agent.UserID}");
                // The current login and ready state are reported at once, so the desktop starts
                // from the server's state instead of waiting for the next change.
                ConnectionStateChanged?.Invoke(CCTConnectionState.CONNECTED);
                LoginStateChanged?.Invoke(new LoginStatusAgentProperty(agent.IsLoggedIn));
                ReadyStateChanged?.Invoke(new ReadyStatusAgentProperty(agent.ReadyState));

                if (agent.UserType == UserType.Supervisor)
                {
                    // Errors here are logged inside StartSupervisorView and do not change the
                    // CCT_SUCCESS result.
                    StartSupervisorView();
                }
                result.ResultType = ResultCode.ResultCodeType.CCT_SUCCESS;
            }
            catch (Exception e)
            {
                log.Error("Exception setting the CCT agent", e);
                result.ResultType = ResultCode.ResultCodeType.CCT_EXCEPTION;
                result.Message = e.Message;
            }
            return result;
        }

        public IAgent[] GetReceivedAgents()
        {
            return receivedAgents;
        }

        /// <summary>
        /// Logs out an agent this connector logged in, ends the session and raises
        /// DISCONNECTED_BY_APPLICATION.
        /// </summary>
        public void Disconnect()
        {
            if (toolkit == null)
            {
                return;
            }
            try
            {
                Unsubscribe();
                // Unsubscribe runs first, so the logout's own state events reach no handler. Only
                // an agent logged in by SetAgent is logged out.
                if (agentLoggedInHere && agent.IsLoggedIn)
                {
                    agent.Logout();
                }
            }
            catch (Exception e)
            {
                log.Error("Exception logging the agent out of CCT", e);
            }
            // Close runs even when the logout throws, so the session always ends once Disconnect
            // gets past the null check.
            Close();
            log.Info("Disconnected from CCT");
            ConnectionStateChanged?.Invoke(CCTConnectionState.DISCONNECTED_BY_APPLICATION);
        }

        public bool IsConnected()
        {
            return toolkit != null && toolkit.IsConnected;
        }

        private void SessionDropped(object sender, EventArgs e)
        {
            // Ignores drops from a toolkit this connector no longer uses, or one not yet assigned.
            if (sender != toolkit)
            {
                return;
            }
            log.Error("The CCT server dropped the session");
            // Unsubscribe runs before Close because Close nulls agent, which Unsubscribe needs to
            // detach the property handler.
            Unsubscribe();
            Close();
            // Static flag for the desktop, set only here.
            connectionToActiveDropped = true;
            ConnectionStateChanged?.Invoke(CCTConnectionState.DISCONNECTED_OTHER);
        }

        private void Unsubscribe()
        {
            if (agent != null && userPropertyHandler != null)
            {
                agent.UserPropertyChanged -= userPropertyHandler;
            }
            foreach (ITerminal terminal in subscribedTerminals)
            {
                terminal.TermConnStateChanged -= termConnStateHandler;
                terminal.ConnStateChanged -= connStateHandler;
            }
            // Clearing the list means a second call detaches no terminals again.
            subscribedTerminals.Clear();
        }

        /// <summary>
        /// Ends the session quietly and forgets this login.
        /// </summary>
        private void Close()
        {
            // Close raises no events; callers report the state change themselves if they need to.
            if (toolkit != null)
            {
                toolkit.Disconnect();
            }
            toolkit = null;
            agent = null;
            agentLoggedInHere = false;
            receivedAgents = new IAgent[0];
            // Locked because a toolkit handler may be using these collections at the same moment.
            lock (sync)
            {
                contacts.Clear();
                terminalConnections.Clear();
                originatedConsults.Clear();
                pendingConsults.Clear();
                consultingAddresses.Clear();
                leaving.Clear();
            }
        }

        /// <summary>
        /// As CCTSupervisor's comments say: the initial data once, then one CCTSupervisor per
        /// agent this supervisor supervises.
        /// </summary>
        private void StartSupervisorView()
        {
            try
            {
                // This first CCTSupervisor only loads the initial data. One more is created for
                // each supervised agent, to subscribe to that agent's events and add the chats
                // already in progress.
                CCTSupervisor initial = new CCTSupervisor(toolkit);
                initial.GetInitialAgentData(cctSession);
                // The supervisor record is found by matching UserID with the logged-in agent's.
                ISupervisor me = cctSession.Supervisors.FirstOrDefault(s => s.UserID.Equals(agent.UserID));
                if (me == null)
                {
                    log.Error($"Supervisor {agent.UserID} not found on the server");
                    return;
                }
                foreach (IAgent supervised in me.Agents)
                {
                    CCTSupervisor supervisor = new CCTSupervisor(toolkit);
                    supervisor.SubscribeUserForEvents(supervised);
                    supervisor.AddExistingChats(supervised.UserID);
                }
            }
            catch (Exception e)
            {
                log.Error("Exception starting the supervisor view", e);
            }
        }

        #endregion

        #region Agent state

        public void ToggleReady()
        {
            try
            {
                // Ready switches to NotReady, and any other state switches to Ready. With no
                // agent, the NullReferenceException is caught and logged.
                agent.SetReadyState(agent.ReadyState == AgentReadyState.Ready ? AgentReadyState.NotReady : AgentReadyState.Ready);
            }
            catch (Exception e)
            {
                log.Error("Exception toggling the ready state", e);
            }
        }

        public bool GetAgentIsReadyState()
        {
            return agent != null && agent.ReadyState == AgentReadyState.Ready;
        }

        /// <summary>
        /// Follows the "Logged in as" title.
        /// </summary>
        public string GetAgentString()
        {
            // Starts with a space so it can follow the title directly, e.g. " Full Name (1234)";
            // returns an empty string when no agent is set.
            return agent == null ? string.Empty : $" {agent.FullName} ({agent.UserID})";
        }

        private void AgentPropertyChanged(UserPropertyEventArgs e)
        {
            // The two type checks are independent, so a property of either type raises its own
            // event.
            if (e.ChangedProperty is LoginStatusAgentProperty)
            {
                LoginStateChanged?.Invoke((LoginStatusAgentProperty)e.ChangedProperty);
            }
            if (e.ChangedProperty is ReadyStatusAgentProperty)
            {
                ReadyStateChanged?.Invoke((ReadyStatusAgentProperty)e.ChangedProperty);
            }
        }

        #endregion

        #region Contacts

        /// <summary>
        /// Null when the contact is not known here. On a consult receiver the parent's ID gives the
        /// live consult contact, unless the parent itself is live here.
        /// </summary>
        public Contact GetContact(long contactID)
        {
            lock (sync)
            {
                Contact contact;
                // TryGetValue leaves contact null when the ID is unknown.
                contacts.TryGetValue(contactID, out contact);
                // A consult receiver joins the parent's room, so the parent's ID finds the consult.
                if (!terminalConnections.ContainsKey(contactID))
                {
                    // Example: parent 100 is known but has no live leg here, and received consult
                    // 101 with ParentID 100 has one. Then GetContact(100) returns 101. Without
                    // such a consult, it returns contact 100 or null.
                    contact = FindReceivedConsult(contactID) ?? contact;
                }
                return contact;
            }
        }

        public void AcceptContact(Contact contact)
        {
            try
            {
                // GetTerminalConnection throws KeyNotFoundException when the contact has no live
                // leg; the catch logs it.
                GetTerminalConnection(contact.ID).Answer();
            }
            catch (Exception e)
            {
                log.Error($"Exception accepting contact {contact.ID}", e);
            }
        }

        public void RejectContact(Contact contact)
        {
            try
            {
                lock (sync)
                {
                    // Marked before Refuse, so the DROPPED event the refusal causes raises no
                    // ContactDropped. The contact is forgotten at once.
                    leaving.Add(contact.ID);
                    contacts.Remove(contact.ID);
                }
                GetTerminalConnection(contact.ID).Refuse();
            }
            catch (Exception e)
            {
                log.Error($"Exception rejecting contact {contact.ID}", e);
            }
        }

        /// <summary>
        /// Leaves the contact on the server; the contact itself stays known until RemoveContact.
        /// </summary>
        public void DisconnectConnection(long contactID)
        {
            try
            {
                ITerminalConnection terminalConnection;
                lock (sync)
                {
                    if (!terminalConnections.TryGetValue(contactID, out terminalConnection))
                    {
                        log.Info($"No connection to contact {contactID} to disconnect");
                        return;
                    }
                    // Marked inside the lock and before the server call, so the drop event, which
                    // may arrive on the toolkit thread, already finds it.
                    leaving.Add(contactID);
                }
                // The contact stays in contacts, so GetContact still finds it until RemoveContact
                // is called.
                terminalConnection.Connection.Disconnect();
            }
            catch (Exception e)
            {
                log.Error($"Exception disconnecting contact {contactID}", e);
            }
        }

        public void RemoveConnection(long contactID)
        {
            lock (sync)
            {
                // After this, an Active state for the same ID counts as a new leg in
                // TermConnStateChanged.
                terminalConnections.Remove(contactID);
            }
        }

        public void RemoveContact(long contactID)
        {
            lock (sync)
            {
                contacts.Remove(contactID);
            }
        }

        /// <summary>
        /// Makes the contact the active one, taking it off hold.
        /// </summary>
        public void SetActiveContact(long contactID)
        {
            try
            {
                ITerminalConnection terminalConnection;
                lock (sync)
                {
                    terminalConnections.TryGetValue(contactID, out terminalConnection);
                }
                // Only a held connection is unheld. An active or unknown contact is left as it is.
                if (terminalConnection != null && terminalConnection.CurrentState == TerminalConnectionState.Held)
                {
                    terminalConnection.Unhold();
                }
            }
            catch (Exception e)
            {
                log.Error($"Exception setting the active contact {contactID}", e);
            }
        }

        /// <summary>
        /// The live consult on the parent that another agent offered to this one; call inside the
        /// lock.
        /// </summary>
        private Contact FindReceivedConsult(long parentID)
        {
            // Matches a consult on this parent that has a live leg here and was not created by
            // this agent. If several match, the first in dictionary order is returned.
            return contacts.Values.FirstOrDefault(c => c.IsConsultContact() && c.ParentID == parentID &&
                terminalConnections.ContainsKey(c.ID) && !originatedConsults.ContainsKey(c.ID));
        }

        private ITerminalConnection GetTerminalConnection(long contactID)
        {
            lock (sync)
            {
                // The indexer throws KeyNotFoundException for an unknown ID; every caller catches
                // and logs it.
                return terminalConnections[contactID];
            }
        }

        /// <summary>
        /// This terminal's own legs: ringing contacts are offered, a new consult leg of ours is a
        /// consult created, a parent leg arriving beside a consult we hold completes a transfer or
        /// conference, and a drop we did not ask for is reported.
        /// </summary>
        private void TermConnStateChanged(TermConnStateEventArgs e)
        {
            long contactID = Convert.ToInt64(e.Contact.ID);
            bool known;
            lock (sync)
            {
                // Read before the update, so the Active branch can tell a brand-new leg from one
                // already live. For example, a contact that rang is stored then, so its answer
                // arrives with known true and raises nothing here.
                known = terminalConnections.ContainsKey(contactID);
                if (e.NewState == TerminalConnectionState.DROPPED)
                {
                    // A dropped leg no longer counts as live. Its contact entry stays until
                    // RemoveContact.
                    terminalConnections.Remove(contactID);
                }
                else
                {
                    terminalConnections[contactID] = e.TerminalConnection;
                }
            }

            if (e.NewState == TerminalConnectionState.Ringing)
            {
                Contact contact = new Contact(e.Contact);
                // The agent offering a consult: whether it stays on the parent tells a conference
                // from a transfer.
                IConnection consulting = contact.IsConsultContact()
                    ? e.Contact.Connections.FirstOrDefault(c => c.Address.Name != e.TerminalConnection.Connection.Address.Name)
                    : null;
                lock (sync)
                {
                    contacts[contactID] = contact;
                    if (consulting != null)
                    {
                        // Kept so that, when the parent leg later turns active here, the code can
                        // check whether that agent stayed on the parent.
                        consultingAddresses[contactID] = consulting.Address.Name;
                    }
                }
                log.Info($"Contact {contactID} ringing");
                if (contact.IsConsultContact())
                {
                    ConsultContactReceived?.Invoke(contact);
                }
                else
                {
                    ContactReceived?.Invoke(contact);
                }
            }
            else if (e.NewState == TerminalConnectionState.Active && !known)
            {
                // A leg that turns active without ringing first is either a consult this agent
                // just created or the parent contact arriving beside a consult received here.
                Contact contact = new Contact(e.Contact);
                if (contact.IsConsultContact())
                {
                    lock (sync)
                    {
                        contacts[contactID] = contact;
                        originatedConsults[contactID] = contact;
                        // Stays pending until the consulted agent's connection turns Active or
                        // DROPPED, handled in ConnStateChanged.
                        pendingConsults.Add(contactID);
                    }
                    log.Info($"Consult {contactID} created on contact {contact.ParentID}");
                    ConsultCreated?.Invoke(contact);
                    return;
                }
                Contact consult;
                string consultingAddress;
                lock (sync)
                {
                    // A plain new leg with no live received consult on it raises nothing. Its
                    // terminal connection is still stored above, but no contact is added.
                    consult = FindReceivedConsult(contactID);
                    if (consult == null)
                    {
                        return;
                    }
                    consultingAddresses.TryGetValue(consult.ID, out consultingAddress);
                    contacts[contactID] = contact;
                    // The consult leg will drop once the parent arrives, and marking it here keeps
                    // that drop silent.
                    leaving.Add(consult.ID);
                }
                // Whoever else is on the parent, the consulting agent staying on it makes a conference.
                if (e.Contact.Connections.Any(c => c.Address.Name == consultingAddress))
                {
                    // Example: the parent's connections include the consulting agent's address, so
                    // this is a conference. If the address is missing, or was never recorded, it
                    // counts as a transfer.
                    log.Info($"Conference on contact {contactID} complete");
                    ConferenceComplete?.Invoke(contact);
                }
                else
                {
                    log.Info($"Transfer of contact {contactID} complete");
                    TransferComplete?.Invoke(contact);
                }
            }
            else if (e.NewState == TerminalConnectionState.DROPPED)
            {
                bool report;
                lock (sync)
                {
                    // The non-short-circuit | makes both removals run, so an originated consult is
                    // cleared even when it was also in leaving.
                    bool ours = leaving.Remove(contactID) | originatedConsults.Remove(contactID);
                    pendingConsults.Remove(contactID);
                    consultingAddresses.Remove(contactID);
                    // Reported only when the drop was not ours and the contact is still known
                    // here.
                    report = !ours && contacts.ContainsKey(contactID);
                }
                if (report)
                {
                    log.Info($"Contact {contactID} dropped");
                    ContactDropped?.Invoke(contactID);
                }
            }
        }

        /// <summary>
        /// Other parties: the consulted agent answering or refusing a consult we made.
        /// </summary>
        private void ConnStateChanged(ConnStateEventArgs e)
        {
            long contactID = Convert.ToInt64(e.Contact.ID);
            Contact consult;
            lock (sync)
            {
                // Only pending consults are handled, and only when they turn Active or DROPPED;
                // every other change returns early.
                if (!pendingConsults.Contains(contactID) ||
                    (e.NewState != TerminalConnectionState.Active && e.NewState != TerminalConnectionState.DROPPED))
                {
                    return;
                }
                // Removed at once, so only the first answer or refusal raises an event.
                pendingConsults.Remove(contactID);
                consult = originatedConsults[contactID];
            }
            if (e.NewState == TerminalConnectionState.Active)
            {
                log.Info($"Consult {contactID} accepted");
                ConsultAccepted?.Invoke(consult);
            }
            else
            {
                log.Info($"Consult {contactID} rejected");
                ConsultRejected?.Invoke(consult);
            }
        }

        #endregion

        #region Consult, transfer, conference, blind transfer

        /// <summary>
        /// Holds the contact and offers a consult on it to the agent; ConsultCreated follows.
        /// </summary>
        public void InitiateConference(long contactID, long agentID)
        {
            try
            {
                log.Info($"Consulting agent {agentID} on contact {contactID}");
                // The agent ID is sent as a string. If the contact has no live leg here, nothing
                // is sent and the error is logged.
                GetTerminalConnection(contactID).Consult(agentID.ToString());
            }
            catch (Exception e)
            {
                log.Error($"Exception consulting agent {agentID} on contact {contactID}", e);
            }
        }

        /// <summary>
        /// The consulted agent takes the parent contact and this agent leaves it.
        /// </summary>
        public void CompleteTransfer(Contact consultContact)
        {
            try
            {
                lock (sync)
                {
                    // Both legs are marked, because after a transfer this agent leaves both the
                    // consult and the parent.
                    leaving.Add(consultContact.ID);
                    leaving.Add(consultContact.ParentID);
                }
                GetTerminalConnection(consultContact.ID).CompleteTransfer();
            }
            catch (Exception e)
            {
                log.Error($"Exception completing the transfer of consult {consultContact.ID}", e);
            }
        }

        /// <summary>
        /// The consulted agent joins the parent contact beside this agent.
        /// </summary>
        public void CompleteConference(Contact consultContact)
        {
            try
            {
                lock (sync)
                {
                    // Only the consult is marked. The parent stays live here in a conference.
                    leaving.Add(consultContact.ID);
                }
                GetTerminalConnection(consultContact.ID).CompleteConference();
            }
            catch (Exception e)
            {
                log.Error($"Exception completing the conference of consult {consultContact.ID}", e);
            }
        }

        /// <summary>
        /// Hands the contact to the skillset's route point; CCT_SUCCESS, or CCT_EXCEPTION with the
        /// reason.
        /// </summary>
        public ResultCode BlindTransfer(long contactID, CDContactCentreSkillset skillset)
        {
            ResultCode result = new ResultCode();
            try
            {
                log.Info($"Blind transferring contact {contactID} to {skillset.name} at {skillset.routepoint}");
                // Looked up before marking, so an unknown contact throws before leaving is
                // touched.
                ITerminalConnection terminalConnection = GetTerminalConnection(contactID);
                lock (sync)
                {
                    leaving.Add(contactID);
                }
                terminalConnection.Connection.BlindTransfer(skillset.routepoint);
                result.ResultType = ResultCode.ResultCodeType.CCT_SUCCESS;
            }
            catch (Exception e)
            {
                log.Error($"Exception blind transferring contact {contactID}", e);
                lock (sync)
                {
                    // The mark is undone on failure, so a later drop we did not ask for is still
                    // reported.
                    leaving.Remove(contactID);
                }
                result.ResultType = ResultCode.ResultCodeType.CCT_EXCEPTION;
                result.Message = e.Message;
            }
            return result;
        }

        #endregion

        #region Observe

        /// <summary>
        /// Makes an observed contact known, so that GetContact finds it.
        /// </summary>
        public void AddObserveContact(long contactID, Contact contact)
        {
            lock (sync)
            {
                // Overwrites any contact already known under this ID.
                contacts[contactID] = contact;
            }
        }

        /// <summary>
        /// Drops the observe connection of the contact and forgets it.
        /// </summary>
        public void DisconnectObserveConnection(long contactID)
        {
            try
            {
                IConnection connection;
                // observingChats is keyed by the contact ID as a string, so the long is converted
                // for both the lookup and the removal.
                if (observingChats.TryGetValue(contactID.ToString(), out connection))
                {
                    lock (sync)
                    {
                        // Marked before disconnecting, so the resulting drop raises no
                        // ContactDropped.
                        leaving.Add(contactID);
                    }
                    observingChats.Remove(contactID.ToString());
                    connection.Disconnect();
                }
            }
            catch (Exception e)
            {
                log.Error($"Exception dropping the observe connection of contact {contactID}", e);
            }
        }

        #endregion
    }
}

// Stand-in for the telephony toolkit library (namespace Nortel.CCT): the in-memory switch that
// plays the server behind the toolkit. A caller that plays the server (a test, a run) creates a
// Switch on a server name and port, sets up its agents, terminals, accounts, supervisors and
// route points, and offers contacts; the desktop reaches it through Toolkit.Connect.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nortel.CCT
{
    public class Switch
    {
        public const string ConsultParentIntrinsic = "ConsultContactParentId";
        public const string ContactSubtypeIntrinsic = "CONTACTSUBTYPE";
        public const string WebCommunications = "Web_Communications";

        private static readonly Dictionary<string, Switch> running = new Dictionary<string, Switch>();

        private readonly object sync = new object();
        private readonly Dictionary<string, Agent> agents = new Dictionary<string, Agent>();
        private readonly List<Account> accounts = new List<Account>();
        private readonly HashSet<string> routePoints = new HashSet<string>();
        private readonly List<SwitchContact> contacts = new List<SwitchContact>();
        private readonly Dictionary<Toolkit, Session> sessions = new Dictionary<Toolkit, Session>();
        private long nextContactID = 1000;

        /// <summary>
        /// Starts serving on the server name and port; Toolkit.Connect reaches it there.
        /// </summary>
        public Switch(string server, int port)
        {
            Server = server;
            Port = port;
            lock (running)
            {
                running[Key(server, port)] = this;
            }
        }

        public string Server { get; }
        public int Port { get; }

        public IReadOnlyList<SwitchContact> Contacts
        {
            get { lock (sync) { return contacts.ToList(); } }
        }

        /// <summary>
        /// Stops serving: every open session is dropped.
        /// </summary>
        public void Stop()
        {
            List<Toolkit> dropped;
            lock (running)
            {
                running.Remove(Key(Server, Port));
            }
            lock (sync)
            {
                dropped = sessions.Keys.ToList();
                sessions.Clear();
            }
            foreach (Toolkit toolkit in dropped)
            {
                toolkit.Dropped();
            }
        }

        public Agent AddAgent(string userId, string firstName, string lastName, UserType userType)
        {
            Agent agent = new Agent(this, userId, firstName, lastName, userType);
            lock (sync)
            {
                agents.Add(userId, agent);
            }
            return agent;
        }

        public Terminal AddTerminal(string name, string address, params string[] contactTypes)
        {
            return new Terminal(this, name, new Address(address), contactTypes);
        }

        /// <summary>
        /// A sign-in account: its credentials, its terminal and the agents registered for it.
        /// </summary>
        public Account AddAccount(string domain, string userName, string password, Terminal terminal, params Agent[] registered)
        {
            Account account = new Account(domain, userName, password, terminal, registered);
            lock (sync)
            {
                accounts.Add(account);
            }
            return account;
        }

        public void Supervise(Agent supervisor, params Agent[] supervised)
        {
            lock (supervisor.supervised)
            {
                supervisor.supervised.AddRange(supervised);
            }
        }

        public void AddRoutePoint(string name)
        {
            lock (sync)
            {
                routePoints.Add(name);
            }
        }

        /// <summary>
        /// Offers a new contact to the terminal the agent is logged in to, where it rings.
        /// </summary>
        public SwitchContact Offer(Agent agent, string contactSubtype, IDictionary<string, string> intrinsics = null, string contactType = WebCommunications)
        {
            return Change(events =>
            {
                if (!agent.loggedIn)
                {
                    throw new InvalidOperationException($"Agent {agent.UserID} is not logged in");
                }
                Terminal terminal = agent.loginTerminal;
                if (!terminal.ContactTypes.Contains(contactType))
                {
                    throw new MissingContactTypeException($"Terminal {terminal.Name} does not take {contactType}");
                }
                Dictionary<string, string> values = intrinsics == null ? new Dictionary<string, string>() : new Dictionary<string, string>(intrinsics);
                values[ContactSubtypeIntrinsic] = contactSubtype;
                SwitchContact contact = NewContact(values, contactType, null);
                AddLeg(contact, terminal, terminal.Address, TerminalConnectionState.Ringing, events);
                return contact;
            });
        }

        /// <summary>
        /// The customer leaves: every party drops.
        /// </summary>
        public void Drop(SwitchContact contact)
        {
            Change(events =>
            {
                End(contact, events);
                return 0;
            });
        }

        #region Operations reached through the toolkit objects

        internal static Switch Find(string server, int port)
        {
            lock (running)
            {
                Switch found;
                return running.TryGetValue(Key(server, port), out found) ? found : null;
            }
        }

        internal ISession OpenSession(Toolkit toolkit, Credentials credentials)
        {
            lock (sync)
            {
                Account account = credentials == null ? null : accounts.FirstOrDefault(a =>
                    string.Equals(a.Domain, credentials.Domain, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(a.UserName, credentials.UserName, StringComparison.OrdinalIgnoreCase));
                if (account == null || (!credentials.IsCurrentUser && account.Password != credentials.Password))
                {
                    throw new CredentialsException("The user name, domain or password was refused");
                }
                Session session = new Session(this, account);
                sessions[toolkit] = session;
                return session;
            }
        }

        internal void CloseSession(Toolkit toolkit)
        {
            lock (sync)
            {
                sessions.Remove(toolkit);
            }
        }

        internal ISupervisor[] Supervisors()
        {
            lock (sync)
            {
                return agents.Values.Where(a => a.UserType == UserType.Supervisor).ToArray();
            }
        }

        internal void LogIn(Agent agent, Terminal terminal)
        {
            Change(events =>
            {
                if (agent.loggedIn && agent.loginTerminal != terminal)
                {
                    throw new InvalidOperationException($"Agent {agent.UserID} is logged in on {agent.loginTerminal.Name}");
                }
                agent.loggedIn = true;
                agent.loginTerminal = terminal;
                lock (agent.terminals)
                {
                    // The terminal logged in to comes first.
                    agent.terminals.Remove(terminal);
                    agent.terminals.Insert(0, terminal);
                }
                UserPropertyEventArgs args = new UserPropertyEventArgs(agent, new LoginStatusAgentProperty(true));
                TerminalPropertyEventArgs terminalArgs = new TerminalPropertyEventArgs(terminal, agent);
                events.Add(() => agent.RaiseUserProperty(args));
                events.Add(() => terminal.RaiseProperty(terminalArgs));
                return 0;
            });
        }

        internal void LogOut(Agent agent)
        {
            Change(events =>
            {
                if (!agent.loggedIn)
                {
                    return 0;
                }
                Terminal terminal = agent.loginTerminal;
                agent.loggedIn = false;
                agent.loginTerminal = null;
                if (agent.readyState != AgentReadyState.NotReady)
                {
                    agent.readyState = AgentReadyState.NotReady;
                    UserPropertyEventArgs readyArgs = new UserPropertyEventArgs(agent, new ReadyStatusAgentProperty(AgentReadyState.NotReady));
                    events.Add(() => agent.RaiseUserProperty(readyArgs));
                }
                UserPropertyEventArgs args = new UserPropertyEventArgs(agent, new LoginStatusAgentProperty(false));
                TerminalPropertyEventArgs terminalArgs = new TerminalPropertyEventArgs(terminal, agent);
                events.Add(() => agent.RaiseUserProperty(args));
                events.Add(() => terminal.RaiseProperty(terminalArgs));
                return 0;
            });
        }

        internal void SetReady(Agent agent, AgentReadyState state)
        {
            Change(events =>
            {
                if (!agent.loggedIn)
                {
                    throw new InvalidOperationException($"Agent {agent.UserID} is not logged in");
                }
                if (agent.readyState != state)
                {
                    agent.readyState = state;
                    UserPropertyEventArgs args = new UserPropertyEventArgs(agent, new ReadyStatusAgentProperty(state));
                    events.Add(() => agent.RaiseUserProperty(args));
                }
                return 0;
            });
        }

        internal void Answer(Leg leg)
        {
            Change(events =>
            {
                Expect(leg, TerminalConnectionState.Ringing);
                leg.contact.Answered = true;
                SetState(leg, TerminalConnectionState.Active, events);
                return 0;
            });
        }

        /// <summary>
        /// A refused consult ends; a refused customer contact waits to be offered again.
        /// </summary>
        internal void Refuse(Leg leg)
        {
            Change(events =>
            {
                Expect(leg, TerminalConnectionState.Ringing);
                SetState(leg, TerminalConnectionState.DROPPED, events);
                if (leg.contact.IsConsult)
                {
                    End(leg.contact, events);
                }
                return 0;
            });
        }

        internal void Unhold(Leg leg)
        {
            Change(events =>
            {
                Expect(leg, TerminalConnectionState.Held);
                SetState(leg, TerminalConnectionState.Active, events);
                return 0;
            });
        }

        /// <summary>
        /// A consult ends when either agent leaves; a contact ends when no agent is left on it.
        /// </summary>
        internal void Disconnect(Leg leg)
        {
            Change(events =>
            {
                if (leg.state == TerminalConnectionState.DROPPED)
                {
                    return 0;
                }
                SetState(leg, TerminalConnectionState.DROPPED, events);
                if (leg.contact.IsConsult || !leg.contact.LiveLegs().Any(l => l.state != TerminalConnectionState.Bridged))
                {
                    End(leg.contact, events);
                }
                return 0;
            });
        }

        internal IContact Consult(Leg leg, string agentUserId)
        {
            return Change(events =>
            {
                Agent target;
                if (!agents.TryGetValue(agentUserId, out target))
                {
                    throw new ArgumentException($"No agent {agentUserId}");
                }
                if (!target.loggedIn || target.loginTerminal == leg.terminal)
                {
                    throw new InvalidOperationException($"Agent {agentUserId} cannot take a consult");
                }
                if (leg.state != TerminalConnectionState.Active && leg.state != TerminalConnectionState.Held)
                {
                    throw new InvalidOperationException($"Contact {leg.contact.ID} is not active here");
                }
                Dictionary<string, string> values = new Dictionary<string, string>(leg.contact.intrinsics);
                values[ConsultParentIntrinsic] = leg.contact.ID;
                SwitchContact consult = NewContact(values, leg.contact.ContactType, leg.contact);
                if (leg.state == TerminalConnectionState.Active)
                {
                    SetState(leg, TerminalConnectionState.Held, events);
                }
                AddLeg(consult, leg.terminal, leg.terminal.Address, TerminalConnectionState.Active, events);
                AddLeg(consult, target.loginTerminal, target.loginTerminal.Address, TerminalConnectionState.Ringing, events);
                return (IContact)consult;
            });
        }

        internal void CompleteTransfer(Leg consultLeg)
        {
            Complete(consultLeg, false);
        }

        internal void CompleteConference(Leg consultLeg)
        {
            Complete(consultLeg, true);
        }

        /// <summary>
        /// The originator's parent leg drops (transfer) or comes back active (conference) before
        /// the consulted agent joins the parent, then the consult ends.
        /// </summary>
        private void Complete(Leg consultLeg, bool conference)
        {
            Change(events =>
            {
                SwitchContact consult = consultLeg.contact;
                if (!consult.IsConsult || consultLeg.state != TerminalConnectionState.Active)
                {
                    throw new InvalidOperationException($"Contact {consult.ID} is not an active consult here");
                }
                Leg consulted = consult.LiveLegs().FirstOrDefault(l => l != consultLeg && l.state == TerminalConnectionState.Active);
                if (consulted == null)
                {
                    throw new InvalidOperationException($"Consult {consult.ID} has not been answered");
                }
                SwitchContact parent = consult.Parent;
                Leg originator = parent.LiveLegs().FirstOrDefault(l => l.terminal == consultLeg.terminal);
                if (originator != null)
                {
                    SetState(originator, conference ? TerminalConnectionState.Active : TerminalConnectionState.DROPPED, events);
                }
                AddLeg(parent, consulted.terminal, consulted.Address, TerminalConnectionState.Active, events);
                End(consult, events);
                return 0;
            });
        }

        internal void BlindTransfer(Leg leg, string routePoint)
        {
            Change(events =>
            {
                if (routePoint == null || !routePoints.Contains(routePoint))
                {
                    throw new ArgumentException($"No route point {routePoint}");
                }
                if (leg.state == TerminalConnectionState.DROPPED)
                {
                    throw new InvalidOperationException($"Contact {leg.contact.ID} has already dropped here");
                }
                SetState(leg, TerminalConnectionState.DROPPED, events);
                leg.contact.RoutePoint = routePoint;
                return 0;
            });
        }

        internal IConnection Observe(SwitchContact contact, ITerminal terminal, IAddress address)
        {
            return Change(events =>
            {
                Terminal observer = (Terminal)terminal;
                if (!observer.ContactTypes.Contains(contact.ContactType))
                {
                    throw new MissingContactTypeException($"Terminal {observer.Name} does not take {contact.ContactType}");
                }
                if (contact.Ended)
                {
                    throw new InvalidOperationException($"Contact {contact.ID} has ended");
                }
                return (IConnection)AddLeg(contact, observer, address, TerminalConnectionState.Bridged, events);
            });
        }

        internal void BargeIn(SwitchContact contact, ITerminal terminal, IAddress address)
        {
            Change(events =>
            {
                Leg silent = contact.LiveLegs().FirstOrDefault(l => l.terminal == terminal && l.Address == address && l.state == TerminalConnectionState.Bridged);
                if (silent == null)
                {
                    throw new InvalidOperationException($"Nobody observes contact {contact.ID} from that address");
                }
                SetState(silent, TerminalConnectionState.Active, events);
                return 0;
            });
        }

        internal ITerminalConnection[] LiveLegs(Terminal terminal)
        {
            lock (sync)
            {
                return contacts.SelectMany(c => c.legs).Where(l => l.terminal == terminal && l.state != TerminalConnectionState.DROPPED).ToArray();
            }
        }

        internal IConnection[] LiveConnections(SwitchContact contact)
        {
            lock (sync)
            {
                return contact.LiveLegs().ToArray();
            }
        }

        #endregion

        #region Helpers

        private static string Key(string server, int port)
        {
            return (server ?? string.Empty).ToLowerInvariant() + ":" + port;
        }

        /// <summary>
        /// Applies a change under the lock and raises the events it gathered after the lock is
        /// released, so a handler may call back into the switch from any thread.
        /// </summary>
        private T Change<T>(Func<List<Action>, T> change)
        {
            List<Action> events = new List<Action>();
            T result;
            lock (sync)
            {
                result = change(events);
            }
            foreach (Action raise in events)
            {
                raise();
            }
            return result;
        }

        private static void Expect(Leg leg, TerminalConnectionState state)
        {
            if (leg.state != state)
            {
                throw new InvalidOperationException($"Contact {leg.contact.ID} is {leg.state}, not {state}");
            }
        }

        private SwitchContact NewContact(Dictionary<string, string> intrinsics, string contactType, SwitchContact parent)
        {
            SwitchContact contact = new SwitchContact(this, (nextContactID++).ToString(), intrinsics, contactType, parent);
            contacts.Add(contact);
            return contact;
        }

        private Leg AddLeg(SwitchContact contact, Terminal terminal, IAddress address, TerminalConnectionState state, List<Action> events)
        {
            Leg leg = new Leg(this, contact, terminal, address);
            contact.legs.Add(leg);
            SetState(leg, state, events);
            return leg;
        }

        /// <summary>
        /// The leg's own terminal hears of it as a terminal connection change; every other
        /// terminal still on the contact hears of it as a connection change.
        /// </summary>
        private void SetState(Leg leg, TerminalConnectionState state, List<Action> events)
        {
            leg.state = state;
            TermConnStateEventArgs own = new TermConnStateEventArgs(leg, state);
            events.Add(() => leg.terminal.RaiseTermConnState(own));
            ConnStateEventArgs other = new ConnStateEventArgs(leg, state);
            foreach (Terminal terminal in leg.contact.LiveLegs().Select(l => l.terminal).Where(t => t != leg.terminal).Distinct().ToList())
            {
                events.Add(() => terminal.RaiseConnState(other));
            }
        }

        private void End(SwitchContact contact, List<Action> events)
        {
            contact.Ended = true;
            foreach (Leg leg in contact.LiveLegs().ToList())
            {
                SetState(leg, TerminalConnectionState.DROPPED, events);
            }
        }

        #endregion
    }

    public class Account
    {
        internal Account(string domain, string userName, string password, Terminal terminal, Agent[] agents)
        {
            Domain = domain;
            UserName = userName;
            Password = password;
            Terminal = terminal;
            Agents = agents;
        }

        public string Domain { get; }
        public string UserName { get; }
        public string Password { get; }
        public Terminal Terminal { get; }
        public Agent[] Agents { get; }
    }

    internal class Session : ISession
    {
        private readonly Switch server;
        private readonly Account account;

        internal Session(Switch server, Account account)
        {
            this.server = server;
            this.account = account;
        }

        public ITerminal[] Terminals
        {
            get { return new ITerminal[] { account.Terminal }; }
        }

        public IAddress[] Addresses
        {
            get { return new IAddress[] { account.Terminal.Address }; }
        }

        public IAgent[] Agents
        {
            get { return account.Agents.Cast<IAgent>().ToArray(); }
        }

        public ISupervisor[] Supervisors
        {
            get { return server.Supervisors(); }
        }
    }

    public class Agent : IAgent, ISupervisor
    {
        private readonly Switch server;
        internal bool loggedIn;
        internal AgentReadyState readyState = AgentReadyState.NotReady;
        internal Terminal loginTerminal;
        internal readonly List<Terminal> terminals = new List<Terminal>();
        internal readonly List<Agent> supervised = new List<Agent>();

        internal Agent(Switch server, string userId, string firstName, string lastName, UserType userType)
        {
            this.server = server;
            UserID = userId;
            FirstName = firstName;
            LastName = lastName;
            UserType = userType;
        }

        public string UserID { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public UserType UserType { get; }

        public string FullName
        {
            get { return FirstName + " " + LastName; }
        }

        public bool IsLoggedIn
        {
            get { return loggedIn; }
        }

        public AgentReadyState ReadyState
        {
            get { return readyState; }
        }

        public IAgentTerminal[] Terminals
        {
            get { lock (terminals) { return terminals.ToArray(); } }
        }

        public IAgent[] Agents
        {
            get { lock (supervised) { return supervised.ToArray(); } }
        }

        public event UserPropertyEventHandler UserPropertyChanged;

        public void Login(ITerminal terminal)
        {
            server.LogIn(this, (Terminal)terminal);
        }

        public void Logout()
        {
            server.LogOut(this);
        }

        public void SetReadyState(AgentReadyState state)
        {
            server.SetReady(this, state);
        }

        internal void RaiseUserProperty(UserPropertyEventArgs e)
        {
            UserPropertyChanged?.Invoke(e);
        }

        public override string ToString()
        {
            return $"{FullName} ({UserID})";
        }
    }

    public class Address : IAddress
    {
        internal Address(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Terminal : IAgentTerminal
    {
        private readonly Switch server;

        internal Terminal(Switch server, string name, IAddress address, string[] contactTypes)
        {
            this.server = server;
            Name = name;
            Address = address;
            ContactTypes = contactTypes;
        }

        public string Name { get; }
        public IAddress Address { get; }
        public string[] ContactTypes { get; }

        public ITerminalConnection[] TerminalConnections
        {
            get { return server.LiveLegs(this); }
        }

        public event TermConnStateEventHandler TermConnStateChanged;
        public event ConnStateEventHandler ConnStateChanged;

        // This switch changes no intrinsic once a contact is offered, so there is nothing to raise.
        public event TermConnPropertyEventHandler TermConnPropertyChanged
        {
            add { }
            remove { }
        }

        public event TerminalPropertyEventHandler PropertyChanged;

        internal void RaiseTermConnState(TermConnStateEventArgs e)
        {
            TermConnStateChanged?.Invoke(e);
        }

        internal void RaiseConnState(ConnStateEventArgs e)
        {
            ConnStateChanged?.Invoke(e);
        }

        internal void RaiseProperty(TerminalPropertyEventArgs e)
        {
            PropertyChanged?.Invoke(e);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class SwitchContact : IContact
    {
        private readonly Switch server;
        internal readonly Dictionary<string, string> intrinsics;
        internal readonly List<Leg> legs = new List<Leg>();

        internal SwitchContact(Switch server, string id, Dictionary<string, string> intrinsics, string contactType, SwitchContact parent)
        {
            this.server = server;
            ID = id;
            this.intrinsics = intrinsics;
            ContactType = contactType;
            Parent = parent;
        }

        public string ID { get; }
        public string ContactType { get; }

        /// <summary>
        /// The contact a consult was made on; null for a customer contact.
        /// </summary>
        public SwitchContact Parent { get; }

        public bool IsConsult
        {
            get { return Parent != null; }
        }

        public bool Answered { get; internal set; }
        public bool Ended { get; internal set; }

        /// <summary>
        /// The route point a blind transfer queued the contact at.
        /// </summary>
        public string RoutePoint { get; internal set; }

        /// <summary>
        /// Every leg the contact has had, dropped ones included.
        /// </summary>
        public IReadOnlyList<Leg> Legs
        {
            get { return legs.ToList(); }
        }

        public IDictionary<string, string> Intrinsics
        {
            get { return new Dictionary<string, string>(intrinsics); }
        }

        public IConnection[] Connections
        {
            get { return server.LiveConnections(this); }
        }

        public IConnection Observe(ITerminal terminal, IAddress address)
        {
            return server.Observe(this, terminal, address);
        }

        public void BargeIn(ITerminal terminal, IAddress address)
        {
            server.BargeIn(this, terminal, address);
        }

        internal IEnumerable<Leg> LiveLegs()
        {
            return legs.Where(l => l.state != TerminalConnectionState.DROPPED);
        }

        public override string ToString()
        {
            return ID;
        }
    }

    /// <summary>
    /// One terminal's party on a contact: its terminal connection and its connection at once.
    /// </summary>
    public class Leg : ITerminalConnection, IConnection
    {
        private readonly Switch server;
        internal readonly SwitchContact contact;
        internal readonly Terminal terminal;
        internal TerminalConnectionState state;

        internal Leg(Switch server, SwitchContact contact, Terminal terminal, IAddress address)
        {
            this.server = server;
            this.contact = contact;
            this.terminal = terminal;
            Address = address;
        }

        public string ContactID
        {
            get { return contact.ID; }
        }

        public IContact Contact
        {
            get { return contact; }
        }

        public IConnection Connection
        {
            get { return this; }
        }

        public ITerminal Terminal
        {
            get { return terminal; }
        }

        public IAddress Address { get; }

        public TerminalConnectionState CurrentState
        {
            get { return state; }
        }

        public void Answer()
        {
            server.Answer(this);
        }

        public void Refuse()
        {
            server.Refuse(this);
        }

        public void Unhold()
        {
            server.Unhold(this);
        }

        public IContact Consult(string agentUserId)
        {
            return server.Consult(this, agentUserId);
        }

        public void CompleteTransfer()
        {
            server.CompleteTransfer(this);
        }

        public void CompleteConference()
        {
            server.CompleteConference(this);
        }

        public void Disconnect()
        {
            server.Disconnect(this);
        }

        public void BlindTransfer(string routePoint)
        {
            server.BlindTransfer(this, routePoint);
        }
    }
}

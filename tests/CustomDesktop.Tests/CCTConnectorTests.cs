/*
 * Tests CCTConnector against an in-memory switch. Each test builds a CctSite with its own server
 * name, so a connector finds only that site's switch. It logs one or more CctDesk connectors in,
 * drives the switch or the connectors, and then checks three things: the ordered event strings
 * each desk recorded, the static Globals and CCTConnector members, and the switch's own legs and
 * contacts. The connectors read and write static state, so the tests sit in one xUnit collection,
 * which runs them one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Nortel.CCT;
using Xunit;
using static CustomDesktop.CDEntities;
using static CustomDesktop.ResultCode;

namespace CustomDesktop.Tests
{
    /// <summary>
    /// A telephony switch with agents Ann and Ben on their own accounts and terminals, supervisor
    /// Sue over both, and a route point. Each site has its own server name and agent IDs.
    /// </summary>
    internal sealed class CctSite : IDisposable
    {
        /// <summary>
        /// Shared by every site. Interlocked.Increment gives each constructor a distinct n even
        /// when sites are built on parallel threads.
        /// </summary>
        private static int count;
        public readonly Switch Server;
        public readonly Agent Ann, Ben, Sue;
        public readonly Terminal AnnTerminal, BenTerminal, SueTerminal;
        private readonly string name;

        public CctSite()
        {
            // IDs are spaced ten apart per site. For n = 1, id is 5010, giving Ann 5011, Ben 5012,
            // Sue 5019 and terminal addresses A5010, B5010 and S5010. For n = 2, id is 5020.
            int n = Interlocked.Increment(ref count);
            long id = 5000 + n * 10;
            // The counter alone repeats from run to run; the Guid keeps the name unique, so
            // Details points a connector at this switch and no other.
            name = $"cct{n}.{Guid.NewGuid():N}";
            Server = new Switch(name, 8087);
            Ann = Server.AddAgent((id + 1).ToString(), "Ann", "Archer", UserType.Agent);
            Ben = Server.AddAgent((id + 2).ToString(), "Ben", "Baker", UserType.Agent);
            Sue = Server.AddAgent((id + 9).ToString(), "Sue", "Stone", UserType.Supervisor);
            AnnTerminal = Server.AddTerminal("WC-Ann", "A" + id, Switch.WebCommunications);
            BenTerminal = Server.AddTerminal("WC-Ben", "B" + id, Switch.WebCommunications);
            SueTerminal = Server.AddTerminal("WC-Sue", "S" + id, Switch.WebCommunications);
            // Each account ties a domain, user name and password to a terminal and the agents on
            // it. The passwords follow the "pw-" + user rule that Details relies on.
            Server.AddAccount("CC", "ann", "pw-ann", AnnTerminal, Ann);
            Server.AddAccount("CC", "ben", "pw-ben", BenTerminal, Ben);
            Server.AddAccount("CC", "sue", "pw-sue", SueTerminal, Sue);
            Server.Supervise(Sue, Ann, Ben);
            Server.AddRoutePoint("RP-Sales");
        }

        /// <summary>
        /// Returns a new object on each call, so a test can change its fields without touching
        /// later logins. The password is built as "pw-" + user, so it matches any account added
        /// with that pattern, including the kim and pair accounts.
        /// </summary>
        public LoginDetails Details(string user)
        {
            return new LoginDetails { server = name, port = "8087", user = user, password = "pw-" + user, domain = "CC" };
        }

        /// <summary>
        /// Asserts success, then clears the events the login raised (connection, login and ready,
        /// as the first test shows). Later assertions then see only what the test itself caused.
        /// </summary>
        public CctDesk LogIn(string user)
        {
            CctDesk desk = new CctDesk();
            Assert.Equal(ResultCodeType.CCT_SUCCESS, desk.Connector.Connect(Details(user)).ResultType);
            desk.Events.Clear();
            return desk;
        }

        /// <summary>
        /// A chat offered to Ann and answered at her desk.
        /// </summary>
        public SwitchContact AnsweredChat(CctDesk ann)
        {
            // Switch contact IDs are strings and connector IDs are longs, so the ID is parsed to
            // look the contact up. The events are cleared afterwards so tests start from a chat
            // that is already answered.
            SwitchContact chat = Server.Offer(Ann, "WebChat", new Dictionary<string, string> { { "Customer", "Joe" } });
            ann.Connector.AcceptContact(ann.Connector.GetContact(long.Parse(chat.ID)));
            ann.Events.Clear();
            return chat;
        }

        /// <summary>
        /// Stopping the switch ends the sessions of any desk still logged in. The server-drop test
        /// shows this raises DISCONNECTED_OTHER on them.
        /// </summary>
        public void Dispose()
        {
            Server.Stop();
        }
    }

    /// <summary>
    /// One desktop's connector with every event it raises written down in order.
    /// </summary>
    internal sealed class CctDesk
    {
        /// <summary>
        /// Each desk has its own connector, but agent details land in the static Globals, so the
        /// most recent login decides what Globals holds.
        /// </summary>
        public readonly CCTConnector Connector = new CCTConnector();
        public readonly List<string> Events = new List<string>();
        /// <summary>
        /// Keeps only the latest contact per event name. A second ConsultCreated replaces the
        /// first, which is why the withdrawn-consult test reads the first ID before starting
        /// another consult.
        /// </summary>
        public readonly Dictionary<string, Contact> Last = new Dictionary<string, Contact>();

        public CctDesk()
        {
            Connector.ContactReceived += c => Add("ContactReceived", c);
            Connector.ConsultCreated += c => Add("ConsultCreated", c);
            Connector.ConsultContactReceived += c => Add("ConsultContactReceived", c);
            Connector.ConferenceComplete += c => Add("ConferenceComplete", c);
            Connector.TransferComplete += c => Add("TransferComplete", c);
            Connector.ConsultRejected += c => Add("ConsultRejected", c);
            Connector.ConsultAccepted += c => Add("ConsultAccepted", c);
            // These handlers receive an ID or a state rather than a Contact, so they write only to
            // Events and leave Last unchanged.
            Connector.ContactDropped += id => Events.Add("ContactDropped:" + id);
            Connector.ReadyStateChanged += s => Events.Add("Ready:" + s.ReadyState + "/" + s.IsReady);
            Connector.LoginStateChanged += s => Events.Add("Login:" + s.IsLoggedIn);
            Connector.ConnectionStateChanged += s => Events.Add("Connection:" + s);
        }

        private void Add(string name, Contact contact)
        {
            Events.Add(name + ":" + contact.ID);
            Last[name] = contact;
        }
    }

    /// <summary>
    /// All classes in the "CCT" collection run one at a time, which keeps the static Globals and
    /// connectionToActiveDropped from being shared between concurrent tests.
    /// </summary>
    [Collection("CCT")]
    public class CCTConnectorTests
    {
        [Fact]
        public void LoginSetsGlobalsAndRaisesStatesThenDisconnectLogsOut()
        {
            using (CctSite site = new CctSite())
            {
                CctDesk ann = new CctDesk();
                ResultCode result = ann.Connector.Connect(site.Details("ann"));

                Assert.Equal(ResultCodeType.CCT_SUCCESS, result.ResultType);
                // Connect raises exactly three events in this order, and a fresh login starts not
                // ready.
                Assert.Equal(new[] { "Connection:CONNECTED", "Login:True", "Ready:NotReady/False" }, ann.Events);
                Assert.Equal(long.Parse(site.Ann.UserID), Globals.agentID);
                Assert.Equal(UserType.Agent, Globals.usertype);
                Assert.Equal("Ann", Globals.agentFirstName);
                Assert.Equal("Archer", Globals.agentLastName);
                // The agent string has a leading space, then the first and last names, then the
                // user ID in parentheses.
                Assert.Equal($" Ann Archer ({site.Ann.UserID})", ann.Connector.GetAgentString());
                Assert.True(site.Ann.IsLoggedIn);
                Assert.Same(site.AnnTerminal, site.Ann.Terminals[0]);
                Assert.Same(site.AnnTerminal, CCTConnector.GetCCTSession().Terminals[0]);
                Assert.Same(site.AnnTerminal.Address, CCTConnector.GetCCTAddress());
                Assert.True(ann.Connector.IsConnected());

                ann.Events.Clear();
                ann.Connector.Disconnect();
                // Disconnect raises only the application-disconnect state; no Login:False follows,
                // even though the switch now shows Ann logged out.
                Assert.Equal(new[] { "Connection:DISCONNECTED_BY_APPLICATION" }, ann.Events);
                Assert.False(site.Ann.IsLoggedIn);
                Assert.False(ann.Connector.IsConnected());
            }
        }

        [Theory]
        [InlineData("unknown server", ResultCodeType.CCT_NOT_REACHABLE)]
        [InlineData("wrong password", ResultCodeType.CCT_CREDENTIALS_ERROR)]
        [InlineData("no agent", ResultCodeType.CCT_NO_AGENT_FOUND)]
        [InlineData("agent busy elsewhere", ResultCodeType.CCT_AGENT_ALREADY_LOGGED_IN)]
        [InlineData("port not a number", ResultCodeType.CCT_EXCEPTION)]
        [InlineData("current windows user", ResultCodeType.CCT_SUCCESS)]
        public void ConnectResults(string situation, ResultCodeType expected)
        {
            using (CctSite site = new CctSite())
            {
                LoginDetails details = site.Details("ann");
                // Three situations use this extra terminal: the agentless kim account, Ann's
                // earlier login, and the account keyed on the operating system's domain and user
                // name.
                Terminal elsewhere = site.Server.AddTerminal("WC-Else", "E1", Switch.WebCommunications);
                switch (situation)
                {
                    case "unknown server": details.server = "nowhere"; break;
                    case "wrong password": details.password = "guess"; break;
                    case "no agent":
                        site.Server.AddAccount("CC", "kim", "pw-kim", elsewhere);
                        details = site.Details("kim");
                        break;
                    case "agent busy elsewhere": site.Ann.Login(elsewhere); break;
                    case "port not a number": details.port = "eighty"; break;
                    case "current windows user":
                        // The user, password and domain in the details are blanked. Success with
                        // Ben's ID therefore shows the login was found through the operating
                        // system's signed-in user and not through the details.
                        site.Server.AddAccount(Environment.UserDomainName, Environment.UserName, "unused", elsewhere, site.Ben);
                        details.useCurrentUser = true;
                        details.user = details.password = details.domain = string.Empty;
                        break;
                }
                CctDesk desk = new CctDesk();

                ResultCode result = desk.Connector.Connect(details);

                Assert.Equal(expected, result.ResultType);
                if (expected == ResultCodeType.CCT_SUCCESS)
                {
                    Assert.Equal(long.Parse(site.Ben.UserID), Globals.agentID);
                    return;
                }
                // Every failed connect raises no events at all.
                Assert.Empty(desk.Events);
                // After a refused login, Ann's session on the other terminal is left alone.
                // Calling Disconnect on the desk that failed does not log her out there.
                if (situation == "agent busy elsewhere")
                {
                    Assert.Same(elsewhere, site.Ann.Terminals[0]);
                    desk.Connector.Disconnect();
                    Assert.True(site.Ann.IsLoggedIn);
                }
            }
        }

        [Fact]
        public void TwoAgentsOnOneUserWaitForSetAgent()
        {
            using (CctSite site = new CctSite())
            {
                Terminal shared = site.Server.AddTerminal("WC-Pair", "P1", Switch.WebCommunications);
                // One account with two agents on a shared terminal.
                site.Server.AddAccount("CC", "pair", "pw-pair", shared, site.Ann, site.Ben);
                CctDesk desk = new CctDesk();

                ResultCode first = desk.Connector.Connect(site.Details("pair"));

                // Connect stops at this result, raises nothing and logs no agent in. It exposes
                // the candidates in the order the account listed them.
                Assert.Equal(ResultCodeType.CCT_MULTIPLE_AGENTS_REGISTERED, first.ResultType);
                Assert.Equal(new IAgent[] { site.Ann, site.Ben }, desk.Connector.GetReceivedAgents());
                Assert.Empty(desk.Events);
                Assert.False(site.Ben.IsLoggedIn);

                // SetAgent finishes the login for the chosen agent, and that login then raises the
                // CONNECTED event first.
                ResultCode chosen = desk.Connector.SetAgent(site.Ben);

                Assert.Equal(ResultCodeType.CCT_SUCCESS, chosen.ResultType);
                Assert.Equal(long.Parse(site.Ben.UserID), Globals.agentID);
                Assert.Same(shared, site.Ben.Terminals[0]);
                Assert.True(site.Ben.IsLoggedIn);
                Assert.Equal("Connection:CONNECTED", desk.Events[0]);
            }
        }

        [Fact]
        public void ReadyAndLoginChangesAreReported()
        {
            using (CctSite site = new CctSite())
            {
                CctDesk ann = site.LogIn("ann");

                // Each toggle flips the switch's ready state and raises one Ready event. A logout
                // done on the switch side raises Login:False.
                ann.Connector.ToggleReady();
                Assert.True(ann.Connector.GetAgentIsReadyState());
                Assert.Equal(AgentReadyState.Ready, site.Ann.ReadyState);
                ann.Connector.ToggleReady();
                Assert.False(ann.Connector.GetAgentIsReadyState());
                site.Ann.Logout();

                Assert.Equal(new[] { "Ready:Ready/True", "Ready:NotReady/False", "Login:False" }, ann.Events);
            }
        }

        [Fact]
        public void ServerDropRaisesDisconnectedOther()
        {
            using (CctSite site = new CctSite())
            {
                CctDesk ann = site.LogIn("ann");
                // The flag is static and an earlier test may have left it true. Clearing it first
                // makes the assertion after Stop meaningful.
                CCTConnector.connectionToActiveDropped = false;

                site.Server.Stop();

                Assert.Equal(new[] { "Connection:DISCONNECTED_OTHER" }, ann.Events);
                Assert.True(CCTConnector.connectionToActiveDropped);
                Assert.False(ann.Connector.IsConnected());
            }
        }

        [Fact]
        public void ChatOfferedAcceptedThenDropped()
        {
            using (CctSite site = new CctSite())
            {
                CctDesk ann = site.LogIn("ann");

                SwitchContact chat = site.Server.Offer(site.Ann, "WebChat", new Dictionary<string, string> { { "Customer", "Joe" } });

                // An offered contact raises ContactReceived with the switch's contact ID.
                Assert.Equal(new[] { "ContactReceived:" + chat.ID }, ann.Events);
                Contact contact = ann.Last["ContactReceived"];
                // Intrinsics hold the offered data plus CONTACTSUBTYPE set to the contact type.
                Assert.Equal("Joe", contact.Intrinsics["Customer"]);
                Assert.Equal("WebChat", contact.Intrinsics["CONTACTSUBTYPE"]);
                Assert.False(contact.IsConsultContact());
                // GetContact returns the same Contact instance that the event carried.
                Assert.Same(contact, ann.Connector.GetContact(contact.ID));

                ann.Connector.AcceptContact(contact);
                Assert.Equal(TerminalConnectionState.Active, chat.Legs[0].CurrentState);

                site.Server.Drop(chat);
                Assert.Equal("ContactDropped:" + chat.ID, ann.Events.Last());
                Assert.True(chat.Ended);
            }
        }

        [Fact]
        public void RefusedContactLeavesQuietlyAndWaitsOnTheServer()
        {
            using (CctSite site = new CctSite())
            {
                CctDesk ann = site.LogIn("ann");
                SwitchContact chat = site.Server.Offer(site.Ann, "WebChat");
                Contact contact = ann.Last["ContactReceived"];

                ann.Connector.RejectContact(contact);

                // Rejecting drops only Ann's leg; the contact stays open on the switch. The
                // connector forgets the contact and raises no ContactDropped.
                Assert.Equal(TerminalConnectionState.DROPPED, chat.Legs[0].CurrentState);
                Assert.False(chat.Ended);
                Assert.Null(ann.Connector.GetContact(contact.ID));
                Assert.Equal(new[] { "ContactReceived:" + chat.ID }, ann.Events);
            }
        }

        [Fact]
        public void ConsultIsCreatedOnOneDeskAndOfferedOnTheOther()
        {
            using (CctSite site = new CctSite())
            {
                CctDesk ben = site.LogIn("ben");
                CctDesk ann = site.LogIn("ann");
                SwitchContact chat = site.AnsweredChat(ann);
                long parent = long.Parse(chat.ID);

                // Takes the parent contact's ID and the target agent's user ID.
                ann.Connector.InitiateConference(parent, long.Parse(site.Ben.UserID));

                Contact created = ann.Last["ConsultCreated"];
                Contact offered = ben.Last["ConsultContactReceived"];
                // The initiating desk sees ConsultCreated and the target desk sees
                // ConsultContactReceived, both carrying the same consult ID. The consult also
                // carries the parent ID and the parent's intrinsics.
                Assert.Equal(new[] { "ConsultCreated:" + created.ID }, ann.Events);
                Assert.Equal(new[] { "ConsultContactReceived:" + created.ID }, ben.Events);
                Assert.True(offered.IsConsultContact());
                Assert.Equal(parent, offered.ParentID);
                Assert.Equal(parent, created.ParentID);
                Assert.Equal("Joe", offered.Intrinsics["Customer"]);
                // Starting a consult leaves the parent chat's first leg held.
                Assert.Equal(TerminalConnectionState.Held, chat.Legs[0].CurrentState);
            }
        }

        [Fact]
        public void ConsultAcceptedThenCompletedAsTransfer()
        {
            using (CctSite site = new CctSite())
            {
                CctDesk ben = site.LogIn("ben");
                CctDesk ann = site.LogIn("ann");
                SwitchContact chat = site.AnsweredChat(ann);
                ann.Connector.InitiateConference(long.Parse(chat.ID), long.Parse(site.Ben.UserID));
                Contact consult = ann.Last["ConsultCreated"];

                ben.Connector.AcceptContact(ben.Last["ConsultContactReceived"]);
                // The target accepting the consult raises ConsultAccepted on the initiator.
                Assert.Equal("ConsultAccepted:" + consult.ID, ann.Events.Last());
                // The receiver joins the parent's room: the parent's ID finds the consult there.
                Assert.Equal(consult.ID, ben.Connector.GetContact(long.Parse(chat.ID)).ID);
                // A supervisor who observed and barged in does not make the transfer a conference.
                chat.Observe(site.SueTerminal, site.SueTerminal.Address);
                chat.BargeIn(site.SueTerminal, site.SueTerminal.Address);

                ann.Connector.CompleteTransfer(consult);

                // On the receiver the transfer is reported under the parent chat's ID, not the
                // consult's. No ContactDropped is raised there, and the parent stays known.
                Assert.Equal("TransferComplete:" + chat.ID, ben.Events.Last());
                Assert.Equal(new[] { "ConsultCreated:" + consult.ID, "ConsultAccepted:" + consult.ID }, ann.Events);
                Assert.DoesNotContain(ben.Events, e => e.StartsWith("ContactDropped"));
                Assert.NotNull(ben.Connector.GetContact(long.Parse(chat.ID)));
                // Ann's leg is gone, leaving Sue's barged-in connection and Ben's, in that order,
                // and the consult contact has ended on the switch.
                Assert.Equal(new[] { site.SueTerminal.Address, site.BenTerminal.Address }, chat.Connections.Select(c => c.Address));
                Assert.True(site.Server.Contacts.Single(c => c.ID == consult.ID.ToString()).Ended);
            }
        }

        [Fact]
        public void ConsultWithdrawnThenAnotherTransferredThenTransferredBack()
        {
            using (CctSite site = new CctSite())
            {
                CctDesk ben = site.LogIn("ben");
                CctDesk ann = site.LogIn("ann");
                SwitchContact chat = site.AnsweredChat(ann);
                long parent = long.Parse(chat.ID);
                // Ann withdraws her first consult before Ben answers, as closing her consult tab does.
                ann.Connector.InitiateConference(parent, long.Parse(site.Ben.UserID));
                long withdrawn = ann.Last["ConsultCreated"].ID;
                // Disconnecting the unanswered consult makes Ben's desk raise ContactDropped for
                // it. Ann then makes the parent active again before starting the next consult.
                ann.Connector.DisconnectConnection(withdrawn);
                ann.Connector.SetActiveContact(parent);
                ann.Connector.InitiateConference(parent, long.Parse(site.Ben.UserID));
                Contact consult = ann.Last["ConsultCreated"];
                ben.Connector.AcceptContact(ben.Last["ConsultContactReceived"]);
                Assert.Equal(consult.ID, ben.Connector.GetContact(parent).ID);

                ann.Connector.CompleteTransfer(consult);

                // Ben's full record: the withdrawn consult offered and dropped, then the new
                // consult offered and transferred under the parent's ID.
                Assert.Equal(new[] { "ConsultContactReceived:" + withdrawn, "ContactDropped:" + withdrawn,
                    "ConsultContactReceived:" + consult.ID, "TransferComplete:" + parent }, ben.Events);

                // Ben consults Ann back on the chat she once had and hands it to her.
                ann.Events.Clear();
                // The parent ID still works from Ben's desk after the transfer. A consult back to
                // Ann follows the same path in reverse.
                ben.Connector.InitiateConference(parent, long.Parse(site.Ann.UserID));
                Contact back = ben.Last["ConsultCreated"];
                ann.Connector.AcceptContact(ann.Last["ConsultContactReceived"]);
                Assert.Equal(back.ID, ann.Connector.GetContact(parent).ID);

                ben.Connector.CompleteTransfer(back);

                Assert.Equal(new[] { "ConsultContactReceived:" + back.ID, "TransferComplete:" + parent }, ann.Events);
                // After the transfer back, only Ann's terminal remains on the chat.
                Assert.Equal(new[] { site.AnnTerminal.Address }, chat.Connections.Select(c => c.Address));
            }
        }

        [Fact]
        public void ConsultRefusedThenParentTakenOffHold()
        {
            using (CctSite site = new CctSite())
            {
                CctDesk ben = site.LogIn("ben");
                CctDesk ann = site.LogIn("ann");
                SwitchContact chat = site.AnsweredChat(ann);
                ann.Connector.InitiateConference(long.Parse(chat.ID), long.Parse(site.Ben.UserID));
                Contact consult = ann.Last["ConsultCreated"];

                ben.Connector.RejectContact(ben.Last["ConsultContactReceived"]);

                // The refusal reaches the initiator as ConsultRejected and ends the consult on the
                // switch.
                Assert.Equal(new[] { "ConsultCreated:" + consult.ID, "ConsultRejected:" + consult.ID }, ann.Events);
                Assert.True(site.Server.Contacts.Single(c => c.ID == consult.ID.ToString()).Ended);
                // The parent stays held after the refusal until SetActiveContact makes it active
                // again.
                Assert.Equal(TerminalConnectionState.Held, chat.Legs[0].CurrentState);

                ann.Connector.SetActiveContact(long.Parse(chat.ID));
                Assert.Equal(TerminalConnectionState.Active, chat.Legs[0].CurrentState);
            }
        }

        [Fact]
        public void ConferenceCompletedThenOneAgentLeaves()
        {
            using (CctSite site = new CctSite())
            {
                CctDesk ben = site.LogIn("ben");
                CctDesk ann = site.LogIn("ann");
                SwitchContact chat = site.AnsweredChat(ann);
                long parent = long.Parse(chat.ID);
                ann.Connector.InitiateConference(parent, long.Parse(site.Ben.UserID));
                ben.Connector.AcceptContact(ben.Last["ConsultContactReceived"]);

                ann.Connector.CompleteConference(ann.Last["ConsultCreated"]);

                // The receiver sees ConferenceComplete under the parent ID, and both agents end up
                // with active connections on the chat.
                Assert.Equal("ConferenceComplete:" + chat.ID, ben.Events.Last());
                Assert.Equal(2, chat.Connections.Length);
                Assert.All(chat.Connections, c => Assert.Equal(TerminalConnectionState.Active, c.CurrentState));

                // One agent leaving a conference removes only that agent's connection. The chat
                // stays open, and neither desk raises ContactDropped.
                ben.Connector.DisconnectConnection(parent);

                Assert.Equal(new[] { site.AnnTerminal.Address }, chat.Connections.Select(c => c.Address));
                Assert.False(chat.Ended);
                Assert.DoesNotContain(ben.Events.Concat(ann.Events), e => e.StartsWith("ContactDropped"));
            }
        }

        [Theory]
        [InlineData("RP-Sales", ResultCodeType.CCT_SUCCESS)]
        [InlineData("RP-Nowhere", ResultCodeType.CCT_EXCEPTION)]
        public void BlindTransferToRoutePoint(string routePoint, ResultCodeType expected)
        {
            using (CctSite site = new CctSite())
            {
                CctDesk ann = site.LogIn("ann");
                SwitchContact chat = site.AnsweredChat(ann);

                // The route point is taken from the skillset. A name the switch does not hold, as
                // in the second case, gives CCT_EXCEPTION.
                ResultCode result = ann.Connector.BlindTransfer(long.Parse(chat.ID), new CDContactCentreSkillset { name = "Sales", routepoint = routePoint });

                Assert.Equal(expected, result.ResultType);
                bool moved = expected == ResultCodeType.CCT_SUCCESS;
                // On success the chat moves to the route point, Ann's leg is dropped and the
                // message is empty. On failure the chat stays unrouted, her leg stays active and
                // the message is not empty. Neither case raises an event on the desk.
                Assert.Equal(moved ? routePoint : null, chat.RoutePoint);
                Assert.Equal(moved ? TerminalConnectionState.DROPPED : TerminalConnectionState.Active, chat.Legs[0].CurrentState);
                Assert.Equal(moved, result.Message.Length == 0);
                Assert.Empty(ann.Events);
            }
        }
    }
}

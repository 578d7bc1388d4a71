/*
 * Checks what a supervisor sees after logging in through CCTConnector. The tests check the
 * per-agent entries in CCTEntities.listOfMyAgents, the supervisor tab update event, and the chat
 * intrinsics flags. They also follow an observe connection through barge-in to disconnect. Each
 * test builds its own CctSite and disposes it at the end. The desks log in one at a time: the
 * agents' state at the moment the supervisor logs in decides what the initial view must already
 * hold. The class belongs to the "CCT" collection, so it never runs alongside the other tests that
 * share the static CCT state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EncoderDecoder.Notifications;
using Nortel.CCT;
using Xunit;

namespace CustomDesktop.Tests
{
    /// <summary>
    /// A supervisor's login through CCTConnector: the supervised agents' view in CCTEntities, and
    /// observing and barging into a supervised chat.
    /// </summary>
    [Collection("CCT")]
    public class CCTSupervisorTests
    {
        [Fact]
        public void SupervisorViewFollowsAgentsChatsAndIntrinsics()
        {
            int updates = 0;
            // The handler only counts raises; it is removed in the finally block, because the
            // event is static and would otherwise keep counting in later tests.
            CCTEntities.pushSupervisorTabUpdate counter = agents => updates++;
            CCTEntities.SupervisorTabUpdateEvent += counter;
            try
            {
                using (CctSite site = new CctSite())
                {
                    // Ann logs in and answers a chat before the supervisor logs in, so the
                    // supervisor's first scan must already report an active chat.
                    CctDesk ann = site.LogIn("ann");
                    SwitchContact running = site.AnsweredChat(ann);
                    long runningId = long.Parse(running.ID);

                    site.LogIn("sue");

                    Assert.Equal(UserType.Supervisor, Globals.usertype);
                    Assert.True(updates > 0);
                    // Entries are keyed by the agent's UserID; Ben has an entry even though he has
                    // not logged in yet.
                    SupervisedAgentNew annView = CCTEntities.listOfMyAgents[site.Ann.UserID];
                    SupervisedAgentNew benView = CCTEntities.listOfMyAgents[site.Ben.UserID];
                    Assert.True(annView.loggedIn);
                    Assert.False(benView.loggedIn);
                    Assert.Equal(new[] { runningId }, annView.agentChats.Keys);
                    Assert.Equal(TerminalConnectionState.Active, annView.agentChats[runningId].status);

                    // The counter is reset so that the next assertion counts only the updates
                    // caused by the offer, the ready toggle and Ben's login, at least one each.
                    updates = 0;
                    SwitchContact fresh = site.Server.Offer(site.Ann, "WebChat");
                    long freshId = long.Parse(fresh.ID);
                    // The later assertion expects Ready, so this toggle moves Ann out of the state
                    // she logged in with.
                    ann.Connector.ToggleReady();
                    site.LogIn("ben");

                    Assert.True(updates >= 3);
                    Assert.Equal(TerminalConnectionState.Ringing, annView.agentChats[freshId].status);
                    Assert.Equal(AgentReadyState.Ready, CCTEntities.listOfMyAgents[site.Ann.UserID].readyState);
                    Assert.True(CCTEntities.listOfMyAgents[site.Ben.UserID].loggedIn);

                    // With a conversation-length threshold of 300, a length of exactly 300 reaches
                    // it, while 2 agent messages stay under the limit of 10, giving Red and Black
                    // below.
                    ChatIntrinsics.UpdateThresholdValues(new AgentDataNotification.Thresholds
                    {
                        conversationLength_inSeconds = 300,
                        lastMessageIn_inSeconds = 60,
                        lastMessageOut_inSeconds = 60,
                        numberOfAgentMessages = 10,
                        numberOfUnansweredCustomerMessages = 3
                    });
                    new CCTEntities().UpdateChatIntrinsics(site.Ann.UserID, freshId, new AgentDataNotification.Conversation
                    {
                        guid = freshId,
                        conversationLength_inSeconds = 300,
                        numberOfAgentMessages = 2
                    });
                    // The intrinsics are set while the chat is still ringing; the asserts below
                    // show they survive the accept.
                    ann.Connector.AcceptContact(ann.Connector.GetContact(freshId));

                    // The chat is read again from the dictionary after the accept, so the status
                    // checked is the one the view holds now.
                    ChatNew chat = CCTEntities.listOfMyAgents[site.Ann.UserID].agentChats[freshId];
                    Assert.Equal(TerminalConnectionState.Active, chat.status);
                    Assert.Equal("Red", chat.IntrinsicsFlag);
                    Assert.Equal("Red", chat.intrin_clis_colour);
                    Assert.Equal("Black", chat.intrin_noam_colour);

                    // Disconnecting on the agent's desk must remove the chat from the supervisor's
                    // view of that agent.
                    ann.Connector.DisconnectConnection(runningId);
                    Assert.False(annView.agentChats.ContainsKey(runningId));
                }
            }
            finally
            {
                CCTEntities.SupervisorTabUpdateEvent -= counter;
            }
        }

        [Fact]
        public async Task SupervisorWhoseIdTheScanDoesNotMatchStillLogsIn()
        {
            // A subscriber that ignores the updates is attached for the duration of this login.
            CCTEntities.pushSupervisorTabUpdate sidebar = agents => { };
            CCTEntities.SupervisorTabUpdateEvent += sidebar;
            using (CctSite site = new CctSite())
            {
                // A user ID with a leading zero reads back as a number without it, so the initial
                // scan finds no supervisor of that ID.
                Agent zoe = site.Server.AddAgent("0" + (long.Parse(site.Ben.UserID) + 1), "Zoe", "Zane", UserType.Supervisor);
                // The account gets its own Web Communications terminal whose address is "Z"
                // followed by the padded ID.
                site.Server.AddAccount("CC", "zoe", "pw-zoe", site.Server.AddTerminal("WC-Zoe", "Z" + zoe.UserID, Switch.WebCommunications), zoe);
                site.Server.Supervise(zoe, site.Ann);

                // The connect runs on a worker thread so that a login that never returns fails the
                // test after 10 seconds instead of hanging it.
                Task<ResultCode> login = Task.Run(() => new CCTConnector().Connect(site.Details("zoe")));

                // WhenAny returns the login task only if it finished before the delay did.
                Assert.Same(login, await Task.WhenAny(login, Task.Delay(TimeSpan.FromSeconds(10))));
                Assert.Equal(ResultCode.ResultCodeType.CCT_SUCCESS, (await login).ResultType);
                // For example, if Ben's ID were 1002, Zoe's would be "01003", which reads back as
                // 1003; Ann must still appear in the supervised list.
                Assert.True(CCTEntities.listOfMyAgents.ContainsKey(site.Ann.UserID));
            }
            CCTEntities.SupervisorTabUpdateEvent -= sidebar;
        }

        [Fact]
        public void ObserveConnectionIsKeptBargedThenDropped()
        {
            using (CctSite site = new CctSite())
            {
                CctDesk ann = site.LogIn("ann");
                SwitchContact chat = site.AnsweredChat(ann);
                long id = long.Parse(chat.ID);
                CctDesk sue = site.LogIn("sue");
                // The contact observed is the one held in the supervisor's view of Ann, not the
                // switch-side contact.
                IContact observed = CCTEntities.listOfMyAgents[site.Ann.UserID].agentChats[id].chatContact;
                ITerminal terminal = CCTConnector.GetCCTSession().Terminals[0];

                // Observe joins the supervisor's terminal to the chat in the bridged state,
                // without taking part in it.
                IConnection connection = observed.Observe(terminal, CCTConnector.GetCCTAddress());
                // Keys are the contact ID as a string, which is how later lookups use
                // id.ToString().
                CCTConnector.observingChats.Add(observed.ID, connection);
                // Registering the contact on Sue's connector is what lets GetContact find it
                // below.
                sue.Connector.AddObserveContact(id, new Contact(observed));

                Assert.Equal(TerminalConnectionState.Bridged, connection.CurrentState);
                Assert.Equal(id, sue.Connector.GetContact(id).ID);

                // Barge-in reuses the address stored with the observe connection and turns the
                // same connection Active.
                observed.BargeIn(terminal, CCTConnector.observingChats[id.ToString()].Address);
                Assert.Equal(TerminalConnectionState.Active, connection.CurrentState);

                // The contact is removed first and the observe connection is disconnected
                // afterwards; together they drop the connection and clear its observingChats
                // entry.
                sue.Connector.RemoveContact(id);
                sue.Connector.DisconnectObserveConnection(id);

                Assert.Equal(TerminalConnectionState.DROPPED, connection.CurrentState);
                Assert.False(CCTConnector.observingChats.ContainsKey(id.ToString()));
                // After the drop, only Ann's terminal is left on the chat.
                Assert.Equal(new[] { site.AnnTerminal.Address }, chat.Connections.Select(c => c.Address));
                // Neither desk may have recorded any event during the whole sequence.
                Assert.Empty(sue.Events.Concat(ann.Events));
            }
        }

    }
}

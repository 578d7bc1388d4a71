/*
 * Exercises the Wsock WebSocket client against a local chat server. The tests cover the login
 * round trip, the decoding of server notifications into typed events, the wire form of outgoing
 * requests, drop detection and reconnect signalling, Unix time conversion, and intrinsics
 * thresholds. The constructor starts a server on a free loopback port and resets Wsock's static
 * flags. Capture subscribes a handler and queues its removal in cleanup. Dispose runs those
 * removals before it closes the socket and stops the server. Most tests first open and log in
 * through OpenAndLogIn. They then either have the server push a notification and wait for the
 * matching event, or send requests and read back what the server received. WaitUntil bounds every
 * wait.
 */
using CustomDesktop;
using EncoderDecoder;
using EncoderDecoder.Notifications;
using EncoderDecoder.Requests;
using MultimediaServer;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WebSocketSharp;
using Xunit;

namespace CustomDesktop.Tests
{
    /// <summary>
    /// Wsock, its messages and events against the WebSocket stand-in. The socket, the events,
    /// CCTConnector.connectionToActiveDropped and the ChatIntrinsics thresholds are static and
    /// shared with the CCT tests, so these run in their collection, one at a time.
    /// </summary>
    [Collection("CCT")]
    public class EncoderDecoderTests : IDisposable
    {
        private const string Agent = "5001";
        private const string Password = "secret";
        /// <summary>
        /// This is the longest time any WaitUntil poll waits before it reports failure.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        private readonly ChatServer server;
        private readonly Uri address;
        /// <summary>
        /// The cleanup actions run in order in Dispose.
        /// </summary>
        private readonly List<Action> cleanup = new List<Action>();

        public EncoderDecoderTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = new ChatServer(port);
            server.AddAgent(Agent, Password);
            server.Start();
            address = new Uri("ws://127.0.0.1:" + port + "/");
            // These flags are static and a previous test may have left them set, so each test
            // starts with them cleared.
            Wsock.loggedIn = false;
            Wsock.isReconnecting = false;
            CCTConnector.connectionToActiveDropped = false;
        }

        public void Dispose()
        {
            // The handlers are removed before the socket closes, so this test's lists do not
            // receive notifications raised during shutdown.
            foreach (Action action in cleanup)
            {
                action();
            }
            Wsock.CloseWebSocket(CloseStatusCode.Normal, "test end");
            server.Stop();
        }

        /// <summary>
        /// The condition is polled every 10 ms; the method returns false once Wait has passed, so
        /// the caller's Assert.True fails instead of the test hanging.
        /// </summary>
        private static bool WaitUntil(Func<bool> condition)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed > Wait)
                {
                    return false;
                }
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Subscribes to a WsockEvent for this test; the handler is removed at the end.
        /// </summary>
        private List<IBaseNotification> Capture(Action<EventHandler<NotificationEvent>> add, Action<EventHandler<NotificationEvent>> remove)
        {
            List<IBaseNotification> got = new List<IBaseNotification>();
            // The handler runs on the thread that raises the event, so it appends under a lock on
            // the list.
            EventHandler<NotificationEvent> handler = (s, e) => { lock (got) { got.Add(e.Notification); } };
            add(handler);
            cleanup.Add(() => remove(handler));
            return got;
        }

        private static AgentLoginRequest LoginRequest(string agentId, string password)
        {
            // as LoginControl.CreateMMLoginObject builds it
            var req = new AgentLoginRequest();
            // The line below sends apiVersion "1.0", as the login round-trip test asserts.
            req.apiVersion = BaseRequest.JSapiVersion.v1_0;
            req.body.agentId = agentId;
            req.body.password = password;
            req.body.clientType = BaseRequest.JSclientType.desktop;
            return req;
        }

        /// <summary>
        /// Opens the socket and logs the agent in, as LoginControl.LogIn does.
        /// </summary>
        private Wsock OpenAndLogIn()
        {
            // The capture is registered before the socket opens, so the login reply cannot arrive
            // unobserved.
            var logins = Capture(h => WsockEvent.AgentLoginNotification += h, h => WsockEvent.AgentLoginNotification -= h);
            Wsock w = new Wsock(address);
            Wsock.agentId = Agent;
            // The request is sent only once the static isOpen flag shows the connection is up.
            Assert.True(WaitUntil(() => Wsock.isOpen));
            Wsock.Send(LoginRequest(Agent, Password));
            Assert.True(WaitUntil(() => logins.Count == 1));
            Assert.True(((AgentLoginNotification)logins[0]).body.loginSuccess);
            return w;
        }

        /// <summary>
        /// The server pushes one notification of the given type to the agent. The method waits for
        /// the first captured notification and checks that it decoded to exactly T, so the list
        /// passed in must start empty.
        /// </summary>
        private T Receive<T>(List<IBaseNotification> got, string type, object body) where T : class, IBaseNotification
        {
            Assert.True(server.SendNotification(Agent, type, body));
            Assert.True(WaitUntil(() => { lock (got) { return got.Count > 0; } }));
            return Assert.IsType<T>(got[0]);
        }

        [Fact]
        public void LoginRoundTripRaisesLoginNotificationWithItsResult()
        {
            var logins = Capture(h => WsockEvent.AgentLoginNotification += h, h => WsockEvent.AgentLoginNotification -= h);

            new Wsock(address);
            Assert.True(WaitUntil(() => Wsock.isOpen));
            Wsock.Send(LoginRequest(Agent, Password));

            Assert.True(WaitUntil(() => logins.Count == 1));
            Assert.True(((AgentLoginNotification)logins[0]).body.loginSuccess);
            // Single() shows that the login request was the only message the server received from
            // this agent.
            JObject sent = server.Received(Agent).Single();
            Assert.Equal("AgentLoginRequest", (string)sent["type"]);
            Assert.Equal("1.0", (string)sent["apiVersion"]);
            Assert.Equal(Password, (string)sent["body"]["password"]);
            Assert.Equal("desktop", (string)sent["body"]["clientType"]);
            // A first login is sent with reconnect false.
            Assert.False((bool)sent["body"]["reconnect"]);
        }

        [Fact]
        public void JoinRoomNotificationIsDecodedWithTranscriptOfBothKinds()
        {
            OpenAndLogIn();
            var joins = Capture(h => WsockEvent.AgentJoinRoomNotification += h, h => WsockEvent.AgentJoinRoomNotification -= h);

            // The transcript lists the page push, with timestamp 2000, before the message, with
            // timestamp 1000; each entry must decode to its own subtype according to its "type".
            var n = Receive<AgentJoinRoomNotification>(joins, "AgentJoinRoomNotification", new
            {
                guid = 4000000001L,
                deviceType = "Mozilla/5.0 Firefox/115.0",
                customFields = new[] { new { title = "Account", value = "A-17" } },
                timerList = new { emailChatLogToCustomer = true },
                currentParticipantList = new { participants = new object[] { new { agentId = Agent }, new { agentId = "5002" } } },
                frequentlyUsedPhraseList = new[] { new { phrases = new[] { new { name = "hello", phraseText = "Hello, how can I help?" } } } },
                pagePushURLList = new[] { new { urls = new[] { new { description = "Prices", url = "http://example.test/prices" } } } },
                conversationTranscript = new
                {
                    messages = new object[]
                    {
                        new { type = "pagePush", timestamp = 2000L, sender = new { type = "agent" }, displayName = "Ann", url = "http://example.test/a" },
                        new { type = "message", timestamp = 1000L, sender = new { type = "customer" }, displayName = "Bob", message = "hi", messageType = "normal" },
                    }
                },
                resources = new { agentLabel = "Agent", customerLabel = "Customer" }
            });

            Assert.Equal(4000000001L, n.body.guid);
            Assert.Contains("Firefox", n.body.deviceType);
            Assert.Equal("A-17", n.body.customFields.Single(f => f.title == "Account").value);
            Assert.True(n.body.timerList.emailChatLogToCustomer);
            Assert.Equal(2, n.body.currentParticipantList.participants.Count);
            Assert.Equal("Hello, how can I help?", n.body.frequentlyUsedPhraseList[0].phrases[0].phraseText);
            Assert.Equal("http://example.test/prices", n.body.pagePushURLList[0].urls[0].url);
            Assert.Equal("Customer", n.body.resources.customerLabel);

            // as UcChatWindow.PopulateTranscriptToDate reads it
            var sorted = n.body.conversationTranscript.messages.OrderBy(o => o.timestamp).ToList();
            var message = Assert.IsType<AgentJoinRoomNotification.TranscriptMessage>(sorted[0]);
            // The sender type is compared upper-cased, as the chat window reads it.
            Assert.Equal("CUSTOMER", message.sender.type.ToUpper());
            Assert.Equal("Bob", message.displayName);
            Assert.Equal("hi", message.message);
            Assert.Equal("normal", message.messageType);
            var push = Assert.IsType<AgentJoinRoomNotification.TranscriptPagePush>(sorted[1]);
            Assert.Equal("agent", push.sender.type);
            Assert.Equal("http://example.test/a", push.url);
        }

        [Fact]
        public void GetDestinationsNotificationIsDecodedWithQueuesAndAgents()
        {
            OpenAndLogIn();
            var destinations = Capture(h => WsockEvent.GetDestinationsNotification += h, h => WsockEvent.GetDestinationsNotification -= h);

            var n = Receive<GetDestinationsNotification>(destinations, "GetDestinationsNotification", new
            {
                allowTransferToSkillset = true,
                queues = new[]
                {
                    new { queueId = 7L, queueCCMSId = 70L, queueName = "Sales", routepoint = "RP1",
                          agents = new[] { new { agentId = "5002", displayName = "Ann" }, new { agentId = "5003", displayName = "Cy" } } },
                    new { queueId = 8L, queueCCMSId = 80L, queueName = "Help", routepoint = "RP2", agents = new[] { new { agentId = "5004", displayName = "Di" } } },
                }
            });

            Assert.True(n.body.allowTransferToSkillset);
            // Queues keep the order in which the server sent them.
            Assert.Equal(new[] { "Sales", "Help" }, n.body.queues.Select(q => q.queueName));
            GetDestinationsNotification.Queue sales = n.body.queues[0];
            Assert.Equal(7L, sales.queueId);
            Assert.Equal(70L, sales.queueCCMSId);
            Assert.Equal("RP1", sales.routepoint);
            Assert.Equal(new[] { "5002", "5003" }, sales.agents.Select(a => a.agentId));
            Assert.Equal("Cy", sales.agents[1].displayName);
        }

        /// <summary>
        /// Each message type must raise only its own event out of the four message events.
        /// </summary>
        [Theory]
        [InlineData("normal", "NewMessageNotification")]
        [InlineData("whisper", "NewWhisperMessageNotification")]
        [InlineData("welcomeMessage", "NewWelcomeMessageNotification")]
        [InlineData("comfortMessage", "NewComfortMessageNotification")]
        public void NewMessageIsRaisedByItsMessageType(string messageType, string expectedEvent)
        {
            OpenAndLogIn();
            var raised = new List<string>();
            var events = new Dictionary<string, EventHandler<NotificationEvent>>();
            foreach (string name in new[] { "NewMessageNotification", "NewWhisperMessageNotification", "NewWelcomeMessageNotification", "NewComfortMessageNotification" })
            {
                // Each handler records the name of the event it is attached to; the foreach
                // variable is captured per iteration.
                events[name] = (s, e) => { lock (raised) { raised.Add(name); } };
            }
            WsockEvent.NewMessageNotification += events["NewMessageNotification"];
            WsockEvent.NewWhisperMessageNotification += events["NewWhisperMessageNotification"];
            WsockEvent.NewWelcomeMessageNotification += events["NewWelcomeMessageNotification"];
            WsockEvent.NewComfortMessageNotification += events["NewComfortMessageNotification"];
            // One cleanup action detaches all four handlers through the same delegates that were
            // attached.
            cleanup.Add(() =>
            {
                WsockEvent.NewMessageNotification -= events["NewMessageNotification"];
                WsockEvent.NewWhisperMessageNotification -= events["NewWhisperMessageNotification"];
                WsockEvent.NewWelcomeMessageNotification -= events["NewWelcomeMessageNotification"];
                WsockEvent.NewComfortMessageNotification -= events["NewComfortMessageNotification"];
            });
            var typing = Capture(h => WsockEvent.IsTypingNotification += h, h => WsockEvent.IsTypingNotification -= h);

            server.SendNotification(Agent, "NewMessageNotification", new
            {
                guid = 11L, messageType = messageType, message = "text", timestamp = 1700000000000L,
                displayName = "Bob", sender = new { type = "customer" }
            });
            // a later notification on the same socket marks that the first has been handled
            server.SendNotification(Agent, "IsTypingNotification", new { guid = 11L, messageType = "normal", sender = new { type = "customer" } });

            // The wait is on the typing event rather than on the raised list, so a message type
            // that raised nothing would still fail at the next assert instead of timing out.
            Assert.True(WaitUntil(() => typing.Count == 1));
            Assert.Equal(new[] { expectedEvent }, raised);
        }

        [Fact]
        public void RequestsReachTheServerInWireForm()
        {
            OpenAndLogIn();

            // as UcChatWindow.ClosedReasonSubmitClick sends it with no note and no codes
            var closed = new AgentSetClosedReasonRequest();
            closed.apiVersion = BaseRequest.JSapiVersion.JSAPIVERSION_1;
            closed.body.guid = 21L;
            closed.body.sendTranscript = true;
            // Only guid and sendTranscript are set here, and the wire body must hold exactly those
            // two fields.
            Wsock.Send(closed);
            var withReason = new AgentSetClosedReasonRequest();
            withReason.apiVersion = BaseRequest.JSapiVersion.JSAPIVERSION_1;
            withReason.body.guid = 21L;
            withReason.body.agentNote = "done";
            withReason.body.closedReasonCode = 3;
            // Here sendTranscript is still written, as false, while the note and the reason code
            // are added because they were set.
            Wsock.Send(withReason);
            // SideBar and UcChatTab name the agent destination differently
            foreach (var destination in new[] { BaseRequest.JSdestinationType.AGENT, BaseRequest.JSdestinationType.agent })
            {
                // Both enum spellings must produce "agent", so the two messages are identical in
                // full.
                Wsock.Send(new AgentOperationRequest
                {
                    apiVersion = BaseRequest.JSapiVersion.CDAPI_V1,
                    body = { guid = 22L, destinationType = destination, destinationId = "5002" }
                });
            }
            Wsock.Send(new NewMessageRequest
            {
                apiVersion = BaseRequest.JSapiVersion.JSAPIVERSION_1,
                body = { guid = 23L, message = "psst", messageType = BaseRequest.JSmessageType.JSMESSAGETYPE_WHISPER }
            });
            // The logout request has an empty body and a different apiVersion from the operation
            // requests.
            Wsock.Send(new AgentLogoutRequest { apiVersion = BaseRequest.JSapiVersion.Item_1_3 });

            // Seven messages: the login, plus two closed-reason requests, two operation requests,
            // one whisper and one logout sent in this test.
            Assert.True(WaitUntil(() => server.Received(Agent).Count == 7));
            List<JObject> got = server.Received(Agent);

            // Index 0 is the login, so the requests sent here start at index 1.
            Assert.Equal("AgentSetClosedReasonRequest", (string)got[1]["type"]);
            Assert.Equal(JObject.Parse("{\"guid\":21,\"sendTranscript\":true}"), got[1]["body"]);
            Assert.Equal(JObject.Parse("{\"guid\":21,\"sendTranscript\":false,\"agentNote\":\"done\",\"closedReasonCode\":3}"), got[2]["body"]);
            Assert.Equal("agent", (string)got[3]["body"]["destinationType"]);
            Assert.Equal(got[3], got[4]);
            Assert.Equal("whisper", (string)got[5]["body"]["messageType"]);
            Assert.Equal("AgentLogoutRequest", (string)got[6]["type"]);
            Assert.Equal(new JObject(), got[6]["body"]);
            Assert.NotEqual((string)got[3]["apiVersion"], (string)got[6]["apiVersion"]);
        }

        [Fact]
        public void EachDroppedSocketRaisesReconnectOnceAndTellsConnectionLost()
        {
            Wsock w = OpenAndLogIn();
            var reconnects = new List<bool>();
            // Each raise of Reconnect records the boolean it carries.
            WsockEvent.ReconnectHandler onReconnect = first => { lock (reconnects) { reconnects.Add(first); } };
            var states = new List<bool>();
            Wsock.mmConnectionState onState = state => { lock (states) { states.Add(state); } };
            WsockEvent.Reconnect += onReconnect;
            Wsock.MMConnectionStateChanged += onState;
            cleanup.Add(() => { WsockEvent.Reconnect -= onReconnect; Wsock.MMConnectionStateChanged -= onState; });
            // The timed status work is what notices the drop; without it, no Reconnect would be
            // expected.
            w.StartWebsocketStatusTimedWork();
            Assert.True(Wsock.CheckConnectionAlive());

            // DropAgent closes the agent's socket on the server side.
            Assert.True(server.DropAgent(Agent));

            Assert.True(WaitUntil(() => reconnects.Count == 1));
            Assert.True(reconnects[0]);
            Assert.True(Wsock.isReconnecting);
            Assert.False(Wsock.isOpen);
            Assert.False(Wsock.CheckConnectionAlive());
            // The drop is reported as a single connection-state change to false.
            Assert.Equal(new[] { false }, states);
            Assert.True(CCTConnector.connectionToActiveDropped);
            // After a further 1.5 seconds, the same drop still counts as one Reconnect.
            Thread.Sleep(1500);
            Assert.Single(reconnects);

            // The reconnection on a new socket, as LoginControl makes it, then a second drop.
            w = OpenAndLogIn();
            // isReconnecting stays set from the first drop and is cleared by hand before the
            // status work restarts, so that the second drop raises Reconnect again.
            Wsock.isReconnecting = false;
            w.StartWebsocketStatusTimedWork();
            Assert.True(server.DropAgent(Agent));

            Assert.True(WaitUntil(() => reconnects.Count == 2));
            // The second drop adds one more false connection state.
            Assert.Equal(new[] { false, false }, states);
        }

        [Fact]
        public void ClosingTheSocketOnPurposeIsNoDrop()
        {
            OpenAndLogIn();
            var states = new List<bool>();
            Wsock.mmConnectionState onState = state => { lock (states) { states.Add(state); } };
            Wsock.MMConnectionStateChanged += onState;
            cleanup.Add(() => Wsock.MMConnectionStateChanged -= onState);

            // A deliberate close with a Normal status must not be treated as a lost connection.
            Wsock.CloseWebSocket(CloseStatusCode.Normal, "Logout");

            Assert.True(WaitUntil(() => !Wsock.isOpen));
            // The extra 200 ms gives any late state event time to arrive before the list is
            // checked.
            Thread.Sleep(200);
            Assert.Empty(states);
            Assert.False(CCTConnector.connectionToActiveDropped);
        }

        [Fact]
        public void UnixTimeRoundTripsToLocalTimeOfDayAndDate()
        {
            DateTime utc = new DateTime(2024, 2, 29, 13, 45, 30, DateTimeKind.Utc);
            // The stamp is in milliseconds: 1709214330 seconds since the epoch times 1000.
            long stamp = JEncoder.ConvertToUnixTime(utc);

            Assert.Equal(1709214330000L, stamp);
            // Decoding gives local time, so the expected strings are built with ToLocalTime rather
            // than fixed text.
            Assert.Equal(utc.ToLocalTime().ToString("HH:mm:ss"), JDecoder.ConvertFromUnixTime(stamp));
            Assert.Equal(utc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"), JDecoder.ConvertFromUnixTimeWithDate(stamp));
        }

        /// <summary>
        /// The thresholds are length 300 and 5 agent messages. A length of 299 with 4 messages
        /// reaches neither, so both come out Black. A length of 300 reaches its threshold at
        /// equality, making the flag and the length colour Red. A length of 10 with 5 messages
        /// makes the flag Red through the message count while the length colour stays Black.
        /// </summary>
        [Theory]
        [InlineData(299, 4, "Black", "Black")]
        [InlineData(300, 4, "Red", "Red")]
        [InlineData(10, 5, "Red", "Black")]
        public void IntrinsicsUpdateSetsFlagAndColourAtThreshold(int length, int agentMessages, string flag, string lengthColour)
        {
            // as SideBar.WsAgentDataHandler handles an agent data notification
            var n = (AgentDataNotification)JDecoder.Decode(new JObject
            {
                ["type"] = "AgentDataNotification",
                ["apiVersion"] = "1.0",
                ["body"] = JObject.FromObject(new
                {
                    thresholds = new { conversationLength_inSeconds = 300, numberOfAgentMessages = 5, numberOfUnansweredCustomerMessages = 3,
                                       lastMessageOut_inSeconds = 60, lastMessageIn_inSeconds = 90 },
                    agents = new[] { new { agentId = "intrinsics-agent", conversations = new[] { new
                    {
                        guid = 9001L, conversationLength_inSeconds = length, numberOfAgentMessages = agentMessages,
                        numberOfUnansweredCustomerMessages = 0, lastMessageOut_inSeconds = 1, lastMessageIn_inSeconds = 1
                    } } } }
                })
            }.ToString());
            // The chat is registered under the agent ID that the notification names; the update is
            // looked up by that ID and guid.
            var chat = new ChatNew { guid = 9001L };
            var agent = new SupervisedAgentNew { agentId = "intrinsics-agent" };
            agent.agentChats.Add(chat.guid, chat);
            var entities = new CCTEntities();
            entities.AddAgent(agent);

            // The thresholds must be loaded before the conversations are applied, because the
            // colours are judged against them.
            ChatIntrinsics.UpdateThresholdValues(n.body.thresholds);
            foreach (AgentDataNotification.Agent a in n.body.agents)
            {
                foreach (AgentDataNotification.Conversation c in a.conversations)
                {
                    entities.UpdateChatIntrinsics(a.agentId, c.guid, c);
                }
            }

            Assert.Equal(flag, chat.IntrinsicsFlag);
            Assert.Equal(lengthColour, chat.intrin_clis_colour);
            // The text shows the measured value over its threshold, for example
            // "conversationLength_inSeconds: 299/300".
            Assert.Equal($"conversationLength_inSeconds: {length}/300", chat.intrin_clis_text);
        }
    }
}

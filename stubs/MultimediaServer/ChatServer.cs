// Stand-in for the multimedia server's WebSocket endpoint that the desktop's Wsock talks to.
// It reads and writes the raw JSON messages {"type", "apiVersion", "body"} itself.
// Served with System.Net.HttpListener WebSockets: the WebSocketSharp server drops a connection
// whose first message arrives while it is still opening (it calls a delegate's BeginInvoke,
// which .NET refuses).
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;

namespace MultimediaServer
{
    /// <summary>
    /// A WebSocket server on 127.0.0.1 at the port its caller gives (path "/"). It answers an
    /// AgentLoginRequest with an AgentLoginNotification whose loginSuccess says whether the
    /// agent and password match one it holds, keeps every message each agent sent in order, sends
    /// a logged-in agent the notifications its caller gives, and can drop an agent's socket.
    /// </summary>
    public class ChatServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, List<JObject>> received = new Dictionary<string, List<JObject>>();
        private readonly Dictionary<string, Session> sessionOfAgent = new Dictionary<string, Session>();
        private readonly List<Session> sessions = new List<Session>();
        private volatile bool stopped;

        public ChatServer(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            Thread acceptThread = new Thread(AcceptLoop);
            acceptThread.IsBackground = true;
            acceptThread.Start();
        }

        /// <summary>
        /// Stops listening and drops every socket.
        /// </summary>
        public void Stop()
        {
            if (stopped)
            {
                return;
            }
            stopped = true;
            listener.Close();
            List<Session> open;
            lock (sync)
            {
                open = new List<Session>(sessions);
                sessions.Clear();
                sessionOfAgent.Clear();
            }
            foreach (Session session in open)
            {
                session.Close("Server stopped");
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Lets the agent log in with this password.
        /// </summary>
        public void AddAgent(string agentId, string password)
        {
            lock (sync)
            {
                passwords[agentId] = password;
            }
        }

        /// <summary>
        /// Every message that named this agent's socket sent, from its login request on, oldest
        /// first (a copy).
        /// </summary>
        public List<JObject> Received(string agentId)
        {
            lock (sync)
            {
                List<JObject> messages;
                return received.TryGetValue(agentId, out messages) ? new List<JObject>(messages) : new List<JObject>();
            }
        }

        /// <summary>
        /// Sends the agent a notification of this type with this body (any object that
        /// serialises to the body's JSON). False when the agent has no socket.
        /// </summary>
        public bool SendNotification(string agentId, string type, object body)
        {
            return SendRaw(agentId, Message(type, body == null ? new JObject() : JToken.FromObject(body)));
        }

        private bool SendRaw(string agentId, string json)
        {
            Session session;
            lock (sync)
            {
                if (!sessionOfAgent.TryGetValue(agentId, out session))
                {
                    return false;
                }
            }
            return session.Send(json);
        }

        /// <summary>
        /// Closes the agent's socket from the server side (1001, going away), as a server that
        /// goes down does. False when the agent has no socket.
        /// </summary>
        public bool DropAgent(string agentId)
        {
            Session session;
            lock (sync)
            {
                if (!sessionOfAgent.TryGetValue(agentId, out session))
                {
                    return false;
                }
                Forget(session);
            }
            session.Close("Dropped by server");
            return true;
        }

        private static string Message(string type, JToken body)
        {
            JObject message = new JObject();
            message["type"] = type;
            message["apiVersion"] = "1.0";
            message["body"] = body;
            return message.ToString(Newtonsoft.Json.Formatting.None);
        }

        private void AcceptLoop()
        {
            while (!stopped)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                if (!context.Request.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    context.Response.Close();
                    continue;
                }
                try
                {
                    WebSocket socket = context.AcceptWebSocketAsync(null).GetAwaiter().GetResult().WebSocket;
                    Session session = new Session(socket);
                    lock (sync)
                    {
                        sessions.Add(session);
                    }
                    Thread receiveThread = new Thread(() => ReceiveLoop(session));
                    receiveThread.IsBackground = true;
                    receiveThread.Start();
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        private void ReceiveLoop(Session session)
        {
            byte[] buffer = new byte[8192];
            StringBuilder text = new StringBuilder();
            try
            {
                while (session.Socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = session.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        session.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).GetAwaiter().GetResult();
                        break;
                    }
                    text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (result.EndOfMessage)
                    {
                        Handle(session, text.ToString());
                        text.Clear();
                    }
                }
            }
            catch (Exception)
            {
                // the socket was dropped or aborted
            }
            lock (sync)
            {
                Forget(session);
                sessions.Remove(session);
            }
        }

        private void Forget(Session session)
        {
            if (session.AgentId != null && sessionOfAgent.TryGetValue(session.AgentId, out Session known) && known == session)
            {
                sessionOfAgent.Remove(session.AgentId);
            }
        }

        private void Handle(Session session, string json)
        {
            JObject message;
            try
            {
                message = JObject.Parse(json);
            }
            catch (Exception)
            {
                return;
            }
            string type = (string)message["type"];
            string agentId;
            bool answerLogin = false;
            bool loginSuccess = false;
            lock (sync)
            {
                if (type == "AgentLoginRequest")
                {
                    agentId = (string)message["body"]?["agentId"];
                    string password;
                    loginSuccess = agentId != null && passwords.TryGetValue(agentId, out password) &&
                                   password == (string)message["body"]["password"];
                    answerLogin = true;
                    if (loginSuccess)
                    {
                        Forget(session);
                        session.AgentId = agentId;
                        sessionOfAgent[agentId] = session;
                    }
                }
                else
                {
                    agentId = session.AgentId;
                }

                if (agentId != null)
                {
                    if (!received.ContainsKey(agentId))
                    {
                        received[agentId] = new List<JObject>();
                    }
                    received[agentId].Add(message);
                }
            }

            if (answerLogin)
            {
                session.Send(Message("AgentLoginNotification", new JObject { ["loginSuccess"] = loginSuccess }));
            }
        }

        private class Session
        {
            public readonly WebSocket Socket;
            public string AgentId;
            private readonly object sendLock = new object();

            public Session(WebSocket socket)
            {
                Socket = socket;
            }

            public void Close(string reason)
            {
                try
                {
                    lock (sendLock)
                    {
                        Socket.CloseOutputAsync(WebSocketCloseStatus.EndpointUnavailable, reason, CancellationToken.None).Wait(1000);
                    }
                }
                catch (Exception)
                {
                    Socket.Abort();
                }
            }

            public bool Send(string json)
            {
                try
                {
                    lock (sendLock)
                    {
                        Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(json)), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}

using CustomDesktop;
using EncoderDecoder.Notifications;
using EncoderDecoder.Requests;
using log4net;
using System;
using System.Reflection;
using System.Threading;
using WebSocketSharp;

namespace EncoderDecoder
{
    /// <summary>
    /// The WebSocket to the multimedia server. The last one constructed is the socket the static
    /// members use; each received notification is raised as its WsockEvent on the socket's thread.
    /// </summary>
    public class Wsock
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// How often the status timer checks the socket.
        /// </summary>
        private const int StatusCheckInterval = 1000;

        private static Wsock current;

        public static volatile bool isOpen;
        public static volatile bool loggedIn;
        public static volatile bool isReconnecting;
        public static string agentId;

        public delegate void mmConnectionState(bool state);
        public static event mmConnectionState MMConnectionStateChanged;

        private readonly WebSocket webSocket;
        private readonly object timerLock = new object();
        private Timer statusTimer;
        private volatile bool closedOnPurpose;

        /// <summary>
        /// Opens a socket to the address on a thread of its own; isOpen turns true once it is open.
        /// </summary>
        public Wsock(Uri address)
        {
            webSocket = new WebSocket(address.ToString());
            webSocket.Log.Output = (data, file) => log.Debug(data.Message);
            webSocket.OnOpen += WsOnOpen;
            webSocket.OnMessage += WsOnMessage;
            webSocket.OnClose += WsOnClose;
            webSocket.OnError += WsOnError;
            current = this;
            isOpen = false;

            Thread connectThread = new Thread(() =>
            {
                try
                {
                    // isOpen is set only when Connect has returned: a message that arrives while
                    // WebSocketSharp is still opening goes to a delegate's BeginInvoke, which
                    // .NET refuses, so nothing may be sent before then.
                    webSocket.Connect();
                    if (webSocket.ReadyState == WebSocketState.Open && current == this)
                    {
                        // A new socket's drop is a new drop.
                        CCTConnector.connectionToActiveDropped = false;
                        isOpen = true;
                    }
                }
                catch (Exception e)
                {
                    log.Error("Could not connect the websocket to " + address, e);
                }
            });
            connectThread.IsBackground = true;
            connectThread.Start();
        }

        /// <summary>
        /// Encodes the request and sends it on the current socket. A failure is logged.
        /// </summary>
        public static void Send(BaseRequest request)
        {
            try
            {
                string message = JEncoder.Encode(request);
                log.Debug("Sending " + request.GetType().Name);
                current.webSocket.Send(message);
            }
            catch (Exception e)
            {
                log.Error("Could not send " + (request == null ? "null request" : request.GetType().Name), e);
            }
        }

        /// <summary>
        /// Stops the current socket's status timer and closes it with the code and reason.
        /// </summary>
        public static void CloseWebSocket(CloseStatusCode code, string reason)
        {
            Wsock socket = current;
            if (socket != null)
            {
                socket.StopWebsocketStatusTimedWork();
                socket.closedOnPurpose = true;
                socket.webSocket.Close(code, reason);
            }
        }

        /// <summary>
        /// True when the current socket is open and answers a ping.
        /// </summary>
        public static bool CheckConnectionAlive()
        {
            Wsock socket = current;
            return socket != null && socket.webSocket.IsAlive;
        }

        /// <summary>
        /// Starts checking this socket; once it has gone and no reconnection is running, marks
        /// isReconnecting and raises WsockEvent.Reconnect(true), and stops checking.
        /// </summary>
        public void StartWebsocketStatusTimedWork()
        {
            lock (timerLock)
            {
                if (statusTimer == null)
                {
                    statusTimer = new Timer(StatusTimerTick, null, StatusCheckInterval, Timeout.Infinite);
                }
            }
        }

        public void StopWebsocketStatusTimedWork()
        {
            lock (timerLock)
            {
                if (statusTimer != null)
                {
                    statusTimer.Dispose();
                    statusTimer = null;
                }
            }
        }

        private void StatusTimerTick(object state)
        {
            try
            {
                if (!webSocket.IsAlive && !isReconnecting)
                {
                    log.Info("Websocket has gone - starting reconnection");
                    isReconnecting = true;
                    StopWebsocketStatusTimedWork();
                    WsockEvent.RaiseReconnect(true);
                    return;
                }
            }
            catch (Exception e)
            {
                log.Error("Exception in websocket status check", e);
            }
            lock (timerLock)
            {
                if (statusTimer != null)
                {
                    statusTimer.Change(StatusCheckInterval, Timeout.Infinite);
                }
            }
        }

        private void WsOnOpen(object sender, EventArgs e)
        {
            log.Info("Websocket opened to " + webSocket.Url);
        }

        private void WsOnMessage(object sender, MessageEventArgs e)
        {
            try
            {
                log.Debug("Received " + e.Data);
                IBaseNotification notification = JDecoder.Decode(e.Data);
                if (notification != null)
                {
                    WsockEvent.Raise(this, notification);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception handling received message " + e.Data, ex);
            }
        }

        private void WsOnClose(object sender, CloseEventArgs e)
        {
            log.Info(string.Format("Websocket closed - {0} {1}", e.Code, e.Reason));
            if (current == this)
            {
                isOpen = false;
            }
            // A close the desktop asked for (logout, a failed login) is no drop.
            if (!closedOnPurpose)
            {
                ConnectionDropped();
            }
        }

        private void WsOnError(object sender, ErrorEventArgs e)
        {
            log.Error("Websocket error - " + e.Message, e.Exception);
            ConnectionDropped();
        }

        /// <summary>
        /// Tells MMConnectionStateChanged(false) once per drop; CCTConnector.connectionToActiveDropped
        /// stays set until a new socket opens or the desktop shows its logged-out controls.
        /// </summary>
        private void ConnectionDropped()
        {
            if (!CCTConnector.connectionToActiveDropped)
            {
                CCTConnector.connectionToActiveDropped = true;
                MMConnectionStateChanged?.Invoke(false);
            }
        }
    }
}

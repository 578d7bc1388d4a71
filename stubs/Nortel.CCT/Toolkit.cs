// Stand-in for the telephony toolkit library (namespace Nortel.CCT): the toolkit object that
// connects to a server and opens a session, and wraps the caller's event handlers.
using System;
using System.Diagnostics;

namespace Nortel.CCT
{
    public class Toolkit
    {
        private Switch server;
        private volatile bool connected;

        public string Server { get; set; }
        public int Port { get; set; }
        public Credentials Credentials { get; set; }

        public bool IsConnected
        {
            get { return connected; }
        }

        /// <summary>
        /// Raised when the server ends the session; not raised by Disconnect.
        /// </summary>
        public event EventHandler SessionDisconnected;

        /// <summary>
        /// Throws ServerUnreachableException when no server holds that server and port, and
        /// CredentialsException when it refuses the credentials.
        /// </summary>
        public ISession Connect()
        {
            Switch found = Switch.Find(Server, Port);
            if (found == null)
            {
                throw new ServerUnreachableException($"Could not reach {Server}:{Port}");
            }
            ISession session = found.OpenSession(this, Credentials);
            server = found;
            connected = true;
            return session;
        }

        public void Disconnect()
        {
            if (!connected)
            {
                return;
            }
            connected = false;
            server.CloseSession(this);
        }

        internal void Dropped()
        {
            connected = false;
            EventHandler handler = SessionDisconnected;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        // The handlers made here stop delivering once this toolkit's session has ended, and a
        // handler that throws does not keep the event from the other subscribers.
        public UserPropertyEventHandler CreateEventHandler(UserPropertyEventHandler handler)
        {
            return e => Deliver(() => handler(e));
        }

        public TermConnStateEventHandler CreateEventHandler(TermConnStateEventHandler handler)
        {
            return e => Deliver(() => handler(e));
        }

        public TermConnPropertyEventHandler CreateEventHandler(TermConnPropertyEventHandler handler)
        {
            return e => Deliver(() => handler(e));
        }

        public TerminalPropertyEventHandler CreateEventHandler(TerminalPropertyEventHandler handler)
        {
            return e => Deliver(() => handler(e));
        }

        public ConnStateEventHandler CreateEventHandler(ConnStateEventHandler handler)
        {
            return e => Deliver(() => handler(e));
        }

        private void Deliver(Action call)
        {
            if (!connected)
            {
                return;
            }
            try
            {
                call();
            }
            catch (Exception e)
            {
                Trace.TraceError("Event handler threw: " + e);
            }
        }
    }
}

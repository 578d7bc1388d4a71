// Stand-in for the telephony toolkit library (namespace Nortel.CCT): its enums, property objects,
// event arguments, handler delegates, credentials and exceptions, as the desktop calls them.
using System;

namespace Nortel.CCT
{
    public enum UserType
    {
        Agent,
        Supervisor
    }

    public enum AgentReadyState
    {
        NotReady,
        Ready
    }

    /// <summary>
    /// State of one party's leg on a contact. Bridged is a silent (observing) party.
    /// </summary>
    public enum TerminalConnectionState
    {
        Ringing,
        Active,
        Held,
        Bridged,
        DROPPED
    }

    public class LoginStatusAgentProperty
    {
        public LoginStatusAgentProperty(bool isLoggedIn)
        {
            IsLoggedIn = isLoggedIn;
        }

        public bool IsLoggedIn { get; }
    }

    public class ReadyStatusAgentProperty
    {
        public ReadyStatusAgentProperty(AgentReadyState readyState)
        {
            ReadyState = readyState;
        }

        public AgentReadyState ReadyState { get; }

        public bool IsReady
        {
            get { return ReadyState == AgentReadyState.Ready; }
        }
    }

    public class UserPropertyEventArgs : EventArgs
    {
        public UserPropertyEventArgs(IUser sender, object changedProperty)
        {
            Sender = sender;
            ChangedProperty = changedProperty;
        }

        public IUser Sender { get; }

        /// <summary>
        /// A LoginStatusAgentProperty or a ReadyStatusAgentProperty.
        /// </summary>
        public object ChangedProperty { get; }
    }

    public class TermConnStateEventArgs : EventArgs
    {
        public TermConnStateEventArgs(ITerminalConnection terminalConnection, TerminalConnectionState newState)
        {
            TerminalConnection = terminalConnection;
            NewState = newState;
        }

        public ITerminalConnection TerminalConnection { get; }
        public TerminalConnectionState NewState { get; }
        public IContact Contact { get { return TerminalConnection.Contact; } }
        public IConnection Connection { get { return TerminalConnection.Connection; } }
    }

    /// <summary>
    /// Raised on a terminal when another party's leg on a contact this terminal is party to changes.
    /// </summary>
    public class ConnStateEventArgs : EventArgs
    {
        public ConnStateEventArgs(IConnection connection, TerminalConnectionState newState)
        {
            Connection = connection;
            NewState = newState;
        }

        public IConnection Connection { get; }
        public TerminalConnectionState NewState { get; }
        public IContact Contact { get { return Connection.Contact; } }
    }

    /// <summary>
    /// A contact's intrinsic changed on a terminal connection. The in-memory switch changes no
    /// intrinsic once a contact is offered, so it never raises this.
    /// </summary>
    public class TermConnPropertyEventArgs : EventArgs
    {
        public TermConnPropertyEventArgs(ITerminalConnection terminalConnection, string intrinsic)
        {
            TerminalConnection = terminalConnection;
            Intrinsic = intrinsic;
        }

        public ITerminalConnection TerminalConnection { get; }
        public string Intrinsic { get; }
    }

    /// <summary>
    /// Raised when an agent logs in to or out of a terminal.
    /// </summary>
    public class TerminalPropertyEventArgs : EventArgs
    {
        public TerminalPropertyEventArgs(ITerminal terminal, IAgent agent)
        {
            Terminal = terminal;
            Agent = agent;
        }

        public ITerminal Terminal { get; }
        public IAgent Agent { get; }
    }

    public delegate void UserPropertyEventHandler(UserPropertyEventArgs e);
    public delegate void TermConnStateEventHandler(TermConnStateEventArgs e);
    public delegate void TermConnPropertyEventHandler(TermConnPropertyEventArgs e);
    public delegate void TerminalPropertyEventHandler(TerminalPropertyEventArgs e);
    public delegate void ConnStateEventHandler(ConnStateEventArgs e);

    /// <summary>
    /// A user name with its domain and password, or, built without a password, the user the
    /// operating system has already signed in.
    /// </summary>
    public class Credentials
    {
        public Credentials(string domain, string userName, string password)
        {
            Domain = domain;
            UserName = userName;
            Password = password;
        }

        public Credentials(string domain, string userName)
        {
            Domain = domain;
            UserName = userName;
            IsCurrentUser = true;
        }

        public string Domain { get; }
        public string UserName { get; }
        public string Password { get; }
        public bool IsCurrentUser { get; }
    }

    /// <summary>
    /// No server listens on the server and port given.
    /// </summary>
    public class ServerUnreachableException : Exception
    {
        public ServerUnreachableException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The server refused the user name, domain and password.
    /// </summary>
    public class CredentialsException : Exception
    {
        public CredentialsException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The terminal does not take the contact's type.
    /// </summary>
    public class MissingContactTypeException : Exception
    {
        public MissingContactTypeException(string message) : base(message)
        {
        }
    }
}

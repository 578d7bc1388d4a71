// Stand-in for the telephony toolkit library (namespace Nortel.CCT): the interfaces the desktop
// sees of a session, its users, terminals, addresses and contacts.
using System.Collections.Generic;

namespace Nortel.CCT
{
    public interface ISession
    {
        /// <summary>
        /// The terminals of the signed-in user.
        /// </summary>
        ITerminal[] Terminals { get; }

        /// <summary>
        /// The addresses of those terminals, in the same order.
        /// </summary>
        IAddress[] Addresses { get; }

        /// <summary>
        /// The agents registered for the signed-in user.
        /// </summary>
        IAgent[] Agents { get; }

        /// <summary>
        /// Every supervisor the server holds.
        /// </summary>
        ISupervisor[] Supervisors { get; }
    }

    public interface IUser
    {
        string UserID { get; }
        string FirstName { get; }
        string LastName { get; }
        string FullName { get; }
        UserType UserType { get; }
        event UserPropertyEventHandler UserPropertyChanged;
    }

    public interface IAgent : IUser
    {
        bool IsLoggedIn { get; }
        AgentReadyState ReadyState { get; }

        /// <summary>
        /// The terminals the agent has logged in to, the latest first; kept after a logout.
        /// </summary>
        IAgentTerminal[] Terminals { get; }

        void Login(ITerminal terminal);
        void Logout();
        void SetReadyState(AgentReadyState readyState);
    }

    public interface ISupervisor : IUser
    {
        IAgent[] Agents { get; }
    }

    public interface IAddress
    {
        string Name { get; }
    }

    public interface ITerminal
    {
        string Name { get; }
        string[] ContactTypes { get; }
        IAddress Address { get; }

        /// <summary>
        /// This terminal's own legs change state.
        /// </summary>
        event TermConnStateEventHandler TermConnStateChanged;

        /// <summary>
        /// Another party's leg on a contact this terminal is party to changes state.
        /// </summary>
        event ConnStateEventHandler ConnStateChanged;

        event TermConnPropertyEventHandler TermConnPropertyChanged;
        event TerminalPropertyEventHandler PropertyChanged;
    }

    public interface IAgentTerminal : ITerminal
    {
        /// <summary>
        /// The legs on this terminal that have not dropped.
        /// </summary>
        ITerminalConnection[] TerminalConnections { get; }
    }

    /// <summary>
    /// One terminal's leg on a contact.
    /// </summary>
    public interface ITerminalConnection
    {
        string ContactID { get; }
        IContact Contact { get; }
        IConnection Connection { get; }
        ITerminal Terminal { get; }
        TerminalConnectionState CurrentState { get; }

        void Answer();
        void Refuse();
        void Unhold();

        /// <summary>
        /// Holds this leg and offers a consult contact on it to the agent; returns the consult.
        /// </summary>
        IContact Consult(string agentUserId);

        /// <summary>
        /// On a consult leg: the consulted agent takes the parent contact and this party leaves it.
        /// </summary>
        void CompleteTransfer();

        /// <summary>
        /// On a consult leg: the consulted agent joins the parent contact beside this party.
        /// </summary>
        void CompleteConference();
    }

    /// <summary>
    /// One address's party on a contact.
    /// </summary>
    public interface IConnection
    {
        IAddress Address { get; }
        IContact Contact { get; }
        TerminalConnectionState CurrentState { get; }

        void Disconnect();

        /// <summary>
        /// Hands the contact to the route point and leaves it.
        /// </summary>
        void BlindTransfer(string routePoint);
    }

    public interface IContact
    {
        string ID { get; }
        IDictionary<string, string> Intrinsics { get; }

        /// <summary>
        /// The parties that have not dropped.
        /// </summary>
        IConnection[] Connections { get; }

        /// <summary>
        /// Joins the terminal to the contact as a silent party.
        /// </summary>
        IConnection Observe(ITerminal terminal, IAddress address);

        /// <summary>
        /// Turns the address's silent party into an active one.
        /// </summary>
        void BargeIn(ITerminal terminal, IAddress address);
    }
}

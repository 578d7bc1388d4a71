/*
 * Delegate types for event callbacks about contacts, agent login and ready state, connection
 * state, and consult, conference and transfer steps; each one carries a single value describing
 * what changed.
 */
using CustomDesktop.CCMMAgentContactWS;
using Nortel.CCT;

namespace CustomDesktop
{
    public delegate void contactReceived(Contact contact);
    /// <summary>
    /// Only the numeric contact ID is passed here, not a Contact object.
    /// </summary>
    public delegate void contactDropped(long contactID);
    public delegate void loginStateChanged(LoginStatusAgentProperty loginStatus);
    public delegate void readyStateChanged(ReadyStatusAgentProperty readyStatus);
    public delegate void connectionStateChanged(CCTConnector.CCTConnectionState state);
    public delegate void consultContactReceived(Contact contact);
    public delegate void consultCreated(Contact contact);
    public delegate void conferenceComplete(Contact contact);
    public delegate void consultRejected(Contact contact);
    public delegate void transferComplete(Contact contact);
    public delegate void consultAccepted(Contact contact);
}

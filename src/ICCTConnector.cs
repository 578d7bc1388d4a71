/*
 * Declares what the desktop's toolkit connection offers. Eleven events, whose delegate types come
 * from CDEntities, report contacts, consults, transfers and agent, login and connection state. The
 * methods cover connecting, choosing an agent, toggling ready state and acting on contacts,
 * conferences, transfers and observed connections.
 */
using Nortel.CCT;
using static CustomDesktop.CDEntities;

namespace CustomDesktop
{
    /// <summary>
    /// The desktop's connection to the telephony toolkit server, as MainWindow and LoginControl
    /// use it.
    /// </summary>
    public interface ICCTConnector
    {
        event contactReceived ContactReceived;
        event consultCreated ConsultCreated;
        event consultContactReceived ConsultContactReceived;
        event contactDropped ContactDropped;
        event conferenceComplete ConferenceComplete;
        event transferComplete TransferComplete;
        event readyStateChanged ReadyStateChanged;
        event loginStateChanged LoginStateChanged;
        event connectionStateChanged ConnectionStateChanged;
        event consultRejected ConsultRejected;
        event consultAccepted ConsultAccepted;

        /// <summary>
        /// Connect, SetAgent and BlindTransfer report their outcome as a ResultCode; every other
        /// method returns data or nothing.
        /// </summary>
        ResultCode Connect(LoginDetails details);
        ResultCode SetAgent(IAgent agent);
        IAgent[] GetReceivedAgents();
        void Disconnect();
        bool IsConnected();

        void ToggleReady();
        bool GetAgentIsReadyState();
        string GetAgentString();

        /// <summary>
        /// Contacts are mostly named by their long ID, while AcceptContact, RejectContact and the
        /// two Complete methods take the Contact itself.
        /// </summary>
        Contact GetContact(long contactID);
        void AcceptContact(Contact contact);
        void RejectContact(Contact contact);
        void DisconnectConnection(long contactID);
        void RemoveConnection(long contactID);
        void RemoveContact(long contactID);
        void SetActiveContact(long contactID);

        void InitiateConference(long contactID, long agentID);
        void CompleteTransfer(Contact consultContact);
        void CompleteConference(Contact consultContact);
        ResultCode BlindTransfer(long contactID, CDContactCentreSkillset skillset);

        void AddObserveContact(long contactID, Contact contact);
        void DisconnectObserveConnection(long contactID);
    }
}

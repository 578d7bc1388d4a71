/*
 * Shows the selected contact's details, its cached customer history and its screen pops, runs the
 * consult and blind-transfer flow, and drives a supervisor tab. Requests go out through
 * Wsock.Send, and replies come back as WsockEvent notifications; the handlers convert the data and
 * apply it on the UI thread with Dispatcher.Invoke. Per-contact state is held in dictionaries
 * keyed by contact id, and currContactID, set by SetContactDetails, picks which entries the UI
 * shows and which guid outgoing requests carry. Each contact's consult progress moves NONE to
 * LOADING when a transfer is started, then to LOADED when the destinations reply is shown.
 * Supervisors also get a five-second timer that requests agent data, and its reply updates chat
 * intrinsics before the tab refreshes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using static CustomDesktop.CDEntities;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;
using Nortel.CCT;
using EncoderDecoder;
using EncoderDecoder.Notifications;
using EncoderDecoder.Requests;
using static EncoderDecoder.Requests.BaseRequest;

namespace CustomDesktop
{
    public partial class SideBar : UserControl
    {
        /// <summary>
        /// One static logger named after the declaring type, shared by every instance and also used
        /// by the static GetCorrectWebCommsTerminal.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Carries the skillset picked in the skillset combo; BtnBlindtransferClick raises it just
        /// before sending the skillset operation request.
        /// </summary>
        public delegate void blindTransfer(CDContactCentreSkillset skillset);
        public event blindTransfer BlindTransferRequested;

        /// <summary>
        /// Receives the chosen agent's logonID parsed as an int, which widens to the long
        /// parameter.
        /// </summary>
        public delegate void consultAgent(long agentID);

        public event consultAgent AgentConsultRequested;
        /// <summary>
        /// Contact intrinsics keyed by the contact id converted to a string, unlike the long keys
        /// of the other maps; SetContactDetails indexes it directly, so a contact must be added
        /// here before it can be selected.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> contactDetails = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// History lists per contact guid, written whole by WsReadCustomerHistoryHandler and
        /// replayed by RepopulateHistory when the agent switches back to that contact.
        /// </summary>
        private Dictionary<long, List<CustomerHistory>> contactHistory = new Dictionary<long, List<CustomerHistory>>();
        /// <summary>
        /// Screen pops per contact guid, written by AddScreenPops with Dictionary.Add and replayed
        /// by RepopulateScreenpops.
        /// </summary>
        private Dictionary<long, List<ScreenPop>> contactScreenpop = new Dictionary<long, List<ScreenPop>>();
        /// <summary>
        /// Stays 0 until SetContactDetails runs; every outgoing request takes its guid from here,
        /// and history replies are shown only when their guid matches it.
        /// </summary>
        private long currContactID = 0;
        /// <summary>
        /// Raised by ViewHistoryClick with the history item the user selected.
        /// </summary>
        public delegate void chatHistory(CustomerHistory history);
        public event chatHistory NewChatHistoryEvent;

        /// <summary>
        /// Consult progress per contact guid; SetContactDetails reads it to rebuild the transfer
        /// area when the selection changes, and PopulateSidebar moves the LOADING entry to LOADED.
        /// </summary>
        private Dictionary<long, ConsultState> consultStates = new Dictionary<long, ConsultState>();

        /// <summary>
        /// Raised by ChatObserve after the observed contact has been added to the sidebar.
        /// </summary>
        public delegate void observeContact(Contact contact);
        public event observeContact ObserveContactEvent;

        /// <summary>
        /// Raised by ChatBarge only after a successful BargeIn on a chat that is already being
        /// observed.
        /// </summary>
        public delegate void bargeContact(Contact contact);
        public event bargeContact BargeContactEvent;

        //keeps track of agents we can't consult to
        private Dictionary<long, List<string>> notAllowedConsult = new Dictionary<long, List<string>>();

        /// <summary>
        /// Gives a web location, the pop name as title and the contact guid to the subscriber;
        /// raised by ViewScreenPopClick and by forced pops in AddScreenPops.
        /// </summary>
        public delegate void addScreenPop(string url, string title, long guid);
        public event addScreenPop AddNewScreenPop;
        /// <summary>
        /// Raised once per screen-pop notification, after the loop, if at least one pop had
        /// forceLaunch set.
        /// </summary>
        public delegate void forceChatExtraOpen();
        public event forceChatExtraOpen ForceChatExtraOpen;


        //new agent data structure
        public static List<SupervisedAgentNew> supervisedAgentsNew = new List<SupervisedAgentNew>();

        //client side timer scheduler to request agent data
        private bool hasKickedOfAgentDataRequestTimer = false;
        
        /// <summary>
        /// A Windows Forms timer raises Tick through the message loop of the thread that started
        /// it; it is first started inside Dispatcher.Invoke, so ticks run on the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer agentDataRequestTimer = new System.Windows.Forms.Timer();


        public SideBar()
        {
            // Must run first: the XAML-defined controls used below are null until
            // InitializeComponent has built them.
            InitializeComponent();

            // Makes the skillset combo show the name property of the CDContactCentreSkillset items
            // that PopulateSidebar adds.
            cbSkillsets.DisplayMemberPath = "name";

            //eventing mechnaism instead of blocking calls
            WsockEvent.GetDestinationsNotification += WsGetDestinationsHandler;
            // These handlers do their UI work inside Dispatcher.Invoke, and they act only on the
            // notification type each one casts to.
            WsockEvent.ReadCustomerHistoryNotification += WsReadCustomerHistoryHandler;
            WsockEvent.AgentDataNotification += WsAgentDataHandler;
            // Each supervisor update rebuilds the agent combo, and the first one after
            // construction or after Reset also starts the agent-data polling timer.
            CCTEntities.SupervisorTabUpdateEvent += SupervisorTabUpdate;
        }

        /// <summary>
        /// This will reset the sidebar and make it visible/non visible
        /// </summary>
        /// <param name="hide">True if sidebar should be hidden</param>
        public void Reset(bool hide)
        {
            // With hide false, only the transfer area goes back to the initiate button and the
            // agent list is emptied. With hide true, the history list is also cleared, and then
            // either the supervisor tabs are rearranged or the whole control is hidden.
            try
            {
                lbAgents.Items.Clear();
                //Hide the blind transfer grid and show the initiate transfer one
                gTransfer.Visibility = Visibility.Hidden;
                gInitiateTransfer.Visibility = Visibility.Visible;
                spInfo.Visibility = Visibility.Visible;

                if (hide)
                {
                    //Remove history userControls
                    custHist.Items.Clear();

                    // Clearing the flag lets the next SupervisorTabUpdate call
                    // StartAgentDataRequestTimedWork again; the timer itself keeps running unless
                    // StopAgentDataRequestTimedWork is called.
                    if (Globals.usertype.Equals(UserType.Supervisor))
                    {
                        //Code for resetting supervisor tab go here in the above case, ASM will use the else
                        hasKickedOfAgentDataRequestTimer = false;

                        contactTab.Visibility = Visibility.Collapsed;
                        historyTab.Visibility = Visibility.Collapsed;
                        SidebarTabs.SelectedIndex = 1;
                    }
                    else
                    {
                        screenPopTab.Visibility = Visibility.Collapsed;

                        // Hides the entire control, so for non-supervisors it stays invisible
                        // until something sets Visibility again.
                        Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("An exception occured reseting the sidebar", ex);
            }
        }

        //------------
        // new code to react to notifications coming from eventing
        // mechanism instead of blocking calls
        //------------
        private void WsGetDestinationsHandler(object s, NotificationEvent e)
        {
            // The cast yields null for any other notification type, and such notifications are
            // ignored.
            var eventData = e.Notification as GetDestinationsNotification;
            if (eventData != null)
            {
                try
                {
                    //get the data and populate the sidebar on the UI thread
                    Globals.AllowBlindTransfer = eventData.body.allowTransferToSkillset;
                    List<GetDestinationsNotification.Queue> listOfQueues = eventData.body.queues;
                    // Conversion runs on the notifying thread; a non-numeric agent id makes
                    // int.Parse throw inside it, so the catch logs the error and the sidebar is
                    // not updated at all.
                    var queueData = GetDataToPopulateSidebarWithAgentsAndQueues(listOfQueues);
                    // Dispatcher.Invoke is synchronous, so the handler returns only after
                    // PopulateSidebar has finished on the UI thread.
                    Dispatcher.Invoke(() => PopulateSidebar(queueData));

                }
                catch (Exception ex)
                {
                    log.Error("Could not decode new get destinations notification " + eventData.ToString(), ex);
                }
            }
        }

        private void WsReadCustomerHistoryHandler(object s, NotificationEvent e)
        {
            var messageEvent = e.Notification as ReadCustomerHistoryNotification;
            if (messageEvent != null)
            {
                try
                {
                    log.Info("Received customer historical transcripts notification");
                    // All of the work, including the read of currContactID and the change to the
                    // contactHistory cache, runs on the UI thread, so it cannot interleave with
                    // SetContactDetails switching contacts.
                    Dispatcher.Invoke(() =>
                    {
                        // A reply that comes after the agent moved to another contact is only
                        // stored for its own contact, for RepopulateHistory to show later.
                        bool forCurrentContact = messageEvent.body.guid == currContactID;
                        if (forCurrentContact)
                        {
                            // The shown list is cleared only for the current contact; a reply for
                            // any other guid leaves the visible history alone.
                            custHist.Items.Clear();
                        }
                        //receives the chat history of the current contact conversation
                        List<ReadCustomerHistoryNotification.History> listOfHistories = messageEvent.body.history;

                        // An empty reply shows the message even when it belongs to another
                        // contact, and it leaves any history already cached for that guid in
                        // place.
                        if (listOfHistories.Count < 1)
                        {
                            MessageBox.Show("No transcripts available");
                        }
                        else
                        {
                            List<CustomerHistory> histories = new List<CustomerHistory>();
                            foreach (
                                ReadCustomerHistoryNotification.History receivedHistory in
                                    listOfHistories)
                            {
                                var history = new CustomerHistory();
                                history.guid = messageEvent.body.guid;
                                // startTime arrives as a Unix time and is turned into a display
                                // string that includes the date.
                                history.timestring = JDecoder.ConvertFromUnixTimeWithDate(receivedHistory.startTime);
                                history.transcript = receivedHistory.transcript;
                                history.source = receivedHistory.source;
                                history.contactType = receivedHistory.contactType;

                                // Every item is cached, but only items for the contact on screen
                                // are added to the visible list.
                                if (forCurrentContact)
                                {
                                    custHist.Items.Add(history);
                                }
                                histories.Add(history);
                            }
                            // Removing and then adding replaces any older history for this guid
                            // with the newest reply.
                            if (contactHistory.ContainsKey(messageEvent.body.guid))
                            {
                                contactHistory.Remove(messageEvent.body.guid);
                            }
                            contactHistory.Add(messageEvent.body.guid, histories);
                        }
                    });
                }
                catch (Exception ex)
                {
                    log.Error(
                        "Exception new read customer history notification " + messageEvent.ToString(),
                        ex);
                }
            }
        }

        private void WsAgentDataHandler(object s, NotificationEvent e)
        {
            var eventData = e.Notification as AgentDataNotification;
            if (eventData != null)
            {
                try
                {
                    log.Debug("Received agent data notification");
                    // One CCTEntities instance collects the intrinsic updates for every agent and
                    // conversation, and UpdateSidebar is then called on it once on the UI thread.
                    CCTEntities entities = new CCTEntities();

                    log.Debug("Setting threshold values");
                    // Thresholds are applied before any conversation is processed, so each
                    // conversation update sees the new values.
                    ChatIntrinsics.UpdateThresholdValues(eventData.body.thresholds);

                    foreach (AgentDataNotification.Agent agent in eventData.body.agents)
                    {
                        log.Debug(string.Format("Processing intrinsics for agent {0}", agent.agentId));
                        foreach (AgentDataNotification.Conversation conversation in agent.conversations)
                        {
                            log.Debug(
                                string.Format("Processing intrinsics for agent {0} on chat {1}", agent.agentId,
                                    conversation.guid));
                            // Each conversation is keyed by its agent id and guid. The UI refresh
                            // runs after this loop, once, inside Dispatcher.Invoke.
                            entities.UpdateChatIntrinsics(agent.agentId, conversation.guid, (conversation));
                        }
                    }

                    //raise event to update supervisor tab
                    Dispatcher.Invoke(() => entities.UpdateSidebar());

                }
                catch (Exception ex)
                {
                    log.Error("Exception in agent data notification ", ex);
                }
            }
        }

        /// <summary>
        /// This function will repolpulate the previously shown history
        /// This will act as a ghetto cache to prevent constant requests to the server when switching between agents
        /// </summary>
        /// <param name="guid">The guid of the contact we have switched to</param>
        private void RepopulateHistory(long guid)
        {
            try
            {
                // The list is emptied first, so a contact with no cached history shows nothing
                // until a ReadCustomerHistory reply for it arrives.
                custHist.Items.Clear();
                if (contactHistory.ContainsKey(guid))
                {
                    Dispatcher.Invoke(() =>
                    {
                        List<CustomerHistory> histories = contactHistory[guid];
                        foreach (CustomerHistory history in histories)
                        {
                            custHist.Items.Add(history);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                log.Info("Exception repopulating history" + e);
            }
        }

        /// <summary>
        /// This function will repolpulate the previously shown screenpops
        /// This will act as a ghetto cache to prevent constant requests to the server when switching between agents       
        /// </summary>
        /// <param name="guid">The guid of the contact we have switched to</param>
        private void RepopulateScreenpops(long guid)
        {
            try
            {
                // Same pattern as RepopulateHistory: the list is emptied, then refilled only if
                // this guid has screen pops cached from AddScreenPops.
                screenPops.Items.Clear();
                if (contactScreenpop.ContainsKey(guid))
                {
                    Dispatcher.Invoke(() =>
                    {
                        List<ScreenPop> pops = contactScreenpop[guid];
                        foreach (ScreenPop pop in pops)
                        {
                            screenPops.Items.Add(pop);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                log.Info("Exception repopulating screenpops " + e);
            }
        }

        /// <summary>
        /// Takes the get destinations response and works out how to convert it into CD entities 
        /// then return it back
        /// </summary>
        private CDContactCentreSkillset[] GetDataToPopulateSidebarWithAgentsAndQueues(List<GetDestinationsNotification.Queue> listOfQueues)
        {
            // Each queue becomes one skillset holding its ccmsID, ID, name and routepoint, plus an
            // array of agents in the same order the queue listed them.
            List<CDContactCentreSkillset> arrayForSidebarPopulation = new List<CDContactCentreSkillset>();
            foreach (GetDestinationsNotification.Queue queue in listOfQueues)
            {
                CDContactCentreSkillset cdContactCentreSkillset = new CDContactCentreSkillset();
                cdContactCentreSkillset.ccmsID = queue.queueCCMSId;
                cdContactCentreSkillset.ID = queue.queueId;
                cdContactCentreSkillset.name = queue.queueName;
                cdContactCentreSkillset.routepoint = queue.routepoint;
                List<CDContactCenterAgent> cdContactCenterAgents = new List<CDContactCenterAgent>();
                foreach (GetDestinationsNotification.Agent agent in queue.agents)
                {
                    CDContactCenterAgent cdContactCenterAgent = new CDContactCenterAgent();
                    // The numeric ID is parsed from the agent id string while logonID keeps that
                    // string; for example, "5012" gives ID 5012 and logonID "5012". A non-numeric
                    // id throws and aborts the whole conversion.
                    cdContactCenterAgent.ID = int.Parse(agent.agentId);
                    cdContactCenterAgent.logonID = agent.agentId;
                    cdContactCenterAgent.name = agent.displayName;
                    cdContactCenterAgents.Add(cdContactCenterAgent);
                }
                cdContactCentreSkillset.agents = cdContactCenterAgents.ToArray();
                arrayForSidebarPopulation.Add(cdContactCentreSkillset);
            }
            return arrayForSidebarPopulation.ToArray();
        }

        public void AllowRequestToConsultAnAgent(bool allowConsult, long guid, string agentId)
        {
            // Keeps the per-contact list of agent ids that BtnConsultClick refuses to consult.
            // Allowing an agent removes it from the list, and refusing adds it once. For example,
            // refusing "7" twice for guid 42 leaves ["7"], and allowing "7" afterwards leaves [].
            List<string> listOfNotAllowedAgents;
            //Keep track of what agents we are not allowed to consult
            if (allowConsult)
            {
                if (notAllowedConsult.ContainsKey(guid))
                {
                    listOfNotAllowedAgents = notAllowedConsult[guid];
                    if (listOfNotAllowedAgents.Contains(agentId))
                    {
                        listOfNotAllowedAgents.Remove(agentId);
                        // Removing and re-adding the same list reference leaves the map as it was;
                        // the entry already holds the changed list.
                        notAllowedConsult.Remove(guid);
                        notAllowedConsult.Add(guid, listOfNotAllowedAgents);
                    }
                }
                else
                {
                    // An allow for a contact with no entry still creates an empty list, so later
                    // checks find the guid with nobody excluded.
                    notAllowedConsult.Add(guid, new List<string>());
                }
            }
            else
            {
                if (!notAllowedConsult.ContainsKey(guid))
                {
                    notAllowedConsult.Add(guid, new List<string>());
                }

                listOfNotAllowedAgents = notAllowedConsult[guid];
                //We only want to know about the agent ones
                if (listOfNotAllowedAgents.Contains(agentId))
                {
                    // Removing before adding keeps each agent id in the list at most once.
                    listOfNotAllowedAgents.Remove(agentId);
                }
                listOfNotAllowedAgents.Add(agentId);
                notAllowedConsult.Remove(guid);
                notAllowedConsult.Add(guid, listOfNotAllowedAgents);
            }
        }

        /// <summary>
        /// Sets the contact details and info on the sidebar for the selected contact
        /// Also attempts to repopulate the cached history and screenpops of the contact
        /// </summary>
        /// <param name="contactID"></param>
        public void SetContactDetails(long contactID)
        {
            // Repopulating from the caches comes before currContactID changes. If the contact was
            // never added, the contactDetails lookup throws after currContactID has already moved,
            // and the button, info grid and consult view are not updated.
            try
            {
                RepopulateHistory(contactID);
                RepopulateScreenpops(contactID);
                currContactID = contactID;

                //Set this contact's agent data
                Dictionary<string, string> agentData = contactDetails[contactID.ToString()];
                // Enabled for every selected contact; AddContactDetails turns it off again
                // straight after calling this method for a newly added contact.
                btnInitiateTransfer.IsEnabled = true;

                if (agentData != null)
                {
                    // The info grid is rebuilt as one key/value row per intrinsic of the selected
                    // contact.
                    dgInfo.Items.Clear();
                    foreach (string key in agentData.Keys)
                    {
                        dgInfo.Items.Add(new KeyValuePair<string, string>(key, agentData[key]));
                    }
                }

                // Rebuilds the transfer area from the contact's saved consult state. LOADING shows
                // the loading grid again, while NONE and LOADED both return to the initiate button
                // through Reset(false), so a loaded destination list is not shown again after
                // switching away. A missing entry throws KeyNotFoundException, which the catch
                // below logs.
                switch (consultStates[currContactID])
                {
                    case ConsultState.NONE:
                        Reset(false);
                        break;
                    case ConsultState.LOADING:
                        gInitiateTransfer.Visibility = Visibility.Hidden;
                        spInfo.Visibility = Visibility.Visible;
                        gLoadingConsult.Visibility = Visibility.Visible;
                        gTransfer.Visibility = Visibility.Hidden;
                        break;
                    case ConsultState.LOADED:
                        Reset(false);
                        break;
                    default:
                        log.Error("Invalid case in SetContactDetails");
                        break;
                }
            }
            catch (Exception err)
            {
                log.Error("An exception occured setting contact details for " + contactID, err);
            }
        }

        /// <summary>
        /// Adds the contact details
        /// </summary>
        public void AddContactDetails(Contact contact, long contactIDToUse)
        {
            //add the contact
            try
            {
                // Dictionary.Add throws for an id that is already present, so adding the same
                // contact twice logs an error and leaves the existing entry and the current
                // selection unchanged.
                contactDetails.Add(contactIDToUse.ToString(), contact.Intrinsics);
                consultStates.Add(contactIDToUse, ConsultState.NONE);
                // Adding a contact also selects it, so currContactID moves to the new contact at
                // once.
                SetContactDetails(contactIDToUse);
                // Overrides the enable done inside SetContactDetails, so a new contact starts with
                // consult disabled until EnableConsult(true) is called.
                btnInitiateTransfer.IsEnabled = false;
            }
            catch (Exception err)
            {
                log.Error("An exception occured setting contact details for " + contactIDToUse, err);
            }
        }

        /// <summary>
        /// This is used in consult transfers so we don't get the sidebar/history/details getting messed up
        /// </summary>
        /// <param name="contactID"></param>
        internal void RemoveContactDetails(long contactID)
        {
            // Removes the contact's details and consult state together; currContactID is not
            // changed, so requests sent afterwards still use this id.
            if (contactDetails.ContainsKey(contactID.ToString()))
            {
                contactDetails.Remove(contactID.ToString());
                consultStates.Remove(contactID);
            }

            // The view is reset only when the removed contact is the one currently shown.
            if (contactID == currContactID)
            {
                Reset(false);
            }
        }

        /// <summary>
        /// Removes by the contact's own id first, and for consult contacts falls back to the parent
        /// id. The view resets when either id is the contact currently shown.
        /// </summary>
        internal void RemoveContactDetails(Contact contact)
        {
            //If we can find a contact removed based on contact ID we remove it. I don't want to remve things if
            //the sidebar was already set for a new contact.
            if (contactDetails.ContainsKey(contact.ID.ToString()))
            {
                contactDetails.Remove(contact.ID.ToString());
                consultStates.Remove(contact.ID);
            }
            else if (contact.IsConsultContact() && contactDetails.ContainsKey(contact.ParentID.ToString()))
            {
                contactDetails.Remove(contact.ParentID.ToString());
                consultStates.Remove(contact.ParentID);
            }

            if (contact.ID == currContactID || contact.ParentID == currContactID)
            {
                Reset(false);
            }
        }

        /// <summary>
        /// Used when a new contact is added
        /// </summary>
        public void AddContactDetails(Contact contact)
        {
            // New contacts are keyed by their own ID; the two-argument overload lets callers store
            // details under a different id.
            AddContactDetails(contact, contact.ID);
        }

        private void BtnCancelTransferClick(object sender, RoutedEventArgs e)
        {
            // Returns the transfer area to the initiate button, and the removal and re-add below
            // set this contact's consult state back to NONE.
            lbAgents.Items.Clear();
            gTransfer.Visibility = Visibility.Hidden;
            gInitiateTransfer.Visibility = Visibility.Visible;
            spInfo.Visibility = Visibility.Visible;

            consultStates.Remove(currContactID);
            consultStates.Add(currContactID, ConsultState.NONE);
        }

        private void BtnInitiateTransferClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows the loading grid and marks the current contact LOADING. PopulateSidebar
                // later finds this entry when the destinations reply arrives.
                gInitiateTransfer.Visibility = Visibility.Hidden;
                gLoadingConsult.Visibility = Visibility.Visible;

                consultStates.Remove(currContactID);
                consultStates.Add(currContactID, ConsultState.LOADING);

                // The request is asynchronous; the reply comes back through
                // WsGetDestinationsHandler, which then calls PopulateSidebar.
                SendGetDestinations();
            }
            catch (Exception err)
            {
                log.Error("An exception occured initializing blind transfer", err);
            }
        }

        /// <summary>
        /// User control call back to the event handler to handle the event
        /// </summary>
        private void ViewHistoryClick(object sender, RoutedEventArgs e)
        {
            log.Info("View history button clicked");

            try
            {
                // Nothing selected gives -1; otherwise the selected CustomerHistory is passed to
                // subscribers, and nothing happens if there are none.
                if (custHist.SelectedIndex < 0)
                {
                    MessageBox.Show("No historic transcript selected");
                    return;
                }
                CustomerHistory chatHistory = custHist.SelectedItem as CustomerHistory;
                if (NewChatHistoryEvent != null)
                {
                    NewChatHistoryEvent(chatHistory);
                }
            }
            catch (Exception err)
            {
                log.Error("An exception occured in customer historic chat history", err);
            }
        }

        #region getHistory

        private void GetHistoryClick(object sender, RoutedEventArgs e)
        {
            log.Info("Get history button clicked");
            int amountOfHistory = -1;
            // TryParse fails on text such as "abc", and the second test rejects "0" and negative
            // values. Text "5" requests five transcripts for currContactID.
            if (!int.TryParse(custHistAmount.Text, out amountOfHistory) || amountOfHistory <= 0)
            {
                MessageBox.Show("You must enter a valid numeric value greater than zero");
            }
            else
            {
                SendReadCustomerHistory(amountOfHistory);
            }
        }

        private void ViewScreenPopClick(object sender, RoutedEventArgs e)
        {
            log.Info("View history button clicked");

            try
            {
                if (screenPops.SelectedIndex < 0)
                {
                    MessageBox.Show("No screenpop selected");
                    return;
                }
                // The location box is normally filled by ScreenpopsSelectionChanged, but the user
                // can edit it before launching.
                if (string.IsNullOrEmpty(screenpoplocation.Text))
                {
                    MessageBox.Show("Location cannot be empty");
                    return;
                }
                ScreenPop popTolaunch = screenPops.SelectedItem as ScreenPop;
                string locTolaunch = screenpoplocation.Text;

                // Text starting with "www" or "http" is treated as web content and handed to the
                // AddNewScreenPop subscriber. The "http" test also matches "https", so those
                // locations pass through unchanged.
                if ((locTolaunch.StartsWith("www") || locTolaunch.StartsWith("http")))

                {
                    if (!locTolaunch.StartsWith("http"))
                    {
                        locTolaunch = "http://" + locTolaunch;
                    }
                    AddNewScreenPop?.Invoke(locTolaunch, popTolaunch.name, currContactID);
                }
             else
                {
                    // Non-web locations are launched as local processes. A pop named notepad,
                    // matched without regard to case, opens notepad with the location text as its
                    // arguments.
                    if (popTolaunch.name.ToUpper().Equals("NOTEPAD"))
                    {
                        Process notepad = new Process();
                        notepad.StartInfo.FileName = "notepad";
                        // Replace removes every occurrence of "notepad " from the text, not just a
                        // leading one.
                        notepad.StartInfo.Arguments = locTolaunch.Replace("notepad ", "");
                        notepad.Start();
                    }
                    else
                    {
                        Process process = new Process();
                        // Any other pop starts the location text itself as the process file name.
                        process.StartInfo.FileName = screenpoplocation.Text;
                        process.Start();
                    }
                }
            }
            catch (Exception err)
            {
                log.Error("An exception occured in clicking screen pop launch", err);
            }
        }

        #endregion
        #region Ws sends

        //------------
        // new code to send via eventing mechanism instead of blocking
        // calls.
        //------------

        /// <summary>
        /// This should only be called when contextual data changes
        /// Makes sure the new data gets reflected when trying to consult
        /// </summary>
        private void SendGetDestinations()
        {
            // The nested initializer sets members of the body object the request already holds, so
            // only the guid is assigned here; the reply is handled later by
            // WsGetDestinationsHandler.
            var getDestinationsRequest = new GetDestinationsRequest()
            {
                apiVersion = JSapiVersion.CDAPI_V1,
                body =
                {
                    guid = currContactID,
                }
            };
            Wsock.Send(getDestinationsRequest);
        }

        /// <summary>
        /// Requests the customer history of the current contact
        /// </summary>
        /// <param name="amount">The number of historic transcripts to request</param>

        private void SendReadCustomerHistory(int amount)
        {
            // Asks for the given number of transcripts for the current contact; the reply is
            // handled by WsReadCustomerHistoryHandler, which also caches it per guid.
            var readCustomerHistoryRequest = new ReadCustomerHistoryRequest()
            {
                apiVersion = JSapiVersion.CDAPI_V1,
                body =
                {
                    amount = amount,
                    guid = currContactID,
                }
            };
            Wsock.Send(readCustomerHistoryRequest);
        }


        #endregion
        /// <summary>
        /// Populates the transfer section with the received skillsets and their agents
        /// </summary>
        private void PopulateSidebar(CDContactCentreSkillset[] queueData)
        {
            try
            {
                //check for any consult states and handle any loading state
                //shold always be one of these
                long guidToRefresh = -1;
                // Gives the first contact found in LOADING, or -1 when none is loading, for
                // example after the refresh button, which does not set LOADING. With -1 the next
                // line records a LOADED entry under key -1.
                guidToRefresh = CheckConsultStateIfLoading();

                // The removal and re-add set this entry's consult state to LOADED.
                consultStates.Remove(guidToRefresh); consultStates.Add(guidToRefresh, ConsultState.LOADED);

                // Both branches enable the same controls; only the blind-transfer label and button
                // differ, and EnableBlindTransfer also makes them visible.
                if (AllowBlindTransfer())
                {
                    cbSkillsets.IsEnabled = true;
                    lbAgents.IsEnabled = true;
                    btnRefresh.IsEnabled = true;
                    btnConsult.IsEnabled = true;
                    btnCancel.IsEnabled = true;
                    lBlindTransfer.IsEnabled = true;
                    btnBlindtransfer.IsEnabled = true;
                    EnableBlindTransfer();

                    log.Info("Enabled blind transfers");
                }
                else
                {
                    cbSkillsets.IsEnabled = true;
                    lbAgents.IsEnabled = true;
                    btnRefresh.IsEnabled = true;
                    btnConsult.IsEnabled = true;
                    btnCancel.IsEnabled = true;
                    lBlindTransfer.IsEnabled = false;
                    btnBlindtransfer.IsEnabled = false;
                    log.Info("Blind transfer not enabled");
                }
                //if we have queue data we update the skillsets and their agents
                if (queueData != null)
                {
                    // Rebuilds the skillset combo with an "--All Agents--" entry holding the
                    // agents of every queue combined, followed by each queue that has at least one
                    // agent. For example, queues A [1,2], B [] and C [2] give All (1,2,2), A, C.
                    cbSkillsets.Items.Clear();
                    CDContactCentreSkillset bulkedSkillset = new CDContactCentreSkillset();
                    List<CDContactCenterAgent> bulkedAgentList = new List<CDContactCenterAgent>();
                    bulkedSkillset.name = "--All Agents--";
                    foreach (CDContactCentreSkillset contactCentreSkillset in queueData)
                    {
                        bulkedAgentList.AddRange(contactCentreSkillset.agents);
                        if (contactCentreSkillset.agents.Length > 0)
                        {
                            cbSkillsets.Items.Add(contactCentreSkillset);
                        }
                    }

                    //if no agents we should enquire
                    if (bulkedAgentList.Count == 0)
                    {
                        gInitiateTransfer.Visibility = Visibility.Visible;
                        gLoadingConsult.Visibility = Visibility.Hidden;
                       
                        consultStates.Remove(currContactID);
                        consultStates.Add(currContactID, ConsultState.NONE);
                        MessageBox.Show("No agents are currently available");
                        return;
                    }
                    bulkedSkillset.agents = bulkedAgentList.ToArray();
                    // The combined entry is kept at index 0, which BtnBlindtransferClick rejects
                    // as "no skillset selected".
                    cbSkillsets.Items.Insert(0, bulkedSkillset);

                    // Selecting index 0 raises CbSkillsetsSelectionChanged, which fills the agent
                    // list from the combined entry.
                    cbSkillsets.SelectedIndex = 0;
                }

                // Reached when there were agents to show: the loading grid and info panel give way
                // to the transfer grid.
                gLoadingConsult.Visibility = Visibility.Hidden;
                spInfo.Visibility = Visibility.Hidden;
                gTransfer.Visibility = Visibility.Visible;
            }
            catch (Exception err)
            {
                log.Error("An exception occured in PopulateSidebar", err);
            }
        }

        private void BtnObserveClick(object sender, RoutedEventArgs e)
        {
            log.Info("Observe button clicked");
            try
            {
                // Items in chatData are ChatNew entries added by CbAgentsSelectionChanged; a
                // ringing chat is refused before any CCT call is made.
                if (chatData.SelectedIndex < 0)
                {
                    MessageBox.Show("No agent chat selected");
                    return;
                }

                ChatNew selectedChat = chatData.SelectedItem as ChatNew;
                if (selectedChat.status == TerminalConnectionState.Ringing)
                {
                    MessageBox.Show("Cannot observe chat in a ringing state");
                    return;
                }

                ChatObserve(selectedChat.chatContact);
            }
            catch (Exception err)
            {
                log.Error("An exception occured in btnObserve_Click", err);
            }
        }

        #region Timer handling (Started by Supervisor tab update event and ticks every 5 secs when user is on the tab)

        /// <summary>
        ///     Kicks off the subscription to agent data
        /// </summary>
        private void StartAgentDataRequestTimedWork()
        {
            log.Info("Starting subscription to agent data");
            // The interval is in milliseconds, so 5000 requests agent data every five seconds.
            agentDataRequestTimer.Interval = 5000; //if we update agents every N seconds
            // Removing before adding keeps exactly one Tick handler even when this method runs
            // more than once.
            agentDataRequestTimer.Tick -= AgentDataRequestTimerTick;
            agentDataRequestTimer.Tick += AgentDataRequestTimerTick;
            //Start the timer
            agentDataRequestTimer.Start();
        }

        /// <summary>
        ///     Cease timer operations
        /// </summary>
        public void StopAgentDataRequestTimedWork()
        {
            log.Info("Stopping subscription to agent data");
            agentDataRequestTimer.Stop();
        }

        /// <summary>
        ///     Gets the agent chats upon timer tick
        /// </summary>
        private void AgentDataRequestTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped while the request is sent and then restarted, so each
            // five-second interval counts from after the send. The Enabled test skips a tick that
            // arrives after StopAgentDataRequestTimedWork.
            try
            {
                lock (agentDataRequestTimer)
                {
                    if (agentDataRequestTimer.Enabled)
                    {
                        //stop the timer so the action doesnt get executed twice
                        agentDataRequestTimer.Stop();
                        SendAgentDataRequest();
                        //Restart the timer
                        agentDataRequestTimer.Start();
                    }
                }
            }
            catch (Exception err)
            {
                log.Error("An exception occured in agentDataRequestTimer_Tick", err);
            }
        }

        private void SendAgentDataRequest()
        {
            try
            {
                // When the socket is closed or not logged in, the tick sends nothing and the timer
                // carries on.
                if (Wsock.isOpen && Wsock.loggedIn)
                {
                    var agentDataRequest = new AgentDataRequest()
                    {
                        apiVersion = JSapiVersion.CDAPI_V1
                    };
                    Wsock.Send(agentDataRequest);
                }
            }
            catch (Exception err)
            {
                log.Error("An exception occured in sendAgentDataRequest", err);
            }
        }

        #endregion

        public static ITerminal GetCorrectWebCommsTerminal()
        {
            // Scans every terminal of the CCT session. The loop does not break, so the last
            // terminal whose ContactTypes contains "Web_Communications" is returned, or null if
            // none does.
            ITerminal terminalToUse = null;
            var terminals = CCTConnector.GetCCTSession().Terminals;
            foreach (ITerminal terminal in terminals)
            {
             
                log.Info("Found a terminal " + terminal.ToString() + " with types - " + terminal.ContactTypes);

                var types = terminal.ContactTypes;
                // Array.IndexOf returns -1 when the type is absent, so only a terminal listing
                // that exact type is chosen.
                var webCommsIndex = Array.IndexOf(types, "Web_Communications");
                if (webCommsIndex > -1)
                {
                    log.Info("Setting this to the correct terminal");
                    terminalToUse = terminal;
                }
               
            }
            return terminalToUse;
        }

        public void ChatObserve(IContact contact)
        {
            try
            {
                log.Info("Observe: Calling CCT method");
                // Steps run in order: find the terminal, observe through CCT, store the
                // connection, send the OBSERVE join request, add the contact to the sidebar, then
                // raise the event. Any exception stops the remaining steps and is logged.
                var terminalToUse = GetCorrectWebCommsTerminal();
                if (terminalToUse == null)
                {
                    log.Error("Could not find Web_Communications CCT terminal");
                    MessageBox.Show("Could not find Web_Communications CCT terminal");
                    return;
                }

                IConnection conn = contact.Observe(terminalToUse, CCTConnector.GetCCTAddress());
                // The connection is stored under the contact ID so ChatBarge can later find the
                // address to barge on.
                CCTConnector.observingChats.Add(contact.ID, conn);

                log.Info("Observe: Sending JSON request");
                // The CCT contact ID is converted to the long guid that the socket request
                // carries.
                var observeRequest = new AgentJoinRoomRequest()
                {
                    apiVersion = JSapiVersion.CDAPI_V1,
                    body =
                    {
                        joinType = JSjoinType.OBSERVE,
                        guid = Convert.ToInt64(contact.ID)
                    }
                };
                Wsock.Send(observeRequest);

                Contact cctContact = new Contact(contact);

                log.Info("Observe: Adding contact details to sidebar");
                // Adding the details also selects the observed contact, so currContactID becomes
                // its id.
                AddContactDetails(cctContact);

                log.Info("Observe: Firing observe event");
                if (ObserveContactEvent != null)
                {
                    ObserveContactEvent(cctContact);
                }
            }
            catch (MissingContactTypeException err)
            {
                log.Info("MissingContactTypeException - " + err);
            }
            catch (Exception err)
            {
                log.Info("Failed to observe - " + err);
            }
        }

        public void ChatBarge(IContact contact, string guid)
        {
            try
            {
                // Barging is possible only on a chat this client is already observing; for any
                // other guid the method does nothing, silently.
                if (CCTConnector.observingChats.ContainsKey(guid))
                {
                    var terminalToUse = GetCorrectWebCommsTerminal();
                    if (terminalToUse == null)
                    {
                        log.Error("Could not find Web_Communications CCT terminal");
                        MessageBox.Show("Could not find Web_Communications CCT terminal");
                        return;
                    }
                    // BargeIn reuses the address of the stored observe connection. No socket
                    // request is sent here and no sidebar details are added.
                    contact.BargeIn(terminalToUse, CCTConnector.observingChats[guid].Address);
                    Contact cctContact = new Contact(contact);

                    if (BargeContactEvent != null)
                    {
                        BargeContactEvent(cctContact);
                    }
                }
            }
            catch (Exception err)
            {
                log.Info("failed to barge - " + err);
            }
        }

        #region Blind transfer, consult etc methods

        private void EnableBlindTransfer()
        {
            btnBlindtransfer.Visibility = Visibility.Visible;
            lBlindTransfer.Visibility = Visibility.Visible;
        }

        private bool AllowBlindTransfer()
        {
            // Reflects the allowTransferToSkillset flag from the most recent destinations
            // notification.
            return Globals.AllowBlindTransfer;
        }

        /// <summary>
        ///     User control call back to the event handler to handle the event
        /// </summary>
        private void BtnBlindtransferClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Index 0 is the "--All Agents--" entry built by PopulateSidebar, which is not a
                // real skillset to transfer to.
                if (cbSkillsets.SelectedIndex == 0)
                {
                    MessageBox.Show(StringResources.SidebarNoSkillsetSelected);
                    return;
                }
                // Details are dropped before the request is sent. currContactID is left unchanged,
                // so the operation below still targets this contact.
                RemoveContactDetails(currContactID);
                CDContactCentreSkillset skillsetTotransferTo = cbSkillsets.SelectedItem as CDContactCentreSkillset;

                if (BlindTransferRequested != null)
                {
                    BlindTransferRequested(skillsetTotransferTo);
                }
                //Send transferrequest
                SendAgentOperation(currContactID, JSdestinationType.SKILLSET, skillsetTotransferTo.ID.ToString());
            }
            catch (Exception err)
            {
                log.Error("An exception occured completing blind transfer", err);
            }
        }

        /// <summary>
        ///     User control call back to the event handler to handle the event
        /// </summary>
        private void BtnConsultClick(object sender, RoutedEventArgs e)
        {
            try
            {
                CDContactCenterAgent selectedAgent = lbAgents.SelectedItem as CDContactCenterAgent;
                if (selectedAgent == null)
                {
                    MessageBox.Show(StringResources.SidebarNoAgentSelected);
                    return;
                }
                // The agent's logonID is checked against the list kept by
                // AllowRequestToConsultAnAgent for the current contact.
                if(notAllowedConsult.ContainsKey(currContactID))
                {
                    log.Info("Found map in not allowed to consult map");
                    List<string> idsNotToConsult = notAllowedConsult[currContactID];
                    if(idsNotToConsult.Contains(selectedAgent.logonID))
                    {
                        log.Info("Cannot consult with this agent");
                        MessageBox.Show("Cannot consult with this agent as they are already in the room");
                        return;
                    }
                    log.Info("Can consult with this agent");
                }

                if (AgentConsultRequested != null)
                {
                    // Subscribers receive the logonID parsed as an int, while the operation
                    // request below sends the same id as the original string.
                    AgentConsultRequested(int.Parse(selectedAgent.logonID));
                }
                btnInitiateTransfer.IsEnabled = false;
                Reset(false);

                // Rebuilds the current contact's info grid and transfer area from its cached
                // details and consult state.
                SetContactDetails(currContactID);

                //Send transfer request
                SendAgentOperation(currContactID, JSdestinationType.AGENT, selectedAgent.logonID);
            }
            catch (Exception err)
            {
                log.Error("An exception occured consulting", err);
            }
        }

        private void SendAgentOperation(long currentGuid, JSdestinationType destType, string destId)
        {
            try
            {
                // A single request type serves both transfer kinds: destinationType tells SKILLSET
                // from AGENT, and destinationId is the skillset ID or the agent logonID.
                var transferOperationRequest = new AgentOperationRequest()
                {
                    apiVersion = JSapiVersion.CDAPI_V1,
                    body =
                    {
                        guid = currentGuid,
                        destinationType = destType,
                        destinationId = destId
                    }
                };
                Wsock.Send(transferOperationRequest);
            }
            catch (Exception err)
            {
                log.Error("An exception occured during the agent operation request", err);
            }
        }

        /// <summary>
        ///     User control call back to the event handler to handle the event
        /// </summary>
        private void BtnRefreshClick(object sender, RoutedEventArgs e)
        {
            try
            {
                //Grey out all of the optins until the refresh has happened
                cbSkillsets.IsEnabled = false;
                lbAgents.IsEnabled = false;
                btnRefresh.IsEnabled = false;
                btnConsult.IsEnabled = false;
                btnCancel.IsEnabled = false;
                btnBlindtransfer.IsEnabled = false;
                lbAgents.Items.Clear();

                SendGetDestinations();
            }
            catch (Exception err)
            {
                log.Error("An exception occured refreshing", err);
            }
        }

        /// <summary>
        ///     User control call back to the event handler to handle the event
        /// </summary>
        private void CbSkillsetsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Fires with -1 while the combo is being cleared; that case is skipped.
            if (cbSkillsets.SelectedIndex < 0)
            {
                return;
            }
            CDContactCentreSkillset skillsetToShow = cbSkillsets.SelectedItem as CDContactCentreSkillset;
            if (skillsetToShow != null)
            {
                lbAgents.Items.Clear();
                CDContactCenterAgent[] agents = skillsetToShow.agents;
                foreach (var agent in agents)
                {
                    // The logged-in agent is left out of the list, comparing the parsed logonID
                    // with Globals.agentID.
                    if (long.Parse(agent.logonID) != Globals.agentID)
                    {
                        // The combined entry can hold the same agent more than once; Contains
                        // compares using the agent type's Equals and skips repeats.
                        if (lbAgents.Items.Contains(agent))
                        {
                            log.Debug("List already contains agent");
                            continue;
                        }
                        lbAgents.Items.Add(agent);
                    }
                }
            }
        }

        public void EnableConsult(bool enable)
        {
            // Turning consult off also resets the transfer area back to the initiate button.
            btnInitiateTransfer.IsEnabled = enable;

            if (!enable)
            {
                Reset(false);
            }
        }

        #endregion

        /// <summary>
        /// Displays the screenpops setup for the current agent
        /// </summary>
        public void AddScreenPops(ScreenPopsNotification notification)
        {
            try
            {
                //nasty but need to update the UI on the UI thread
                List<ScreenPopsNotification.ScreenPops> listOfScreenPops = notification.body.screenPops;
                log.Info("Received customer historical transcripts notification");
                Dispatcher.Invoke(() =>
                {
                    screenPops.Items.Clear();
                    if (listOfScreenPops.Count > 0)
                    {
                        screenPopTab.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        screenPopTab.Visibility = Visibility.Collapsed;
                        return;
                    }

                    bool forceOpened = false;
                    List<ScreenPop> pops = new List<ScreenPop>();
                    foreach (ScreenPopsNotification.ScreenPops receivedPop in listOfScreenPops)
                    {
                        var pop = new ScreenPop();
                        pop.name = receivedPop.name;
                        pop.location = receivedPop.path;
                        pop.forceOpen = receivedPop.forceLaunch;
                        if (pop.forceOpen)
                        {
                            forceOpened = true;
                            string locTolaunch = pop.location;

                            if ((locTolaunch.StartsWith("www") || locTolaunch.StartsWith("http")))
                            {
                                // Forced web pops get %VALUE% replaced by currContactID, not by
                                // the notification guid; for example, a location ending in %VALUE%
                                // with contact 1234 ends in 1234.
                                locTolaunch = locTolaunch.Replace("%VALUE%", currContactID.ToString());
                                if (!locTolaunch.StartsWith("http"))
                                {
                                    locTolaunch = "http://" + locTolaunch;
                                }
                                AddNewScreenPop?.Invoke(locTolaunch, pop.name, notification.body.guid);
                            }
                            else
                            {
                                // Forced non-web pops start their location directly as a process,
                                // without any %VALUE% substitution.
                                Process process = new Process();
                                process.StartInfo.FileName = locTolaunch;
                                process.Start();
                            }
                        }
                        pops.Add(pop);
                        // Pops are shown in the list even when the notification's guid is not the
                        // contact currently on screen.
                        screenPops.Items.Add(pop);
                    }

                    // Dictionary.Add throws if this guid already has pops cached; the exception
                    // passes out through Dispatcher.Invoke to the catch below, after the list has
                    // already been filled.
                    contactScreenpop.Add(notification.body.guid, pops);
                    if (forceOpened)
                    {
                        ForceChatExtraOpen?.Invoke();
                    }
                });
            }
            catch (Exception err)
            {
                log.Error("Exception populating screenpops", err);
            }
        }

        #region for new supervisor tab
        /// <summary>
        /// On first load the user has hit the supervisor tab so build out the combobox of
        /// agents and this we can start observing from this point on
        /// </summary>
        /// <param name="listOfAgents"></param>
        private void SupervisorTabUpdateAgents(Dictionary<string, SupervisedAgentNew> listOfAgents)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    // Clearing the combo fires CbAgentsSelectionChanged with -1. The old selection
                    // is then restored by position, not by agent, so a changed agent order can
                    // leave a different agent selected.
                    var previousIndex = cbAgents.SelectedIndex;
                    cbAgents.Items.Clear();
                    foreach (var agent in listOfAgents.Values)
                    {
                        cbAgents.Items.Add(agent);
                    }
                    SupervisedAgentNew allAgents = new SupervisedAgentNew();
                    allAgents.agentFullName = "--All Agents--";
                    // A placeholder agent at index 0 means "all agents"; CbAgentsSelectionChanged
                    // treats any index below 1 as that view.
                    cbAgents.Items.Insert(0, allAgents);
                    if (previousIndex < 0)
                    {
                        cbAgents.SelectedIndex = 0;
                    }
                    else
                    {
                        cbAgents.SelectedIndex = previousIndex;
                    }
                }
                catch (Exception err)
                {
                    log.Error("Failed to update supervisor tab", err);
                }
            });
        }

        /// <summary>
        /// Update the supervisor tab and kick of timmer if necessary
        /// </summary>
        /// <param name="listOfAgents"></param>
        private void SupervisorTabUpdate(Dictionary<string, SupervisedAgentNew> listOfAgents)
        {
            // The combo is rebuilt on every update, but the polling timer starts only once, until
            // Reset clears the flag.
            SupervisorTabUpdateAgents(listOfAgents);
            Dispatcher.Invoke(() =>
            {
                try
                {
                    if (!hasKickedOfAgentDataRequestTimer)
                    {
                        StartAgentDataRequestTimedWork();
                        hasKickedOfAgentDataRequestTimer = true;
                    }
                }
                catch (Exception err)
                {
                    log.Error("Failed to update supervisor tab", err);
                }
            });
        }

        private long CheckConsultStateIfLoading()
        {
            // Returns the first LOADING key in the dictionary's enumeration order, or -1 when no
            // contact is loading.
            foreach (KeyValuePair<long, ConsultState> pair in consultStates)
            {
                if (pair.Value == ConsultState.LOADING)
                {
                    return pair.Key;
                }
            }
            return -1;
        }

        enum ConsultState
        {
            /// <summary>
            /// NONE shows the initiate button, LOADING shows the loading grid while destinations
            /// are requested, and LOADED means the destinations reply has arrived.
            /// </summary>
            NONE,
            LOADING,
            LOADED
        }

        private void ScreenpopsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                if (screenPops.SelectedIndex < 0)
                {
                    return;
                }
                // The location box is filled from the selected pop, with %VALUE% replaced by
                // currContactID; for example, "…%VALUE%" with contact 1234 becomes "…1234".
                screenpoplocation.Text = "";
                //Only want to do this when we know this combobox is not empty
                ScreenPop selectedPop = screenPops.SelectedItem as ScreenPop;
                if (selectedPop != null)
                {
                    string location = selectedPop.location;
                    if (location.Contains("%VALUE%"))
                    {
                        location = location.Replace("%VALUE%", currContactID.ToString());
                    }
                    screenpoplocation.Text = location;

                }
            });
        }

        private void CbAgentsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                // Index 0, the placeholder, or -1 shows every chat of every agent from
                // CCTEntities.listOfMyAgents and hides the single-agent grid.
                if (cbAgents.SelectedIndex < 1)
                {
                    chatData.Items.Clear();
                    //hide agent row not visible because we want to show all rows
                    agentDataGrid.Visibility = Visibility.Collapsed;
                    //get all selected chats and slam them in
                    foreach (var agent in CCTEntities.listOfMyAgents.Values)
                    {
                        foreach (var chat in agent.agentChats.Values)
                        {
                            chatData.Items.Add(chat);
                        }
                    }
                }
                else
                {
                    chatData.Items.Clear();
                    SupervisedAgentNew selectedAgent = cbAgents.SelectedItem as SupervisedAgentNew;
                    if (selectedAgent != null)
                    {
                        // A real agent is shown as the only row of the agent grid, and only that
                        // agent's chats are listed.
                        agentDataGrid.Visibility = Visibility.Visible;
                        agentDataGrid.Items.Clear();
                        agentDataGrid.Items.Add(selectedAgent);

                        //add the chats for this agent
                        foreach (var chat in selectedAgent.agentChats.Values)
                        {
                            chatData.Items.Add(chat);
                        }
                    }
                }
            });
        }

        #endregion

    }
}

/*
 * Hosts one contact in a WPF tab. The main chat pane sits in column 0 of gContentGrid. A second
 * pane (consult, conference whisper or barge whisper) can be added in column 1. The constructors
 * choose the layout: an email contact, a history transcript looked up by guid, or a live chat that
 * is either normal or a consult receiver. Clicks on the panes' buttons come back to handlers here.
 * These send requests through EncoderDecoder.Wsock and then raise this tab's events so the owner
 * can react. ConsultWindow, consultContact, consultedAgent and LeaveReason are shared across the
 * handlers, and RemoveConsultWindow only hides the second pane, so later handlers can still read
 * it.
 */
#pragma warning disable 1591

namespace CustomDesktop {
    using static CustomDesktop.CDEntities;
    using EncoderDecoder.Notifications;
    using EncoderDecoder.Requests;
    using log4net;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;

    /// <summary>
    /// UcChatTab.xaml
    /// </summary>
    public partial class UcChatTab : TabItem, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// The contact this tab represents. Constructors set it, and ConferenceComplete and
        /// TransferComplete replace it through the Contact property.
        /// </summary>
        private Contact contact = null;
        /// <summary>
        /// Contact for the second pane. Each Add*Window method overwrites it with the contact it is
        /// given.
        /// </summary>
        private Contact consultContact = null;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Grid column that every second pane is placed in. RemoveConsultWindow deletes the column
        /// definition at this index, while column 0 always holds ChatWindow.
        /// </summary>
        private const int CONSULT_WINDOW_COLUMN_INDEX = 1;
        /// <summary>
        /// Every tab-level delegate passes the tab itself, so one handler can serve many tabs. The
        /// exception is ChatWindowTypeChange, which passes the window's event args through.
        /// </summary>
        public delegate void emailClose(UcChatTab chatTab);
        public delegate void CompleteConference(UcChatTab chatTab);
        public delegate void CompleteTransfer(UcChatTab chatTab);
        public delegate void closed(UcChatTab chatTab);
        public delegate void historyClosed(UcChatTab chatTab);
        public delegate void consultClosed(UcChatTab chatTab);
        public delegate void nonOriginatingConsultClosed(UcChatTab chatTab);
        public delegate void activeConfConsultClosed(UcChatTab chatTab);
        public delegate void activeConfClosed(UcChatTab chatTab);
        public delegate void observeClosed(UcChatTab chatTab);
        public delegate void bargeWhisperClosed(UcChatTab chatTab);
        public delegate void passiveConfClosed(UcChatTab chatTab);
        public delegate void inClosedReasonState(UcChatTab chatTab);
        public delegate void ChatWindowTypeChange(ChatWindowTypeChangeEventArgs e);
        public delegate void Barge(UcChatTab chatTab);
        /// <summary>
        /// Each event below is raised only after a null check, and only after the handler that
        /// raises it has done its own sends and layout changes.
        /// </summary>
        public event emailClose EmailClose;
        public event CompleteConference CompleteConferenceEvent;
        public event CompleteTransfer CompleteTransferEvent;
        public event closed ChatClosed;
        public event historyClosed HistoryClosed;
        public event consultClosed OriginatingConsultClosed;
        public event nonOriginatingConsultClosed NonOriginatingConsultClosed;
        public event activeConfConsultClosed ActiveConfConsultClosed;
        public event activeConfClosed ActiveConfClosed;
        public event observeClosed ObserveClosed;
        public event bargeWhisperClosed BargeWhisperClosed;
        public event passiveConfClosed PassiveConfClosed;
        public event inClosedReasonState ClosedReasonState;
        public event ChatWindowTypeChange WindowTypeChange;
        public event Barge BargeEvent;

        /// <summary>
        /// Converted to a string and sent as the destination ID when a conference or transfer is
        /// completed from the consult pane.
        /// </summary>
        public long consultedAgent;

        /// <summary>
        /// Main pane in column 0, created by every constructor.
        /// </summary>
        public UcChatWindow ChatWindow { get; private set; }

        /// <summary>
        /// Second pane. It stays null until an Add*Window method runs, and each such call replaces
        /// the reference with a new window.
        /// </summary>
        public UcChatWindow ConsultWindow { get; private set; }

        public Contact Contact {
            get { return this.contact; }
            set { this.contact = value; }
        }

        public Contact ConsultContact {
            get { return this.consultContact; }
            set { this.consultContact = value; }
        }

        /// <summary>
        /// Set to AGENT_TRANSFER, AGENT_CONSULT or CLOSING_CONTACT by the close and transfer
        /// handlers, before the matching event is raised.
        /// </summary>
        public leaveReason LeaveReason { get; set; }

        public bool PendingConsult { get; set; }

        /// <summary>
        /// Passed to each UcChatWindow built by this tab. Only the two-argument constructor assigns
        /// it, and it does so before any window is created.
        /// </summary>
        public AgentJoinRoomNotification joinRoomDetails { get; set; }


        public bool IsCurrentTabInView { get; set; }


        public bool NotificationPending { get; set; }

        public UcChatTab(Contact contact) {
            this.InitializeComponent();

            this.contact = contact;

            this.PendingConsult = false;

            // ToUpper makes the subtype test ignore case, so "email" and "Email" both take the
            // email layout.
            if (contact.Intrinsics["CONTACTSUBTYPE"].ToUpper().Equals("EMAIL")) {
                this.Header = "Email: " + contact.ID;
                ChatWindow = new UcChatWindow(contact);
                ChatWindow.contactID = contact.ID;
                gContentGrid.Children.Add(ChatWindow);
                // Keeps the main pane at least 300 wide once a second column is added beside it.
                gContentGrid.ColumnDefinitions[0].MinWidth = 300;

                // Email tabs wire only the email close button. ChatClosed, ClosedReasonState and
                // WindowTypeChange are not forwarded for them.
                this.ChatWindow.btnEmailClose.Click += new RoutedEventHandler(this.BtnEmailCloseClick);
            }
            else {
                // A consult contact's window is built from ParentID with the CONSULT_RECEIVER
                // type, so it shows the parent chat. Other chats use the contact's own ID.
                if (contact.IsConsultContact())
                    ChatWindow = new UcChatWindow(contact.ParentID, UcChatWindow.WindowType.CONSULT_RECEIVER, this.joinRoomDetails);
                else
                    ChatWindow = new UcChatWindow(contact.ID, this.joinRoomDetails);

                // The header is read from the window's contactID rather than from contact.ID.
                this.Header = "Contact ID: " + ChatWindow.contactID;
                gContentGrid.Children.Add(ChatWindow);
                gContentGrid.ColumnDefinitions[0].MinWidth = 300;

                // These subscriptions re-raise the window's own events as this tab's events, as
                // the handlers below show.
                ChatWindow.ChatClosed += new UcChatWindow.closed(this.ChatWindowChatClosed);
                ChatWindow.btnClose.Click += new RoutedEventHandler(this.BtnCloseClick);
                ChatWindow.ClosedReasonState += new UcChatWindow.closedReasonState(this.ClosedReasonStateHandler);
                ChatWindow.WindowTypeChange += new UcChatWindow.windowTypeChange(this.WindowTypeChangeHandler);
            }
        }


        private void BtnEmailCloseClick(object sender, RoutedEventArgs e) {
            // Closes the email contact with a fixed comment before telling listeners, so
            // EmailClose handlers run after the close call returns.
            EmailManager emailManager = new EmailManager();
            emailManager.CloseContact(this.contact.ID.ToString(), "Closed comment", 0, false);

            if (EmailClose != null)
                EmailClose(this);
            
        }

        /// <summary>
        /// Used for history contacts
        /// </summary>
        /// <param name="guid"></param>
        public UcChatTab(long guid) {

            // A history tab has no contact, so this.contact stays null. Only the close button is
            // wired, to BtnCloseHistoryClick, and none of the handlers that read this.contact are
            // reachable from this tab.
            this.InitializeComponent();

            this.Header = "History: " + guid;
            ChatWindow = new UcChatWindow(guid);
            gContentGrid.Children.Add(ChatWindow);
            gContentGrid.ColumnDefinitions[0].MinWidth = 300;

            ChatWindow.btnClose.Click += new RoutedEventHandler(this.BtnCloseHistoryClick);
        }

        public UcChatTab(Contact contact, AgentJoinRoomNotification notification) {
            try {
                // Assigned before the windows are built, because the constructors below receive
                // joinRoomDetails as an argument.
                this.joinRoomDetails = notification;
                this.InitializeComponent();

                this.contact = contact;
                this.PendingConsult = false;

                if (contact.IsConsultContact())
                    ChatWindow = new UcChatWindow(contact.ParentID, UcChatWindow.WindowType.CONSULT_RECEIVER, this.joinRoomDetails);
                else
                    ChatWindow = new UcChatWindow(contact.ID, this.joinRoomDetails);

                this.Header = "Contact ID: " + ChatWindow.contactID;
                gContentGrid.Children.Add(ChatWindow);
                gContentGrid.ColumnDefinitions[0].MinWidth = 300;

                ChatWindow.ChatClosed += new UcChatWindow.closed(this.ChatWindowChatClosed);
                ChatWindow.btnClose.Click += new RoutedEventHandler(this.BtnCloseClick);
                // This constructor also wires the barge button, and it has no email branch.
                ChatWindow.btnBarge.Click += new RoutedEventHandler(this.BtnBargeClick);
                ChatWindow.ClosedReasonState += new UcChatWindow.closedReasonState(this.ClosedReasonStateHandler);
                ChatWindow.WindowTypeChange += new UcChatWindow.windowTypeChange(this.WindowTypeChangeHandler);
            }
            catch (Exception e) {
                log.Error(e);
                // A bare throw rethrows the logged exception with its original stack, so the
                // caller still sees the failure.
                throw;
            }
        }

        /// <summary>
        /// Relays the window's type change unchanged to subscribers of WindowTypeChange.
        /// </summary>
        private void WindowTypeChangeHandler(ChatWindowTypeChangeEventArgs e) {
            if (this.WindowTypeChange != null) {
                this.WindowTypeChange(e);
            }
        }

        /// <summary>
        /// The window's contactID argument is dropped, and the tab passes itself instead.
        /// </summary>
        private void ClosedReasonStateHandler(long contactID) {
            if (this.ClosedReasonState != null) {
                this.ClosedReasonState(this);
            }
        }

        /// <summary>
        /// Re-raises the window's ChatClosed with the tab as the argument.
        /// </summary>
        private void ChatWindowChatClosed(UcChatWindow chatWindow) {
            if (ChatClosed != null)
                ChatClosed(this);
        }

        #region Events

        /// <summary>
        /// The order matters here. AddBargeWhisperWindow must run before AmmendConferenceGUI and
        /// the btnPromote line, because both of those read ConsultWindow. The agent operation
        /// targets a contact, using the chat's own ID as the destination.
        /// </summary>
        private void BtnBargeClick(object sender, RoutedEventArgs e) {
            log.Info("Barging of " + this.contact.ID);

            if (this.BargeEvent != null)
                this.BargeEvent(this);

            AddBargeWhisperWindow(this.Contact);
            this.AmmendConferenceGUI(true);
            this.ConsultWindow.btnPromote.Visibility = Visibility.Hidden;

            SendAgentOperation(this.ChatWindow.contactID.Value, EncoderDecoder.Requests.BaseRequest.JSdestinationType.contact, this.ChatWindow.contactID.ToString());
        }

        private void BtnCompleteConferenceClick(object sender, RoutedEventArgs e) {
            try {
                log.Info("Completing Conference of " + this.contact.ID);

                // The consult pane's document is captured before the pane is replaced.
                // AddConferenceWhisperWindow below assigns a new ConsultWindow, so the old
                // transcript is reachable only through this local.
                FlowDocument history = this.ConsultWindow.ChatArea;

                RemoveConsultWindow();
                ChatWindow.SetType(UcChatWindow.WindowType.CONFERENCE);

                if (this.CompleteConferenceEvent != null)
                    this.CompleteConferenceEvent(this);
                AddConferenceWhisperWindow(this.contact);
                this.AmmendConferenceGUI(true);

                // Appends the captured consult transcript to the new whisper pane's ChatArea, so
                // the conversation stays visible after the switch.
                this.AddDocument(history, this.ConsultWindow.ChatArea);

                // ConsultWindow is now the whisper pane, which was built from
                // ChatWindow.contactID, so the conference request is keyed by the main chat's ID.
                // Any exception in this sequence is logged and not rethrown.
                SendAgentOperation(this.ConsultWindow.contactID.Value, EncoderDecoder.Requests.BaseRequest.JSdestinationType.conference, this.consultedAgent.ToString());
            }
            catch (Exception ex) {
                log.Error("Exception in complete conference click", ex);
            }

        }

        private void AddDocument(FlowDocument from, FlowDocument to) {
            try {
                log.Info("Copying chat box");
                // Copies the whole source document as one range. It is serialized to XamlPackage
                // in memory, then loaded into an empty range at the target's end, which appends
                // rather than replaces.
                TextRange source = new TextRange(from.ContentStart, from.ContentEnd);

                MemoryStream stream = new MemoryStream();
                source.Save(stream, System.Windows.DataFormats.XamlPackage);
                // Rewinds the stream, because Load reads from the current position, which sits at
                // the end just after Save.
                stream.Position = 0;

                TextRange target = new TextRange(to.ContentEnd, to.ContentEnd);
                target.Load(stream, System.Windows.DataFormats.XamlPackage);
            }
            catch (Exception) {
                // The exception object is not logged, and the target may be left unchanged.
                log.Error("Exception copying chat box");
            }
        }

        private void BtnCompleteTransferClick(object sender, RoutedEventArgs e) {
            log.Info("Completing transfer of " + this.contact.ID);

            RemoveConsultWindow();
            ChatWindow.EndChat();
            // LeaveReason is set before CompleteTransferEvent fires, so subscribers see
            // AGENT_TRANSFER.
            this.LeaveReason = leaveReason.AGENT_TRANSFER;

            if (this.CompleteTransferEvent != null)
                this.CompleteTransferEvent(this);

            // Still reads ConsultWindow after RemoveConsultWindow, which works because that method
            // only collapses the pane and keeps the reference.
            SendAgentOperation(this.ConsultWindow.contactID.Value, EncoderDecoder.Requests.BaseRequest.JSdestinationType.agent, this.consultedAgent.ToString());
        }

        /// <summary>
        /// Builds an AgentOperationRequest for the given guid and destination, then sends it. Any
        /// failure in building or sending is logged and not rethrown.
        /// </summary>
        private void SendAgentOperation(long currentGuid, EncoderDecoder.Requests.BaseRequest.JSdestinationType destType, string destId) {
            try {
                EncoderDecoder.Requests.AgentOperationRequest request = new EncoderDecoder.Requests.AgentOperationRequest();
                request.apiVersion = EncoderDecoder.Requests.BaseRequest.JSapiVersion.value;
                request.body.guid = currentGuid;
                request.body.destinationType = destType;
                request.body.destinationId = destId;

                EncoderDecoder.Wsock.Send(request);
            }
            catch (Exception e) {
                log.Error("An exception occured during the agent operation request", e);
            }
        }

        /// <summary>
        /// Each call adds another column definition, and the pane is always placed at
        /// CONSULT_WINDOW_COLUMN_INDEX.
        /// </summary>
        public void AddConsultWindow(Contact consultContact) {
            log.Info("Adding consult window for " + this.contact.ID);

            this.consultContact = consultContact;

            gContentGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { MinWidth = 300 });

            // Built from ChatWindow.contactID.Value, so the consult pane shares the main chat's
            // ID. Value throws InvalidOperationException if contactID holds no value.
            ConsultWindow = new UcChatWindow(ChatWindow.contactID.Value, UcChatWindow.WindowType.CONSULT_ORIGINATOR, this.joinRoomDetails);
            ConsultWindow.ShowTransferControls();
            Grid.SetColumn(ConsultWindow, CONSULT_WINDOW_COLUMN_INDEX);
            gContentGrid.Children.Add(ConsultWindow);

            // Only close, complete-conference and complete-transfer are wired for a consult pane.
            ConsultWindow.btnClose.Click += new RoutedEventHandler(this.BtnCloseConsultClick);
            ConsultWindow.btnCompleteConference.Click += new RoutedEventHandler(this.BtnCompleteConferenceClick);
            ConsultWindow.btnCompleteTransfer.Click += new RoutedEventHandler(this.BtnCompleteTransferClick);
        }

        /// <summary>
        /// Uses the same layout steps as AddConsultWindow but with the CONFERENCE_WHISPER type.
        /// Drop and promote are wired instead of the transfer controls.
        /// </summary>
        public void AddConferenceWhisperWindow(Contact consultContact) {
            log.Info("Adding conference whisper window for " + this.contact.ID);

            this.consultContact = consultContact;

            gContentGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { MinWidth = 300 });

            ConsultWindow = new UcChatWindow(ChatWindow.contactID.Value, UcChatWindow.WindowType.CONFERENCE_WHISPER, this.joinRoomDetails);
            Grid.SetColumn(ConsultWindow, CONSULT_WINDOW_COLUMN_INDEX);
            gContentGrid.Children.Add(ConsultWindow);

            ConsultWindow.btnDrop.Click += new RoutedEventHandler(this.BtnDropClick);
            ConsultWindow.btnPromote.Click += new RoutedEventHandler(this.BtnPromoteClick);
        }

        /// <summary>
        /// The barge contact is stored in consultContact, and the pane gets the same drop and
        /// promote wiring as a conference whisper.
        /// </summary>
        public void AddBargeWhisperWindow(Contact bargeContact) {
            log.Info("Adding barge whisper window for " + this.contact.ID);

            this.consultContact = bargeContact;

            gContentGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { MinWidth = 300 });

            ConsultWindow = new UcChatWindow(ChatWindow.contactID.Value, UcChatWindow.WindowType.BARGE_WHISPER, this.joinRoomDetails);
            Grid.SetColumn(ConsultWindow, CONSULT_WINDOW_COLUMN_INDEX);
            gContentGrid.Children.Add(ConsultWindow);

            ConsultWindow.btnDrop.Click += new RoutedEventHandler(this.BtnDropClick);
            ConsultWindow.btnPromote.Click += new RoutedEventHandler(this.BtnPromoteClick);
        }

        /// <summary>
        /// Sends a drop request for this contact's ID and collapses the second pane. It then raises
        /// ActiveConfConsultClosed and returns the main pane to NORMAL, in that order.
        /// </summary>
        public void BtnDropClick(object sender, RoutedEventArgs e) {
            log.Info("Dropping conference passive agent");

            EncoderDecoder.Requests.AgentDropPassiveParticipantRequest request = new EncoderDecoder.Requests.AgentDropPassiveParticipantRequest();
            request.apiVersion = EncoderDecoder.Requests.BaseRequest.JSapiVersion.value;
            request.body.guid = this.contact.ID;
            EncoderDecoder.Wsock.Send(request);

            RemoveConsultWindow();

            if (ActiveConfConsultClosed != null)
                ActiveConfConsultClosed(this);
                
            ChatWindow.SetType(UcChatWindow.WindowType.NORMAL);
        }

        /// <summary>
        /// Only sends the owner-change request and changes no panes itself. The GUI is updated by
        /// SetAsConferenceOwner.
        /// </summary>
        public void BtnPromoteClick(object sender, RoutedEventArgs e) {
            log.Info("Promoting conference passive agent");

            AgentChangeConferenceOwnerRequest request = new AgentChangeConferenceOwnerRequest();
            request.apiVersion = EncoderDecoder.Requests.BaseRequest.JSapiVersion.value;
            request.body.guid = this.contact.ID;
            EncoderDecoder.Wsock.Send(request);
        }

        public void BtnCloseHistoryClick(object sender, RoutedEventArgs e) {
            log.Info("History close button clicked");

            if (this.HistoryClosed != null)
                this.HistoryClosed(this);
        }

        public void BtnCloseConsultClick(object sender, RoutedEventArgs e) {
            log.Info("Destination consult close button clicked");
            // A drop request is sent only while both the consulted agent and the customer are
            // still in the chat. The pane is collapsed and OriginatingConsultClosed raised either
            // way.
            if (!(ConsultWindow.agentLeftChat || ChatWindow.customerLeftChat)) {
                log.Info("Other agent & customer has not left chat so sending AgentDropPassiveParticipantRequest");
                EncoderDecoder.Requests.AgentDropPassiveParticipantRequest apr = new EncoderDecoder.Requests.AgentDropPassiveParticipantRequest();
                apr.apiVersion = EncoderDecoder.Requests.BaseRequest.JSapiVersion.value;
                apr.body.guid = this.contact.ID;
                EncoderDecoder.Wsock.Send(apr);
            }
            else {
                log.Info("Other agent or customer has left chat so not sending LeaveRoomRequest");
            }
            RemoveConsultWindow();

            if (this.OriginatingConsultClosed != null)
                this.OriginatingConsultClosed(this);
        }

        public void BtnCloseConfWhisperClick(object sender, RoutedEventArgs e) {
            log.Info("Close conf whisper button clicked");
            RemoveConsultWindow();

            if (this.ActiveConfConsultClosed != null)
                this.ActiveConfConsultClosed(this);
        }

        public void BtnCloseBargeWhisperClick(object sender, RoutedEventArgs e) {
            log.Info("Close barge whisper button clicked");
            RemoveConsultWindow();

            if (this.BargeWhisperClosed != null)
                this.BargeWhisperClosed(this);
        }

        public void BtnCloseClick(object sender, RoutedEventArgs e) {

            log.Info("Click close chat button - LeaveReason:" + this.LeaveReason);
            // New messages are disabled before any branch, so the pane stops accepting input
            // whatever close path follows.
            this.ChatWindow.DisableSendingNewMessages();

            if (ChatWindow.Type == UcChatWindow.WindowType.OBSERVE) {

                // An observer leaves the room only if neither the agent nor the customer has
                // already left.
                if (!(ChatWindow.agentLeftChat || ChatWindow.customerLeftChat)) {
                    log.Info("Other agent has not left chat so sending LeaveRoomRequest - ConsultReceiver");
                    EncoderDecoder.Requests.AgentLeaveRoomRequest leaveRoomRequest = new EncoderDecoder.Requests.AgentLeaveRoomRequest();
                    leaveRoomRequest.apiVersion = EncoderDecoder.Requests.BaseRequest.JSapiVersion.value;
                    leaveRoomRequest.body.guid = this.contact.ID;
                    EncoderDecoder.Wsock.Send(leaveRoomRequest);
                }

                if (this.ObserveClosed != null)
                    this.ObserveClosed(this);
            }
            else if (ChatWindow.Type == UcChatWindow.WindowType.BARGE) {

                // With both parties still present, a barge close quits the chat. Otherwise it
                // shows the closed-reason window. The second pane is collapsed in both cases,
                // which needs ConsultWindow to be non-null.
                if (!(ChatWindow.agentLeftChat || ChatWindow.customerLeftChat)) {
                    this.SendQuitChatRequest();
                }
                else {
                    ChatWindow.ShowClosedReasonWindow();
                }

                this.RemoveConsultWindow();

            }
            else {
                // Only a non-consult, non-conference chat with the customer still present quits
                // here. For example, a NORMAL chat with the customer present raises
                // ActiveConfClosed, sends the quit, and then reaches the final else with
                // CLOSING_CONTACT.
                if (!(ChatWindow.customerLeftChat || ChatWindow.Type == UcChatWindow.WindowType.CONSULT_RECEIVER || ChatWindow.Type == UcChatWindow.WindowType.CONFERENCE)) {
                    // The customer has not left the chat yet
                    if (this.ActiveConfClosed != null)
                        this.ActiveConfClosed(this);

                    this.SendQuitChatRequest();
                }

                // If the consult window is still open (conf, transfer, receiving barge) 
                if (ConsultWindow != null && ConsultWindow.Visibility == Visibility.Visible && ChatWindow.Type != UcChatWindow.WindowType.CONFERENCE) {
                    if (!ConsultWindow.agentLeftChat) {
                        log.Info("Other agent has not left consult - ConsultWindow still open and closing customer chat");
                    }
                    else {
                        log.Info("Think this shouldn't happen as when passive leaves consult the window is removed");
                        log.Info("Maybe case when he has left but originating hasn't closed their consult window yet");
                        log.Info("Other agent has left chat so not sending LeaveRoomRequest - ConsultWindow still open and closing customer chat?");
                    }

                    this.RemoveConsultWindow();

                    if (this.OriginatingConsultClosed != null)
                        this.OriginatingConsultClosed(this);
                }

                // In a conference, the owner closes the conference for everyone, while a non-owner
                // only leaves.
                if (ChatWindow.Type == UcChatWindow.WindowType.CONFERENCE) {
                    if (ChatWindow.ConferenceOwner)
                        this.EndConferenceAsActive();

                    if (!ChatWindow.ConferenceOwner)
                        this.EndConferenceAsPassive();

                }
                else if (ChatWindow.Type == UcChatWindow.WindowType.CONSULT_RECEIVER) {
                    // A barge that started while this agent was not already a consult receiver
                    // leaves by contact.ID, while the supervisor is still present. Every other
                    // consult-receiver case leaves by ParentID.
                    if (ChatWindow.IsBarge == true && ChatWindow.SupervisorLeftChat == false && ChatWindow.consultReceiverBeforeBarge == false) {
                        log.Info("Chat is a barge and supervisor hasn't left yet so sending leave room");
                        EncoderDecoder.Requests.AgentLeaveRoomRequest leaveRoomRequest = new EncoderDecoder.Requests.AgentLeaveRoomRequest();
                        leaveRoomRequest.apiVersion = EncoderDecoder.Requests.BaseRequest.JSapiVersion.value;
                        leaveRoomRequest.body.guid = this.contact.ID;
                        EncoderDecoder.Wsock.Send(leaveRoomRequest);
                    }
                    else if (
                        (ChatWindow.agentLeftChat == false || (ChatWindow.SupervisorLeftChat == false && ChatWindow.agentLeftChat == true)) &&
                        !ChatWindow.customerLeftChat) {
                        log.Info("Other agent has not left chat so sending LeaveRoomRequest - ConsultReceiver");
                        EncoderDecoder.Requests.AgentLeaveRoomRequest leaveRoomRequest = new EncoderDecoder.Requests.AgentLeaveRoomRequest();
                        leaveRoomRequest.apiVersion = EncoderDecoder.Requests.BaseRequest.JSapiVersion.value;
                        leaveRoomRequest.body.guid = this.contact.ParentID;
                        EncoderDecoder.Wsock.Send(leaveRoomRequest);
                    }
                    else {
                        log.Info("Other agent has left chat so not sending LeaveRoomRequest - ConsultReceiver");
                    }
                    // AGENT_CONSULT is set before NonOriginatingConsultClosed fires, so listeners
                    // see the reason.
                    this.LeaveReason = leaveReason.AGENT_CONSULT;

                    if (this.NonOriginatingConsultClosed != null)
                        this.NonOriginatingConsultClosed(this);
                }
                else {
                    this.LeaveReason = leaveReason.CLOSING_CONTACT;
                    // The closed-reason window appears only when the customer has already left.
                    if (ChatWindow.customerLeftChat)
                        ChatWindow.ShowClosedReasonWindow();
                }

            }
        }

        /// <summary>
        /// Collapses the whisper pane first. It then closes the conference if the customer is still
        /// present, or shows the closed-reason window if not, and raises ActiveConfClosed in both
        /// cases.
        /// </summary>
        private void EndConferenceAsActive() {

            this.RemoveConsultWindow();

            if (!ChatWindow.customerLeftChat) {

                EncoderDecoder.Requests.AgentConferenceCloseRequest request = new EncoderDecoder.Requests.AgentConferenceCloseRequest();
                request.apiVersion = EncoderDecoder.Requests.BaseRequest.JSapiVersion.value;
                request.body.guid = this.contact.ID;
                EncoderDecoder.Wsock.Send(request);
            }
            else {
                this.ChatWindow.ShowClosedReasonWindow();
            }

            if (this.ActiveConfClosed != null)
                this.ActiveConfClosed(this);
        }

        private void EndConferenceAsPassive() {

            // Reads ConsultWindow.agentLeftChat, so a passive close needs a whisper pane. The
            // leave request goes out only while both the whisper agent and the customer remain,
            // and this path does not collapse the pane.
            if (!ConsultWindow.agentLeftChat && !ChatWindow.customerLeftChat) {

                EncoderDecoder.Requests.AgentLeaveRoomRequest request = new EncoderDecoder.Requests.AgentLeaveRoomRequest();
                request.apiVersion = EncoderDecoder.Requests.BaseRequest.JSapiVersion.value;
                request.body.guid = this.contact.ID;

                EncoderDecoder.Wsock.Send(request);
            }

            if (this.PassiveConfClosed != null)
                this.PassiveConfClosed(this);
        }

        /// <summary>
        /// Updates the second pane's controls and the main pane's owner flag together, so the two
        /// stay in step. ConsultWindow must already exist.
        /// </summary>
        public void AmmendConferenceGUI(bool isOwner) {
            ConsultWindow.ShowConferenceControls(isOwner);
            ChatWindow.ConferenceOwner = isOwner;
        }

        public void SetAsConferenceOwner(bool isOwner) {
            if (isOwner) {
                log.Info("Writing that agent is now Active conference owner to chat window");
                // Writes a system line to the whisper pane, then refreshes the controls through
                // AmmendConferenceGUI.
                this.ConsultWindow.AppendAsSystemInfo("ConferenceOwner", "You have been promoted to conference owner");
            }
            else {
                log.Info("Writing that agent is now Passive conference owner to chat window");
                this.ConsultWindow.AppendAsSystemInfo("ConferenceOwner", "You are no longer the conference owner");
            }
            this.AmmendConferenceGUI(isOwner);
        }

        /// <summary>
        /// Quits the chat keyed by contact.ID and logs only after Send returns.
        /// </summary>
        private void SendQuitChatRequest() {
            EncoderDecoder.Requests.AgentQuitChatRequest quitRequest = new EncoderDecoder.Requests.AgentQuitChatRequest();
            quitRequest.apiVersion = EncoderDecoder.Requests.BaseRequest.JSapiVersion.value;
            quitRequest.body.guid = contact.ID;
            EncoderDecoder.Wsock.Send(quitRequest);
            log.Info("Sent QuitChatRequest for contact ID - " + contact.ID.ToString());
        }

        /// <summary>
        /// Hides the pane instead of removing it, so ConsultWindow keeps its reference and stays in
        /// Children. The visibility check stops a second call from deleting another column. For
        /// example, after AddConsultWindow there are 2 columns: the first call leaves 1, and a
        /// second call finds the pane Collapsed and does nothing.
        /// </summary>
        public void RemoveConsultWindow() {
            // test for already gone
            if (ConsultWindow.Visibility != Visibility.Collapsed) {
                ConsultWindow.Visibility = Visibility.Collapsed;
                gContentGrid.ColumnDefinitions.RemoveAt(CONSULT_WINDOW_COLUMN_INDEX);
            }
        }

        public void ConferenceComplete(Contact contact) {
            this.Contact = contact;
            // Registers this tab under the new contact's ID, then removes the entry that
            // MainWindow.consulting maps that ID to. The new contact must already have an entry in
            // consulting.
            MainWindow.chatrooms.Add(this.Contact.ID, this);
            MainWindow.chatrooms.Remove(MainWindow.consulting[this.Contact.ID]);
            // The main pane becomes a conference, and a whisper pane is added for the new contact.
            ChatWindow.SetType(UcChatWindow.WindowType.CONFERENCE);
            AddConferenceWhisperWindow(this.Contact);
        }

        public void TransferComplete(Contact contact) {
            this.Contact = contact;
            // Swaps in the transferred contact and resets the main pane to NORMAL, without
            // touching the second pane or the grid columns.
            ChatWindow.SetType(UcChatWindow.WindowType.NORMAL);
        }

        #endregion
    }
}

#pragma warning restore 1591

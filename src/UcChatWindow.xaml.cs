/*
 * A WPF user control that shows one customer contact as a chat pane, an email reader with reply
 * and forward views, or a wrap-up form, and switches between them by changing which of its grids
 * is visible. A join-room notification seeds it: the constructor copies its transcript, labels,
 * phrases and page-push URLs into the UI, and SetType then sets the buttons, colours and titles
 * for the window kind. Outgoing text, is-typing signals, page pushes and closed reasons go out
 * through Wsock and are echoed locally through the Append methods, which all feed two rich-text
 * writers. Closing runs in order: EndChat or ShowClosedReasonWindow move the state to
 * CLOSED_REASON, the submit handler sends the reason, and CloseConversation marks the window
 * FINISHED and raises ChatClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using EncoderDecoder;
using EncoderDecoder.Notifications;
using EncoderDecoder.Requests;


namespace CustomDesktop
{
    /// <summary>
    /// Interaction logic for UcChatWindow.xaml
    /// </summary>
    public partial class UcChatWindow : UserControl
    {


        /// <summary>
        /// Logger reference for the class.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger
            (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Run variable - always TRUE
        /// </summary>
        public bool run = true;

        /// <summary>
        /// Indicates if this chat window is of type 'normalMessage' or 'consult'
        /// </summary>
        private WindowType type = WindowType.NORMAL;

        /// <summary>
        /// Represents the state of the object
        /// </summary>
        private State state = State.WAITING;

        /// <summary>
        /// Contact ID indicating which chat window the object is referring to.
        /// </summary>
        public long? contactID { get; internal set; }

        /// <summary>
        /// Last know state of if the agent is typing or not.  This is for message we are sending.
        /// </summary>
        private bool lastTypingState = false;

        public bool ConferenceOwner { get; set; }

        /// <summary>
        /// Brush objects used to decorate the text for a new message for different users and system messages.
        /// </summary>
        private Brush systemTextBrush = Brushes.Indigo;
        /// <summary>
        /// Each sender kind gets a text and highlight pair, passed together to
        /// AppendToChatAreaWithColor. Customer lines are IndianRed on Ivory, this agent's own lines
        /// ForestGreen on Azure, whisper lines Black on DarkGray, and system lines Indigo on
        /// PaleVioletRed.
        /// </summary>
        private Brush systemHighlightBrush = Brushes.PaleVioletRed;
        private Brush otherAgentTextBrush = Brushes.Black;
        private Brush otherAgentHighlightBrush = Brushes.Transparent;
        private Brush consultAgentTextBrush = Brushes.Black;
        private Brush consultAgentHighlightBrush = Brushes.DarkGray;
        private Brush consultOtherAgentTextBrush = Brushes.Chartreuse;
        private Brush consultOtherAgentHighlightBrush = Brushes.DarkGray;
        private Brush thisAgentTextBrush = Brushes.ForestGreen;
        private Brush thisAgentHighlightBrush = Brushes.Azure;
        private Brush customerTextBrush = Brushes.IndianRed;
        private Brush customerHighlightBrush = Brushes.Ivory;
        /// <summary>
        /// SetType paints the whole control with consultBrush for CONSULT_ORIGINATOR,
        /// CONSULT_RECEIVER, CONFERENCE_WHISPER and BARGE_WHISPER windows, and with conferenceBrush
        /// for CONFERENCE and BARGE, so the window kind is visible from the background alone.
        /// </summary>
        private Brush consultBrush = Brushes.DarkSlateGray;
        private Brush conferenceBrush = Brushes.MediumSeaGreen;

        /// <summary>
        /// Images used to update the status indicator for the customer
        /// </summary>
        private BitmapImage greenStatus = new BitmapImage(new Uri("Images/green_status.png", UriKind.Relative));
        /// <summary>
        /// The constructor sets green, SetType sets yellow for a consult originator, and
        /// DisableSendingNewMessages sets red once sending stops; UpdateIconColourStatus picks
        /// among the three by name.
        /// </summary>
        private BitmapImage yellowStatus = new BitmapImage(new Uri("Images/yellow_status.png", UriKind.Relative));
        private BitmapImage redStatus = new BitmapImage(new Uri("Images/red_status.png", UriKind.Relative));


        /// <summary>
        /// Device icons chosen by GetConnectionType from the deviceType text in the join
        /// notification.
        /// </summary>
        private BitmapImage tablet = new BitmapImage(new Uri("Images/method_tablet.png", UriKind.Relative));
        private BitmapImage phone = new BitmapImage(new Uri("Images/method_phone.png", UriKind.Relative));
        private BitmapImage desktop = new BitmapImage(new Uri("Images/method_computer.png", UriKind.Relative));

        /// <summary>
        /// Timer object used to clear the 'Customer is typing' text
        /// </summary>
        private System.Windows.Forms.Timer isTypingTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Counts one-second ticks of isTypingTimer since the last is-typing notification;
        /// DisplayIsTyping resets it to zero and IsTypingTick hides the label when it reaches 5.
        /// </summary>
        private int timeCounter = 0;
        /// <summary>
        /// How long after its last notification each sender still counts as typing in
        /// UpdateIsTypingText; with 5 seconds, a customer notification at t=0 keeps 'Customer' in
        /// the label until just before t=5.
        /// </summary>
        private TimeSpan timeToDisplayIsTyping = new TimeSpan(0, 0, 5);

        /// <summary>
        /// One ToolTip instance is attached to both the status image and the customer label in the
        /// constructor, so setting its content changes the hint on both.
        /// </summary>
        private ToolTip custStatusTooltip = new ToolTip();

        /// <summary>
        /// Labels used for chat messages from the agent and customer.  Different resources may change
        /// these labels.
        /// </summary>
        public string agentLabel = "Agent(Defaulted)";
        /// <summary>
        /// ProcessResources replaces both labels with a bracketed form, e.g.
        /// '[Customer(Defaulted)]' when the resources carry no label. Every Append overload passes
        /// labels through FormatLabel again, which leaves an already bracketed label unchanged.
        /// </summary>
        public string customerLabel = "Customer(Defaulted)";

        /// <summary>
        /// Flag indicating if the agent flagged to send an email upon chat end
        /// </summary>
        public bool RequestedToSendEmail = false;

        /// <summary>
        /// Indicators as to if the customer or agent has left the chat
        /// </summary>
        public bool customerLeftChat = false;
        public bool agentLeftChat = false;
        public bool SupervisorLeftChat = false;
        public string supervisorId = "";

        public bool consultReceiverBeforeBarge = false;

        /// <summary>
        /// Joineroom details for the contact
        /// </summary>
        private AgentJoinRoomNotification joinRoomDetails;

        /// <summary>
        /// Indicates if the user of the chat window is a silent monitor
        /// </summary>
        public bool IsBarge;

        /// <summary>
        /// Define delegates and events
        /// </summary>
        public delegate void closed(UcChatWindow chatWindow);

        public delegate void closedReasonState(long contactID);

        public delegate void windowTypeChange(ChatWindowTypeChangeEventArgs e);


        public event closed ChatClosed;
        public event closedReasonState ClosedReasonState;
        public event windowTypeChange WindowTypeChange;

        /// <summary>
        /// Timers used in sending is typing requests to webSocket
        /// </summary>
        private DateTime lastIsTypingNormalSent = DateTime.Now;
        /// <summary>
        /// Both start at construction time, so SendIsTyping sends nothing during the first 3
        /// seconds after the window is built; after that each channel sends at most one is-typing
        /// request per timeBetweenMsgs.
        /// </summary>
        private DateTime lastIsTypingWhisperSent = DateTime.Now;
        private TimeSpan timeBetweenMsgs = new TimeSpan(0, 0, 3);

        /// <summary>
        /// Timers used for is typing notifications
        /// </summary>
        private DateTime lastAgentNormal;
        /// <summary>
        /// Arrival times of the last is-typing notification per sender and channel. Until one
        /// arrives they hold DateTime.MinValue, which UpdateIsTypingText reads as not typing
        /// because MinValue plus 5 seconds is long past.
        /// </summary>
        private DateTime lastAgentWhisper;
        private DateTime lastCustomerNormal;

        /// <summary>
        /// Dialog used to pick attachments for outgoing emails
        /// </summary>
        private Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();

        /// <summary>
        /// Typical constructor used by Agents for normal chats
        /// </summary>
        /// <param name="contactID"></param>
        public UcChatWindow(long contactID, AgentJoinRoomNotification notification)
            : this(contactID, WindowType.NORMAL, notification)
        {

        }

        /// <summary>
        /// Define a new constructor for History
        /// </summary>
        /// <param name="contactID"></param>
        public UcChatWindow(long contactID)
        {
            // Only the layout is set up; no notification data is loaded, and SetType(HISTORY)
            // collapses the status indicators and disables the send button, the phrase and URL
            // drop-downs and the comment box.
            InitializeComponent();
            this.type = WindowType.HISTORY;
            SetType(type);
        }
        /// <summary>
        /// Define a new constructor for email history
        /// </summary>
        /// <param name="contactID"></param>
        public UcChatWindow(Contact contact)
        {
            InitializeComponent();
            this.type = WindowType.EMAIL;
            // The email layout comes from hiding the chat grid and showing the email grid here.
            // SetType has no EMAIL branch, so it falls to its default case, which only logs,
            // before raising WindowTypeChange.
            this.gChatWindow.Visibility = System.Windows.Visibility.Collapsed;
            this.gEmailWindow.Visibility = System.Windows.Visibility.Visible;
            SetType(type);
        }



        /// <summary>
        /// Overloaded
        /// Typical constructor used by Agents for different chat types
        /// </summary>
        /// <param name="contactID"></param>
        public UcChatWindow(long contactID, WindowType type, AgentJoinRoomNotification notification)
        {
            // All setup runs inside one try, so an exception in any step skips every later step,
            // including the typing timer and Send handler wiring, and is shown as two message
            // boxes: the message first, then the stack trace.
            try
            {
                // Stored first because PopulateTranscriptToDate, ProcessResources and both
                // Populate methods below read joinRoomDetails, not the parameter; a null
                // notification makes each of them throw inside its own try and log.
                this.joinRoomDetails = notification;
                // InitializeComponent must run before any named XAML element such as imgCustStatus
                // is touched, because those fields stay null until it has.
                InitializeComponent();

                ToolTipService.SetToolTip(this.imgCustStatus, custStatusTooltip);
                ToolTipService.SetToolTip(this.lblCustomer, custStatusTooltip);

                // Setting the field before the SetType call at the end means the WindowTypeChange
                // args built there report the same value as both PreviousType and CurrentType.
                this.type = type;

                this.contactID = contactID;

                imgCustStatus.Source = greenStatus;

                // Picks the customer's device icon; a null notification clears it.
                GetConnectionType(notification);

                // A chat already flagged to email its log makes ShowClosedReasonWindow later tick
                // and lock the email checkbox.
                if (notification != null && notification.body.timerList.emailChatLogToCustomer)
                {
                    this.RequestedToSendEmail = true;
                }

                if (notification != null)
                {
                    // Subtracts one from the participant count, so a list of 3 participants gives
                    // 2.
                    remainingOtherAgentsInChat = notification.body.currentParticipantList.participants.Count - 1;
                }


                //We do not need to populate transcript for these windows.
                if (!(type == WindowType.CONSULT_ORIGINATOR || type == WindowType.CONFERENCE_WHISPER || type == WindowType.BARGE_WHISPER))
                {
                    // CONSULT_ORIGINATOR, CONFERENCE_WHISPER and BARGE_WHISPER windows start with
                    // an empty chat area; every other type replays the transcript carried in the
                    // notification.
                    PopulateTranscriptToDate();
                }

                // The transcript above builds its own labels from displayName, so running it
                // before the labels are fixed does not change its output; only later Append calls
                // use agentLabel and customerLabel.
                ProcessResources();
                PopulateFrequentlyUsedPhrases();
                PopulateFrequentlyUsedURLs();


                //Define the timer and the handler for the 'Customer is typing' clock
                isTypingTimer.Interval = 1000;
                // With a 1000 ms interval, five ticks give the roughly five seconds after the last
                // notification that IsTypingTick waits before hiding the label.
                isTypingTimer.Tick += IsTypingTick;
                this.lblAgentIsTyping.FontSize = 12;

                //Define Click handlers
                this.btnSend.Click += BtnSendClick;

                // Runs last so titles, visibility and background are applied over what the steps
                // above left; for example the green status image set earlier becomes yellow for a
                // consult originator.
                SetType(type);

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
                MessageBox.Show(ex.StackTrace);
            }
        }

        private void GetConnectionType(AgentJoinRoomNotification notification)
        {
            // The checks are substring matches tried in order, so a deviceType containing both
            // 'Chrome' and 'Firefox' gets the desktop icon. A non-null value that matches none
            // leaves the icon as it was.
            if (notification != null && notification.body.deviceType != null)
            {
                if (notification.body.deviceType.Contains("Chrome"))
                {
                    this.customerConnectMethod.Source = desktop;
                }
                else if (notification.body.deviceType.Contains("Firefox"))
                {
                    this.customerConnectMethod.Source = tablet;
                }
                else if (notification.body.deviceType.Contains("MSIE"))
                {
                    this.customerConnectMethod.Source = phone;
                }
            }
            else
            {
                this.customerConnectMethod.Source = null;
            }
        }

        /// <summary>
        /// Sends a request to webSocket with the message to send
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="type"></param>
        public void WsSendMessage(string msg, BaseRequest.JSmessageType type)
        {
            // Sends first, then echoes the text into this window, built locally with the current
            // UTC time rather than taken from a server copy. contactID.Value throws when no
            // contact ID is set.
            Wsock.Send(new NewMessageRequest
            {
                apiVersion = BaseRequest.JSapiVersion.JSAPIVERSION_1,
                body =
                {
                    guid  = contactID.Value,
                    message = msg,
                    messageType = type,
                }
            });

            // Only NORMAL messages are echoed in this agent's colours; every other type, including
            // WHISPER, uses the whisper colours.
            if (type.Equals(BaseRequest.JSmessageType.JSMESSAGETYPE_NORMAL))
            {
                AppendAsAgent(JEncoder.ConvertToUnixTime(DateTime.UtcNow), agentLabel, msg);
            }
            else
            {
                AppendAsWhisperAgent(JEncoder.ConvertToUnixTime(DateTime.UtcNow), agentLabel, msg);
            }
        }
        /// <summary>
        /// This method takes a specific window type and applies certain signal type and display properties to align with 
        /// the chat type
        /// </summary>
        /// <param name="type"></param>
        public void SetType(WindowType type)
        {

            // The args capture this.type before it is overwritten below, so PreviousType holds the
            // old value; when a constructor has already stored the same type, both fields are
            // equal.
            ChatWindowTypeChangeEventArgs args = new ChatWindowTypeChangeEventArgs()
            {
                ChatWindow = this,
                CurrentType = type,
                PreviousType = this.type,

            };

            this.type = type;

            // Each case sets only the controls it names, and anything it leaves alone keeps what
            // XAML or an earlier type set. BARGE, for instance, explicitly re-enables the send
            // button, drop-downs and comment box that OBSERVE disabled.
            switch (this.type)
            {
                case WindowType.NORMAL:

                    lblTitle.Content = StringResources.ChatWindowCustomerTitle;
                    lblChatEnded.Content = StringResources.ChatWindowCustomerChatEndedMessage;


                    this.Background = Brushes.Transparent;

                    imgCustStatus.Visibility = System.Windows.Visibility.Visible;
                    lblCustomer.Visibility = System.Windows.Visibility.Visible;
                    customerConnectMethod.Visibility = System.Windows.Visibility.Visible;
                    cbFreqUsedPhrases.Visibility = System.Windows.Visibility.Visible;
                    cbFreqUsedURLs.Visibility = System.Windows.Visibility.Visible;

                    break;

                case WindowType.HISTORY:

                    lblTitle.Content = "Customer Chat History";

                    this.Background = Brushes.Transparent;
                    imgCustStatus.Visibility = System.Windows.Visibility.Collapsed;

                    lblCustomer.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnSend.IsEnabled = false;

                    this.cbFreqUsedPhrases.IsEnabled = false;
                    this.cbFreqUsedURLs.IsEnabled = false;
                    this.tbComment.IsEnabled = false;
                    break;

                case WindowType.OBSERVE:

                    lblTitle.Content = "Observing Chat";

                    this.Background = Brushes.Transparent;
                    imgCustStatus.Visibility = System.Windows.Visibility.Visible;

                    lblCustomer.Visibility = System.Windows.Visibility.Visible;
                    this.btnSend.IsEnabled = false;
                    this.btnSend.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnBarge.IsEnabled = true;
                    this.btnBarge.Visibility = System.Windows.Visibility.Visible;
                    this.cbFreqUsedPhrases.IsEnabled = false;
                    this.cbFreqUsedURLs.IsEnabled = false;
                    this.tbComment.IsEnabled = false;

                    break;

                case WindowType.CONSULT_ORIGINATOR:

                    lblTitle.Content = StringResources.ChatWindowConsultTitle;
                    lblChatEnded.Content = StringResources.ChatWindowAgentChatEndedMessage;

                    // The complete buttons are only made visible here; EnableConsult and
                    // DisableSendingNewMessages control whether they can be clicked.
                    this.btnCompleteConference.Visibility = System.Windows.Visibility.Visible;
                    this.btnCompleteTransfer.Visibility = System.Windows.Visibility.Visible;

                    // Starts the consult status at yellow; lblCustomer is relabelled next so the
                    // image reads as the consult's status rather than the customer's.
                    UpdateIconColourStatus("Yellow");

                    imgCustStatus.Visibility = System.Windows.Visibility.Visible;
                    lblCustomer.Content = "Consult Status: ";
                    lblCustomer.Visibility = System.Windows.Visibility.Visible;
                    cbFreqUsedPhrases.Visibility = System.Windows.Visibility.Collapsed;
                    cbFreqUsedURLs.Visibility = System.Windows.Visibility.Collapsed;

                    this.Background = consultBrush;

                    break;

                case WindowType.CONSULT_RECEIVER:

                    lblTitle.Content = StringResources.ChatWindowConsultTitle;
                    lblChatEnded.Content = StringResources.ChatWindowAgentChatEndedMessage;

                    imgCustStatus.Visibility = System.Windows.Visibility.Collapsed;
                    lblCustomer.Visibility = System.Windows.Visibility.Collapsed;
                    cbFreqUsedPhrases.Visibility = System.Windows.Visibility.Collapsed;
                    cbFreqUsedURLs.Visibility = System.Windows.Visibility.Collapsed;

                    this.Background = consultBrush;

                    break;

                case WindowType.CONFERENCE:

                    lblTitle.Content = StringResources.ChatWindowConferenceTitle;
                    lblChatEnded.Content = StringResources.ChatWindowCustomerChatEndedMessage;
                    imgCustStatus.Visibility = System.Windows.Visibility.Visible;
                    lblCustomer.Visibility = System.Windows.Visibility.Visible;
                    cbFreqUsedPhrases.Visibility = System.Windows.Visibility.Visible;
                    cbFreqUsedURLs.Visibility = System.Windows.Visibility.Visible;

                    this.Background = conferenceBrush;

                    break;

                case WindowType.CONFERENCE_WHISPER:

                    lblTitle.Content = "Conference Whisper";
                    lblChatEnded.Content = StringResources.ChatWindowCustomerChatEndedMessage;
                    imgCustStatus.Visibility = System.Windows.Visibility.Collapsed;
                    lblCustomer.Visibility = System.Windows.Visibility.Collapsed;
                    cbFreqUsedPhrases.Visibility = System.Windows.Visibility.Collapsed;
                    cbFreqUsedURLs.Visibility = System.Windows.Visibility.Collapsed;
                    // Whisper windows hide their own close button.
                    this.btnClose.Visibility = System.Windows.Visibility.Collapsed;
                    this.Background = consultBrush;

                    break;

                case WindowType.BARGE:

                    lblTitle.Content = "Chat Barge";
                    lblChatEnded.Content = StringResources.ChatWindowCustomerChatEndedMessage;

                    imgCustStatus.Visibility = System.Windows.Visibility.Visible;
                    lblCustomer.Visibility = System.Windows.Visibility.Visible;
                    cbFreqUsedPhrases.Visibility = System.Windows.Visibility.Visible;
                    cbFreqUsedURLs.Visibility = System.Windows.Visibility.Visible;

                    this.cbFreqUsedPhrases.IsEnabled = true;
                    this.cbFreqUsedURLs.IsEnabled = true;
                    this.tbComment.IsEnabled = true;

                    this.btnBarge.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnBarge.IsEnabled = false;
                    this.btnSend.Visibility = System.Windows.Visibility.Visible;
                    this.btnSend.IsEnabled = true;

                    this.Background = conferenceBrush;

                    break;

                case WindowType.BARGE_WHISPER:

                    lblTitle.Content = "Barge Whisper";
                    lblChatEnded.Content = StringResources.ChatWindowCustomerChatEndedMessage;
                    imgCustStatus.Visibility = System.Windows.Visibility.Collapsed;
                    lblCustomer.Visibility = System.Windows.Visibility.Collapsed;
                    cbFreqUsedPhrases.Visibility = System.Windows.Visibility.Collapsed;
                    cbFreqUsedURLs.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnClose.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnSend.IsEnabled = true;
                    this.Background = consultBrush;
                    break;

                // Reached for EMAIL, whose layout its constructor sets directly, and for any value
                // outside the enum.
                default:

                    log.Error("Invalid case in SetType");
                    break;

            }

            // Raised after the UI changes, with args built before them. During construction no
            // handler can be attached yet, so only later calls, such as through the Type setter,
            // reach listeners.
            if (this.WindowTypeChange != null)
            {
                WindowTypeChange(args);
            }


        }

        public void ShowConferenceControls(bool visible)
        {
            // Hidden rather than Collapsed keeps the grid's layout space, so the rest of the
            // window does not shift when the controls toggle; the two buttons are enabled and
            // disabled together with the grid.
            if (visible)
            {
                this.gConferenceControls.Visibility = System.Windows.Visibility.Visible;
                this.btnDrop.IsEnabled = true;
                this.btnPromote.IsEnabled = true;
            }
            else
            {
                this.gConferenceControls.Visibility = System.Windows.Visibility.Hidden;
                this.btnDrop.IsEnabled = false;
                this.btnPromote.IsEnabled = false;
            }
        }

        public void ShowTransferControls()
        {

            // Only shows the grid; nothing here hides it again.
            this.gTransferControls.Visibility = System.Windows.Visibility.Visible;
        }


        /// <summary>
        /// Executed when the 'send' button is clicked.  Prepares and sends a message request to Web Socket.
        /// </summary>
        private void BtnSendClick(object sender, EventArgs e)
        {

            // Shares the routing in SendCorrectMessage with the Return key handled in
            // TbCommentKeyUp.
            SendCorrectMessage();
        }

        /// <summary>
        /// Disables the send button, comments textbox and URL and FU Phrases within the UI.
        /// </summary>
        public void DisableSendingNewMessages()
        {

            // A red status marks the end of sending; the phrase and URL drop-downs are disabled as
            // well so no page push can go out either.
            imgCustStatus.Source = redStatus;
            this.btnSend.IsEnabled = false;
            this.tbComment.IsEnabled = false;
            this.cbFreqUsedPhrases.IsEnabled = false;
            this.cbFreqUsedURLs.IsEnabled = false;
            log.Info("Disabled sending of new messages, page push URLs, Frequently used phrases");

            // Only a consult originator has the complete buttons made visible by SetType, so only
            // that type needs them disabled here.
            if (this.type == WindowType.CONSULT_ORIGINATOR)
            {
                this.btnCompleteConference.IsEnabled = false;
                this.btnCompleteTransfer.IsEnabled = false;
                log.Info("Disabled complete conference & complete transfer buttons");
            }

            // Drop and promote are disabled for conference whisper windows; for other types they
            // keep the state ShowConferenceControls last gave them.
            if (this.type == WindowType.CONFERENCE_WHISPER)
            {
                this.btnDrop.IsEnabled = false;
                this.btnPromote.IsEnabled = false;
                log.Info("Disabled drop & promote passive buttons");
            }
        }



        /// <summary>
        /// Populate dropdown with frequently used phrases
        /// </summary>
        private void PopulateFrequentlyUsedPhrases()
        {
            try
            {
                List<AgentJoinRoomNotification.Phrases> frequentlyUsedPhrasesList = new List<AgentJoinRoomNotification.Phrases>();
                List<AgentJoinRoomNotification.Phrases> distinctFrequentlyUsedPhrasesList = new List<AgentJoinRoomNotification.Phrases>();

                // A null joinRoomDetails, as when the constructor gets no notification, throws
                // here and is logged by the catch, leaving the drop-down as XAML built it.
                List<AgentJoinRoomNotification.FrequentlyUsedPhraseList> frequentlyUsedPhraseList = joinRoomDetails.body.frequentlyUsedPhraseList;
                if (frequentlyUsedPhraseList != null)
                {
                    foreach (var agentSkill in frequentlyUsedPhraseList)
                    {
                        if (agentSkill.phrases != null)
                        {
                            foreach (var phrase in agentSkill.phrases)
                            {
                                // Name and text are copied into new objects, so the drop-down
                                // holds items separate from the notification's own lists.
                                AgentJoinRoomNotification.Phrases localPhrase = new AgentJoinRoomNotification.Phrases();
                                localPhrase.name = phrase.name;
                                localPhrase.phraseText = phrase.phraseText;

                                frequentlyUsedPhrasesList.Add(localPhrase);
                            }
                        }
                    }

                    // Remove ones that are multiple named
                    frequentlyUsedPhrasesList = frequentlyUsedPhrasesList
                       .GroupBy(o => o.name)
                       .Select(g => g.OrderByDescending(o => o.phraseText)
                            .ThenBy(o => o.name).First()).ToList();


                    // The grouping above keeps one phrase per name, the one whose text sorts last:
                    // two 'Greet' entries with texts 'Hello' and 'Hi' keep 'Hi'. The ThenBy on
                    // name cannot break ties since names in a group are equal. The survivors are
                    // then ordered by name for display.
                    distinctFrequentlyUsedPhrasesList = frequentlyUsedPhrasesList.OrderBy(o => o.name).ToList();
                }

                // Cleared even when no phrases were found, so the drop-down ends up empty rather
                // than holding earlier items.
                cbFreqUsedPhrases.Items.Clear();

                if (distinctFrequentlyUsedPhrasesList != null && distinctFrequentlyUsedPhrasesList.Count > 0)
                {
                    foreach (AgentJoinRoomNotification.Phrases s in distinctFrequentlyUsedPhrasesList)
                    {
                        cbFreqUsedPhrases.Items.Add(s);
                    }
                    log.Info("Finished populating frequently used phrases for contactId  - " + contactID);
                }
                else
                {
                }


            }
            catch (Exception e)
            {
                log.Error("An exception occured in populating frequently used phrases", e);
            }

        }

        /// <summary>
        /// Populate dropdown with frequently used URLs
        /// </summary>
        private void PopulateFrequentlyUsedURLs()
        {
            try
            {

                List<AgentJoinRoomNotification.Url> pagePushUrlsList = new List<AgentJoinRoomNotification.Url>();
                List<AgentJoinRoomNotification.Url> distinctPagePushUrlsList = new List<AgentJoinRoomNotification.Url>();

                // Groups that carry no urls are skipped, and a null list skips straight to
                // clearing the drop-down.
                List<AgentJoinRoomNotification.PagePushURLList> pageUrlList = joinRoomDetails.body.pagePushURLList;
                if (pageUrlList != null)
                {
                    foreach (var item in pageUrlList)
                    {
                        if (item.urls != null)
                        {
                            foreach (var innerItem in item.urls)
                            {
                                AgentJoinRoomNotification.Url localUrl = new AgentJoinRoomNotification.Url();
                                localUrl.description = innerItem.description;
                                localUrl.url = innerItem.url;

                                pagePushUrlsList.Add(localUrl);
                            }
                        }
                    }

                    // Duplicate URLs collapse to one entry, keeping the one whose description
                    // sorts last; two entries with the same description but different URLs both
                    // remain. The result is then sorted by URL, not by description.
                    pagePushUrlsList = pagePushUrlsList
                       .GroupBy(o => o.url)
                       .Select(g => g.OrderByDescending(o => o.description)
                            .ThenBy(o => o.url)
                            .First()).ToList();


                    distinctPagePushUrlsList = pagePushUrlsList.OrderBy(o => o.url).ToList();
                }

                // Cleared whether or not any URL was found.
                cbFreqUsedURLs.Items.Clear();

                if (distinctPagePushUrlsList != null && distinctPagePushUrlsList.Count > 0)
                {
                    foreach (AgentJoinRoomNotification.Url s in distinctPagePushUrlsList)
                    {
                        cbFreqUsedURLs.Items.Add(s);
                    }
                    log.Info("Finished populating page push URLs for contactId - " + contactID);
                }
                else
                {
                }

            }
            catch (Exception e)
            {
                log.Error("An exception occured in populating page push URLs", e);
            }
        }

        /// <summary>
        /// Format labels to remove additional brackets.
        /// </summary>
        /// <param name="label"></param>
        /// <returns></returns>
        public string FormatLabel(string label)
        {
            // Strips every leading '[' and trailing ']' and adds exactly one pair: '[[Bob]]'
            // becomes 'Bob' and then '[Bob]', and plain 'Bob' also becomes '[Bob]', so applying it
            // twice changes nothing. A null label throws.
            return string.Format("[{0}]", label.TrimStart('[').TrimEnd(']'));
        }



        /// <summary>
        /// Render the text box 'is typing' if the customer is typing
        /// </summary>
        /// <param name="isTypingNotification"></param>
        public void DisplayIsTyping(IsTypingNotification isTypingNotification)
        {


            // A CUSTOMER sender counts as customer typing whatever its message type; only AGENT
            // senders are split by NORMAL and WHISPER.
            string type = isTypingNotification.body.messageType;
            string senderType = isTypingNotification.body.sender.type;

            // Comparisons go through ToUpper, so case does not matter. A sender that is neither
            // CUSTOMER nor AGENT, or an agent with another message type, sets no timestamp but
            // still refreshes the label and restarts the countdown.
            if (senderType.ToUpper().Equals("CUSTOMER"))
            {
                this.lastCustomerNormal = DateTime.Now;
            }
            else if (senderType.ToUpper().Equals("AGENT") && type.ToUpper().Equals("NORMAL"))
            {
                this.lastAgentNormal = DateTime.Now;
            }
            else if (senderType.ToUpper().Equals("AGENT") && type.ToUpper().Equals("WHISPER"))
            {
                this.lastAgentWhisper = DateTime.Now;
            }

            // The label is rebuilt from all three timestamps, so one sender's notification does
            // not erase another sender who is still within the five-second window.
            UpdateIsTypingText();

            //Show the text box and restart the timer
            this.lblAgentIsTyping.Visibility = System.Windows.Visibility.Visible;
            // Stopping and restarting resets the tick phase, and zeroing timeCounter gives the
            // label a fresh five ticks counted from this notification.
            if (isTypingTimer.Enabled)
            {
                isTypingTimer.Stop();
            }
            timeCounter = 0;
            isTypingTimer.Start();
        }

        /// <summary>
        /// After specified time the text box which displays 'Customer is typing' label is hidden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IsTypingTick(object sender, EventArgs e)
        {
            // Example: a customer notification at t=0 and an agent one at t=3 restart the count at
            // t=3; ticks at t=4 to t=7 rebuild the text, dropping 'Customer' from t=5 on, and the
            // fifth tick at t=8 hides the label.
            timeCounter += 1;
            if (timeCounter == 5)
            {
                this.lblAgentIsTyping.Visibility = System.Windows.Visibility.Collapsed;
                isTypingTimer.Stop();
            }
            else
            {
                UpdateIsTypingText();
            }
        }

        private void UpdateIsTypingText()
        {
            // A sender counts as typing for timeToDisplayIsTyping after its last notification.
            // Names are appended in the fixed order Agent, AgentWhisper, Customer, e.g. 'Typing:
            // Agent Customer'; with none active the text becomes empty while the label itself
            // stays visible until the timer hides it.
            bool agentTyping = (DateTime.Now < lastAgentNormal.Add(timeToDisplayIsTyping));
            bool agentWhisperTyping = (DateTime.Now < lastAgentWhisper.Add(timeToDisplayIsTyping));
            bool customerTyping = (DateTime.Now < lastCustomerNormal.Add(timeToDisplayIsTyping));
            string label = "";
            if (agentWhisperTyping || agentTyping || customerTyping)
            {
                label = "Typing:";
                if (agentTyping)
                {
                    label += " Agent";
                }
                if (agentWhisperTyping)
                {
                    label += " AgentWhisper";
                }
                if (customerTyping)
                {
                    label += " Customer";
                }
            }
            this.lblAgentIsTyping.Content = label;
        }


        /// <summary>
        /// Populate chat history if any chat history is available
        /// </summary>
        private void PopulateTranscriptToDate()
        {

            try
            {
                AgentJoinRoomNotification.ConversationTranscript transcript = joinRoomDetails.body.conversationTranscript;
                if (transcript != null && transcript.messages != null)
                {

                    // Sorting by timestamp puts lines in time order whatever order the
                    // notification lists them in; an empty list adds nothing, not even the start
                    // and end markers.
                    List<AgentJoinRoomNotification.TranscriptEvent> sortedMessages = transcript.messages.OrderBy(o => o.timestamp).ToList();
                    if (sortedMessages.Count > 0)
                    {

                        AppendAsSystemInfo("Transcript", "Start of transcript");

                        foreach (var message in sortedMessages)
                        {
                            // Only messages and page pushes are rendered; any other
                            // TranscriptEvent subtype is passed over.
                            if (message is AgentJoinRoomNotification.TranscriptMessage)
                            {
                                AgentJoinRoomNotification.TranscriptMessage conversation = (AgentJoinRoomNotification.TranscriptMessage)message;

                                // Customer lines get customer colours and a 'Customer - name'
                                // label; every non-customer message uses this agent's colours with
                                // a label chosen by messageType.
                                if (conversation.sender.type.ToUpper().Equals("CUSTOMER"))
                                {
                                    AppendAsCustomer(conversation.timestamp, "[Customer - " + conversation.displayName + "]", conversation.message);
                                }
                                else
                                {
                                    // COMFORTMESSAGE and WHISPER get their own prefixes; any other
                                    // message type is labelled Agent.
                                    switch (conversation.messageType.ToUpper())
                                    {
                                        case "COMFORTMESSAGE":
                                            AppendAsAgent(conversation.timestamp, "[ComfortMessage - " + conversation.displayName + "]", conversation.message);
                                            break;
                                        case "WHISPER":
                                            AppendAsAgent(conversation.timestamp, "[Whisper - " + conversation.displayName + "]", conversation.message);
                                            break;
                                        default:
                                            AppendAsAgent(conversation.timestamp, "[Agent - " + conversation.displayName + "]", conversation.message);
                                            break;
                                    }
                                }
                            }
                            else if (message is AgentJoinRoomNotification.TranscriptPagePush)
                            {
                                AgentJoinRoomNotification.TranscriptPagePush conversation = (AgentJoinRoomNotification.TranscriptPagePush)message;

                                // Page pushes pass the bare displayName as label;
                                // AppendToChatAreaAsURL brackets it.
                                if (conversation.sender.type.ToUpper().Equals("CUSTOMER"))
                                {
                                    AppendAsCustomerURL(conversation.timestamp, conversation.displayName, conversation.url);
                                }
                                else
                                {
                                    AppendAsAgentURL(conversation.timestamp, conversation.displayName, conversation.url);
                                }

                            }
                        }

                        AppendAsSystemInfo("Transcript", "End of transcript");
                        log.Info("Finished processing transcript for contactId - " + contactID);
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception stops the replay partway, keeping the lines already appended and
                // adding no end marker.
                log.Error("An exception occured in processing transcript", ex);
            }
        }

        /// <summary>
        /// Update labels and other resources from resources if any
        /// </summary>
        private void ProcessResources()
        {
            try
            {
                AgentJoinRoomNotification.Resources resources = joinRoomDetails.body.resources;
                if (resources != null)
                {
                    // Each label falls back on its own: a non-empty resource label if present,
                    // otherwise the current default, bracketed either way. When resources is null
                    // neither label changes here, and the Append methods bracket them on output
                    // instead.
                    if (!string.IsNullOrEmpty(resources.agentLabel))
                    {
                        agentLabel = FormatLabel(resources.agentLabel);
                    }
                    else
                    {
                        agentLabel = FormatLabel(agentLabel);
                    }

                    if (!string.IsNullOrEmpty(resources.customerLabel))
                    {
                        customerLabel = FormatLabel(resources.customerLabel);
                    }
                    else
                    {
                        customerLabel = FormatLabel(customerLabel);
                    }

                    log.Info("Finished processing resources for contactId - " + contactID);
                }

            }
            catch (Exception ex)
            {
                // A failure, including a null joinRoomDetails, still brackets both labels so later
                // lines keep the same form.
                agentLabel = FormatLabel(agentLabel);
                customerLabel = FormatLabel(customerLabel);
                log.Error("An exception occured in processing resources", ex);
            }
        }

        /// <summary>
        /// Populate closed reasons combo box
        /// </summary>
        /// <param name="codes"></param>
        public void PopulateClosedReasons(ClosedReasonCodes codes)
        {
            // Cleared first so repeated calls do not stack items.
            this.cbClosedReasons.Items.Clear();

            if (codes != null && codes.codes != null && codes.codes.Count > 0)
            {
                int defaultId = codes.defaultReasonCode;
                foreach (var item in codes.codes)
                {
                    // Codes without display text are skipped. If several codes share the default
                    // ID, the last one added ends up selected; if none matches, nothing is
                    // selected.
                    if (item.closedReason != null)
                    {
                        this.cbClosedReasons.Items.Add(item);
                        if (item.id == defaultId)
                        {
                            this.cbClosedReasons.SelectedItem = item;
                        }
                    }
                }
                // Codes that all lack display text leave nothing to choose from.
                this.cbClosedReasons.IsEnabled = this.cbClosedReasons.Items.Count > 0;
            }
            else
            {
                // Null or empty input disables the box, which ClosedReasonSubmitClick treats as
                // sending no reason code.
                this.cbClosedReasons.IsEnabled = false;
            }
        }

        public ComboBox ComboClosedReasons()
        {
            return this.cbClosedReasons;
        }

        public void ShowClosedReasonWindow()
        {
            // When the join notification asked for the log to be emailed, the checkbox is forced
            // on and locked, so the submit always asks for the transcript.
            if (RequestedToSendEmail)
            {
                this.cbEmailToCust.IsChecked = true;
                this.cbEmailToCust.IsEnabled = false;

            }
            // Both the chat and email grids are hidden, so this works from either layout; the
            // state changes before the wrap-up grid appears.
            this.gChatWindow.Visibility = System.Windows.Visibility.Collapsed;
            this.gEmailWindow.Visibility = System.Windows.Visibility.Collapsed;
            this.state = State.CLOSED_REASON;

            this.gWrapUp.Visibility = System.Windows.Visibility.Visible;
            this.Background = Brushes.White;
        }

        /// <summary>
        /// Enable/Disable user inputs
        /// </summary>
        public void EndChat()
        {

            try
            {

                // The state changes before the event, so a ClosedReasonState handler calling
                // GetState sees CLOSED_REASON. When contactID is null, .Value throws, the catch
                // logs it, and the two controls below stay enabled.
                this.state = State.CLOSED_REASON;

                if (this.ClosedReasonState != null)
                {
                    ClosedReasonState(this.contactID.Value);
                }

                this.btnClose.IsEnabled = false;
                this.tbComment.IsEnabled = false;

            }
            catch (Exception ex)
            {

                log.Error("An error occured in EndChat", ex);
            }


        }

        //Email related operations

        private void EmailReplyToAllClick(object sender, RoutedEventArgs e)
        {
            // The reply view is filled before it is shown. The same grid serves reply and
            // reply-all, and the replyToAll field set inside PopulateReplyWindow tells
            // EmailSendClick which one to send.
            PopulateReplyWindow(true);
            this.gEmailWindow.Visibility = System.Windows.Visibility.Collapsed;
            this.gEmailReplyWindow.Visibility = System.Windows.Visibility.Visible;

        }

        private void EmailReplyClick(object sender, RoutedEventArgs e)
        {
            PopulateReplyWindow(false);
            this.gEmailWindow.Visibility = System.Windows.Visibility.Collapsed;
            this.gEmailReplyWindow.Visibility = System.Windows.Visibility.Visible;

        }

        private void EmailForwardScreenClick(object sender, RoutedEventArgs e)
        {
            // Earlier forward text is cleared, then two blank lines and a dashed separator are
            // placed above the quoted original, leaving room above it for the agent's own text.
            forwardEmailText.Document.Blocks.Clear();

            forwardEmailText.AppendText(Environment.NewLine);
            forwardEmailText.AppendText(Environment.NewLine);
            forwardEmailText.AppendText("------------------------------------");
            forwardEmailText.AppendText(Environment.NewLine);


            forwardEmailText.AppendText(this.receivedEmail.text);
            forwardEmailSummary.Text = "FW: " + this.receivedEmail.subject;
            this.gEmailWindow.Visibility = System.Windows.Visibility.Collapsed;
            this.gEmailForwardWindow.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Written by PopulateReplyWindow and read by EmailSendClick; it keeps its last value until
        /// the next reply view is opened.
        /// </summary>
        private bool replyToAll = false;
        private void PopulateReplyWindow(bool replyAll)
        {
            this.replyEmailText.Document.Blocks.Clear();

            this.replyToAll = replyAll;
            // From and To are swapped relative to the received email so the reply is addressed
            // back to its sender. CC and BCC are copied only for reply-all and are otherwise
            // cleared, so values from an earlier reply-all do not remain.
            this.replyEmailFrom.Text = this.receivedEmail.mailTo;
            this.replyEmailTo.Text = this.receivedEmail.mailFrom;
            this.replyEmailSummary.Text = "RE: " + this.receivedEmail.subject;

            if (replyAll)
            {
                this.replyEmailCc.Text = this.receivedEmail.mailCC;
                this.replyEmailBcc.Text = this.receivedEmail.mailBCC;
            }
            else
            {
                this.replyEmailCc.Text = string.Empty;
                this.replyEmailBcc.Text = string.Empty;
            }

            // The reply body uses the same layout as a forward: two blank lines, a separator, then
            // the original text.
            this.replyEmailText.AppendText(Environment.NewLine);
            this.replyEmailText.AppendText(Environment.NewLine);
            this.replyEmailText.AppendText("------------------------------------");
            this.replyEmailText.AppendText(Environment.NewLine);


            this.replyEmailText.AppendText(this.receivedEmail.text);


        }


        private void EmailBackClick(object sender, RoutedEventArgs e)
        {
            // Returns from the reply view to the read view; the reply text stays in its box until
            // PopulateReplyWindow clears it on the next reply.
            this.gEmailWindow.Visibility = System.Windows.Visibility.Visible;
            this.gEmailReplyWindow.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void EmailForwardBackClick(object sender, RoutedEventArgs e)
        {
            this.gEmailWindow.Visibility = System.Windows.Visibility.Visible;
            this.gEmailForwardWindow.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void EmailForwardClick(object sender, RoutedEventArgs e)
        {
            try
            {
                EmailManager em = new EmailManager();
                // A TextRange over the whole document yields plain text, so any formatting in the
                // box is dropped from the forwarded body.
                String body = new TextRange(this.forwardEmailText.Document.ContentStart, this.forwardEmailText.Document.ContentEnd).Text;
                // contactID.ToString() gives an empty string when the nullable ID has no value,
                // rather than throwing.
                em.Forward(this.contactID.ToString(), this.forwardEmailSummary.Text, body,
                    this.forwardEmailTo.Text, this.forwardEmailCc.Text, this.forwardEmailBcc.Text);
                // Raising Click on btnEmailClose runs that button's handlers as if the agent had
                // pressed it, and only after Forward returned without an exception.
                this.btnEmailClose.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            }
            catch (Exception ex)
            {
                log.Error("Exception in EmailForwardClick", ex);
                MessageBox.Show("The email could not be forwarded");
            }
        }

        private void EmailSendClick(object sender, RoutedEventArgs e)
        {
            EmailManager em = new EmailManager();
            String body = new TextRange(this.replyEmailText.Document.ContentStart, this.replyEmailText.Document.ContentEnd).Text;
            // SendReply receives only the recipient choice, contact ID, subject and body; the
            // choice between ALL and CUSTOMER comes from the reply view last opened.
            if (this.replyToAll)
            {
                em.SendReply(EmailManager.Recipients.ALL, this.contactID.ToString(), this.replyEmailSummary.Text, body);
            }
            else
            {
                em.SendReply(EmailManager.Recipients.CUSTOMER, this.contactID.ToString(), this.replyEmailSummary.Text, body);
            }
            this.btnEmailClose.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void CbAttachmentsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index below zero means the selection was cleared, so nothing is downloaded; every
            // real selection starts a download.
            if (this.cbAttachments.SelectedIndex < 0)
            {
                return;
            }
            EmailAttachment attach = this.cbAttachments.SelectedItem as EmailAttachment;
            if (attach != null)
            {
                this.DownloadAttachment(attach);
            }


        }

        private void RcbAttachmentsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                log.Info("Removing attachment");
                // Setting SelectedIndex to -1 after a No answer raises this handler again with
                // index -1, which skips the removal block and only refreshes the visibility below.
                if (this.rcbAttachments.SelectedIndex >= 0)
                {
                    CCMMAgentEmailWS.AWAttachment attach = this.rcbAttachments.SelectedItem as CCMMAgentEmailWS.AWAttachment;

                    if (MessageBox.Show("Do you want to delete attachment " + attach.displayFileName + "?", "Delete Attachment", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        this.rcbAttachments.SelectedIndex = -1;
                        return;
                    }

                    EmailManager em = new EmailManager();
                    // The service returns the whole remaining list, so the drop-down is rebuilt
                    // from it rather than removing one item locally.
                    CCMMAgentEmailWS.ArrayOfAWAttachment attachList = em.RemoveFromAttachmentsList(attach, this.contactID.ToString());
                    this.rcbAttachments.Items.Clear();
                    foreach (CCMMAgentEmailWS.AWAttachment attachment in attachList)
                    {
                        this.rcbAttachments.Items.Add(attachment);
                    }
                }

                // Runs on every path through the try, so visibility always follows the current
                // item count.
                this.UpdateOutboundAttachmentsDisplay();

            }
            catch (Exception ex)
            {
                log.Error("Could not remove attachment", ex);
            }
        }

        private void DownloadAttachment(EmailAttachment attachment)
        {
            try
            {
                log.Info("Trying to download attachment");
                log.Info("Attachment URL - " + attachment.internalFilename);
                log.Info("Attachment resolved URL - " + attachment.attachmentURL);
                log.Info("Attachment location - " + Globals.DownloadAttachmentsLocation);
                log.Info("Attachment filename - " + attachment.displayFileName);

                // Only a bare file name is accepted as the local target, so a download can only
                // land directly in the attachments folder; anything else is logged and skipped.
                if (!IsPlainFileName(attachment.displayFileName))
                {
                    log.Error("Attachment filename is not a plain file name - " + attachment.displayFileName);
                    return;
                }

                // CreateDirectory does nothing when the folder already exists. The target path is
                // plain string concatenation, so DownloadAttachmentsLocation must end with a
                // directory separator for the file to land inside that folder.
                System.IO.Directory.CreateDirectory(Globals.DownloadAttachmentsLocation);
                System.Net.WebClient client = new System.Net.WebClient();
                // Sends a browser-style User-Agent header with the request.
                client.Headers.Add(System.Net.HttpRequestHeader.UserAgent, "Mozilla/5.0 (Macintosh; Intel Mac OS X 10_9_1) AppleWebKit/537.73.11 (KHTML, like Gecko) Version/7.0.1 Safari/537.73.11");
                client.DownloadFileCompleted += Completed;
                // DownloadFileAsync returns before the transfer ends, so the log line below
                // records only the start; Completed reports success or failure later.
                client.DownloadFileAsync(new Uri(attachment.attachmentURL), Globals.DownloadAttachmentsLocation + attachment.displayFileName);
                log.Info("Attachment downloaded to " + Globals.DownloadAttachmentsLocation);
            }
            catch (Exception e)
            {
                log.Error("Attachment download failed" + e);
            }
        }

        private static bool IsPlainFileName(string name)
        {
            // 'report.pdf' passes. Null, whitespace, '.', '..', names with characters that are
            // invalid in file names, and any value from which Path.GetFileName would strip a
            // directory part are all refused.
            if (string.IsNullOrWhiteSpace(name) || name == "." || name == "..")
            {
                return false;
            }
            if (name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                return false;
            }
            return string.Equals(System.IO.Path.GetFileName(name), name, StringComparison.Ordinal);
        }

        private void Completed(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // e.Error is null on success; otherwise its message is shown to the agent.
            MessageBox.Show(e.Error == null ? "Downloaded" : "Download failed: " + e.Error.Message);
        }

        private void EmailAttachClick(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns bool?, so comparing with true treats both false and null as no
            // file chosen. The dialog is a field, so its settings from the previous pick carry
            // over between calls.
            if (openFileDialog.ShowDialog() == true)
            {
                EmailManager em = new EmailManager();
                CCMMAgentEmailWS.ArrayOfAWAttachment attachList = em.AddToAttachmentsList(openFileDialog, this.contactID.ToString());
                this.rcbAttachments.Items.Clear();
                foreach (CCMMAgentEmailWS.AWAttachment attachment in attachList)
                {
                    this.rcbAttachments.Items.Add(attachment);
                }

                this.UpdateOutboundAttachmentsDisplay();
            }

        }

        private void UpdateOutboundAttachmentsDisplay()
        {
            // Hidden rather than Collapsed keeps the space reserved, so the layout does not jump
            // when the first attachment is added or the last one removed.
            if (rcbAttachments.Items.Count > 0)
            {
                this.rcbAttachments.Visibility = System.Windows.Visibility.Visible;
                this.rlAttachments.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.rcbAttachments.Visibility = System.Windows.Visibility.Hidden;
                this.rlAttachments.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Handler for when the user picks a 'closed reason' from the drop down and clicks the submit button.
        /// This method then sends a contact event to the web socket that sets the 'reason' for the chat conversastion
        /// to be close as well as ensuring the chat text window is 'locked' from future edits/send attempts
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClosedReasonSubmitClick(object sender, RoutedEventArgs e)
        {

            try
            {

                // The request is filled field by field and sent once; agentNote stays unset when
                // the note box is empty.
                AgentSetClosedReasonRequest req = new AgentSetClosedReasonRequest();

                req.apiVersion = BaseRequest.JSapiVersion.JSAPIVERSION_1;
                req.body.guid = contactID.Value;

                // IsChecked is bool?, so an indeterminate checkbox counts as unchecked.
                if (cbEmailToCust.IsChecked.HasValue && cbEmailToCust.IsChecked.Value == true)
                {
                    log.Info("Email flag = true");
                    req.body.sendTranscript = true;
                }
                else
                {
                    log.Info("Email flag = false");
                    req.body.sendTranscript = false;
                }
                if (!string.IsNullOrEmpty(this.tbAgentNote.Text))
                {
                    req.body.agentNote = tbAgentNote.Text;
                }


                // A disabled box, meaning no usable codes, sends no reason code at all. With items
                // but no selection the agent is asked to choose, and the return skips
                // CloseConversation, the only path that keeps the window open.
                if (cbClosedReasons.IsEnabled)
                {
                    Code item = cbClosedReasons.SelectedItem as Code;

                    if (item == null && cbClosedReasons.Items.Count > 0)
                    {
                        System.Windows.MessageBox.Show(System.Windows.Window.GetWindow(this), StringResources.ChatWindowSelectClosedReasonMessage);
                        return;
                    }
                    req.body.closedReasonCode = item.id;
                }
                else
                {
                    log.Info("Closed reasons is not enabled - No closed reason codes provided");
                }

                Wsock.Send(req);

                log.Info("Send SetClosedReasonRequest on contact - " + contactID);



            }
            catch (Exception ex)
            {

                log.Error("An exception occured in closedReasonSubmit_Click", ex);
            }
            // Runs after the try, so an exception while building or sending the request is logged
            // and the conversation still closes.
            CloseConversation();
        }

        private void CloseConversation()
        {
            try
            {
                // FINISHED is set before ChatClosed fires so handlers see the final state; an
                // exception from a handler is shown in a message box.
                this.state = State.FINISHED;

                if (this.ChatClosed != null)
                {
                    ChatClosed(this);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Appends a 'customer' message to the chat window by first adding a new line with the text supplied
        /// and then applying a specific formatting
        /// </summary>
        /// <param name="message"></param>
        public void AppendAsCustomer(long time, string label, string message)
        {

            // Lines read 'time [label] message', with the time produced by
            // JDecoder.ConvertFromUnixTime from the supplied Unix time.
            AppendToChatAreaWithColor(string.Format("{0} {1} {2}", JDecoder.ConvertFromUnixTime(time), FormatLabel(label), message), customerTextBrush, customerHighlightBrush);
        }

        public void AppendAsCustomer(string message)
        {

            // Stamps the line with the current UTC time through a Unix-time conversion, so it has
            // the same timestamp format as transcript lines.
            AppendAsCustomer(JEncoder.ConvertToUnixTime(DateTime.UtcNow), customerLabel, message);

        }

        /// <summary>
        /// Appends an 'agent' message to the chat window by first adding a new line with the text suppiost and then applying
        /// a different specific formatting
        /// </summary>
        /// <param name="message"></param>
        public void AppendAsAgent(long time, string label, string message)
        {


            // Agent lines use ForestGreen on Azure; transcript replay also uses this for comfort
            // messages and whispers.
            AppendToChatAreaWithColor(string.Format("{0} {1} {2}", JDecoder.ConvertFromUnixTime(time), FormatLabel(label), message), thisAgentTextBrush, thisAgentHighlightBrush);
        }

        public void AppendAsAgent(string message)
        {
            AppendAsAgent(JEncoder.ConvertToUnixTime(DateTime.UtcNow), agentLabel, message);

        }

        /// <summary>
        /// Appends an 'agent whisper' message to the chat window by first adding a new line with the text suppiost and then applying
        /// a different specific formatting
        /// </summary>
        /// <param name="message"></param>
        public void AppendAsWhisperAgent(long time, string label, string message)
        {


            // Whisper lines use Black on DarkGray, the same colours WsSendMessage uses for its
            // non-normal echo.
            AppendToChatAreaWithColor(string.Format("{0} {1} {2}", JDecoder.ConvertFromUnixTime(time), FormatLabel(label), message), consultAgentTextBrush, consultAgentHighlightBrush);
        }

        public void AppendAsWhisperAgent(string message)
        {
            AppendAsWhisperAgent(JEncoder.ConvertToUnixTime(DateTime.UtcNow), agentLabel, message);

        }

        /// <summary>
        /// Appends an 'agent other whisper' message to the chat window by first adding a new line with the text suppiost and then applying
        /// a different specific formatting
        /// </summary>
        /// <param name="message"></param>
        public void AppendAsOtherWhisperAgent(long time, string label, string message)
        {


            // Other agents' whispers use Chartreuse text on the same DarkGray highlight as this
            // agent's whispers.
            AppendToChatAreaWithColor(string.Format("{0} {1} {2}", JDecoder.ConvertFromUnixTime(time), FormatLabel(label), message), consultOtherAgentTextBrush, consultOtherAgentHighlightBrush);
        }

        public void AppendAsOtherWhisperAgent(string message)
        {
            // Uses the fixed label 'WhisperThem', which is shown as '[WhisperThem]'.
            AppendAsOtherWhisperAgent(JEncoder.ConvertToUnixTime(DateTime.UtcNow), "WhisperThem", message);
        }

        /// <summary>
        /// Appends an system message to the chat window by first adding a new line with the text suppiost and then applying
        /// a different specific formatting
        /// </summary>
        /// <param name="message"></param>
        public void AppendAsSystemInfo(string type, string message)
        {

            // The current UTC time goes to Unix time and back so the stamp matches message lines;
            // the type takes the label slot unbracketed and followed by a colon, e.g. 'time
            // Transcript: Start of transcript'.
            AppendToChatAreaWithColor(string.Format("{0} {1}: {2}", JDecoder.ConvertFromUnixTime(JEncoder.ConvertToUnixTime(DateTime.UtcNow)), type, message),
                systemTextBrush, systemHighlightBrush);
        }

        /// <summary>
        /// Appends historic chat
        /// </summary>
        /// <param name="message"></param>
        public void AppendAsHistoricChat(string message)
        {
            // The text is written as given, with no time or label, in customer colours.
            AppendToChatAreaWithColor(message, customerTextBrush, customerHighlightBrush);
        }

        /// <summary>
        /// Appends URL message to the chat window by first adding a new line with the text suppiost and then applying
        /// a different specific formatting
        /// </summary>
        /// <param name="message"></param>
        public void AppendAsAgentURL(long time, string label, string url)
        {
            // Agent pushes use the whisper text colour on the customer highlight, while customer
            // pushes use customer colours on that same highlight.
            AppendToChatAreaAsURL(JDecoder.ConvertFromUnixTime(time), label, url, consultAgentTextBrush, customerHighlightBrush);
        }

        public void AppendAsCustomerURL(long time, string label, string url)
        {
            AppendToChatAreaAsURL(JDecoder.ConvertFromUnixTime(time), label, url, customerTextBrush, customerHighlightBrush);
        }

        /// <summary>
        /// Retrieves and returns the current state of the UcChatWindow object.
        /// </summary>
        public State GetState()
        {
            return state;
        }

        /// <summary>
        /// The type of chatWindow as set by the constructor
        /// </summary>
        public WindowType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                // Assigning through the setter goes through SetType, so the UI and the
                // WindowTypeChange event follow the new value.
                this.SetType(value);
            }
        }
        /// <summary>
        /// Appends the supplied text to the chat window and applys the colours as specifed in the method
        /// </summary>
        /// <param name="text"></param>
        private void AppendToChatAreaWithColor(string text, Brush colorToUse, Brush background)
        {

            try
            {
                // Blank or whitespace-only text adds nothing; every other line becomes its own
                // paragraph with zero margin so consecutive messages sit without gaps.
                if (string.IsNullOrWhiteSpace(text))
                {
                    return;
                }

                Paragraph paragraph = new Paragraph(new Run(text));
                paragraph.Foreground = colorToUse;
                paragraph.Background = background;
                paragraph.Margin = new Thickness(0, 0, 0, 0);
                ChatArea.Blocks.Add(paragraph);
                // Scrolls after every append so the newest line stays in view; an exception is
                // shown in a message box.
                rTextBox.ScrollToEnd();

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Appends the supplied text to the chat window and applies the colours as specified in the method as well as converting the small portion in the message to a hyperlink that is bolded and underlayed
        /// </summary>
        /// <param name="text"></param>
        private void AppendToChatAreaAsURL(string time, string label, string url, Brush colorToUse, Brush background)
        {

            try
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    return;
                }

                string innerUrl = url;

                if (!innerUrl.StartsWith("http"))
                {
                    innerUrl = "http://" + innerUrl;
                }

                Paragraph paragraph = new Paragraph();
                paragraph.Foreground = colorToUse;
                paragraph.Background = background;
                paragraph.Margin = new Thickness(0, 0, 0, 0);
                Run boldedRun = new Run(time + " " + FormatLabel(label) + " Pushed URL - ");

                Run linkRun = new Run(innerUrl);
                // Clicking the link raises RequestNavigate, which HlinkRequestNavigate handles by
                // opening the page in a tab of the desktop.
                Hyperlink hyperLink = new Hyperlink(linkRun);
                hyperLink.NavigateUri = new Uri(innerUrl);
                hyperLink.RequestNavigate +=
                    new RequestNavigateEventHandler(HlinkRequestNavigate);

                hyperLink.IsEnabled = true;

                paragraph.Inlines.Add(boldedRun);
                paragraph.Inlines.Add(hyperLink);
                ChatArea.Blocks.Add(paragraph);


                rTextBox.ScrollToEnd();

            }
            catch (Exception ex)
            {
                log.Error("Exception thrown during URL append", ex);
            }
        }

        /// <summary>
        /// Adds a new page push tab for a particular URL to open within the Desktop.  This is basically a hook into the 
        /// entire CUCM Desktop.
        /// </summary>
        /// <param name="e"></param>
        private void HlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            log.Info("Opening URL");

            // Without a contact ID there is no tab to attach the page to, so nothing opens.
            if (contactID == null)
            {
                return;
            }

            // For an ID that consulting holds but chatrooms does not, the tab is found through the
            // ID consulting maps it to; otherwise the window's own ID selects the tab. Either way
            // the page opens only when that tab has an entry in chatExtraTabsList.
            if (MainWindow.consulting.ContainsKey(contactID.Value) && !MainWindow.chatrooms.ContainsKey(contactID.Value))
            {
                UcChatTab tab = MainWindow.chatrooms[MainWindow.consulting[this.contactID.Value]];
                if (MainWindow.chatExtraTabsList.ContainsKey(tab))
                {
                    // Dispatcher.Invoke runs the tab creation on this control's UI thread; the new
                    // tab is named after the URL's host.
                    this.Dispatcher.Invoke(() =>
                    {
                        AddPagePushTab(e.Uri.AbsoluteUri, e.Uri.Host, MainWindow.chatExtraTabsList[tab]);
                    });

                }
            }
            else if (MainWindow.chatrooms.ContainsKey(contactID.Value))
            {
                UcChatTab tab = MainWindow.chatrooms[contactID.Value];
                if (MainWindow.chatExtraTabsList.ContainsKey(tab))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        AddPagePushTab(e.Uri.AbsoluteUri, e.Uri.Host, MainWindow.chatExtraTabsList[tab]);
                    });
                }
            }

        }

        public void AddPagePushTab(string url, string name, TabControl tc)
        {
            TabItem newTab = new TabItem();
            Grid newTabGrid = null;

            WebBrowser browser = new System.Windows.Controls.WebBrowser();
            browser.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            browser.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            browser.Navigate(url);

            newTabGrid = new Grid();
            newTabGrid.Children.Add(browser);

            newTab.Header = "PP: " + name;
            newTab.Content = newTabGrid;

            tc.Items.Add(newTab);
            tc.SelectedItem = newTab;

        }

        /// <summary>
        /// Update status icon indicator to a different colour
        /// </summary>
        /// <param name="colour"></param>
        public void UpdateIconColourStatus(string colour)
        {
            // Matching is exact and case-sensitive; any other string, such as 'green', leaves the
            // image unchanged.
            switch (colour)
            {
                case "Green":
                    this.imgCustStatus.Source = greenStatus;
                    break;
                case "Red":
                    this.imgCustStatus.Source = redStatus;
                    break;
                case "Yellow":
                    this.imgCustStatus.Source = yellowStatus;
                    break;
            }
        }
        /// <summary>
        /// Enables the complete conference and complete transfer buttons within the UI.  These buttons are used to finalize consult
        /// calls with customers.  They are however disabled by default
        /// </summary>
        public void EnableConsult()
        {
            // Reversed by DisableSendingNewMessages for a consult originator.
            this.btnCompleteConference.IsEnabled = true;
            this.btnCompleteTransfer.IsEnabled = true;
        }

        private void SendCorrectMessage()
        {

            // The two checks cover separate types: NORMAL, CONFERENCE and BARGE send NORMAL
            // messages, and the consult and whisper types send WHISPER. HISTORY, OBSERVE and EMAIL
            // send nothing, but the box is still cleared and Send disabled below.
            if (this.type == WindowType.NORMAL || this.type == WindowType.CONFERENCE || this.type == WindowType.BARGE)
            {

                WsSendMessage(this.tbComment.Text, BaseRequest.JSmessageType.JSMESSAGETYPE_NORMAL);

            }
            if (this.type == WindowType.CONSULT_RECEIVER || this.type == WindowType.CONSULT_ORIGINATOR || this.type == WindowType.CONFERENCE_WHISPER || this.type == WindowType.BARGE_WHISPER)
            {

                WsSendMessage(this.tbComment.Text, BaseRequest.JSmessageType.JSMESSAGETYPE_WHISPER);
            }

            // With the box cleared and Send disabled, the next key-up in TbCommentKeyUp enables
            // Send again only once there is text.
            tbComment.Text = string.Empty;
            this.btnSend.IsEnabled = false;

            this.lastTypingState = false;

        }



        private void TbCommentKeyUp(object sender, KeyEventArgs e)
        {

            try
            {

                // Tab key-ups return early: no send, no is-typing request, and the Send button
                // keeps its state.
                if (e.Key == Key.Tab)
                {
                    return;
                }
                // Return sends only non-empty text, and Handled stops further routing of that
                // key-up.
                if (e.Key.Equals(Key.Return))
                {

                    if (this.tbComment.Text != string.Empty)
                    {
                        SendCorrectMessage();
                        e.Handled = true;
                    }

                }
                else
                {
                    // Any other key sends a throttled is-typing signal, even one that leaves the
                    // box empty, and enables Send only while there is text.
                    bool currentlyTyping = this.tbComment.Text.Length == 0 ? false : true;
                    if (!this.lastTypingState.Equals(currentlyTyping))
                    {
                        this.lastTypingState = currentlyTyping;
                    }

                    SendIsTyping();
                    this.btnSend.IsEnabled = currentlyTyping;
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void SendIsTyping()
        {
            // Whisper-type windows signal on the whisper channel and all others on the normal one,
            // each with its own throttle clock. With 3 seconds, key-ups at t=0, 1, 2 and 3.5 send
            // at t=0 and t=3.5 only. The request always carries isTyping = true.
            if (this.type == WindowType.CONFERENCE_WHISPER || this.type == WindowType.CONSULT_RECEIVER || this.type == WindowType.CONSULT_ORIGINATOR || this.type == WindowType.BARGE_WHISPER)
            {
                if (DateTime.Now > lastIsTypingWhisperSent.Add(timeBetweenMsgs))
                {
                    var request = new IsTypingRequest();
                    request.apiVersion = BaseRequest.JSapiVersion.JSAPIVERSION_1;
                    request.body.isTyping = true;
                    request.body.guid = this.contactID.Value;
                    request.body.messageType = BaseRequest.JSmessageType.JSMESSAGETYPE_WHISPER;
                    Wsock.Send(request);
                    lastIsTypingWhisperSent = DateTime.Now;
                }
            }
            else
            {
                if (DateTime.Now > lastIsTypingNormalSent.Add(timeBetweenMsgs))
                {
                    var request = new IsTypingRequest();
                    request.apiVersion = BaseRequest.JSapiVersion.JSAPIVERSION_1;
                    request.body.isTyping = true;
                    request.body.guid = this.contactID.Value;
                    request.body.messageType = BaseRequest.JSmessageType.JSMESSAGETYPE_NORMAL;
                    Wsock.Send(request);
                    lastIsTypingNormalSent = DateTime.Now;
                }
            }
        }



        private void CbClosedReasonsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the routed event handled stops it bubbling up to ancestor elements, which
            // would otherwise also receive this SelectionChanged.
            e.Handled = true;
        }

        /// <summary>
        /// Sends the specifed test message to the chat box for sending.  This would be called if 
        /// the user selects a certain value from the preset drop lists
        /// </summary>
        /// <param name="s"></param>
        private void SendToChatbox(string s)
        {
            // Replaces any text already in the box rather than adding to it, and enables Send
            // without sending.
            tbComment.Text = s;
            btnSend.IsEnabled = true;
        }

        /// <summary>
        /// Upon a new frequently used phrase selected from the drop down, send it to the chat box, set the focus and
        /// ensure the cursor is at the end of the text.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbFreqPhrasesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Resetting SelectedIndex to -1 lets the same phrase be picked again; the reset raises
            // this handler once more with index -1, which goes straight to Handled.
            if (this.cbFreqUsedPhrases.SelectedIndex >= 0)
            {
                AgentJoinRoomNotification.Phrases item = this.cbFreqUsedPhrases.SelectedItem as AgentJoinRoomNotification.Phrases;

                SendToChatbox(item.phraseText);
                this.cbFreqUsedPhrases.SelectedIndex = -1;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Upon a new page push URL selected from the drop down, send the page push url message to the chat box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbFreqURLsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (this.cbFreqUsedURLs.SelectedIndex >= 0)
            {
                AgentJoinRoomNotification.Url item = this.cbFreqUsedURLs.SelectedItem as AgentJoinRoomNotification.Url;

                // Unlike a phrase, a URL goes out at once as a page push to all destinations, then
                // is echoed locally in agent URL style under this agent's label.
                WsSendPagePushMessage(item.url);

                AppendAsAgentURL(JEncoder.ConvertToUnixTime(DateTime.UtcNow), this.agentLabel, item.url);

                this.cbFreqUsedURLs.SelectedIndex = -1;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Request that sends a page push url request
        /// </summary>
        /// <param name="url"></param>
        private void WsSendPagePushMessage(string url)
        {
            // Sent to destination ALL; contactID.Value throws when no contact ID is set.
            Wsock.Send(new NewPagePushRequest
            {
                apiVersion = BaseRequest.JSapiVersion.JSAPIVERSION_1,
                body =
                    {
                        guid = contactID.Value,
                        destination = BaseRequest.JSpagePushDestination.JSPAGEPUSHDESTINATION_ALL,
                        url = url,
                    }
            });

        }

        /// <summary>
        /// The constructor seeds it from the participant count minus one; it is public, so other
        /// code may read or change it.
        /// </summary>
        public int remainingOtherAgentsInChat = 0;
        /// <summary>
        /// Must be set before any reply or forward handler runs, since they read its fields without
        /// a null check.
        /// </summary>
        public Email receivedEmail;

        /// <summary>
        /// States the chat window passes through during its life
        /// </summary>
        public enum State
        {
            /// <summary>
            /// WAITING is the starting value; EndChat and ShowClosedReasonWindow set CLOSED_REASON,
            /// and CloseConversation sets FINISHED.
            /// </summary>
            WAITING = 0,
            IN_CHAT = 1,
            CLOSED_REASON = 2,
            FINISHED = 3,
        }

        /// <summary>
        /// Kinds of chat window
        /// </summary>
        public enum WindowType
        {
            /// <summary>
            /// Each value has an explicit number, so it stays fixed when members are added. SetType
            /// has a case for every member except EMAIL.
            /// </summary>
            NORMAL = 0,
            CONSULT_ORIGINATOR = 1,
            CONSULT_RECEIVER = 2,
            CONFERENCE = 3,
            CONFERENCE_WHISPER = 4,
            HISTORY = 5,
            OBSERVE = 6,
            BARGE = 7,
            BARGE_WHISPER = 8,
            EMAIL = 9,
        }
    }
}

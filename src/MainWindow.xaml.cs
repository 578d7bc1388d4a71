/*
 * Connects the agent desktop's CCT connector events (contact alerts, consults, transfers,
 * conferences, and ready, login and connection state) and its websocket notifications (chat text,
 * join-room, disconnects, typing, barge, screen pops) to a tab control that holds one UcChatTab
 * per contact. Static dictionaries keyed by contact ID let each handler find its tab, and
 * consulting maps a parent contact to its consult contact. Work that arrives off the UI thread
 * goes through the Dispatcher. A chat runs AlertContact, AcceptContact, JoinConversation and then
 * AddNewChatWindow, which builds the tab only after WsAgentJoinRoomHandler has stored the matching
 * join-room notification. Tab-closed handlers later release the connections and dictionary
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;
using log4net;
using Microsoft.Win32;
using Nortel.CCT;
using WebSocketSharp;
using static CustomDesktop.CDEntities;
using Environment = System.Environment;
using EncoderDecoder;
using EncoderDecoder.Notifications;
using System.ComponentModel;
using System.Net;


namespace CustomDesktop
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Fields
        /// <summary>
        /// One logger for the whole class, named after the declaring type found through reflection.
        /// It is static so the static registry helpers can log as well.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        //dictionary used to store current list of chat windows
        /// for the current agent. Key = contact ID, value = chatwindow tab
        public static Dictionary<long, UcChatTab> chatrooms = new Dictionary<long, UcChatTab>();

        //dictionary used to store current list of chat windows
        /// that are currently consulting.
        /// Key = consulting contact, value = current contact / consulted agent setup contact
        public static Dictionary<long, long> consulting = new Dictionary<long, long>();

        //dictionary used to store current list of chat windows
        /// from observed contacts
        /// Key = observed contact, value = chattab object
        public static Dictionary<long, UcChatTab> observing = new Dictionary<long, UcChatTab>();

        //dictionary used to store current list of chat windows
        /// from observed contacts
        /// Key = observed contact, value = local agent id
        public static Dictionary<long, String> observingData = new Dictionary<long, String>();

        //dictionary to track all of the tab controls in the collapsable chat apps section on the right hand size
        public static Dictionary<UcChatTab, TabControl> chatExtraTabsList = new Dictionary<UcChatTab, TabControl>();

        /// <summary>
        /// The single CCT connection for the window. The constructor creates it and hands it to the
        /// login control, so both act on the same session. Every handler that accepts, transfers,
        /// consults on, disconnects or activates a contact goes through it.
        /// </summary>
        private ICCTConnector cctConnector;

        /// <summary>
        /// The tooltips are kept as fields so that later state changes only swap their Content.
        /// SetReadyState updates this one and CCTConnectionStateChanged updates the next one. The
        /// constructor attaches both to their controls.
        /// </summary>
        private ToolTip ttbtnToggleReady = new ToolTip();
        private ToolTip ttlblCCTConnectionState = new ToolTip();

        // Local variable to track of we have notified the user that the connection to the SMF
        // has been interrupted.
        private bool userNotifiedOfSMFDisconnect = false;

        //dictionary used to store info received from 'Join Room' call from SMF.  This
        //must be parsed first to create the correct contact and enable sending from the UI.
        //key is the contact ID to join
        Dictionary<long, EncoderDecoder.Notifications.AgentJoinRoomNotification> joinRoomDetails =
            new Dictionary<long, EncoderDecoder.Notifications.AgentJoinRoomNotification>();
       
        //dictionary to store welcome messages which may be received before the chat window is active
        //if this happens we can populated newly created chat windows from the map
        Dictionary<long, String> MissedWelcomeMessage = new Dictionary<long, string>();

        // Stored state of if we have a collapsed sidebar
        private bool slidOut = false;
        #endregion

        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE shared by the two readers and two writers below.
        /// The user name and the domain are stored as separate named values beneath it.
        /// </summary>
        private const string REG_KEY = "SOFTWARE\\Galdevia\\SMF_Custom_Desktop";
        private const string USERNAME_KEY = "Username";
        private const string DOMAIN_KEY = "Domain";

        #region initialisation
        /// <summary>
        /// The order of setup matters here. The settings must load before any control or connection
        /// exists, and InitializeComponent must run before named controls are touched. All
        /// subscriptions are made here in the constructor, ahead of any login the user can start
        /// from the login control.
        /// </summary>
        public MainWindow()
        {
            log.Info("-----Messaging Application Logging Started-----");

            // First try to read the app config, throw fatal error if not found
            // and close the application.
            if(!ReadConfig())
            {
                MessageBox.Show(this, StringResources.ReadConfigErrorMessage);
                // Environment.Exit ends the process at once with code 1, so nothing after this
                // point runs when the settings cannot be read.
                Environment.Exit(1);
            }
            InitializeComponent();

            // Sets the protocols allowed for connections the process makes through the framework's
            // ServicePointManager-based networking. The value is process-wide and applies to
            // connections opened after this line.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            //set tooltips
            ToolTipService.SetToolTip(btnToggleReady, ttbtnToggleReady);
            ToolTipService.SetToolTip(lblCCTConnectionState, ttlblCCTConnectionState);

            //set initial tooltips 
            ttlblCCTConnectionState.Content = StringResources.CCTDisconnected;
            
            // CloseWindow can cancel the close while any contact tab is still open.
            Closing += CloseWindow;
            
            // assign all the event handlers to methods in this class
            // so we can handle events
            cctConnector = new CCTConnector();

            // These handlers may be called from any thread. Each one checks Dispatcher.CheckAccess
            // and re-enters itself on the UI thread when needed, so no control is touched from the
            // connector's thread.
            cctConnector.ContactReceived += AlertContact;
            cctConnector.ConsultCreated += AddConsultWindow;
            cctConnector.ConsultContactReceived += AlertReceivedConsultContact;
            cctConnector.ContactDropped += DropContact;
            cctConnector.ConferenceComplete += ConferenceCompleted;
            cctConnector.TransferComplete += TransferCompleted;
            cctConnector.ReadyStateChanged += SetReadyState;
            cctConnector.LoginStateChanged += SetLoginState;
            cctConnector.ConnectionStateChanged += CCTConnectionStateChanged;
            cctConnector.ConsultRejected += ConsultRejected;
            cctConnector.ConsultAccepted += ConsultAccepted;

            // The login control shares this connector. Its MMConnectionStateChanged event and the
            // one on Wsock both feed MMConnectionStateChanged below, which reacts to that
            // connection going up or down from either source.
            ucLoginControl.CCTConnection = cctConnector;
            ucLoginControl.MMConnectionStateChanged += MMConnectionStateChanged;
            Wsock.MMConnectionStateChanged += MMConnectionStateChanged;
            ucLoginControl.LoggingInEventHandler += UcCCTLoginLoggingInEventHandler;
            ucLoginControl.LogInCompletedEventHandler += UcCCTLoginLogInCompletedEventHandler;
            // Accepting or rejecting from the alert control leads to AcceptContact or
            // RejectContact, which start or discard the contact's chat.
            UcContactAlert.ContactAcceptEvent += AcceptContact;
            UcContactAlert.ContactRejectEvent += RejectContact;
            // Sidebar requests act on the selected tab or open new tabs. Transfer and consult use
            // tabControl.SelectedItem, history and observe add tabs, and the screen-pop and
            // force-open events drive the chat-extra section on the right.
            sidebar.BlindTransferRequested += BlindTransferCurrentContact;
            sidebar.AgentConsultRequested += ConsultAgentOnCurrentContact;
            sidebar.NewChatHistoryEvent += ChatHistory;
            sidebar.ObserveContactEvent += ObserveContact;
            sidebar.AddNewScreenPop += AddNewScreenPopHandler;
            sidebar.ForceChatExtraOpen += ForceChatExtraOpenHandler;

            // Each websocket handler casts e.Notification to its own type and does nothing when
            // the cast yields null. Handlers that touch controls use the blocking
            // Dispatcher.Invoke, so the raising thread waits until the UI change is done before
            // the handler returns.
            WsockEvent.AgentJoinRoomNotification += WsAgentJoinRoomHandler;
            WsockEvent.NewMessageNotification += WsNewMessageHandler;
            WsockEvent.NewPagePushNotification += WsNewPagePushHandler;
            WsockEvent.NewWelcomeMessageNotification += WsNewWelcomeMessageHandler;
            WsockEvent.NewWhisperMessageNotification += WsNewWhisperMessageHandler;
            WsockEvent.NewComfortMessageNotification += WsNewComfortMessageHandler;
            WsockEvent.CustomerDisconnectNotification += WsCustomerDisconnectHandler;
            WsockEvent.CustomerConnectionStatusNotification += WsCustomerConnectionStatusHandler;
            WsockEvent.AgentQuitChatNotification += WsAgentQuitChatHandler;
            WsockEvent.AgentExitRoomNotification += WsAgentExitRoomHandler;
            WsockEvent.AgentChangeConferenceOwnerNotification += WsAgentChangeConferenceOwnerHandler;
            WsockEvent.IsTypingNotification += WsIsTypingHandler;
            WsockEvent.AgentActiveNotification += WsAgentActiveHandler;
            WsockEvent.SupervisorBargeNotification += WsSupervisorBargeHandler;
            WsockEvent.ScreenPopsNotification += WsScreenPopsHandler;
        }
        #endregion

        #region WebSocket messages
        /// <summary>
        /// Sidebar history requests open a transcript tab; see AddNewHistoryWindow.
        /// </summary>
        private void ChatHistory(CustomerHistory history)
        {
            AddNewHistoryWindow(history);
        }
        /// <summary>
        /// Welcome messages can arrive before AddNewChatWindow has put the contact's tab in
        /// chatrooms. If a tab exists, the message is written straight away. If not, it is parked
        /// in MissedWelcomeMessage, and CheckMissedWelcomeMessage writes it once the tab is
        /// created. Only messageType WELCOMEMESSAGE, compared case-insensitively, is shown or
        /// parked; other types are dropped.
        /// </summary>
        private void WsNewWelcomeMessageHandler(object s, NotificationEvent e)
        {
            NewMessageNotification messageEvent = e.Notification as NewMessageNotification;
            if (messageEvent != null)
            {
                try
                {
                    long contactGuid = messageEvent.body.guid;
                    log.Info("Received new welcome message for contact - " + contactGuid);
                    if(chatrooms.ContainsKey(contactGuid))
                    {
                        //display welcome message on chat tab
                        UcChatTab correctTab = chatrooms[contactGuid];
                        this.Dispatcher.Invoke(() =>
                        {
                            if (messageEvent.body.messageType.ToUpper().Equals("WELCOMEMESSAGE"))
                            {
                                log.Info("Writing new welcome message to chat window for contact - " + contactGuid);
                                correctTab.ChatWindow.AppendAsSystemInfo("WelcomeMessage", messageEvent.body.message);
                            }
                        }
                        );
                    }
                    else
                    {
                        log.Info("Could not find chat tab for welcome message in map for contact - " + contactGuid);
                        //save welcome message to display later
                        if (messageEvent.body.messageType.ToUpper().Equals("WELCOMEMESSAGE"))
                        {
                            log.Info("Saving WelcomeMessage to populate later for contact - " + contactGuid);
                            // Removing before adding keeps only the latest welcome per contact. A
                            // second message for guid 42 replaces the first one instead of making
                            // Add throw on the existing key.
                            if(MissedWelcomeMessage.ContainsKey(contactGuid))
                            {
                                MissedWelcomeMessage.Remove(contactGuid);
                            }
                            MissedWelcomeMessage.Add(contactGuid, messageEvent.body.message);
                        }
                    }
                }
                catch (Exception err)
                {
                    log.Error("Exception new welcome message notification handler " + messageEvent.ToString(), err);  
                }
            }
        }

        /// <summary>
        /// Used for whispers on an observed contact. The text goes to the tab's consult pane when
        /// it has one, otherwise to its main chat window. If chatrooms has no tab for the guid,
        /// nothing is written.
        /// </summary>
        private void DisplayWhisperObserve(long contactGuid, NewMessageNotification messageEvent)
        {
            if (chatrooms.ContainsKey(contactGuid))
            {
                UcChatTab correctTab = chatrooms[contactGuid];
                if (correctTab.ConsultWindow != null)
                {
                    this.Dispatcher.Invoke(() => { correctTab.ConsultWindow.AppendAsOtherWhisperAgent(messageEvent.body.timestamp, messageEvent.body.displayName, messageEvent.body.message); });
                }
                else
                {
                    this.Dispatcher.Invoke(() => { correctTab.ChatWindow.AppendAsOtherWhisperAgent(messageEvent.body.timestamp, messageEvent.body.displayName, messageEvent.body.message); });
                }
            }
        }

        /// <summary>
        /// Writes the whisper into the main chat window only when that window's type is
        /// CONSULT_RECEIVER, the type both barge handlers switch it to. In any other state this
        /// step writes nothing, and the consulting lookup that follows in the caller may still
        /// place it. The caller has already checked that chatrooms holds the guid.
        /// </summary>
        private void DisplayWhisperBarge(long contactGuid, NewMessageNotification messageEvent)
        {
            //use the whisper tab
            UcChatTab correctTab = chatrooms[contactGuid];
            //if we are barging use the chat window
            if (correctTab.ChatWindow != null && correctTab.ChatWindow.Type == UcChatWindow.WindowType.CONSULT_RECEIVER)
            {
                this.Dispatcher.Invoke(() =>
                {
                    correctTab.ChatWindow.AppendAsOtherWhisperAgent(messageEvent.body.timestamp, messageEvent.body.displayName, messageEvent.body.message);
                });
            }
        }

        /// <summary>
        /// The routing order matters. An observed contact is handled on its own, and the handler
        /// returns. Otherwise the barge step runs for any contact in chatrooms. Then, without
        /// returning, the consult step runs for any contact in consulting, so one whisper can pass
        /// through both steps when its guid is in both maps.
        /// </summary>
        private void WsNewWhisperMessageHandler(object s, NotificationEvent e)
        {
            NewMessageNotification messageEvent = e.Notification as NewMessageNotification;
            if (messageEvent != null)
            {
                try
                {
                    long contactGuid = messageEvent.body.guid;
                    log.Info("Received new whisper message for contact - " + contactGuid);

                    //handle if this is an observe whisper and display in sidebar
                    if (observing.ContainsKey(contactGuid))
                    {
                        log.Info("Found observe chatroom");
                        DisplayWhisperObserve(contactGuid, messageEvent);
                        return;
                    }

                    //first handle barge case
                    if (chatrooms.ContainsKey(contactGuid))
                    {
                        DisplayWhisperBarge(contactGuid, messageEvent);
                    }
                    else
                    {
                        log.Error("Could not find chat tab for whisper message in consult map for contact - " + contactGuid);
                    }

                    //now handle all other whispers
                    if (consulting.ContainsKey(contactGuid))
                    {
                        //found a whisper from a consult contact
                        //chatroom dictionary is keyed off of the parent contact
                        long correctKey = consulting[contactGuid];
                        // consulting maps a parent contact ID to its consult contact ID, as filled
                        // by AddConsultWindow and AddNewChatWindow. Example: with consulting[100]
                        // = 200, a whisper for guid 100 writes to chatrooms[200] if that tab
                        // exists, otherwise to chatrooms[100]. If neither exists, the indexer
                        // throws and the catch below logs it.
                        UcChatTab correctTab;
                        if (chatrooms.ContainsKey(correctKey))
                        {
                            //the parent contact is still active
                            correctTab = chatrooms[consulting[contactGuid]];
                        }
                        else
                        {
                            //the parent has dropped - this must be a whisper destined for the orig agent only
                            correctTab = chatrooms[contactGuid];
                        }

                        this.Dispatcher.Invoke(() =>
                        {
                            if (messageEvent.body.messageType.ToUpper().Equals("WHISPER"))
                            {
                                // A tab whose own contact is a consult contact is the receiving
                                // side and shows the whisper in its main window. Any other tab is
                                // the originating or conference side and shows it in its consult
                                // pane. Only messageType WHISPER is written.
                                if (correctTab.Contact.IsConsultContact())
                                {
                                    log.Info("Writing new whisper message to chat window [consult receiver] for contact - " +
                                             contactGuid);
                                    correctTab.ChatWindow.AppendAsOtherWhisperAgent(messageEvent.body.timestamp,
                                                                                    messageEvent.body.displayName,
                                                                                    messageEvent.body.message);
                                }
                                else
                                {
                                    log.Info("Writing new whisper message to chat window [consult orig / conf] for contact - " +
                                             contactGuid);
                                    correctTab.ConsultWindow.AppendAsOtherWhisperAgent(messageEvent.body.timestamp,
                                                                                       messageEvent.body.displayName,
                                                                                       messageEvent.body.message);
                                }
                            }
                        }
                        );
                    }

                }
                catch (Exception err)
                {
                    log.Error("Exception in new whisper message notification handler " + messageEvent.ToString(), err);  
                }
            }
        }

        /// <summary>
        /// Unlike welcome messages, a comfort message for a contact that has no tab yet is logged
        /// as an error and not kept for later. Only messageType COMFORTMESSAGE is written.
        /// </summary>
        private void WsNewComfortMessageHandler(object s, NotificationEvent e)
        {
            NewMessageNotification messageEvent = e.Notification as NewMessageNotification;
            if (messageEvent != null)
            {
                try
                {
                    long contactGuid = messageEvent.body.guid;
                    log.Info("Received new comfort message for contact - " + messageEvent.body.guid);
                    if (chatrooms.ContainsKey(contactGuid))
                    {
                        //display comfort message on chat tab
                        UcChatTab correctTab = chatrooms[contactGuid];
                        this.Dispatcher.Invoke(() =>
                        {
                            if (messageEvent.body.messageType.ToUpper().Equals("COMFORTMESSAGE"))
                            {
                                log.Info("Writing new comfort message to chat window for contact - " +
                                         contactGuid);
                                correctTab.ChatWindow.AppendAsSystemInfo("ComfortMessage", messageEvent.body.message);
                            }
                        }
                        );
                    }
                    else
                    {
                        log.Error("Could not find chat tab for comfort message in map for contact - " + contactGuid);
                    }
                }
                catch (Exception err)
                {
                    log.Error("Exception in comfort message notification handler " + messageEvent.ToString(), err);  
                }
            }
        }


        /// <summary>
        /// GetCorrectTab also resolves a consult receiver's parent guid to its tab, so both sides
        /// of a consult see the customer's text. Sender type CUSTOMER, in any case, gets customer
        /// styling, and every other sender is shown as an agent. A guid with no tab is logged as an
        /// error.
        /// </summary>
        private void WsNewMessageHandler(object s, NotificationEvent e)
        {
            NewMessageNotification messageEvent = e.Notification as NewMessageNotification;
            if (messageEvent != null)
            {
                try
                {
                    long contactGuid = messageEvent.body.guid;
                    UcChatTab correctTab = GetCorrectTab(contactGuid);
                    log.Info("Received new chat message for contact - " + messageEvent.body.guid);
                    if (correctTab != null)
                    {
                        //display message on chat tab
                        this.Dispatcher.Invoke(() =>
                        {
                            if (messageEvent.body.sender.type.ToUpper().Equals("CUSTOMER"))
                            {
                                log.Info("Writing new customer chat to chat window for contact - " + contactGuid);
                                correctTab.ChatWindow.AppendAsCustomer(messageEvent.body.timestamp,
                                                                       messageEvent.body.displayName,
                                                                       messageEvent.body.message);
                            }
                            else
                            {
                                log.Info("Writing new agent chat to chat window for contact - " + contactGuid);
                                correctTab.ChatWindow.AppendAsAgent(messageEvent.body.timestamp,
                                                                    messageEvent.body.displayName,
                                                                    messageEvent.body.message);
                            }
                            // This call sits inside the dispatched block because it may start an
                            // opacity animation on the tab, which has to run on the UI thread. It
                            // flashes the tab only when that tab is not the one in view.
                            CheckIfTabNotificationIsRequired(correctTab);
                        }
                        );
                    }
                    else
                    {
                        log.Error("Could not find chat tab for new message in map for contact - " +
                                  messageEvent.body.guid);
                    }
                }
                catch (Exception err)
                {
                    log.Error("Exception in new message notification handler " + messageEvent.ToString(), err);  
                }
            }
        }

        /// <summary>
        /// Uses the same tab lookup and sender split as WsNewMessageHandler, but appends the pushed
        /// URL instead of text and never flashes the tab.
        /// </summary>
        private void WsNewPagePushHandler(object s, NotificationEvent e)
        {
            NewPagePushNotification messageEvent = e.Notification as NewPagePushNotification;
            if (messageEvent != null)
            {
                try
                {
                    long contactGuid = messageEvent.body.guid;
                    UcChatTab correctTab = GetCorrectTab(contactGuid);
                    log.Info("Received new page push message for contact - " + messageEvent.body.guid);
                    if (correctTab != null)
                    {
                        //display message on chat tab
                        this.Dispatcher.Invoke(() =>
                        {
                            if (messageEvent.body.sender.type.ToUpper().Equals("CUSTOMER"))
                            {
                                correctTab.ChatWindow.AppendAsCustomerURL(messageEvent.body.timestamp,
                                                                          messageEvent.body.displayName,
                                                                          messageEvent.body.url);
                            }
                            else
                            {
                                correctTab.ChatWindow.AppendAsAgentURL(messageEvent.body.timestamp,
                                                                       messageEvent.body.displayName,
                                                                       messageEvent.body.url);
                            }
                        }
                        );
                    }
                    else
                    {
                        log.Error("Could not find chat tab for new page push in map for contact - " +
                                  messageEvent.body.guid);
                    }
                }
                catch (Exception err)
                {
                    log.Error("Exception in new page push notification handler " + messageEvent.ToString(), err);  
                }
            }
        }
        /// <summary>
        /// Only records the notification; no UI is touched here. After the contact is accepted,
        /// AddNewChatWindow polls joinRoomDetails for up to ten seconds. Once it finds the entry,
        /// it builds the tab from the stored details and removes the entry.
        /// </summary>
        private void WsAgentJoinRoomHandler(object s, NotificationEvent e)
        {
            AgentJoinRoomNotification messageEvent = e.Notification as AgentJoinRoomNotification;
            if (messageEvent != null)
            {
                try
                {
                    log.Info("Received JoinRoom notification for contact - " + messageEvent.body.guid);
                    // Add throws if a join for the same guid is still pending; the exception is
                    // caught and logged, and the first notification is kept. The UI thread reads
                    // the map while it waits in AddNewChatWindow, so each access takes its lock.
                    lock (joinRoomDetails)
                    {
                        joinRoomDetails.Add(messageEvent.body.guid,messageEvent);
                    }
                }

                catch (Exception err)
                {
                    log.Error("Exception in agent join room handler " + messageEvent.ToString(), err);
                }
            }
        }

        /// <summary>
        /// Three cases are checked in order. First, a guid in consulting with no tab keyed by
        /// itself runs the leaving path without close reasons. Second, a tab of type CONFERENCE
        /// whose window is not the conference owner is a passive member and also gets no close
        /// reasons. Third, every other tab gets close reasons and disables consulting in the
        /// sidebar. A guid in neither map is only logged.
        /// </summary>
        private void WsCustomerDisconnectHandler(object s, NotificationEvent e)
        {
            CustomerDisconnectNotification messageEvent = e.Notification as CustomerDisconnectNotification;
            if (messageEvent != null)
            {
                try
                {
                    long contactGuid = messageEvent.body.guid;
                    log.Info("Received customer disconnect notification for contact - " + contactGuid);

                    //check if the disconnect is for a consulting agent that has not accepted the consult yet
                    if (consulting.ContainsKey(contactGuid) && !chatrooms.ContainsKey(contactGuid))
                    {
                        log.Info("Customer disconnect for consult destination agent for contact - " + contactGuid);
                        //add the close reason window, but not call enable consult (agent won't be able to call consult)
                        ContactLeavingChat(messageEvent, false);
                    }
                    else if (chatrooms.ContainsKey(contactGuid))
                    {
                        if(chatrooms[contactGuid].ChatWindow.Type == UcChatWindow.WindowType.CONFERENCE && !(chatrooms[contactGuid].ChatWindow.ConferenceOwner))
                        {
                            log.Info("Customer disconnect for passive conference agent - " + contactGuid);
                            ContactLeavingChat(messageEvent, false);
                            return;
                        }
                        //handle a customer disconnect - open the close reason in the chat window.
                        //for an active conference is is possible to have another chat tab, which will also directly close (chatOrigination needs to be true)
                        log.Info("Customer disconnect for active conference agent / consult originating agent / 1-1 chat - " + contactGuid);
                        ContactLeavingChat(messageEvent, true);
                    }
                    else
                    {
                        log.Error("Could not find chat tab in map " + messageEvent.ToString());
                    }
                }

                catch (Exception err)
                {
                    log.Error("Exception in Customer Disconnect handler " + messageEvent.ToString(), err);
                }
            }
        }

        /// <summary>
        /// Both branches make the same call; the checks only decide whether a tab can exist for the
        /// guid. The first branch matches a guid reached through consulting, the second a guid with
        /// its own tab. Anything else is logged as missing.
        /// </summary>
        private void WsCustomerConnectionStatusHandler(object s, NotificationEvent e)
        {
            CustomerConnectionStatusNotification messageEvent = e.Notification as CustomerConnectionStatusNotification;
            if (messageEvent != null)
            {
                try
                {
                    long contactGuid = messageEvent.body.guid;
                    log.Info("Received customer Connection Status notification for contact - " + contactGuid);

                    //check if the reconnection is for a consulting agent that has not accepted the consult yet
                    if (consulting.ContainsKey(contactGuid) && !chatrooms.ContainsKey(contactGuid))
                    {
                        UpdateCustStatus(contactGuid, messageEvent.body.isConnected);
                    }
                    else if (chatrooms.ContainsKey(contactGuid))
                    {
                        UpdateCustStatus(contactGuid, messageEvent.body.isConnected);
                    }
                    else
                    {
                        log.Error("Could not find chat tab in map " + messageEvent.ToString());
                    }
                }

                catch (Exception err)
                {
                    log.Error("Exception in Customer Connection Status handler " + messageEvent.ToString(), err);
                }
            }
        }

        /// <summary>
        /// GetCorrectTab resolves consult receivers to their tab. On reconnect the status icon
        /// turns green and input is enabled again, except in OBSERVE or barged windows, which keep
        /// their send controls off. On loss the icon turns red and input is disabled for every
        /// window type. Only the main chat window changes, never a consult pane.
        /// </summary>
        private void UpdateCustStatus(long guid, bool isConnected)
        {
            //use the parent tab which hold the chat window
            UcChatTab correctTab = GetCorrectTab(guid);
            if (correctTab.ChatWindow != null)
            {
                log.Info("Found correct tab for customer connection status change");
                this.Dispatcher.Invoke(() =>
                                           {
                                               if (isConnected)
                                               {
                                                   log.Info("Setting customer connection status to true");
                                                   correctTab.ChatWindow.UpdateIconColourStatus("Green");
                                                   correctTab.ChatWindow.AppendAsSystemInfo("Customer Disconnect",
                                                                                            "Customers connection has been restored");
                                                   if (correctTab.ChatWindow.Type ==
                                                       UcChatWindow.WindowType.OBSERVE ||
                                                       correctTab.ChatWindow.IsBarge)
                                                   {
                                                       log.Info(
                                                           "Not setting send functionality back to true as window type is observe or barged in");
                                                   }
                                                   else
                                                   {
                                                       correctTab.ChatWindow.tbComment.IsEnabled = true;
                                                       correctTab.ChatWindow.btnSend.IsEnabled = true;
                                                   }
                                               }
                                               else
                                               {
                                                   log.Info("Setting customer connection status to false");
                                                   correctTab.ChatWindow.UpdateIconColourStatus("Red");
                                                   correctTab.ChatWindow.tbComment.IsEnabled = false;
                                                   correctTab.ChatWindow.btnSend.IsEnabled = false;
                                                   correctTab.ChatWindow.AppendAsSystemInfo("Customer Disconnect",
                                                                                            "Customer has temporarily lost connection");
                                               }
                                           });
            }
        }

        /// <summary>
        /// Only contacts that have their own tab are handled. A guid known only through consulting
        /// is logged as missing.
        /// </summary>
        private void WsAgentQuitChatHandler(object s, NotificationEvent e)
        {
            AgentQuitChatNotification messageEvent = e.Notification as AgentQuitChatNotification;
            if (messageEvent != null)
            {
                try
                {
                    long contactGuid = messageEvent.body.guid;
                    log.Info("Received agent quit chat notification for contact - " + contactGuid);
                    if (chatrooms.ContainsKey(contactGuid))
                    {
                        //handle an agent quit / agent exit from a consult
                        AgentLeavingChat(messageEvent);
                    }
                    else
                    {
                        log.Error("Could not find chat tab in map " + messageEvent.ToString());
                    }
                }

                catch (Exception err)
                {
                    log.Error("Could not decode new join room notification " + messageEvent.ToString(), err);  
                }
            }
        }

        /// <summary>
        /// AgentExitRoom holds all the routing. This wrapper only casts, logs and catches.
        /// </summary>
        private void WsAgentExitRoomHandler(object s, NotificationEvent e)
        {
            AgentExitRoomNotification notification = e.Notification as AgentExitRoomNotification;
            if (notification != null)
            {
                log.Info("Recieved new AgentExit notification for contact - " + notification.body.guid);
                try
                {
                    AgentExitRoom(notification);
                }

                catch (Exception err)
                {
                    log.Error("Exception in wsAgentExitRoomHandler " + notification.ToString(), err);  
                }
            }
        }

        /// <summary>
        /// chatrooms is indexed directly, so a guid with no tab throws and the catch logs it.
        /// Observe windows only get a notice naming the new owner. Any other tab becomes the active
        /// conference owner when newOwner matches this agent's ID, and the passive one otherwise.
        /// </summary>
        private void WsAgentChangeConferenceOwnerHandler(object s, NotificationEvent e)
        {
            AgentChangeConferenceOwnerNotification messageEvent = e.Notification as AgentChangeConferenceOwnerNotification;
            if (messageEvent != null)
            {
                try
                {
                    long contactGuid = messageEvent.body.guid;
                    UcChatTab correctTab = chatrooms[contactGuid];
                    log.Info("Recieved new change conference owner notification for contact - " + contactGuid);

                    //check if this is an observe window
                    if (correctTab.ChatWindow != null && correctTab.ChatWindow.Type == UcChatWindow.WindowType.OBSERVE)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            correctTab.ChatWindow.AppendAsSystemInfo("ConferenceOwner",
                                                         string.Format("{0} is the new conference owner",
                                                                       messageEvent.body.newOwner));
                        }
                        );
                        return;
                    }


                    //set the conference active flag on the correct tab
                    if (messageEvent.body.newOwner.Equals(Globals.agentID.ToString()))
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            log.Info("Setting as Active conference owner [" + Globals.agentID + "] on contact - " + contactGuid);
                            correctTab.SetAsConferenceOwner(true);
                        }
                        );
                    }
                    //but not for all others
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            log.Info("Setting as Passive conference owner [" + Globals.agentID + "] on contact - " + contactGuid);
                            correctTab.SetAsConferenceOwner(false);
                        }
                        );

                    }
                }

                catch (Exception err)
                {
                    log.Error("Exception in wsAgentChangeConferenceOwnerHandler " + messageEvent.ToString(), err);  
                }
            }
        }

        /// <summary>
        /// Repeats GetCorrectTab's lookup, but also records whether the tab belongs to the consult
        /// receiver. That is the case either when the tab was reached through consulting, or when
        /// its window type is CONSULT_RECEIVER, as after a barge. The flag decides in
        /// DisplayIsTyping which pane shows the indicator.
        /// </summary>
        private void WsIsTypingHandler(object s, NotificationEvent e)
        {
            IsTypingNotification notification = e.Notification as IsTypingNotification;
            if (notification != null)
            {
                UcChatTab correctTab = null;
                
                long guid = notification.body.guid;
                bool isConsultReceiver = false;

                log.Info("Recieved IsTyping notification - " + guid);

                try
                {
                    //first check if we are a consult receiver
                    if (consulting.ContainsKey(guid) && !chatrooms.ContainsKey(guid))
                    {
                        //we are the consult receiver
                        correctTab = chatrooms[consulting[guid]];
                        isConsultReceiver = true;
                    }
                    else if (chatrooms.ContainsKey(guid))
                    {
                        //we are on the correct standard chat tab - may need to switch if this is a whisper
                        correctTab = chatrooms[guid];
                        if (correctTab.ChatWindow != null &&
                            correctTab.ChatWindow.Type.Equals(UcChatWindow.WindowType.CONSULT_RECEIVER))
                        {
                            isConsultReceiver = true;
                        }
                    }

                    if (correctTab != null)
                    {
                        DisplayIsTyping(isConsultReceiver, correctTab, notification);
                    }
                    isConsultReceiver = false;
                }
                catch (Exception err)
                {
                    log.Error("Exception in wsIsTypingHandler " + notification.ToString(), err);  
                }
            }
        }

        /// <summary>
        /// For a consult receiver, every typing event goes to the main window whatever its
        /// messageType. Otherwise messageType NORMAL goes to the main window and WHISPER goes to
        /// the consult pane, each only if that pane exists. Any other type shows nothing.
        /// </summary>
        private void DisplayIsTyping(bool isConsultReceiver, UcChatTab correctTab, IsTypingNotification messageEvent)
        {
            this.Dispatcher.Invoke(() =>
                                        {
                                            if (isConsultReceiver)
                                            {
                                                correctTab.ChatWindow.DisplayIsTyping(messageEvent);
                                            }
                                            else
                                            {
                                                //check if this is the correct tab for withchat or whisper
                                                if (correctTab.ChatWindow != null &&
                                                    messageEvent.body.messageType.ToUpper().Equals("NORMAL"))
                                                {
                                                    correctTab.ChatWindow.DisplayIsTyping(messageEvent);
                                                }
                                                if (correctTab.ConsultWindow != null &&
                                                    messageEvent.body.messageType.ToUpper().Equals("WHISPER"))
                                                {
                                                    correctTab.ConsultWindow.DisplayIsTyping(messageEvent);
                                                }
                                            }
                                        }
                    );
        }

        /// <summary>
        /// Notifications that name this agent are ignored. The three userType checks are separate
        /// ifs, each case-insensitive, and only the one matching the value runs. A repeat
        /// SUPERVISOR_OBSERVE for a guid already in observingData makes Add throw. The outer catch
        /// then logs it, and no notice is shown.
        /// </summary>
        private void WsAgentActiveHandler(object s, NotificationEvent e)
        {
            AgentActiveNotification messageEvent = e.Notification as AgentActiveNotification;
            if (messageEvent != null)
            {
                try
                {
                    log.Info(string.Format("Recieved AgentActive notification - AgentID:{0} GUID:{1} ",messageEvent.body.agentId
                        , messageEvent.body.guid));
                    //check it it was us
                    if (messageEvent.body.agentId != Globals.agentID.ToString())
                    {

                        //if agentActive for supervisorObserver, draw a message in the chat window to say another user has joined
                        if (messageEvent.body.userType.ToUpper().Equals("SUPERVISOR_OBSERVE"))
                        {
                            // observingData records which supervisor observes the contact.
                            // AgentExitRoom compares the exiting agent with this entry to spot
                            // that supervisor leaving, then allows consult requests again.
                            observingData.Add(messageEvent.body.guid, messageEvent.body.agentId);
                            var correctTab = GetCorrectTab(messageEvent.body.guid);
                            this.Dispatcher.Invoke(() =>
                            {   
                                correctTab.ChatWindow.AppendAsSystemInfo("Supervisor Observe",
                                    string.Format("Supervisor {0} is observing this chat", messageEvent.body.agentId));
                                //disable the request to consult button, so only one observe is allowed per chat
                                //if using a newcomer conference - the UX gets weird which each observer shown below each other
                                sidebar.AllowRequestToConsultAnAgent(false, messageEvent.body.guid, messageEvent.body.agentId);
                            }
                        );
                        }

                        //if agentActive for passive conference user, draw a message in the chat window to say another user has joined
                        if (messageEvent.body.userType.ToUpper().Equals("PASSIVE_PARTICIPANT"))
                        {
                            var correctTab = GetCorrectTab(messageEvent.body.guid);
                            if (correctTab.ChatWindow != null && correctTab.ChatWindow.Type == UcChatWindow.WindowType.OBSERVE)
                            {
                                    // remainingOtherAgentsInChat counts the other agents present.
                                    // AgentExitRoom lowers it for OBSERVE and BARGE windows and
                                    // reports when it reaches 0. The count rises for every window
                                    // type, but only observe windows print the join notice.
                                    correctTab.ChatWindow.remainingOtherAgentsInChat++;
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        correctTab.ChatWindow.AppendAsSystemInfo("Consult",
                                            string.Format("Agent {0} has joined this chat", messageEvent.body.agentId));
                                    }
                            );
                            }
                            else
                            {
                                correctTab.ChatWindow.remainingOtherAgentsInChat++;
                            }
                        }

                        //if agentActive for supervisorbarge user, swap the chat into whisper window and change text
                        if (messageEvent.body.userType.ToUpper().Equals("SUPERVISOR_BARGE"))
                        {
                            var correctTab = GetCorrectTab(messageEvent.body.guid);
                            try
                            {
                                // Any consult pane is removed first. Switching the window to
                                // CONSULT_RECEIVER with IsBarge set makes DisplayWhisperBarge
                                // route whispers here. It also stops EnableSendFunc and
                                // UpdateCustStatus from enabling input again.
                                this.Dispatcher.Invoke(() =>
                                {
                                    if (correctTab.ConsultWindow != null)
                                    {
                                        correctTab.RemoveConsultWindow();
                                    }
                                    correctTab.ChatWindow.SetType(UcChatWindow.WindowType.CONSULT_RECEIVER);
                                    correctTab.ChatWindow.lblTitle.Content = "Superviser barge";
                                    correctTab.ChatWindow.IsBarge = true;
                                    correctTab.ChatWindow.AppendAsSystemInfo("Supervisor Barge",
                                        string.Format("Supervisor {0} has barged into this chat", messageEvent.body.agentId));
                                }
                                );
                            }
                                catch(Exception exc)
                                {log.Error("exception in SUPERVISOR_BARGE", exc);}
                        }
                    }
                    else
                    {
                        log.Info("Found myself in agent active notification");
                    }
                }
                catch (Exception err)
                {
                    log.Error("Exception in wsAgentActiveHandler " + messageEvent.ToString(), err);  
                }
            }
        }

        //Handler for updating the chat on the barged in supervisor
        private void WsSupervisorBargeHandler(object s, NotificationEvent e)
        {
            // Differs from the SUPERVISOR_BARGE branch of WsAgentActiveHandler in two ways. It
            // records through consultReceiverBeforeBarge that the window was already a consult
            // receiver, and it clears ConferenceOwner so the window is no longer treated as the
            // conference owner.
            SupervisorBargeNotification messageEvent = e.Notification as SupervisorBargeNotification;
            if (messageEvent != null)
            {
                var correctTab = GetCorrectTab(messageEvent.body.guid);
                
                try
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        // Checked before the SetType call below, so the flag holds the window's
                        // type from before the barge.
                        if (correctTab.ChatWindow.Type == UcChatWindow.WindowType.CONSULT_RECEIVER)
                        {
                            correctTab.ChatWindow.consultReceiverBeforeBarge = true;
                        }
                        if (correctTab.ConsultWindow != null)
                        {
                            correctTab.RemoveConsultWindow();
                        }
                        correctTab.ChatWindow.SetType(UcChatWindow.WindowType.CONSULT_RECEIVER);
                        correctTab.ChatWindow.lblTitle.Content = "Superviser barge";
                        correctTab.ChatWindow.IsBarge = true;
                        correctTab.ChatWindow.ConferenceOwner = false;
                        correctTab.ChatWindow.AppendAsSystemInfo("Supervisor Barge",
                            string.Format("Supervisor {0} has barged into this chat", messageEvent.body.supervisorId));
                    }
                    );
                }
                catch (Exception exc) { log.Error("exception in SUPERVISOR_BARGE", exc); }
            }
        }
        /// <summary>
        /// The reply arrives as a ScreenPopsNotification, which WsScreenPopsHandler passes to the
        /// sidebar. This is called once AddNewChatWindow or CreateNewEmailContact has added its
        /// tab.
        /// </summary>
        private void RequestScreenPops(long contactGuid)
        {
            //request screenpops - in a stand-alone method due to the need to unit test
            Wsock.Send(new ScreenPopRequest
            {
                apiVersion = EncoderDecoder.Requests.BaseRequest.JSapiVersion.Item_1_3,
                body =
                {
                    guid = contactGuid
                }
            });
        }
        /// <summary>
        /// The sidebar call is made on the UI thread through a blocking Invoke, so the raising
        /// thread waits for it.
        /// </summary>
        private void WsScreenPopsHandler(object s, NotificationEvent e)
        {
            ScreenPopsNotification messageEvent = e.Notification as ScreenPopsNotification;
            if (messageEvent != null)
            {
                try
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        sidebar.AddScreenPops(messageEvent);
                    }
                    );
                }
                catch (Exception exc)
                {
                    log.Error("exception in SUPERVISOR_BARGE", exc);
                }
            }
        }
        #endregion

         
        /// <summary>
        /// chatOriginater decides whether close-reason codes from the notification are loaded into
        /// the chat window and sidebar consulting is turned off. The rest runs for every caller: a
        /// customer-exit notice, sending disabled and the barge button hidden. On a consult pane,
        /// Drop is replaced by a Close button wired to BtnCloseBargeWhisperClick. customerLeftChat
        /// is set before the dispatch, on the calling thread. A guid with no tab does nothing.
        /// </summary>
        private void ContactLeavingChat(CustomerDisconnectNotification notification, bool chatOriginater)
        {
            long contactGuid = notification.body.guid;
            UcChatTab correctTab = GetCorrectTab(contactGuid);

            if (correctTab != null)
            {
                correctTab.ChatWindow.customerLeftChat = true;
                this.Dispatcher.Invoke(() =>
                                           {
                                               //populate reason codes
                                               if (chatOriginater)
                                               {
                                                   log.Info(
                                                       "Populating close reason codes from customer disconnect for contact - " +
                                                       contactGuid);
                                                   sidebar.EnableConsult(false);
                                                   ClosedReasonCodes codes = CreateClosedReasonCodesList(notification);
                                                   correctTab.ChatWindow.PopulateClosedReasons(codes);
                                               }
                                               log.Info("Writing customer disconnect status message to chat window for contact - " + contactGuid);
                                               if (correctTab.ChatWindow.IsBarge)
                                               {
                                                   correctTab.ChatWindow.SupervisorLeftChat = true;
                                               }
                                               correctTab.ChatWindow.AppendAsSystemInfo("Customer Exit", "Customer has quit the chat");
                                               correctTab.ChatWindow.DisableSendingNewMessages();
                                               //hide barge button
                                               correctTab.ChatWindow.btnBarge.Visibility = Visibility.Hidden;
                                               if (correctTab.ConsultWindow != null)
                                               {
                                                   //we also do not want to send any more messages on the consult window if the customer has left the chat
                                                   log.Info("Writing customer disconnect status message to consult window for contact - " + contactGuid);
                                                   correctTab.ConsultWindow.AppendAsSystemInfo("Customer Exit", "Customer has quit the chat");
                                                   correctTab.ConsultWindow.DisableSendingNewMessages();
                                                   //hide the consult window close reason button (replaced by the close button as the customer has dropped, and the chat cannot be transfered)
                                                   correctTab.ConsultWindow.btnClose.Visibility = Visibility.Visible;
                                                   correctTab.ConsultWindow.btnClose.Click += correctTab.BtnCloseBargeWhisperClick;
                                                   correctTab.ConsultWindow.btnDrop.Visibility = Visibility.Hidden;
                                               }

                                           }
                                       );
            }
        }

        /// <summary>
        /// Close-reason codes are copied before the dispatch; then the window shows them and
        /// sending stops. The chatrooms entry is removed only after the blocking Invoke returns.
        /// Later notifications for this guid then find no tab, while the tab itself is not removed
        /// from the tab control here.
        /// </summary>
        private void AgentLeavingChat(AgentQuitChatNotification notification)
        {
            UcChatTab correctTab = chatrooms[notification.body.guid];
            ClosedReasonCodes codes = CreateClosedReasonCodesList(notification);
            this.Dispatcher.Invoke(() =>
                                    {
                                        sidebar.EnableConsult(false);
                                        correctTab.ChatWindow.PopulateClosedReasons(codes);
                                        correctTab.ChatWindow.DisableSendingNewMessages();
                                        correctTab.ChatWindow.ShowClosedReasonWindow();

                                    }
                );
            chatrooms.Remove(notification.body.guid);
        }


        /// <summary>
        /// Exit notifications are told apart by the maps, checked in this order. A guid whose
        /// observingData entry names the exiting agent is a supervisor leaving an observe. A guid
        /// in consulting with no tab of its own is the consult receiver's view. A guid with its own
        /// tab is split by window type into CONFERENCE, OBSERVE, BARGE, and, for any other type,
        /// the consult originator.
        /// </summary>
        private void AgentExitRoom(AgentExitRoomNotification notification)
        {
            long chatGuid = notification.body.guid;
            log.Info("Received agent exit room for contact - " + chatGuid);

            //if agent id has a consult entry for a supervisor then we are a supervisor observe
            //need to update the sidebar
            if (observingData.ContainsKey(chatGuid) && observingData[chatGuid] == notification.body.agentId)
            {
                log.Info("AgentExitRoom for scenario supervisor observe on contact - " + chatGuid);
                UcChatTab correctTab = chatrooms[chatGuid];

                log.Info("Writing agent exit status message to chat window on contact - " + chatGuid);
                // The notice goes to the consult pane when there is one, and always to the main
                // window. The sidebar then allows consult requests again, and the observingData
                // entry is dropped so a new observe can be recorded.
                if (correctTab.ConsultWindow != null)
                {
                    this.Dispatcher.Invoke(() =>
                                               {
                                                   correctTab.ConsultWindow.AppendAsSystemInfo("Supervisor Exit",
                                                                                               "Supervisor is no longer observing");
                                               });
                }
                this.Dispatcher.Invoke(() =>
                {
                    correctTab.ChatWindow.AppendAsSystemInfo("Supervisor Exit",
                                                                "Supervisor is no longer observing");
                    sidebar.AllowRequestToConsultAnAgent(true, chatGuid, notification.body.agentId);
                }
                    );
                observingData.Remove(chatGuid);
            }
                //if agent id has a consult entry for a destination consult agent then we are a transferee
                //we dont need the tab at this point, the widnow close even will take care of cleaning it up
            else if (consulting.ContainsKey(chatGuid) && !chatrooms.ContainsKey(chatGuid))
            {
                log.Info("AgentExitRoom for scenario ConsultReceiver on contact - " + chatGuid);
                // The tab is found through the parent guid, as in GetCorrectTab. If this agent is
                // the one leaving, the window is also marked as having lost the supervisor and the
                // customer, as well as the agent.
                UcChatTab correctTab = chatrooms[consulting[chatGuid]];
                this.Dispatcher.Invoke(() =>
                {
                    log.Info("Writing agent exit status message to chat window on contact - " + chatGuid);
                    if (notification.body.agentId == Globals.agentID.ToString())
                    {
                        correctTab.ChatWindow.SupervisorLeftChat = true;
                        correctTab.ChatWindow.customerLeftChat = true;
                    }
                    correctTab.ChatWindow.agentLeftChat = true;
                    correctTab.ChatWindow.AppendAsSystemInfo("Agent Exit", "Agent has closed the consult");
                    correctTab.ChatWindow.DisableSendingNewMessages();
                }
                    );
            }
                //otherwise we are a consulting agent and need to use chat dictionary to find the correct tab
            else if (chatrooms.ContainsKey(chatGuid))
            {
                var correctTab = chatrooms[chatGuid];
                // In a conference, the owner sees the passive agent leave, and the consult pane
                // gets a Close button wired to BtnCloseConfWhisperClick in place of Drop and
                // Promote. A non-owner is the one removed, so both panes stop sending. Both paths
                // write to the consult pane.
                if (correctTab.ChatWindow.Type == UcChatWindow.WindowType.CONFERENCE)
                {
                    Dispatcher.Invoke(() =>
                    {
                        //conference took place - if the agent leaving the room is the conf owner, then the passive whisper is being closed, use that windows cloe reason
                        if (correctTab.ChatWindow.ConferenceOwner)
                        {
                            log.Info("AgentExitRoom for scenario ConfActive on contact - " + chatGuid);
                            correctTab.ConsultWindow.agentLeftChat = true;
                            correctTab.ConsultWindow.AppendAsSystemInfo("Agent Exit",
                                                                        "Passive has left the conference");
                            correctTab.ConsultWindow.DisableSendingNewMessages();
                            correctTab.ConsultWindow.btnDrop.Visibility = Visibility.Hidden;
                            correctTab.ConsultWindow.btnPromote.Visibility = Visibility.Hidden;
                            correctTab.ConsultWindow.btnClose.Visibility = Visibility.Visible;
                            correctTab.ConsultWindow.btnClose.Click +=
                                correctTab.BtnCloseConfWhisperClick;
                            //use this opportunity to ensure that we dont have an incorrect window state
                            correctTab.ChatWindow.SetType(UcChatWindow.WindowType.NORMAL);
                        }
                            //otherwise the exit refers to us
                        else
                        {
                            log.Info("AgentExitRoom for scenario ConfPassive on contact - " + chatGuid);
                            correctTab.ConsultWindow.agentLeftChat = true;
                            correctTab.ConsultWindow.AppendAsSystemInfo("Agent Exit",
                                                                        "You have been kicked by the conference owner");
                            correctTab.ConsultWindow.DisableSendingNewMessages();
                            correctTab.ChatWindow.AppendAsSystemInfo("Agent Exit",
                                                                     "You have been kicked by the conference owner");
                            correctTab.ChatWindow.DisableSendingNewMessages();
                        }
                    }
                        );
                        //observe window
                }
                else if (correctTab.ChatWindow.Type == UcChatWindow.WindowType.OBSERVE)
                {
                    //conf presen leaving - mian chat tab
                    correctTab.ChatWindow.remainingOtherAgentsInChat--;
                    // The count was lowered just above, on the calling thread. Example: two
                    // PASSIVE_PARTICIPANT joins from a count of 0 give 2. The first exit of
                    // another agent leaves 1 and only names that agent. The second reaches 0,
                    // which also reports that all agents have left and turns the icon red. An exit
                    // naming this agent reports a kick whatever the count, and hides the barge
                    // button.
                    Dispatcher.Invoke(() =>
                    {
                        //let the console user know what the other users are doing
                        if (notification.body.agentId.Equals(Globals.agentID.ToString()))
                        {
                            correctTab.ChatWindow.agentLeftChat = true;
                            correctTab.ChatWindow.UpdateIconColourStatus("Red");
                            correctTab.ChatWindow.AppendAsSystemInfo("Agent Exit", "You have been kicked from the chat");
                            correctTab.ChatWindow.btnBarge.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            correctTab.ChatWindow.AppendAsSystemInfo("Agent Exit",
                                                                     string.Format("Agent {0} has left the chat",
                                                                                   notification.body.agentId));
                            if (correctTab.ChatWindow.remainingOtherAgentsInChat == 0)
                            {
                                correctTab.ChatWindow.AppendAsSystemInfo("Agent Exit",
                                                                         "All agents have left the chat");
                                correctTab.ChatWindow.agentLeftChat = true;
                                correctTab.ChatWindow.UpdateIconColourStatus("Red");
                            }
                        }
                    }
                        );
                }
                    //barging in
                else if (correctTab.ChatWindow.Type == UcChatWindow.WindowType.BARGE)
                {
                    //conf presen leaving - mian chat tab
                    correctTab.ChatWindow.remainingOtherAgentsInChat--;
                    // Follows the same count rules as the observe branch, but the leaving agent is
                    // also reported in the consult pane. When the count reaches 0 and a consult
                    // pane exists, that pane's Drop becomes a Close wired to
                    // BtnCloseBargeWhisperClick and the window type returns to NORMAL. Without a
                    // consult pane, the type stays BARGE.
                    Dispatcher.Invoke(() =>
                    {
                        //let the console user know what the other users are doing
                        if (notification.body.agentId.Equals(Globals.agentID.ToString()))
                        {
                            correctTab.ChatWindow.agentLeftChat = true;
                            correctTab.ChatWindow.UpdateIconColourStatus("Red");
                            correctTab.ChatWindow.AppendAsSystemInfo("Agent Exit", "You have been kicked from the chat");
                        }
                        else
                        {
                            correctTab.ChatWindow.AppendAsSystemInfo("Agent Exit",
                                                                     string.Format("Agent {0} has left the chat",
                                                                                   notification.body.agentId));
                            correctTab.ConsultWindow?.AppendAsSystemInfo("Agent Exit",
                                                                        string.Format("Agent {0} has left the chat",
                                                                                      notification.body.agentId));
                            //reset the UI to back in conference mode
                            if (correctTab.ChatWindow.remainingOtherAgentsInChat == 0)
                            {
                                if (correctTab.ConsultWindow != null)
                                {
                                    correctTab.ConsultWindow.btnClose.Visibility = Visibility.Visible;
                                    correctTab.ConsultWindow.btnClose.Click +=
                                        correctTab.BtnCloseBargeWhisperClick;
                                    correctTab.ConsultWindow.btnDrop.Visibility = Visibility.Hidden;
                                    correctTab.ChatWindow.SetType(UcChatWindow.WindowType.NORMAL);
                                }
                            }
                        }
                    }
                        );
                }
                else
                {
                    log.Info("AgentExitRoom for scenario ConsultOriginator on contact - " + chatGuid);
                    // A consult pane on a window that is not barged means the consulted agent
                    // closed the consult, so only the pane stops. Otherwise the main window stops.
                    // If this agent is the one leaving a barged window, it is flagged as
                    // supervisor and customer gone; in every other case only agentLeftChat is set.
                    Dispatcher.Invoke(() =>
                    {
                        if (correctTab.ConsultWindow != null && !correctTab.ChatWindow.IsBarge)
                        {
                            log.Info("Writing agent exit status message to chat window on contact - " + chatGuid);
                            correctTab.ConsultWindow.agentLeftChat = true;
                            correctTab.ConsultWindow.AppendAsSystemInfo("Agent Exit",
                                                                        "Agent has closed the consult");
                            correctTab.ConsultWindow.DisableSendingNewMessages();
                        }
                        else
                        {
                            log.Info("Writing agent exit status message to chat window on contact - " + chatGuid);
                            if (correctTab.ChatWindow.IsBarge && notification.body.agentId == Globals.agentID.ToString())
                            {
                                correctTab.ChatWindow.SupervisorLeftChat = true;
                                correctTab.ChatWindow.customerLeftChat = true;
                            }
                            else
                            {
                                correctTab.ChatWindow.agentLeftChat = true;
                            }
                            correctTab.ChatWindow.AppendAsSystemInfo("Agent Exit", "Agent has closed the consult");
                            correctTab.ChatWindow.DisableSendingNewMessages();
                        }                            

                    }
                    );

                }
            }
            else
            {
                log.Error("Could not find chat tab for new agent exit in map for contact - " + chatGuid);
            }
        }

        #region Consult accepted / rejected
        /// <summary>
        /// Retrieves the correctTab when handling a websocket notification
        /// </summary>
        /// <param name="contactGuid"></param>
        /// <returns></returns>
        private UcChatTab GetCorrectTab(long contactGuid)
        {
            // A guid in consulting without its own tab is a parent contact seen by the consult
            // receiver, so the receiver's tab is returned. Example: with chatrooms holding 200 and
            // consulting[100] = 200, guid 100 gives tab 200, and guid 200 gives tab 200 directly.
            // A guid in neither map returns null, which some callers test. A consulting value with
            // no tab makes the indexer throw.
            UcChatTab correctTab = null;
            //first check if we are a consult receiver
            if (consulting.ContainsKey(contactGuid) && !chatrooms.ContainsKey(contactGuid))
            {
                //we are the consult receiver
                correctTab = chatrooms[consulting[contactGuid]];
            }
            else if (chatrooms.ContainsKey(contactGuid))
            {
                //we are the standard chat tab
                correctTab = chatrooms[contactGuid];
            }
            return correctTab;
        }

        /// <summary>
        /// Builds a fresh ClosedReasonCodes from the notification's list, copying id and
        /// closedReason into new Code objects rather than reusing the notification's own. The type
        /// test is an exact GetType match, so only AgentQuitChatNotification and
        /// CustomerDisconnectNotification are copied. Any other type, including a derived one, gets
        /// the codes object exactly as constructed.
        /// </summary>
        private ClosedReasonCodes CreateClosedReasonCodesList(IBaseNotification notification)
        {
            ClosedReasonCodes codes = new ClosedReasonCodes();
            //populate reason codes
            if (notification.GetType() == typeof(AgentQuitChatNotification))
            { 
                AgentQuitChatNotification quitNotification = notification as AgentQuitChatNotification;
                codes.defaultReasonCode = quitNotification.body.closedReasonCodes.defaultReasonCode;
                foreach (Code code in quitNotification.body.closedReasonCodes.codes)
                {
                    Code newCode = new Code();
                    newCode.id = code.id;
                    newCode.closedReason = code.closedReason;
                    codes.codes.Add(newCode);
                }
            }
            else if (notification.GetType() == typeof(CustomerDisconnectNotification))
            {
                CustomerDisconnectNotification disconnectNotification = notification as CustomerDisconnectNotification;
                codes.defaultReasonCode = disconnectNotification.body.closedReasonCodes.defaultReasonCode;
                foreach (Code code in disconnectNotification.body.closedReasonCodes.codes)
                {
                    Code newCode = new Code();
                    newCode.id = code.id;
                    newCode.closedReason = code.closedReason;
                    codes.codes.Add(newCode);
                }
            }        
            return codes;
        }
        /// <summary>
        /// Most CCT entry points below share this thread pattern. Called off the UI thread, the
        /// method re-runs itself there through a blocking Dispatcher.Invoke; on the UI thread it
        /// queues the real work with BeginInvoke and returns. Here the first tab whose consult
        /// contact matches is enabled, turned green and selected. PendingConsult is then cleared,
        /// so a later ConsultRejected for the same contact no longer acts on it.
        /// </summary>
        private void ConsultAccepted(Contact contact)
        {
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                { 
                    // tabControl.Items holds only UcChatTab objects, added by the history, chat
                    // and email builders, so the loop variable's cast holds.
                    foreach(UcChatTab tab in tabControl.Items)
                    {
                        if (tab.ConsultContact != null && tab.ConsultContact.ID == contact.ID)
                        {
                            tab.ConsultWindow.EnableConsult();
                            tab.ConsultWindow.UpdateIconColourStatus("Green");
                            tab.PendingConsult = false;
                            tabControl.SelectedItem = tab;
                            sidebar.EnableConsult(false);
                            break;
                        }
                    }
                }));
            }
            else
            {
                var del = new Action<Contact>(ConsultAccepted);
                Dispatcher.Invoke(del, contact);
            }
        }
        #endregion
        #region delegated event handling
        /// <summary>
        /// If this connection is lost while CCT is still up, the ready toggle is disabled. If the
        /// agent is ready, the state is toggled to not ready and the agent is told. Regaining the
        /// connection enables the toggle again. Then every tab with a chat window or consult pane
        /// has its send controls set by EnableSendFunc, and the SMF label is updated last.
        /// </summary>
        private void MMConnectionStateChanged(bool isConnected)
        {
            try
            {
                log.Info(string.Format("Updating MMConnectionStateChanged - {0}", isConnected));

                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // This is an agent action that needs to happen.
                    if (!isConnected)
                    {
                        if (cctConnector.IsConnected())
                        {
                            btnToggleReady.IsEnabled = false;
                            // ToggleReady is called only after GetAgentIsReadyState reports ready,
                            // so the toggle moves the agent to not ready and never the other way.
                            if (cctConnector.GetAgentIsReadyState())
                            {
                                cctConnector.ToggleReady();
                                MessageBox.Show(this, "Forcing agent to a not ready state due to loss of connection to MM websocket", "Agent State Change");
                            }
                        }
                    }
                    else
                    {
                        btnToggleReady.IsEnabled = true;
                    }
                }));
                
                // Items are read on the UI thread, as the calling thread may be the websocket's;
                // the per-tab updates are queued to the dispatcher.
                foreach (var item in Dispatcher.Invoke(() => new System.Collections.ArrayList(tabControl.Items)))
                {
                    // The cast holds because every Items.Add in this class adds a UcChatTab.
                    var tab = (UcChatTab)item;
                    log.Info("Found a chat tab");
                    //chat window could be closed / history
                    if (tab.ChatWindow != null || tab.ConsultWindow != null)
                    {
                        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            log.Info("Updating send button and chat box to enabled: " + isConnected);
                            if (isConnected)
                            {
                                EnableSendFunc(tab, true);
                            }
                            else
                            {
                                EnableSendFunc(tab, false);
                            }
                        }));
                    
                    }
                }

                // SMFConnectionStateChanged re-dispatches itself, so it can be called here from
                // whichever thread raised the event.
                SMFConnectionStateChanged(isConnected);
            }
            catch(Exception e)
            {
                log.Error("Exception in MMConnectionStateChanged", e);
            }
        }

        /// <summary>
        /// In the main chat window, an OBSERVE type or a barge leaves the controls as they are
        /// whatever value is passed, so observers never gain a send box. The consult pane is always
        /// set. Exceptions are caught and logged here, so the queued block that called this method
        /// still completes.
        /// </summary>
        private void EnableSendFunc(UcChatTab tab, bool enable)
        {
            try
            {
                log.Info("Setting send functions to - " + enable);
                if (tab.ChatWindow != null)
                {
                    log.Info("Setting send functionality on chat window");
                    if (tab.ChatWindow.Type == UcChatWindow.WindowType.OBSERVE ||
                        tab.ChatWindow.IsBarge)
                    {
                        log.Info(
                            "Not setting send functionality back to true as window type is observe or barged in");
                    }
                    else
                    {
                        tab.ChatWindow.btnSend.IsEnabled = enable;
                        tab.ChatWindow.tbComment.IsEnabled = enable;
                    }
                }
                if (tab.ConsultWindow != null)
                {
                    log.Info("Setting send functionality on consult window");
                    tab.ConsultWindow.btnSend.IsEnabled = enable;
                    tab.ConsultWindow.tbComment.IsEnabled = enable;
                }
            }
            catch(Exception e)
            {
                log.Error("Exception in EnableSendFunc", e);
            }
        }

        /// <summary>
        /// Shows green with the connected text when up, and red with the disconnected text when
        /// down. userNotifiedOfSMFDisconnect is cleared on reconnect and set on the first loss
        /// after that.
        /// </summary>
        private void SMFConnectionStateChanged(bool isConnected)
        {
            log.Info("Updating SMFConnectionStateChanged - " + isConnected);

            if (Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    
                    if (isConnected)
                    {
                        log.Info("SMFConnectionStateChanged isConnected - " + isConnected);
                        lblSMFConnectionState.Background = Brushes.Green;
                        lblSMFConnectionState.Content = StringResources.SMFConnected;
                        userNotifiedOfSMFDisconnect = false;
                    }
                    else
                    {
                        log.Info("SMFConnectionStateChanged isConnected - " + isConnected);
                        lblSMFConnectionState.Background = Brushes.Red;
                        lblSMFConnectionState.Content = StringResources.SMFDisconnected;
 
                        // Remember the SMF disconnect once per connection state.
                        if (!userNotifiedOfSMFDisconnect)
                        {
                            userNotifiedOfSMFDisconnect = true;
                        }
                    }
                }));
            }
            else
            {
                var del = new Action<bool>(SMFConnectionStateChanged);
                this.Dispatcher.Invoke(del, isConnected);
            }
        }

        /// <summary>
        /// A disconnect the application started clears the label background without any message.
        /// Any other disconnect turns it red, shows a warning box and puts the warning into the
        /// tooltip. Both disconnect cases turn off consulting in the sidebar. An unknown state is
        /// only logged.
        /// </summary>
        private void CCTConnectionStateChanged(CCTConnector.CCTConnectionState state)
        {
            log.Info("Updating CCTConnectionStateChanged - " + state);

            if (Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    switch (state)
                    {
                        case CCTConnector.CCTConnectionState.CONNECTED:
                            lblCCTConnectionState.Content = StringResources.CCTConnected;
                            lblCCTConnectionState.Background = Brushes.Green;
                            //update tooltip
                            ttlblCCTConnectionState.Content = StringResources.MainWindowCCTConnectedTooltip;
                            break;
                        case CCTConnector.CCTConnectionState.DISCONNECTED_BY_APPLICATION:
                            lblCCTConnectionState.Content = StringResources.CCTDisconnected;
                            lblCCTConnectionState.Background = Brushes.Transparent;
                            //update tooltip
                            ttlblCCTConnectionState.Content = StringResources.CCTDisconnected;
                            sidebar.EnableConsult(false);
                            break;
                        case CCTConnector.CCTConnectionState.DISCONNECTED_OTHER:
                            sidebar.EnableConsult(false);
                            lblCCTConnectionState.Content = StringResources.CCTDisconnected;
                            lblCCTConnectionState.Background = Brushes.Red;
                            //update tooltip
                            ttlblCCTConnectionState.Content = StringResources.CCTDisconnectWarning;
                            MessageBox.Show(this, StringResources.CCTDisconnectWarning, StringResources.Warning, MessageBoxButton.OK);
                            break;
                        default:
                            log.Error("Invalid case in CCTConnectionStateChanged");
                            break;
                    }
                }));
            }
            else
            {
                var del = new Action<CCTConnector.CCTConnectionState>(CCTConnectionStateChanged);
                this.Dispatcher.Invoke(del, state);
            }
        }
       
        /// <summary>
        /// Unlike the other entry points, this one uses a blocking Invoke even on the UI thread, so
        /// the dialog runs before the method returns. After an agent is chosen, CCT_SUCCESS
        /// continues the login on a worker, SMF_SUCCESS does nothing more, and any other result
        /// goes back to HandleUnsuccessfulLogin. Cancelling disconnects and shows the logged-out
        /// controls.
        /// </summary>
        private void MultipleAgentsReceived(IAgent[] agents)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    var multiAgentsDialog = new MultipleAgentDialog(agents);
                    MultipleAgentDialog.MultipleAgentDialogResult dialogResult = multiAgentsDialog.Show();
                    if (dialogResult == MultipleAgentDialog.MultipleAgentDialogResult.OK)
                    {
                        // SetAgent applies the agent picked in the dialog and returns the result
                        // that decides the next step.
                        ResultCode login = cctConnector.SetAgent(multiAgentsDialog.SelectedAgent);
                        if (login.ResultType == ResultCode.ResultCodeType.CCT_SUCCESS)
                        {
                            // Goes on to the multimedia login as a single agent's login does.
                            BackgroundWorker w = new BackgroundWorker();
                            w.DoWork += ucLoginControl.LogIn;
                            w.RunWorkerCompleted += ucLoginControl.OnLogIn;
                            // RunWorkerAsync passes the SetAgent ResultCode to the login control's
                            // LogIn as the DoWork argument, and OnLogIn runs when the work
                            // completes.
                            w.RunWorkerAsync(login);
                        }
                        else if (login.ResultType != ResultCode.ResultCodeType.SMF_SUCCESS)
                        {
                            HandleUnsuccessfulLogin(login);
                        }
                    }
                    else
                    {
                        cctConnector.Disconnect();
                        DisplayLoggedOutControls();
                    }

                }));
            }
            else
            {
                var del = new Action<IAgent[]>(MultipleAgentsReceived);
                this.Dispatcher.Invoke(del, agents);
            }
        }
        #endregion
        #region SMF messages received
        /// <summary>
        /// Called once the new tab exists. It writes the parked welcome message and then removes
        /// it, so that message is shown at most once.
        /// </summary>
        private void CheckMissedWelcomeMessage(UcChatTab tab)
        {
            if(MissedWelcomeMessage.ContainsKey(tab.Contact.ID))
            {
                log.Info("Displaying missed welcome message for contact - " + tab.Contact.ID); 
                tab.ChatWindow.AppendAsSystemInfo("WelcomeMessage", MissedWelcomeMessage[tab.Contact.ID]);
                MissedWelcomeMessage.Remove(tab.Contact.ID);
            }
        }

        /// <summary>
        /// History tabs are added to the tab control only. They never go into chatrooms, so no
        /// websocket notification reaches them. The transcript is split on blank lines and each
        /// block is appended in order. Example: "a\n\nb\n\n" splits into "a", "b" and "", and the
        /// empty block is appended too because StringSplitOptions.None keeps empty entries.
        /// </summary>
        private void AddNewHistoryWindow(CustomerHistory history)
        {
            log.Info("Adding new history window");
            //create parent tab
            UcChatTab newChatWindow = new UcChatTab(history.guid);

            //add that to the tab control and set as the active
            tabControl.Items.Add(newChatWindow);
            tabControl.SelectedItem = newChatWindow;

            //set the close event handler
            newChatWindow.HistoryClosed += TabHistoryClosed;

            //feed chat threads in
            log.Info("Writing chat historic transcript");
            string transcript = history.transcript;
            string[] seperators = new[] { "\n\n" };
            string[] lines = transcript.Split(seperators, StringSplitOptions.None);
            foreach (string line in lines)
            {
                newChatWindow.ChatWindow.AppendAsHistoricChat(line);
            }
        }

        /// <summary>
        /// Builds the chat tab for an accepted contact. A consult contact is first recorded in
        /// consulting under its parent ID. Add throws if that parent is already there, and the
        /// catch below then logs it with no tab built. The tab needs the join-room details, so the
        /// loop polls for them. Once they are found the tab is registered, wired, selected and
        /// given a chat-extra container; on timeout the contact is dropped instead.
        /// </summary>
        private void AddNewChatWindow(long contactID, UcChatWindow.WindowType windowType)
        {
            log.Info(String.Format("Adding chat window for contact ID {0}", contactID));
            //lookup Contact in cctConnector
            try
            {
                Contact contact = cctConnector.GetContact(contactID);

                if (contact.IsConsultContact())
                {
                    consulting.Add(contact.ParentID, contact.ID);
                }

                //use a timeout to quit the loop - this is due to a dependency on the SMF callhome coming in
                //some contacts may never join so the timeout is needed
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();

                // This loop waits on the UI thread for up to 10 seconds for the join-room handler,
                // which runs on the socket's thread, to add the entry. Each pass lets the dispatcher
                // run what is queued, so that a handler of an earlier message waiting on the UI
                // thread does not hold the join room back on the socket's thread.
                while (stopWatch.Elapsed < TimeSpan.FromSeconds(10))//keep waiting for 10 seconds for the agent join room arrive    
                {
                    // Background ranks below Normal and Input, so work already queued at those
                    // priorities runs before this empty action completes.
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                    AgentJoinRoomNotification joinRoom;
                    lock (joinRoomDetails)
                    {
                        joinRoomDetails.TryGetValue(contactID, out joinRoom);
                    }
                    if (joinRoom != null)
                    {
                        //create new chat window
                        UcChatTab newChatWindow;

                        newChatWindow = new UcChatTab(contact, joinRoom);

                        // Once the tab is in chatrooms it receives message, typing and exit
                        // notifications for the contact. Add throws if the contact already has a
                        // tab, and the catch logs it.
                        chatrooms.Add(contact.ID, newChatWindow);
                        log.Info(String.Format("Added chat window to map for contact ID {0}", contactID));

                        CheckMissedWelcomeMessage(newChatWindow);
                        //set custom tab handlers
                        newChatWindow.CompleteConferenceEvent += CompleteConferenceEventHandler;
                        // Each kind of close raised by the tab has its own handler below. That
                        // handler disconnects the CCT connections and removes the map entries that
                        // this kind of close leaves behind.
                        newChatWindow.CompleteTransferEvent += CompleteTransferEventHandler;
                        newChatWindow.ChatClosed += TabChatClosed;
                        newChatWindow.OriginatingConsultClosed += TabOriginatingConsultClosed;
                        newChatWindow.NonOriginatingConsultClosed += TabNonOriginatingConsultClosed;
                        newChatWindow.ActiveConfConsultClosed += TabActiveConfConsultClosed;
                        newChatWindow.ActiveConfClosed += TabActiveConfClosed;
                        newChatWindow.PassiveConfClosed += TabPassiveConfClosed;
                        newChatWindow.ClosedReasonState += TabClosedReasonState;
                        newChatWindow.WindowTypeChange += TabWindowTypeChange;

                        tabControl.Items.Add(newChatWindow);
                        tabControl.SelectedItem = newChatWindow;

                        // Create the new TabControl to act as a container for all 'external' results
                        TabControl tabNewChatExtra = CreateNewChatExtraForContact();

                        // Create the new 'chat extra' tab control to act as a container for future skill extention tabs
                        chatExtraTabsList.Add(newChatWindow, tabNewChatExtra);


                        //setup custom intrinsics

                        if (joinRoom.body.customFields.Count > 0)
                        {
                            PopulateCustomIntrinsics(joinRoom.body.customFields, contact);
                        }

                        // The sidebar shows the new contact, and consulting is offered only when
                        // the contact is not itself a consult.
                        sidebar.SetContactDetails(contactID);
                        sidebar.EnableConsult(!contact.IsConsultContact());

                        // Removing the used entry lets a later join for the same guid be stored
                        // again, since WsAgentJoinRoomHandler's Add refuses duplicate keys.
                        lock (joinRoomDetails)
                        {
                            joinRoomDetails.Remove(contactID);
                        }

                        //if this is an observe type then set the new chat window to the oberserve state and add to
                        //the list of observing contacts
                        if (windowType == UcChatWindow.WindowType.OBSERVE)
                        {
                            // Observe tabs are also listed in observing, which routes whispers for
                            // the guid to DisplayWhisperObserve. They also get the barge and
                            // observe-close handlers that only they need.
                            observing.Add(contact.ID, newChatWindow);
                            newChatWindow.ChatWindow.SetType(UcChatWindow.WindowType.OBSERVE);
                            newChatWindow.BargeEvent += BargeEventHandler;
                            newChatWindow.ObserveClosed += TabObserveClosed;
                        }

                        //request any screenpops that occured before we log in
                        RequestScreenPops(contactID);
                        stopWatch.Stop();
                        return;
                    }

                }
                //the join room notification did not arrive within the timeout - drop the contact
                stopWatch.Stop();
                // Reached when ten seconds pass with no join-room details. The contact is dropped
                // from the sidebar and the alert, and the tab that was already selected becomes
                // the active contact again.
                MessageBox.Show("Could not join the requested room");
                DropContact(contactID);
                
                UcChatTab selectedTab = tabControl.SelectedItem as UcChatTab;
                if (selectedTab != null)
                {
                    //setupActiveContact
                    SetActiveContactOnTabSelection(selectedTab);
                }
            }
            catch (Exception e)
            {
                log.Error("An exception occured adding a chat window", e);
            }
        }

        /// <summary>
        /// Every field is stored under its title prefixed with Custom:, and a repeated title keeps
        /// the last value. Example: titles Order = 1 then Order = 2 leave one entry, Custom:Order =
        /// 2. If the loop throws, the fields gathered so far are still passed to the contact.
        /// </summary>
        private void PopulateCustomIntrinsics(List<AgentJoinRoomNotification.CustomField> cFields, Contact contact)
        {
            Dictionary<string, string> extraFields = new Dictionary<string, string>();
            try
            {
                foreach (AgentJoinRoomNotification.CustomField cField in cFields)
                {
                    // A title that appears again keeps one field, with the last value given.
                    if (extraFields.ContainsKey("Custom:" + cField.title))
                    {
                        log.Info("Replacing duplicate custom intrinsic");
                        extraFields["Custom:" + cField.title] = cField.value;
                    }
                    else
                    {
                        extraFields.Add("Custom:" + cField.title, cField.value);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Exception thrown in GetCustomIntrinsics", e);
            }
            contact.AddCustomIntrinsics(extraFields);
        }
        #endregion
        #region inbuilt chat controls delegated event handling
        /// <summary>
        /// Looks for the supervised agent whose chats include this contact. It then barges in on
        /// the Web_Communications terminal, at the address recorded in CCTConnector.observingChats
        /// under the contact ID as a string. A missing terminal stops here, before the window
        /// changes. Otherwise, after the loop, the window is set to BARGE and TabBargeWhisperClosed
        /// is attached, whether or not any agent matched.
        /// </summary>
        private void BargeEventHandler(UcChatTab chatTab)
        {
            try
            {
                log.Info("BARGEEVENTHANDLER - START");

                IContact contact = null;
                foreach (SupervisedAgentNew sAgent in CCTEntities.listOfMyAgents.Values)
                {
                    if (sAgent.agentChats.ContainsKey(chatTab.Contact.ID))
                    {
                        log.Info("BARGEEVENTHANDLER - Terminal " + CCTConnector.GetCCTSession().Terminals[0]);
                        log.Info("BARGEEVENTHANDLER - Address " + CCTConnector.observingChats[chatTab.Contact.ID.ToString()].Address);
                        contact = sAgent.agentChats[chatTab.Contact.ID].chatContact;
                        log.Info("BARGEEVENTHANDLER - Attempting to barge");
                        ITerminal WebCommsTerminal = SideBar.GetCorrectWebCommsTerminal();
                        if (WebCommsTerminal == null)
                        {
                            log.Error("Could not find Web_Communications CCT terminal");
                            MessageBox.Show("Could not find Web_Communications CCT terminal");
                            //in this state the current CT supervisor Barge will not work
                            return;
                        }
                        contact.BargeIn(WebCommsTerminal, CCTConnector.observingChats[chatTab.Contact.ID.ToString()].Address);   
                        log.Info("BARGEEVENTHANDLER - Barged In");
                    }
                }
                log.Info("BARGEEVENTHANDLER - Setting window type and close event handler");
                chatTab.ChatWindow.SetType(UcChatWindow.WindowType.BARGE);
                chatTab.BargeWhisperClosed += TabBargeWhisperClosed;
            }
            catch (Exception e)
            {
                log.Error("BARGEEVENTHANDLER ERROR", e);
            }
        }
        #endregion
        #region chat window tabs closed event handlers / CCTConnector disconnects
        /// <summary>
        /// Only events from the selected tab's own chat window change the sidebar. A NORMAL window
        /// allows consulting, and every other type turns it off.
        /// </summary>
        private void TabWindowTypeChange(ChatWindowTypeChangeEventArgs e)
        {
            UcChatTab tab = this.tabControl.SelectedItem as UcChatTab;
            if (tab == null || tab.ChatWindow != e.ChatWindow)
            {
                return;
            }
            if (e.CurrentType == UcChatWindow.WindowType.NORMAL)
            {
                sidebar.EnableConsult(true);
            }
            else
            {
                sidebar.EnableConsult(false);
            }
        }
        /// <summary>
        /// History tabs leave no CCT connection or map entry behind, so closing one only turns
        /// consulting back on and removes the tab.
        /// </summary>
        private void TabHistoryClosed(UcChatTab chatTab)
        {
            sidebar.EnableConsult(true);
            TabChatClosed(chatTab);
        }

        /// <summary>
        /// Only the conference's consult pane closed, and the main chat stays. Its contact becomes
        /// active again and consulting is offered. The consulting entry is removed by this tab's
        /// contact ID, the parent key used when the consult was added.
        /// </summary>
        private void TabActiveConfConsultClosed(UcChatTab chatTab)
        {
            consulting.Remove(chatTab.Contact.ID);
            cctConnector.SetActiveContact(chatTab.Contact.ID);
            sidebar.EnableConsult(true);
        }

        /// <summary>
        /// Closes the conference owner's CCT connection and sidebar details. The tab and its
        /// chatrooms entry are not removed here.
        /// </summary>
        private void TabActiveConfClosed(UcChatTab chatTab)
        {
            cctConnector.DisconnectConnection(chatTab.Contact.ID);
            sidebar.RemoveContactDetails(chatTab.Contact.ID);
            consulting.Remove(chatTab.Contact.ID);
        }

        /// <summary>
        /// A passive member leaves completely: the connection, the sidebar details, both map
        /// entries and the tab all go.
        /// </summary>
        private void TabPassiveConfClosed(UcChatTab chatTab)
        {
            cctConnector.DisconnectConnection(chatTab.Contact.ID);
            sidebar.RemoveContactDetails(chatTab.Contact.ID);
            chatrooms.Remove(chatTab.Contact.ID);
            consulting.Remove(chatTab.Contact.ID);
            TabChatClosed(chatTab);
        }

        /// <summary>
        /// The consult receiver's tab is keyed by the consult contact, while consulting is keyed by
        /// the parent, so both IDs are used. Both connections are disconnected, and the parent's
        /// sidebar details and consulting entry are removed along with the tab's own chatrooms
        /// entry.
        /// </summary>
        private void TabNonOriginatingConsultClosed(UcChatTab chatTab)
        {
            cctConnector.DisconnectConnection(chatTab.Contact.ParentID);
            cctConnector.DisconnectConnection(chatTab.Contact.ID);
            sidebar.RemoveContactDetails(chatTab.Contact.ParentID);
            chatrooms.Remove(chatTab.Contact.ID);
            consulting.Remove(chatTab.Contact.ParentID);
            TabChatClosed(chatTab);
        }

        /// <summary>
        /// An observe tab appears in chatrooms, observing and observingData, so all three are
        /// cleared. The observe connection is closed and the contact is removed from the connector.
        /// </summary>
        private void TabObserveClosed(UcChatTab chatTab)
        {
            cctConnector.RemoveContact(chatTab.Contact.ID);
            cctConnector.DisconnectObserveConnection(chatTab.Contact.ID);
            sidebar.RemoveContactDetails(chatTab.Contact.ID);
            chatrooms.Remove(chatTab.Contact.ID);
            observing.Remove(chatTab.Contact.ID);
            observingData.Remove(chatTab.Contact.ID);
            TabChatClosed(chatTab);
        }
        /// <summary>
        /// The barge's whisper pane closed while the chat goes on, so its contact is made active
        /// again and consulting is turned back on.
        /// </summary>
        private void TabBargeWhisperClosed(UcChatTab chatTab)
        {
            cctConnector.SetActiveContact(chatTab.Contact.ID);
            sidebar.EnableConsult(true);
        }
        /// <summary>
        /// Email tabs are not in chatrooms, so only the CCT connection is disconnected and removed
        /// before the tab goes.
        /// </summary>
        private void TabEmailClosed(UcChatTab chatTab)
        {
            cctConnector.DisconnectConnection(chatTab.Contact.ID);
            cctConnector.RemoveConnection(chatTab.Contact.ID);
            sidebar.EnableConsult(true);
            TabChatClosed(chatTab);
        }
        /// <summary>
        /// Disables the consult button when we are in the close reason / email closed state, avoids html window close bugs
        /// </summary>
        /// <param name="chatTab"></param>
        private void TabClosedReasonState(UcChatTab chatTab)
        {
            sidebar.EnableConsult(false);
        }
        /// <summary>
        /// The originator closed its consult pane. The consult contact's connection is dropped and
        /// the original contact is made active again. The consulting entry keyed by the original
        /// contact is removed, so whispers no longer resolve to the consult.
        /// </summary>
        private void TabOriginatingConsultClosed(UcChatTab chatTab)
        {
            cctConnector.DisconnectConnection(chatTab.ConsultContact.ID);
            cctConnector.SetActiveContact(chatTab.Contact.ID);
            consulting.Remove(chatTab.Contact.ID);
            //enable consult button
            sidebar.EnableConsult(true);
        }
        #endregion





        #region CCT Setup and Config settings
        /// <summary>
        /// Reads the application settings file into the globals.
        /// </summary>
        private bool ReadConfig()
        {
            // Each setting is read with an XPath //Name query, which takes the first element of
            // that name anywhere in the file. A missing element leaves node null, so the next
            // InnerText throws and the general catch returns false, which makes the constructor
            // exit. Settings are assigned one at a time, so those read before a failure stay set.
            bool isSuccessful = true;
            try
            {
                var settingsDocument = new XmlDocument();
                // The path is relative, so the file is looked up from the process's current
                // directory.
                settingsDocument.Load("AppSettings.xml");
                var node = settingsDocument.SelectSingleNode("//SMFServer");

                Globals.SMFServer = node.InnerText;
                log.Info("Using SMF Server: " + Globals.SMFServer);
                
                node = settingsDocument.SelectSingleNode("//ThreadSleepTime");
                // A non-numeric ThreadSleepTime raises FormatException, which skips every later
                // setting and fails the read. float.Parse of Version can also raise it.
                Globals.ThreadSleepTime = int.Parse(node.InnerText);
                log.Info("Using thread sleep time: " + Globals.ThreadSleepTime);

                node = settingsDocument.SelectSingleNode("//DefaultCCTUserID");
                Globals.DefaultCCTUser = node.InnerText;
                log.Info("Using default cct user: " + Globals.DefaultCCTUser);

                node = settingsDocument.SelectSingleNode("//DefaultCCTServer");
                Globals.DefaultCCTServer = node.InnerText;
                log.Info("Using default cct server: " + Globals.DefaultCCTServer);

                node = settingsDocument.SelectSingleNode("//DefaultCCTUserDomain");
                Globals.DefaultCCTDomain = node.InnerText;
                log.Info("Using default cct domain: " + Globals.DefaultCCTDomain);
                
                node = settingsDocument.SelectSingleNode("//WebSocketURL");
                Globals.DefaultWSURL = node.InnerText.ToUri();
                log.Info("Using websocket URL: " + Globals.DefaultWSURL);

                node = settingsDocument.SelectSingleNode("//HAEnabled");
                // Any text other than true, in any case, gives false; so does an empty element.
                Globals.HAEnabled = node.InnerText.ToUpper().Equals("TRUE");
                log.Info("HAEnabled: " + Globals.HAEnabled);
                // The alternate-server, RGN and AutoReconnect settings are read only when
                // HAEnabled is true. Otherwise their globals are left untouched.
                if (Globals.HAEnabled)
                {
                    node = settingsDocument.SelectSingleNode("//CampusAlternateServer");
                    // An empty element stores null rather than an empty string.
                    if (node.InnerText.IsNullOrEmpty())
                        Globals.DefaultCampusAlternateServer = null;
                    else
                        Globals.DefaultCampusAlternateServer =  node.InnerText;

                    log.Info("Using CampusAlternateServer: " + Globals.DefaultCampusAlternateServer);
                    node = settingsDocument.SelectSingleNode("//GeographicAlternateServer");
                    if (node.InnerText.IsNullOrEmpty())
                        Globals.DefaultGeographicAlternateServer = null;
                    else
                        Globals.DefaultGeographicAlternateServer = node.InnerText;

                    log.Info("Using GeographicAlternateServer: " + Globals.DefaultGeographicAlternateServer);

                    node = settingsDocument.SelectSingleNode("//RGNWebSocket");
                    Globals.RGNWebSocket = node.InnerText.ToUri();
                    log.Info("RGNWebSocket: " + Globals.RGNWebSocket);

                    node = settingsDocument.SelectSingleNode("//RGNMMServer");
                    Globals.RGNMMServer = node.InnerText;
                    log.Info("RGNMMServer: " + Globals.RGNMMServer);

                    node = settingsDocument.SelectSingleNode("//AutoReconnect");
                    Globals.DefaultAutoReconnect = node.InnerText.ToUpper().Equals("TRUE");
                    log.Info("AutoReconnect: " + Globals.DefaultAutoReconnect);
                 }


                node = settingsDocument.SelectSingleNode("//IsSecure");

                Globals.IsSecure = node.InnerText.ToUpper().Equals("TRUE");
                log.Info("IsSecure: " + Globals.IsSecure);

                string protocol = "http://";

                // IsSecure picks the scheme for the three SOAP URLs. Each URL is built as the
                // scheme, then the DefaultMMServer text, then a fixed path that differs only in
                // the service file name.
                if (Globals.IsSecure)
                {
                    protocol = "https://";
                }
                node = settingsDocument.SelectSingleNode("//DefaultMMServer");
                Globals.DefaultMMServer = node.InnerText;
                log.Info("Using DefaultMMServer: " + Globals.DefaultMMServer);
                Globals.AgentUtilityWSSoapURL = protocol + node.InnerText + "/ccmmagentwebservices/AgentUtilityWS.asmx";
                Globals.AgentEmailWSSoapURL = protocol + node.InnerText + "/ccmmagentwebservices/AgentEmailWS.asmx";
                Globals.AgentContactWSSoapURL = protocol + node.InnerText + "/ccmmagentwebservices/AgentContactWS.asmx";

                log.Info("Using AgentUtilityWSSoapURL: " + Globals.AgentUtilityWSSoapURL);
                log.Info("Using AgentEmailWSSoapURL: " + Globals.AgentEmailWSSoapURL);
                log.Info("Using AgentContactWSSoapURL: " + Globals.AgentContactWSSoapURL);

                node = settingsDocument.SelectSingleNode("//DownloadAttachmentsLocation");
                Globals.DownloadAttachmentsLocation = node.InnerText;
                log.Info("DownloadAttachmentsLocation: " + Globals.DownloadAttachmentsLocation);

                node = settingsDocument.SelectSingleNode("//Version");
                // float.Parse follows the current culture, so the decimal separator it accepts
                // depends on the machine's regional settings.
                Globals.VersionNumber = float.Parse(node.InnerText);
                log.Info("Version Number: " + Globals.VersionNumber.ToString());

                log.Info(@"-----------------------------------------------------");
            }
            catch (FormatException e)
            {
                log.Fatal("A numeric setting in the config file is not a number:", e);
                isSuccessful = false;
            }
            catch (Exception e)
            {
                log.Fatal("Fatal Error reading config file:", e);
                isSuccessful = false;
            }
            return isSuccessful;
        }

        /// <summary>
        /// Returns an empty string when the key is missing, and null when the key exists without
        /// the value. Null also comes back when reading or the string cast fails, because the catch
        /// only logs. The using declaration closes the subkey when the method returns.
        /// </summary>
        private static string GetUserNameFromRegistry()
        {
            string result = null;

            try
            {
                RegistryKey key = Registry.LocalMachine;
                using RegistryKey keyValue = key.OpenSubKey(REG_KEY);
                if (keyValue == null)
                    return "";

                result = (string)keyValue.GetValue(USERNAME_KEY);
            }
            catch (Exception e)
            {
                log.Error("Error occured reading user name from registry", e);
            }

            return result;
        }

        /// <summary>
        /// Gives the same three outcomes as the user name reader, for the domain value.
        /// </summary>
        private static string GetDomainFromRegistry()
        {
            string result = null;

            try
            {
                RegistryKey key = Registry.LocalMachine;
                using RegistryKey keyValue = key.OpenSubKey(REG_KEY);
                if (keyValue == null)
                    return "";

                result = (string)keyValue.GetValue(DOMAIN_KEY);
            }
            catch (Exception e)
            {
                log.Error("Error occured reading domain from registry", e);
            }

            return result;
        }
        /// <summary>
        /// CreateSubKey opens the key, or creates it when absent. Writing under HKEY_LOCAL_MACHINE
        /// normally needs elevated rights. Any failure is only logged, so callers cannot tell
        /// whether the value was saved.
        /// </summary>
        public void WriteUserNameToRegistry(string username)
        {
            try
            {
                RegistryKey key = Registry.LocalMachine;
                using RegistryKey newKey = key.CreateSubKey(REG_KEY);
                newKey.SetValue(USERNAME_KEY, username);
            }
            catch (Exception e)
            {
                log.Error("Error occured writing user name to registry", e);
            }
        }

        /// <summary>
        /// Behaves the same as WriteUserNameToRegistry, for the domain value.
        /// </summary>
        public void WriteDomainToRegistry(string domain)
        {
            try
            {
                RegistryKey key = Registry.LocalMachine;
                using RegistryKey newKey = key.CreateSubKey(REG_KEY);
                newKey.SetValue(DOMAIN_KEY, domain);
            }
            catch (Exception e)
            {
                log.Error("Error occured writing domain to registry", e);
            }
        }
        #endregion

        #region cctConnector to UI entry points
        /// <summary>
        /// Transfers the contact of the selected tab to the chosen skillset. Only CCT_SUCCESS
        /// closes the tab, recording BLIND_TRANSFER as its leave reason, and drops its chatrooms
        /// entry. Any other result leaves the tab open and shows nothing.
        /// </summary>
        public void BlindTransferCurrentContact(CDContactCentreSkillset skillset)
        {

            if (Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        UcChatTab tab = (UcChatTab)tabControl.SelectedItem;
                        UcChatWindow chatWindow = tab.ChatWindow;
                        ResultCode result = cctConnector.BlindTransfer(chatWindow.contactID.Value, skillset);

                        if (result.ResultType == ResultCode.ResultCodeType.CCT_SUCCESS)
                        {
                            tab.LeaveReason = leaveReason.BLIND_TRANSFER;
                            TabChatClosed(tab);
                            chatrooms.Remove(chatWindow.contactID.Value);
                        }
                    }));
            }
            else
            {
                var del = new Action<CDContactCentreSkillset>(BlindTransferCurrentContact);
                Dispatcher.Invoke(del, skillset);
            }
        }

        /// <summary>
        /// The connector learns of the observed contact at once, before the queued AddNewChatWindow
        /// asks it for that contact. The window then opens in OBSERVE mode. No thread check is
        /// made, so this method returns before the tab exists.
        /// </summary>
        public void ObserveContact(Contact contact)
        {
            cctConnector.AddObserveContact(contact.ID, contact);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        log.Info(String.Format("Join conversation invoked for contact ID {0}", contact.ID));
                        AddNewChatWindow(contact.ID, UcChatWindow.WindowType.OBSERVE);
                    }));
        }

        /// <summary>
        /// Stores the chosen agent on the selected tab and starts the conference through the
        /// connector. PendingConsult stays true until ConsultAccepted clears it, and
        /// ConsultRejected acts only while it is set.
        /// </summary>
        public void ConsultAgentOnCurrentContact(long agentID)
        {
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        UcChatTab tab = (UcChatTab)tabControl.SelectedItem;
                        UcChatWindow chatWindow = tab.ChatWindow;

                        //save the agent
                        tab.consultedAgent = agentID;

                        // When the connector raises ConsultCreated, AddConsultWindow adds the
                        // consult pane to the parent tab.
                        cctConnector.InitiateConference(chatWindow.contactID.Value, agentID);

                        //we are waiting for an agent to accept the consult
                        tab.PendingConsult = true;
                    }));
            }
            else
            {
                var del = new Action<long>(ConsultAgentOnCurrentContact);
                Dispatcher.Invoke(del, agentID);
            }
        }

        /// <summary>
        /// Finds the first tab whose contact's parent is the completed contact and hands it the
        /// conference. If no tab matches, the error is logged.
        /// </summary>
        public void ConferenceCompleted(Contact contact)
        {
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        foreach (UcChatTab tab in tabControl.Items)
                        {
                            if (tab.Contact.ParentID == contact.ID)
                            {
                                tab.ConferenceComplete(contact);
                                return;
                            }
                        }
                        log.Error(String.Format("Error: tried to ConferenceComplete {0} but the parent contact did not exist in the tab control", contact));
                    })); 
            }
            else
            {
                var del = new Action<Contact>(ConferenceCompleted);
                Dispatcher.Invoke(del, contact);
            }
        }

        /// <summary>
        /// Acts only on a tab still waiting on this consult contact. The consult pane goes, the tab
        /// is selected and the agent is warned. Consulting is then allowed again, and the
        /// consulting entry keyed by the parent ID is removed.
        /// </summary>
        private void ConsultRejected(Contact contact)
        {
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        foreach (UcChatTab tab in tabControl.Items)
                        {
                            if (tab.ConsultContact != null && tab.ConsultContact.ID == contact.ID && tab.PendingConsult)
                            {
                                tab.RemoveConsultWindow();
                                tabControl.SelectedItem = tab;
                                MessageBox.Show(this, StringResources.ConsultRejectedWarningMessage, StringResources.Warning);
                                sidebar.EnableConsult(true);
                                consulting.Remove(tab.ConsultContact.ParentID);
                                break;
                            }
                        }
                    })); 
            }
            else
            {
                var del = new Action<Contact>(ConsultRejected);
                Dispatcher.Invoke(del, contact);
            }
        }

        /// <summary>
        /// Re-keys the tab from the consult contact to the transferred contact. Example: a tab for
        /// consult contact 200 with parent 100, on TransferCompleted for 100, loses chatrooms[200]
        /// and consulting[100]. It is then added as chatrooms[100], so later notifications for 100
        /// reach it directly.
        /// </summary>
        public void TransferCompleted(Contact contact)
        {
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        foreach (UcChatTab tab in tabControl.Items)
                        {
                            if (tab.Contact.ParentID == contact.ID)
                            {
                                chatrooms.Remove(tab.Contact.ID);
                                consulting.Remove(contact.ID);

                                tab.TransferComplete(contact);
                                sidebar.EnableConsult(true);
                                chatrooms.Add(contact.ID, tab);
                                return;
                            }
                        }
                        log.Error(String.Format("Error: tried to TransferComplete {0} but the parent contact did not exist in the tab control", contact));
                    })); 
            }
            else
            {
                var del = new Action<Contact>(TransferCompleted);
                Dispatcher.Invoke(del, contact);
            }
        }

        /// <summary>
        /// The consulting entry is added right away, before the queued UI work, so whisper and
        /// typing notifications can resolve the consult at once. The parent's tab gets the consult
        /// pane, consulting is turned off while it is open, and the contact column gets a minimum
        /// width of 600.
        /// </summary>
        public void AddConsultWindow(Contact consultContact)
        {
            if (Dispatcher.CheckAccess())
            {
                //add consult contact to consult directory
                consulting.Add(consultContact.ParentID, consultContact.ID);
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    foreach (UcChatTab tab in tabControl.Items)
                    {

                        if (tab.Contact.ID == consultContact.ParentID)
                        {
                            tab.AddConsultWindow(consultContact);                                     

                            sidebar.EnableConsult(false);
                            
                            // SetActiveContactOnTabSelection sets this minimum back to 300 when an
                            // ordinary contact is selected.
                            gMain.ColumnDefinitions[1].MinWidth = 600d;

                            return;
                        }
                    }
                    log.Error(String.Format("Error: tried to add consult contact {0} but the parent contact did not exist in the tab control", consultContact));
                }));              
            }
            else
            {
                var del = new Action<Contact>(AddConsultWindow);
                Dispatcher.Invoke(del, consultContact);
            }

        }
        /// <summary>
        /// Follows the same flow as AlertContact, except that the sidebar details are filed under
        /// the parent contact ID.
        /// </summary>
        public void AlertReceivedConsultContact(Contact contact)
        {
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    log.Info(String.Format("AlertConsultContact invoked for contact ID {0}", contact.ID));

                    //bring to front and alert
                    Activate();
                    sidebar.AddContactDetails(contact, contact.ParentID);
                    SidebarVisibility(true);
                    sidebar.SidebarTabs.SelectedIndex = 0;

                    UcContactAlert.Visibility = Visibility.Visible;
                    UcContactAlert.AlertContact(contact);
                }));
            }
            else
            {
                var del = new Action<Contact>(AlertReceivedConsultContact);
                Dispatcher.Invoke(del, contact);
            }
        }

        /// <summary>
        /// Brings the window forward, shows the contact on the sidebar's first tab and opens the
        /// accept/reject alert. AcceptContact or RejectContact follows from the alert's events.
        /// </summary>
        public void AlertContact(Contact contact)
        {
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    log.Info(String.Format("AlertContact invoked for contact ID {0}", contact.ID));

                    //bring to front and alert
                    Activate();
                    sidebar.AddContactDetails(contact);
                    SidebarVisibility(true);
                    sidebar.SidebarTabs.SelectedIndex = 0;

                    UcContactAlert.Visibility = Visibility.Visible;
                    UcContactAlert.AlertContact(contact);
                }));         
            }
            else
            {
                var del = new Action<Contact>(AlertContact);
                Dispatcher.Invoke(del, contact);
            }
        }

        /// <summary>
        /// sidebar.Reset gets true when no tab is open and false otherwise. Then the contact's
        /// sidebar details and alert are removed.
        /// </summary>
        public void DropContact(long contactID)
        {
            if (Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    log.Info(String.Format("DropContact invoked for contact ID {0}", contactID));

                    if (tabControl.Items.Count == 0)
                    {
                        sidebar.Reset(true);
                    }
                    else
                    {
                        sidebar.Reset(false);
                    }
                    sidebar.RemoveContactDetails(contactID);
                    UcContactAlert.DropContact(contactID);
                }));            
            }
            else
            {
                var del = new Action<long>(DropContact);
                Dispatcher.Invoke(del, contactID);
            }
        }

        /// <summary>
        /// ReadContact runs on the calling thread before any UI work is queued, and the email
        /// fields are filled in the queued block. Email tabs get a chat-extra container and the
        /// EmailClose handler, but no chatrooms entry. When ReadContact returns null, the tab opens
        /// with empty fields.
        /// </summary>
        private void CreateNewEmailContact(Contact contact)
        {
            EmailManager emailManager = new EmailManager();
            Email newMail = emailManager.ReadContact(contact.ID.ToString());
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                UcChatTab tab = new UcChatTab(contact);
                tabControl.Items.Add(tab);
                tabControl.SelectedItem = tab;

                TabControl tabNewChatExtra = CreateNewChatExtraForContact();
                chatExtraTabsList.Add(tab, tabNewChatExtra);

                tab.EmailClose += TabEmailClosed;

                if (newMail != null)
                {
                    tab.ChatWindow.emailFrom.Text = newMail.mailFrom;
                    tab.ChatWindow.emailTo.Text = newMail.mailTo;
                    tab.ChatWindow.emailCc.Text = newMail.mailCC;
                    tab.ChatWindow.emailBcc.Text = newMail.mailBCC;
                    tab.ChatWindow.emailSummary.Text = newMail.subject;
                    tab.ChatWindow.emailText.AppendText(newMail.text);
                    if (newMail.emailAttachments.Count > 0)
                    {
                        PopulateAttachments(tab, newMail);
                    }
                    else
                    {
                        tab.ChatWindow.lAttachments.Visibility = Visibility.Collapsed;
                        tab.ChatWindow.cbAttachments.Visibility = Visibility.Collapsed;
                    }
                    tab.ChatWindow.receivedEmail = newMail;
                }

                RequestScreenPops(contact.ID);
            }));
        }

        /// <summary>
        /// This work is queued behind the block that called it, so it runs after that block
        /// finishes. The placeholder is inserted at index 0 after the attachments and then
        /// selected, so no real attachment is chosen at first.
        /// </summary>
        private void PopulateAttachments(UcChatTab tab, Email mail)
        {
            log.Info("Populating email attachments");
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                foreach (EmailAttachment attachment in mail.emailAttachments)
                {
                    tab.ChatWindow.cbAttachments.Items.Add(attachment);
                }
                EmailAttachment placeholder = new EmailAttachment();
                placeholder.displayFileName = "-- Select an attachment to download --";
                tab.ChatWindow.cbAttachments.Items.Insert(0, placeholder);
                tab.ChatWindow.cbAttachments.SelectedIndex = 0;
            }));
        }

        /// <summary>
        /// Routes by contact type. A CONTACTSUBTYPE of EMAIL, in any case, opens an email tab. A
        /// normal contact joins its own room, and a consult contact joins the room of its parent
        /// ID.
        /// </summary>
        public void AcceptContact(Contact contact)
        {
            UcContactAlert.Visibility = Visibility.Hidden;
            cctConnector.AcceptContact(contact);
            if (contact.Intrinsics["CONTACTSUBTYPE"].ToUpper().Equals("EMAIL"))
            {
                CreateNewEmailContact(contact);
            }
            else if (!contact.IsConsultContact())
            {
                JoinConversation(contact.ID);
            }
            else
            {
                JoinConversation(contact.ParentID);
            }
        }

        /// <summary>
        /// After a rejection, the selected tab, if any, becomes the active contact again. With no
        /// tabs left the sidebar is hidden, or for supervisors reduced to its supervisor tab.
        /// </summary>
        public void RejectContact(Contact contact)
        {
            UcContactAlert.Visibility = Visibility.Hidden;
            sidebar.RemoveContactDetails(contact);
            cctConnector.RejectContact(contact);
            if (tabControl.Items.Count > 0)
            {
                UcChatTab selectedTab = tabControl.SelectedItem as UcChatTab;
                if (selectedTab != null)
                {
                    SetActiveContactOnTabSelection(selectedTab);
                }
            }
            else
            {
                SidebarVisibility(false);
            }
        }

        /// <summary>
        /// Queues AddNewChatWindow in NORMAL mode. AddNewChatWindow can wait up to ten seconds, and
        /// queuing it lets this method return before that wait starts.
        /// </summary>
        public void JoinConversation(long contactID)
        {
            try
            {
                if (Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        log.Info(String.Format("Join conversation invoked for contact ID {0}", contactID));
                        AddNewChatWindow(contactID, UcChatWindow.WindowType.NORMAL);
                    }));
                }
                else
                {
                    var del = new Action<long>(JoinConversation);
                    Dispatcher.Invoke(del, contactID);
                }
            }
            catch (Exception e)
            {
                log.Error("Exception caught joining conversation", e);
            }
        }

        /// <summary>
        /// Ready shows the go-not-ready text on the button and a green label. Not ready shows the
        /// go-ready text and a dark orange label. Only IsReady decides which; ReadyState is only
        /// logged.
        /// </summary>
        public void SetReadyState(ReadyStatusAgentProperty newState)
        {
            try
            {
                if (Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        log.Info(String.Format("Setting ready state to: {0}", newState.ReadyState));
                        if (newState.IsReady)
                        {
                            btnToggleReady.Content = StringResources.GoNotReadyText;
                            ttbtnToggleReady.Content = StringResources.MainWindowGoNotReadyTooltip;
                            lblReadyState.Background = Brushes.Green;
                            lblReadyState.Content = StringResources.ReadyStatePrefix + StringResources.Ready;
                        }
                        else
                        {
                            btnToggleReady.Content = StringResources.GoReadyText;
                            ttbtnToggleReady.Content = StringResources.MainWindowGoReadyTooltip;
                            lblReadyState.Background = Brushes.DarkOrange;
                            lblReadyState.Content = StringResources.ReadyStatePrefix + StringResources.NotReady;
                        }
                    }));
                }
                else
                {
                    var del = new Action<ReadyStatusAgentProperty>(SetReadyState);
                    Dispatcher.Invoke(del, newState);
                }
            }
            catch (Exception e)
            {
                log.Error("Exception caught setting ready state", e);
            }
        }

        /// <summary>
        /// A logged-out state ends the session. The websocket is closed if it is alive, the agent
        /// is told, and Environment.Exit(0) then ends the process from inside the queued block.
        /// </summary>
        public void SetLoginState(LoginStatusAgentProperty newState)
        {
            try
            {
                if (Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        if (newState.IsLoggedIn)
                        {
                            lblLoginState.Content = StringResources.LoginPrefix + StringResources.LoggedInText;
                            lblLoginState.Background = Brushes.Green;
                        }
                        else
                        {
                            lblLoginState.Content = StringResources.LoginPrefix + StringResources.LoggedOutText;
                            lblLoginState.Background = Brushes.DarkOrange;
                            log.Info("Received a logout state event. notifying user and logging out.");
                            if (Wsock.CheckConnectionAlive())
                            {
                                Wsock.CloseWebSocket(CloseStatusCode.Normal, "Closing the socket due to forced CCT logout");
                            }
                            MessageBox.Show(this, StringResources.AgentHasBeenLoggedOutMessage, "Information", MessageBoxButton.OK);
                            Environment.Exit(0);
                        }
                    }));
                }
                else
                {
                    var del = new Action<LoginStatusAgentProperty>(SetLoginState);
                    Dispatcher.Invoke(del, newState);
                }
            }
            catch (Exception e)
            {
                log.Error("Exception caught setting login state", e);
            }
        }
        #endregion
        #region apps section update / SP Opening functions
        /// <summary>
        /// Creates new tabconrtols to insert into the collapsable application section on the right hand side
        /// </summary>
        /// <returns></returns>
        private TabControl CreateNewChatExtraForContact()
        {
            //create tab control for new ucChat tab and add it to the chat extra section
            TabControl chatExtraTabs = new TabControl();
            // Every new container starts with a single Notes tab holding a RichTextBox that
            // stretches to fill it. The container is returned at once for the caller to store in
            // chatExtraTabsList. It joins MainChatExtraTabs only when the queued block runs, and
            // the slider is shown then if it was hidden.
            chatExtraTabs.HorizontalAlignment = HorizontalAlignment.Stretch;

            //create notes tab
            TabItem notesTab = new TabItem();

            Grid grid = new Grid();
            RichTextBox richTextBox = new RichTextBox();
            richTextBox.HorizontalAlignment = HorizontalAlignment.Stretch;
            richTextBox.VerticalAlignment = VerticalAlignment.Stretch;
            richTextBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            richTextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            grid.Children.Add(richTextBox);

            notesTab.Header = "Notes";
            notesTab.Content = grid;

            chatExtraTabs.Items.Add(notesTab);
            
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MainChatExtraTabs.Items.Add(chatExtraTabs);
                    MainChatExtraTabs.SelectedItem = chatExtraTabs;
                    if (!(ChatExtraSlider.Visibility == Visibility.Visible))
                    {
                        DisplayChatExtraSection(true);
                    }
                }
            ));
            
            return chatExtraTabs;
        }

        /// <summary>
        /// Attaches the pop to the chat-extra container of whichever tab is selected when the
        /// queued block runs. A selected tab without a container, such as a history tab, gets
        /// nothing. The page loads in a WebBrowser in a new tab whose header is SP: followed by the
        /// title.
        /// </summary>
        private void AddNewScreenPopHandler(string url, string title, long guid)
        {
            try
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    UcChatTab correctTab = tabControl.SelectedItem as UcChatTab;
                    if (chatExtraTabsList.ContainsKey(correctTab))
                    {
                        //tab control in apps section
                        TabControl chatExtraTabs = chatExtraTabsList[correctTab];
                        //create new tab
                        TabItem screenPopTab = new TabItem();

                        Grid grid = null;
                        //html screen tab
                        System.Windows.Controls.WebBrowser wb = new WebBrowser();
                        wb.HorizontalAlignment = HorizontalAlignment.Stretch;
                        wb.VerticalAlignment = VerticalAlignment.Stretch;
                        wb.Navigate(url);

                        grid = new Grid();
                        grid.Children.Add(wb);

                        screenPopTab.Header = "SP: " + title;
                        screenPopTab.Content = grid;

                        //add new tab!
                        chatExtraTabs.Items.Add(screenPopTab);
                        chatExtraTabs.SelectedItem = screenPopTab;
                    }
                }
                    ));
            }
            catch (Exception e)
            {
                log.Error("Exception adding a screenpop tab", e);
            }
        }

        /// <summary>
        /// Opens the section by simulating a slider click, and only when the section is closed,
        /// since a click on an open section would close it.
        /// </summary>
        private void ForceChatExtraOpenHandler()
        {
            try
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    //if we are already open do nothing.
                    //if we have a chat tab open, and we are not already on the notes side push it open.
                    if (!slidOut)
                    {
                        ChatExtraSliderClick(null, new RoutedEventArgs());
                    }
                }
                    ));
            }
            catch (Exception e)
            {
                log.Error("Exception forcing open chat extra", e);
            }
        }
        #endregion

        /// <summary>
        /// Toggles the agent ready state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void BtnToggleReadyClick(object sender, EventArgs e)
        {
            // Toggling goes through the connector. The label and button change when SetReadyState
            // receives a ReadyStateChanged event.
            cctConnector.ToggleReady();
        }

        /// <summary>
        /// Completes the transfer through the connector. The sidebar details, the chatrooms and
        /// consulting entries and the tab are then removed at once.
        /// </summary>
        private void CompleteTransferEventHandler(UcChatTab chatTab)
        {
            cctConnector.CompleteTransfer(chatTab.ConsultContact);
            //clean up the window now in case the close event doesn't fire
            sidebar.RemoveContactDetails(chatTab.Contact);
            chatrooms.Remove(chatTab.Contact.ID);
            consulting.Remove(chatTab.Contact.ID);
            TabChatClosed(chatTab);
        }

        /// <summary>
        /// Only asks the connector to complete the conference. The tab is updated by
        /// ConferenceCompleted when the connector raises ConferenceComplete.
        /// </summary>
        private void CompleteConferenceEventHandler(UcChatTab chatTab)
        {
            cctConnector.CompleteConference(chatTab.ConsultContact);
        }

        /// <summary>
        /// Marks the selected tab as in view and stops its flashing, and marks every other tab as
        /// out of view. CheckIfTabNotificationIsRequired reads this flag when a new message
        /// arrives.
        /// </summary>
        private void UpdateSelectTab()
        {
            if (tabControl.SelectedItem == null)
            {
                return;
            }
            UcChatTab selectedTab = tabControl.SelectedItem as UcChatTab;
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => 
            {
                foreach (var item in tabControl.Items)
                {
                    var tab = (UcChatTab)item;
                    if (tab.Equals(selectedTab))
                    {
                        if (tab.NotificationPending)
                        {
                            ClearNotification(tab);
                        }
                        tab.IsCurrentTabInView = true;
                    }
                    else
                    {
                        tab.IsCurrentTabInView = false;
                    }
                }
            }));
        }

        /// <summary>
        /// A tab that is out of view starts flashing. The flashing stops when UpdateSelectTab sees
        /// the tab selected.
        /// </summary>
        private void CheckIfTabNotificationIsRequired(UcChatTab tab)
        {
            if (!tab.IsCurrentTabInView)
            {
                //means the tab is not the current visual tab,notify user chat pending
                CreateNotification(tab);
            }
        }

        #region notification handling
        /// <summary>
        /// Opacity runs from 1 to 0 over 800 ms and back again, so each blink lasts 1.6 seconds and
        /// repeats forever. ClearNotification ends it by passing a null animation, which restores
        /// the base opacity.
        /// </summary>
        private void CreateNotification(UcChatTab tab)
        {
            tab.NotificationPending = true;
            DoubleAnimation animation = new DoubleAnimation();
            animation.AutoReverse = true;
            animation.From = 1.0;
            animation.To = 0.0;
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(800));
            animation.RepeatBehavior = RepeatBehavior.Forever;
            tab.BeginAnimation(OpacityProperty, animation);
        }

        private void ClearNotification(UcChatTab tab)
        {
            tab.NotificationPending = false;
            tab.BeginAnimation(OpacityProperty, null);
        }
        #endregion
        /// <summary>
        /// Contact tab has been selected, player border around tab content. Also set the sidebar global settings
        /// to use the new contactID.
        /// Settings to consider - transfer / conf rights depend on open ucChatTab instances
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change recolours the tab and refreshes which tabs count as in view. It
            // then swaps the chat-extra container before the active contact is set. History tabs
            // turn consulting off, and a tab without a contact stops before
            // SetActiveContactOnTabSelection.
            if (tabControl.SelectedItem == null)
            {
                return;
            }

            UcChatTab tab = tabControl.SelectedItem as UcChatTab;
            // Update colours for 'main' tabs
            tab.Background = Brushes.DarkSlateGray;
            tab.Foreground = Brushes.Red;

            UpdateSelectTab();


            // Update visibility of the 'chat extra' section plus which tab is currently displayed
            UpdateChatExtraOnTabSelection(tab);
            
            
            //disable consult button for history
            if (tab.ChatWindow != null && tab.ChatWindow.Type == UcChatWindow.WindowType.HISTORY)
            {
                  // A history window has no live contact to consult on.
                  sidebar.EnableConsult(false);
            }
            
            //return if null / email has no contact to set up yet
            if (tab == null || tab.Contact == null)
            {
                return;
            }

            SetActiveContactOnTabSelection(tab);
        }

        private void UpdateChatExtraOnTabSelection(UcChatTab tab)
        {
            // First check to see if this tab has an associated 'chat extra' tab container
            if (chatExtraTabsList.ContainsKey(tab))
            {
                // This second if check us needed in case there is only one tab, if this is true at least one 'chat extra' tab container exists
                if (!(ChatExtraSlider.Visibility == Visibility.Visible))
                {
                    // Fist 'chat extra' tab container, so display that section
                    DisplayChatExtraSection(true);
                }
                // The selected tab's container is brought forward. A tab without one, such as a
                // history tab, hides the whole section together with its slider.
                TabControl tabNewChatExtra = chatExtraTabsList[tab];
                MainChatExtraTabs.SelectedItem = tabNewChatExtra;
            }
            else
            {
                // Check to see if the chat extra section needs to be hidden
                if (ChatExtraSlider.Visibility == Visibility.Visible)
                {
                    DisplayChatExtraSection(false);
                }
            }
        }

        private void SetActiveContactOnTabSelection(UcChatTab tab)
        {
            //setup sidebar for the contact and consult user availability
            if (tab.Contact.IsConsultContact())
            {
                // A consult contact is shown and activated through its parent ID, with a 600
                // minimum column width and consulting off. Every other contact uses its own ID, a
                // 300 minimum width and consulting on; the two remaining branches do the same
                // work.
                sidebar.SetContactDetails(tab.Contact.ParentID);
                gMain.ColumnDefinitions[1].MinWidth = 600d;


                //call cctconmnector core code to set new consult contact
                cctConnector.SetActiveContact(tab.Contact.ParentID);

                sidebar.EnableConsult(false);

                SidebarVisibility(true);
            }
            else if (!cctConnector.IsConnected() || tab.ChatWindow.GetState() == UcChatWindow.State.CLOSED_REASON)
            {
                gMain.ColumnDefinitions[1].MinWidth = 300d;
                sidebar.SetContactDetails(tab.Contact.ID);

                //call cctconmnector core code to set new contact
                cctConnector.SetActiveContact(tab.Contact.ID);

                sidebar.EnableConsult(true);

                //only want to show sidebar if there is contact data to show
                SidebarVisibility(true);
            }
            else
            {
                gMain.ColumnDefinitions[1].MinWidth = 300d;
                sidebar.SetContactDetails(tab.Contact.ID);

                //call cctconmnector core code to set new contact
                cctConnector.SetActiveContact(tab.Contact.ID);

                sidebar.EnableConsult(true);

                //only want to show sidebar if there is contact data to show
                SidebarVisibility(true);
            }                
        }

        #region collapsable chat apps section

        private void ChatExtraSliderClick(object sender, RoutedEventArgs e)
        {
            // Opening adds 350 to the window width. It caps the chat column at 650 and lets the
            // chat-extra column take the remaining space. Closing sets the window back to exactly
            // 650 wide and the column to Auto. Example: a window 665 wide becomes 1015 wide when
            // opened.
            if (slidOut)
            {
                // Turn the chat extra off
                Width = 650;

                ChatColumn.MaxWidth = 2000;
                ChatExtraColumn.Width = new GridLength(1, GridUnitType.Auto);

                MainChatExtraTabs.Visibility = Visibility.Collapsed;
                slidOut = false;
            }
            else
            {
                // Turn the chat extra on
                Width = Width + 350;

                // Reset the max width of the chat column so that the grid column definitions do not stop us expanding
                ChatColumn.MaxWidth = 650;

                // Set the clation of chat extra comlum to grid to 1*, aka 1 star, hence taking up the what is left
                ChatExtraColumn.Width = new GridLength(1, GridUnitType.Star);

                MainChatExtraTabs.Visibility = Visibility.Visible;
                slidOut = true;
            }
        }

        private void DisplayChatExtraSection(bool toDisplay)
        {
            // Adds or removes 15 for the slider button. When hiding an open section, it also
            // removes that section's 350 and clears slidOut, so the next slider click opens the
            // section again.
            if (toDisplay)
            {
                // Need a visible case for the main window in the event that we have clicked to close
                // the chat extra section without closing all the tabs

                // Change the width of the window to account for the slider button
                Width = Width + 15;

                // Updates the visibility of the slider button
                ChatExtraSlider.Visibility = Visibility.Visible;
            }
            else
            {
                // Undo any of the changes done to the window when it becomes visible

                // Change the width of the window to account for the slider button
                Width = Width - 15;

                // Set the sldier button to collapsed
                ChatExtraSlider.Visibility = Visibility.Collapsed;

                // Only want to auto-collapse the chat extra if it is currently visible (Grid Column set to visible)
                if (MainChatExtraTabs.Visibility == Visibility.Visible)
                {
                    // Account for the change so that the chat window does not get hidden over
                    Width = Width - 350;

                    // Collapse the chat extra tabs
                    MainChatExtraTabs.Visibility = Visibility.Collapsed;

                    // As the 'chat extra' section is visible then set the defined blocked variable to false
                    slidOut = false;
                }
            }
        }
        #endregion

        private void SidebarVisibility(bool isVisible)
        {
            // Supervisors always keep the sidebar and its supervisor tab; hiding only collapses
            // the contact and history tabs and selects the supervisor tab at index 1. Agents never
            // see the supervisor tab, and hiding hides the whole sidebar.
            if(Globals.usertype.Equals(UserType.Supervisor))
            {
                if (isVisible)
                {
                    //we are showing sidebar tabs for supes
                    sidebar.supervisorTab.Visibility = Visibility.Visible;
                    sidebar.contactTab.Visibility = Visibility.Visible;
                    sidebar.historyTab.Visibility = Visibility.Visible;
                    sidebar.Visibility = Visibility.Visible;
                }
                else
                {
                    sidebar.supervisorTab.Visibility = Visibility.Visible;
                    sidebar.contactTab.Visibility = Visibility.Collapsed;
                    sidebar.historyTab.Visibility = Visibility.Collapsed;
                    sidebar.Visibility = Visibility.Visible;
                    //select supervisor tab
                    sidebar.SidebarTabs.SelectedIndex = 1;
                }
            }
            else
            {
                if (isVisible)
                {
                    sidebar.supervisorTab.Visibility = Visibility.Collapsed;
                    sidebar.contactTab.Visibility = Visibility.Visible;
                    sidebar.historyTab.Visibility = Visibility.Visible;
                    sidebar.Visibility = Visibility.Visible;
                }
                else
                {
                    sidebar.Visibility = Visibility.Hidden;
                }
            }
            
        }
        #region login / logout
        private void BtnLogoutClick(object sender, RoutedEventArgs e)
        {
            //check all tabs are closed, if so, logout of all systems
            if (tabControl.Items.Count > 0)
            {
                //uses a modal popup to prevent any initiation of closure while message is displayed - only want one call of logout dialog
                MessageBox.Show(this, StringResources.CloseAllOpenContactsErrorMessage, StringResources.Error);
            }
            else
            {
                // Logout runs only with no tabs open. It logs out of email, then resets and hides
                // the UI and disconnects CCT. It sends the websocket logout and closes the socket,
                // then shows the login control again and clears the stored password. Supervisors
                // also stop the sidebar's agent data requests.
                EmailManager em = new EmailManager();
                em.EmailLogout(Globals.agentID.ToString());
                sidebar.Reset(true);
                sidebar.Visibility = Visibility.Hidden;
                tabControl.Visibility = Visibility.Hidden;
                lblReadyState.Content = StringResources.ReadyStatePrefix;
                lblReadyState.Background = Brushes.Transparent;
                lblLoginState.Content = StringResources.LoginPrefix + StringResources.LoggedOutText;
                lblLoginState.Background = Brushes.DarkOrange;
                btnToggleReady.Visibility = Visibility.Hidden;
                lblCCTConnectionState.Visibility = Visibility.Hidden;
                lblCCTConnectionState.Background = Brushes.Transparent;
                lblSMFConnectionState.Visibility = Visibility.Hidden;
                lblSMFConnectionState.Background = Brushes.Transparent;
                cctConnector.Disconnect();
                PerformWSLogout();
                ucLoginControl.Visibility = Visibility.Visible;
                imgBackground.Visibility = Visibility.Visible;
                btnLogout.Visibility = Visibility.Hidden;                
                Title=StringResources.MainWindowLoggedOutTitle;
                Globals.CCMMpassword = null;

                //Uninitialize the supervisor data requests.
                if (Globals.usertype == UserType.Supervisor)
                    sidebar.StopAgentDataRequestTimedWork();
            }
        }

        /// <summary>
        /// The logout request is sent before the socket is closed. In the other order there would
        /// be no open socket left to send it on.
        /// </summary>
        private void PerformWSLogout()
        {
            //send log me out message
            Wsock.Send(new AgentLogoutRequest
            {
                apiVersion = EncoderDecoder.Requests.BaseRequest.JSapiVersion.Item_1_3,
            });
            //close websocket
            Wsock.CloseWebSocket(CloseStatusCode.Normal, "Closing the socket due to logout");
        }

        /// <summary>
        /// Only SMF_SUCCESS counts as a completed login. Every other code, including CCT_SUCCESS,
        /// goes through HandleUnsuccessfulLogin, whose default branch only logs.
        /// </summary>
        private void UcCCTLoginLogInCompletedEventHandler(ResultCode result)
        {
            if (result.ResultType == ResultCode.ResultCodeType.SMF_SUCCESS)
            {
                DisplayLoggedInControls();
            }
            else
            {
                HandleUnsuccessfulLogin(result);
            }
        }

        /// <summary>
        /// Returns the window to its login state without disconnecting anything. Callers that need
        /// a disconnect make it before calling this.
        /// </summary>
        private void DisplayLoggedOutControls()
        {
            log.Info("DisplayLoggedOutControls called");
            dpConnecting.Visibility = Visibility.Hidden;
            ucLoginControl.Visibility = Visibility.Visible;
            imgBackground.Visibility = Visibility.Visible;
            lblReadyState.Background = Brushes.Transparent;
            lblLoginState.Background = Brushes.Transparent;
            lblReadyState.Content = StringResources.ReadyStatePrefix;
            lblLoginState.Content = StringResources.LoginPrefix;
            lblCCTConnectionState.Background = Brushes.Transparent;
            lblSMFConnectionState.Background = Brushes.Transparent;
            lblCCTConnectionState.Visibility = Visibility.Hidden;
            lblSMFConnectionState.Visibility = Visibility.Hidden;
            //reset the one time event fire on websocket event handlers
            CCTConnector.connectionToActiveDropped = false;
        }

        /// <summary>
        /// Shows the working controls and titles the window with the connector's agent string. Both
        /// connection labels are painted green. Supervisors start with the sidebar reduced to its
        /// supervisor tab.
        /// </summary>
        private void DisplayLoggedInControls()
        {
            log.Info("DisplayLoggedInControls called");
            dpConnecting.Visibility = Visibility.Hidden;
            ucLoginControl.Visibility = Visibility.Hidden;
            imgBackground.Visibility = Visibility.Visible;
            btnToggleReady.IsEnabled = true;
            btnToggleReady.Visibility = Visibility.Visible;
            btnLogout.Visibility = Visibility.Visible;
            //setup visibility of communication status labels
            lblCCTConnectionState.Visibility = Visibility.Visible;
            lblSMFConnectionState.Visibility = Visibility.Visible;
            gLogin.Visibility = Visibility.Visible;
            tabControl.Visibility = Visibility.Visible;
            Title = StringResources.MainWindowLoggedInPrefix + cctConnector.GetAgentString();

            lblCCTConnectionState.Background = Brushes.Green;
            lblSMFConnectionState.Background = Brushes.Green;
            lblCCTConnectionState.Content = StringResources.CCTConnected;
            lblSMFConnectionState.Content = StringResources.SMFConnected;
            if (Globals.usertype.Equals(UserType.Supervisor))
            {
                SidebarVisibility(false);
            }
        }

        /// <summary>
        /// Most failures show a message and return to the login controls. SMF, MM and general
        /// failures also disconnect CCT, and so does CCT_AGENT_ALREADY_LOGGED_IN.
        /// CCT_MULTIPLE_AGENTS_REGISTERED opens the agent choice dialog instead.
        /// SMF_AGENT_ALREADY_LOGGED_IN disconnects only if the agent does not answer Yes. Off the
        /// UI thread, the call is queued with BeginInvoke rather than run with Invoke.
        /// </summary>
        private void HandleUnsuccessfulLogin(ResultCode result)
        {

            if (Dispatcher.CheckAccess())
            {
                switch (result.ResultType)
                {
                    case ResultCode.ResultCodeType.CCT_NOT_REACHABLE:
                        MessageBox.Show(this, StringResources.CCTServerCommunicationFailure,
                                        StringResources.Error, MessageBoxButton.OK);
                        DisplayLoggedOutControls();
                        break;

                    case ResultCode.ResultCodeType.CCT_EXCEPTION:
                        MessageBox.Show(this, StringResources.CCTLoginGenericError + result.Message,
                                        StringResources.Error, MessageBoxButton.OK);
                        DisplayLoggedOutControls();
                        break;

                    case ResultCode.ResultCodeType.CCT_NO_AGENT_FOUND:
                        MessageBox.Show(this, StringResources.CCTNoAgentFound,
                                        StringResources.Error, MessageBoxButton.OK);
                        DisplayLoggedOutControls();
                        break;

                    case ResultCode.ResultCodeType.CCT_MULTIPLE_AGENTS_REGISTERED:
                        // The agent list comes from the connector, and the choice is handled in
                        // MultipleAgentsReceived.
                        MultipleAgentsReceived(cctConnector.GetReceivedAgents());
                        break;

                    case ResultCode.ResultCodeType.CCT_AGENT_ALREADY_LOGGED_IN:
                        MessageBox.Show(this, StringResources.CCTAgentAlreadyLoggedInMessage,
                                        StringResources.Warning);
                        cctConnector.Disconnect();
                        DisplayLoggedOutControls();
                        break;

                    case ResultCode.ResultCodeType.CCT_CREDENTIALS_ERROR:
                        MessageBox.Show(this, StringResources.CCTLoginIncorrectCredentials, StringResources.Error,
                                        MessageBoxButton.OK);
                        DisplayLoggedOutControls();
                        break;

                    case ResultCode.ResultCodeType.SMF_AGENT_ALREADY_LOGGED_IN:
                        // Answering Yes changes nothing here; the CCT session stays connected.
                        if (MessageBox.Show(this,
                                            StringResources.SMFAlreadyLoggedIn, StringResources.Error,
                                            MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                        {
                            cctConnector.Disconnect();
                            DisplayLoggedOutControls();
                            lblReadyState.Background = Brushes.Transparent;
                        }
                        break;

                    case ResultCode.ResultCodeType.SMF_EXCEPTION:
                        MessageBox.Show(this, StringResources.SMFLoginGeneralErrorMessage + result.Message,
                                        StringResources.Error, MessageBoxButton.OK);
                        cctConnector.Disconnect();
                        DisplayLoggedOutControls();
                        break;

                    case ResultCode.ResultCodeType.SMF_NOT_REACHABLE:
                        MessageBox.Show(this, String.Format(StringResources.SMFNameResolutionError, result.Message),
                                        StringResources.Error, MessageBoxButton.OK);
                        cctConnector.Disconnect();
                        DisplayLoggedOutControls();
                        break;

                    case ResultCode.ResultCodeType.SMF_WEB_ERROR:
                        MessageBox.Show(this, StringResources.SMFGeneralWebErrorMessage + result.Message,
                                        StringResources.Error, MessageBoxButton.OK);
                        cctConnector.Disconnect();
                        DisplayLoggedOutControls();
                        break;

                    case ResultCode.ResultCodeType.GENERAL_ERROR:
                        MessageBox.Show(this, StringResources.GeneralErrorMessage + result.Message,
                                        StringResources.Error, MessageBoxButton.OK);
                        cctConnector.Disconnect();
                        DisplayLoggedOutControls();
                        break;
                    // N.B. The next two case are hard coded.
                    case ResultCode.ResultCodeType.MM_COULD_NOT_OPEN_WEBSOCKET:
                        MessageBox.Show(this, "Could not open websocket",
                                        StringResources.Error, MessageBoxButton.OK);
                        cctConnector.Disconnect();
                        DisplayLoggedOutControls();
                        break;

                    case ResultCode.ResultCodeType.MM_LOGIN_ERROR:
                        MessageBox.Show(this, "Could not log in to CCMM",
                                        StringResources.Error, MessageBoxButton.OK);
                        cctConnector.Disconnect();
                        DisplayLoggedOutControls();
                        break;

                    default:                        
                        log.Error("Invalid case in HandleUnsuccessfulLogin");
                        break;
                }
            }
            else
            {
                var del = new Action<ResultCode>(HandleUnsuccessfulLogin);
                Dispatcher.BeginInvoke(del, result);
            }
        }

        /// <summary>
        /// Shows the connecting panel. DisplayLoggedInControls or DisplayLoggedOutControls hide it
        /// again.
        /// </summary>
        private void UcCCTLoginLoggingInEventHandler()
        {
            try
            {
                if (Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        dpConnecting.Visibility = Visibility.Visible;
                    }));
                }
                else
                {
                    var del = new Action(UcCCTLoginLoggingInEventHandler);
                    Dispatcher.Invoke(del);
                }
            }
            catch (Exception e)
            {
                log.Error("Exception caught logging in to CCT", e);
            }
        }
        #endregion
        /// <summary>
        /// Tidy up the cct connection on closing of this window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CloseWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //check if any chats are open
            if (tabControl.Items.Count > 0)
            {
                // Cancelling keeps the window and every connection alive until each tab has been
                // closed through its own close path. Only a window with no tabs goes on to
                // disconnect CCT and close.
                MessageBox.Show("You must close all open contacts before closing the application");
                e.Cancel = true;
            }
            else
            {
                cctConnector.Disconnect();
                log.Info("MainWindowClosed");
            }
        }

        /// <summary>
        /// Removes the tab and tidies the shared UI; removing map entries is left to the caller. A
        /// CONFERENCE window also removes its contact from the connector and the sidebar. With no
        /// tabs left, the sidebar is fully reset, the chat-extra section is hidden and its columns
        /// are restored.
        /// </summary>
        private void TabChatClosed(UcChatTab chatTab)
        {
            if (chatTab != null)
            {
                //remove from tab control
                tabControl.Items.Remove(chatTab);

                //drop from cctconnector if we are a supervisor conference
                if (chatTab.ChatWindow.Type == UcChatWindow.WindowType.CONFERENCE)
                {
                    // contactID is nullable, so it is cast to long for the connector and sidebar
                    // calls.
                    long drop = (long)chatTab.ChatWindow.contactID;
                    cctConnector.RemoveContact(drop);
                    sidebar.RemoveContactDetails(drop);
                }

                //bring back if not in view
                if (tabControl.Items.Count == 0)
                {
                    sidebar.Reset(true);
                    DisplayChatExtraSection(false);
                    ChatColumn.MaxWidth = 2000;
                    ChatExtraColumn.Width = new GridLength(1, GridUnitType.Auto);
                }
                else
                {
                    sidebar.Reset(false);
                }
            }
        }

    }
}

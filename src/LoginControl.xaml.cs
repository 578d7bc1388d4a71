/*
 * Handles login in two stages: first to CCT, then to the multimedia server over a WebSocket, and
 * afterwards keeps that socket connected. LoginAsync checks the form, sets Globals.CCMMpassword
 * and runs LogIn on a BackgroundWorker; OnLogIn then passes the ResultCode on to listeners. LogIn
 * calls cctConnection.Connect, opens a Wsock, sends an AgentLoginRequest, and polls the static
 * flags Wsock.isOpen and Wsock.loggedIn. WsAgentLoginHandler sets those flags from another thread.
 * When the socket asks to reconnect, WsReconnect repeatedly calls DoReconnection, which resends
 * the stored login request. CCTConnection must be assigned before a login starts.
 */
using EncoderDecoder;
using log4net;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static CustomDesktop.ResultCode;
using EncoderDecoder.Requests;
using System.Diagnostics;
using EncoderDecoder.Notifications;
using System.Windows.Threading;
using WebSocketSharp;

namespace CustomDesktop
{
    /// <summary>
    /// Interaction logic for LoginControl.xaml
    /// </summary>
    public partial class LoginControl : UserControl
    {
        /// <summary>
        /// Set to true by WsReconnect and cleared only when a reconnection login reply reports
        /// success; it decides which branch WsAgentLoginHandler takes.
        /// </summary>
        private bool IsReconnection = false;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public delegate void LoggingInEvent();
        public event LoggingInEvent LoggingInEventHandler;

        public delegate void LogInCompleted(ResultCode result);
        public event LogInCompleted LogInCompletedEventHandler;

        public delegate void mmConnectionState(bool state);
        public event mmConnectionState MMConnectionStateChanged;

        /// <summary>
        /// LogIn dereferences this when given a LoginDetails, and so do OnLogIn's failure path and
        /// WsReconnect's exit path, so it must be set through CCTConnection first.
        /// </summary>
        private ICCTConnector cctConnection;

        public ICCTConnector CCTConnection
        {
            get { return cctConnection; }
            set { cctConnection = value; }
        }

        /// <summary>
        /// Constructs the LoginControl and sets up default values.
        /// </summary>
        public LoginControl()
        {
            InitializeComponent();
            tbDomain.Text = Globals.DefaultCCTDomain;
            tbServerName.Text = Globals.DefaultCCTServer;
            tbUserID.Text = Globals.DefaultCCTUser;
            // These handlers turn socket notifications into the loggedIn flag, error popups and
            // reconnection attempts for this control.
            WsockEvent.AgentLoginNotification += new EventHandler<NotificationEvent>(WsAgentLoginHandler);
            WsockEvent.ErrorNotification += new EventHandler<NotificationEvent>(WsErrorHandler);
            WsockEvent.Reconnect += WsReconnect;
        }

        /// <summary>
        /// Gets the login username to use for CCM.
        /// </summary>
        /// <returns>The login username to use for CCM.</returns>
        public string GetUsername()
        {
            return tbUserID.Text;
        }

        /// <summary>
        /// Gets the login domain to use for CCM.
        /// </summary>
        /// <returns>The login domain to use for CCM.</returns>
        public string GetDomain()
        {
            return tbDomain.Text;
        }

        /// <summary>
        /// Log in to CCT using the current settings.
        /// Called by the login workerthread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void LogIn(object sender, DoWorkEventArgs e)
        {
            // Reset first so that the second wait loop reacts only to a login reply that arrives
            // during this attempt.
            Wsock.loggedIn = false;
            ResultCode r = new ResultCode();
            try
            {
                // e.Argument is a LoginDetails, or the ResultCode of SetAgent for an agent chosen
                // from several. Any result other than CCT_SUCCESS is returned
                // unchanged and the multimedia steps are skipped.
                r = e.Argument is ResultCode ? (ResultCode)e.Argument : cctConnection.Connect((LoginDetails)e.Argument);
                if (r.ResultType == ResultCode.ResultCodeType.CCT_SUCCESS)
                {
                    log.Info($"CCT login was successful, logging in to Multimedia WS-{Globals.DefaultWSURL}");
                    // The default CCMM password is the ID of the agent this login chose.
                    if (Globals.CCMMpassword == null)
                    {
                        Globals.CCMMpassword = Globals.agentID.ToString();
                    }
                    // The loop below checks the static Wsock.isOpen rather than this instance, so
                    // the constructor or its socket callbacks are what set it.
                    Wsock w = new Wsock(Globals.DefaultWSURL); // new WebSocket
                    Wsock.agentId = Globals.agentID.ToString();

                    ResultCode timeOutAttempt = new ResultCode();
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    // Busy-waits for up to 10 s, and sw.Stop inside the loop ends it early. The
                    // second loop shares sw, and Start resumes the elapsed time instead of
                    // resetting it. So if the socket opens at 2 s, the login wait gets at most
                    // about 8 s more.
                    while (sw.Elapsed < TimeSpan.FromSeconds(10) && sw.IsRunning)
                    {
                        if (Wsock.isOpen)
                        {
                            log.Info("WebSocket has been opened");
                            EmailManager em = new EmailManager();
                            em.EmailLogon(Globals.agentID.ToString(), Globals.CCMMpassword);
                            // The request is also kept in the reconnection field, so that
                            // DoReconnection can resend the same agent ID and password later.
                            var agentLoginRequest = CreateMMLoginObject(Globals.agentID.ToString(), Globals.CCMMpassword, BaseRequest.JSclientType.desktop);

                            reconnection = agentLoginRequest;
                            Wsock.Send(agentLoginRequest);
                            w.StartWebsocketStatusTimedWork();

                            sw.Stop();
                        }
                    }

                    sw.Stop();
                    // After a timeout, r becomes MM_COULD_NOT_OPEN_WEBSOCKET. The second loop
                    // still runs, but the check after it requires isOpen, so that result stays
                    // unless loggedIn somehow turns true.
                    if (Wsock.isOpen == false)
                    {
                        timeOutAttempt.ResultType = ResultCode.ResultCodeType.MM_COULD_NOT_OPEN_WEBSOCKET;
                        r = timeOutAttempt;
                        log.Error("WebSocket could not be opened");
                    }

                    sw.Start();
                    // Success here reports SMF_SUCCESS, not MM_SUCCESS, and OnLogIn clears the
                    // password boxes only for SMF_SUCCESS.
                    while (sw.Elapsed < TimeSpan.FromSeconds(10) && sw.IsRunning)
                    {
                        if (Wsock.loggedIn)
                        {
                            log.Info("Logged into MM");
                            timeOutAttempt.ResultType = ResultCode.ResultCodeType.SMF_SUCCESS;
                            r = timeOutAttempt;
                            sw.Stop();
                        }
                    }

                    sw.Stop();
                    // The socket opened but no successful login reply came within the time left,
                    // so the socket is closed and MM_LOGIN_ERROR is returned.
                    if (Wsock.isOpen && Wsock.loggedIn == false)
                    {
                        timeOutAttempt.ResultType = ResultCode.ResultCodeType.MM_LOGIN_ERROR;
                        r = timeOutAttempt;
                        Wsock.CloseWebSocket(CloseStatusCode.UnsupportedData, "Login to MM failed");
                        log.Error("Could not log in to MM");
                    }

                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occured logging in", ex);
                // This overwrites whatever r holds at that moment: the default ResultCode if
                // Connect threw, or the timeOutAttempt object if the multimedia steps threw.
                r.ResultType = ResultCode.ResultCodeType.GENERAL_ERROR;
                r.Message = ex.ToString();
            }
            // The BackgroundWorker hands this value to OnLogIn as
            // RunWorkerCompletedEventArgs.Result.
            e.Result = r;
        }

        private void WsErrorHandler(object s, NotificationEvent e)
        {
            // Notifications of any other type give a null cast and are ignored.
            ErrorNotification m = e.Notification as ErrorNotification;
            if (m != null)
            {
                try
                {
                    // BeginInvoke queues the message box on the control's dispatcher thread and
                    // returns at once, so this handler does not wait for the user.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        MessageBox.Show($"{m.body.code} {m.body.errorMessage}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
                }
                catch (Exception ex)
                {
                    // The try only covers queueing the delegate; an exception thrown while the box
                    // is shown is not caught here.
                    log.Error("Could not decode new login notification " + m.ToString(), ex);
                }
            }
        }

        private void WsReconnect(bool firstPassThrough)
        {
            try
            {
                log.Info("Attempting to reconnect");
                // Listeners are told the multimedia link is down before any retry begins; the link
                // is reported up again only from WsAgentLoginHandler.
                MMConnectionStateChanged(false); 

                // The nested call made after the user chooses Yes passes false, so this notice
                // appears once per outage.
                if (firstPassThrough)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        MessageBox.Show("WebSocket went down - Attempting to reconnect", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
                }

                IsReconnection = true;
                // Clearing isOpen makes DoReconnection wait for the new socket to open instead of
                // seeing the state of the old one.
                Wsock.isOpen = false;
                bool result = false;
                int attempt = 1;
                // Attempts 1 to 49 each call DoReconnection, which waits up to 5 s, so roughly 245
                // s can pass before attempt 50 shows the Yes/No dialog.
                while (!result)
                {
                    log.Info($"Retry num - {attempt}");
                    if (attempt < 50)
                    {
                        result = DoReconnection();
                        attempt++; 
                    }
                    else
                    {
                        // Yes starts a fresh run of 49 attempts through a nested call, which
                        // does the retrying from then on, so this loop ends when it returns. No
                        // disconnects from CCT and ends the process with exit code 0.
                        if (MessageBox.Show("Websocket could now be reconnected - Do you want to try again?", "Error", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            log.Info("--Retrying due to user selection dialog");
                            WsReconnect(false);
                            result = true;
                        }
                        else
                        {
                            log.Info("--Not Retrying - Exiting");
                            cctConnection.Disconnect();
                            Environment.Exit(0);
                        }
                    }
                }
                log.Info("Finished reconnection");
            }
            catch (Exception e)
            {
                log.Error("Could not reconnect", e);
            }
        }

        private bool DoReconnection()
        {
            log.Info($"Creating new websocket to - {Globals.DefaultWSURL}");
            // Each attempt builds a fresh Wsock. A failed one has its status timer stopped before
            // it is dropped.
            Wsock w = new Wsock(Globals.DefaultWSURL);
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Same polling scheme as LogIn, but with a 5 s limit, and it returns as soon as the
            // static isOpen flag turns true.
            while (sw.Elapsed < TimeSpan.FromSeconds(5) && sw.IsRunning)
            {
                if (Wsock.isOpen)
                {
                    log.Info("Websocket has been opened in DoReconnection");
                    // This needs LogIn to have stored a request; if reconnection is null, the
                    // exception is caught and logged in WsReconnect. The reconnect flag marks the
                    // resend as a reconnection rather than a fresh login.
                    reconnection.body.reconnect = true;
                    Wsock.Send(reconnection);
                    sw.Stop();
                    w.StartWebsocketStatusTimedWork();
                    return true;
                }
            }

            sw.Stop();
            log.Info("Websocket has not been opened in DoReconnection");
            // Reset so that the next attempt starts from a closed state.
            Wsock.isOpen = false;
            w.StopWebsocketStatusTimedWork();
            w = null; //lets the garbage collector get it
            return false;
        }

        private void WsAgentLoginHandler(object s, NotificationEvent e)
        {

            AgentLoginNotification m = e.Notification as AgentLoginNotification;
            if (m != null)
            {
                try
                {
                    if (IsReconnection) //if reconnecting then we do not need to re-create everything
                    {
                        log.Info("Setting reconnecting flag back to false");
                        // Cleared on any reconnection reply, whether or not it succeeded.
                        Wsock.isReconnecting = false;

                        if (m.body.loginSuccess)
                        {
                            Wsock.loggedIn = true;
                            log.Info("Received reconnection login notification back and was a success");
                            // Only a successful reply ends reconnection mode. After a failure the
                            // flag stays true, so the next reply is still treated as a
                            // reconnection.
                            IsReconnection = false;
                            MMConnectionStateChanged(true);
                        }
                        else
                        {
                            Wsock.loggedIn = false;
                            log.Error("Received reconnection login notification back and was a failure");
                        }
                    }
                    else
                    {
                        if (m.body.loginSuccess)
                        {
                            // LogIn's second wait loop polls this flag to decide between
                            // SMF_SUCCESS and MM_LOGIN_ERROR.
                            Wsock.loggedIn = true;
                            log.Info("Received login notification back and was a success");
                        }
                        else
                        {
                            Wsock.loggedIn = false;
                            log.Error("Received login notification back and was a failure");
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Could not decode new login notification " + m.ToString(), ex);
                }
            }
        }

        /// <summary>
        /// Called when the log-in thread finished. Starts the session.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnLogIn(object sender, RunWorkerCompletedEventArgs e)
        {
            // With no listener or no result, the CCT session is disconnected instead of being
            // handed on.
            if (LogInCompletedEventHandler != null && e.Result != null)
            {
                // Passwords are cleared only after a full success; on any failure they stay in
                // place so the user can retry.
                if (((ResultCode)e.Result).ResultType == ResultCodeType.SMF_SUCCESS)
                {
                    tbPassword.Password = "";
                    tbPasswordCCMM.Password = "";
                }
                LogInCompletedEventHandler((ResultCode)e.Result);
            }
            else
            {
                cctConnection.Disconnect();
            }
        }

        /// <summary>
        /// Called when the log-in button is clicked.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The arguments.</param>
        private void BtnSubmitClick(object sender, RoutedEventArgs e)
        {
            LoginAsync();
        }

        /// <summary>
        /// Checks the log-in details are in the correct format.
        /// </summary>
        /// <returns>true if in the correct format.</returns>
        private bool CheckLoginDetails()
        {
            // Checks run in this order and stop at the first empty field, so only one message
            // appears per click.
            if (string.IsNullOrEmpty(tbDomain.Text))
            {
                MessageBox.Show("Please enter a domain");
                return false;
            }
            if (string.IsNullOrEmpty(tbPassword.Password))
            {
                MessageBox.Show("Please enter a password");
                return false;
            }
            if (string.IsNullOrEmpty(tbUserID.Text))
            {
                MessageBox.Show("Please enter a user ID");
                return false;
            }
            // The CCMM password is required only while its box is enabled; CbDefaultCCMMChecked
            // disables the box when the default password is chosen.
            if (string.IsNullOrEmpty(tbPasswordCCMM.Password) && tbPasswordCCMM.IsEnabled == true)
            {
                MessageBox.Show("Please enter a CCMM password");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the server details are in the correct format.
        /// </summary>
        /// <returns>true if in the correct format.</returns>
        private bool CheckServerDetails()
        {
            if (string.IsNullOrEmpty(tbPort.Text))
            {
                MessageBox.Show("Please enter a port");
                return false;
            }
            if (string.IsNullOrEmpty(tbServerName.Text))
            {
                MessageBox.Show("Please enter a server name or IP");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asynchronous version of the Log in function.
        /// </summary>
        public void LoginAsync()
        {
            LoginDetails d = new LoginDetails();
            if (!CheckServerDetails())
            {
                return;
            }

            // When the current-user box is checked, only the server fields are validated, although
            // user, password and domain are still copied into d.
            if (!cbCurrUser.IsChecked.Value)
            {
                if (!CheckLoginDetails())
                {
                    return;
                }
            }
            d.server = tbServerName.Text;
            d.port = tbPort.Text;
            d.useCurrentUser = cbCurrUser.IsChecked.Value;
            d.user = tbUserID.Text;
            d.password = tbPassword.Password;
            d.domain = tbDomain.Text;

            // If the box is disabled, the default CCMM password is left null here: LogIn sets it to
            // the ID of the agent this login chooses.
            if (tbPasswordCCMM.IsEnabled == true)
            {
                Globals.CCMMpassword = tbPasswordCCMM.Password;
            }
            else
            {
                Globals.CCMMpassword = null;
            }

            // A new worker is made for each login. DoWork runs LogIn off the UI thread, and
            // RunWorkerCompleted calls OnLogIn when it finishes.
            BackgroundWorker w = new BackgroundWorker();
            w.DoWork += new DoWorkEventHandler(LogIn);
            w.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnLogIn);
            w.RunWorkerAsync(d);

            if (LoggingInEventHandler != null)
            {
                LoggingInEventHandler();
            }

            // The form is hidden as soon as the worker starts, before any result is known.
            Visibility = Visibility.Hidden;
            log.Info($"Logging in to CCT with {d}");
        }

        private AgentLoginRequest reconnection;

        /// <summary>
        /// Returns null if building the request throws. Here agentUsername receives the agent ID,
        /// not the CCT user name.
        /// </summary>
        private AgentLoginRequest CreateMMLoginObject(string agentUsername, string agentPass, BaseRequest.JSclientType type)
        {
            try
            {
                var req = new AgentLoginRequest();
                req.apiVersion = BaseRequest.JSapiVersion.v1_0;
                req.body.agentId = agentUsername;
                req.body.password = agentPass;
                req.body.clientType = type;
                return req;
            }
            catch (Exception e)
            {
                log.Error("Exception occured creating AgentLoginRequest", e);
                return null;
            }
        }

        private void CbCurrUserChecked(object sender, RoutedEventArgs e)
        {
            // These fields are ignored for validation while the current-user box is checked, and
            // LoginAsync skips CheckLoginDetails in that case.
            tbUserID.IsEnabled = false;
            tbDomain.IsEnabled = false;
            tbPassword.IsEnabled = false;
        }

        private void CbCurrUserUnchecked(object sender, RoutedEventArgs e)
        {
            tbUserID.IsEnabled = true;
            tbDomain.IsEnabled = true;
            tbPassword.IsEnabled = true;
        }

        private void CbDefaultCCMMChecked(object sender, RoutedEventArgs e)
        {
            tbPasswordCCMM.IsEnabled = false;
            // Emptying the box goes with disabling it; because the box is disabled, LoginAsync
            // sets CCMMpassword to null, so LogIn uses the agent ID instead.
            tbPasswordCCMM.Password = "";
        }

        private void CbDefaultCCMMUnchecked(object sender, RoutedEventArgs e)
        {
            tbPasswordCCMM.IsEnabled = true;
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            // Pressing Enter takes the same path as clicking the submit button, including
            // validation and the background login.
            if (e.Key == Key.Return)
            {
                BtnSubmitClick(sender, new RoutedEventArgs());
            }
        }
    }
}

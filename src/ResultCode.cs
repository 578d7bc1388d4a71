namespace CustomDesktop {
    /// <summary>
    /// A mutable class passed by reference. LogIn assigns the same instance to its result several
    /// times.
    /// </summary>
    public class ResultCode {
        /// <summary>
        /// Values are numbered from zero in declaration order, so GENERAL_ERROR equals the default
        /// value. Inserting an entry shifts the numbers of all later ones.
        /// </summary>
        public enum ResultCodeType { 
            /// <summary>
            /// A general error occured.
            /// </summary>
            GENERAL_ERROR,
            /// <summary>
            /// No registered agent could be found.
            /// </summary>
            CCT_NO_AGENT_FOUND,
            /// <summary>
            /// The agent is logged in on another telephone.
            /// </summary>
            CCT_AGENT_ALREADY_LOGGED_IN,
            /// <summary>
            /// Multiple agents using the same credentials.
            /// </summary>
            CCT_MULTIPLE_AGENTS_REGISTERED,
            /// <summary>
            /// CCT could not be reached.
            /// </summary>
            CCT_NOT_REACHABLE,
            /// <summary>
            /// CCM Gateway rejected the username, password and domain.
            /// </summary>
            CCT_CREDENTIALS_ERROR,
            /// <summary>
            /// Unhandled exception occured.
            /// </summary>
            CCT_EXCEPTION,
            /// <summary>
            /// Logged in to CCT.
            /// </summary>
            CCT_SUCCESS,
            /// <summary>
            /// Logged in to CCT-Gateway.
            /// </summary>
            SMF_SUCCESS,
            SMF_EXCEPTION,
            SMF_FAILURE,
            /// <summary>
            /// Web error occured when attempted to log in CMF, see message.
            /// </summary>
            SMF_WEB_ERROR,
            /// <summary>
            /// Agent is already logged in.
            /// </summary>
            SMF_AGENT_ALREADY_LOGGED_IN,
            /// <summary>
            /// Could not reach the CCMGW SMF.
            /// </summary>
            SMF_NOT_REACHABLE,
            /// <summary>
            /// Returned by SMF, the conversation id is not right.
            /// </summary>
            SMF_INVALID_CONVERSATION_ID,
            /// <summary>
            /// Multimedia
            /// </summary>
            MM_SUCCESS,
            MM_FAILURE,
            /// <summary>
            /// Set by LogIn when the socket did not open within 10 seconds.
            /// </summary>
            MM_COULD_NOT_OPEN_WEBSOCKET,
            /// <summary>
            /// Set by LogIn when the socket opened but no successful login notification arrived in
            /// time.
            /// </summary>
            MM_LOGIN_ERROR
        }
        /// <summary>
        /// Empty unless set; LogIn puts the exception text here.
        /// </summary>
        public string Message { get; set; }
        public ResultCodeType ResultType;
        /// <summary>
        /// Creates a ResultCode with message empty and type GENERAL_ERROR.
        /// </summary>
        public ResultCode()
        {
            Message = string.Empty;
            // Starts as a failure, so a result that is never updated reports an error.
            ResultType = ResultCodeType.GENERAL_ERROR;
        }
    }
}

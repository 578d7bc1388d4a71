/*
 * Holds process-wide settings and log labels as static members, so any code can read or overwrite
 * them without an instance. Most string settings start empty, while fields with no initializer
 * start as null or false until something assigns them.
 */
using Nortel.CCT;
using System;

namespace CustomDesktop
{
    public class Globals
    {
        public static string SMFServer = string.Empty;

        public static int ThreadSleepTime = 1000;

        public static string DefaultCCTServer = string.Empty;
        public static string DefaultCCTUser = string.Empty;
        public static string DefaultCCTDomain = string.Empty;

        // Activity Log Messages ConstStrings
        public const string SESSION_CONFERENCED = "<Session Conferenced>";
        public const string SESSION_TRANSFERED = "<Session Transfered>";
        public const string CONSULT_CANCELLED = "<Consult Cancelled>";
        public const string CONSULT_STARTED = "<Consult Started>";
        /// <summary>
        /// Unlike the bracketed markers around it, this is plain sentence text.
        /// </summary>
        public const string CONSULT_STARTED_MESSAGE = "Consult Initiated by Agent";
        public const string CONF_CANCELLED = "<Conference Cancelled>";
        public const string OBSERVE_CANCELLED = "<Observe Cancelled>";
        public const string BARGEIN_CANCELLED = "<Bargein Cancelled>";
        public const string CONSULT_AGENT2 = "<Consult Agent2>";
        public const string CONSULT_ACCEPTED = "<Consult Accepted>";

        // Multi Media
        public static string DefaultMMServer = string.Empty;
        public static string DownloadAttachmentsLocation = string.Empty;

        // RGN
        public static System.Uri DefaultWSURL;
        /// <summary>
        /// These flags default to false, so high availability, secure mode and auto-reconnect are
        /// off unless set.
        /// </summary>
        public static bool HAEnabled;
        public static bool IsSecure;
        public static string DefaultCampusAlternateServer;
        public static string DefaultGeographicAlternateServer;
        public static bool DefaultAutoReconnect;
        public static System.Uri RGNWebSocket;
        public static string AgentUtilityWSSoapURL;
        public static string AgentContactWSSoapURL;
        public static string AgentEmailWSSoapURL;
        public static string CCMMpassword;

        /// <summary>
        /// Starts false, so blind transfer is off unless something enables it.
        /// </summary>
        public static bool AllowBlindTransfer = false;

        // RGN Bootstrap settings:
        public static string RGNMMServer = string.Empty;

        //RGN Session agent.
        public static long agentID = 0;

        // RGN Server Mode
        public static UserType usertype;

        // RGN Login name
        public static string agentFirstName = string.Empty;
        public static string agentLastName = string.Empty;

        /// <summary>
        /// Stays 0 until assigned.
        /// </summary>
        public static float VersionNumber = 0;
    }
}

/*
 * Turns each parsed multimedia notification into one static event, chosen by the notification's
 * runtime type, and wraps it in a NotificationEvent along with the caller's sender. It also passes
 * the reconnect flag straight to Reconnect. The only shared state is the set of subscribers on the
 * static events, which stays in place until each subscriber removes itself. Subscribers must
 * attach before Raise runs. A notification whose event has no subscriber is dropped without a log
 * entry, while one of an unlisted type is logged as an error and dropped.
 */
using log4net;
using System;
using System.Reflection;

namespace EncoderDecoder
{
    /// <summary>
    /// One static event per notification the multimedia server sends, raised by Wsock on the
    /// socket's own thread, and Reconnect, raised when the socket has gone.
    /// </summary>
    public static class WsockEvent
    {
        /// <summary>
        /// Logger named after WsockEvent; Raise writes to it only when a notification matches none
        /// of the listed types.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Handlers get the firstPassThrough value that RaiseReconnect was given, unchanged.
        /// </summary>
        public delegate void ReconnectHandler(bool firstPassThrough);
        public static event ReconnectHandler Reconnect;

        public static event EventHandler<NotificationEvent> AgentLoginNotification;
        public static event EventHandler<NotificationEvent> ErrorNotification;
        public static event EventHandler<NotificationEvent> NewMessageNotification;
        public static event EventHandler<NotificationEvent> NewWhisperMessageNotification;
        public static event EventHandler<NotificationEvent> NewWelcomeMessageNotification;
        public static event EventHandler<NotificationEvent> NewComfortMessageNotification;
        public static event EventHandler<NotificationEvent> NewPagePushNotification;
        public static event EventHandler<NotificationEvent> AgentJoinRoomNotification;
        public static event EventHandler<NotificationEvent> CustomerDisconnectNotification;
        public static event EventHandler<NotificationEvent> CustomerConnectionStatusNotification;
        public static event EventHandler<NotificationEvent> AgentQuitChatNotification;
        public static event EventHandler<NotificationEvent> AgentExitRoomNotification;
        public static event EventHandler<NotificationEvent> AgentChangeConferenceOwnerNotification;
        public static event EventHandler<NotificationEvent> IsTypingNotification;
        public static event EventHandler<NotificationEvent> AgentActiveNotification;
        public static event EventHandler<NotificationEvent> SupervisorBargeNotification;
        public static event EventHandler<NotificationEvent> ScreenPopsNotification;
        public static event EventHandler<NotificationEvent> GetDestinationsNotification;
        public static event EventHandler<NotificationEvent> ReadCustomerHistoryNotification;
        public static event EventHandler<NotificationEvent> AgentDataNotification;

        /// <summary>
        /// Raises the event of the notification's type. A new message goes to the whisper,
        /// welcome or comfort event when its messageType says so, else to NewMessageNotification.
        /// </summary>
        internal static void Raise(object sender, Notifications.IBaseNotification notification)
        {
            EventHandler<NotificationEvent> handler;
            // Cases are tested top to bottom and the first type that matches wins, so a
            // notification matching two cases only ever reaches the earlier event.
            switch (notification)
            {
                case Notifications.AgentLoginNotification n: handler = AgentLoginNotification; break;
                case Notifications.ErrorNotification n: handler = ErrorNotification; break;
                case Notifications.NewMessageNotification n:
                    // A null messageType is read as empty and goes to the default; upper-casing
                    // makes the match ignore case, so "Whisper" becomes "WHISPER" and goes to
                    // NewWhisperMessageNotification.
                    switch ((n.body.messageType ?? string.Empty).ToUpper())
                    {
                        case "WHISPER": handler = NewWhisperMessageNotification; break;
                        case "WELCOMEMESSAGE": handler = NewWelcomeMessageNotification; break;
                        case "COMFORTMESSAGE": handler = NewComfortMessageNotification; break;
                        // Whisper, welcome and comfort messages go only to their own events and
                        // never also to NewMessageNotification, so a subscriber of
                        // NewMessageNotification alone does not see them.
                        default: handler = NewMessageNotification; break;
                    }
                    break;
                case Notifications.NewPagePushNotification n: handler = NewPagePushNotification; break;
                case Notifications.AgentJoinRoomNotification n: handler = AgentJoinRoomNotification; break;
                case Notifications.CustomerDisconnectNotification n: handler = CustomerDisconnectNotification; break;
                case Notifications.CustomerConnectionStatusNotification n: handler = CustomerConnectionStatusNotification; break;
                case Notifications.AgentQuitChatNotification n: handler = AgentQuitChatNotification; break;
                case Notifications.AgentExitRoomNotification n: handler = AgentExitRoomNotification; break;
                case Notifications.AgentChangeConferenceOwnerNotification n: handler = AgentChangeConferenceOwnerNotification; break;
                case Notifications.IsTypingNotification n: handler = IsTypingNotification; break;
                case Notifications.AgentActiveNotification n: handler = AgentActiveNotification; break;
                case Notifications.SupervisorBargeNotification n: handler = SupervisorBargeNotification; break;
                case Notifications.ScreenPopsNotification n: handler = ScreenPopsNotification; break;
                case Notifications.GetDestinationsNotification n: handler = GetDestinationsNotification; break;
                case Notifications.ReadCustomerHistoryNotification n: handler = ReadCustomerHistoryNotification; break;
                case Notifications.AgentDataNotification n: handler = AgentDataNotification; break;
                // Returns before the invoke below, so nothing is raised for an unmatched
                // notification.
                default:
                    log.Error("No event for notification " + notification);
                    return;
            }
            // The event's invocation list was read once into handler, so the null check and the
            // call use the same list; one NotificationEvent is built per call, and every
            // subscriber gets that same object.
            handler?.Invoke(sender, new NotificationEvent { Notification = notification });
        }

        internal static void RaiseReconnect(bool firstPassThrough)
        {
            // With no subscriber, Reconnect is null and the call does nothing.
            Reconnect?.Invoke(firstPassThrough);
        }
    }
}

using EncoderDecoder.Notifications;
using System;

namespace EncoderDecoder
{
    /// <summary>
    /// Carries one received notification to the WsockEvent handlers, which cast it to its type.
    /// </summary>
    public class NotificationEvent : EventArgs
    {
        public IBaseNotification Notification { get; set; }
    }
}

using System;

namespace CustomDesktop
{
    /// <summary>
    /// Raised by UcChatWindow.SetType when a chat window changes its type.
    /// </summary>
    public class ChatWindowTypeChangeEventArgs : EventArgs
    {
        public UcChatWindow ChatWindow { get; set; }
        public UcChatWindow.WindowType CurrentType { get; set; }
        public UcChatWindow.WindowType PreviousType { get; set; }
    }
}

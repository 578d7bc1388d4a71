using System.Collections.Generic;
using System.Windows.Controls;


namespace CustomDesktop
{
    /// <summary>
    /// Per-chat UI extras held in WPF tab items.
    /// </summary>
    class ChatExtraData
    {
        public List<TabItem> webPages;
        public List<TabItem> screenPops;
        public TabControl agentNotes { get; set; }

        public ChatExtraData()
        {
            webPages = new List<TabItem>();
            screenPops = new List<TabItem>();
        }
    }
}

using System.Collections.Generic;

namespace CustomDesktop
{
    /// <summary>
    /// An e-mail contact as read from the contact web service: its addresses, subject, text and
    /// the attachments it came with.
    /// </summary>
    public class Email
    {
        public string mailFrom { get; set; }
        public string mailTo { get; set; }
        public string mailCC { get; set; }
        public string mailBCC { get; set; }
        public string subject { get; set; }
        public string text { get; set; }

        /// <summary>
        /// Never null; empty when the mail came without attachments.
        /// </summary>
        public List<EmailAttachment> emailAttachments { get; set; }

        public Email()
        {
            emailAttachments = new List<EmailAttachment>();
        }
    }
}

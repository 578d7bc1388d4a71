namespace CustomDesktop
{
    /// <summary>
    /// An attachment of a received e-mail. Properties, not fields, because the attachments combo
    /// binds to displayFileName.
    /// </summary>
    public class EmailAttachment
    {
        /// <summary>
        /// The file name the mail gives the attachment; the download is saved under it.
        /// </summary>
        public string displayFileName { get; set; }

        /// <summary>
        /// The server's name for the attachment, relative to the contact web service URL.
        /// </summary>
        public string internalFilename { get; set; }

        /// <summary>
        /// internalFilename resolved against the contact web service URL: where it is downloaded.
        /// </summary>
        public string attachmentURL { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using log4net;
using CustomDesktop.CCMMAgentContactWS;
using CustomDesktop.CCMMAgentEmailWS;
using CustomDesktop.CCMMAgentUtilityWS;

namespace CustomDesktop
{
    /// <summary>
    /// E-mail contacts through the multimedia server's three SOAP web services: logon and logoff,
    /// reading a mail, replying, forwarding, outgoing attachments and closing. Callers create a new
    /// instance for each call, so the session key from the logon and the outgoing attachments of
    /// each contact are kept for the whole process. A failed call is logged and the caller goes on;
    /// only Forward passes the failure on, so that its caller does not close the contact.
    /// </summary>
    public class EmailManager
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Who a reply goes to: the customer alone (Reply) or everyone on the mail (ReplyAll).
        /// </summary>
        public enum Recipients
        {
            CUSTOMER,
            ALL
        }

        /// <summary>
        /// Session key returned by AgentDesktopLogin, passed by every later call.
        /// </summary>
        private static string sessionKey;

        /// <summary>
        /// Outgoing attachments, per contact ID, until they are sent.
        /// </summary>
        private static readonly Dictionary<string, CCMMAgentEmailWS.ArrayOfAWAttachment> outgoingAttachments = new Dictionary<string, CCMMAgentEmailWS.ArrayOfAWAttachment>();

        public void EmailLogon(string agentId, string password)
        {
            AgentUtilityWSSoapClient client = null;
            try
            {
                client = new AgentUtilityWSSoapClient(CreateBinding(Globals.AgentUtilityWSSoapURL), new EndpointAddress(Globals.AgentUtilityWSSoapURL));
                sessionKey = client.AgentDesktopLogin(agentId, password);
                client.Close();
                log.Info("E-mail logon done for agent " + agentId);
            }
            catch (Exception ex)
            {
                if (client != null)
                    client.Abort();
                log.Error("E-mail logon failed for agent " + agentId, ex);
            }
        }

        public void EmailLogout(string agentId)
        {
            AgentUtilityWSSoapClient client = null;
            try
            {
                client = new AgentUtilityWSSoapClient(CreateBinding(Globals.AgentUtilityWSSoapURL), new EndpointAddress(Globals.AgentUtilityWSSoapURL));
                client.AgentDesktopLogoff(agentId);
                client.Close();
                log.Info("E-mail logoff done for agent " + agentId);
            }
            catch (Exception ex)
            {
                if (client != null)
                    client.Abort();
                log.Error("E-mail logoff failed for agent " + agentId, ex);
            }
        }

        /// <summary>
        /// Reads an e-mail contact. Returns null when the server has no such contact or the call
        /// fails.
        /// </summary>
        public Email ReadContact(string contactId)
        {
            AgentContactWSSoapClient client = null;
            try
            {
                client = new AgentContactWSSoapClient(CreateBinding(Globals.AgentContactWSSoapURL), new EndpointAddress(Globals.AgentContactWSSoapURL));
                AWContact contact = client.ReadContact(contactId, sessionKey);
                client.Close();
                if (contact == null)
                {
                    log.Warn("No e-mail contact " + contactId);
                    return null;
                }

                Email mail = new Email();
                mail.mailFrom = contact.mailFrom;
                mail.mailTo = contact.mailTo;
                mail.mailCC = contact.mailCC;
                mail.mailBCC = contact.mailBCC;
                mail.subject = contact.subject;
                mail.text = contact.text;
                if (contact.attachments != null)
                {
                    Uri serviceUri = new Uri(Globals.AgentContactWSSoapURL);
                    foreach (CCMMAgentContactWS.AWAttachment received in contact.attachments)
                    {
                        EmailAttachment attachment = new EmailAttachment();
                        attachment.displayFileName = received.displayFileName;
                        attachment.internalFilename = received.internalFilename;
                        attachment.attachmentURL = new Uri(serviceUri, received.internalFilename).AbsoluteUri;
                        mail.emailAttachments.Add(attachment);
                    }
                }
                return mail;
            }
            catch (Exception ex)
            {
                if (client != null)
                    client.Abort();
                log.Error("Could not read e-mail contact " + contactId, ex);
                return null;
            }
        }

        /// <summary>
        /// Replies to the customer or to all, with the contact's outgoing attachments if it has any.
        /// </summary>
        public void SendReply(Recipients recipients, string contactId, string subject, string body)
        {
            AgentEmailWSSoapClient client = null;
            try
            {
                client = new AgentEmailWSSoapClient(CreateBinding(Globals.AgentEmailWSSoapURL), new EndpointAddress(Globals.AgentEmailWSSoapURL));
                CCMMAgentEmailWS.ArrayOfAWAttachment attachments = GetOutgoingAttachments(contactId);
                if (recipients == Recipients.ALL)
                {
                    if (attachments != null)
                        client.ReplyAllWithAttachments(contactId, subject, body, sessionKey, attachments);
                    else
                        client.ReplyAll(contactId, subject, body, sessionKey);
                }
                else
                {
                    if (attachments != null)
                        client.ReplyWithAttachments(contactId, subject, body, sessionKey, attachments);
                    else
                        client.Reply(contactId, subject, body, sessionKey);
                }
                client.Close();
                ForgetOutgoingAttachments(contactId);
                log.Info("Reply (" + recipients + ") sent for contact " + contactId);
            }
            catch (Exception ex)
            {
                if (client != null)
                    client.Abort();
                log.Error("Could not send the reply (" + recipients + ") for contact " + contactId, ex);
            }
        }

        /// <summary>
        /// Forwards the mail to the given addresses, with the contact's outgoing attachments if it
        /// has any. A failure is logged and thrown on.
        /// </summary>
        public void Forward(string contactId, string subject, string body, string to, string cc, string bcc)
        {
            AgentEmailWSSoapClient client = null;
            try
            {
                client = new AgentEmailWSSoapClient(CreateBinding(Globals.AgentEmailWSSoapURL), new EndpointAddress(Globals.AgentEmailWSSoapURL));
                CCMMAgentEmailWS.ArrayOfAWAttachment attachments = GetOutgoingAttachments(contactId);
                if (attachments != null)
                    client.ForwardWithAttachments(contactId, subject, body, to, cc, bcc, sessionKey, attachments);
                else
                    client.Forward(contactId, subject, body, to, cc, bcc, sessionKey);
                client.Close();
                ForgetOutgoingAttachments(contactId);
                log.Info("Forward sent for contact " + contactId);
            }
            catch (Exception ex)
            {
                if (client != null)
                    client.Abort();
                log.Error("Could not forward contact " + contactId, ex);
                throw;
            }
        }

        /// <summary>
        /// Adds the file chosen in the dialog to the contact's outgoing attachments and returns
        /// them all.
        /// </summary>
        public CCMMAgentEmailWS.ArrayOfAWAttachment AddToAttachmentsList(Microsoft.Win32.OpenFileDialog openFileDialog, string contactId)
        {
            return AddFileToAttachmentsList(openFileDialog.FileName, contactId);
        }

        /// <summary>
        /// Reads the file into a new outgoing attachment of the contact and returns them all. A file
        /// that cannot be read is logged and left out.
        /// </summary>
        internal CCMMAgentEmailWS.ArrayOfAWAttachment AddFileToAttachmentsList(string fileName, string contactId)
        {
            lock (outgoingAttachments)
            {
                CCMMAgentEmailWS.ArrayOfAWAttachment list;
                if (!outgoingAttachments.TryGetValue(contactId, out list))
                {
                    list = new CCMMAgentEmailWS.ArrayOfAWAttachment();
                    outgoingAttachments[contactId] = list;
                }
                try
                {
                    CCMMAgentEmailWS.AWAttachment attachment = new CCMMAgentEmailWS.AWAttachment();
                    attachment.displayFileName = Path.GetFileName(fileName);
                    attachment.data = File.ReadAllBytes(fileName);
                    list.Add(attachment);
                    log.Info("Attachment " + attachment.displayFileName + " added to contact " + contactId);
                }
                catch (Exception ex)
                {
                    log.Error("Could not attach " + fileName + " to contact " + contactId, ex);
                }
                return list;
            }
        }

        /// <summary>
        /// Takes the attachment out of the contact's outgoing attachments and returns the rest.
        /// </summary>
        public CCMMAgentEmailWS.ArrayOfAWAttachment RemoveFromAttachmentsList(CCMMAgentEmailWS.AWAttachment attachment, string contactId)
        {
            lock (outgoingAttachments)
            {
                CCMMAgentEmailWS.ArrayOfAWAttachment list;
                if (!outgoingAttachments.TryGetValue(contactId, out list))
                {
                    return new CCMMAgentEmailWS.ArrayOfAWAttachment();
                }
                list.Remove(attachment);
                return list;
            }
        }

        public void CloseContact(string contactId, string closureText, long closedReasonCode, bool specified)
        {
            AgentContactWSSoapClient client = null;
            try
            {
                client = new AgentContactWSSoapClient(CreateBinding(Globals.AgentContactWSSoapURL), new EndpointAddress(Globals.AgentContactWSSoapURL));
                client.CloseContact(contactId, closureText, closedReasonCode, specified, sessionKey);
                client.Close();
                log.Info("E-mail contact " + contactId + " closed");
            }
            catch (Exception ex)
            {
                if (client != null)
                    client.Abort();
                log.Error("Could not close e-mail contact " + contactId, ex);
            }
        }

        /// <summary>
        /// The contact's outgoing attachments, or null when it has none.
        /// </summary>
        private static CCMMAgentEmailWS.ArrayOfAWAttachment GetOutgoingAttachments(string contactId)
        {
            lock (outgoingAttachments)
            {
                CCMMAgentEmailWS.ArrayOfAWAttachment list;
                if (outgoingAttachments.TryGetValue(contactId, out list) && list.Count > 0)
                {
                    return list;
                }
                return null;
            }
        }

        /// <summary>
        /// Drops the contact's outgoing attachments once they have been sent.
        /// </summary>
        private static void ForgetOutgoingAttachments(string contactId)
        {
            lock (outgoingAttachments)
            {
                outgoingAttachments.Remove(contactId);
            }
        }

        /// <summary>
        /// Plain HTTP, or HTTPS when the service URL says so (ReadConfig builds it from IsSecure).
        /// Mails can be longer than the default 64 KB message limit.
        /// </summary>
        private static BasicHttpBinding CreateBinding(string url)
        {
            BasicHttpBinding binding = new BasicHttpBinding(url.StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            return binding;
        }
    }
}

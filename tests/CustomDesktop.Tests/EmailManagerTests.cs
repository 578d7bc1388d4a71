/*
 * Runs EmailManager against a local SOAP server started on a free loopback port for each test. The
 * Globals service URLs point at that port, in the form ReadConfig would build them. xUnit creates
 * a new instance for every test. Each test therefore gets a fresh server holding one agent and one
 * email with an attachment, plus a fresh EmailManager; Dispose stops the server. The server
 * records the mails sent and the closings made, and the tests assert on those records. A static
 * MemoryAppender collects EmailManager's log output, so the tests can check that failures are
 * logged rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using MultimediaServer;
using Xunit;

namespace CustomDesktop.Tests
{
    /// <summary>
    /// EmailManager against the SOAP stand-in, at the URLs ReadConfig would build for it.
    /// </summary>
    public class EmailManagerTests : IDisposable
    {
        private const string Agent = "1001";
        private const string Password = "secret";
        private const long MailId = 501;
        private static readonly byte[] Invoice = { 1, 2, 3, 250 };
        /// <summary>
        /// The appender is shared by all tests in the class; a test that counts events clears it
        /// first.
        /// </summary>
        private static readonly MemoryAppender logged = new MemoryAppender();

        static EmailManagerTests()
        {
            // Configuring the repository of EmailManager's assembly routes that assembly's log
            // events into the memory appender; the static constructor does this once per test run.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(EmailManager).Assembly), logged);
        }

        private readonly SoapServer server;
        private readonly EmailManager em = new EmailManager();

        public EmailManagerTests()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped so that the SOAP
            // server can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            server = new SoapServer(port);
            server.AddAgent(Agent, Password);
            // The arguments are from, to, cc, bcc, subject and text, in the order the first test
            // compares them.
            server.AddEmail(MailId, "cust@example.com", "support@example.com", "boss@example.com", "audit@example.com", "Order 7", "Where is my order?");
            server.AddAttachment(MailId, "invoice.pdf", Invoice);
            server.Start();

            // All three services share the same root on the local server.
            string root = "http://127.0.0.1:" + port + "/ccmmagentwebservices/";
            Globals.AgentUtilityWSSoapURL = root + "AgentUtilityWS.asmx";
            Globals.AgentEmailWSSoapURL = root + "AgentEmailWS.asmx";
            Globals.AgentContactWSSoapURL = root + "AgentContactWS.asmx";
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public async Task LogonThenReadGivesTheMailAndItsAttachmentDownloads()
        {
            em.EmailLogon(Agent, Password);
            Email mail = em.ReadContact(MailId.ToString());

            Assert.Equal(new[] { "cust@example.com", "support@example.com", "boss@example.com", "audit@example.com", "Order 7", "Where is my order?" },
                new[] { mail.mailFrom, mail.mailTo, mail.mailCC, mail.mailBCC, mail.subject, mail.text });
            // The mail carries exactly the one attachment that was added.
            EmailAttachment attachment = Assert.Single(mail.emailAttachments);
            Assert.Equal("invoice.pdf", attachment.displayFileName);
            using (HttpClient http = new HttpClient())
            {
                // The attachment URL must serve the same bytes that were stored on the server.
                Assert.Equal(Invoice, await http.GetByteArrayAsync(attachment.attachmentURL));
            }
        }

        /// <summary>
        /// A reply to the customer carries no CC or BCC; a reply to all copies the original CC and
        /// BCC. In both cases, From is the mail's original To and To is its original sender.
        /// </summary>
        [Theory]
        [InlineData(EmailManager.Recipients.CUSTOMER, "Reply", null, null)]
        [InlineData(EmailManager.Recipients.ALL, "ReplyAll", "boss@example.com", "audit@example.com")]
        public void ReplyReachesTheRightRecipients(EmailManager.Recipients recipients, string operation, string cc, string bcc)
        {
            em.EmailLogon(Agent, Password);
            em.SendReply(recipients, MailId.ToString(), "RE: Order 7", "On its way");

            SoapServer.SentMail sent = Assert.Single(server.SentMails);
            Assert.Equal(new object[] { operation, MailId, Agent, "support@example.com", "cust@example.com", cc, bcc, "RE: Order 7", "On its way" },
                new object[] { sent.Operation, sent.ContactId, sent.AgentId, sent.From, sent.To, sent.Cc, sent.Bcc, sent.Subject, sent.Body });
            // Nothing was attached, so the reply goes out without attachments.
            Assert.Empty(sent.Attachments);
        }

        [Fact]
        public void ForwardGoesToTheGivenToCcAndBcc()
        {
            em.EmailLogon(Agent, Password);
            // The arguments after the contact ID are subject, body, to, cc and bcc.
            em.Forward(MailId.ToString(), "FW: Order 7", "See below", "sales@example.com", "team@example.com", "log@example.com");

            SoapServer.SentMail sent = Assert.Single(server.SentMails);
            Assert.Equal(new[] { "Forward", "sales@example.com", "team@example.com", "log@example.com", "FW: Order 7", "See below" },
                new[] { sent.Operation, sent.To, sent.Cc, sent.Bcc, sent.Subject, sent.Body });
        }

        [Fact]
        public void AttachedFilesGoWithTheNextMailOnlyAndRemovedOnesNot()
        {
            // A unique temporary folder holds the files; it is removed recursively in the finally
            // block.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllBytes(Path.Combine(dir, "keep.txt"), new byte[] { 7, 8 });
                File.WriteAllBytes(Path.Combine(dir, "drop.txt"), new byte[] { 9 });
                string id = MailId.ToString();
                em.EmailLogon(Agent, Password);
                em.AddFileToAttachmentsList(Path.Combine(dir, "keep.txt"), id);
                // This file is never written, and the returned list shows it is not added.
                em.AddFileToAttachmentsList(Path.Combine(dir, "missing.txt"), id);
                CCMMAgentEmailWS.ArrayOfAWAttachment list = em.AddFileToAttachmentsList(Path.Combine(dir, "drop.txt"), id);
                Assert.Equal(new[] { "keep.txt", "drop.txt" }, list.Select(a => a.displayFileName));
                // list[1] is drop.txt; the call returns the list as it stands after the removal.
                list = em.RemoveFromAttachmentsList(list[1], id);
                Assert.Equal("keep.txt", Assert.Single(list).displayFileName);

                em.Forward(id, "FW", "with file", "a@example.com", null, null);
                // The reply carries no attachment, so the list is emptied by the forward that used
                // it.
                em.SendReply(EmailManager.Recipients.CUSTOMER, id, "RE", "no file");

                SoapServer.SentMail[] sent = server.SentMails.ToArray();
                SoapServer.Attachment file = Assert.Single(sent[0].Attachments);
                Assert.Equal("keep.txt", file.FileName);
                Assert.Equal(new byte[] { 7, 8 }, file.Content);
                Assert.Empty(sent[1].Attachments);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CloseReachesTheServerAndAnUnknownContactReadsAsNull()
        {
            em.EmailLogon(Agent, Password);
            // Reason code 0 is passed with the "specified" flag false, and both reach the server
            // unchanged.
            em.CloseContact(MailId.ToString(), "Closed comment", 0, false);

            SoapServer.Closing closing = Assert.Single(server.Closings);
            Assert.Equal(new object[] { MailId, Agent, "Closed comment", 0L, false },
                new object[] { closing.ContactId, closing.AgentId, closing.ClosureText, closing.ReasonCode, closing.ReasonCodeSpecified });
            // Reading a contact the server does not hold gives null rather than an exception.
            Assert.Null(em.ReadContact("999"));
        }

        /// <summary>
        /// The three cases cover no logon, a logon with a wrong password, and a valid logon
        /// followed by logout; none leaves a valid session.
        /// </summary>
        [Theory]
        [InlineData(null, false)]
        [InlineData("wrong", false)]
        [InlineData(Password, true)]
        public void CallsWithoutAValidLogonAreLoggedNotThrown(string password, bool logonThenLogout)
        {
            if (password != null)
                em.EmailLogon(Agent, password);
            if (logonThenLogout)
                em.EmailLogout(Agent);
            // The log is cleared after the logon and logout, so only the four calls below are
            // counted.
            logged.Clear();

            Assert.Null(em.ReadContact(MailId.ToString()));
            em.SendReply(EmailManager.Recipients.ALL, MailId.ToString(), "RE", "text");
            em.CloseContact(MailId.ToString(), "Closed comment", 0, false);
            // Forward alone passes the failure on, so that its caller does not close the contact.
            Assert.ThrowsAny<Exception>(() => em.Forward(MailId.ToString(), "FW", "text", "a@example.com", null, null));

            // None of the failed calls may reach the server's records.
            Assert.Empty(server.SentMails);
            Assert.Empty(server.Closings);
            // The four calls together must leave exactly four error events on EmailManager's
            // logger.
            Assert.Equal(4, logged.GetEvents().Count(e => e.Level == Level.Error && e.LoggerName == typeof(EmailManager).FullName));
        }
    }
}

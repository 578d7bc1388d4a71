// Stand-in for the multimedia server's three SOAP web services (AgentUtilityWS, AgentContactWS,
// AgentEmailWS under /ccmmagentwebservices/) that the desktop's EmailManager calls: e-mail logon
// and logoff, reading an e-mail contact, reply, reply to all, forward (each with or without
// attachments) and closing. It reads and writes raw SOAP 1.1 XML over System.Net.HttpListener
// on 127.0.0.1 at the port its caller gives, holds agents, passwords, session keys and e-mail
// contacts in memory, serves the contacts' attachments for download, and keeps the mails and
// closings it received for its caller to read. It does not share the desktop's classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace MultimediaServer
{
    public class SoapServer : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Svc = "http://nortel.com/CCMMAgentWebservices/";
        private static readonly XNamespace Types = "http://datatypes.agentwebservices.ccmm.applications.nortel.com";
        private const string Root = "/ccmmagentwebservices/";
        private const string AttachmentsPath = "attachments/";

        /// <summary>
        /// A file attached to a mail, received or sent.
        /// </summary>
        public class Attachment
        {
            public string FileName { get; private set; }
            public byte[] Content { get; private set; }

            public Attachment(string fileName, byte[] content)
            {
                FileName = fileName;
                Content = content;
            }
        }

        /// <summary>
        /// A mail the desktop sent: Operation is Reply, ReplyAll or Forward (the *WithAttachments
        /// forms record the same name with Attachments filled). From, To, Cc and Bcc are the
        /// addresses it went to: a reply goes from the contact's To address to its sender, a reply
        /// to all also to its Cc and Bcc, a forward to the addresses the desktop gave.
        /// </summary>
        public class SentMail
        {
            public string Operation { get; internal set; }
            public long ContactId { get; internal set; }
            public string AgentId { get; internal set; }
            public string From { get; internal set; }
            public string To { get; internal set; }
            public string Cc { get; internal set; }
            public string Bcc { get; internal set; }
            public string Subject { get; internal set; }
            public string Body { get; internal set; }
            public IList<Attachment> Attachments { get; internal set; }
        }

        /// <summary>
        /// A CloseContact the desktop made.
        /// </summary>
        public class Closing
        {
            public long ContactId { get; internal set; }
            public string AgentId { get; internal set; }
            public string ClosureText { get; internal set; }
            public long ReasonCode { get; internal set; }
            public bool ReasonCodeSpecified { get; internal set; }
        }

        private class EmailContact
        {
            public long Id;
            public string From;
            public string To;
            public string Cc;
            public string Bcc;
            public string Subject;
            public string Text;
            public List<Attachment> Attachments = new List<Attachment>();
            public bool Closed;
        }

        /// <summary>
        /// A request the server refuses, answered with a SOAP fault.
        /// </summary>
        private class SoapFaultException : Exception
        {
            public SoapFaultException(string message) : base(message)
            {
            }
        }

        private readonly object sync = new object();
        private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private readonly Dictionary<long, EmailContact> contacts = new Dictionary<long, EmailContact>();
        private readonly List<SentMail> sentMails = new List<SentMail>();
        private readonly List<Closing> closings = new List<Closing>();
        private readonly HttpListener listener = new HttpListener();
        private Thread acceptThread;

        public SoapServer(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + Root);
        }

        public void Start()
        {
            listener.Start();
            acceptThread = new Thread(AcceptLoop);
            acceptThread.IsBackground = true;
            acceptThread.Start();
        }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
            if (acceptThread != null)
            {
                acceptThread.Join(2000);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// An agent that may log on with this password (the agent ID is the user name).
        /// </summary>
        public void AddAgent(string agentId, string password)
        {
            lock (sync)
            {
                passwords[agentId] = password;
            }
        }

        /// <summary>
        /// A new open e-mail contact. Null addresses are sent to the desktop as absent.
        /// </summary>
        public void AddEmail(long contactId, string from, string to, string cc, string bcc, string subject, string text)
        {
            lock (sync)
            {
                contacts[contactId] = new EmailContact { Id = contactId, From = from, To = to, Cc = cc, Bcc = bcc, Subject = subject, Text = text };
            }
        }

        /// <summary>
        /// An attachment of a contact added before, served for download.
        /// </summary>
        public void AddAttachment(long contactId, string fileName, byte[] content)
        {
            lock (sync)
            {
                contacts[contactId].Attachments.Add(new Attachment(fileName, content));
            }
        }

        /// <summary>
        /// The mails received so far, in order.
        /// </summary>
        public IList<SentMail> SentMails
        {
            get
            {
                lock (sync)
                {
                    return sentMails.ToList();
                }
            }
        }

        /// <summary>
        /// The closings received so far, in order.
        /// </summary>
        public IList<Closing> Closings
        {
            get
            {
                lock (sync)
                {
                    return closings.ToList();
                }
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop() ends the wait with an exception.
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                string relative = path.Length > Root.Length ? path.Substring(Root.Length) : string.Empty;
                if (context.Request.HttpMethod == "GET" && relative.StartsWith(AttachmentsPath, StringComparison.Ordinal))
                {
                    ServeAttachment(context, relative.Substring(AttachmentsPath.Length));
                }
                else if (context.Request.HttpMethod == "POST" && relative.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase))
                {
                    HandleSoap(context, relative.Substring(0, relative.Length - ".asmx".Length));
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
            }
            catch (Exception)
            {
                context.Response.StatusCode = 500;
            }
            finally
            {
                try
                {
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// GET attachments/{contactId}/{index}: the attachment's content.
        /// </summary>
        private void ServeAttachment(HttpListenerContext context, string name)
        {
            string[] parts = name.Split('/');
            long contactId;
            int index;
            Attachment attachment = null;
            if (parts.Length == 2 && long.TryParse(parts[0], out contactId) && int.TryParse(parts[1], out index))
            {
                lock (sync)
                {
                    EmailContact contact;
                    if (contacts.TryGetValue(contactId, out contact) && index >= 0 && index < contact.Attachments.Count)
                    {
                        attachment = contact.Attachments[index];
                    }
                }
            }
            if (attachment == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = attachment.Content.Length;
            context.Response.OutputStream.Write(attachment.Content, 0, attachment.Content.Length);
        }

        private void HandleSoap(HttpListenerContext context, string service)
        {
            XElement answer;
            try
            {
                XElement request;
                try
                {
                    XDocument envelope = XDocument.Load(context.Request.InputStream);
                    request = envelope.Root.Element(Soap + "Body").Elements().First();
                }
                catch (Exception)
                {
                    throw new SoapFaultException("The request is not a SOAP 1.1 envelope");
                }
                lock (sync)
                {
                    answer = Dispatch(service, request);
                }
                context.Response.StatusCode = 200;
            }
            catch (SoapFaultException ex)
            {
                answer = new XElement(Soap + "Fault",
                    new XElement("faultcode", "soap:Client"),
                    new XElement("faultstring", ex.Message));
                context.Response.StatusCode = 500;
            }

            XDocument reply = new XDocument(new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body", answer)));
            MemoryStream buffer = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                reply.Save(writer);
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = buffer.Length;
            buffer.Position = 0;
            buffer.CopyTo(context.Response.OutputStream);
        }

        private XElement Dispatch(string service, XElement request)
        {
            string operation = request.Name.LocalName;
            switch (service + "/" + operation)
            {
                case "AgentUtilityWS/AgentDesktopLogin":
                    return Result(operation, Login(Field(request, "username"), Field(request, "password")));
                case "AgentUtilityWS/AgentDesktopLogoff":
                    Logoff(Field(request, "username"));
                    return new XElement(Svc + (operation + "Response"));
                case "AgentContactWS/ReadContact":
                    return ReadContact(request);
                case "AgentContactWS/CloseContact":
                    return Result(operation, CloseContact(request));
                case "AgentEmailWS/Reply":
                case "AgentEmailWS/ReplyAll":
                case "AgentEmailWS/Forward":
                case "AgentEmailWS/ReplyWithAttachments":
                case "AgentEmailWS/ReplyAllWithAttachments":
                case "AgentEmailWS/ForwardWithAttachments":
                    return Result(operation, Send(operation, request));
                default:
                    throw new SoapFaultException("Unknown operation " + operation + " on " + service);
            }
        }

        private string Login(string agentId, string password)
        {
            string known;
            if (agentId == null || !passwords.TryGetValue(agentId, out known) || known != password)
            {
                throw new SoapFaultException("Login failed for " + agentId);
            }
            string key = Guid.NewGuid().ToString("N");
            sessions[key] = agentId;
            return key;
        }

        /// <summary>
        /// Ends every session of the agent.
        /// </summary>
        private void Logoff(string agentId)
        {
            if (agentId == null || !passwords.ContainsKey(agentId))
            {
                throw new SoapFaultException("Unknown agent " + agentId);
            }
            foreach (string key in sessions.Where(s => s.Value == agentId).Select(s => s.Key).ToList())
            {
                sessions.Remove(key);
            }
        }

        /// <summary>
        /// The agent of the request's session key; a missing or ended session is refused.
        /// </summary>
        private string RequireSession(XElement request)
        {
            string key = Field(request, "sessionKey");
            string agentId;
            if (key == null || !sessions.TryGetValue(key, out agentId))
            {
                throw new SoapFaultException("Invalid session key");
            }
            return agentId;
        }

        /// <summary>
        /// The contact, with its attachments as paths relative to the service URL; no result when
        /// there is no such contact.
        /// </summary>
        private XElement ReadContact(XElement request)
        {
            RequireSession(request);
            XElement response = new XElement(Svc + "ReadContactResponse");
            long id;
            EmailContact contact;
            if (!long.TryParse(Field(request, "id"), out id) || !contacts.TryGetValue(id, out contact))
            {
                return response;
            }
            // The element order is the order of the desktop's AWContact and AWAttachment members.
            XElement result = new XElement(Svc + "ReadContactResult",
                Optional("mailFrom", contact.From),
                Optional("mailTo", contact.To),
                Optional("mailCC", contact.Cc),
                Optional("mailBCC", contact.Bcc),
                Optional("subject", contact.Subject),
                Optional("text", contact.Text));
            if (contact.Attachments.Count > 0)
            {
                result.Add(new XElement(Types + "attachments",
                    contact.Attachments.Select((a, i) => new XElement(Types + "AWAttachment",
                        Optional("displayFileName", a.FileName),
                        new XElement(Types + "internalFilename", AttachmentsPath + contact.Id + "/" + i)))));
            }
            response.Add(result);
            return response;
        }

        private long CloseContact(XElement request)
        {
            string agentId = RequireSession(request);
            EmailContact contact = OpenContact(request);
            contact.Closed = true;
            closings.Add(new Closing
            {
                ContactId = contact.Id,
                AgentId = agentId,
                ClosureText = Field(request, "closureText"),
                ReasonCode = long.Parse(Field(request, "closedReasonCodeValue") ?? "0"),
                ReasonCodeSpecified = Field(request, "closedReasonCodeSpecified") == "true"
            });
            return contact.Id;
        }

        /// <summary>
        /// Records the reply or forward and returns its number, counted from 1.
        /// </summary>
        private long Send(string operation, XElement request)
        {
            string agentId = RequireSession(request);
            EmailContact contact = OpenContact(request);
            string kind = operation.Replace("WithAttachments", string.Empty);
            SentMail mail = new SentMail
            {
                Operation = kind,
                ContactId = contact.Id,
                AgentId = agentId,
                From = contact.To,
                Subject = Field(request, "subject"),
                Body = Field(request, "body"),
                Attachments = new List<Attachment>()
            };
            if (kind == "Forward")
            {
                mail.To = Field(request, "mailTo");
                mail.Cc = Field(request, "mailCC");
                mail.Bcc = Field(request, "mailBCC");
            }
            else
            {
                mail.To = contact.From;
                if (kind == "ReplyAll")
                {
                    mail.Cc = contact.Cc;
                    mail.Bcc = contact.Bcc;
                }
            }
            XElement attachments = request.Elements().FirstOrDefault(e => e.Name.LocalName == "attachments");
            if (attachments != null)
            {
                foreach (XElement item in attachments.Elements())
                {
                    string data = Field(item, "data");
                    mail.Attachments.Add(new Attachment(Field(item, "displayFileName"), data == null ? new byte[0] : Convert.FromBase64String(data)));
                }
            }
            sentMails.Add(mail);
            return sentMails.Count;
        }

        /// <summary>
        /// The open contact the request's id names; an unknown or closed contact is refused.
        /// </summary>
        private EmailContact OpenContact(XElement request)
        {
            string idText = Field(request, "id");
            long id;
            if (!long.TryParse(idText, out id))
            {
                throw new SoapFaultException("No contact " + idText);
            }
            EmailContact contact = FindContact(id);
            if (contact.Closed)
            {
                throw new SoapFaultException("Contact " + id + " is closed");
            }
            return contact;
        }

        private EmailContact FindContact(long id)
        {
            EmailContact contact;
            if (!contacts.TryGetValue(id, out contact))
            {
                throw new SoapFaultException("No contact " + id);
            }
            return contact;
        }

        /// <summary>
        /// The text of the named child, whatever its namespace; null when absent.
        /// </summary>
        private static string Field(XElement parent, string name)
        {
            XElement child = parent.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return child == null ? null : child.Value;
        }

        private static XElement Optional(string name, string value)
        {
            return value == null ? null : new XElement(Types + name, value);
        }

        private static XElement Result(string operation, object value)
        {
            return new XElement(Svc + (operation + "Response"), new XElement(Svc + (operation + "Result"), value));
        }
    }
}

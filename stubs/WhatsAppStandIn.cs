// Stand-in for the WhatsApp sender service that WhatsAppIntegration posts to
// (https://app.messageautosender.com): it checks the username and password of an account seeded by
// the test and records each message as it arrives, with its receivers and attachments, reading the
// form as RestSharp sends it (url-encoded, or multipart/form-data when files are attached).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;

namespace Stubs
{
    public static class WhatsAppStandIn
    {
        public class Message
        {
            public NameValueCollection fields = new NameValueCollection();
            public Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        }

        static readonly Dictionary<string, string> m_Users = new Dictionary<string, string>();

        public static readonly List<Message> Messages = new List<Message>();

        public static void Seed(string user_name, string password)
        {
            m_Users[user_name] = password;
            Messages.Clear();
        }

        public static StandInReply Handle(StandInRequest r)
        {
            var msg = Read(r);
            string password;
            if (msg.fields["username"] == null || !m_Users.TryGetValue(msg.fields["username"], out password) || password != msg.fields["password"])
                return StandInReply.Json(new { status = "error", message = "Invalid username or password" }, 401);
            if (string.IsNullOrWhiteSpace(msg.fields["receiverMobileNo"]) && string.IsNullOrWhiteSpace(msg.fields["recipientIds"]))
                return StandInReply.Json(new { status = "error", message = "No receiver" }, 400);
            Messages.Add(msg);
            return StandInReply.Json(new { status = "success", messageId = Messages.Count });
        }

        static Message Read(StandInRequest r)
        {
            var msg = new Message();
            string type = r.Headers["Content-Type"] ?? "";
            int b = type.IndexOf("boundary=");
            if (b < 0)
            {
                msg.fields.Add(r.Form);
                return msg;
            }
            // Latin-1 keeps one char per byte, so file contents survive the split.
            var latin1 = Encoding.GetEncoding(28591);
            string body = latin1.GetString(r.Body);
            string boundary = "--" + type.Substring(b + 9).Trim('"');
            foreach (string part in body.Split(new[] { boundary }, StringSplitOptions.None).Skip(1))
            {
                int head_end = part.IndexOf("\r\n\r\n");
                if (head_end < 0)
                    continue;
                string head = part.Substring(0, head_end);
                string value = part.Substring(head_end + 4);
                if (value.EndsWith("\r\n"))
                    value = value.Substring(0, value.Length - 2);
                string name = Attribute(head, "name");
                string file_name = Attribute(head, "filename");
                if (file_name != null)
                    msg.files[file_name] = latin1.GetBytes(value);
                else if (name != null)
                    msg.fields.Add(name, Encoding.UTF8.GetString(latin1.GetBytes(value)));
            }
            return msg;
        }

        static string Attribute(string head, string name)
        {
            int i = head.IndexOf(" " + name + "=\"");
            if (i < 0)
                i = head.IndexOf(";" + name + "=\"");
            if (i < 0)
                return null;
            int start = i + name.Length + 3;
            return head.Substring(start, head.IndexOf('"', start) - start);
        }
    }
}

// Stand-in for the HTTP and XML plumbing inside the Amazon MWS client libraries (MarketplaceWebService,
// MarketplaceWebServiceOrders, FBAInventoryServiceMWS), shared by the three stand-in clients.
// Every call is one POST to config.ServiceURL made through WebRequest, form-encoded
// (application/x-www-form-urlencoded; charset=utf-8), carrying the call's parameters plus:
//   Action, AWSAccessKeyId, SignatureMethod=HmacSHA256, SignatureVersion=2, Timestamp, Signature.
// Dates go as ISO 8601 UTC, yyyy-MM-ddTHH:mm:ssZ; lists as Name.Sub.1, Name.Sub.2, ...
// Signature = Base64(HMAC-SHA256(secret key, "POST\n" + host of ServiceURL in lower case + "\n" +
//   path of ServiceURL ("/" when empty) + "\n" + query)), where query is every other parameter, sorted
//   by name (ordinal), each as EscapeDataString(name) + "=" + EscapeDataString(value), joined by "&".
//   The body is that query followed by "&Signature=" + EscapeDataString(signature).
// The reply is XML whose root is <ActionResponse> (e.g. <ListOrdersResponse>); an error is
// <ErrorResponse><Error><Type/><Code/><Message/></Error></ErrorResponse>, with any HTTP status, and is
// thrown as an Exception "Code: Message". Elements are matched by local name, so a namespace is optional.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace MwsStandIn
{
    internal class MwsConnection
    {
        private readonly string access_key;
        private readonly string secret_key;
        private readonly string service_url;
        private readonly string user_agent;

        public MwsConnection(string accessKey, string secretKey, string serviceUrl, string userAgent)
        {
            access_key = accessKey;
            secret_key = secretKey;
            service_url = serviceUrl;
            user_agent = userAgent;
        }

        public static string UserAgent(string applicationName, string applicationVersion, string programmingLanguage)
        {
            return applicationName + "/" + applicationVersion + " (Language=" + programmingLanguage + ")";
        }

        /// <summary>Posts the call and gives the root of its XML reply.</summary>
        public XElement Call(string action, Dictionary<string, string> parameters)
        {
            using (WebResponse resp = Send(action, parameters))
            using (Stream s = resp.GetResponseStream())
            {
                XElement root = XElement.Load(s);
                if (root.Name.LocalName == "ErrorResponse")
                    throw ErrorOf(root);
                if (root.Name.LocalName != action + "Response")
                    throw new Exception("Unexpected reply <" + root.Name.LocalName + "> to " + action);
                return root;
            }
        }

        /// <summary>Posts the call and copies the reply body into the given stream.</summary>
        public void Download(string action, Dictionary<string, string> parameters, Stream into)
        {
            using (WebResponse resp = Send(action, parameters))
            using (Stream s = resp.GetResponseStream())
                s.CopyTo(into);
            into.Flush();
        }

        private WebResponse Send(string action, Dictionary<string, string> parameters)
        {
            var all = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (var kv in parameters)
                if (!string.IsNullOrEmpty(kv.Value))
                    all[kv.Key] = kv.Value;
            all["Action"] = action;
            all["AWSAccessKeyId"] = access_key;
            all["SignatureMethod"] = "HmacSHA256";
            all["SignatureVersion"] = "2";
            all["Timestamp"] = MwsXml.Date(DateTime.UtcNow);
            string query = string.Join("&", all.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));

            Uri uri = new Uri(service_url);
            string to_sign = "POST\n" + uri.Host.ToLowerInvariant() + "\n" + (uri.AbsolutePath == "" ? "/" : uri.AbsolutePath) + "\n" + query;
            string signature;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret_key ?? "")))
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(to_sign)));
            byte[] body = Encoding.UTF8.GetBytes(query + "&Signature=" + Uri.EscapeDataString(signature));

            WebRequest req = WebRequest.Create(uri);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            req.ContentLength = body.Length;
            if (!string.IsNullOrEmpty(user_agent))
            {
                if (req is HttpWebRequest http)
                    http.UserAgent = user_agent;
                else
                    req.Headers["User-Agent"] = user_agent;
            }
            using (Stream rs = req.GetRequestStream())
                rs.Write(body, 0, body.Length);
            try
            {
                return req.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                XElement root = null;
                using (WebResponse err = ex.Response)
                using (Stream s = err.GetResponseStream())
                {
                    try { root = XElement.Load(s); }
                    catch (XmlException) { }
                }
                if (root != null && root.Name.LocalName == "ErrorResponse")
                    throw ErrorOf(root);
                throw;
            }
        }

        private static Exception ErrorOf(XElement root)
        {
            XElement error = MwsXml.Child(root, "Error");
            return new Exception(MwsXml.Text(error, "Code") + ": " + MwsXml.Text(error, "Message"));
        }
    }

    internal static class MwsXml
    {
        public static string Date(DateTime value)
        {
            return value.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        public static string Date(DateTime? value)
        {
            return value.HasValue ? Date(value.Value) : null;
        }

        /// <summary>Adds Name.Sub.1, Name.Sub.2, ... for the items of a list.</summary>
        public static void AddList(Dictionary<string, string> parameters, string prefix, List<string> items)
        {
            if (items == null)
                return;
            for (int i = 0; i < items.Count; i++)
                parameters[prefix + "." + (i + 1)] = items[i];
        }

        public static XElement Child(XElement parent, string name)
        {
            return parent?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        public static IEnumerable<XElement> Children(XElement parent, string name)
        {
            return parent == null ? Enumerable.Empty<XElement>() : parent.Elements().Where(e => e.Name.LocalName == name);
        }

        public static string Text(XElement parent, string name)
        {
            return Child(parent, name)?.Value;
        }

        public static decimal Number(XElement parent, string name)
        {
            string text = Text(parent, name);
            return string.IsNullOrWhiteSpace(text) ? 0 : decimal.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>An ISO 8601 date of the reply, in local time; absent gives default(DateTime).</summary>
        public static DateTime DateOf(XElement parent, string name)
        {
            string text = Text(parent, name);
            return string.IsNullOrWhiteSpace(text) ? default(DateTime) : XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Local);
        }
    }
}

// Stand-in host for the outside services: one HttpListener on 127.0.0.1 at a free port, and the
// redirect that points each real host the library names at it. Install() registers, with
// WebRequest.RegisterPrefix, each real host prefix to a creator that returns
// WebRequest.CreateDefault of http://127.0.0.1:<port>/<real host>/<same path and query>, so that
// WebRequest.Create and RestSharp alike reach the stand-ins, and the listener tells the services
// apart by the first path segment. No run or test may call the library before Install().
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace Stubs
{
    public class StandInRequest
    {
        public string Method;
        public string Host;
        /// <summary>The path after the host segment, starting with "/".</summary>
        public string Path;
        public NameValueCollection Query;
        public NameValueCollection Headers;
        public byte[] Body;

        public string Text { get { return Encoding.UTF8.GetString(Body); } }

        public NameValueCollection Form { get { return HttpUtility.ParseQueryString(Text); } }
    }

    public class StandInReply
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];
        public NameValueCollection Headers = new NameValueCollection();

        public static StandInReply Text(string text, int status = 200, string content_type = "text/plain")
        {
            return new StandInReply { Status = status, ContentType = content_type, Body = Encoding.UTF8.GetBytes(text) };
        }

        public static StandInReply Json(object value, int status = 200)
        {
            return Text(JsonConvert.SerializeObject(value), status, "application/json");
        }
    }

    public static class StandInServer
    {
        static readonly object m_Lock = new object();
        static readonly Dictionary<string, Func<StandInRequest, StandInReply>> m_Services = new Dictionary<string, Func<StandInRequest, StandInReply>>(StringComparer.OrdinalIgnoreCase);
        static HttpListener m_Listener;

        public static int Port { get; private set; }

        /// <summary>The stand-in's own address for a real host, e.g. for a setting that takes a URL.</summary>
        public static string BaseUrl(string host)
        {
            return "http://127.0.0.1:" + Port + "/" + host;
        }

        public static void Install()
        {
            lock (m_Lock)
            {
                if (m_Listener != null)
                    return;
                Add("https://api.exotel.in", ExotelStandIn.Handle);
                Add("https://app.messageautosender.com", WhatsAppStandIn.Handle);
                Add("https://mws.amazonservices.in", MwsServer.Handle);
                Add("https://einvapi.charteredinfo.com", GspStandIn.EInvApi);
                Add("https://gstapi.charteredinfo.com", GspStandIn.GstApi);
                Add("http://43.245.85.152:9050", CbmsStandIn.Handle);
                Add("https://payout-api.cashfree.com", CashFreePayouts.Handle);
                Add("https://securegw-edc.paytm.in", PaytmEdc.Handle);
                Add("https://securegw-stage.paytm.in", PaytmEdc.Handle);
                Add("https://api.razorpay.com", Razorpay.HandleApi);
                Add("https://ifsc.razorpay.com", Razorpay.HandleIFSC);
                Add("https://apibankingone.icicibank.com", IciciBank.Handle);

                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                m_Listener = new HttpListener();
                m_Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                m_Listener.Start();
                var t = new Thread(Serve) { IsBackground = true };
                t.Start();
            }
        }

        static void Add(string prefix, Func<StandInRequest, StandInReply> handler)
        {
            m_Services[new Uri(prefix).Host] = handler;
            WebRequest.RegisterPrefix(prefix, new Redirect());
        }

        class Redirect : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateDefault(new Uri("http://127.0.0.1:" + Port + "/" + uri.Host + uri.PathAndQuery));
            }
        }

        static void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                StandInReply reply;
                try
                {
                    reply = Dispatch(ctx.Request);
                }
                catch (Exception ex)
                {
                    reply = StandInReply.Text(ex.ToString(), 500);
                }
                try
                {
                    ctx.Response.StatusCode = reply.Status;
                    ctx.Response.ContentType = reply.ContentType;
                    foreach (string name in reply.Headers)
                        ctx.Response.AddHeader(name, reply.Headers[name]);
                    ctx.Response.ContentLength64 = reply.Body.Length;
                    ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                    ctx.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        static StandInReply Dispatch(HttpListenerRequest req)
        {
            string path = req.Url.AbsolutePath.TrimStart('/');
            int slash = path.IndexOf('/');
            string host = slash < 0 ? path : path.Substring(0, slash);
            Func<StandInRequest, StandInReply> handler;
            if (!m_Services.TryGetValue(host, out handler))
                return StandInReply.Text("no stand-in for " + host, 404);

            var body = new MemoryStream();
            req.InputStream.CopyTo(body);
            var r = new StandInRequest
            {
                Method = req.HttpMethod,
                Host = host,
                Path = slash < 0 ? "/" : path.Substring(slash),
                Query = HttpUtility.ParseQueryString(req.Url.Query),
                Headers = req.Headers,
                Body = body.ToArray()
            };
            lock (m_Lock)
                return handler(r);
        }
    }
}

/*
 * Sends a POST request with an ASCII-encoded body to a URL and returns the whole response body as
 * a byte array, copying the response stream through a memory buffer.
 */
using System.Dynamic;
using System.Text;
using System.Data;
using System.IO;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;



namespace Integration
{
    public static partial class GSPIntegrationService
    {
        public partial class TaxPro
        {
            private static byte[] postDataGetByteArray(string url, string dataString, requestType rtype)
            {
                byte[] ret = null;
                byte[] buf = new byte[4096];
                Stream req = null;

                // This sets a process-wide setting, so it also affects other requests made through
                // ServicePointManager.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                WebRequest wr = WebRequest.Create(url);
                wr.Method = "POST";
                // The timeout is in milliseconds, so 12000000 allows 200 minutes.
                wr.Timeout = 12000000;

                byte[] data = System.Text.Encoding.ASCII.GetBytes(dataString);
                if (dataString.Length > 0)
                {
                    // The string length equals the byte count because ASCII encoding writes one
                    // byte per character. An empty string sends no body and sets no length.
                    wr.ContentLength = dataString.Length;
                    using (req = wr.GetRequestStream())
                        req.Write(data, 0, data.Length);
                }

                using (WebResponse response = wr.GetResponse())
                {
                    using (Stream responsestream = response.GetResponseStream())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            int n = 0;
                            // Each read copies up to 4096 bytes. A read of 0 means the stream has
                            // ended, and writing zero bytes at that point is harmless.
                            do
                            {
                                n = responsestream.Read(buf, 0, buf.Length);
                                ms.Write(buf, 0, n);
                            } while (n != 0);
                            ret = ms.ToArray();
                        }
                    }
                }

                return ret;
            }
        }
    }
}

using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        public partial class TaxPro
        {
            /// <summary>
            /// The reply text of a request sent with rtype as its HTTP method, or "" when the request
            /// fails. A body is written only when there is data and the method is not GET, which
            /// .NET and Mono refuse to send with a body.
            /// </summary>
            private static string postData(string url, string dataString, requestType rtype)
            {
                string result = string.Empty;
                WebResponse response = null;

                try
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    WebRequest wr = WebRequest.Create(url);
                    wr.Method = rtype.ToString().ToUpper();
                    wr.Timeout = 12000000;

                    if (!string.IsNullOrEmpty(dataString) && rtype != requestType.Get)
                    {
                        byte[] data = System.Text.Encoding.ASCII.GetBytes(dataString);
                        wr.ContentType = "application/json";
                        wr.ContentLength = data.Length;
                        using (Stream req = wr.GetRequestStream())
                            req.Write(data, 0, data.Length);
                    }

                    response = wr.GetResponse();
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        result = reader.ReadToEnd();
                }
                catch (WebException exWeb)
                {
                    ABLogger.LogException(MethodBase.GetCurrentMethod(), exWeb, exWeb.Message + " postData: url " + url + ", dataString: " + dataString, "");
                }
                finally
                {
                    if (response != null)
                        response.Close();
                }

                return result;
            }

            public partial class EWay
            {
                /// <summary>
                /// The GENEWAYBILL body: the bill's data members only.
                /// </summary>
                static string GetBillDataJson(BillUpload bill)
                {
                    return IntegrationConvert.ClassToJson(bill);
                }

                [DataContract]
                public class AccessTokenResponse
                {
                    [DataMember]
                    public int status;
                    [DataMember]
                    public string authtoken;
                }
            }
        }
    }
}

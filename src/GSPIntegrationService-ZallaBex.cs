/*
 * Sends bills as JSON over HTTP POST and turns the server's numeric reply into a success or error
 * result. PostBill serialises the input, gets the address from GetURL, passes both to postData,
 * then maps the returned text to a return code and message. postData does the network call and
 * logs the request and response. It logs a WebException without rethrowing it, so the caller gets
 * an empty string and reports a blank response. The TaxPro part here holds two enumerations of
 * request verbs and endpoint kinds.
 */
using System.Text;
using System.Net;
using System.IO; 
using System.Reflection;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        public partial class TaxPro
        {
            public enum requestType
            {
                Get,
                Post,
                Delete,
                Put
            }

            /// <summary>
            /// Endpoint kinds, grouped by prefix into e-way bill, e-invoice and GSTR return calls,
            /// plus a few standalone ones.
            /// </summary>
            public enum urlType
            {
                EWBAuthenticate,
                EWBGenerate,
                EWBCancel,
                EWBGetDetail,
                EWBPrint,
                EWBPrintDetail,
                EInvAuthenticate,
                EInvGenerate,
                EInvCancel,
                SearchTaxPayer,
                GstrOTP,
                GstrOTP_gstr2b,
                GstrAuthToken,
                Gstr1Save,
                Gstr1GetB2B,
                Gstr1GetB2C,
                Gstr1GenSummary,
                Gstr1Submit,
                Gstr1File,
                GSTR3BSave,
                GSTR3BRetOffSet,
                GSTR3BFile,
                aspAPIBal,
                GetGstr2A,
                GetGstr2A_CDN,
                GetGstr2B,
                GstrAuthToken_gstr2b,
                ReturnStatus,
                Gstr4Save,
                Gstr4Submit,
                Gstr4File
            }
        }

        public partial class NepalCBMS
        {
            /// <summary>
            /// Any type not listed falls through to an empty string.
            /// </summary>
            static string GetURL(URLType url_type)
            {
                switch (url_type)
                {
                    case URLType.PostBill: return "http://43.245.85.152:9050/api/bill";
                    case URLType.PostReturn: return "http://43.245.85.152:9050/api/billreturn"; 
                }
                return "";
            }

            static string postData(string url, string dataString)
            {
                string result = string.Empty;
                WebResponse httpWebResponse = null;
                Stream requestStream = null;

                try
                {
                    // This setting is process-wide, so it also applies to every later connection
                    // made in this process.
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(dataString);
                    WebRequest request = WebRequest.Create(url);
                    // Timeout is in milliseconds, so 12000000 waits up to 200 minutes.
                    request.Timeout = 12000000;
                    request.ContentType = "application/json";
                    request.Method = "POST";

                    // An empty payload sends no body at all. Otherwise ContentLength is the UTF-8
                    // byte count, so "é" (one char) is sized as two bytes.
                    if (dataString.Length > 0)
                    {
                        request.ContentLength = bytes.Length;
                        requestStream = request.GetRequestStream();
                        requestStream.Write(bytes, 0, bytes.Length);
                        requestStream.Close();
                    }

                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Class: " + url + ", Datastring: " + dataString, "CBMS_");

                    // GetResponse throws WebException on connection failures and non-success HTTP
                    // statuses, which leaves result empty.
                    httpWebResponse = request.GetResponse();

                    if (httpWebResponse != null)
                        using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream()))
                        {
                            result = streamReader.ReadToEnd();
                        }

                    ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Class: " + url + ", Datastring: " + dataString + ", Response: " + result, "CBMS_");
                }
                catch (WebException exWeb)
                {
                    // The exception is not rethrown, so the method returns the empty string.
                    // Exceptions of other types are not caught here and reach the caller.
                    ABLogger.LogException(MethodBase.GetCurrentMethod(), exWeb, exWeb.Message + " postData: url " + url + ", dataString: " + dataString, "");
                }
                finally
                {
                    // On success the request stream is already closed, and closing it again has no
                    // effect.
                    if (requestStream != null)
                        requestStream.Close();
                    if (httpWebResponse != null)
                    {
                        httpWebResponse.Close(); 
                    }
                }

                return result;
            }

            static public IntegrationRetObject PostBill(BillInput input)
            {
                string requestString = IntegrationConvert.ClassToJson(input);
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Class: " + requestString, "CBMS_");

                string resultString = postData(GetURL(URLType.PostBill), requestString);

                // An empty reply covers both a failed request and a server that sent no body.
                if (string.IsNullOrWhiteSpace(resultString))
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank response");
                }

                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "Response: " + resultString, "CBMS_");

                // The reply is read as a bare status code. For example, "101" maps to "bill
                // already exists", and only 200 counts as success.
                long x = IntegrationConvert.ToInt64(resultString);
                switch (x)
                {
                    case 104: return new IntegrationRetObject(IntegrationReturnCode.Error, "model invalid");
                    case 200: return new IntegrationRetObject(IntegrationReturnCode.Ok, "");
                    case 102: return new IntegrationRetObject(IntegrationReturnCode.Error, "exception while saving bill details, Please check model fields and values");
                    case 101: return new IntegrationRetObject(IntegrationReturnCode.Error, "bill already exists");
                    case 100: return new IntegrationRetObject(IntegrationReturnCode.Error, "API credentials do not match");
                    case 103: return new IntegrationRetObject(IntegrationReturnCode.Error, "Unknown exceptions, Please check API URL and model fields and values");
                }
                // Values outside the handled codes keep the raw reply text in the message.
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unknown response: " + resultString);
            }
        }
    }
}

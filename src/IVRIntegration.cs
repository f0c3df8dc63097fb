/*
 * Sends HTTP requests to a telephony REST API to start a call between two numbers and to fetch
 * call records for a date range, wrapping each result in an IntegrationRetObject with an Ok or
 * Error code. ClickToCall posts a form-encoded body with request credentials, while GetCallLogs
 * issues a GET with a Basic Authorization header, built either from a next-page path or from date
 * bounds. GetURL and postData form a separate path: GetURL assembles a query-string URL for an
 * enum value, and postData posts a JSON string to it. The only shared state is the process-wide
 * TLS setting that postData changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;

namespace Integration
{
    public static class IVRIntegration
    {
        private enum url_type { ClickToCall };

        /// <summary>
        /// Inserts the phone numbers and callback into the query string exactly as given; a value
        /// not matched by the switch falls through to an empty string.
        /// </summary>
        private static string GetURL(url_type urltype, string from_phone = "", string to_phone = "", string callback_url = "")
        {
            switch (urltype)
            {
                case url_type.ClickToCall:
                    string sendToURL = "https://<API_KEY>:<API_TOKEN>@api.exotel.com/v1/Accounts/<ACCOUNT_SID>/Calls/connect?From=" + from_phone + "&To=" + to_phone + "&CallerId=01100000000&StatusCallback=" + callback_url + "&StatusCallbackEvents[0]=terminal";

                    return sendToURL;
            }
            return "";
        }

        /// <summary>
        /// The from, to and callback values only shape the URL; dataString is the whole body.
        /// Failures are logged and swallowed, so callers get an empty string rather than an
        /// exception.
        /// </summary>
        private static string postData(url_type urltype, string dataString, string from_phone = "", string to_phone = "", string callback_url = "")
        {
            string url = GetURL(urltype, from_phone, to_phone, callback_url);
            string sResult = string.Empty;

            try
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "urltype: " + urltype.ToString() + ", dataString: " + dataString, "IVR_");
                // This sets the protocol for the whole process, so every later request in the
                // program also uses TLS 1.2.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var request = (HttpWebRequest)HttpWebRequest.Create(url);
                // The timeout is in milliseconds: 200 * 1000 * 60 = 12,000,000 ms, which is 200
                // minutes.
                request.Timeout = 200 * 1000 * 60;
                request.ContentType = "application/json";
                bool postMethodCall = false;
                request.Method = "POST";
                postMethodCall = true;

                if (postMethodCall)
                {
                    request.ContentLength = dataString.Length;
                    using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(dataString);
                    }
                    sResult = string.Empty;
                    // GetResponse sends the written body and blocks until the server replies or
                    // the timeout passes.
                    using (StreamReader sr = new StreamReader(request.GetResponse().GetResponseStream()))
                    {
                        sResult = sr.ReadToEnd();
                    }
                }
                else
                {
                    var httpResp = request.GetResponse();
                    if (httpResp != null)
                    {
                        using (var streamReader = new StreamReader(httpResp.GetResponseStream()))
                        {
                            sResult = streamReader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // sResult is still empty at this point, which is what the caller receives.
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "IVR : Exception: " + urltype.ToString() + " " + ex.Message, "IVR");
            }
            return sResult;
        }

        /// <summary>
        /// Returns Ok with the raw response body, or Error with the exception message when the
        /// response fails. Opening or writing the request stream happens before the try block, so
        /// failures there propagate to the caller.
        /// </summary>
        public static IntegrationRetObject ClickToCall(string from_phone, string to_phone, string callback_url)
        {
            IntegrationRetObject retObject = new IntegrationRetObject(IntegrationReturnCode.Error, "");
            Dictionary<string, string> post = new Dictionary<string, string>();
            post.Add("From", from_phone);
            post.Add("To", to_phone);
            post.Add("CallerID", "01100000000");
            post.Add("CallType", "trans");
            post.Add("StatusCallback", callback_url);
            string postString = "";
            // Only values are URL-encoded, not keys; a value "a b" becomes "a+b", giving pairs
            // like "From=a+b&To=...". The trailing '&' is trimmed afterwards.
            foreach (KeyValuePair<string, string> val in post)
            {
                postString += val.Key + "=" + WebUtility.UrlEncode(val.Value) + "&";
            }
            postString = postString.TrimEnd('&');

            string sendToURL = "https://api.exotel.in/v1/Accounts/<ACCOUNT_SID>/Calls/connect";
            HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(sendToURL);
            // Credentials are attached to the request object rather than written as a header,
            // unlike GetCallLogs.
            httpWReq.Credentials = new NetworkCredential("<API_KEY>", "<API_TOKEN>");
            httpWReq.Method = "POST";
            httpWReq.ContentLength = postString.Length;
            httpWReq.ContentType = "application/x-www-form-urlencoded";

            StreamWriter swt = null;
            swt = new StreamWriter(httpWReq.GetRequestStream());
            swt.Write(postString);
            swt.Close();
            string responseString = null;
            try
            {
                var response = (HttpWebResponse)httpWReq.GetResponse();
                using (var sr = new StreamReader(response.GetResponseStream()))
                {
                    responseString = sr.ReadToEnd();
                }
            }
            catch (Exception ex1)
            {
                // Only calls from this one number are logged, both here on failure and below on
                // success.
                if (from_phone == "9000000000")
                {
                    ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Call Not Connected on " + to_phone + " " + ex1.Message, "LeadCall");
                }
                return new IntegrationRetObject(IntegrationReturnCode.Error, ex1.Message);
            }
            if (from_phone == "9000000000")
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Call Connected on **** " + to_phone + " " + responseString, "LeadCall");
            }
            return new IntegrationRetObject(IntegrationReturnCode.Ok, responseString);
        }

        /// <summary>
        /// A non-blank NextPageUri is appended to the host unchanged, so it must be a path
        /// beginning with '/'. Otherwise the range is built from the two date strings.
        /// </summary>
        public static IntegrationRetObject GetCallLogs(string fromDate, string to_Date, string NextPageUri)
        {
            IntegrationRetObject retObject = new IntegrationRetObject(IntegrationReturnCode.Error, "");

            string sendToURL = "https://api.exotel.in";

            if (!string.IsNullOrWhiteSpace(NextPageUri))
            {
                sendToURL += NextPageUri;
            }
            else
            {
                // The filter runs from the first second of fromDate to the last second of to_Date;
                // %3B is an encoded ';' joining the gte and lte conditions.
                sendToURL += "/v1/Accounts/<ACCOUNT_SID>/Calls?DateCreated=gte:" + IntegrationConvert.ToDateTimeFromString(fromDate).ToString("yyyy-MM-dd 00:00:00") + "%3Blte:" + IntegrationConvert.ToDateTimeFromString(to_Date).ToString("yyyy-MM-dd 23:59:59");
            }

            string authInfo = "<API_KEY>" + ":" + "<API_TOKEN>";
            HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(sendToURL);
            // The header is sent with the first request: "key:token" is UTF-8 encoded, then Base64
            // encoded.
            httpWReq.Headers.Add("Authorization", "Basic " + IntegrationConvert.ToBase64String(Encoding.UTF8.GetBytes(authInfo)));
            httpWReq.Method = "GET";

            string responseString = null;
            try
            {
                var response = (HttpWebResponse)httpWReq.GetResponse();
                using (var sr = new StreamReader(response.GetResponseStream()))
                {
                    responseString = sr.ReadToEnd();
                }
            }
            catch (Exception ex1)
            {
                // GetResponse throws a WebException for non-success HTTP statuses too, so those
                // also return Error carrying the message.
                return new IntegrationRetObject(IntegrationReturnCode.Error, ex1.Message);
            }
            return new IntegrationRetObject(IntegrationReturnCode.Ok, responseString);
        }
    }
}

/*
 * Sends a text message, with optional file attachments, to phone numbers and group recipients
 * through an HTTP API. SendWhatsAppMessage splits a comma-separated recipient list into plain
 * numbers and entries containing "@". It then sends one POST through RestSharp for each of those
 * two groups, stops at the first failed response or exception, and reports the outcome as an
 * IntegrationRetObject. SendWhatsAppMessageNew is a separate private path that posts a raw JSON
 * body with WebRequest and returns the response text or an error string. RequestInfo carries the
 * endpoint, credentials, recipients, message and attachment paths.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;

namespace Integration
{
    public static class WhatsAppIntegration
    {
        #region NEW POST METHOD EXECUTION
        /// <summary>
        /// This function is responsible for executing POST request
        /// </summary>
        /// <param name="dataString">
        ///     This is the json request body.
        /// </param>
        /// <returns>
        ///     It returns the body of the POST response, or the error text.
        /// </returns>
        private static string SendWhatsAppMessageNew(string dataString)
        {
            string url = "https://app.messageautosender.com/api/v1/message/create";
            string result = string.Empty;

            WebResponse resp = null;
            Stream stream = null;

            try
            {
                // Converting request string into byte array
                byte[] data = Encoding.UTF8.GetBytes(dataString);

                // This sets TLS 1.2 on ServicePointManager for the whole process, so it also
                // applies to other requests made afterwards.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                //Initiating WebRequest  
                WebRequest req = WebRequest.Create(url);

                // Setting the Parameters and Method for Request  
                req.Timeout = 30000;
                req.ContentType = "application/json";
                req.Method = "POST";
                // ContentLength is the UTF-8 byte count rather than the character count, so "é"
                // counts as 2.
                req.ContentLength = data.Length;
                req.Headers.Add("Authorization", "Basic <BASE64_CREDENTIALS>");

                // Calling a getRequestStream method to write data into stream  
                stream = req.GetRequestStream();
                stream.Write(data, 0, data.Length);
                // Closing the stream finishes the upload before GetResponse. The close in finally
                // only matters if an exception comes before this line.
                stream.Close();

                //getting Response  
                resp = req.GetResponse();

                // Reading the POST response
                if (resp != null)
                {
                    // Reading the POST response body
                    using (var readerPost = new StreamReader(resp.GetResponseStream()))
                    {
                        result = readerPost.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                // A non-2xx status makes GetResponse throw a WebException, so it also ends up
                // here. Callers must check the "POSTERROR:" prefix to tell an error from a
                // response body.
                result = "POSTERROR:" + e.Message;
            }
            finally
            {
                // Closing Request stream and response  
                if (stream != null)
                {
                    stream.Close();
                }
                if (resp != null)
                {
                    resp.Close();
                }
            }

            // The result stays empty if no response object was obtained.
            return result;
        }
        #endregion

        /// <summary>
        /// DataContractSerializer only handles the members marked DataMember, under their field
        /// names.
        /// </summary>
        [DataContract]
        public class RequestInfo
        {
            [DataMember]
            public string url;
            [DataMember]
            public string user_name;
            [DataMember]
            public string password;
            [DataMember]
            public string phone_no;
            [DataMember]
            public string message;
            /// <summary>
            /// A null or empty attachment list means the message is sent without files.
            /// </summary>
            [DataMember]
            public List<string> attachment_paths;
        }

        public static IntegrationRetObject SendWhatsAppMessage(RequestInfo info)
        {            
            var client = new RestClient(info.url);
            RestRequest request = new RestRequest(Method.POST);

            // This runs before the try block, so a null phone_no throws to the caller instead of
            // returning Error.
            string[] phoneNumber = info.phone_no.Split(',');
            string mobileNumbers = "";
            string groupIds = "";
            foreach (string no in phoneNumber)
            {
                // For example, "111,222,grp@x" builds mobileNumbers "111,222," and groupIds
                // "grp@x,".
                if (no.Contains("@"))
                {
                    groupIds += no + ",";
                }
                else
                {
                    mobileNumbers += no + ",";
                }
            }

            List<string> mobiles = new List<string>();
            if (!string.IsNullOrWhiteSpace(mobileNumbers))
            {
                // Removing the trailing comma gives the list ["111,222", "grp@x"], so there are at
                // most two sends. An empty phone_no leaves mobileNumbers as ",", which is not
                // whitespace, so "" is added as a recipient.
                mobiles.Add(mobileNumbers.Remove(mobileNumbers.Length - 1));
            }
            if (!string.IsNullOrWhiteSpace(groupIds))
            {
                mobiles.Add(groupIds.Remove(groupIds.Length - 1));
            }
            // Any exception, including one from a bad file read, or a refused send ends the loop
            // with an Error, so a group send is skipped if the phone send fails.
            try
            {
                foreach (string param in mobiles)
                {
                    // A new request on each pass keeps parameters and files from the previous send
                    // from building up.
                    request = new RestRequest(Method.POST);
                    request.RequestFormat = DataFormat.Json;
                    request.Timeout = 30000;

                    request.AddParameter("username", info.user_name);
                    request.AddParameter("password", info.password);                    
                    request.AddParameter("message", info.message);

                    if (info.attachment_paths != null && info.attachment_paths.Count > 0)
                    {
                        foreach (string _path in info.attachment_paths)
                        {
                            // Blank or missing paths are skipped without notice, and the message
                            // is still sent.
                            if (string.IsNullOrWhiteSpace(_path) || !File.Exists(_path))
                            {
                                continue;
                            }
                            string fileName = Path.GetFileName(_path);
                            // Files are read again for each send, and every file goes under the
                            // same field name "uploadFile".
                            request.Files.Add(FileParameter.Create("uploadFile", File.ReadAllBytes(_path), fileName));
                        }
                    }

                    if (param.Contains("@"))
                    {
                        // A group send passes an empty receiverMobileNo together with
                        // recipientIds.
                        request.AddParameter("receiverMobileNo", "");
                        request.AddParameter("recipientIds", param);
                    }
                    else
                    {
                        request.AddParameter("receiverMobileNo", param);
                    }
                    IRestResponse response = client.Execute(request);
                    // Failure covers both transport errors, which set ErrorMessage, and non-2xx
                    // statuses, whose body is then reported instead.
                    if (!response.IsSuccessful)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + (response.ErrorMessage ?? response.Content));
                }
            }
            catch (Exception ex)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, ex.Message);
            }
            finally { }
            // Ok is returned only after every send has succeeded.
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "");
        }
    }
}

/*
 * Sends sale and status requests for an EDC terminal to PayTM's ECR endpoints and maps the replies
 * into data-contract classes. A public entry point, SendSalesInfo or GetStatus, fills the merchant
 * and terminal ids from IntegrationSetup. It then calls a private post method that builds a signed
 * head/body JSON envelope, picks the staging or production address through GetURL, and POSTs it
 * synchronously. The reply's body member is deserialized into SalesResponseInfo or
 * StatusResponseInfo and checked for its resultInfo code. It is returned to the caller as JSON
 * inside an IntegrationRetObject, and each step logs through ABLogger with the PayTMEDC_ tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using System.Net;
using System.IO;
using PayTMIntegration;
using System.Web.Script.Serialization;
using Paytm;

namespace Integration
{
    /// <summary>
    /// All members are static and each call builds its own request, so the only effect one call
    /// leaves for another is the process-wide TLS setting made before each POST.
    /// </summary>
    public static class PayTM_EDC_Integration
    {
        /// <summary>
        /// Caller's sale input. Only merchantTransactionId and transactionAmount are read for the
        /// outgoing request, and the ids are overwritten from setup. transactionDateTime and the
        /// remaining fields are not sent; they appear only in the logged JSON of this object.
        /// </summary>
        [DataContract]

        public class SalesRequestInfo
        {
            [DataMember]
            public string paytmMid;
            [DataMember]
            public string paytmTid;
            [DataMember]
            public string transactionDateTime;
            [DataMember]
            public string merchantTransactionId;
            [DataMember]
            public string merchantReferenceNo;
            /// <summary>
            /// Read as a number and replaced in place with that value times 100 by SendSalesInfo,
            /// so an object passed in a second time would be scaled again.
            /// </summary>
            [DataMember]
            public string transactionAmount;
            [DataMember]
            public string merchantExtendedInfo;
            [DataMember]
            public string subWalletInfo;
            [DataMember]
            public string displayInfo;
            [DataMember]
            public string printInfo;
            [DataMember]
            public string gstInformation;

        }
        /// <summary>
        /// Shape of the reply's body member for a sale. It declares only the ids and resultInfo,
        /// and the caller's JsonDataTable is built from this object, not from the raw reply.
        /// </summary>
        [DataContract]
        public class SalesResponseInfo
        {
            [DataMember]
            public string merchantTransactionId;
            [DataMember]
            public string paytmMid;
            [DataMember]
            public string paytmTid;
            [DataMember]
            public clsResultInfo resultInfo;




        }
        /// <summary>
        /// Result block shared by both response types; its resultCode decides success or failure in
        /// SendSalesInfo and GetStatus.
        /// </summary>
        [DataContract]
        public class clsResultInfo
        {
            /// <summary>
            /// Only "S" and "A" are accepted by both public methods; any other value, including
            /// null, makes them return an error carrying resultMsg.
            /// </summary>
            [DataMember]
            public string resultCode;
            [DataMember]
            public string resultCodeId;
            [DataMember]
            public string resultStatus;
            /// <summary>
            /// Appended after "Error " in the message that is logged and returned when resultCode
            /// is rejected.
            /// </summary>
            [DataMember]
            public string resultMsg;

        }
        /// <summary>
        /// Status query input. Only merchantTransactionId is sent; the ids come from setup and the
        /// timestamp from the clock at send time, so transactionDateTime and merchantReferenceNo
        /// here are not part of the request.
        /// </summary>
        [DataContract]
        public class StatusInfo
        {
            [DataMember]
            public string paytmMid;
            [DataMember]
            public string paytmTid;
            [DataMember]
            public string transactionDateTime;
            [DataMember]
            public string merchantTransactionId;
            [DataMember]
            public string merchantReferenceNo;



        }
        /// <summary>
        /// Body of a status reply, carrying the bank, card and payment details of the looked-up
        /// transaction; GetStatus returns all of it as JSON once resultInfo passes the code check.
        /// </summary>
        [DataContract]

        public class StatusResponseInfo
        {
            [DataMember]
            public string paytmMid;
            [DataMember]
            public string paytmTid;
            [DataMember]
            public string transactionDateTime;
            [DataMember]
            public string merchantTransactionId;
            [DataMember]
            public string merchantReferenceNo;
            [DataMember]
            public string transactionAmount;
            [DataMember]
            public string acquirementId;
            [DataMember]
            public string retrievalReferenceNo;
            [DataMember]
            public string authCode;
            [DataMember]
            public string issuerMaskCardNo;
            [DataMember]
            public string issuingBankName;
            [DataMember]
            public string bankResponseCode;
            [DataMember]
            public string bankResponseMessage;
            [DataMember]
            public string bankMid;
            [DataMember]
            public string bankTid;
            [DataMember]
            public string aid;
            [DataMember]
            public string payMethod;
            [DataMember]
            public string cardType;
            [DataMember]
            public string cardScheme;
            [DataMember]
            public clsResultInfo resultInfo;
            [DataMember]
            public string merchantExtendedInfo;
            [DataMember]
            public string productDetails;
            [DataMember]
            public string emiDetails;
            [DataMember]
            public string cashbackDetails;
            [DataMember]
            public string acquiringBank;
            [DataMember]
            public string extendInfo;

        }


        /// <summary>
        /// Selects the endpoint in GetURL; each value has a staging address and a production
        /// address.
        /// </summary>
        enum url_type { SalesRequest, Status }

        /// <summary>
        /// Maps the endpoint kind and the setup's production flag to one of four fixed addresses,
        /// choosing staging when production is false.
        /// </summary>
        static string GetURL(url_type urltype, bool production)
        {
            switch (urltype)
            {
                case url_type.SalesRequest: return production ? "https://securegw-edc.paytm.in/ecr/payment/request" : "https://securegw-stage.paytm.in/ecr/payment/request";
                case url_type.Status: return production ? "https://securegw-edc.paytm.in/ecr/V2/payment/status" : "https://securegw-stage.paytm.in/ecr/V2/payment/status";

            }

            // Reached only for a url_type value outside the two named cases, such as an integer
            // cast to the enum.
            return "";
        }
        /// <summary>
        /// Builds and sends the sale envelope and returns the raw reply text. On a WebException it
        /// returns an empty string, which SendSalesInfo turns into a blank-response error;
        /// exceptions of other types propagate to the caller.
        /// </summary>
        private static string postDataForRequest(SalesRequestInfo info, IntegrationSetup setup)
        {
            // One timestamp serves both the signed body and the head, so the two carry the same
            // value, in local time to the second.
            var requestTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The same dictionary is signed and then serialized as the body, so signature and body
            // stay in step; adding a field here changes both.
            Dictionary<String, String> paytmDataParams = new Dictionary<String, String>();
            paytmDataParams.Add("paytmMid", setup.merchant_id);
            paytmDataParams.Add("paytmTid", setup.terminal_id);
            paytmDataParams.Add("transactionDateTime", requestTimeStamp);
            paytmDataParams.Add("merchantTransactionId", info.merchantTransactionId);
            paytmDataParams.Add("transactionAmount", info.transactionAmount);
            

            string checkSum = "";

            // The checksum is computed from the dictionary with the merchant key and placed in the
            // head, not in the body.
            checkSum = Checksum.generateSignature(paytmDataParams, setup.merchant_key);

            string paytmData = new JavaScriptSerializer().Serialize(paytmDataParams);

            // These rewrites strip every backslash and unquote any string value that itself looks
            // like a JSON object, e.g. "k":"{...}", becomes "k":{...},; plain values such as ids
            // and amounts are left unchanged.
            paytmData = paytmData.Replace("\\", "");
            paytmData = paytmData.Replace(":\"{", ":{");
            paytmData = paytmData.Replace("}\",", "},");
            // The envelope is assembled by concatenation: a head with version 3.1, the shared
            // timestamp, channel EDC and the checksum, followed by the body object.
            string postData = "{\"head\":{\"version\":\"3.1\",\"requestTimeStamp\":\"" + requestTimeStamp + "\",\"channelId\":\"EDC\",\"checksum\":\"" + checkSum + "\"},\"body\":" + paytmData + "}";

            // ServicePointManager is process-wide, so this limits every later HttpWebRequest in
            // the process to TLS 1.2, not just this one.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            try
            {
                string URL = GetURL(url_type.SalesRequest, setup.is_production);
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(URL);

                httpRequest.ContentType = "application/json";
                httpRequest.MediaType = "application/json";
                httpRequest.Accept = "application/json";
                httpRequest.Method = "POST";

                // The body must be written before GetResponse; disposing the writer closes the
                // request stream, which completes the upload.
                using (var streamWriter = new StreamWriter(httpRequest.GetRequestStream()))
                {
                    streamWriter.Write(postData);
                }

                string result = string.Empty;

                // GetResponse throws WebException for HTTP error statuses as well as connection
                // failures, so any non-success status ends in the catch below and yields an empty
                // string.
                using (var streamReader = new StreamReader(httpRequest.GetResponse().GetResponseStream()))
                {
                    result = streamReader.ReadToEnd();
                    ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "Requested Json= " + postData + ", Response Json=: " + result, "PayTMEDC_");
                }
                return result;
            }
            catch (WebException ex)
            {
                // Only the exception message is kept; any error body sent with a failing status is
                // not read.
                ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "Requested Json= " + postData + ", Exception=: " + ex.Message, "PayTMEDC_");
                return "";
            }

        }
        /// <summary>
        /// Uses the same envelope, send and error handling as postDataForRequest, but signs and
        /// sends only the ids, the timestamp and merchantTransactionId, and posts to the status
        /// endpoint.
        /// </summary>
        private static string postDataForStatus(StatusInfo info, IntegrationSetup setup)
        {
            var requestTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Dictionary<String, String> paytmDataParams = new Dictionary<String, String>();
            paytmDataParams.Add("paytmMid", setup.merchant_id);
            paytmDataParams.Add("paytmTid", setup.terminal_id);
            paytmDataParams.Add("transactionDateTime", requestTimeStamp);
            paytmDataParams.Add("merchantTransactionId", info.merchantTransactionId);
            string checkSum = "";

            checkSum = Checksum.generateSignature(paytmDataParams, setup.merchant_key);

            string paytmData = new JavaScriptSerializer().Serialize(paytmDataParams);

            paytmData = paytmData.Replace("\\", "");
            paytmData = paytmData.Replace(":\"{", ":{");
            paytmData = paytmData.Replace("}\",", "},");
            string postData = "{\"head\":{\"version\":\"3.1\",\"requestTimeStamp\":\"" + requestTimeStamp + "\",\"channelId\":\"EDC\",\"checksum\":\"" + checkSum + "\"},\"body\":" + paytmData + "}";

            // Same process-wide TLS setting as in postDataForRequest.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            try
            {
                string URL = GetURL(url_type.Status, setup.is_production);
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(URL);

                httpRequest.ContentType = "application/json";
                httpRequest.MediaType = "application/json";
                httpRequest.Accept = "application/json";
                httpRequest.Method = "POST";

                using (var streamWriter = new StreamWriter(httpRequest.GetRequestStream()))
                {
                    streamWriter.Write(postData);
                }

                string result = string.Empty;

                using (var streamReader = new StreamReader(httpRequest.GetResponse().GetResponseStream()))
                {
                    result = streamReader.ReadToEnd();
                    ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "Requested Json= " + postData + ", Response Json=: " + result, "PayTMEDC_");
                }
                return result;
            }
            catch (WebException ex)
            {
                ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "Requested Json= " + postData + ", Exception=: " + ex.Message, "PayTMEDC_");
                return "";
            }

        }

        /// <summary>
        /// Validates the input, scales the amount, sends the sale and reduces the reply to Ok with
        /// the response JSON or to Error with a message. A missing or rejected reply does not
        /// throw, but setup is dereferenced without a check and must be non-null.
        /// </summary>
        public static IntegrationRetObject SendSalesInfo(SalesRequestInfo info, IntegrationSetup setup)
        {
            if (info == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Invalid input: info", "PayTMEDC_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid input: info");

            }

            // These assignments affect only the logged copy of info; postDataForRequest reads the
            // ids from setup directly.
            info.paytmMid = setup.merchant_id;
            info.paytmTid = setup.terminal_id;
            // E.g. "12.5" read as 12.5 gives 1250, the amount in hundredths, and that result
            // overwrites the caller's field.
            info.transactionAmount = IntegrationConvert.ToString(IntegrationConvert.ToDouble(info.transactionAmount) * 100);

            string jInfo = IntegrationConvert.ClassToJson(info);
            ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "info " + jInfo, "PayTMEDC_");
            string response = postDataForRequest(info, setup);


            ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "response " + response, "PayTMEDC_");

            // Covers the empty string returned after a WebException as well as a whitespace-only
            // reply.
            if (string.IsNullOrWhiteSpace(response)) return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from PayTM-EDC");

            // The reply is an envelope like the request; only its body member is re-serialized and
            // mapped to the typed class, and the head is not inspected.
            dynamic body = IntegrationConvert.JsonToDynamicObject(response);

            SalesResponseInfo result = IntegrationConvert.JsonToClass(typeof(SalesResponseInfo), IntegrationConvert.ToString(body.body)) as SalesResponseInfo;

            if (result == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "Unable to cast response " + response, "PayTMEDC_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast response " + response);
            }

            if (result.resultInfo == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "result.resultInfo is null", "PayTMEDC_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "result.resultInfo is null");
            }

            // Only "S" and "A" pass; null or any other code returns Error with resultMsg.
            if (result.resultInfo.resultCode != "S" && result.resultInfo.resultCode != "A")
            {
                ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "Error " + result.resultInfo.resultMsg, "PayTMEDC_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error " + result.resultInfo.resultMsg);
            }

            IntegrationRetObject retObj = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            // The caller gets the typed object re-serialized, so only fields declared in
            // SalesResponseInfo reach it.
            retObj.JsonDataTable = IntegrationConvert.ClassToJson(result);

            return retObj;


        }

        /// <summary>
        /// Mirrors SendSalesInfo for a status lookup: there is no amount handling and no logging of
        /// the input object, and the reply is mapped to StatusResponseInfo with the same null and
        /// code checks.
        /// </summary>
        public static IntegrationRetObject GetStatus(StatusInfo info, IntegrationSetup setup)
        {
            if (info == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodBase.GetCurrentMethod(), "Invalid input: info", "PayTMEDC_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid input: info");

            }
            // Overwrites the caller's ids with setup values; postDataForStatus reads them from
            // setup as well.
            info.paytmMid = setup.merchant_id;
            info.paytmTid = setup.terminal_id;

            string response = postDataForStatus(info, setup);


            ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "response " + response, "PayTMEDC_");

            if (string.IsNullOrWhiteSpace(response)) return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from PayTM-EDC");

            dynamic body = IntegrationConvert.JsonToDynamicObject(response);

            // As in SendSalesInfo, only the body member of the reply is mapped and the head is
            // ignored.
            StatusResponseInfo result = IntegrationConvert.JsonToClass(typeof(StatusResponseInfo), IntegrationConvert.ToString(body.body)) as StatusResponseInfo;

            if (result == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "Unable to cast response " + response, "PayTMEDC_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast response " + response);
            }

            if (result.resultInfo == null)
            {
                ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "result.resultInfo is null", "PayTMEDC_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "result.resultInfo is null");
            }

            // Same acceptance rule as for a sale: only "S" or "A" yields Ok.
            if (result.resultInfo.resultCode != "S" && result.resultInfo.resultCode != "A")
            {
                ABLogger.LogInfo(System.Reflection.MethodInfo.GetCurrentMethod(), "Error " + result.resultInfo.resultMsg, "PayTMEDC_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error " + result.resultInfo.resultMsg);
            }

            IntegrationRetObject retObj = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            retObj.JsonDataTable = IntegrationConvert.ClassToJson(result);

            return retObj;


        }
    }
}

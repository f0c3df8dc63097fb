/*
 * Checks the status of bank payment transactions by sending one encrypted-channel enquiry per
 * transaction and reading the decrypted JSON reply. TransactionEnquiry calls setAggregator, then
 * builds a compact JSON body from the request and posts it through postData under the
 * "TransactionInquiry" name. It decrypts the reply and reduces it to Ok with the UTR number, or to
 * Error with a message. Payment_TransactionStatus runs that enquiry for each request in turn and
 * gathers the outcomes into one JSON table.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using System.Reflection;

namespace Integration
{
    public static partial class BankIntegration
    {
        public static partial class ICICI
        {
            /// <summary>
            /// On success the returned Message carries the UTR number. On failure it carries the
            /// POSTERROR text, an exception message, or the reply's STATUS value.
            /// </summary>
            public static IntegrationRetObject TransactionEnquiry(PaymentTransactionRequest info)
            {

                // Called before the body is built, because the body reads AggrID.
                setAggregator(info.Agregator);

                string decryptedStatus = string.Empty;
                string TransactionStatus = string.Empty;
                string utrno = string.Empty;

                dynamic obj = new JObject();
                obj.AGGRID = AggrID;
                obj.CORPID = info.corp_id;
                obj.USERID = info.user_id;
                obj.URN = info.urn;
                // Hyphens are stripped, so "ab-12-cd" is sent as "ab12cd".
                obj.UNIQUEID = info.transaction_id.Replace("-", "");

                string jsonString = obj.ToString(Newtonsoft.Json.Formatting.None);
                string PostData = postData(jsonString, "TransactionInquiry");

                // A failed post is recognised only by the "POSTERROR:" marker inside the returned
                // string. That whole string becomes the error message.
                if (PostData.Contains("POSTERROR:"))
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, PostData);
                }
                else
                {
                    try
                    {
                        // Decryption and parsing share one try block, so a failure in either is
                        // logged and returned as Error with the exception text.
                        PostData = DecryptUsingCertificate(PostData, EncryptionMode.Other);
                        dynamic jObject = JsonConvert.DeserializeObject<dynamic>(PostData);
                        decryptedStatus = jObject.RESPONSE;
                        TransactionStatus = jObject.STATUS;
                        utrno = jObject.UTRNUMBER;
                    }
                    catch (Exception ex)
                    {
                        ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "********ICICI " + ex.Message, "ICIC");
                        return new IntegrationRetObject(IntegrationReturnCode.Error, ex.Message);
                    }

                    // Both RESPONSE and STATUS must equal "Success" in any letter case. A reply
                    // lacking either field is not a success.
                    if ((decryptedStatus ?? "").ToUpper() == ("Success").ToUpper() && (TransactionStatus ?? "").ToUpper() == ("Success").ToUpper())
                    {
                        // The full decrypted reply is logged only on the success path.
                        ABLogger.LogInfo(MethodBase.GetCurrentMethod(), "*****ICICI-Int : Transaction : Response Decrypted : " + PostData, "ICIC");
                        IntegrationRetObject retObj = new IntegrationRetObject(IntegrationReturnCode.Ok, utrno);
                        return retObj;
                    }
                    else
                    {
                        // This message is the raw STATUS field, which is null when the reply has
                        // no STATUS.
                        return new IntegrationRetObject(IntegrationReturnCode.Error, TransactionStatus);
                    }
                }
            }
            /// <summary>
            /// Requests are enquired one after another. A failed enquiry becomes an entry in the
            /// result list and does not stop the loop.
            /// </summary>
            public static IntegrationRetObject Payment_TransactionStatus(List<PaymentTransactionRequest> lstInfo)
            {
                // A null or empty list is the only case where the batch as a whole returns Error.
                if (lstInfo == null || lstInfo.Count <= 0)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: lstInfo");
                }

                // These Error values are overwritten after the loop, so any non-empty list yields
                // Ok. Per-transaction failures show only inside the table.
                IntegrationRetObject retObj = new IntegrationRetObject(IntegrationReturnCode.Error, "Error");
                List<PaymentTransactionStatusResponse> lstStatus = new List<PaymentTransactionStatusResponse>();

                foreach (PaymentTransactionRequest req in lstInfo)
                {
                    IntegrationRetObject iObj = TransactionEnquiry(req);

                    PaymentTransactionStatusResponse resp = new PaymentTransactionStatusResponse();
                    resp.ReturnCode = iObj.ReturnCode;
                    resp.transaction_id = req.transaction_id;

                    if (iObj.ReturnCode == IntegrationReturnCode.Ok)
                    {
                        resp.error_message = "Success";
                        // TransactionEnquiry puts the UTR number in Message when it succeeds.
                        resp.utr_no = iObj.Message;
                    }
                    else
                    {
                        resp.error_message = iObj.Message;
                    }

                    lstStatus.Add(resp);

                }

                // Entries keep input order, and duplicate requests each get their own entry.
                retObj.JsonDataTable = IntegrationConvert.ClassToJson(lstStatus);
                retObj.Message = "";
                retObj.ReturnCode = IntegrationReturnCode.Ok;
                return retObj;

            }
        }
    }
}

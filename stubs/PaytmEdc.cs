// Stand-in for the PayTM EDC card-terminal gateway (https://securegw-edc.paytm.in and
// https://securegw-stage.paytm.in, /ecr/payment/request and /ecr/V2/payment/status) and for the
// terminal behind it. The gateway checks the head's checksum with Paytm.Checksum and the merchant key
// seeded for paytmMid and records each sale for its terminal. The terminal is a plain stand-in: a
// sale stays unpaid until a test calls Pay.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class PaytmEdc
    {
        static Dictionary<string, string> m_MerchantKeys = new Dictionary<string, string>();
        // Key: host|paytmMid|merchantTransactionId.
        public static Dictionary<string, JObject> m_Sales = new Dictionary<string, JObject>();

        public static void Seed(string host, string paytm_mid, string merchant_key)
        {
            m_MerchantKeys[host + "|" + paytm_mid] = merchant_key;
        }

        public static void Reset()
        {
            m_MerchantKeys.Clear();
            m_Sales.Clear();
        }

        /// <summary>The customer pays the sale on the terminal, by card.</summary>
        public static void Pay(string host, string paytm_mid, string merchant_transaction_id)
        {
            var sale = m_Sales[host + "|" + paytm_mid + "|" + merchant_transaction_id];
            int n = m_Sales.Count;
            sale["paid"] = true;
            // A real terminal reports the card and authorisation of the actual payment. This stub
            // writes a fixed masked card number and builds the acquirement id, reference number
            // and auth code from the count of recorded sales.
            sale["acquirementId"] = "ACQ" + n.ToString("0000000");
            sale["retrievalReferenceNo"] = "RRN" + n.ToString("000000000");
            sale["authCode"] = n.ToString("000000");
            sale["payMethod"] = "CARD";
            sale["issuerMaskCardNo"] = "4111 XXXX XXXX 1111";
        }

        static StandInReply Reply(JObject body, string code, string msg)
        {
            body["resultInfo"] = new JObject { ["resultStatus"] = code == "F" ? "FAIL" : "SUCCESS", ["resultCode"] = code, ["resultCodeId"] = code == "F" ? "0001" : "0000", ["resultMsg"] = msg };
            return StandInReply.Json(new JObject { ["head"] = new JObject { ["responseTimeStamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["channelId"] = "EDC", ["version"] = "3.1" }, ["body"] = body });
        }

        public static StandInReply Handle(StandInRequest r)
        {
            JObject req = JObject.Parse(r.Text);
            var body = (JObject)req["body"];
            string mid = (string)body["paytmMid"], mtid = (string)body["merchantTransactionId"];
            var ret = new JObject { ["paytmMid"] = mid, ["paytmTid"] = body["paytmTid"], ["merchantTransactionId"] = mtid };
            string key;
            var fields = body.Properties().ToDictionary(p => p.Name, p => (string)p.Value);
            if (!m_MerchantKeys.TryGetValue(r.Host + "|" + mid, out key) || !Paytm.Checksum.verifySignature(fields, key, (string)req["head"]["checksum"]))
                return Reply(ret, "F", "Checksum provided is invalid");

            string id = r.Host + "|" + mid + "|" + mtid;
            JObject sale;
            if (r.Path.EndsWith("/payment/request"))
            {
                long paise;
                if (!long.TryParse((string)body["transactionAmount"], out paise) || paise <= 0)
                    return Reply(ret, "F", "Invalid transactionAmount");
                if (m_Sales.ContainsKey(id))
                    return Reply(ret, "F", "Duplicate merchantTransactionId");
                m_Sales[id] = (JObject)body.DeepClone();
                return Reply(ret, "A", "ACCEPTED_SUCCESS");
            }
            if (!r.Path.EndsWith("/payment/status"))
                return StandInReply.Text("Not Found", 404);
            if (!m_Sales.TryGetValue(id, out sale))
                return Reply(ret, "F", "Transaction not found");
            if (sale["paid"] == null)
                return Reply(ret, "F", "Payment pending on terminal");
            var paid = (JObject)sale.DeepClone();
            paid.Remove("paid");
            return Reply(paid, "S", "SUCCESS");
        }
    }
}

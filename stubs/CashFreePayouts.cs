// Stand-in for the CashFree payouts API (https://payout-api.cashfree.com/payout/v1/...): authorize
// issues a token for a seeded client id and secret, and the other calls, made with a live token in
// Authorization, work on that client's seeded balance and beneficiaries. Replies carry status
// SUCCESS or ERROR with a message.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class CashFreePayouts
    {
        public class Client
        {
            public string secret;
            public double balance;
            public Dictionary<string, JObject> beneficiaries = new Dictionary<string, JObject>();
            public List<JObject> transfers = new List<JObject>();
        }

        public static Dictionary<string, Client> m_Clients = new Dictionary<string, Client>();
        static Dictionary<string, Tuple<string, DateTime>> m_Tokens = new Dictionary<string, Tuple<string, DateTime>>();
        static int m_Counter;

        public static Client Seed(string client_id, string secret, double balance)
        {
            return m_Clients[client_id] = new Client { secret = secret, balance = balance };
        }

        public static void Reset()
        {
            m_Clients.Clear();
            m_Tokens.Clear();
        }

        static StandInReply Reply(bool ok, string message, object data = null)
        {
            return StandInReply.Json(new { status = ok ? "SUCCESS" : "ERROR", subCode = ok ? "200" : "422", message, data });
        }

        public static StandInReply Handle(StandInRequest r)
        {
            string api = r.Path.Substring(r.Path.LastIndexOf('/') + 1);
            Client client;
            if (api == "authorize")
            {
                string id = r.Headers["X-Client-Id"] ?? "";
                if (r.Method != "POST" || !m_Clients.TryGetValue(id, out client) || client.secret != r.Headers["X-Client-Secret"])
                    return Reply(false, "Invalid clientId and clientSecret combination");
                string token = Guid.NewGuid().ToString("N");
                m_Tokens[token] = Tuple.Create(id, DateTime.Now.AddMinutes(5));
                return Reply(true, "Token generated", new { token, expiry = 300 });
            }

            string auth = (r.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            Tuple<string, DateTime> live;
            if (!m_Tokens.TryGetValue(auth, out live) || live.Item2 < DateTime.Now)
                return Reply(false, "Token is not valid");
            client = m_Clients[live.Item1];
            bool get = api == "getBalance" || api == "getBeneId";
            if (r.Method != (get ? "GET" : "POST"))
                return Reply(false, "Method not allowed for " + api);
            JObject body = get ? null : JObject.Parse(r.Text);

            switch (api)
            {
                case "getBalance":
                    return Reply(true, "Ledger balance for the account", new { balance = client.balance.ToString("0.00"), availableBalance = client.balance.ToString("0.00") });
                case "selfWithdrawal":
                    double amount = (double)body["amount"];
                    if (amount <= 0 || amount > client.balance)
                        return Reply(false, "Insufficient balance for withdrawal");
                    client.balance -= amount;
                    return Reply(true, "Withdrawal request successful");
                case "addBeneficiary":
                    string beneId = (string)body["beneId"];
                    if (string.IsNullOrEmpty(beneId) || string.IsNullOrEmpty((string)body["name"]))
                        return Reply(false, "beneId and name are required");
                    if (client.beneficiaries.ContainsKey(beneId))
                        return Reply(false, "Beneficiary Id already exists");
                    client.beneficiaries[beneId] = body;
                    return Reply(true, "Beneficiary added successfully");
                case "getBeneId":
                    foreach (var b in client.beneficiaries)
                        if ((string)b.Value["bankAccount"] == r.Query["bankAccount"] && (string)b.Value["ifsc"] == r.Query["ifsc"])
                            return Reply(true, "Beneficiary id found", new { beneId = b.Key });
                    return Reply(false, "Beneficiary does not exist");
                case "requestTransfer":
                    JObject bene;
                    if (!client.beneficiaries.TryGetValue((string)body["beneId"] ?? "", out bene))
                        return Reply(false, "Beneficiary does not exist");
                    double pay = (double)body["amount"];
                    if (pay <= 0 || pay > client.balance)
                        return Reply(false, "Insufficient balance for transfer");
                    client.balance -= pay;
                    client.transfers.Add(body);
                    m_Counter++;
                    return Reply(true, "Transfer completed successfully", new { referenceId = (10000 + m_Counter).ToString(), utr = "CFUTR" + m_Counter.ToString("000000"), acknowledged = 1 });
            }
            return Reply(false, "Unknown api " + api);
        }
    }
}

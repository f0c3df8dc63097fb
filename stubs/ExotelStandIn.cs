// Stand-in for the Exotel call API (https://api.exotel.in): click-to-call records a call for an
// account seeded by the test, after checking its API key and token (Basic auth, asked for with a
// 401 challenge as the real service does), and the call log answers the recorded calls created in
// the asked range, a page at a time, with the next page's address in Metadata.NextPageUri.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Stubs
{
    public static class ExotelStandIn
    {
        class Account
        {
            public string api_key;
            public string api_token;
            public List<Dictionary<string, string>> calls = new List<Dictionary<string, string>>();
        }

        static readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();

        public static int PageSize = 50;

        public static void Seed(string account_sid, string api_key, string api_token)
        {
            m_Accounts[account_sid] = new Account { api_key = api_key, api_token = api_token };
        }

        /// <summary>Moves a recorded call's creation time, as if it had been made then.</summary>
        public static void SetDateCreated(string account_sid, string call_sid, DateTime created)
        {
            m_Accounts[account_sid].calls.First(c => c["Sid"] == call_sid)["DateCreated"] = created.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static StandInReply Handle(StandInRequest r)
        {
            // /v1/Accounts/<sid>/Calls[/connect]
            string[] parts = Uri.UnescapeDataString(r.Path).Trim('/').Split('/');
            Account account;
            if (parts.Length < 4 || parts[1] != "Accounts" || parts[3] != "Calls" || !m_Accounts.TryGetValue(parts[2], out account))
                return StandInReply.Json(new { RestException = new { Status = 404, Message = "Not found" } }, 404);

            string auth = r.Headers["Authorization"];
            if (auth == null || !auth.StartsWith("Basic "))
            {
                var challenge = StandInReply.Json(new { RestException = new { Status = 401, Message = "Authentication is required" } }, 401);
                challenge.Headers["WWW-Authenticate"] = "Basic realm=\"Exotel\"";
                return challenge;
            }
            if (Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))) != account.api_key + ":" + account.api_token)
                return StandInReply.Json(new { RestException = new { Status = 403, Message = "Authentication failed" } }, 403);

            if (r.Method == "POST" && parts.Length == 5 && parts[4] == "connect")
            {
                var form = r.Form;
                if (string.IsNullOrWhiteSpace(form["From"]) || string.IsNullOrWhiteSpace(form["To"]))
                    return StandInReply.Json(new { RestException = new { Status = 400, Message = "From and To are required" } }, 400);
                var call = new Dictionary<string, string>
                {
                    { "Sid", Guid.NewGuid().ToString("N") },
                    { "From", form["From"] },
                    { "To", form["To"] },
                    { "PhoneNumberSid", form["CallerID"] },
                    { "Status", "in-progress" },
                    { "StatusCallback", form["StatusCallback"] },
                    { "DateCreated", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }
                };
                account.calls.Add(call);
                return StandInReply.Json(new { Call = call });
            }

            if (r.Method == "GET" && parts.Length == 4)
            {
                // DateCreated=gte:<from>;lte:<to>
                DateTime from = DateTime.MinValue, to = DateTime.MaxValue;
                foreach (string cond in (r.Query["DateCreated"] ?? "").Split(';'))
                {
                    if (cond.StartsWith("gte:"))
                        from = DateTime.ParseExact(cond.Substring(4), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    else if (cond.StartsWith("lte:"))
                        to = DateTime.ParseExact(cond.Substring(4), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                var calls = account.calls.Where(c =>
                {
                    var created = DateTime.ParseExact(c["DateCreated"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    return created >= from && created <= to;
                }).ToList();
                int page = string.IsNullOrEmpty(r.Query["Page"]) ? 0 : int.Parse(r.Query["Page"]);
                string next = null;
                if ((page + 1) * PageSize < calls.Count)
                    next = "/v1/Accounts/" + parts[2] + "/Calls?DateCreated=" + Uri.EscapeDataString(r.Query["DateCreated"] ?? "") + "&Page=" + (page + 1);
                return StandInReply.Json(new
                {
                    Metadata = new { Total = calls.Count, Page = page, PageSize, NextPageUri = next },
                    Calls = calls.Skip(page * PageSize).Take(PageSize)
                });
            }
            return StandInReply.Json(new { RestException = new { Status = 405, Message = "Method not allowed" } }, 405);
        }
    }
}

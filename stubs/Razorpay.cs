// Stand-in for Razorpay: the invoices API (https://api.razorpay.com/v1/invoices/, Basic auth with a
// seeded key id and secret) and the IFSC look-up (https://ifsc.razorpay.com/<code>), which answers
// from the small table of sample branches below; an unknown code answers 404 {"error":"Not Found"}.
using System;
using System.Collections.Generic;
using System.Text;

namespace Stubs
{
    public static class Razorpay
    {
        static Dictionary<string, string> m_Keys = new Dictionary<string, string>();
        public static List<Dictionary<string, object>> m_Invoices = new List<Dictionary<string, object>>();

        static readonly string[][] m_IFSC =
        {
            // IFSC, BANK, BRANCH, ADDRESS, CITY, DISTRICT, STATE, MICR
            new[] { "SBIN0000300", "State Bank of India", "Mumbai Main Branch", "Fort, Mumbai 400001", "Mumbai", "Mumbai", "Maharashtra", "400002000" },
            new[] { "HDFC0000240", "HDFC Bank", "Pune Camp", "Camp, Pune 411001", "Pune", "Pune", "Maharashtra", "411240002" },
            new[] { "ICIC0000104", "ICICI Bank", "Bengaluru MG Road", "MG Road, Bengaluru 560001", "Bengaluru", "Bengaluru Urban", "Karnataka", "560229002" },
        };

        public static void Seed(string key_id, string key_secret)
        {
            m_Keys[key_id] = key_secret;
        }

        public static void Reset()
        {
            m_Keys.Clear();
            m_Invoices.Clear();
        }

        public static StandInReply HandleIFSC(StandInRequest r)
        {
            string code = r.Path.Trim('/').ToUpperInvariant();
            foreach (var b in m_IFSC)
                if (b[0] == code)
                    return StandInReply.Json(new { IFSC = b[0], BANK = b[1], BRANCH = b[2], ADDRESS = b[3], CITY = b[4], DISTRICT = b[5], STATE = b[6], MICR = b[7] });
            return StandInReply.Json(new { error = "Not Found" }, 404);
        }

        static StandInReply Error(int status, string description)
        {
            return StandInReply.Json(new { error = new { code = "BAD_REQUEST_ERROR", description } }, status);
        }

        public static StandInReply HandleApi(StandInRequest r)
        {
            string[] auth = null;
            string header = r.Headers["Authorization"] ?? "";
            if (header.StartsWith("Basic "))
                auth = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2);
            string secret;
            if (auth == null || auth.Length < 2 || !m_Keys.TryGetValue(auth[0], out secret) || secret != auth[1])
                return Error(401, "The api key provided is invalid");
            // Only creating an invoice is answered. Fetching, listing or cancelling invoices,
            // which the real API serves, gets a 400 error here.
            if (r.Method != "POST" || r.Path.TrimEnd('/') != "/v1/invoices")
                return Error(400, "The requested URL was not found on the server.");

            var form = r.Form;
            long amount;
            if (!long.TryParse(form["amount"], out amount) || amount < 100)
                return Error(400, "The amount must be atleast INR 1.00");
            // Ids and short URLs here come from a running count, so they follow each other. Real
            // Razorpay gives random alphanumeric ids.
            int n = m_Invoices.Count + 1;
            var invoice = new Dictionary<string, object>
            {
                ["id"] = "inv_" + n.ToString("D14"), ["order_id"] = "order_" + n.ToString("D14"),
                ["short_url"] = "https://rzp.io/i/" + n.ToString("x6"), ["status"] = "issued", ["amount"] = amount,
                ["type"] = form["type"], ["description"] = form["description"], ["callback_url"] = form["callback_url"]
            };
            m_Invoices.Add(invoice);
            return StandInReply.Json(invoice);
        }
    }
}

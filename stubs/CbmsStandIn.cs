// Stand-in for Nepal's CBMS bill API (http://43.245.85.152:9050): /api/bill and /api/billreturn take
// a bill as JSON and answer one code: 200 saved, 100 credentials do not match, 101 bill (or return)
// already exists, 104 model invalid. Tests seed the API users; saved bills live in memory.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class CbmsStandIn
    {
        static readonly Dictionary<string, string> m_Users = new Dictionary<string, string>();
        // key seller_pan|fiscal_year|invoice number, value the bill as it was posted
        public static readonly Dictionary<string, JObject> m_Bills = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, JObject> m_Returns = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);

        public static void Reset()
        {
            m_Users.Clear(); m_Bills.Clear(); m_Returns.Clear();
        }

        public static void SeedUser(string user_name, string password)
        {
            m_Users[user_name] = password;
        }

        static StandInReply Code(int code)
        {
            return StandInReply.Json(code);
        }

        public static StandInReply Handle(StandInRequest r)
        {
            bool is_return = r.Path == "/api/billreturn";
            if (r.Method != "POST" || (!is_return && r.Path != "/api/bill"))
                return StandInReply.Text("unknown address " + r.Path, 404);
            JObject b;
            try { b = JObject.Parse(r.Text); }
            catch (Exception) { return Code(104); }

            string pwd;
            if (!m_Users.TryGetValue((string)b["username"] ?? "", out pwd) || pwd != (string)b["password"])
                return Code(100);

            string seller_pan = (string)b["seller_pan"], fiscal_year = (string)b["fiscal_year"];
            string number = (string)b[is_return ? "credit_note_number" : "invoice_number"];
            string date = (string)b[is_return ? "credit_note_date" : "invoice_date"];
            if (string.IsNullOrWhiteSpace(seller_pan) || string.IsNullOrWhiteSpace(fiscal_year) || string.IsNullOrWhiteSpace(number)
                || string.IsNullOrWhiteSpace(date) || string.IsNullOrWhiteSpace((string)b["buyer_name"]) || b["total_sales"] == null)
                return Code(104);
            // A return must name a bill already saved.
            if (is_return && !m_Bills.ContainsKey(seller_pan + "|" + fiscal_year + "|" + (string)b["ref_invoice_number"]))
                return Code(104);

            Dictionary<string, JObject> saved = is_return ? m_Returns : m_Bills;
            string key = seller_pan + "|" + fiscal_year + "|" + number;
            if (saved.ContainsKey(key))
                return Code(101);
            saved[key] = b;
            return Code(200);
        }
    }
}

// Stand-in for the TaxPro GSP in front of the GST portal, at the addresses TaxPro.getUrl builds:
// https://einvapi.charteredinfo.com (e-way bill login, generate, detail, cancel and the e-way bill
// PDF renderer) and https://gstapi.charteredinfo.com (GSTR-3B save and file). Accounts, tokens,
// bills and returns live in memory; tests seed the ASP credentials and the taxpayer accounts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class GspStandIn
    {
        class Session
        {
            public string gstin;
            public string user_name;
        }

        class Bill
        {
            public string gstin;
            public string eway_bill_no;
            public DateTime eway_bill_date;
            public DateTime valid_upto;
            public DateTime cancel_date;
            public JObject body;
        }

        const string m_DateFormat = "dd/MM/yyyy hh:mm:ss tt";
        static readonly Dictionary<string, string> m_Asp = new Dictionary<string, string>();
        // key gstin|username, value the e-way bill password
        static readonly Dictionary<string, string> m_Accounts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Session> m_Sessions = new Dictionary<string, Session>();
        static readonly Dictionary<string, Bill> m_Bills = new Dictionary<string, Bill>();
        // key gstin|ret_period
        static readonly Dictionary<string, string> m_Returns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> m_Filed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly Random m_Random = new Random();

        public static void Reset()
        {
            m_Asp.Clear(); m_Accounts.Clear(); m_Sessions.Clear(); m_Bills.Clear(); m_Returns.Clear(); m_Filed.Clear();
        }

        public static void SeedAsp(string aspid, string password)
        {
            m_Asp[aspid] = password;
        }

        public static void SeedAccount(string gstin, string user_name, string eway_password)
        {
            m_Accounts[gstin + "|" + user_name] = eway_password;
        }

        /// <summary>A GST-portal session for the return calls, as the OTP login leaves one.</summary>
        public static string OpenSession(string gstin, string user_name)
        {
            string token = Guid.NewGuid().ToString("N");
            m_Sessions[token] = new Session { gstin = gstin, user_name = user_name };
            return token;
        }

        public static bool Filed(string gstin, string ret_period)
        {
            return m_Filed.Contains(gstin + "|" + ret_period);
        }

        static StandInReply Error(int code, string message)
        {
            return StandInReply.Json(new { status = 0, error = new { errorCodes = code, message = message } });
        }

        static bool AspOk(StandInRequest r)
        {
            string pwd;
            return m_Asp.TryGetValue(r.Query["aspid"] ?? "", out pwd) && pwd == r.Query["password"];
        }

        /// <summary>
        /// In this stub, sessions never lapse, and Reset is the only thing that removes them; the
        /// e-way bill system and the GST portal expire their auth tokens after a fixed time.
        /// </summary>
        static bool TokenOk(StandInRequest r)
        {
            Session s;
            return m_Sessions.TryGetValue(r.Query["authtoken"] ?? "", out s)
                && string.Equals(s.gstin, r.Query["gstin"], StringComparison.OrdinalIgnoreCase)
                && string.Equals(s.user_name, r.Query["username"], StringComparison.OrdinalIgnoreCase);
        }

        public static StandInReply EInvApi(StandInRequest r)
        {
            if (!AspOk(r))
                return Error(100, "Invalid aspid or password");
            string action = r.Query["action"] ?? "";
            if (r.Path == "/v1.03/dec/auth" && action == "ACCESSTOKEN")
            {
                string pwd;
                if (!m_Accounts.TryGetValue(r.Query["gstin"] + "|" + r.Query["username"], out pwd) || pwd != r.Query["ewbpwd"])
                    return Error(108, "Invalid login credentials");
                return StandInReply.Json(new { status = 1, authtoken = OpenSession(r.Query["gstin"], r.Query["username"]) });
            }
            if (r.Path == "/aspapi/v1.0/printewb")
                return Print(r);
            if (r.Path != "/v1.03/dec/ewayapi")
                return StandInReply.Text("unknown address " + r.Path, 404);
            if (!TokenOk(r))
                return Error(238, "Invalid auth token");
            if (action == "GENEWAYBILL" && r.Method == "POST")
                return Generate(r);
            if (action == "GetEwayBill" && r.Method == "GET")
            {
                Bill b;
                if (!m_Bills.TryGetValue(r.Query["ewbNo"] ?? "", out b) || b.gstin != r.Query["gstin"])
                    return Error(325, "Could not retrieve data");
                var d = (JObject)b.body.DeepClone();
                d["ewbNo"] = b.eway_bill_no;
                d["ewayBillDate"] = b.eway_bill_date.ToString(m_DateFormat, CultureInfo.InvariantCulture);
                d["validUpto"] = b.valid_upto.ToString(m_DateFormat, CultureInfo.InvariantCulture);
                d["status"] = b.cancel_date == DateTime.MinValue ? "ACT" : "CNL";
                return StandInReply.Json(d);
            }
            if (action == "CANEWB" && r.Method == "POST")
            {
                var body = JObject.Parse(r.Text);
                Bill b;
                if (!m_Bills.TryGetValue((string)body["ewbNo"] ?? "", out b) || b.gstin != r.Query["gstin"])
                    return Error(312, "This eway bill is either not generated by you or cancelled");
                if (b.cancel_date != DateTime.MinValue)
                    return Error(312, "This eway bill is either not generated by you or cancelled");
                if ((int?)body["cancelRsnCode"] == null)
                    return Error(313, "Cancel reason code is required");
                // There is no age check here, so this stub cancels a bill of any age, whereas the
                // e-way bill system allows cancellation only within 24 hours of generation.
                b.cancel_date = DateTime.Now;
                return StandInReply.Json(new { ewayBillNo = b.eway_bill_no, cancelDate = b.cancel_date.ToString(m_DateFormat, CultureInfo.InvariantCulture) });
            }
            return Error(101, "Invalid action " + action);
        }

        static StandInReply Generate(StandInRequest r)
        {
            JObject body;
            try { body = JObject.Parse(r.Text); }
            catch (Exception) { return Error(102, "Invalid json"); }
            string gstin = (string)body["userGstin"] ?? (string)body["fromGstin"];
            string doc_no = (string)body["docNo"];
            var items = body["itemList"] as JArray;
            if (string.IsNullOrWhiteSpace(gstin) || gstin != r.Query["gstin"])
                return Error(208, "Invalid or missing userGstin");
            if (string.IsNullOrWhiteSpace(doc_no))
                return Error(209, "Document number is missing");
            if (items == null || items.Count == 0)
                return Error(210, "Item list is empty");
            if (m_Bills.Values.Any(x => x.gstin == gstin && x.cancel_date == DateTime.MinValue && (string)x.body["docNo"] == doc_no && (string)x.body["docType"] == (string)body["docType"]))
                return Error(604, "An e-way bill is already generated for this document");

            string no;
            do
                no = m_Random.Next(100000, 999999).ToString() + m_Random.Next(0, 999999).ToString("D6");
            while (m_Bills.ContainsKey(no));
            // One day for each 200 km or part of it; the first day runs to midnight after the day of generation.
            int days = Math.Max(1, (int)Math.Ceiling(((double?)body["transDistance"] ?? 0) / 200));
            var now = DateTime.Now;
            var b = new Bill { gstin = gstin, eway_bill_no = no, eway_bill_date = now, valid_upto = now.Date.AddDays(days + 1).AddSeconds(-1), body = body };
            m_Bills[no] = b;
            return StandInReply.Json(new
            {
                ewayBillNo = no,
                ewayBillDate = b.eway_bill_date.ToString(m_DateFormat, CultureInfo.InvariantCulture),
                validUpto = b.valid_upto.ToString(m_DateFormat, CultureInfo.InvariantCulture)
            });
        }

        /// <summary>The renderer: a plain one-page PDF naming the bill in the posted detail.</summary>
        static StandInReply Print(StandInRequest r)
        {
            JObject d;
            try { d = JObject.Parse(r.Text); }
            catch (Exception) { return StandInReply.Text("bill detail expected", 400); }
            string no = (string)d["ewbNo"];
            if (string.IsNullOrWhiteSpace(no))
                return StandInReply.Text("bill detail expected", 400);
            string text = "E-Way Bill No " + no + "  Doc " + (string)d["docNo"] + "  Valid upto " + (string)d["validUpto"];
            string stream = "BT /F1 14 Tf 50 780 Td (" + text.Replace("\\", "").Replace("(", "").Replace(")", "") + ") Tj ET";
            var objs = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + stream.Length + " >>\nstream\n" + stream + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objs.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objs.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets)
                pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objs.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return new StandInReply { ContentType = "application/pdf", Body = Encoding.ASCII.GetBytes(pdf.ToString()) };
        }

        public static StandInReply GstApi(StandInRequest r)
        {
            if (r.Path == "/taxpayerapi/dec/v0.3/returns/gstr3b" && r.Query["action"] == "RETSAVE" && r.Method == "PUT")
            {
                if (!AspOk(r))
                    return Error(100, "Invalid aspid or password");
                if (!TokenOk(r))
                    return Error(238, "Invalid auth token");
                JObject body;
                try { body = JObject.Parse(r.Text); }
                catch (Exception) { return Error(102, "Invalid json"); }
                if ((string)body["gstin"] != r.Query["gstin"] || (string)body["ret_period"] != r.Query["ret_period"])
                    return Error(405, "GSTIN or return period does not match the request");
                m_Returns[r.Query["gstin"] + "|" + r.Query["ret_period"]] = r.Text;
                return StandInReply.Json(new { status = 1, data = new { reference_id = Guid.NewGuid().ToString() } });
            }
            // Filing here needs no signed payload; the GST portal files a return only with a DSC
            // or EVC signature.
            if (r.Path == "/taxpayerapi/dec/v0.3/returns/gstr3b" && r.Query["action"] == "RETFILE" && r.Method == "GET")
            {
                if (!AspOk(r))
                    return Error(100, "Invalid aspid or password");
                if (!TokenOk(r))
                    return Error(238, "Invalid auth token");
                string key = r.Query["gstin"] + "|" + r.Query["ret_period"];
                if (!m_Returns.ContainsKey(key))
                    return Error(404, "No saved return for this period");
                if (!m_Filed.Add(key))
                    return Error(409, "Return already filed");
                return StandInReply.Json(new { status = 1, data = new { ack_num = "AA" + r.Query["gstin"].Substring(0, 2) + r.Query["ret_period"] + m_Random.Next(100000, 999999) } });
            }
            return StandInReply.Text("unknown address " + r.Path, 404);
        }
    }
}

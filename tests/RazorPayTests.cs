/*
 * Checks RazorPayIntegration against Razorpay, seeded with one key id and secret: invoice
 * creation, callback signature checks, and IFSC lookup. The signature check is exercised in two
 * forms, one taking the four callback fields and one taking the full callback URL. Each form is
 * expected to accept only a signature computed with the secret over exactly those fields.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace Integration.Tests
{
    public class RazorPayTests
    {
        public RazorPayTests()
        {
            StandInServer.Install();
            Razorpay.Reset();
            Razorpay.Seed("rzp_test_K1", "rzp-secret");
        }

        [Fact]
        public void GenerateInvoice_returns_the_new_link()
        {
            // The amount 149.995 is expected to reach the gateway as 15000, in paise. The returned
            // id, order id and short URL must match the single invoice recorded.
            var r = RazorPayIntegration.GenerateInvoice("AB7", "rzp_test_K1", "rzp-secret", "V1", "S-1", 149.995, "Bill S-1");
            Assert.True(r.Success, r.ErrorMessage);
            var inv = Razorpay.m_Invoices.Single();
            Assert.Equal(inv["id"], r.id);
            Assert.Equal(inv["order_id"], r.order_id);
            Assert.Equal(inv["short_url"], r.short_url);
            Assert.Equal(15000L, inv["amount"]);
            // The first argument travels back in the callback URL as the abid parameter.
            Assert.EndsWith("abid=AB7", (string)inv["callback_url"]);
        }

        [Fact]
        public void GenerateInvoice_with_a_wrong_secret_fails()
        {
            // A wrong secret is refused, and no invoice is recorded.
            Assert.False(RazorPayIntegration.GenerateInvoice("AB7", "rzp_test_K1", "wrong", "V1", "S-1", 100, "Bill").Success);
            Assert.Empty(Razorpay.m_Invoices);
        }

        [Fact]
        public void VerifySignature_accepts_the_gateways_signature_only()
        {
            string sig;
            // HMAC-SHA256 keyed with the secret over invoice id, receipt, status and payment id
            // joined by '|', written as lowercase hex without dashes.
            using (var h = new HMACSHA256(Encoding.ASCII.GetBytes("rzp-secret")))
                sig = BitConverter.ToString(h.ComputeHash(Encoding.ASCII.GetBytes("inv_1|R-9|paid|pay_5"))).Replace("-", "").ToLower();
            Assert.True(RazorPayIntegration.VerifySignature("inv_1", "R-9", "paid", "pay_5", sig, "rzp-secret"));
            // Changing only the payment id makes the same signature fail.
            Assert.False(RazorPayIntegration.VerifySignature("inv_1", "R-9", "paid", "pay_6", sig, "rzp-secret"));

            // In the URL form the four fields and the signature are read from the query string.
            string url = "https://erp.example/cb?razorpay_invoice_id=inv_1&razorpay_invoice_receipt=R-9&razorpay_invoice_status=paid&razorpay_payment_id=pay_5&razorpay_signature=";
            Assert.Equal("Call from RazorPay", RazorPayIntegration.VerifySignature(url + sig, "rzp-secret"));
            // Replace changes every occurrence of the first hex character, to 'b' if it is 'a' and
            // to 'a' otherwise, so the signature differs and the call counts as spam.
            Assert.Equal("Spam call", RazorPayIntegration.VerifySignature(url + sig.Replace(sig[0], sig[0] == 'a' ? 'b' : 'a'), "rzp-secret"));
        }

        [Fact]
        public void GetIFSCDetail_finds_the_branch_and_reports_an_unknown_code()
        {
            // The lookup takes no credentials; branch fields come back in JsonDataTable under
            // upper-case keys.
            var ret = RazorPayIntegration.GetIFSCDetail("HDFC0000240");
            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            Assert.Equal("Pune Camp", (string)JObject.Parse(ret.JsonDataTable)["BRANCH"]);

            ret = RazorPayIntegration.GetIFSCDetail("XXXX0000001");
            Assert.Equal(IntegrationReturnCode.Error, ret.ReturnCode);
            Assert.Equal("Not Found", ret.Message);
        }
    }
}

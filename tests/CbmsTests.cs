/*
 * Tests Nepal CBMS bill posting against CbmsStandIn, which is reset and given one user before each
 * test. Bill builds the same bill each time with only the password varying, so a second post is a
 * duplicate.
 */
using System;
using Stubs;
using Xunit;
using NepalCBMS = Integration.GSPIntegrationService.NepalCBMS;

namespace Integration.Tests
{
    public class CbmsTests
    {
        public CbmsTests()
        {
            StandInServer.Install();
            CbmsStandIn.Reset();
            CbmsStandIn.SeedUser("acme_cbms", "Cbms@123");
        }

        static NepalCBMS.BillInput Bill(string password)
        {
            return new NepalCBMS.BillInput
            {
                username = "acme_cbms", password = password, seller_pan = "301234567", buyer_pan = "609876543",
                buyer_name = "बिटा स्टोर्स", fiscal_year = "2077.078", invoice_number = "S-1", invoice_date = "2077.10.15",
                total_sales = 1130, taxable_sales_vat = 1000, vat = 130, isrealtime = true, datetimeClient = new DateTime(2021, 1, 28)
            };
        }

        [Fact]
        public void PostBill_saves_the_bill()
        {
            var ret = NepalCBMS.PostBill(Bill("Cbms@123"));

            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            Assert.Equal("बिटा स्टोर्स", (string)CbmsStandIn.m_Bills["301234567|2077.078|S-1"]["buyer_name"]);
        }

        [Fact]
        public void PostBill_refuses_duplicate_bill_and_wrong_credentials()
        {
            NepalCBMS.PostBill(Bill("Cbms@123"));

            var again = NepalCBMS.PostBill(Bill("Cbms@123"));
            var wrong = NepalCBMS.PostBill(Bill("wrong"));

            // The wrong-password post repeats a bill that is already saved, yet it is expected to
            // get the credentials message, not the duplicate one.
            Assert.Equal(new[] { "Error: bill already exists", "Error: API credentials do not match" },
                new[] { again.ReturnCode + ": " + again.Message, wrong.ReturnCode + ": " + wrong.Message });
        }
    }
}

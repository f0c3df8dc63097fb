/*
 * Checks PayTM_EDC_Integration's sale and status calls against PaytmEdc. PaytmEdc is reset and
 * seeded with one merchant on a live and a staging host, each with its own key. is_production
 * picks the host: the tests expect true to reach the live host and false the staging one. A
 * checksum made with the other host's key is refused. Sales are recorded under
 * "host|mid|transaction id", and GetStatus reports success only after PaytmEdc.Pay marks the sale
 * paid.
 */
using Newtonsoft.Json.Linq;
using PayTMIntegration;
using Stubs;
using Xunit;
using Edc = Integration.PayTM_EDC_Integration;

namespace Integration.Tests
{
    public class PayTMEdcTests
    {
        const string Live = "securegw-edc.paytm.in", Stage = "securegw-stage.paytm.in";

        public PayTMEdcTests()
        {
            StandInServer.Install();
            PaytmEdc.Reset();
            PaytmEdc.Seed(Live, "MID1", "key-live");
            PaytmEdc.Seed(Stage, "MID1", "key-stage");
        }

        static IntegrationSetup Setup(bool production, string key)
        {
            return new IntegrationSetup { merchant_id = "MID1", terminal_id = "TID7", merchant_key = key, is_production = production };
        }

        static IntegrationRetObject Sale(string id, IntegrationSetup setup)
        {
            // The request says paytmMid "OTHER", yet sales are found under MID1, so the merchant
            // id is taken from the setup. "19.99" is expected to arrive as "1999".
            return Edc.SendSalesInfo(new Edc.SalesRequestInfo { merchantTransactionId = id, transactionAmount = "19.99", paytmMid = "OTHER" }, setup);
        }

        [Fact]
        public void SendSalesInfo_is_accepted_and_recorded_for_the_terminal()
        {
            var ret = Sale("S-1", Setup(true, "key-live"));
            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            Assert.Equal("A", (string)JObject.Parse(ret.JsonDataTable)["resultInfo"]["resultCode"]);
            var sale = PaytmEdc.m_Sales[Live + "|MID1|S-1"];
            // The terminal id recorded for the sale comes from the setup's terminal_id.
            Assert.Equal("TID7", (string)sale["paytmTid"]);
            Assert.Equal("1999", (string)sale["transactionAmount"]);
        }

        [Fact]
        public void GetStatus_answers_the_paid_sale()
        {
            var setup = Setup(false, "key-stage");
            Sale("S-2", setup);
            PaytmEdc.Pay(Stage, "MID1", "S-2");
            var ret = Edc.GetStatus(new Edc.StatusInfo { merchantTransactionId = "S-2" }, setup);
            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            var status = JObject.Parse(ret.JsonDataTable);
            Assert.Equal("S", (string)status["resultInfo"]["resultCode"]);
            Assert.Equal("1999", (string)status["transactionAmount"]);
            Assert.Equal("CARD", (string)status["payMethod"]);
        }

        [Fact]
        public void Wrong_key_unpaid_and_unknown_sales_are_errors()
        {
            // The live host with the staging key fails the checksum, and nothing is recorded.
            Assert.Equal("Error Checksum provided is invalid", Sale("S-3", Setup(true, "key-stage")).Message);
            Assert.Empty(PaytmEdc.m_Sales);

            var setup = Setup(true, "key-live");
            Sale("S-4", setup);
            // A sale that was sent but not paid is pending; a transaction id that was never sent
            // is not found.
            Assert.Equal("Error Payment pending on terminal", Edc.GetStatus(new Edc.StatusInfo { merchantTransactionId = "S-4" }, setup).Message);
            Assert.Equal("Error Transaction not found", Edc.GetStatus(new Edc.StatusInfo { merchantTransactionId = "S-9" }, setup).Message);
        }
    }
}

using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace Integration.Tests
{
    public class CashFreeTests
    {
        /// <summary>
        /// The credentials match the client seeded in the constructor; a new setup with another
        /// secret tests refusal.
        /// </summary>
        readonly CashFree.IntegrationSetup setup = new CashFree.IntegrationSetup { client_id = "CF-1", client_secret = "s3cret" };
        readonly CashFreePayouts.Client client;

        public CashFreeTests()
        {
            StandInServer.Install();
            CashFreePayouts.Reset();
            client = CashFreePayouts.Seed("CF-1", "s3cret", 5000);
            // B1's account number holds a space; GetBeneficieryID later passes it with the same
            // space to find it.
            client.beneficiaries["B1"] = JObject.FromObject(new { beneId = "B1", name = "Ravi", bankAccount = "0012 3456", ifsc = "SBIN0000300" });
        }

        [Fact]
        public void GetBalance_reads_the_clients_balance()
        {
            var ret = CashFree.GetBalance(setup);
            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            // The balance is expected back as text with two decimals: 5000 becomes "5000.00".
            Assert.Equal("5000.00", ret.JsonDataTable);
        }

        [Fact]
        public void SelfWithdrawl_lowers_the_balance()
        {
            Assert.Equal(IntegrationReturnCode.Ok, CashFree.SelfWithdrawl("W1", 1500.5, "to bank", setup).ReturnCode);
            // 5000 − 1500.5 = 3499.5 left on the client.
            Assert.Equal(3499.5, client.balance);
        }

        [Fact]
        public void AddBeneficiery_stores_the_beneficiary()
        {
            var info = new CashFree.AddBeneficieryInfo { beneId = "B2", name = "Asha Rané", bankAccount = "998877", ifsc = "HDFC0000240", phone = "9800000000" };
            Assert.Equal(IntegrationReturnCode.Ok, CashFree.AddBeneficiery(info, setup).ReturnCode);
            Assert.Equal("Asha Rané", (string)client.beneficiaries["B2"]["name"]);
            Assert.Equal("998877", (string)client.beneficiaries["B2"]["bankAccount"]);
        }

        [Fact]
        public void GetBeneficieryID_finds_the_id_by_account_and_ifsc()
        {
            var ret = CashFree.GetBeneficieryID("0012 3456", "SBIN0000300", setup);
            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            Assert.Equal("B1", ret.JsonDataTable);
        }

        [Fact]
        public void Transfer_pays_a_beneficiary_and_returns_its_reference()
        {
            var ret = CashFree.Transfer(new CashFree.TransferInfo { beneId = "B1", amount = 1200, transferId = "T1", transferMode = CashFree.TransferMode.upi, remarks = "salary" }, setup);
            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            var data = JObject.Parse(ret.JsonDataTable);
            Assert.False(string.IsNullOrEmpty((string)data["referenceId"]));
            Assert.False(string.IsNullOrEmpty((string)data["utr"]));
            // 5000 − 1200 = 3800, and the transfer mode enum is expected to be sent by its name,
            // "upi".
            Assert.Equal(3800, client.balance);
            Assert.Equal("upi", (string)client.transfers[0]["transferMode"]);
        }

        [Fact]
        public void Refusals_come_back_as_errors_with_the_gateways_message()
        {
            var bad = new CashFree.IntegrationSetup { client_id = "CF-1", client_secret = "wrong" };
            // Each refusal is expected as the gateway's message prefixed with "Error: ".
            Assert.Equal("Error: Invalid clientId and clientSecret combination", CashFree.GetBalance(bad).Message);

            // 5000.01 is one hundredth above the balance of 5000, so the withdrawal is refused.
            var ret = CashFree.SelfWithdrawl("W2", 5000.01, "too much", setup);
            Assert.Equal(IntegrationReturnCode.Error, ret.ReturnCode);
            Assert.Equal("Error: Insufficient balance for withdrawal", ret.Message);

            var dup = CashFree.AddBeneficiery(new CashFree.AddBeneficieryInfo { beneId = "B1", name = "Other" }, setup);
            Assert.Equal("Error: Beneficiary Id already exists", dup.Message);

            // Both a wrong IFSC and a null account number are expected to give the same not-found
            // message.
            Assert.Equal("Error: Beneficiary does not exist", CashFree.GetBeneficieryID("0012 3456", "HDFC0000240", setup).Message);
            Assert.Equal("Error: Beneficiary does not exist", CashFree.GetBeneficieryID(null, "SBIN0000300", setup).Message);
            ret = CashFree.Transfer(new CashFree.TransferInfo { beneId = "NOPE", amount = 10, transferId = "T2" }, setup);
            Assert.Equal("Error: Beneficiary does not exist", ret.Message);
            // None of the refused calls may move money, so the balance stays at the seeded 5000.
            Assert.Equal(5000, client.balance);
        }
    }
}

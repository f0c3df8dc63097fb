using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Stubs;
using Xunit;
using ICICI = Integration.BankIntegration.ICICI;

namespace Integration.Tests
{
    public class BankTests
    {
        /// <summary>
        /// Static and filled only when still null, so key generation and PEM writing happen once
        /// even though xUnit builds a new BankTests instance for every test.
        /// </summary>
        static AsymmetricCipherKeyPair m_Bank, m_Client;

        /// <summary>
        /// Writes the key object in PEM form to a fresh temp file and returns that file's path,
        /// which is what the ICICI path fields take.
        /// </summary>
        static string Pem(object key)
        {
            string path = Path.GetTempFileName();
            using (var w = new StreamWriter(path))
                new PemWriter(w).WriteObject(key);
            return path;
        }

        public BankTests()
        {
            StandInServer.Install();
            if (m_Bank == null)
            {
                var gen = new RsaKeyPairGenerator();
                gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
                m_Bank = gen.GenerateKeyPair();
                m_Client = gen.GenerateKeyPair();
                ICICI.m_BankCertificatePath = Pem(m_Bank.Public);
                ICICI.m_ClientPrivateKeyPath = Pem(m_Client);
            }
            // Set on every test because ICICI keeps it in a static that another test could have
            // changed.
            ICICI.m_APIKey = "icici-key";
            IciciBank.Seed("icici-key", m_Bank.Private, m_Client.Public);
            // The seeded ids have no dash while the tests ask for "TX-1001"; the expected results
            // show the lookup finds them all the same.
            IciciBank.SeedTransaction("TX1001", "SUCCESS", "UTR9001");
            IciciBank.SeedTransaction("TX1002", "PENDING", "");
            IciciBank.SeedTransaction("TX1003", null, "");
        }

        static ICICI.PaymentTransactionRequest Req(string id)
        {
            return new ICICI.PaymentTransactionRequest { corp_id = "CORP1", user_id = "USER1", urn = "URN1", Agregator = "AGGR1", transaction_id = id };
        }

        [Fact]
        public void TransactionEnquiry_returns_the_utr_of_a_successful_transaction()
        {
            var ret = ICICI.TransactionEnquiry(Req("TX-1001"));
            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            Assert.Equal("UTR9001", ret.Message);
        }

        [Fact]
        public void Payment_TransactionStatus_gives_one_result_per_item()
        {
            // Covers each seeded case plus one unknown id: SUCCESS gives "Success" with the UTR,
            // PENDING is passed through as the message, a null status gives empty text, and the
            // unseeded TX-9999 is expected as FAILURE.
            var ret = ICICI.Payment_TransactionStatus(new List<ICICI.PaymentTransactionRequest> { Req("TX-1001"), Req("TX-1002"), Req("TX-1003"), Req("TX-9999") });
            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            var items = JArray.Parse(ret.JsonDataTable).Select(i => (string)i["transaction_id"] + " " + (string)i["error_message"] + " " + (string)i["utr_no"]);
            Assert.Equal(new[] { "TX-1001 Success UTR9001", "TX-1002 PENDING ", "TX-1003  ", "TX-9999 FAILURE " }, items);

            // An empty request list is expected to be refused with Error rather than give an empty
            // Ok result.
            Assert.Equal(IntegrationReturnCode.Error, ICICI.Payment_TransactionStatus(new List<ICICI.PaymentTransactionRequest>()).ReturnCode);
        }

        [Fact]
        public void Axis_AES_round_trips_and_a_wrong_key_gives_empty()
        {
            // The Devanagari text checks that non-ASCII characters survive encryption and
            // decryption, and the wrong key is expected to give an empty string instead of
            // throwing.
            string enc = BankIntegration.Axis.doEncryptAES("{\"amount\":\"12.50\",\"ref\":\"नमस्ते\"}", "axis-key-2024");
            Assert.Equal("{\"amount\":\"12.50\",\"ref\":\"नमस्ते\"}", BankIntegration.Axis.doDecryptAES(enc, "axis-key-2024"));
            Assert.Equal("", BankIntegration.Axis.doDecryptAES(enc, "other-key"));
        }

        [Fact]
        public void RandomString_has_the_asked_length_from_its_alphabet()
        {
            string s = BankIntegration.EncryptDecrypt256.RandomString(32);
            Assert.Equal(32, s.Length);
            Assert.Matches("^[A-Z0-9]+$", s);
            // Two draws of 32 characters from 36 symbols are expected to differ; a chance match is
            // negligible.
            Assert.NotEqual(s, BankIntegration.EncryptDecrypt256.RandomString(32));
        }
    }
}

// Stand-in for the ICICI corporate banking API (https://apibankingone.icicibank.com/api/Corporate/CIB/v1/...).
// It checks the apikey header, decrypts the body (base64 of RSA PKCS#1) with the bank's private key,
// looks the UNIQUEID up among the seeded transactions and answers RESPONSE, STATUS and UTRNUMBER as
// JSON encrypted the same way for the client's public key.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;

namespace Stubs
{
    public static class IciciBank
    {
        static string m_APIKey;
        static AsymmetricKeyParameter m_BankPrivate, m_ClientPublic;
        // UNIQUEID -> status and UTR.
        static Dictionary<string, string[]> m_Transactions = new Dictionary<string, string[]>();

        public static void Seed(string api_key, AsymmetricKeyParameter bank_private, AsymmetricKeyParameter client_public)
        {
            m_APIKey = api_key;
            m_BankPrivate = bank_private;
            m_ClientPublic = client_public;
            m_Transactions.Clear();
        }

        public static void SeedTransaction(string unique_id, string status, string utr)
        {
            m_Transactions[unique_id] = new[] { status, utr };
        }

        static byte[] Rsa(bool encrypt, AsymmetricKeyParameter key, byte[] data)
        {
            IBufferedCipher cipher = new BufferedAsymmetricBlockCipher(new Pkcs1Encoding(new RsaEngine()));
            cipher.Init(encrypt, key);
            return cipher.DoFinal(data);
        }

        public static StandInReply Handle(StandInRequest r)
        {
            if (m_APIKey == null || r.Headers["apikey"] != m_APIKey)
                return StandInReply.Text("Invalid API key", 401);
            if (!r.Path.EndsWith("/TransactionInquiry"))
                return StandInReply.Text("Not Found", 404);
            JObject req;
            try
            {
                req = JObject.Parse(Encoding.UTF8.GetString(Rsa(false, m_BankPrivate, Convert.FromBase64String(r.Text.Trim()))));
            }
            catch (Exception)
            {
                return StandInReply.Text("Unable to decrypt the request", 400);
            }
            string[] tx;
            object reply = m_Transactions.TryGetValue((string)req["UNIQUEID"] ?? "", out tx)
                ? new { RESPONSE = "SUCCESS", STATUS = tx[0], UTRNUMBER = tx[1] }
                : new { RESPONSE = "FAILURE", STATUS = "FAILURE", UTRNUMBER = "" };
            byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            return StandInReply.Text(Convert.ToBase64String(Rsa(true, m_ClientPublic, plain)));
        }
    }
}

/*
 * Encrypts, posts and decrypts the ICICI corporate banking calls. A request's JSON is
 * RSA-encrypted with the bank's public key, base64-encoded and posted as plain text, with the
 * apikey header, to m_URL plus the API name. The reply comes back still encrypted and is opened
 * with the client's private key, either directly or by first unwrapping an AES key. Each cipher
 * build rereads its PEM file, so the path fields must be set before any call. AggrID is static
 * state shared by every caller in the process.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.X509;

namespace Integration
{
    public enum AbIntegrationType
    {
        None,
        ICICI,
        Axis,
        CashFree,
        RazorPay
    }

    public static partial class BankIntegration
    {
        public static partial class ICICI
        {
            /// <summary>
            /// API names are appended directly, so the trailing slash must stay.
            /// </summary>
            public static string m_URL = "https://apibankingone.icicibank.com/api/Corporate/CIB/v1/";
            public static string m_APIKey = "";
            // Aggregator id used when a request names none.
            public static string m_AggrID = "";
            // PEM files: the bank's public certificate (or public key) and the client's RSA private key.
            public static string m_BankCertificatePath = "";
            public static string m_ClientPrivateKeyPath = "";

            private static string AggrID;

            /// <summary>
            /// Blank or null input falls back to m_AggrID, so " " gives m_AggrID and "A1" gives
            /// "A1".
            /// </summary>
            private static void setAggregator(string aggregator)
            {
                AggrID = string.IsNullOrWhiteSpace(aggregator) ? m_AggrID : aggregator;
            }

            private static object ReadPem(string path)
            {
                using (var reader = new StreamReader(path))
                {
                    return new PemReader(reader).ReadObject();
                }
            }

            /// <summary>
            /// A certificate is reduced to its public key and a key pair to its private half; a
            /// bare key passes through unchanged, and any other PEM object fails the cast. PKCS#1
            /// v1.5 padding allows one block, so input longer than the key size less 11 bytes
            /// fails, e.g. more than 245 bytes for a 2048-bit key.
            /// </summary>
            private static IBufferedCipher RsaCipher(bool encrypt)
            {
                object key = ReadPem(encrypt ? m_BankCertificatePath : m_ClientPrivateKeyPath);
                if (key is X509Certificate)
                    key = ((X509Certificate)key).GetPublicKey();
                if (key is AsymmetricCipherKeyPair)
                    key = ((AsymmetricCipherKeyPair)key).Private;
                IBufferedCipher cipher = new BufferedAsymmetricBlockCipher(new Pkcs1Encoding(new RsaEngine()));
                cipher.Init(encrypt, (ICipherParameters)key);
                return cipher;
            }

            /// <summary>
            /// Posts the request encrypted for the bank's certificate and returns the (still encrypted) reply,
            /// or "POSTERROR:" with the failure.
            /// </summary>
            private static string postData(string json, string apiName)
            {
                string result = string.Empty;
                try
                {
                    byte[] plain = Encoding.UTF8.GetBytes(json);
                    // The body is the UTF-8 bytes of the base64 text, so ContentLength equals the
                    // length of that text.
                    byte[] data = Encoding.UTF8.GetBytes(Convert.ToBase64String(RsaCipher(true).DoFinal(plain)));

                    // This sets the protocol process-wide for later connections, not just for this
                    // request.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    WebRequest req = WebRequest.Create(m_URL + apiName);
                    req.Timeout = 30000;
                    req.Method = "POST";
                    req.ContentType = "text/plain";
                    req.ContentLength = data.Length;
                    req.Headers.Add("apikey", m_APIKey);
                    using (Stream stream = req.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                    // A non-success HTTP status makes GetResponse throw, so the caller gets only
                    // the exception message and never the bank's error body.
                    using (WebResponse resp = req.GetResponse())
                    using (var reader = new StreamReader(resp.GetResponseStream()))
                    {
                        result = reader.ReadToEnd();
                    }
                }
                catch (Exception e)
                {
                    result = "POSTERROR:" + e.Message;
                }
                return result;
            }

            /// <summary>
            /// Other: the reply is the RSA-encrypted JSON in base64. Deposite: the reply is JSON whose
            /// encryptedKey (RSA) holds the AES key of encryptedData, whose first 16 bytes are the IV.
            /// </summary>
            private static string DecryptUsingCertificate(string text, EncryptionMode mode)
            {
                if (mode == EncryptionMode.Other)
                {
                    return Encoding.UTF8.GetString(RsaCipher(false).DoFinal(Convert.FromBase64String(text.Trim())));
                }
                // Any mode other than Other takes this path; if encryptedKey or encryptedData is
                // missing, FromBase64String throws.
                JObject reply = JObject.Parse(text);
                byte[] key = RsaCipher(false).DoFinal(Convert.FromBase64String((string)reply["encryptedKey"]));
                byte[] data = Convert.FromBase64String((string)reply["encryptedData"]);
                // The IV is the first 16 bytes and decryption starts after them: 48 bytes of data
                // give a 16-byte IV and 32 bytes of cipher text.
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                // The key length is whatever the RSA block yields; AES takes 16, 24 or 32 bytes,
                // and any other length makes the Key setter throw.
                using (var aes = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7, Key = key, IV = iv })
                {
                    return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16));
                }
            }

            [DataContract]
            public class PaymentTransactionStatusResponse
            {
                [DataMember]
                public string transaction_id;
                [DataMember]
                public IntegrationReturnCode ReturnCode;
                [DataMember]
                public string error_message;
                [DataMember]
                public string utr_no;
            }
        }
    }
}

// Stand-in for the payment gateway's checksum library (Paytm.Checksum), which no package registry
// serves. The signature is this project's own keyed signature, not the vendor's algorithm: HMAC-SHA256
// with the merchant key over the parameter values in ordinal key order, joined by "|", in base64.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Paytm
{
    public static class Checksum
    {
        public static string generateSignature(Dictionary<string, string> parameters, string key)
        {
            string data = string.Join("|", parameters.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Value ?? ""));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? "")))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        public static bool verifySignature(Dictionary<string, string> parameters, string key, string checksum)
        {
            return checksum != null && generateSignature(parameters, key) == checksum;
        }
    }
}

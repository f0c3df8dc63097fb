/*
 * Encrypts and decrypts UTF-8 text with AES in CBC mode with PKCS7 padding, using Base64 for the
 * encrypted side. Each public call builds a new cipher from the key string through
 * getRijndaelManaged, so both directions need the same key string. AxisResponse pairs a response
 * string with a code for serialization.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Serialization;
using Integration;
using System.Security.Cryptography.X509Certificates;

namespace Integration;

public static partial class BankIntegration
{
    public static class Axis
	{
		public static string doEncryptAES(string plainText, string key)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(plainText);
			return Convert.ToBase64String(Encrypt(bytes, getRijndaelManaged(key)));
		}

		public static string doDecryptAES(string encryptedText, string key)
		{
			try
			{
				byte[] encryptedData = Convert.FromBase64String(encryptedText);
				string @string = Encoding.UTF8.GetString(Decrypt(encryptedData, getRijndaelManaged(key)));
				return @string;
			}
			catch (Exception)
			{
				// Bad Base64, a wrong key or a failed padding check all end here as an empty
				// string instead of an exception.
				return "";
			}
		}

		private static RijndaelManaged getRijndaelManaged(string secretKey)
		{
			byte[] array = new byte[16];
			byte[] bytes = Encoding.UTF8.GetBytes(secretKey);
			// The UTF-8 key bytes are cut or zero-padded to 16, so "abc" gives its 3 bytes
			// followed by 13 zeros.
			Array.Copy(bytes, array, Math.Min(array.Length, bytes.Length));
			// One array serves as both Key and IV.
			return new RijndaelManaged
			{
				Mode = CipherMode.CBC,
				Padding = PaddingMode.PKCS7,
				KeySize = 256,
				BlockSize = 128,
				Key = array,
				IV = array
			};
		}

		private static byte[] Encrypt(byte[] plainBytes, RijndaelManaged rijndaelManaged)
		{
			return rijndaelManaged.CreateEncryptor().TransformFinalBlock(plainBytes, 0, plainBytes.Length);
		}

		private static byte[] Decrypt(byte[] encryptedData, RijndaelManaged rijndaelManaged)
		{
			return rijndaelManaged.CreateDecryptor().TransformFinalBlock(encryptedData, 0, encryptedData.Length);
		}

		[DataContract]
		public class AxisResponse
		{
			[DataMember]
			public string Response;

			[DataMember]
			public string CODE;

			public AxisResponse(string response, string code)
			{
				Response = response;
				CODE = code;
			}
		}

	}
}

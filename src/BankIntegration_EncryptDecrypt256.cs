/*
 * Builds random strings of uppercase letters and digits from a cryptographic random source.
 */
using System;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using RestSharp;
using Integration;

namespace Integration;

public static partial class BankIntegration
{
    public static partial class EncryptDecrypt256
	{
		public static string RandomString(int length)
		{
			byte[] buffer = new byte[4];
			using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
			{
				// ToArray forces the lazy Select to run before rng is disposed.
				return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length).Select((string s) =>
				{
					rng.GetBytes(buffer);
					// Each character takes four fresh random bytes reduced modulo 36, so a value
					// of 100 gives index 28, the character '2'.
					return s[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)s.Length)];
				}).ToArray());
			}
		}
	}
}

/*
 * Creates payment-link invoices through the RazorPay REST gateway, checks HMAC-SHA256 signatures
 * on invoice callbacks, and sends raw HTTP requests for other gateway operations such as bank
 * branch lookup. Both VerifySignature overloads build the same pipe-joined payload and pass it to
 * verifySignature, which compares it with the lowercase hex digest from getActualSignature.
 * postData picks the HTTP method, headers and credentials by url_type, and GetIFSCDetail
 * interprets its reply. GenerateInvoice turns any exception into a LinkResponse, while postData
 * absorbs only WebException.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Net;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Web;
using System.Security.Cryptography;
using System.Data;
using System.Text;

namespace Integration
{
	public static partial class RazorPayIntegration
	{
		public static LinkResponse GenerateInvoice(string abid, string apiKey, string secretKey, string vid, string vno, double amount, string description)
		{
			LinkResponse lResponse = new LinkResponse();
			try
			{
				var client = new RestClient(m_RazorPayGateway);
				client.Authenticator = new HttpBasicAuthenticator(apiKey, secretKey);
				RestRequest request = new RestRequest("/invoices/", Method.POST);
				request.AddParameter("type", "link");
				// The amount is sent in the smallest currency unit; rounding absorbs floating
				// error, so a product like 4998.9999... becomes 4999.
				request.AddParameter("amount", Math.Round(amount * 100, 0));
				request.AddParameter("description", description);
				// The abid is appended to the callback query so the paid callback can tie the
				// payment back to this record.
				request.AddParameter("callback_url", "https://service.example/ABDataService.SVC/RazorPayInvoicePaidCallBack?abid=" + abid);
				request.AddParameter("callback_method", "get");

				IRestResponse<RootObject> xr = client.Execute<RootObject>(request);
				// Any status other than 200, including other 2xx codes, is treated as failure.
				if (xr.StatusCode == HttpStatusCode.OK)
				{
					// Fields are read from the raw content as dynamic; a property missing from the
					// reply yields null, which is handed to IntegrationConvert.ToString.
					dynamic res = Newtonsoft.Json.JsonConvert.DeserializeObject(xr.Content);
					lResponse.Success = true;
					lResponse.id = IntegrationConvert.ToString(res.id);
					lResponse.order_id = IntegrationConvert.ToString(res.order_id);
					lResponse.short_url = IntegrationConvert.ToString(res.short_url);
				}
				else
				{
					lResponse.Success = false;
					lResponse.ErrorMessage = xr.ErrorMessage;
				}
				return lResponse;
			}
			catch (Exception Ex)
			{
				lResponse.Success = false;
				lResponse.ErrorMessage = Ex.Message;
				return lResponse;
			}
		}

		/// <summary>
		/// The payload field order must match the gateway's signing order: invoice id, receipt,
		/// status, payment id, joined by '|'.
		/// </summary>
		public static bool VerifySignature(string razorpay_invoice_id, string razorpay_invoice_receipt, string razorpay_invoice_status, string razorpay_payment_id, string expected_signature, string secretKey)
		{
			var payload = razorpay_invoice_id + "|" + razorpay_invoice_receipt + "|" + razorpay_invoice_status + "|" + razorpay_payment_id;
			return verifySignature(payload, expected_signature, secretKey);
		}

		/// <summary>
		/// Accepts a full redirect URL or only its query; everything up to and including the first
		/// '?' is removed, so "page?a=1&amp;b=2" becomes "a=1&amp;b=2". Missing keys give null,
		/// which concatenates as empty, so a payload like "inv|||pay" is still signed and compared.
		/// </summary>
		public static string VerifySignature(string redirectURL, string secretKey)
		{
			char question = '?';
			int index = redirectURL.IndexOf(question);
			if (index >= 0)
			{
				redirectURL = redirectURL.Remove(0, redirectURL.IndexOf(question) + 1);
			}
			var respAttributes = HttpUtility.ParseQueryString(redirectURL);
			var razorpay_invoice_id = respAttributes["razorpay_invoice_id"];
			var razorpay_invoice_receipt = respAttributes["razorpay_invoice_receipt"];
			var razorpay_invoice_status = respAttributes["razorpay_invoice_status"];
			var razorpay_payment_id = respAttributes["razorpay_payment_id"];
			var expected_signature = respAttributes["razorpay_signature"];
			var payload = razorpay_invoice_id + "|" + razorpay_invoice_receipt + "|" + razorpay_invoice_status + "|" + razorpay_payment_id;
			bool isValid = verifySignature(payload, expected_signature, secretKey);
			if (isValid)
			{
				return "Call from RazorPay";
			}
			else
			{
				return "Spam call";
			}
		}

		private static bool verifySignature(string payload, string expectedSignature, string secret)
		{
			string actualSignature = getActualSignature(payload, secret);
			// Ordinal, case-sensitive comparison: the computed digest is lowercase, so an
			// uppercase expected signature fails, and a null one returns false.
			bool result = actualSignature.Equals(expectedSignature);
			return result;
		}

		private static string getActualSignature(string payload, string secret)
		{
			// ASCII encoding turns any non-ASCII character in the key or payload into '?' before
			// hashing.
			var encoding = new System.Text.ASCIIEncoding();
			byte[] keyBytes = encoding.GetBytes(secret);
			HMACSHA256 hashObject = new HMACSHA256(keyBytes);
			byte[] messageBytes = encoding.GetBytes(payload);
			var bytes = hashObject.ComputeHash(messageBytes);
			// BitConverter yields "AB-01-..."; removing dashes and lowercasing gives 64 hex
			// characters for the 32-byte digest.
			return BitConverter.ToString(bytes).Replace("-", "").ToLower();
		}

		private static string Base64Encode(string plainText)
		{
			var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
			return System.Convert.ToBase64String(plainTextBytes);
		}

		/// <summary>
		/// Returns the response body on success, the "error" member of a JSON error body on
		/// WebException, or an empty string otherwise; other exceptions propagate.
		/// </summary>
		private static string postData(url_type urltype, string dataString, string account_id = "", string stakeholder_id = "", string apiKey = "", string secretKey = "")
		{
			var url = GetURL(urltype, dataString, account_id, stakeholder_id);
			// This sets the process-wide protocol, so it affects every later connection in the
			// process, not just this request.
			System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			String returnString = string.Empty;
			System.Net.WebResponse resp = null;
			Stream stream = null;
			try
			{
				WebRequest req;
				req = WebRequest.Create(url);
				// The timeout is in milliseconds: 12000000 ms is 200 minutes.
				req.Timeout = 12000000;
				if (urltype != url_type.GetIFSCDetail)
				{
					req.ContentType = "application/json";
				}
				if (urltype == url_type.FetchTermCondition || urltype == url_type.GetAccountStatement || urltype == url_type.GetIFSCDetail)
				{
					req.Method = "GET";
				}
				else
				{
					req.Method = "POST";
				}
				// The test key pair is the default; only the types listed below switch to the
				// caller's apiKey and secretKey.
				var credentials = string.Format("{0}:{1}", mTestAPIKey, mTestSecretKey);
				if (urltype == url_type.GetAccountStatement || urltype == url_type.CreateContact || urltype == url_type.CreateFundAccount || urltype == url_type.PayoutAPI || urltype == url_type.PayoutCompositeAPI || urltype == url_type.PayoutLink || urltype == url_type.GeneratePaymentLink)
				{
					credentials = string.Format("{0}:{1}", apiKey, secretKey);
				}
				// Bank branch lookups are sent as plain GET without authorization; other types
				// carry Basic auth. Only POST types carry the body.
				if (urltype != url_type.GetIFSCDetail)
				{
					req.Headers.Add(HttpRequestHeader.Authorization, "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(credentials)));
				}
				if (req.Method == "POST")
				{
					// StreamWriter writes UTF-8 without a byte order mark by default, so the
					// declared length matches the bytes written.
					req.ContentLength = System.Text.Encoding.UTF8.GetByteCount(dataString);
					using (var writer = new StreamWriter(req.GetRequestStream()))
					{
						writer.Write(dataString);
					}
				}
				returnString = string.Empty;
				using (StreamReader reader = new StreamReader(req.GetResponse().GetResponseStream()))
				{
					returnString = reader.ReadToEnd();
				}
				return returnString;
			}
			catch (WebException webexp)
			{
				if (webexp.Response != null)
				{
					// The error body is parsed as JSON; a body that is not JSON makes the
					// deserializer throw out of this method.
					var exp = new StreamReader(webexp.Response.GetResponseStream()).ReadToEnd();
					webexp.Response.Close();
					dynamic json = JsonConvert.DeserializeObject(exp);
					if (json != null)
					{
						returnString = IntegrationConvert.ToString(json.error);
					}
				}
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
				if (resp != null)
				{
					resp.Close();
				}
			}
			return returnString;
		}

		public static IntegrationRetObject GetIFSCDetail(string ifsc_code)
		{
			// The code is passed as the data string, which goes to GetURL; as a GET type, no body
			// is sent.
			String lReply = postData(url_type.GetIFSCDetail, ifsc_code);
			if (string.IsNullOrWhiteSpace(lReply))
			{
				return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from GetIFSCDetail");
			}
			else if (lReply == "Not Found")
			{
				return new IntegrationRetObject(IntegrationReturnCode.Error, "Not Found");
			}
			else
			{
				// The parse only checks that the reply fits IFSCDetail; the caller receives the
				// raw JSON in JsonDataTable, not the parsed object.
				IFSCDetail lIFSCDetail = Integration.IntegrationConvert.JsonToClass(typeof(IFSCDetail), lReply) as IFSCDetail;
				if (lIFSCDetail == null)
				{
					return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast response");
				}
				else
				{
					IntegrationRetObject lRetObject = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
					lRetObject.JsonDataTable = lReply;
					return lRetObject;
				}

			}
		}
	}
}

/*
 * Maps each url_type to the Razorpay address it calls and declares the reply shapes. GetURL builds
 * most addresses on m_RazorPayGateway, while the terms and IFSC lookups use fixed hosts.
 * account_id goes only into the statement query, and dataString only onto the IFSC path.
 * LinkResponse and RootObject carry payment-link results, and IFSCDetail holds one bank branch.
 */
using System.Runtime.Serialization;

namespace Integration
{
	public static partial class RazorPayIntegration
	{
		/// <summary>
		/// Changing this moves every address built on it, but not the terms or IFSC addresses.
		/// </summary>
		public static string m_RazorPayGateway = "https://api.razorpay.com/v1";
		// Test-mode key pair of the ERP's own account, used by the URL types that do not take the caller's keys.
		public static string mTestAPIKey = "";
		public static string mTestSecretKey = "";

		private enum url_type
		{
			FetchTermCondition,
			GetAccountStatement,
			CreateContact,
			CreateFundAccount,
			PayoutAPI,
			PayoutCompositeAPI,
			PayoutLink,
			GeneratePaymentLink,
			GetIFSCDetail
		}

		private static string GetURL(url_type urltype, string dataString, string account_id, string stakeholder_id)
		{
			switch (urltype)
			{
				case url_type.FetchTermCondition: return "https://api.razorpay.com/v2/products/payments/tnc";
				case url_type.GetAccountStatement: return m_RazorPayGateway + "/transactions?account_number=" + account_id;
				case url_type.CreateContact: return m_RazorPayGateway + "/contacts";
				case url_type.CreateFundAccount: return m_RazorPayGateway + "/fund_accounts";
				case url_type.PayoutAPI: return m_RazorPayGateway + "/payouts";
				// A composite payout carries its contact and fund account in the body of the same call.
				case url_type.PayoutCompositeAPI: return m_RazorPayGateway + "/payouts";
				case url_type.PayoutLink: return m_RazorPayGateway + "/payout-links";
				case url_type.GeneratePaymentLink: return m_RazorPayGateway + "/payment_links";
				case url_type.GetIFSCDetail: return "https://ifsc.razorpay.com/" + dataString;
			}
			// Reached only for a value outside the enum, such as a cast integer, which gets "".
			return "";
		}

		public class LinkResponse
		{
			public bool Success;
			public string id;
			public string order_id;
			public string short_url;
			public string ErrorMessage;
		}

		public class RootObject
		{
			public string id { get; set; }
			public string order_id { get; set; }
			public string short_url { get; set; }
			public string status { get; set; }
			/// <summary>
			/// A long, since Razorpay states amounts in the smallest currency unit: 50000 means
			/// 500.00.
			/// </summary>
			public long amount { get; set; }
		}

		[DataContract]
		public class IFSCDetail
		{
			[DataMember] public string BANK;
			[DataMember] public string IFSC;
			[DataMember] public string BRANCH;
			[DataMember] public string ADDRESS;
			[DataMember] public string CITY;
			[DataMember] public string DISTRICT;
			[DataMember] public string STATE;
			[DataMember] public string MICR;
		}
	}
}

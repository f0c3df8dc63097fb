/*
 * Defines the data contract for a payment transfer request and a two-value encryption mode. The
 * request carries corporate and user identity, debit and credit account details, the amount and
 * OTP data. Members marked IsRequired = false may be missing on deserialization without an error.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
namespace Integration;

public static partial class BankIntegration
{
	public static partial class ICICI
	{
        [DataContract]
        public class PaymentTransactionRequest
        {
            [DataMember]
            public string corp_id;
            [DataMember]
            public string urn;
            [DataMember]
            public string user_id;
            [DataMember]
            public string debit_account;
            [DataMember(IsRequired = false)]
            public string debit_name;
            [DataMember(IsRequired = false)]
            public string debit_address1;
            [DataMember(IsRequired = false)]
            public string debit_address2;
            [DataMember(IsRequired = false)]
            public string debit_address3;
            [DataMember]
            public string credit_account;
            [DataMember]
            public string payee_name;
            [DataMember]
            public string ifsc_code;
            [DataMember]
            public string transaction_id;
            [DataMember]
            public double amount;
            [DataMember]
            public bool otp_based;
            /// <summary>
            /// When int_type is absent it stays at its type's default value.
            /// </summary>
            [DataMember(IsRequired = false)]
            public AbIntegrationType int_type;
            [DataMember]
            public string bank_otp;
            [DataMember(IsRequired = false)]
            public string Agregator;
            [DataMember(IsRequired = false)]
            public string transfer_through;
        }

        public enum EncryptionMode
        {
            /// <summary>
            /// Other is 0, so it is the value an unset EncryptionMode field holds.
            /// </summary>
            Other = 0,
            Deposite = 1
        }
	}
}

using System;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        public partial class NepalCBMS
        {
            public enum URLType
            {
                PostBill,
                PostReturn
            }

            /// <summary>
            /// One sales bill as the CBMS bill API takes it; field names are the API's JSON names.
            /// invoice_date is the Nepali (BS) date text, e.g. "2077.10.15", and fiscal_year reads
            /// like "2077.078".
            /// </summary>
            public class BillInput
            {
                public string username;
                public string password;
                public string seller_pan;
                public string buyer_pan;
                public string buyer_name;
                public string fiscal_year;
                public string invoice_number;
                public string invoice_date;
                public double total_sales;
                public double taxable_sales_vat;
                public double vat;
                public double excisable_amount;
                public double excise;
                public double taxable_sales_hst;
                public double hst;
                public double amount_for_esf;
                public double esf;
                public double export_sales;
                public double tax_exempted_sales;
                public bool isrealtime;
                public DateTime datetimeClient;
            }
        }
    }
}

/*
 * Supports calls to a GST service provider. It builds the item unit code table, appends rows to
 * failure and e-way result DataTables, strips a few punctuation characters, and declares data
 * contracts for tax payer search, return figures and e-way or e-invoice responses. TaxPro.getUrl
 * builds the request address for each urlType from a GSTIN, credentials, token, OTP, return period
 * and bill number. It returns a full address, an "Error:" message, or an empty string. None of the
 * members here share state: each call builds a new object or fills only the table it is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Web;
using System.Web.UI;

using MarketplaceWebService.Model;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using RestSharp;

using Newtonsoft.Json.Serialization;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        #region classes
        /// <summary>
        /// Returns a new dictionary on every call, so callers may change it freely. Keys are the
        /// short unit codes and values are their long names. With with_default true, the dictionary
        /// has 46 entries and "Default" comes first; with false it has the 45 codes alone.
        /// </summary>
        public static Dictionary<string, string> GetDefaultItemUnits(bool with_default)
        {
            Dictionary<string, string> unit_units = new Dictionary<string, string>();
            // "Default" maps to itself. This lets a selection list show a neutral first choice
            // whose key and text are the same.
            if (with_default)
                unit_units.Add("Default", "Default");
            // Each key is added with Add, which throws on a repeated key. Any new code must be
            // distinct from every key already listed here and from "Default".
            unit_units.Add("BAG", "BAGS");
            unit_units.Add("BAL", "BALE");
            unit_units.Add("BDL", "BUNDLES");
            unit_units.Add("BKL", "BUCKLES");
            unit_units.Add("BOU", "BILLIONS OF UNITS");
            unit_units.Add("BOX", "BOX");
            unit_units.Add("BTL", "BOTTLES");
            unit_units.Add("BUN", "BUNCHES");
            unit_units.Add("CAN", "CANS");
            unit_units.Add("CBM", "CUBIC METER");
            unit_units.Add("CCM", "CUBIC CENTIMETER");
            unit_units.Add("CMS", "CENTIMETER");
            unit_units.Add("CTN", "CARTONS");
            unit_units.Add("DOZ", "DOZEN");
            unit_units.Add("DRM", "DRUM");
            unit_units.Add("GGK", "GREAT GROSS");
            unit_units.Add("GMS", "GRAMS");
            unit_units.Add("GRS", "GROSS");
            unit_units.Add("GYD", "GROSS YARDS");
            unit_units.Add("KGS", "KILOGRAMS");
            unit_units.Add("KLR", "KILOLITER");
            unit_units.Add("KME", "KILOMETRE");
            unit_units.Add("MLT", "MILLILITRE");
            unit_units.Add("MTR", "METERS");
            unit_units.Add("MTS", "METRIC TONS");
            unit_units.Add("NOS", "NUMBERS");
            unit_units.Add("PAC", "PACKS");
            unit_units.Add("PCS", "PIECES");
            unit_units.Add("PRS", "PAIRS");
            unit_units.Add("QTL", "QUINTAL");
            unit_units.Add("ROL", "ROLLS");
            unit_units.Add("SET", "SETS");
            unit_units.Add("SQF", "SQUARE FEET");
            unit_units.Add("SQM", "SQUARE METERS");
            unit_units.Add("SQY", "SQUARE YARDS");
            unit_units.Add("TBS", "TABLETS");
            unit_units.Add("TGM", "TEN GROSS");
            unit_units.Add("THD", "THOUSANDS");
            unit_units.Add("TON", "TONNES");
            unit_units.Add("TUB", "TUBES");
            unit_units.Add("UGS", "US GALLONS");
            unit_units.Add("UNT", "UNITS");
            unit_units.Add("YDS", "YARDS");
            unit_units.Add("OTH", "OTHERS");
            unit_units.Add("LTR", "LITER");
            return unit_units;
        }
        #endregion


        /// <summary>
        /// Appends one failure row. seq is taken as zero-based and stored one-based: seq 0 is
        /// written as 1, and seq 4 as 5.
        /// </summary>
        private static void AddInFail(DataTable dtFailed, int seq, string description, string reason)
        {
            // A table made here is local to this call. A caller that passes null gets nothing
            // back, so pass an existing table to collect the rows.
            if (dtFailed == null)
                dtFailed = new DataTable();

            // The three columns are created only when the table has none. A table that already has
            // other columns but lacks these names makes the column indexers below throw.
            if (dtFailed.Columns.Count == 0)
            {
                // Columns.Add with only a name creates string columns. Seq is therefore stored as
                // text, such as "1", and not as a number.
                dtFailed.Columns.Add("Seq");
                dtFailed.Columns.Add("Description");
                dtFailed.Columns.Add("Reason");
            }
            DataRow dr = dtFailed.NewRow();
            dr["Seq"] = seq + 1;
            dr["Description"] = description;
            dr["Reason"] = reason;
            dtFailed.Rows.Add(dr);
        }



        /// <summary>
        /// Removes only parentheses, double and single quotes, dollar signs and plus signs; every
        /// other character stays. For example, "A (B) 'C' +1" becomes "A B C 1". str must not be
        /// null, because Replace is called on it directly.
        /// </summary>
        public static string RemoveSpecialCharacter(string str)
        {
            return str.Replace("(", "").Replace(")", "").Replace("\"", "").Replace("'", "").Replace("$", "").Replace("+", "");
        }


        /// <summary>
        /// Field names are the serialized member names, so renaming a field changes the name it
        /// maps to. All members are strings, so dates and codes keep whatever text the response
        /// holds.
        /// </summary>
        [DataContract]
        public class SearchTaxPayerResponse
        {
            [DataMember]
            public string company_name;
            [DataMember]
            public string gstin;
            [DataMember]
            public string reg_date;
            [DataMember]
            public string status;
            [DataMember]
            public string gst_type;
            [DataMember]
            public string address;
            [DataMember]
            public string state_code;
            [DataMember(IsRequired = false)]
            public string state_id;
            [DataMember]
            public string city;
            [DataMember]
            public string pincode;
            [DataMember]
            public string contact_person;
            [DataMember]
            public string pan;
            [DataMember]
            public string description;
        }

        /// <summary>
        /// Holds return figures for one GSTIN over a from_date to to_date span. The output_ fields
        /// cover outward supplies and the input_ and other_input_ fields cover inward ones, each
        /// split into taxable value and IGST, CGST, SGST and cess where present. Unset doubles stay
        /// 0.
        /// </summary>
        [DataContract]
        public class GSTRReturnFileFigure
        {
            [DataMember]
            public string gstn;
            [DataMember]
            public string from_date;
            [DataMember]
            public string to_date;
            [DataMember]
            public double output_taxable_register;
            [DataMember]
            public double output_taxable_zero_rate;
            [DataMember]
            public double output_taxable_nil;
            [DataMember]
            public double output_igst;
            [DataMember]
            public double output_cgst;
            [DataMember]
            public double output_sgst;
            [DataMember]
            public double output_cess;
            [DataMember]
            public double input_import_goods_taxable;
            [DataMember]
            public double input_import_goods_igst;
            [DataMember]
            public double input_import_service_taxable;
            [DataMember]
            public double input_import_service_igst;
            [DataMember]
            public double input_rev_taxable;
            [DataMember]
            public double input_rev_igst;
            [DataMember]
            public double input_rev_cgst;
            [DataMember]
            public double input_rev_sgst;
            [DataMember]
            public double input_rev_cess;
            [DataMember]
            public double other_input_taxable;
            [DataMember]
            public double other_input_igst;
            [DataMember]
            public double other_input_cgst;
            [DataMember]
            public double other_input_sgst;
            [DataMember]
            public double other_input_cess;
        }



        /// <summary>
        /// Carries the outcome of one e-way bill or e-invoice request. Success and status both
        /// report the result. Irn, AckNo, AckDt, SignedInvoice and SignedQRCode hold e-invoice
        /// results, and EwbDt and EwbValidTill hold e-way bill dates.
        /// </summary>
        [DataContract]
        public class EWayResponse
        {
            [DataMember]
            public string bill_no;
            [DataMember]
            public string eway_bill_no;
            [DataMember]
            public string response;
            [DataMember]
            public string AckNo;
            [DataMember]
            public string AckDt;
            [DataMember]
            public string Irn;
            [DataMember]
            public string SignedInvoice;
            [DataMember]
            public string SignedQRCode;
            [DataMember]
            public string EwbDt;
            [DataMember]
            public string EwbValidTill;
            [DataMember]
            public bool Success;
            [DataMember]
            public string bill_id;
            [DataMember]
            public string eway_mail_message;
            [DataMember]
            public string eway_mail_pdfPath;
            [DataMember]
            public int status;
            [DataMember]
            public double rate;
            [DataMember]
            public string doc_no;
            [DataMember]
            public string doc_date;
            [DataMember]
            public string message;
            [DataMember]
            public string request_id;
            /// <summary>
            /// Leaves every field at its default: null strings, false Success, and 0 for status and
            /// rate.
            /// </summary>
            public EWayResponse()
            {
            }
            /// <summary>
            /// Sets only the three fields that AddEWayResponse also writes as table columns. Every
            /// other field keeps its default.
            /// </summary>
            public EWayResponse(string _bill_no, string _eway_bill_no, string _response)
            {
                bill_no = _bill_no;
                eway_bill_no = _eway_bill_no;
                response = _response;
            }
        }

        /// <summary>
        /// Appends one result row. Unlike AddInFail there is no null check, so dtResult must
        /// already exist or a NullReferenceException follows. The columns are created only on an
        /// empty schema, and they are string columns.
        /// </summary>
        public static void AddEWayResponse(System.Data.DataTable dtResult, string bill_no, string eway_bill_no, string response)
        {
            if (dtResult.Columns.Count == 0)
            {
                dtResult.Columns.Add("bill_no");
                dtResult.Columns.Add("eway_bill_no");
                dtResult.Columns.Add("response");
            }
            System.Data.DataRow dr = dtResult.NewRow();
            dr["bill_no"] = bill_no;
            dr["eway_bill_no"] = eway_bill_no;
            dr["response"] = response;
            dtResult.Rows.Add(dr);
        }

        #region TaxPro

        public partial class TaxPro
        {

            /// <summary>
            /// Builds the address for one provider request. The result is a complete address;
            /// "Error: GSTN User Name is blank" when a GSTR-side case gets an empty GSTNusername;
            /// or string.Empty for a urltype matched by no case. Callers must tell these three
            /// apart before sending a request.
            /// </summary>
            private static string getUrl(urlType urltype, string GSTN, string authkey = "", string OTP = "", string ret_period = "", string eWayBillNo = "", string GSTNusername = "", string EwayUserName = "", string EwayPassword = "")
            {
                string ret_val = string.Empty;

                // aspid and pwd go into the query string of every case.
                string aspid = "YOUR_ASP_ID";
                string pwd = "YOUR_ASP_PASSWORD";

                // GSTN must not be null even for aspAPIBal, whose address never uses it, because
                // Replace is called on it for every urltype. Only apostrophes are stripped. The user
                // names and passwords are escaped, so characters such as '&', '=' or '#' reach the GSP.
                GSTN = GSTN.Replace("'", "");
                // Null e-way credentials become empty strings before escaping. A missing user name
                // therefore still yields a well-formed but empty username parameter.
                EwayUserName = Uri.EscapeDataString(EwayUserName ?? "");
                EwayPassword = Uri.EscapeDataString(EwayPassword ?? "");
                // A null GSTNusername skips escaping. It also fails the blank test below, which
                // checks only for "", so it is concatenated as an empty value.
                if (GSTNusername != null) GSTNusername = Uri.EscapeDataString(GSTNusername);


                // The EWB and EInv cases use url_einvapi; the tax payer search, return, GSTR and
                // balance cases use url_gstapi.
                string url_einvapi = "https://einvapi.charteredinfo.com";
                string url_gstapi = "https://gstapi.charteredinfo.com";

                #region url
              
                // authkey, OTP, ret_period and eWayBillNo are concatenated unchanged, so they must
                // already be in a form the query string accepts.
                switch (urltype)
                {
                    // Authentication for e-way bills sends the escaped e-way password. The other
                    // e-way cases send authkey, which is the token an authentication response
                    // carries.
                    case urlType.EWBAuthenticate:
                        ret_val = url_einvapi + "/v1.03/dec/auth?action=ACCESSTOKEN&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + EwayUserName + "&ewbpwd=" + EwayPassword;
                        break;
                    case urlType.EWBGenerate:
                        ret_val = url_einvapi + "/v1.03/dec/ewayapi?action=GENEWAYBILL&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&authtoken=" + authkey + "&username=" + EwayUserName;
                        break;
                    case urlType.EWBGetDetail:
                        // Only the detail lookup puts the e-way bill number in the address.
                        // Generate and cancel send the address without it.
                        ret_val = url_einvapi + "/v1.03/dec/ewayapi?action=GetEwayBill&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + EwayUserName + "&authtoken=" + authkey + "&ewbNo=" + eWayBillNo;
                        break;
                    case urlType.EWBCancel:
                        ret_val = url_einvapi + "/v1.03/dec/ewayapi?action=CANEWB&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&authtoken=" + authkey + "&username=" + EwayUserName;
                        break;
                    // Both print cases send only the GSTIN and credentials, with no auth token or
                    // user name.
                    case urlType.EWBPrint:
                        ret_val = url_einvapi + "/aspapi/v1.0/printewb?aspid=" + aspid + "&password=" + pwd + "&Gstin=" + GSTN;
                        break;
                    case urlType.EWBPrintDetail:
                        ret_val = url_einvapi + "/aspapi/v1.0/printdetailewb?aspid=" + aspid + "&password=" + pwd + "&Gstin=" + GSTN;
                        break;
                    // E-invoice authentication uses the e-way credential parameters but under the
                    // names user_name and eInvPwd.
                    case urlType.EInvAuthenticate:
                        ret_val = url_einvapi + "/eivital/dec/v1.04/auth?aspid=" + aspid + "&password=" + pwd + "&Gstin=" + GSTN + "&user_name=" + EwayUserName + "&eInvPwd=" + EwayPassword;
                        break;
                    case urlType.EInvGenerate:
                        ret_val = url_einvapi + "/eicore/dec/v1.03/Invoice?aspid=" + aspid + "&password=" + pwd + "&Gstin=" + GSTN + "&AuthToken=" + authkey + "&user_name=" + EwayUserName;
                        break;
                    case urlType.EInvCancel:
                        // Cancelling an e-invoice sends the password again in addition to
                        // AuthToken, unlike generation.
                        ret_val = url_einvapi + "/eicore/dec/v1.03/Invoice/Cancel?aspid=" + aspid + "&password=" + pwd + "&Gstin=" + GSTN + "&eInvPwd=" + EwayPassword + "&AuthToken=" + authkey + "&user_name=" + EwayUserName;
                        break;
                    // Tax payer search and return tracking need only a GSTIN. ReturnStatus passes
                    // ret_period as the fy value.
                    case urlType.SearchTaxPayer:
                        ret_val = url_gstapi + "/commonapi/v1.1/search?aspid=" + aspid + "&password=" + pwd + "&Action=TP&Gstin=" + GSTN;
                        break;
                    case urlType.ReturnStatus:
                        ret_val = url_gstapi + "/commonapi/v1.0/returns?aspid=" + aspid + "&password=" + pwd + "&Action=RETTRACK&Gstin=" + GSTN + "&fy=" + ret_period;
                        break;
                    // Every GSTR-side case below returns the same error text when GSTNusername is
                    // "". This happens before any address is built.
                    case urlType.GstrOTP:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.0/authenticate?action=OTPREQUEST&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername;
                        break;
                    // Builds the same address as GstrOTP. Only the enum value differs, so callers
                    // can treat the GSTR-2B flow separately.
                    case urlType.GstrOTP_gstr2b:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.0/authenticate?action=OTPREQUEST&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername;
                        break;
                    case urlType.GstrAuthToken:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        // OTP is used only by the two AUTHTOKEN cases. The save, get, submit and
                        // file cases send authkey instead.
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.0/authenticate?action=AUTHTOKEN&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&OTP=" + OTP;
                        break;
                    case urlType.GstrAuthToken_gstr2b:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.0/authenticate?action=AUTHTOKEN&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&OTP=" + OTP;
                        break;
                    case urlType.Gstr1Save:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.1/returns/gstr1?action=RETSAVE&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&ret_period=" + ret_period;
                        break;
                    case urlType.Gstr4Save:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        // Sends the period twice, as rtnprd and as ret_period, with the same
                        // value.
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.1/returns/gstr4?action=RETSAVE&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&rtnprd=" + ret_period + "&ret_period=" + ret_period;
                        break;
                    case urlType.Gstr1GetB2B:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.1/returns/gstr1?action=B2B&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&ret_period=" + ret_period;
                        break;
                    case urlType.Gstr1GenSummary:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.1/returns/gstr1?action=RETSUM&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&ret_period=" + ret_period;
                        break;
                    case urlType.Gstr1Submit:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.1/returns/gstr1?action=RETSUBMIT&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&ret_period=" + ret_period;
                        break;
                    case urlType.Gstr4Submit:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.1/returns/gstr4?action=RETSUBMIT&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&ret_period=" + ret_period;
                        break;
                    case urlType.Gstr1File:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.1/returns/gstr1?action=RETFILE&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&ret_period=" + ret_period;
                        break;
                    case urlType.Gstr4File:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.1/returns/gstr4?action=RETFILE&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&ret_period=" + ret_period;
                        break;
                    // The balance request needs only aspid and pwd, yet GSTN must still be
                    // non-null for the Replace call above.
                    case urlType.aspAPIBal:
                        ret_val = url_gstapi + "/aspapi/v1.0/getapibalance?aspid=" + aspid + "&password=" + pwd;
                        break;
                    case urlType.GSTR3BSave:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        // The GSTR-3B save, offset and file cases, and both GSTR-2A gets, use the
                        // v0.3 path. GSTR-1, GSTR-4 and GSTR-2B use v1.0 or v1.1.
                        ret_val = url_gstapi + "/taxpayerapi/dec/v0.3/returns/gstr3b?action=RETSAVE&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&ret_period=" + ret_period;
                        break;
                    case urlType.GSTR3BRetOffSet:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v0.3/returns/gstr3b?action=RETOFFSET&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&ret_period=" + ret_period;
                        break;
                    case urlType.GetGstr2A:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v0.3/returns/gstr2a?action=B2B&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&ret_period=" + ret_period;
                        break;
                    case urlType.GetGstr2A_CDN:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        // Uses the same address as GetGstr2A except that the action is CDN instead
                        // of B2B.
                        ret_val = url_gstapi + "/taxpayerapi/dec/v0.3/returns/gstr2a?action=CDN&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&ret_period=" + ret_period;
                        break;
                    case urlType.GetGstr2B:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        // Like Gstr4Save, it repeats the period as both rtnprd and ret_period.
                        ret_val = url_gstapi + "/taxpayerapi/dec/v1.0/returns/gstr2b?action=GET2B&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&rtnprd=" + ret_period + "&ret_period=" + ret_period;
                        break;
                    case urlType.GSTR3BFile:
                        if (GSTNusername == "")
                            return "Error: GSTN User Name is blank";
                        ret_val = url_gstapi + "/taxpayerapi/dec/v0.3/returns/gstr3b?action=RETFILE&aspid=" + aspid + "&password=" + pwd + "&gstin=" + GSTN + "&username=" + GSTNusername + "&authtoken=" + authkey + "&ret_period=" + ret_period;
                        break;
                    // An unmatched urltype leaves ret_val as string.Empty and produces no error
                    // text.
                    default:
                        break;
                }
                   
                  
                   
                #endregion

                return ret_val;
            }
        }
    }

        #endregion


    }

/*
 * Declares the data shapes for e-way bill work inside the nested TaxPro.EWay class: enums that
 * give transport, document and supply kinds their numeric codes, classes marked [DataContract]
 * whose [DataMember] fields are what DataContractSerializer reads and writes, and plain input
 * classes for cancelling and generating bills. The input classes pair header fields with a detail
 * list that their constructors create empty. No type here has logic beyond field storage and empty
 * or list-creating constructors.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        #region TaxPro

        public partial class TaxPro
        {
            #region Eway

            public partial class EWay
            {
                #region Enum

                /// <summary>
                /// The explicit values fix each mode's number, so reordering members would not
                /// change a cast result such as (int)TransMode.Ship, which is 4. A field of this
                /// type left unset holds 0, which matches no named member.
                /// </summary>
                public enum TransMode
                {
                    Road = 1,
                    Rail = 2,
                    Air = 3,
                    Ship = 4
                }

                /// <summary>
                /// Like TransMode, an unset field of this type holds 0, which matches no named
                /// member. BillTo_ShipTo is 2 and BillFrom_ShipFrom is 3.
                /// </summary>
                public enum TransType
                {
                    Regular = 1,
                    BillTo_ShipTo = 2,
                    BillFrom_ShipFrom = 3,
                    CombinationOf2and3 = 4
                }

                /// <summary>
                /// These members have no explicit values, so they are numbered by position from 0.
                /// INV is 0 and CNT is 4, and an unset field equals INV. ToString yields the member
                /// name, for example "BIL".
                /// </summary>
                public enum DocType
                {
                    INV, BIL, BOE, CHL, CNT, OTH
                }

                /// <summary>
                /// Values run from 1 to 12 with no gaps, and the trailing comma after the last
                /// member is legal C#. An unset field holds 0, which matches no member.
                /// </summary>
                public enum SubSupplyType
                {
                    Supply = 1,
                    Import = 2,
                    Export = 3,
                    Jobwork = 4,
                    ForOwnUse = 5,
                    JobworkReturns = 6,
                    SalesReturn = 7,
                    Others = 8,
                    SKD_CKD = 9,
                    LineSales = 10,
                    RecipientNotKnown = 11,
                    ExhibitionOrFairs = 12,
                }

                #endregion Enum

                #region DataContract_Class

                public partial class GenerateSuccessResponse
                {
                    /// <summary>
                    /// The class is partial and declares nothing in this file except this empty
                    /// constructor.
                    /// </summary>
                    public GenerateSuccessResponse()
                    {
                    }
                }
                /// <summary>
                /// Only fields carrying DataMemberAttribute take part in data contract
                /// serialization. The constructors add no state.
                /// </summary>
                [DataContract]
                public class ErrorResponse
                {
                    [DataMemberAttribute]
                    public int status;
                    [DataMemberAttribute]
                    public errorcode error;
                    public ErrorResponse()
                    {
                    }
                    /// <summary>
                    /// The nested class holds the numeric error code that the error field points
                    /// to.
                    /// </summary>
                    public class errorcode
                    {
                        [DataMemberAttribute]
                        public int errorCodes;
                        public errorcode()
                        {

                        }
                    }
                }
                /// <summary>
                /// Both fields are plain strings, so the cancel date is kept exactly as received
                /// and is not parsed into a DateTime.
                /// </summary>
                [DataContract]
                public class CancelSuccessResponse
                {
                    [DataMemberAttribute]
                    public string ewayBillNo;
                    [DataMemberAttribute]
                    public string cancelDate;
                    public CancelSuccessResponse()
                    {

                    }
                }
                /// <summary>
                /// Describes one line item by number, product, quantity and unit, with separate
                /// CGST, SGST, IGST and cess rates plus the taxable amount. Every member is a
                /// DataMember.
                /// </summary>
                [DataContract]
                public class BillDetail
                {
                    [DataMemberAttribute]
                    public int itemNo;
                    [DataMemberAttribute]
                    public string productName;
                    [DataMemberAttribute]
                    public string productDesc;
                    [DataMemberAttribute]
                    public int hsnCode;
                    [DataMemberAttribute]
                    public double quantity;
                    [DataMemberAttribute]
                    public string qtyUnit;
                    [DataMemberAttribute]
                    public double cgstRate;
                    [DataMemberAttribute]
                    public double sgstRate;
                    [DataMemberAttribute]
                    public double igstRate;
                    [DataMemberAttribute]
                    public double cessRate;
                    [DataMemberAttribute]
                    public double cessNonAdvol;
                    [DataMemberAttribute]
                    public double cessAdvol;
                    [DataMemberAttribute]
                    public double taxableAmount;
                }

                #endregion DataContract_Class

                #region MultipleSalesAndReturns_InOneWebService

                /// <summary>
                /// Carries the user's GSTIN, a token and e-way credentials, with one DetailInfo for
                /// each bill to cancel.
                /// </summary>
                public class CancelEWayInput
                {

                    public CancelEWayInput()
                    {
                        // The list is created up front so callers can Add entries at once. Because
                        // the field is public, it can still be replaced, including with null.
                        detail = new List<DetailInfo>();
                    }
                    public string userGstin;
                    public string token;
                    public string eway_user_name;
                    public string eway_password;
                    public List<DetailInfo> detail;

                    public class DetailInfo
                    {

                        public DetailInfo()
                        {

                        }
                        public string eway_bill_no;
                        public string vno;
                        public string vid;
                        /// <summary>
                        /// This is a DateTime value type, so an entry whose date is never set holds
                        /// DateTime.MinValue rather than null.
                        /// </summary>
                        public DateTime eway_cancel_date;
                    }
                }
                /// <summary>
                /// Holds the header of one bill, covering location, party, port, state codes and
                /// transport details, with its item lines in detail. It also includes the cancel
                /// fields eway_bill_no and eway_cancel_date.
                /// </summary>
                public class EWayDataInput
                {
                    public EWayDataInput()
                    {
                        // As in CancelEWayInput, the constructor creates the list empty so lines
                        // can be appended straight away.
                        detail = new List<EWayDataInputDetail>();
                    }
                    public double bill_amount;
                    public DateTime eway_cancel_date;
                    public string eway_bill_no;
                    public string vno;
                    public string vid;

                    public string location_name;
                    public string location_gst_no;
                    public string location_address;
                    public string location_city_name;
                    public int location_pin;
                    public int location_state_code;
                    public SubSupplyType subSupplyType;
                    public DocType docType;
                    public DateTime vdate;
                    public string party_gst_no;
                    public string party_name;
                    public string party_address1;
                    public string party_address2;
                    public string party_country;
                    /// <summary>
                    /// State codes and PINs are ints, so an unset one reads as 0 rather than as
                    /// missing.
                    /// </summary>
                    public int port_state_code;
                    public string destination;
                    public int party_state_code;
                    public int actual_to_state_code;
                    public int actual_from_state_code;
                    public int port_pin;
                    public int party_pin;
                    /// <summary>
                    /// If this is not assigned, it holds 0, and the same applies to trans_type and
                    /// subSupplyType.
                    /// </summary>
                    public TransMode trans_mode;
                    public TransType trans_type;
                    public int distance;
                    public string transporter_name;
                    public string transporter_gstn;
                    public string transporter_doc_no;
                    public DateTime transporter_doc_date;
                    public string vehicle_no;
                    public List<EWayDataInputDetail> detail;
                }
                /// <summary>
                /// Holds one item line of an EWayDataInput, with tax amounts kept next to their
                /// rates. There is no constructor, so numeric fields start at 0 and strings start
                /// as null.
                /// </summary>
                public class EWayDataInputDetail
                {
                    public double taxable;
                    public int sequence;
                    public string item_name;
                    public string item_description;
                    public int hsn_code;
                    public double qty;
                    public string unit_name;
                    public double cgst_tax_amount;
                    public double cgst_tax_rate;
                    public double sgst_tax_amount;
                    public double sgst_tax_rate;
                    public double igst_tax_amount;
                    public double igst_tax_rate;
                    public double cess_amount;
                    /// <summary>
                    /// Stored as its own field, tax_amount is not computed from the CGST, SGST,
                    /// IGST and cess amounts anywhere in this class.
                    /// </summary>
                    public double tax_amount;
                }

                #endregion MultipleSalesAndReturns_InOneWebService

            }
            #endregion Eway
        }
        #endregion TaxPro
    }
}

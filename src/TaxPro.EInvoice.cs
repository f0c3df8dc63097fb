/*
 * Declares the e-invoice data in two layers: input classes the ERP fills per bill and per line,
 * and DataContract upload sections named after the e-invoice JSON keys. The input side uses ERP
 * types such as DateTime, int state codes, bool flags and enums. The upload side carries dates,
 * state codes and flags as strings and amounts as doubles, so each value has to be converted when
 * it is copied across. Json.NET writes only the DataMember fields of the sections, under their
 * member names. A new EInvoiceDataInput already has an empty detail list and a new
 * UploadItemDetail an empty BchDtls, so neither needs a null check.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        public partial class TaxPro
        {
            public partial class EInvoice
            {
                #region Enum

                /// <summary>
                /// Names are sent as the document type, so None (0) stands for an unset type.
                /// </summary>
                public enum InvType
                {
                    None,
                    INV,
                    CRN,
                    DBN
                }

                /// <summary>
                /// Names are sent as the supply type code.
                /// </summary>
                public enum SupplyType
                {
                    /// <summary>
                    /// B2B is 0, so an input whose supply_type is never set goes out as B2B.
                    /// </summary>
                    B2B,
                    SEZWP,
                    SEZWOP,
                    EXPWP,
                    EXPWOP,
                    DEXP
                }

                #endregion Enum

                #region input

                /// <summary>
                /// An unset DateTime field here is DateTime.MinValue, not
                /// IntegrationConvert.DBMinimumDate; the e-way example sets its unset dates to
                /// DBMinimumDate explicitly.
                /// </summary>
                public class EInvoiceDataInput
                {
                    public EInvoiceDataInput()
                    {
                        detail = new List<EInvoiceDataDetailInput>();
                    }
                    public string vid;
                    public string vno;
                    public DateTime vdate;
                    public string irn;
                    public DateTime cancel_dt;
                    public SupplyType supply_type;
                    /// <summary>
                    /// Left unset, this is InvType.None.
                    /// </summary>
                    public InvType invoice_type;
                    /// <summary>
                    /// These bools have only string counterparts in the upload sections, whose flag
                    /// members are all text.
                    /// </summary>
                    public bool rcm_applicable;
                    public bool e_commerce_supply;
                    public string e_comm_party_gst;
                    public bool export_case;

                    public string location_name;
                    public string location_gst_no;
                    public string location_address_1;
                    public string location_address_2;
                    public string location_state_name;
                    /// <summary>
                    /// Pin stays an int in the upload sections, but state codes there are Stcd
                    /// strings, so 27 goes out as text.
                    /// </summary>
                    public int location_pin;
                    public int location_state_code;
                    public string location_phone;
                    public string location_email;

                    public string party_gst_no;
                    public string party_name;
                    public string party_address_1;
                    public string party_address_2;
                    public string party_state_name;
                    public int party_pin;
                    public int party_state_code;
                    /// <summary>
                    /// Kept apart from party_state_code; UploadBuyerDtls likewise has separate Pos
                    /// and Stcd strings.
                    /// </summary>
                    public int place_of_supply_state_code;
                    public string party_phone;
                    public string party_email;
                    public string party_country;

                    public string dispatch_from_name;
                    public string dispatch_from_address_1;
                    public string dispatch_from_city_name;
                    public int dispatch_from_pin;
                    public int dispatch_from_state_code;

                    /// <summary>
                    /// This group has its own GSTIN and state code, matching the Gstin and Stcd of
                    /// UploadShipDtls.
                    /// </summary>
                    public string party_shipping_name;
                    public string party_shipping_gst_no;
                    public string party_shipping_address_1;
                    public string party_shipping_address_2;
                    public string party_shipping_state_name;
                    public int party_shipping_pin;
                    public int party_shipping_state_code;

                    public string export_transporter_doc_no;
                    public DateTime export_transporter_doc_date;
                    public string port_of_discharge;
                    public string currency_code;

                    public string transporter_gstn;
                    public string transporter_name;
                    /// <summary>
                    /// Shares the EWay.TransMode enum with the e-way bill input, while
                    /// UploadEwbDtls.TransMode is a string.
                    /// </summary>
                    public EWay.TransMode trans_mode;
                    public string vehicle_no;
                    public string transporter_doc_no;
                    public DateTime transporter_doc_date;
                    /// <summary>
                    /// An int, matching UploadEwbDtls.Distance, so a fractional distance cannot be
                    /// expressed.
                    /// </summary>
                    public int distance;

                    public double bill_amount;
                    public double cur_bill_amount;
                    public double discount_after_tax;
                    public double othchrg_after_tax;
                    public double round_off;

                    public List<EInvoiceDataDetailInput> detail;
                }

                public class EInvoiceDataDetailInput
                {
                    public string item_description;
                    /// <summary>
                    /// A bool here, but IsServc in UploadItemDetail is a string flag.
                    /// </summary>
                    public bool is_service_item;
                    /// <summary>
                    /// A string, so leading zeros survive, unlike the int hsn_code of the e-way
                    /// detail.
                    /// </summary>
                    public string hsn_code;
                    public string barcode;
                    /// <summary>
                    /// qty and free_qty are doubles, so a fractional quantity such as 2.5 passes
                    /// through, and Qty and FreeQty upload as doubles too.
                    /// </summary>
                    public double qty;
                    public double free_qty;
                    public string unit_name;
                    public double rate;
                    public double amount;
                    public double discount_before_tax;
                    public double othchrg_before_tax;
                    public double othchrg_after_tax;
                    public double taxable;
                    public double tax_rate;
                    public double cgst_tax_amount;
                    public double sgst_tax_amount;
                    public double igst_tax_amount;
                    public double tax_amount;
                    public double cess_rate;
                    public double cess_amount;
                    public string order_no;
                    public string batch_no;
                    /// <summary>
                    /// A DateTime here, while the batch section's ExpDt is a string.
                    /// </summary>
                    public DateTime batch_expiry_date;
                }

                #endregion input

                #region upload sections

                /// <summary>
                /// Every member is a string, so yes/no values travel as text rather than JSON
                /// booleans; Json.NET's default settings write an unset string as null instead of
                /// leaving it out.
                /// </summary>
                [DataContract]
                public class UploadTranDtls
                {
                    [DataMember]
                    public string TaxSch;
                    [DataMember]
                    public string SupTyp;
                    [DataMember]
                    public string RegRev;
                    [DataMember]
                    public string EcmGstin;
                    [DataMember]
                    public string IgstOnIntra;
                }

                [DataContract]
                public class UploadDocDtls
                {
                    [DataMember]
                    public string Typ;
                    [DataMember]
                    public string No;
                    /// <summary>
                    /// A string, so the date format is whatever the code that fills it writes;
                    /// Json.NET's own DateTime format does not apply.
                    /// </summary>
                    [DataMember]
                    public string Dt;
                }

                [DataContract]
                public class UploadSellerDtls
                {
                    [DataMember]
                    public string Gstin;
                    [DataMember]
                    public string LglNm;
                    [DataMember]
                    public string TrdNm;
                    [DataMember]
                    public string Addr1;
                    [DataMember]
                    public string Addr2;
                    [DataMember]
                    public string Loc;
                    /// <summary>
                    /// Pin is written as a JSON number, and an unset Pin as 0.
                    /// </summary>
                    [DataMember]
                    public int Pin;
                    [DataMember]
                    public string Stcd;
                    [DataMember]
                    public string Ph;
                    [DataMember]
                    public string Em;
                }

                [DataContract]
                public class UploadBuyerDtls
                {
                    [DataMember]
                    public string Gstin;
                    [DataMember]
                    public string LglNm;
                    [DataMember]
                    public string TrdNm;
                    [DataMember]
                    public string Pos;
                    [DataMember]
                    public string Addr1;
                    [DataMember]
                    public string Addr2;
                    [DataMember]
                    public string Loc;
                    [DataMember]
                    public int Pin;
                    [DataMember]
                    public string Stcd;
                    [DataMember]
                    public string Ph;
                    [DataMember]
                    public string Em;
                }

                /// <summary>
                /// Unlike the ship section, this section has no Gstin or trade name.
                /// </summary>
                [DataContract]
                public class UploadDispatchDtls
                {
                    [DataMember]
                    public string Nm;
                    [DataMember]
                    public string Addr1;
                    [DataMember]
                    public string Addr2;
                    [DataMember]
                    public string Loc;
                    [DataMember]
                    public int Pin;
                    [DataMember]
                    public string Stcd;
                }

                [DataContract]
                public class UploadShipDtls
                {
                    [DataMember]
                    public string Gstin;
                    [DataMember]
                    public string LglNm;
                    [DataMember]
                    public string TrdNm;
                    [DataMember]
                    public string Addr1;
                    [DataMember]
                    public string Addr2;
                    [DataMember]
                    public string Loc;
                    [DataMember]
                    public int Pin;
                    [DataMember]
                    public string Stcd;
                }

                [DataContract]
                public class UploadExpDtls
                {
                    [DataMember]
                    public string ShipBNo;
                    [DataMember]
                    public string ShipBDt;
                    [DataMember]
                    public string Port;
                    [DataMember]
                    public string RefClm;
                    [DataMember]
                    public string ForCur;
                    [DataMember]
                    public string CntCode;
                    [DataMember]
                    public double ExpDuty;
                }

                [DataContract]
                public class UploadValDtls
                {
                    /// <summary>
                    /// These totals are meant to agree: TotInvVal is AssVal plus CgstVal, SgstVal,
                    /// IgstVal, CesVal, StCesVal and OthChrg, less Discount, plus RndOffAmt; e.g.
                    /// AssVal 1000 and IgstVal 180 with nothing else give 1180.
                    /// </summary>
                    [DataMember]
                    public double AssVal;
                    [DataMember]
                    public double CgstVal;
                    [DataMember]
                    public double SgstVal;
                    [DataMember]
                    public double IgstVal;
                    [DataMember]
                    public double CesVal;
                    [DataMember]
                    public double StCesVal;
                    [DataMember]
                    public double Discount;
                    [DataMember]
                    public double OthChrg;
                    [DataMember]
                    public double RndOffAmt;
                    [DataMember]
                    public double TotInvVal;
                    [DataMember]
                    public double TotInvValFc;
                }

                /// <summary>
                /// The builder always sends no payment, reference, additional document or item
                /// attribute details, so these sections carry no members.
                /// </summary>
                [DataContract]
                public class UploadPayDtls
                {
                }

                [DataContract]
                public class UploadRefDtls
                {
                }

                [DataContract]
                public class UploadRefAddlDocDtls
                {
                }

                [DataContract]
                public class UploadAttribDtls
                {
                }

                /// <summary>
                /// TransDocDt is a string, so the input's DateTime transporter_doc_date must be
                /// formatted before it lands here.
                /// </summary>
                [DataContract]
                public class UploadEwbDtls
                {
                    [DataMember]
                    public string TransId;
                    [DataMember]
                    public string TransName;
                    [DataMember]
                    public string TransMode;
                    [DataMember]
                    public int Distance;
                    [DataMember]
                    public string TransDocNo;
                    [DataMember]
                    public string TransDocDt;
                    [DataMember]
                    public string VehNo;
                    [DataMember]
                    public string VehType;
                }

                /// <summary>
                /// ExpDt and WrDt are strings; the input line supplies only batch_no and
                /// batch_expiry_date.
                /// </summary>
                [DataContract]
                public class UploadBchDtls
                {
                    [DataMember]
                    public string Nm;
                    [DataMember]
                    public string ExpDt;
                    [DataMember]
                    public string WrDt;
                }

                [DataContract]
                public class UploadItemDetail
                {
                    [DataMember]
                    public string SlNo;
                    [DataMember]
                    public string PrdDesc;
                    [DataMember]
                    public string IsServc;
                    [DataMember]
                    public string HsnCd;
                    [DataMember]
                    public string Barcde;
                    /// <summary>
                    /// Line amounts build on one another: TotAmt is Qty times UnitPrice, AssAmt is
                    /// TotAmt less Discount, and TotItemVal adds the GST and cess amounts and
                    /// OthChrg to AssAmt. For example, 10 at 100 gives 1000, and 18% IGST of 180
                    /// makes the total 1180.
                    /// </summary>
                    [DataMember]
                    public double Qty;
                    [DataMember]
                    public double FreeQty;
                    [DataMember]
                    public string Unit;
                    [DataMember]
                    public double UnitPrice;
                    [DataMember]
                    public double TotAmt;
                    [DataMember]
                    public double Discount;
                    [DataMember]
                    public double PreTaxVal;
                    [DataMember]
                    public double AssAmt;
                    /// <summary>
                    /// GstRt is the whole rate, e.g. 18, and the split shows only in the amounts:
                    /// on 1000, an intra-state line carries CgstAmt 90 and SgstAmt 90, and an
                    /// inter-state line carries IgstAmt 180.
                    /// </summary>
                    [DataMember]
                    public double GstRt;
                    [DataMember]
                    public double IgstAmt;
                    [DataMember]
                    public double CgstAmt;
                    [DataMember]
                    public double SgstAmt;
                    [DataMember]
                    public double CesRt;
                    [DataMember]
                    public double CesAmt;
                    [DataMember]
                    public double CesNonAdvlAmt;
                    [DataMember]
                    public double StateCesRt;
                    [DataMember]
                    public double StateCesAmt;
                    [DataMember]
                    public double StateCesNonAdvlAmt;
                    [DataMember]
                    public double OthChrg;
                    [DataMember]
                    public double TotItemVal;
                    [DataMember]
                    public string OrdLineRef;
                    [DataMember]
                    public UploadBchDtls BchDtls;
                    /// <summary>
                    /// Not created by the constructor, so it stays null, and is written as null,
                    /// unless set.
                    /// </summary>
                    [DataMember]
                    public List<UploadAttribDtls> AttribDtls;

                    /// <summary>
                    /// BchDtls is created so the builder can assign into it; it sets it to null for
                    /// lines without a batch.
                    /// </summary>
                    public UploadItemDetail()
                    {
                        BchDtls = new UploadBchDtls();
                    }
                }

                #endregion upload sections
            }
        }
    }
}

/*
 * Builds e-invoice upload payloads from the program's invoice inputs and checks each one before it
 * can be sent. GetEInvoice walks the input invoices in order and fills one UploadMain per invoice,
 * section by section: transaction, document, seller, buyer, dispatch, shipping, export, e-way
 * bill, items and totals. Each rule that fails appends a line to a per-invoice error string.
 * Invoices whose error string ends up non-empty are passed to AddEWayResponse with dtResult and
 * left out of the returned list. UploadMain is the data contract being filled; its constructor
 * creates every section, so the builder writes into sections directly and sets a section to null
 * to leave it out.
 */
using System.Collections.Generic;
using System.Data;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        public partial class TaxPro
        {
            public partial class EInvoice
            {
                #region Upload

                /// <summary>
                /// Returns only the invoices that passed every check; each rejected invoice goes to
                /// dtResult through AddEWayResponse instead. A null or empty input returns null
                /// with error_message left empty. If every invoice is rejected, the result is an
                /// empty list, not null. project_mode changes a few values: the transporter name
                /// fallback, the item total and unit price formulas, and the item value formula.
                /// </summary>
                public static List<UploadMain> GetEInvoice(List<EInvoiceDataInput> input, DataTable dtResult, ProjectMode project_mode, out string error_message)
                {
                    // error_message is set only when an exception escapes the loop. Validation
                    // failures never set it; they go through eInvErrMsg and dtResult instead.
                    error_message = string.Empty;
                    // Collects every validation message for the current invoice. Messages are
                    // concatenated rather than stopping at the first one, so a single rejection
                    // can report several problems at once.
                    string eInvErrMsg = "";

                    try
                    {
                        // Null and empty input both return null before objList is created. Callers
                        // must therefore treat null as "nothing built", not only as a failure.
                        if (input == null)
                            return null;

                        if (input.Count <= 0)
                            return null;

                        var objList = new List<UploadMain>();
                        // Invoices are handled independently. A validation failure on one invoice
                        // only skips that invoice, but any exception aborts the whole batch
                        // through the catch below.
                        foreach (var invoice in input)
                        {
                            // Reset per invoice so that messages from the previous invoice do not
                            // cause this one to be rejected.
                            eInvErrMsg = "";
                            var vno = invoice.vno;
                            var dataInput = new UploadMain();
                            dataInput.Version = "1.0";
                            // bill_id carries the input vid so callers can match a built payload
                            // back to its source invoice. It has no DataMember attribute, so it is
                            // not part of the serialized contract.
                            dataInput.bill_id = invoice.vid;

                            dataInput.Irn = invoice.irn;
                            // A non-blank IRN whose cancel_dt still equals
                            // IntegrationConvert.DBMinimumDate is reported and skipped straight
                            // away, before any other checks run. A non-blank IRN with any other
                            // cancel_dt falls through and is rebuilt like a new invoice.
                            if (!string.IsNullOrWhiteSpace(invoice.irn))
                            {
                                if (invoice.cancel_dt == IntegrationConvert.DBMinimumDate)
                                {
                                    eInvErrMsg = eInvErrMsg + "EInvoice No. Already Generated" + System.Environment.NewLine;
                                    GSPIntegrationService.AddEWayResponse(dtResult, vno, invoice.irn, eInvErrMsg);
                                    continue;
                                }
                            }

                            dataInput.TranDtls.TaxSch = "GST";/*Mandatory*/
                            // The enum's name text is sent as the supply type. Renaming enum
                            // members therefore changes the payload.
                            dataInput.TranDtls.SupTyp = invoice.supply_type.ToString(); /*Mandatory*/



                            // The flag is mapped to the Y/N text the payload expects.
                            if (invoice.rcm_applicable) //Mandatory
                                dataInput.TranDtls.RegRev = "Y";
                            else
                                dataInput.TranDtls.RegRev = "N";


                            // The e-commerce GSTIN is only length-checked when it is non-blank; a
                            // blank value is not an error. Non-e-commerce invoices get an empty
                            // string here, which the next step turns into null.
                            if (invoice.e_commerce_supply)
                            {
                                dataInput.TranDtls.EcmGstin = invoice.e_comm_party_gst;

                                if (!string.IsNullOrWhiteSpace(dataInput.TranDtls.EcmGstin))
                                    if (dataInput.TranDtls.EcmGstin.Length != 15)
                                        eInvErrMsg = eInvErrMsg + "ECommPartyGST No. Length should be 15 only" + System.Environment.NewLine;

                            }
                            else
                                dataInput.TranDtls.EcmGstin = "";
                            // Blank values become null, presumably so the field is sent as absent
                            // rather than as an empty string.
                            if (string.IsNullOrWhiteSpace(dataInput.TranDtls.EcmGstin))
                                dataInput.TranDtls.EcmGstin = null;

                            // Fixed at "N" for every invoice; no input field can change it.
                            dataInput.TranDtls.IgstOnIntra = "N";
                            // ---------------------------- tran dtls end  


                            dataInput.DocDtls.Typ = invoice.invoice_type.ToString(); /*Mandatory*/
                            // InvType.None clears the type and rejects the invoice. Any other
                            // member's name text is sent as the document type.
                            if (invoice.invoice_type == InvType.None)
                            {
                                dataInput.DocDtls.Typ = "";/*Mandatory*/
                                eInvErrMsg = eInvErrMsg + "Invalid VType "+ invoice.invoice_type.ToString() + System.Environment.NewLine;
                            }
                            dataInput.DocDtls.No = vno; /*Mandatory*/

                            // Voucher numbers are checked for a leading '/' or '-' and for a
                            // length over 16. For example, "INV/2024/000123" has 15 characters and
                            // passes, while "-12" is rejected.
                            if (vno.StartsWith("/") || vno.StartsWith("-"))
                                eInvErrMsg = eInvErrMsg + "Bill No start with Invalid character(/, -) " + System.Environment.NewLine;

                            if (vno.Length > 16)
                                eInvErrMsg = eInvErrMsg + "Bill No Length should not exceed 16 digits " + System.Environment.NewLine;

                            // Dates in year 2000 or earlier are treated as unset and sent as null;
                            // later dates are formatted as two-digit day/two-digit
                            // month/four-digit year.
                            if (invoice.vdate.Year > 2000)
                                dataInput.DocDtls.Dt = invoice.vdate.ToString("dd/MM/yyyy");/*Mandatory*/
                            else
                                dataInput.DocDtls.Dt = null;

                            // The location name fills both the legal and trade name, so the 3–100
                            // length check below covers both.
                            dataInput.SellerDtls.LglNm = invoice.location_name; /*Mandatory*/
                            dataInput.SellerDtls.TrdNm = invoice.location_name; /*Mandatory*/
                            dataInput.SellerDtls.Gstin = invoice.location_gst_no;  /*Mandatory*/
                            // Line breaks in the address are turned into spaces before LeftString
                            // is applied with a limit of 100. A null address becomes "", which
                            // then fails the 3–100 check for Addr1.
                            if (invoice.location_address_1 != null)
                                dataInput.SellerDtls.Addr1 = IntegrationConvert.LeftString(invoice.location_address_1.Replace("\r", " ").Replace("\n", " "), 100);
                            else
                                dataInput.SellerDtls.Addr1 = "";
                            if (invoice.location_address_2 != null)
                                dataInput.SellerDtls.Addr2 = IntegrationConvert.LeftString(invoice.location_address_2.Replace("\r", " ").Replace("\n", " "), 100);
                            else
                                dataInput.SellerDtls.Addr2 = "";
                            dataInput.SellerDtls.Loc = invoice.location_state_name;
                            dataInput.SellerDtls.Pin = invoice.location_pin;
                            // D2 pads the state code to two digits, for example 7 becomes "07". A
                            // code of 0 becomes "00", which the zero check below catches after
                            // converting back to an integer.
                            dataInput.SellerDtls.Stcd = invoice.location_state_code.ToString("D2");

                            dataInput.SellerDtls.Ph = invoice.location_phone;
                            dataInput.SellerDtls.Em = invoice.location_email;

                            // The seller GSTIN must be exactly 15 characters. Like the other
                            // seller checks, it adds a message and continues, so every seller
                            // problem is reported together.
                            if (dataInput.SellerDtls.Gstin.Length != 15)
                                eInvErrMsg = eInvErrMsg + "Location GSTIN length should be 15 only " + System.Environment.NewLine;

                            if (dataInput.SellerDtls.LglNm.Length < 3 || dataInput.SellerDtls.LglNm.Length > 100)
                                eInvErrMsg = eInvErrMsg + "Location Print name length should between 3 to 100 only " + System.Environment.NewLine;

                            if (dataInput.SellerDtls.Addr1.Length < 3 || dataInput.SellerDtls.Addr1.Length > 100)
                                eInvErrMsg = eInvErrMsg + "Location Address 1 length should between 3 to 100 only " + System.Environment.NewLine;

                            // Unlike Addr1, Addr2 is optional: blank becomes null and it is never
                            // length-checked.
                            if (string.IsNullOrWhiteSpace(dataInput.SellerDtls.Addr2))
                                dataInput.SellerDtls.Addr2 = null;

                            if (dataInput.SellerDtls.Loc.Length < 3 || dataInput.SellerDtls.Loc.Length > 50)
                                eInvErrMsg = eInvErrMsg + "Location State Name length should between 3 to 50 only " + System.Environment.NewLine;

                            // The PIN must be a six-digit number in the range 100000–999999, so
                            // 560001 passes and 56001 fails.
                            if (dataInput.SellerDtls.Pin < 100000 || dataInput.SellerDtls.Pin > 999999)
                                eInvErrMsg = eInvErrMsg + "Location Pin is not correct " + System.Environment.NewLine;

                            if (IntegrationConvert.ToInt32(dataInput.SellerDtls.Stcd) == 0)
                                eInvErrMsg = eInvErrMsg + "Location State Code cannot be zero " + System.Environment.NewLine;

                            // Phone and email are optional. A non-blank value outside the length
                            // range is an error; a blank value is sent as null. A value within the
                            // range is kept as given.
                            if (!string.IsNullOrWhiteSpace(dataInput.SellerDtls.Ph) && (dataInput.SellerDtls.Ph.Length < 6 || dataInput.SellerDtls.Ph.Length > 12))
                                eInvErrMsg = eInvErrMsg + "Location Phone length should between 6 to 12 only " + System.Environment.NewLine;
                            else if (string.IsNullOrWhiteSpace(dataInput.SellerDtls.Ph))
                                dataInput.SellerDtls.Ph = null;

                            if (!string.IsNullOrWhiteSpace(dataInput.SellerDtls.Em) && (dataInput.SellerDtls.Em.Length < 6 || dataInput.SellerDtls.Em.Length > 100))
                                eInvErrMsg = eInvErrMsg + "Location Email length should between 6 to 100 only " + System.Environment.NewLine;
                            else if (string.IsNullOrWhiteSpace(dataInput.SellerDtls.Em))
                                dataInput.SellerDtls.Em = null;

                            // Export invoices skip the 15-character check because the GSTIN is
                            // replaced with "URP" further down in the export branch.
                            dataInput.BuyerDtls.Gstin = invoice.party_gst_no;/*Mandatory*/
                            if (!invoice.export_case)
                                if (dataInput.BuyerDtls.Gstin.Length != 15)
                                    eInvErrMsg = eInvErrMsg + "Buyer GSTIN length should be 15 only " + System.Environment.NewLine;



                            dataInput.BuyerDtls.LglNm = invoice.party_name;/*Mandatory*/
                            dataInput.BuyerDtls.TrdNm = invoice.party_name;
                            // Legal and trade names both come from party_name, so this single
                            // check covers both.
                            if (dataInput.BuyerDtls.LglNm.Length < 3 || dataInput.BuyerDtls.LglNm.Length > 100)
                                eInvErrMsg = eInvErrMsg + "Party name length should between 3 to 100 only " + System.Environment.NewLine;

                            // party_address_1 is used without a null check, unlike the seller
                            // address above.
                            dataInput.BuyerDtls.Addr1 = IntegrationConvert.LeftString(invoice.party_address_1.Replace("\r", " ").Replace("\n", " "), 100);
                            if (dataInput.BuyerDtls.Addr1.Length < 3 || dataInput.BuyerDtls.Addr1.Length > 100)
                                eInvErrMsg = eInvErrMsg + "Party Address length should between 3 to 100 only " + System.Environment.NewLine;
                            // A null second address becomes "", and then null through the blank
                            // check that follows.
                            if (invoice.party_address_2 == null)
                                dataInput.BuyerDtls.Addr2 = "";
                            else
                                dataInput.BuyerDtls.Addr2 = IntegrationConvert.LeftString(invoice.party_address_2.Replace("\r", " ").Replace("\n", " "), 100);

                            if (string.IsNullOrWhiteSpace(dataInput.BuyerDtls.Addr2))
                                dataInput.BuyerDtls.Addr2 = null;

                            dataInput.BuyerDtls.Ph = invoice.party_phone;
                            if (!string.IsNullOrWhiteSpace(dataInput.BuyerDtls.Ph) && (dataInput.BuyerDtls.Ph.Length < 6 || dataInput.BuyerDtls.Ph.Length > 12))
                                eInvErrMsg = eInvErrMsg + "Party Phone length should between 6 to 12 only " + System.Environment.NewLine;
                            else if (string.IsNullOrWhiteSpace(dataInput.BuyerDtls.Ph))
                                dataInput.BuyerDtls.Ph = null;

                            dataInput.BuyerDtls.Em = invoice.party_email;
                            if (!string.IsNullOrWhiteSpace(dataInput.BuyerDtls.Em) && (dataInput.BuyerDtls.Em.Length < 6 || dataInput.BuyerDtls.Em.Length > 100))
                                eInvErrMsg = eInvErrMsg + "Party Email length should between 6 to 100 only " + System.Environment.NewLine;
                            else if (string.IsNullOrWhiteSpace(dataInput.BuyerDtls.Em))
                                dataInput.BuyerDtls.Em = null;



                            // The buyer state name allows up to 100 characters, whereas the
                            // seller's allows 50.
                            dataInput.BuyerDtls.Loc = invoice.party_state_name;
                            if (dataInput.BuyerDtls.Loc.Length < 3 || dataInput.BuyerDtls.Loc.Length > 100)
                                eInvErrMsg = eInvErrMsg + "Party State Name length should between 3 to 100 only " + System.Environment.NewLine;

                            // Export invoices get fixed buyer values: PIN 999999, GSTIN "URP", and
                            // place of supply and state code "96". Their own PIN and state code
                            // are not checked.
                            if (invoice.export_case)
                            {
                                dataInput.BuyerDtls.Pin = 999999;
                                dataInput.BuyerDtls.Gstin = "URP";
                                dataInput.BuyerDtls.Pos = "96"; /*Mandatory*/
                                dataInput.BuyerDtls.Stcd = "96";/* Mandatory*/
                            }
                            else
                            {
                                // For domestic invoices, the place of supply comes from
                                // place_of_supply_state_code when it is non-zero and from
                                // party_state_code otherwise. For example, 0 and 29 give "29".
                                if (invoice.place_of_supply_state_code != 0)
                                    dataInput.BuyerDtls.Pos = invoice.place_of_supply_state_code.ToString("D2");
                                else
                                    dataInput.BuyerDtls.Pos = invoice.party_state_code.ToString("D2");  /* Mandatory*/
                                // After D2 formatting, codes 0–99 give two characters, so this
                                // check only fires for codes of 100 or more or negative codes.
                                if (dataInput.BuyerDtls.Pos.Length < 1 || dataInput.BuyerDtls.Pos.Length > 2)
                                    eInvErrMsg = eInvErrMsg + "Destination Code length should between 1 to 2 only " + System.Environment.NewLine;

                                dataInput.BuyerDtls.Pin = invoice.party_pin;/*Mandatory*/
                                if (dataInput.BuyerDtls.Pin < 100000 || dataInput.BuyerDtls.Pin > 999999)
                                    eInvErrMsg = eInvErrMsg + "Party Pin is not correct " + System.Environment.NewLine;

                                dataInput.BuyerDtls.Stcd = invoice.party_state_code.ToString("D2"); /*Mandatory*/
                                // The check is on the raw integer, because "00" would pass a
                                // length check.
                                if (invoice.party_state_code == 0)
                                    eInvErrMsg = eInvErrMsg + "Party State Code cannot be zero " + System.Environment.NewLine;
                            }


                            // Dispatch details are omitted for exports and whenever no dispatch
                            // name is given. Only a named dispatch point fills the section.
                            if (invoice.export_case)
                            {
                                dataInput.DispDtls = null;
                            }
                            else
                            {
                                if (string.IsNullOrWhiteSpace(invoice.dispatch_from_name))
                                    dataInput.DispDtls = null;
                                else
                                {
                                    dataInput.DispDtls.Nm = invoice.dispatch_from_name;
                                    // Dispatch Addr2 is always sent as null, and none of the
                                    // dispatch fields are validated here.
                                    dataInput.DispDtls.Addr1 = IntegrationConvert.LeftString(invoice.dispatch_from_address_1.Replace("\r", " ").Replace("\n", " "), 100);
                                    dataInput.DispDtls.Addr2 = null;
                                    dataInput.DispDtls.Loc = invoice.dispatch_from_city_name;
                                    dataInput.DispDtls.Stcd = invoice.dispatch_from_state_code.ToString("D2");
                                    dataInput.DispDtls.Pin = invoice.dispatch_from_pin;
                                }
                            }

                            // The flag is set to true here and never changed, so the shipping
                            // GSTIN check below runs whenever shipping details are built.
                            bool bSkipDefaultShipDetail = true;
                            // The shipping state name decides whether shipping details are sent at
                            // all; if it is blank, the whole section is null.
                            if (string.IsNullOrWhiteSpace(invoice.party_shipping_state_name))
                                dataInput.ShipDtls = null;
                            else
                            {
                                // For e-commerce supplies with a non-blank e-commerce GSTIN, that
                                // GSTIN replaces the shipping party's own GSTIN.
                                if (invoice.e_commerce_supply && !string.IsNullOrWhiteSpace(invoice.e_comm_party_gst))
                                    dataInput.ShipDtls.Gstin = invoice.e_comm_party_gst;
                                else
                                    dataInput.ShipDtls.Gstin = invoice.party_shipping_gst_no;

                                dataInput.ShipDtls.LglNm = invoice.party_shipping_name;
                                dataInput.ShipDtls.TrdNm = invoice.party_shipping_name;
                                dataInput.ShipDtls.Addr1 = IntegrationConvert.LeftString(invoice.party_shipping_address_1.Replace("\r", " ").Replace("\n", " "), 100);

                                // This writes back into the input invoice object, replacing
                                // party_shipping_address_2 with the IntegrationConvert.ToString
                                // result before Replace is called on it.
                                invoice.party_shipping_address_2 = IntegrationConvert.ToString(invoice.party_shipping_address_2);

                                dataInput.ShipDtls.Addr2 = IntegrationConvert.LeftString(invoice.party_shipping_address_2.Replace("\r", " ").Replace("\n", " "), 100);
                                dataInput.ShipDtls.Loc = invoice.party_shipping_state_name;
                                dataInput.ShipDtls.Pin = invoice.party_shipping_pin;

                                dataInput.ShipDtls.Stcd = invoice.party_shipping_state_code.ToString("D2");
                                if (string.IsNullOrWhiteSpace(dataInput.ShipDtls.Addr2))
                                    dataInput.ShipDtls.Addr2 = null;

                                // "URP" is accepted in place of a 15-character GSTIN, so
                                // unregistered ship-to parties pass this check.
                                if (bSkipDefaultShipDetail)
                                    if (dataInput.ShipDtls.Gstin.Length != 15 && dataInput.ShipDtls.Gstin != "URP")
                                        eInvErrMsg = eInvErrMsg + "Shipping GSTIN length should be 15 only " + System.Environment.NewLine;

                                if (dataInput.ShipDtls.Loc.Length < 3 || dataInput.ShipDtls.Loc.Length > 100)
                                    eInvErrMsg = eInvErrMsg + "Shipping Party State Name length should between 3 to 100 only " + System.Environment.NewLine;

                                if (dataInput.ShipDtls.Pin < 100000 || dataInput.ShipDtls.Pin > 999999)
                                    eInvErrMsg = eInvErrMsg + "Shipping Party Pin is not correct " + System.Environment.NewLine;

                                if (IntegrationConvert.ToInt32(dataInput.ShipDtls.Stcd) == 0)
                                    eInvErrMsg = eInvErrMsg + "Shipping Party State Code cannot be zero " + System.Environment.NewLine;
                            }
                            // Payment and reference details are always omitted, whatever the input
                            // contains.
                            dataInput.PayDtls = null;
                            dataInput.RefDtls = null;

                            // The export section is filled only for export invoices and set to
                            // null for all others.
                            if (invoice.export_case)
                            {
                                // With no transport document number, the shipping bill number and
                                // date are both sent as null.
                                if (string.IsNullOrWhiteSpace(IntegrationConvert.ToString(invoice.export_transporter_doc_no)))
                                {
                                    dataInput.ExpDtls.ShipBNo = null;
                                    dataInput.ExpDtls.ShipBDt = null;
                                }
                                else
                                {
                                    dataInput.ExpDtls.ShipBNo = invoice.export_transporter_doc_no;

                                    // The 1–20 length rule is applied to the shipping bill number.
                                    // The message is also kept in eInvErrMsg, so the invoice is
                                    // still rejected at the end of the loop.
                                    if (dataInput.ExpDtls.ShipBNo.Length < 1 || dataInput.ExpDtls.ShipBNo.Length > 20)
                                    {
                                        eInvErrMsg = eInvErrMsg + "Shipping Tracking No length should be between 1 to 20 only" + System.Environment.NewLine;
                                        GSPIntegrationService.AddEWayResponse(dtResult, vno, invoice.irn, eInvErrMsg);
                                        dataInput.ExpDtls.ShipBNo = null;
                                        dataInput.ExpDtls.ShipBDt = null;
                                    }

                                    // This runs after the length check, so the shipping bill date
                                    // is set from the document date even when the number was
                                    // cleared above.
                                    if (invoice.export_transporter_doc_date.Year > 2000)
                                        dataInput.ExpDtls.ShipBDt = invoice.export_transporter_doc_date.ToString("dd/MM/yyyy");
                                    else
                                        dataInput.ExpDtls.ShipBDt = null;
                                }


                                dataInput.ExpDtls.Port = invoice.port_of_discharge;
                                // Port, currency and country codes are only length-checked when
                                // non-blank. Blank values pass unchecked and are sent as given.
                                if (!string.IsNullOrWhiteSpace(dataInput.ExpDtls.Port))
                                    if (dataInput.ExpDtls.Port.Length < 2 || dataInput.ExpDtls.Port.Length > 10)
                                        eInvErrMsg = eInvErrMsg + "Port Of Discharge length should be between 2 to 10 only" + System.Environment.NewLine;

                                // The refund claim flag and export duty are fixed at "N" and 0 for
                                // every export invoice.
                                dataInput.ExpDtls.RefClm = "N";/*Mandatory*/
                                dataInput.ExpDtls.ForCur = invoice.currency_code;/*Mandatory*/
                                if (!string.IsNullOrWhiteSpace(dataInput.ExpDtls.ForCur))
                                    if (dataInput.ExpDtls.ForCur.Length < 3 || dataInput.ExpDtls.ForCur.Length > 16)
                                        eInvErrMsg = eInvErrMsg + "Currency Code length should be between 3 to 16 only" + System.Environment.NewLine;


                                // Country codes must be exactly two characters when given; for
                                // example "US" passes and "USA" fails.
                                dataInput.ExpDtls.CntCode = invoice.party_country;
                                if (!string.IsNullOrWhiteSpace(dataInput.ExpDtls.CntCode))
                                    if (dataInput.ExpDtls.CntCode.Length != 2)
                                        eInvErrMsg = eInvErrMsg + "Country Code length should be 2 only" + System.Environment.NewLine;


                                dataInput.ExpDtls.ExpDuty = 0;/*Mandatory*/
                            }
                            else
                                dataInput.ExpDtls = null;

                            // When a transporter GSTIN is present, it is sent together with the
                            // transporter name. Otherwise the ID is null, and the name is "SELF"
                            // in FCA mode or null in any other mode.
                            if (!string.IsNullOrWhiteSpace(invoice.transporter_gstn))
                            {
                                dataInput.EwbDtls.TransId = invoice.transporter_gstn;
                                dataInput.EwbDtls.TransName = invoice.transporter_name;
                            }
                            else
                            {

                                dataInput.EwbDtls.TransId = null;
                                if (project_mode == ProjectMode.FCA)
                                    dataInput.EwbDtls.TransName = "SELF";
                                else
                                    dataInput.EwbDtls.TransName = null;
                            }

                            // Road maps to "1", Rail to "2", Air to "3" and Ship to "4". A mode
                            // outside these four leaves TransMode unassigned by this code.
                            if (invoice.trans_mode == EWay.TransMode.Road)
                            {
                                dataInput.EwbDtls.TransMode = "1";
                                dataInput.EwbDtls.VehNo = invoice.vehicle_no;
                                dataInput.EwbDtls.VehType = "R";

                                dataInput.EwbDtls.TransDocNo = invoice.transporter_doc_no;
                                if (invoice.transporter_doc_date.Year > 2000)
                                    dataInput.EwbDtls.TransDocDt = invoice.transporter_doc_date.ToString("dd/MM/yyyy");
                                else
                                    dataInput.EwbDtls.TransDocDt = null;

                                // Road transport without a vehicle number clears every transport
                                // field, including a transport document number and date that were
                                // already set.
                                if (string.IsNullOrWhiteSpace(dataInput.EwbDtls.VehNo))
                                {
                                    dataInput.EwbDtls.VehNo = null;
                                    dataInput.EwbDtls.VehType = null;
                                    dataInput.EwbDtls.TransDocNo = null;
                                    dataInput.EwbDtls.TransDocDt = null;
                                    dataInput.EwbDtls.TransMode = null;
                                }
                            }
                            else
                            {
                                // Non-road modes never send a vehicle, but they keep the transport
                                // document number and date.
                                dataInput.EwbDtls.VehNo = null;
                                dataInput.EwbDtls.VehType = null;
                                dataInput.EwbDtls.TransDocNo = invoice.transporter_doc_no;
                                if (invoice.transporter_doc_date.Year > 2000)
                                    dataInput.EwbDtls.TransDocDt = invoice.transporter_doc_date.ToString("dd/MM/yyyy");
                                else
                                    dataInput.EwbDtls.TransDocDt = null;

                                if (invoice.trans_mode == EWay.TransMode.Air)
                                    dataInput.EwbDtls.TransMode = "3";
                                else if (invoice.trans_mode == EWay.TransMode.Rail)
                                    dataInput.EwbDtls.TransMode = "2";
                                else if (invoice.trans_mode == EWay.TransMode.Ship)
                                    dataInput.EwbDtls.TransMode = "4";
                            }
                            // Distance is copied as given, with no check.
                            dataInput.EwbDtls.Distance = invoice.distance;

                            // The final pass sends any blank vehicle or document values as null,
                            // whichever branch set them.
                            if (string.IsNullOrWhiteSpace(dataInput.EwbDtls.VehNo)) dataInput.EwbDtls.VehNo = null;
                            if (string.IsNullOrWhiteSpace(dataInput.EwbDtls.TransDocNo)) dataInput.EwbDtls.TransDocNo = null;
                            if (string.IsNullOrWhiteSpace(dataInput.EwbDtls.TransDocDt)) dataInput.EwbDtls.TransDocDt = null;


                            // ---------------------- Detail Code from here
                            int i = 0;

                            // Items are numbered from 1 in input order, so the first item gets
                            // SlNo "1". Detail messages are appended without a line break, so they
                            // run together in the reported text.
                            foreach (EInvoiceDataDetailInput dr in invoice.detail)
                            {
                                UploadItemDetail row_it = new UploadItemDetail();
                                row_it.SlNo = (i + 1).ToString();
                                // The length check applies to the description after
                                // RemoveSpecialCharacter, not to the raw input text.
                                row_it.PrdDesc = GSPIntegrationService.RemoveSpecialCharacter(dr.item_description);

                                if (row_it.PrdDesc.Length < 3 || row_it.PrdDesc.Length > 300)
                                    eInvErrMsg = eInvErrMsg + "Detail: Item Description Length should be between 3 to 300 only";

                                if (dr.is_service_item)
                                    row_it.IsServc = "Y";
                                else
                                    row_it.IsServc = "N";

                                row_it.HsnCd = dr.hsn_code;
                                // The HSN code is accepted at 4 to 8 characters.
                                if (row_it.HsnCd.Length < 4 || row_it.HsnCd.Length > 8)
                                    eInvErrMsg = eInvErrMsg + "Detail: HSN Code Length should be between 3 to 8 only";

                                row_it.Barcde = dr.barcode;
                                if (row_it.Barcde.Length < 3 || row_it.Barcde.Length > 30)
                                    eInvErrMsg = eInvErrMsg + "Detail: Item Code Length should be between 3 to 30 only";

                                // Quantities are rounded to three decimals. Math.Round without a
                                // mode rounds midpoints to even, for example 0.0125 becomes 0.012.
                                row_it.Qty = System.Math.Round(dr.qty, 3);
                                row_it.FreeQty = System.Math.Round(dr.free_qty, 3);
                                // The unit name is upper-cased before the 3–8 length check.
                                row_it.Unit = dr.unit_name.ToUpper();

                                if (row_it.Unit.Length < 3 || row_it.Unit.Length > 8)
                                    eInvErrMsg = eInvErrMsg + "Detail: Unit Length should be between 3 to 8 only";

                                // In FCA mode the gross amount is taxable plus before-tax other
                                // charges plus before-tax discount. For example, 900 + 50 + 100
                                // gives 1050. In other modes it is the rounded amount plus
                                // before-tax other charges.
                                if (project_mode == ProjectMode.FCA)
                                {
                                    row_it.TotAmt = dr.taxable;

                                    row_it.TotAmt += dr.othchrg_before_tax;

                                    row_it.TotAmt += dr.discount_before_tax;

                                }
                                else
                                {
                                    row_it.TotAmt = System.Math.Round(dr.amount, 2);
                                    row_it.TotAmt += dr.othchrg_before_tax;
                                }
                                row_it.TotAmt = System.Math.Round(row_it.TotAmt, 2);
                                // In FCA mode, or whenever before-tax charges exist, the unit
                                // price is worked back from the total: 1050 divided by qty 3 gives
                                // 350.000. With a zero quantity, or otherwise, the input rate is
                                // used.
                                if (project_mode == ProjectMode.FCA || dr.othchrg_before_tax != 0)
                                {
                                    if (row_it.Qty != 0)
                                        row_it.UnitPrice = System.Math.Round(row_it.TotAmt / row_it.Qty, 3);
                                    else
                                        row_it.UnitPrice = System.Math.Round(dr.rate, 3);
                                }
                                else
                                    row_it.UnitPrice = System.Math.Round(dr.rate, 3);

                                // The item discount is the before-tax one, while OthChrg takes the
                                // after-tax charge. Before-tax charges are already folded into
                                // TotAmt above.
                                row_it.Discount = System.Math.Round(dr.discount_before_tax, 2);
                                row_it.OthChrg = System.Math.Round(dr.othchrg_after_tax, 2);

                                row_it.PreTaxVal = 0;

                                // The assessable amount is the item's taxable value. It is also
                                // the figure summed into the invoice's AssVal below.
                                row_it.AssAmt = System.Math.Round(dr.taxable, 2);
                                row_it.GstRt = System.Math.Round(dr.tax_rate, 2);
                                row_it.CgstAmt = System.Math.Round(dr.cgst_tax_amount, 2);
                                row_it.SgstAmt = System.Math.Round(dr.sgst_tax_amount, 2);
                                row_it.IgstAmt = System.Math.Round(dr.igst_tax_amount, 2);
                                // Cess is sent as a non-ad-valorem amount when there is an amount
                                // without a rate, or when qty × rate matches the amount after
                                // rounding to whole units. For example, qty 10, rate 2.5 and
                                // amount 25 gives 25 = 25. Zero rate and zero amount also land
                                // here, with 0. Otherwise the rate and amount go out as ad-valorem
                                // cess.
                                if ((dr.cess_rate == 0 && dr.cess_amount != 0) || System.Math.Round(dr.qty * dr.cess_rate, 0) == System.Math.Round(dr.cess_amount, 0))
                                    row_it.CesNonAdvlAmt = System.Math.Round(dr.cess_amount, 2);
                                else
                                {
                                    row_it.CesRt = System.Math.Round(dr.cess_rate, 2);
                                    row_it.CesAmt = System.Math.Round(dr.cess_amount, 2);

                                }

                                // State cess is always zero. This keeps its share of the CesVal
                                // sum below at zero too.
                                row_it.StateCesRt = 0;
                                row_it.StateCesAmt = 0;
                                row_it.StateCesNonAdvlAmt = 0;

                                // In FCA mode, exports use the taxable value alone and domestic
                                // invoices add CGST, SGST and IGST but not cess. Other modes add
                                // the combined tax_amount and cess_amount.
                                if (project_mode == ProjectMode.FCA)
                                {
                                    if (invoice.export_case)
                                        row_it.TotItemVal = System.Math.Round(dr.taxable, 2);
                                    else
                                        row_it.TotItemVal = System.Math.Round(dr.taxable + dr.cgst_tax_amount + dr.sgst_tax_amount + dr.igst_tax_amount, 2);
                                }
                                else
                                    row_it.TotItemVal = System.Math.Round(dr.taxable + dr.tax_amount + dr.cess_amount, 2);

                                row_it.OrdLineRef = dr.order_no;

                                // The order reference is optional: blank becomes null, and a
                                // non-blank value must be at most 50 characters.
                                if (string.IsNullOrWhiteSpace(row_it.OrdLineRef))
                                    row_it.OrdLineRef = null;
                                else
                                    if (row_it.OrdLineRef.Length < 1 || row_it.OrdLineRef.Length > 50)
                                    eInvErrMsg = eInvErrMsg + "Detail: OrdLineRef Length should be between 1 to 50 only";

                                // Batch details are sent only when a batch number exists. The
                                // expiry date fills both ExpDt and WrDt, and both are null for
                                // years up to 2000.
                                if (string.IsNullOrWhiteSpace(dr.batch_no))
                                    row_it.BchDtls = null;
                                else
                                {
                                    row_it.BchDtls.Nm = dr.batch_no;
                                    if (dr.batch_expiry_date.Year > 2000)
                                    {
                                        row_it.BchDtls.ExpDt = dr.batch_expiry_date.ToString("dd/MM/yyyy");
                                        row_it.BchDtls.WrDt = dr.batch_expiry_date.ToString("dd/MM/yyyy");
                                    }
                                    else
                                    {
                                        row_it.BchDtls.ExpDt = null;
                                        row_it.BchDtls.WrDt = null;
                                    }
                                }
                                // AttribDtls is always omitted.
                                row_it.AttribDtls = null;
                                dataInput.ItemList.Add(row_it);
                                i++;
                            }

                            // Totals are zeroed before summing. Discount, OthChrg, TotInvVal and
                            // StCesVal are not summed from items; the first three are set from
                            // invoice-level values further down, and StCesVal stays 0.
                            dataInput.ValDtls.CgstVal = 0;
                            dataInput.ValDtls.SgstVal = 0;
                            dataInput.ValDtls.IgstVal = 0;
                            dataInput.ValDtls.CesVal = 0;
                            dataInput.ValDtls.StCesVal = 0;
                            dataInput.ValDtls.TotInvVal = 0;
                            dataInput.ValDtls.AssVal = 0;
                            dataInput.ValDtls.Discount = 0;
                            dataInput.ValDtls.OthChrg = 0;

                            // Each item value is rounded to two decimals before it is added. The
                            // sums are rounded again below to remove floating drift.
                            foreach (var item in dataInput.ItemList)
                            {
                                dataInput.ValDtls.AssVal += System.Math.Round(item.AssAmt, 2);
                                dataInput.ValDtls.CgstVal += System.Math.Round(item.CgstAmt, 2);
                                dataInput.ValDtls.SgstVal += System.Math.Round(item.SgstAmt, 2);
                                dataInput.ValDtls.IgstVal += System.Math.Round(item.IgstAmt, 2);
                                // CesVal combines ad-valorem, non-ad-valorem and both state cess
                                // parts, so it matches whichever branch each item took in the cess
                                // split above.
                                dataInput.ValDtls.CesVal += System.Math.Round(item.CesAmt + item.CesNonAdvlAmt + item.StateCesAmt + item.StateCesNonAdvlAmt, 2);
                            }

                            // For SEZWP supplies, the summed IGST is added to bill_amount, and the
                            // foreign-currency total is set to the same figure. For example, 10000
                            // + 1800 gives 11800 for both. Other supply types send bill_amount and
                            // cur_bill_amount as they are.
                            if (invoice.supply_type == SupplyType.SEZWP)
                            {
                                dataInput.ValDtls.TotInvVal = System.Math.Round(invoice.bill_amount + dataInput.ValDtls.IgstVal, 2);
                                dataInput.ValDtls.TotInvValFc = dataInput.ValDtls.TotInvVal;
                            }
                            else
                            {
                                dataInput.ValDtls.TotInvVal = System.Math.Round(invoice.bill_amount, 2);
                                dataInput.ValDtls.TotInvValFc = System.Math.Round(invoice.cur_bill_amount, 2);
                            }

                            // This zero check runs on the final invoice value, after the SEZWP
                            // adjustment.
                            if (dataInput.ValDtls.TotInvVal == 0)
                                eInvErrMsg = eInvErrMsg + "Bill Amount cannot be zero" + System.Environment.NewLine;


                            dataInput.ValDtls.AssVal = System.Math.Round(dataInput.ValDtls.AssVal, 2);
                            dataInput.ValDtls.CgstVal = System.Math.Round(dataInput.ValDtls.CgstVal, 2);
                            dataInput.ValDtls.SgstVal = System.Math.Round(dataInput.ValDtls.SgstVal, 2);
                            dataInput.ValDtls.IgstVal = System.Math.Round(dataInput.ValDtls.IgstVal, 2);
                            dataInput.ValDtls.CesVal = System.Math.Round(dataInput.ValDtls.CesVal, 2);
                            // The invoice-level after-tax discount is sent as a positive amount,
                            // so -12.5 becomes 12.50.
                            dataInput.ValDtls.Discount = System.Math.Round(System.Math.Abs(invoice.discount_after_tax), 2);
                            dataInput.ValDtls.OthChrg = System.Math.Round(invoice.othchrg_after_tax, 2);

                            // AssVal is the sum of item taxable values, so an invoice whose items
                            // all have zero taxable value is rejected here.
                            if (dataInput.ValDtls.AssVal == 0)
                                eInvErrMsg = eInvErrMsg + "Ass. Value cannot be zero" + System.Environment.NewLine;
                            // The round-off amount is copied from the invoice and not recomputed
                            // from the totals.
                            dataInput.ValDtls.RndOffAmt = System.Math.Round(invoice.round_off, 2);


                            // The invoice's outcome is decided only here. Any accumulated message
                            // sends it to dtResult, and only an invoice with no messages is added
                            // to objList.
                            if (!string.IsNullOrWhiteSpace(eInvErrMsg))
                                GSPIntegrationService.AddEWayResponse(dtResult, vno, invoice.irn, eInvErrMsg);
                            else
                                objList.Add(dataInput);
                        }
                        return objList;
                    }
                    catch (System.Exception ex)
                    {
                        // Any exception discards the whole batch, including invoices already built
                        // and accepted. Only the exception message is kept; entries already added
                        // to dtResult stay there.
                        error_message = ex.Message;
                        return null;
                    }
                }

                /// <summary>
                /// Only members marked DataMember belong to the contract, so bill_id is carried
                /// alongside for the caller but is not serialized with it.
                /// </summary>
                [System.Runtime.Serialization.DataContractAttribute]
                public class UploadMain
                {
                    public string bill_id;
                    /// <summary>
                    /// The Order values fix the relative position of members for serializers that
                    /// honor DataMember ordering. Irn, EwbDtls and AddlDocDtls carry no Order
                    /// value.
                    /// </summary>
                    [System.Runtime.Serialization.DataMemberAttribute(Order = 1)]
                    public string Version;//":"1.0",
                    [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
                    public string Irn;//":"0204280001882019051001",

                    [System.Runtime.Serialization.DataMemberAttribute(Order = 3)]
                    public UploadTranDtls TranDtls;

                    [System.Runtime.Serialization.DataMemberAttribute(Order = 4)]
                    public UploadDocDtls DocDtls;

                    [System.Runtime.Serialization.DataMemberAttribute(Order = 5, IsRequired = false)]
                    public UploadExpDtls ExpDtls;

                    [System.Runtime.Serialization.DataMemberAttribute(Order = 6)]
                    public UploadSellerDtls SellerDtls;

                    [System.Runtime.Serialization.DataMemberAttribute(Order = 7)]
                    public UploadBuyerDtls BuyerDtls;

                    [System.Runtime.Serialization.DataMemberAttribute(Order = 8, IsRequired = false)]
                    public UploadDispatchDtls DispDtls;

                    [System.Runtime.Serialization.DataMemberAttribute(Order = 9, IsRequired = false)]
                    public UploadShipDtls ShipDtls;

                    [System.Runtime.Serialization.DataMemberAttribute(Order = 10)]
                    public UploadValDtls ValDtls;

                    [System.Runtime.Serialization.DataMemberAttribute(Order = 11, IsRequired = false)]
                    public UploadPayDtls PayDtls;

                    [System.Runtime.Serialization.DataMemberAttribute(Order = 12, IsRequired = false)]
                    public UploadRefDtls RefDtls;

                    [System.Runtime.Serialization.DataMemberAttribute(Order = 14)]
                    public List<UploadItemDetail> ItemList;

                    [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
                    public UploadEwbDtls EwbDtls;


                    /// <summary>
                    /// No code here adds to AddlDocDtls, so it stays the empty list created by the
                    /// constructor.
                    /// </summary>
                    [System.Runtime.Serialization.DataMemberAttribute(IsRequired = false)]
                    public List<UploadRefAddlDocDtls> AddlDocDtls;

                    /// <summary>
                    /// Every section and list is created up front so GetEInvoice can assign fields
                    /// without null checks. Sections meant to be absent must be set to null
                    /// explicitly, as GetEInvoice does for PayDtls, RefDtls and, conditionally,
                    /// DispDtls, ShipDtls and ExpDtls.
                    /// </summary>
                    public UploadMain()
                    {
                        TranDtls = new UploadTranDtls();
                        DocDtls = new UploadDocDtls();
                        ExpDtls = new UploadExpDtls();
                        SellerDtls = new UploadSellerDtls();
                        BuyerDtls = new UploadBuyerDtls();
                        DispDtls = new UploadDispatchDtls();
                        ShipDtls = new UploadShipDtls();
                        ValDtls = new UploadValDtls();
                        PayDtls = new UploadPayDtls();
                        RefDtls = new UploadRefDtls();
                        ItemList = new List<UploadItemDetail>();
                        AddlDocDtls = new List<UploadRefAddlDocDtls>();
                        EwbDtls = new UploadEwbDtls();

                    }
                }
                #endregion

            }
        }
    }
}

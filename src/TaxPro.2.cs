/*
 * Builds, sends and cancels e-way bills through a REST service, with one shared DataTable
 * collecting a row for each document's outcome. GetEWayBills first turns EWayDataInput records
 * into a BillUploadMain that holds BillUpload headers and BillDetailUpload items, and logs
 * validation problems as rows without stopping. GenerateEWayBill then posts each bill and, for
 * each number it gets back, fetches the bill detail and posts that to a print URL to get PDF
 * bytes. CancelEWayBill posts a payload from GetDataForCancel for each detail row, and GetToken
 * fetches an auth token. Each call gets its URL from getUrl and stops early when that text starts
 * with "Error".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using RestSharp;
using Formatting = Newtonsoft.Json.Formatting;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        public partial class TaxPro
        {
            public partial class EWay
            {
                #region API inputs

                #region cancel ewaybill

                /// <summary>
                /// Builds the cancel request body as compact JSON, for example
                /// {"ewbNo":"123","cancelRsnCode":2,"cancelRmrk":"Cancelled the order"}. Only the
                /// bill number comes from the input row; the reason code and remark are always the
                /// same fixed values, and the sek parameter is not read.
                /// </summary>
                static string GetDataForCancel(CancelEWayInput.DetailInfo dr, string sek)
                {
                    // A dynamic JObject lets each assignment below add a JSON property by name,
                    // and the properties appear in the order they are assigned.
                    dynamic arr = new Newtonsoft.Json.Linq.JObject();
                    string ret = string.Empty;

                    arr.ewbNo = dr.eway_bill_no;
                    arr.cancelRsnCode = 2;
                    arr.cancelRmrk = "Cancelled the order";
                    // Formatting.None is Json.NET's setting for output with no indentation or line
                    // breaks, so the whole body is on a single line.
                    ret = arr.ToString(Formatting.None);

                    return ret;
                }

                /// <summary>
                /// Gets the authenticate URL from the user name and password, sends a GET with an
                /// empty body and parses the reply as AccessTokenResponse. On success the token
                /// string itself is the message of the Ok result. It returns Error if the URL
                /// fails, the reply is blank, parsing fails, status is 0 or authtoken is blank.
                /// </summary>
                public static IntegrationRetObject GetToken(string userGstin, string eway_user_name, string eway_password)
                {
                    string url = getUrl(urlType.EWBAuthenticate, userGstin, "", "", "", "", "", eway_user_name, eway_password);
                    // getUrl reports a failure as text that starts with "Error", and that text is
                    // passed back to the caller unchanged as the error message.
                    if (url.StartsWith("Error"))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, url);

                    // The authenticate call is sent as a GET with an empty body, so the
                    // credentials reach the service only through the URL that getUrl built.
                    string d = postData(url, "", requestType.Get);
                    if (string.IsNullOrWhiteSpace(d))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Access token not found");

                    // The as-cast yields null whenever the conversion gives back anything other
                    // than an AccessTokenResponse, and the null check below handles that case.
                    var resp = IntegrationConvert.JsonToClass(typeof(AccessTokenResponse), d) as AccessTokenResponse;
                    if (resp == null || resp.status == 0 || string.IsNullOrWhiteSpace(resp.authtoken))
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Access token not found.");

                    return new IntegrationRetObject(IntegrationReturnCode.Ok, resp.authtoken);
                }

                #endregion cancel ewaybill

                #region Generate e-way

                /// <summary>
                /// Sends every bill in info to the generate endpoint one at a time and adds a row
                /// to dtResult for each. For each bill that gets a number, it also gets the bill
                /// detail, turns it into a PDF through the print endpoint and saves that PDF in the
                /// temp folder. It returns an error right away when info holds no bills.
                /// </summary>
                public static IntegrationRetObject GenerateEWayBill(string company_name, string token, BillUploadMain info, DataTable dtResult, string mail_to, string eway_user_name, string eway_password)
                {
                    if (info == null || info.billLists == null || info.billLists.Count <= 0)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Input: info");

                    IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Error, "Error");
                    string json = string.Empty;
                    List<byte[]> lstfiles = new List<byte[]>();

                    try
                    {
                        // The URLs are built once, from the first bill's userGstin, so every bill
                        // in the batch is sent under that GSTIN and token.
                        string userGSTIN = info.billLists[0].userGstin;
                        string urlGenerate = string.Empty, access_token = string.Empty;
                        urlGenerate = getUrl(urlType.EWBGenerate, userGSTIN, token, "", "", "", "", eway_user_name, eway_password);
                        if (urlGenerate.StartsWith("Error"))
                            return new IntegrationRetObject(IntegrationReturnCode.Error, urlGenerate);

                        // The print URL is resolved before the loop starts, so a bad print setup
                        // stops the batch before any bill is generated.
                        string urlPrint = getUrl(urlType.EWBPrint, userGSTIN, token, "", "", "", "", eway_user_name, eway_password);
                        if (urlPrint.StartsWith("Error"))
                            return new IntegrationRetObject(IntegrationReturnCode.Error, urlPrint);

                        List<EWayResponse> lststatus = new List<EWayResponse>();
                        foreach (var b in info.billLists)
                        {
                            // The serialized text from GetBillDataJson is the POST body. The reply
                            // is parsed on the next lines whether it reports success or failure.
                            string eway_bill_data = GetBillDataJson(b);

                            string d = postData(urlGenerate, eway_bill_data, requestType.Post);
                            // The as-cast yields null for a reply that is not a
                            // GenerateSuccessResponse, so a non-JSON or error body goes to the
                            // else branch together with its raw text.
                            GenerateSuccessResponse resp = IntegrationConvert.JsonToClass(typeof(GenerateSuccessResponse), d) as GenerateSuccessResponse;

                            // These locals are never changed before they are copied into res, so a
                            // successful record carries status 0, rate 0 and empty message and
                            // request_id.
                            int status = 0;
                            double rate = 0;
                            string message = string.Empty;
                            string request_id = string.Empty;
                            EWayResponse res = new EWayResponse();

                            // Success is decided only by a non-blank ewayBillNo in the reply. No
                            // status field is checked.
                            if (resp != null && !string.IsNullOrWhiteSpace(resp.ewayBillNo))
                            {
                                res.Success = true;
                                res.bill_id = b.bill_id;
                                res.eway_bill_no = resp.ewayBillNo;
                                res.AckDt = resp.ewayBillDate;
                                res.EwbValidTill = resp.validUpto;
                                res.doc_no = b.docNo;
                                res.doc_date = b.docDate;
                                res.rate = rate;
                                res.message = message;
                                res.request_id = request_id;
                                res.status = status;

                                // The outcome message packs three values split by pipes:
                                // "Success|" followed by the bill date, another "|" and the
                                // valid-until value.
                                AddEWayResponse(dtResult, b.docNo, resp.ewayBillNo, "Success|" + resp.ewayBillDate + "|" + resp.validUpto);

                                // The detail URL includes the new bill number, so it has to be
                                // built inside the loop after the number is known.
                                string urlDetail = getUrl(urlType.EWBGetDetail, userGSTIN, token, "", "", resp.ewayBillNo, "", eway_user_name, eway_password);
                                if (urlDetail.StartsWith("Error"))
                                    return new IntegrationRetObject(IntegrationReturnCode.Error, urlDetail);

                                // The JSON from the detail GET is sent unchanged as the body of
                                // the print POST, and the byte array that comes back is what gets
                                // saved as the PDF.
                                string ejson = postData(urlDetail, "", requestType.Get);
                                var bytes = postDataGetByteArray(urlPrint, ejson, requestType.Post);
                                string dest_file = string.Empty;
                                try
                                {
                                    // The file is named after the bill number; for bill 123 it is
                                    // the temp execution directory followed by "\123.pdf".
                                    string dirname = IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.Temp, false) + "\\";
                                    dest_file = dirname + resp.ewayBillNo + ".pdf";
                                    File.WriteAllBytes(dest_file, bytes);
                                    // The bytes are added to lstfiles only after WriteAllBytes
                                    // returns, so a write that throws leaves this PDF out of
                                    // ListDocumentFile while the bill stays marked as generated.
                                    lstfiles.Add(bytes);
                                }
                                catch (Exception)
                                {
                                }
                                // The mail body is plain text split by Environment.NewLine and
                                // includes the document number, the party name and the new bill
                                // number.
                                res.eway_mail_message = "Dear  " + Environment.NewLine + " Enclosed with kindly find Eway Bill Generated for " + Environment.NewLine + "Invoice No : " + b.docNo + Environment.NewLine + "Party : " + b.toTrdName + Environment.NewLine + "EWay Bill No : " + resp.ewayBillNo + Environment.NewLine + Environment.NewLine + "Regards" + Environment.NewLine + "Team CalveRia";
                                res.eway_mail_pdfPath = dest_file;
                            }
                            else
                            {
                                status = 0;
                                rate = 0;
                                // The raw response body is added to the error message so that the
                                // row in dtResult shows what the service returned.
                                message = "Error: resp is null " + d;
                                AddEWayResponse(dtResult, b.docNo, "", message);
                            }

                            // Each bill adds one entry to lststatus, and the entries keep the
                            // order of info.billLists.
                            lststatus.Add(res);
                        }

                        // The result is Ok whenever no exception was thrown, even if every bill
                        // failed. The outcome for each bill is found in the dtResult rows and in
                        // JsonDataTable.
                        ret = new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.DataTableToJSon(dtResult));
                        ret.JsonDataTable = IntegrationConvert.ClassToJson(lststatus);
                        ret.ListDocumentFile = lstfiles;
                        return ret;
                    }
                    catch (Exception ex)
                    {
                        // Any exception is logged and turned into an Error result that names the
                        // method. Rows already added to dtResult stay in the caller's table.
                        ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "API: " + System.Reflection.MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
                    }
                }
                #endregion Generate e-way

                #region cancel ewaybill

                /// <summary>
                /// Cancels each bill in info.detail through a single cancel URL and adds a row to
                /// dtResult for each one. Rows with no bill number, or with a cancel date already
                /// set, are reported and skipped without calling the service.
                /// </summary>
                public static IntegrationRetObject CancelEWayBill(CancelEWayInput info, DataTable dtResult)
                {
                    IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Error, "Error");

                    try
                    {
                        string url = string.Empty;
                        // The URL is built once from info's GSTIN, token and credentials and is
                        // used for every detail row.
                        url = getUrl(urlType.EWBCancel, info.userGstin, info.token, "", "", "", "", info.eway_user_name, info.eway_password);
                        if (url.StartsWith("Error"))
                            return new IntegrationRetObject(IntegrationReturnCode.Error, url);

                        List<EWayResponse> lststatus = new List<EWayResponse>();
                        foreach (var dr in info.detail)
                        {
                            if (string.IsNullOrWhiteSpace(dr.eway_bill_no))
                            {
                                AddEWayResponse(dtResult, dr.vno, "", "Error: EWay bill No. Blank");
                                continue;
                            }

                            // DBMinimumDate marks "not cancelled"; any other cancel date means the
                            // bill was already cancelled, so no request is sent for it.
                            if (dr.eway_cancel_date != IntegrationConvert.DBMinimumDate)
                            {
                                AddEWayResponse(dtResult, dr.vno, "", "Error: EWay bill already Canceled");
                                continue;
                            }

                            // The second argument is passed as an empty string.
                            string textdata = GetDataForCancel(dr, "");
                            string d = postData(url, textdata, requestType.Post);

                            CancelSuccessResponse resp = IntegrationConvert.JsonToClass(typeof(CancelSuccessResponse), d) as CancelSuccessResponse;

                            if (resp != null && !string.IsNullOrWhiteSpace(resp.ewayBillNo))
                            {
                                // The success message is "Success|" followed by the cancel date
                                // that the service returned.
                                AddEWayResponse(dtResult, dr.vno, resp.ewayBillNo, "Success|" + resp.cancelDate);

                                // Unlike generation, only successful cancels are added to
                                // lststatus, so its entry count can be smaller than the number of
                                // detail rows.
                                EWayResponse res = new EWayResponse();
                                res.Success = true;
                                res.bill_id = dr.vid;
                                res.AckDt = resp.cancelDate;

                                lststatus.Add(res);
                            }
                            else
                            {
                                AddEWayResponse(dtResult, dr.vno, "", "Error: Resp is null " + d);
                            }
                        }

                        // Ok is returned whenever no exception was thrown, whatever the result for
                        // each row; callers read dtResult and JsonDataTable for the details.
                        ret = new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.DataTableToJSon(dtResult));
                        ret.JsonDataTable = IntegrationConvert.ClassToJson(lststatus);
                        return ret;
                    }
                    catch (Exception ex)
                    {
                        ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "API: " + System.Reflection.MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
                    }
                }

                #endregion cancel ewaybill

                #endregion API inputs

                #region helper methods

                /// <summary>
                /// Maps the input records into one upload batch. It returns null for null or empty
                /// input, and also returns null with error_message set when an exception is thrown.
                /// Validation problems are only written as rows to dtResult, and each bill is still
                /// built and added, so callers have to check dtResult as well as the return value.
                /// </summary>
                public static BillUploadMain GetEWayBills(List<EWayDataInput> input, DataTable dtResult, ProjectMode project_mode, out string error_message)
                {
                    error_message = string.Empty;

                    try
                    {
                        if (input == null || input.Count <= 0)
                            return null;

                        BillUploadMain billlist = new BillUploadMain();
                        // The version string is stored in the batch as a fixed value.
                        billlist.version = "1.0.0621";
                        List<string> billhsn = new List<string>();
                        // dicUnits is checked below against upper-cased unit names, so its keys
                        // are expected in upper case.
                        var dicUnits = GetDefaultItemUnits(false);

                        foreach (var b in input)
                        {
                            BillUpload bill = new BillUpload();

                            // A blank country defaults to "IN", and this changes the caller's
                            // input object, not a copy.
                            if (string.IsNullOrWhiteSpace(IntegrationConvert.ToString(b.party_country)))
                                b.party_country = "IN";

                            // A bill that has a number but no cancel date is reported as already
                            // generated, but it is still built and added to the batch below.
                            if (b.eway_cancel_date == IntegrationConvert.DBMinimumDate && !string.IsNullOrWhiteSpace(b.eway_bill_no))
                                AddEWayResponse(dtResult, b.vno, "", "EWay Bill No (" + b.eway_bill_no + ") already generated");

                            bill.genMode = "Excel";
                            bill.bill_id = b.vid;

                            bill.fromTrdName = b.location_name;
                            bill.userGstin = b.location_gst_no;
                            bill.fromGstin = b.location_gst_no;
                            bill.fromAddr1 = b.location_address;
                            bill.fromAddr2 = "";
                            bill.fromPlace = b.location_city_name;
                            bill.fromPincode = b.location_pin;
                            bill.fromStateCode = b.location_state_code;

                            // Valid from-state codes are 1 to 98; 99 is rejected here but is the
                            // code given to export destinations below.
                            if (bill.fromStateCode < 1 || bill.fromStateCode >= 99)
                                AddEWayResponse(dtResult, b.vno, "", "Invalid From State Code");

                            // An actual from-state code of 0 means none was given, so the
                            // location's own state code is used instead.
                            if (b.actual_from_state_code != 0)
                                bill.actFromStateCode = b.actual_from_state_code;
                            else
                                bill.actFromStateCode = b.location_state_code;

                            bill.supplyType = "O";
                            bill.subSupplyType = (int)b.subSupplyType;
                            // Only sub supply type 8 gets a description ("MDS"); every other type
                            // sends an empty one.
                            if (bill.subSupplyType == 8)
                                bill.subSupplyDesc = "MDS";
                            else
                                bill.subSupplyDesc = "";

                            bill.docType = b.docType.ToString();
                            bill.docNo = b.vno;
                            // The date is formatted day first, so the fifth day of the third month
                            // becomes "05/03/" followed by the four-digit year.
                            bill.docDate = b.vdate.ToString("dd/MM/yyyy");

                            bill.toGstin = b.party_gst_no;
                            // A blank party GSTIN is replaced with "URP". A non-blank one is kept
                            // even if the length check below fails.
                            if (string.IsNullOrWhiteSpace(bill.toGstin))
                                bill.toGstin = "URP";
                            else
                            {
                                if (bill.toGstin.Length != 15)
                                    AddEWayResponse(dtResult, b.vno, "", "Party GSTNo length should be 15 only");
                            }
                            bill.transType = (int)b.trans_type;

                            bill.TotNonAdvolVal = 0;
                            bill.toTrdName = b.party_name;
                            bill.toAddr1 = b.party_address1;
                            bill.toAddr2 = b.party_address2;

                            // The country check ignores case and accepts "IN" or "INDIA"; any
                            // other value takes the export branch.
                            if (b.party_country.ToUpper() == "IN" || b.party_country.ToUpper() == "INDIA")
                            {
                                bill.toPlace = b.destination;
                                bill.toStateCode = b.party_state_code;
                                if (b.actual_to_state_code != 0)
                                    bill.actToStateCode = b.actual_to_state_code;
                                else
                                    bill.actToStateCode = b.party_state_code;
                                bill.toPincode = b.party_pin;

                                if (bill.toStateCode < 1 || bill.toStateCode >= 99)
                                    AddEWayResponse(dtResult, b.vno, "", "Invalid To State Code");
                            }
                            else
                            {
                                // For an export with a port state, the to-state is 99, the pincode
                                // comes from the port (or from the party when port_pin is 0), and
                                // the actual to-state is the port's state.
                                if (b.port_state_code != 0)
                                {
                                    bill.toPlace = b.destination;
                                    bill.toStateCode = 99;
                                    if (b.port_pin != 0)
                                        bill.toPincode = b.port_pin;
                                    else
                                        bill.toPincode = b.party_pin;
                                    bill.actToStateCode = b.port_state_code;
                                }
                                else
                                {
                                    // For an export without a port, the destination is fixed:
                                    // place "Other Countries", state 99 and pincode 999999, with
                                    // the actual to-state also 99.
                                    bill.toPlace = "Other Countries";
                                    bill.toStateCode = 99;
                                    bill.toPincode = 999999;
                                    bill.actToStateCode = bill.toStateCode;
                                }
                            }

                            bill.transMode = (int)b.trans_mode;
                            bill.transDistance = b.distance;
                            bill.transporterName = b.transporter_name;
                            bill.transporterId = b.transporter_gstn;
                            // The transporter GSTIN is optional, and only a non-blank one is
                            // checked for length 15.
                            if (!string.IsNullOrWhiteSpace(bill.transporterId) && bill.transporterId.Length != 15)
                                AddEWayResponse(dtResult, b.vno, "", "Transporter GSTNo length should be 15 only");
                            bill.transDocNo = b.transporter_doc_no;
                            // A transporter doc date equal to DBMinimumDate counts as unset and is
                            // sent as an empty string.
                            if (b.transporter_doc_date != IntegrationConvert.DBMinimumDate)
                                bill.transDocDate = b.transporter_doc_date.ToString("dd/MM/yyyy");
                            else
                                bill.transDocDate = "";

                            // Spaces and hyphens are removed from the vehicle number, so "XX 00-YY
                            // 0000" becomes "XX00YY0000".
                            bill.vehicleNo = b.vehicle_no.Replace(" ", "").Replace("-", "");
                            bill.vehicleType = "R";

                            // max_amonut holds the largest rounded taxable amount seen so far, and
                            // totit is the running sum of taxable plus tax plus cess over all
                            // items.
                            double max_amonut = 0;
                            double totit = 0;

                            foreach (var bd in b.detail)
                            {
                                BillDetailUpload it = new BillDetailUpload();

                                double itamt = bd.taxable;

                                it.itemNo = bd.sequence;
                                it.productName = RemoveSpecialCharacter(bd.item_name);
                                it.productDesc = RemoveSpecialCharacter(bd.item_description);
                                it.hsnCode = bd.hsn_code;
                                it.quantity = bd.qty;
                                it.qtyUnit = bd.unit_name.ToUpper();
                                // An unknown unit only adds a row, whose key names the document
                                // and the item; the item is still added with that unit.
                                if (!dicUnits.ContainsKey(it.qtyUnit))
                                {
                                    AddEWayResponse(dtResult, b.vno + ", Item: " + it.productName, "", "Invalid Unit: " + it.qtyUnit);
                                }
                                it.taxableAmount = Math.Round(itamt, 2);
                                // The comparison is strict, so on a tie the earlier item's HSN
                                // code stays as mainHsnCode. If no item has a taxable amount above
                                // 0, mainHsnCode keeps its default of 0.
                                if (it.taxableAmount > max_amonut)
                                {
                                    max_amonut = it.taxableAmount;
                                    bill.mainHsnCode = it.hsnCode;
                                }

                                // The header tax totals add up the unrounded item amounts and are
                                // rounded only once after the loop, which avoids adding up
                                // rounding errors from each item.
                                bill.cgstValue += bd.cgst_tax_amount;
                                it.cgstRate = bd.cgst_tax_rate;
                                bill.sgstValue += bd.sgst_tax_amount;
                                it.sgstRate = bd.sgst_tax_rate;
                                bill.igstValue += bd.igst_tax_amount;
                                it.igstRate = bd.igst_tax_rate;
                                bill.cessValue += bd.cess_amount;
                                it.cessRate = 0;
                                it.cessNonAdvol = 0;
                                it.cessAmount = Math.Round(bd.cess_amount, 2);

                                bill.totalValue += it.taxableAmount;
                                // For an item with taxable 100, tax 18 and cess 0, totit grows by
                                // 118.
                                totit += it.taxableAmount + bd.tax_amount + bd.cess_amount;

                                bill.itemList.Add(it);
                            }

                            // OthValue is whatever the document amount has that the items do not:
                            // for a bill amount of 120 and totit of 118 it is 2. It is negative
                            // when the items add up to more than the bill amount.
                            bill.OthValue = Math.Round(b.bill_amount - totit, 2);

                            // In Calveria mode the invoice total is the document amount. In FCA
                            // mode it is the item sum without OthValue. Any other mode leaves
                            // totInvValue at 0.
                            if (project_mode == ProjectMode.Calveria)
                            {
                                bill.totInvValue = b.bill_amount;
                            }
                            else if (project_mode == ProjectMode.FCA)
                            {
                                bill.totInvValue = totit;
                            }
                            // Math.Round with two digits uses .NET's default midpoint rule, round
                            // half to even, so 0.125 becomes 0.12.
                            bill.cgstValue = Math.Round(bill.cgstValue, 2);
                            bill.sgstValue = Math.Round(bill.sgstValue, 2);
                            bill.igstValue = Math.Round(bill.igstValue, 2);
                            bill.cessValue = Math.Round(bill.cessValue, 2);
                            bill.totalValue = Math.Round(bill.totalValue, 2);
                            bill.totInvValue = Math.Round(bill.totInvValue, 2);

                            billlist.billLists.Add(bill);
                        }

                        return billlist;
                    }
                    catch (Exception e)
                    {
                        // Bills built before the exception are discarded, and only the exception
                        // message reaches the caller.
                        error_message = e.Message;

                        return null;
                    }
                }

                #endregion helper methods

                #region business objects

                /// <summary>
                /// Request header for a single bill. Under a data-contract serializer, including
                /// Json.NET, only the [DataMember] fields are written, so genMode, bill_id,
                /// EWayBillNo and EWayCancelDate stay on the local object only.
                /// </summary>
                [DataContract]
                public class BillUpload
                {
                    /// <summary>
                    /// genMode has no DataMember attribute, so the value set by GetEWayBills is not
                    /// written to the payload.
                    /// </summary>
                    public string genMode;
                    [DataMember]
                    public string userGstin;
                    [DataMember]
                    public string supplyType;
                    [DataMember]
                    public int subSupplyType;
                    [DataMember]
                    public string subSupplyDesc;
                    [DataMember]
                    public string docType;
                    [DataMember]
                    public string docNo;
                    [DataMember]
                    public string docDate;
                    [DataMember]
                    public int transType;

                    [DataMember]
                    public string fromGstin;
                    [DataMember]
                    public string fromTrdName;
                    [DataMember]
                    public string fromAddr1;
                    [DataMember]
                    public string fromAddr2;
                    [DataMember]
                    public string fromPlace;
                    [DataMember]
                    public int fromPincode;
                    [DataMember]
                    public int fromStateCode;
                    [DataMember]
                    public int actFromStateCode;

                    [DataMember]
                    public string toGstin;
                    [DataMember]
                    public string toTrdName;
                    [DataMember]
                    public string toAddr1;
                    [DataMember]
                    public string toAddr2;
                    [DataMember]
                    public string toPlace;
                    [DataMember]
                    public int toPincode;
                    [DataMember]
                    public int toStateCode;
                    [DataMember]
                    public int actToStateCode;

                    [DataMember]
                    public double totalValue;
                    [DataMember]
                    public double cgstValue;
                    [DataMember]
                    public double sgstValue;
                    [DataMember]
                    public double igstValue;
                    [DataMember]
                    public double cessValue;
                    [DataMember]
                    public double TotNonAdvolVal;
                    [DataMember]
                    public double OthValue;
                    [DataMember]
                    public double totInvValue;
                    [DataMember]
                    public int transMode;
                    [DataMember]
                    public double transDistance;
                    [DataMember]
                    public string transporterName;
                    [DataMember]
                    public string transporterId;
                    [DataMember]
                    public string transDocNo;
                    [DataMember]
                    public string transDocDate;
                    [DataMember]
                    public string vehicleNo;
                    [DataMember]
                    public string vehicleType;
                    [DataMember]
                    public int mainHsnCode;
                    /// <summary>
                    /// EmitDefaultValue = false leaves out itemList when it is null. The
                    /// constructor always assigns a list, so it is written unless it is later set
                    /// back to null.
                    /// </summary>
                    [DataMember(EmitDefaultValue = false, Order = 34)]

                    public List<BillDetailUpload> itemList;

                    /// <summary>
                    /// bill_id carries the input record's vid, so that GenerateEWayBill can link
                    /// each result back to its source document.
                    /// </summary>
                    public string bill_id;

                    public string EWayBillNo;
                    public string EWayCancelDate;

                    /// <summary>
                    /// The list is created up front so that GetEWayBills can call itemList.Add
                    /// without a null check.
                    /// </summary>
                    public BillUpload()
                    {
                        itemList = new List<BillDetailUpload>();
                    }
                }

                /// <summary>
                /// One item line of a bill. cessAmount has no DataMember, so the cess of each item
                /// is sent only through the header's cessValue total.
                /// </summary>
                [DataContract]
                public class BillDetailUpload
                {
                    [DataMember]
                    public int itemNo;
                    [DataMember]
                    public string productName;
                    [DataMember]
                    public string productDesc;
                    [DataMember]
                    public int hsnCode;
                    [DataMember]
                    public double quantity;
                    [DataMember]
                    public string qtyUnit;
                    [DataMember]
                    public double taxableAmount;

                    [DataMember]
                    public double sgstRate;
                    [DataMember]
                    public double cgstRate;
                    [DataMember]
                    public double igstRate;
                    [DataMember]
                    public double cessRate;
                    [DataMember]
                    public double cessNonAdvol;
                    public double cessAmount;
                }

                /// <summary>
                /// Outer payload: Order 1 and 2 make version come before billLists in the
                /// serialized output.
                /// </summary>
                [DataContract]
                public class BillUploadMain
                {
                    [DataMember(Order = 1)]
                    public string version;
                    [DataMember(Order = 2)]
                    public List<BillUpload> billLists;

                    /// <summary>
                    /// billLists starts out empty, so GenerateEWayBill's Count check is the test
                    /// for an empty batch.
                    /// </summary>
                    public BillUploadMain()
                    {
                        billLists = new List<BillUpload>();
                    }
                }
                #endregion business objects

                #region output object

                /// <summary>
                /// A generic reply shape with a numeric status and a data string.
                /// </summary>
                [DataContract]
                public class Response
                {
                    [DataMember]
                    public int status;
                    [DataMember]
                    public string data;
                }

                [DataContract]
                public partial class GenerateSuccessResponse
                {
                    /// <summary>
                    /// GenerateEWayBill treats a non-blank ewayBillNo as success, and passes the
                    /// other two fields into the result row and the EWayResponse.
                    /// </summary>
                    [DataMember]
                    public string ewayBillNo;
                    [DataMember]
                    public string ewayBillDate;
                    [DataMember]
                    public string validUpto;
                }

                #endregion output object
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Integration;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;
using EWay = Integration.GSPIntegrationService.TaxPro.EWay;

namespace Integration.Tests
{
    public class EWayTests
    {
        /// <summary>
        /// Internal so that GstReturnTests can reuse the GSTIN.
        /// </summary>
        internal const string Gstin = "27AAAAA0000A1Z5", User = "acme_ewb", Pwd = "Ewb@123";

        public EWayTests()
        {
            StandInServer.Install();
            GspStandIn.Reset();
            GspStandIn.SeedAsp("YOUR_ASP_ID", "YOUR_ASP_PASSWORD");
            GspStandIn.SeedAccount(Gstin, User, Pwd);
        }

        /// <summary>
        /// One bill from state 27 to the given party state, with one line of 10 units at taxable
        /// 1000 and IGST 180; bill_amount 1180.5 is 0.5 above 1000 + 180.
        /// </summary>
        internal static EWay.EWayDataInput Bill(string vno, int party_state_code)
        {
            var b = new EWay.EWayDataInput
            {
                vno = vno, vid = "V" + vno, vdate = new DateTime(2026, 12, 1), bill_amount = 1180.5,
                eway_cancel_date = IntegrationConvert.DBMinimumDate,
                location_name = "Acme Traders", location_gst_no = "27AAAAA0000A1Z5", location_address = "1 Main Road",
                location_city_name = "Pune", location_pin = 411001, location_state_code = 27,
                subSupplyType = EWay.SubSupplyType.Supply, docType = EWay.DocType.INV,
                party_gst_no = "29BBBBB1111B1Z1", party_name = "Beta Stores", party_address1 = "2 Market St",
                destination = "Bengaluru", party_state_code = party_state_code, actual_to_state_code = party_state_code,
                party_pin = 560001, trans_mode = EWay.TransMode.Road, trans_type = EWay.TransType.Regular,
                distance = 850, vehicle_no = "MH 12-AB 1234", transporter_doc_date = IntegrationConvert.DBMinimumDate
            };
            b.detail.Add(new EWay.EWayDataInputDetail
            {
                sequence = 1, item_name = "Widget (large)", item_description = "Steel widget", hsn_code = 7318,
                qty = 10, unit_name = "nos", taxable = 1000, igst_tax_rate = 18, igst_tax_amount = 180, tax_amount = 180
            });
            return b;
        }

        [Fact]
        public void GetEWayBills_builds_upload_and_reports_bad_state_code_and_unit()
        {
            var dtResult = new DataTable();
            string error;
            // The bad bill has party state code 0 and the unit "dozen"; the good one has
            // actual_to_state_code 0 but party state 29.
            var bad = Bill("S-2", 0);
            bad.detail[0].unit_name = "dozen";
            var good = Bill("S-1", 29);
            good.actual_to_state_code = 0;
            // Both bills are expected in billLists even though one has errors; the errors go to
            // dtResult rows and the out error stays empty.
            var main = EWay.GetEWayBills(new List<EWay.EWayDataInput> { good, bad }, dtResult, ProjectMode.Calveria, out error);

            Assert.Equal("", error);
            Assert.Equal(2, main.billLists.Count);
            var first = main.billLists[0];
            // Expected clean-ups: "MH 12-AB 1234" loses its space and dash, "Widget (large)" loses
            // its parentheses, and "nos" is upper-cased to "NOS".
            Assert.Equal("MH12AB1234", first.vehicleNo);
            Assert.Equal("Widget large", first.itemList[0].productName);
            Assert.Equal("NOS", first.itemList[0].qtyUnit);
            Assert.Equal(7318, first.mainHsnCode);
            // An actual_to_state_code of 0 is expected to fall back to the party state code, 29.
            Assert.Equal(29, first.actToStateCode);
            // 1180.5 − (1000 + 180) = 0.5 left over as other value.
            Assert.Equal(0.5, first.OthValue);
            Assert.Equal(1180.5, first.totInvValue);
            var rows = dtResult.Rows.Cast<DataRow>().Select(r => r["bill_no"] + ": " + r["response"]).ToArray();
            // Each problem of the bad bill gives its own row, and the item row names the unit
            // upper-cased.
            Assert.Equal(new[] { "S-2: Invalid To State Code", "S-2, Item: Widget large: Invalid Unit: DOZEN" }, rows);
            // Only the true argument is expected to include the "Default" unit key.
            Assert.True(GSPIntegrationService.GetDefaultItemUnits(true).ContainsKey("Default"));
            Assert.False(GSPIntegrationService.GetDefaultItemUnits(false).ContainsKey("Default"));
        }

        internal static string Token()
        {
            // The token comes back in Message when ReturnCode is Ok.
            var ret = EWay.GetToken(Gstin, User, Pwd);
            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            return ret.Message;
        }

        static IntegrationRetObject Generate(string token, DataTable dtResult, params string[] vnos)
        {
            string error;
            var main = EWay.GetEWayBills(vnos.Select(v => Bill(v, 29)).ToList(), new DataTable(), ProjectMode.Calveria, out error);
            return EWay.GenerateEWayBill("Acme Traders", token, main, dtResult, "", User, Pwd);
        }

        [Fact]
        public void GetToken_logs_in_with_the_eway_account()
        {
            Assert.False(string.IsNullOrWhiteSpace(Token()));
            GspStandIn.SeedAccount(Gstin, "vatva&co", "Vatva#2026&+%=");
            var ret = EWay.GetToken(Gstin, "vatva&co", "Vatva#2026&+%=");
            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
        }

        [Fact]
        public void GenerateEWayBill_returns_numbers_and_pdfs()
        {
            var dtResult = new DataTable();
            var ret = Generate(Token(), dtResult, "S-1");

            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            // One bill gives one result row with a 12-digit number and a response starting with
            // "Success|".
            var row = Assert.Single(dtResult.Rows.Cast<DataRow>());
            string no = (string)row["eway_bill_no"];
            Assert.Matches("^[0-9]{12}$", no);
            Assert.StartsWith("Success|", (string)row["response"]);
            var res = (JObject)JArray.Parse(ret.JsonDataTable).Single();
            Assert.Equal(no, (string)res["eway_bill_no"]);
            Assert.True((bool)res["Success"]);
            // The single document is expected to be a PDF whose text holds the bill number, and
            // the mail PDF path in the JSON must point to a file on disk.
            string pdf = Encoding.ASCII.GetString(Assert.Single(ret.ListDocumentFile));
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains(no, pdf);
            Assert.True(System.IO.File.Exists((string)res["eway_mail_pdfPath"]));
        }

        static EWay.CancelEWayInput Cancel(string token, string no, DateTime cancel_date)
        {
            var c = new EWay.CancelEWayInput { userGstin = Gstin, token = token, eway_user_name = User, eway_password = Pwd };
            c.detail.Add(new EWay.CancelEWayInput.DetailInfo { eway_bill_no = no, vno = "S-1", vid = "VS-1", eway_cancel_date = cancel_date });
            return c;
        }

        [Fact]
        public void CancelEWayBill_cancels_a_live_bill()
        {
            string token = Token();
            var gen = new DataTable();
            Generate(token, gen, "S-1");
            string no = (string)gen.Rows[0]["eway_bill_no"];

            var dtResult = new DataTable();
            var ret = EWay.CancelEWayBill(Cancel(token, no, IntegrationConvert.DBMinimumDate), dtResult);

            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            Assert.Equal(no, dtResult.Rows[0]["eway_bill_no"]);
            Assert.StartsWith("Success|", (string)dtResult.Rows[0]["response"]);
            Assert.Single(JArray.Parse(ret.JsonDataTable));
        }

        [Fact]
        public void CancelEWayBill_refuses_a_second_cancel()
        {
            string token = Token();
            var gen = new DataTable();
            Generate(token, gen, "S-1");
            string no = (string)gen.Rows[0]["eway_bill_no"];
            // The first cancel succeeds; the two that follow repeat it on the same bill.
            EWay.CancelEWayBill(Cancel(token, no, IntegrationConvert.DBMinimumDate), new DataTable());

            var dtResult = new DataTable();
            EWay.CancelEWayBill(Cancel(token, no, IntegrationConvert.DBMinimumDate), dtResult);
            EWay.CancelEWayBill(Cancel(token, no, DateTime.Today), dtResult);

            Assert.StartsWith("Error: Resp is null", (string)dtResult.Rows[0]["response"]);
            Assert.Contains("cancelled", (string)dtResult.Rows[0]["response"]);
            Assert.Equal("Error: EWay bill already Canceled", dtResult.Rows[1]["response"]);
        }

        [Fact]
        public void Logins_refused_wrong_eway_password_and_blank_gstn_user()
        {
            // A wrong password is expected to yield no token, reported with this message.
            var ret = EWay.GetToken(Gstin, User, "wrong");
            Assert.Equal(IntegrationReturnCode.Error, ret.ReturnCode);
            Assert.Equal("Access token not found.", ret.Message);

            // An empty GSTN user name is expected to be refused with its own message before
            // anything is saved.
            ret = GSPIntegrationService.TaxPro.GSTR3B.UploadGSTR3B(Gstin, "t", "{}", "2026-07-31 00:00:00", "", "");
            Assert.Equal(IntegrationReturnCode.Error, ret.ReturnCode);
            Assert.Equal("Error: GSTN User Name is blank", ret.Message);
        }
    }
}

/*
 * Tests e-invoice record building and the GSTR-3B steps: building the return JSON, reading its
 * figures back, saving it and filing it. Each test starts from a reset GspStandIn with the ASP
 * credentials seeded. Invoice builds one B2B invoice from state 27 to state 29 with one line of 10
 * × 100 = 1000 taxable plus 180 IGST, total 1180. Figures builds the 3B figures, and SaveOf parses
 * GetData's Message into GSTR3BOutput and takes data_save, so the built return is also what the
 * upload and read-back tests feed in.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Integration;
using Stubs;
using Xunit;
using EInvoice = Integration.GSPIntegrationService.TaxPro.EInvoice;
using GSTR3B = Integration.GSPIntegrationService.TaxPro.GSTR3B;

namespace Integration.Tests
{
    public class GstReturnTests
    {
        /// <summary>
        /// ToDate's month and year give the return period "072026" checked below.
        /// </summary>
        const string Gstin = EWayTests.Gstin, GstnUser = "acme_gst", ToDate = "2026-07-31 00:00:00";

        public GstReturnTests()
        {
            StandInServer.Install();
            GspStandIn.Reset();
            GspStandIn.SeedAsp("YOUR_ASP_ID", "YOUR_ASP_PASSWORD");
        }

        static EInvoice.EInvoiceDataInput Invoice(string vno, string party_gst_no)
        {
            var b = new EInvoice.EInvoiceDataInput
            {
                vid = "V" + vno, vno = vno, vdate = new System.DateTime(2026, 12, 1), cancel_dt = IntegrationConvert.DBMinimumDate,
                supply_type = EInvoice.SupplyType.B2B, invoice_type = EInvoice.InvType.INV,
                location_name = "Acme Traders", location_gst_no = Gstin, location_address_1 = "1 Main Road",
                location_state_name = "Maharashtra", location_pin = 411001, location_state_code = 27,
                party_gst_no = party_gst_no, party_name = "Beta Stores", party_address_1 = "2 Market St",
                party_state_name = "Karnataka", party_pin = 560001, party_state_code = 29,
                trans_mode = GSPIntegrationService.TaxPro.EWay.TransMode.Road, vehicle_no = "MH12AB1234", distance = 850,
                bill_amount = 1180
            };
            b.detail.Add(new EInvoice.EInvoiceDataDetailInput
            {
                item_description = "Steel widget", hsn_code = "7318", barcode = "W-001", qty = 10, unit_name = "nos",
                rate = 100, amount = 1000, taxable = 1000, tax_rate = 18, igst_tax_amount = 180, tax_amount = 180
            });
            return b;
        }

        [Fact]
        public void GetEInvoice_builds_upload_records()
        {
            var dtResult = new DataTable();
            string error;
            var input = Invoice("S-1", "29BBBBB1111B1Z1");
            // Blank or whitespace phone and email values are expected to come out null, while
            // filled ones pass through.
            input.location_phone = "9822012345"; input.location_email = " ";
            input.party_phone = ""; input.party_email = "purchase@deccanpack.in";
            input.e_commerce_supply = true; input.e_comm_party_gst = "07CCCCC2222C1Z3";
            var list = EInvoice.GetEInvoice(new List<EInvoice.EInvoiceDataInput> { input }, dtResult, ProjectMode.Calveria, out error);

            var inv = Assert.Single(list);
            Assert.Equal(0, dtResult.Rows.Count);
            // State codes are expected as two-digit text, the place of supply from the party
            // state, and Road transport as "1".
            Assert.Equal("27", inv.SellerDtls.Stcd);
            Assert.Equal("29", inv.BuyerDtls.Pos);
            Assert.Equal("07CCCCC2222C1Z3", inv.TranDtls.EcmGstin);
            Assert.Equal("1", inv.EwbDtls.TransMode);
            // 1000 taxable + 180 IGST = 1180 for the item and for the invoice.
            Assert.Equal(1180, inv.ItemList[0].TotItemVal);
            Assert.Equal(1000, inv.ValDtls.AssVal);
            Assert.Equal(180, inv.ValDtls.IgstVal);
            Assert.Equal(1180, inv.ValDtls.TotInvVal);
            Assert.Equal(new[] { "9822012345", null, null, "purchase@deccanpack.in" }, new[] { inv.SellerDtls.Ph, inv.SellerDtls.Em, inv.BuyerDtls.Ph, inv.BuyerDtls.Em });
        }

        [Fact]
        public void GetEInvoice_keeps_out_short_gstin_and_fixes_export_buyer()
        {
            // An export invoice with no party GSTIN and a foreign country.
            var export = Invoice("E-1", "");
            export.export_case = true;
            export.supply_type = EInvoice.SupplyType.EXPWOP;
            export.party_country = "US";
            var dtResult = new DataTable();
            string error;
            // The first invoice's GSTIN has 13 characters, so it is expected to be left out of the
            // list with one error row.
            var list = EInvoice.GetEInvoice(new List<EInvoice.EInvoiceDataInput> { Invoice("S-1", "29BBBBB1111B1"), export }, dtResult, ProjectMode.Calveria, out error);

            var row = Assert.Single(dtResult.Rows.Cast<DataRow>());
            Assert.Equal("S-1", row["bill_no"]);
            Assert.Contains("Buyer GSTIN length should be 15 only", (string)row["response"]);
            var b = Assert.Single(list).BuyerDtls;
            // The export buyer is expected to be filled with "URP", state and place code "96" and
            // PIN 999999.
            Assert.Equal(new object[] { "URP", "96", "96", 999999 }, new object[] { b.Gstin, b.Pos, b.Stcd, b.Pin });
        }

        static GSTR3B.GSTR3BData Figures()
        {
            var d = new GSTR3B.GSTR3BData { gst_no = Gstin, to_date = ToDate };
            // 1000.004 is expected to come out as 1000 in the built return, so figures are rounded
            // to two decimals.
            d._31A.taxable = 1000.004; d._31A.igst = 100; d._31A.cgst = 9; d._31A.sgst = 9;
            d._31B.taxable = 200; d._31B.igst = 20;
            d._31D.taxable = 50; d._31D.cgst = 4.5;
            d._4A1.igst = 30; d._4A5.igst = 12; d._4A5.cgst = 6; d._4A3.igst = 99;
            d.InterSupplyDet = new List<GSTR3B.GSTR3BData.InterSupplyDetail> {
                new GSTR3B.GSTR3BData.InterSupplyDetail { state_code = 7, taxable = 500, tax = 90 } };
            return d;
        }

        static GSTR3B.Save SaveOf(IntegrationRetObject ret)
        {
            return ((GSTR3B.GSTR3BOutput)IntegrationConvert.JsonToClass(typeof(GSTR3B.GSTR3BOutput), ret.Message)).data_save;
        }

        [Fact]
        public void GetData_builds_the_return_json()
        {
            var ret = GSTR3B.GetData(Figures());

            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            var s = SaveOf(ret);
            // The period is the to_date's two-digit month followed by its four-digit year.
            Assert.Equal("072026", s.ret_period);
            Assert.Equal(1000, s.sup_details.osup_det.txval);
            Assert.Equal("07", s.inter_sup.unreg_details.Single().pos);
            // Eligible ITC is expected as these five rows in this order.
            Assert.Equal(new[] { "IMPG", "IMPS", "ISRC", "ISD", "OTH" }, s.itc_elg.itc_avl.Select(x => x.ty));
        }

        [Fact]
        public void UpdateReturnFileClass_reads_the_figures_back()
        {
            var info = new GSPIntegrationService.GSTRReturnFileFigure();
            GSTR3B.UpdateReturnFileClass(SaveOf(GSTR3B.GetData(Figures())).ClassToJson(), info);

            // output_igst 120 = 100 from 3.1(a) + 20 from 3.1(b); 3.1(d) gives the reverse-charge
            // inputs, 4A1 the import IGST and 4A5 the other inputs.
            Assert.Equal(new double[] { 1000, 200, 120, 9, 9, 50, 4.5, 30, 12, 6 }, new[] {
                info.output_taxable_register, info.output_taxable_zero_rate, info.output_igst, info.output_cgst, info.output_sgst,
                info.input_rev_taxable, info.input_rev_cgst, info.input_import_goods_igst, info.other_input_igst, info.other_input_cgst });
        }

        [Fact]
        public void GetData_refuses_invalid_place_of_supply()
        {
            var d = Figures();
            // State code 99 is not a valid place of supply, so the whole build is refused.
            d.InterSupplyDet.Add(new GSTR3B.GSTR3BData.InterSupplyDetail { state_code = 99, taxable = 1, tax = 1 });

            var ret = GSTR3B.GetData(d);

            Assert.Equal(IntegrationReturnCode.Error, ret.ReturnCode);
            Assert.StartsWith("Block 3.2: Invalid POS Code", ret.Message);
        }

        [Fact]
        public void UploadGSTR3B_saves_the_return()
        {
            string token = GspStandIn.OpenSession(Gstin, GstnUser);
            var ret = GSTR3B.UploadGSTR3B(Gstin, token, SaveOf(GSTR3B.GetData(Figures())).ClassToJson(), ToDate, "", GstnUser);

            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
        }

        [Fact]
        public void FileGSTR3B_files_the_saved_return()
        {
            string token = GspStandIn.OpenSession(Gstin, GstnUser);
            GSTR3B.UploadGSTR3B(Gstin, token, SaveOf(GSTR3B.GetData(Figures())).ClassToJson(), ToDate, "", GstnUser);

            var made_up = GSTR3B.FileGSTR3B(Gstin, "made-up", "2026-07-01 00:00:00", ToDate, "", GstnUser);
            Assert.Equal(new object[] { IntegrationReturnCode.Error, "Unable to file [File GSTR3B]" }, new object[] { made_up.ReturnCode, made_up.Message });
            Assert.False(GspStandIn.Filed(Gstin, "072026"));

            var ret = GSTR3B.FileGSTR3B(Gstin, token, "2026-07-01 00:00:00", ToDate, "", GstnUser);

            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            Assert.True(GspStandIn.Filed(Gstin, "072026"));
            // August was never saved, so filing it is expected to fail and leave that period
            // unfiled.
            Assert.Equal(IntegrationReturnCode.Error, GSTR3B.FileGSTR3B(Gstin, token, "2026-08-01 00:00:00", "2026-08-31 00:00:00", "", GstnUser).ReturnCode);
            Assert.False(GspStandIn.Filed(Gstin, "082026"));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Integration;
using Xunit;
using EWay = Integration.GSPIntegrationService.TaxPro.EWay;

namespace Integration.Tests
{
    public class EWayTests
    {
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
        public void GetEWayBills_builds_upload_and_reports_bad_state_code()
        {
            var dtResult = new DataTable();
            string error;
            var main = EWay.GetEWayBills(new List<EWay.EWayDataInput> { Bill("S-1", 29), Bill("S-2", 0) }, dtResult, ProjectMode.Calveria, out error);

            Assert.Equal("", error);
            Assert.Equal(2, main.billLists.Count);
            var first = main.billLists[0];
            Assert.Equal("MH12AB1234", first.vehicleNo);
            Assert.Equal("Widget large", first.itemList[0].productName);
            Assert.Equal("NOS", first.itemList[0].qtyUnit);
            Assert.Equal(7318, first.mainHsnCode);
            Assert.Equal(0.5, first.OthValue);
            Assert.Equal(1180.5, first.totInvValue);
            var row = Assert.Single(dtResult.Rows.Cast<DataRow>());
            Assert.Equal("S-2", row["bill_no"]);
            Assert.Equal("Invalid To State Code", row["response"]);
        }
    }
}

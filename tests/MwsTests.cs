/*
 * Checks AmazonIntegration's MWS calls against MwsServer: order lists, report requests, status and
 * download, settlement summaries, inventory, and CSV and zip reading. The constructor resets
 * MwsServer, seeds the developer keys from AmazonIntegration's static fields, and seeds two
 * sellers. It then sets the static seller id and token to S1 and T1. Those statics are shared, so
 * a test that switches them sets them back. Reports follow a fixed order: SeedRequest creates a
 * request, AttachReport gives it a report id and content, and GetRequestStatus and GetReport read
 * it after that. Some tests shrink m_PageSize to 1, so the results are complete only if the
 * integration reads every page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Stubs;
using Xunit;
using static Integration.AmazonIntegration;

namespace Integration.Tests
{
    public class MwsTests
    {
        /// <summary>
        /// Seller S1 with token T1 matches the seeded seller; calls that take a setup authenticate
        /// with this one.
        /// </summary>
        static readonly IntegrationSetup m_Setup = new IntegrationSetup { seller_id = "S1", auth_token = "T1" };
        /// <summary>
        /// These are the report type names GetReportType is expected to give for the B2B sales and
        /// settlement modes.
        /// </summary>
        const string B2B = "GET_GST_MTR_B2B_CUSTOM", Settlement = "GET_V2_SETTLEMENT_REPORT_DATA_FLAT_FILE_V2";

        public MwsTests()
        {
            StandInServer.Install();
            MwsServer.Reset();
            MwsServer.SeedDeveloper(m_DeveleoperAccessKey, m_DeveleoperSecretKey);
            MwsServer.SeedSeller("S1", "T1");
            MwsServer.SeedSeller("S2", "T2");
            // GetRequestStatus and GetReport take no setup, so they depend on these static fields.
            m_SellerID = "S1";
            m_AuthTokenForABSellerToABDeveloper = "T1";
        }

        /// <summary>
        /// Builds an S1 order in the seeded marketplace with one item of quantity 2, price 200 and
        /// tax 36. The tests expect its total to be price plus tax, 200 + 36 = 236, not multiplied
        /// by the quantity.
        /// </summary>
        static MwsOrder Order(string id, DateTime purchased, string status = "Shipped")
        {
            return new MwsOrder
            {
                seller_id = "S1", marketplace_id = m_MarketPlaceID, order_id = id, buyer_name = "Buyer " + id, status = status, purchase_date = purchased,
                items = { new MwsOrderItem { sku = "SKU-" + id, title = "Widget", qty = 2, price = 200, tax = 36 } }
            };
        }

        /// <summary>
        /// Reads the integration's JSON message back into T through IntegrationConvert.JsonToClass.
        /// </summary>
        static T FromJson<T>(string json)
        {
            return (T)IntegrationConvert.JsonToClass(typeof(T), json);
        }

        [Fact]
        public void GetOrderList_pages_orders_with_items_and_leaves_out_cancelled()
        {
            MwsOrder shipped = Order("O-3", new DateTime(2021, 3, 3));
            shipped.buyer_email = "o3@marketplace.example";
            shipped.payment_method = "COD";
            shipped.shipping_address = new MwsAddress
            {
                address_line1 = "12 MG Road", address_line2 = "Camp", address_line3 = "Gate 2", city = "Pune", state_or_region = "MH", postal_code = "411001", county = "Haveli", phone = "9800000001"
            };
            shipped.items[0].asin = "B000O3";
            shipped.items[0].promotion_discount = 20;
            foreach (var o in new[] { Order("O-1", new DateTime(2021, 3, 1)), Order("O-2", new DateTime(2021, 3, 2), "Canceled"),
                shipped, Order("O-4", new DateTime(2021, 4, 2)) })
                MwsServer.SeedOrder(o);
            // With one order per page, getting both O-1 and O-3 back proves the integration
            // followed every page.
            MwsServer.m_PageSize = 1;

            // The range runs from 1 March to 1 April, so O-4 (2 April) is out. O-1, O-2 and O-3
            // are counted as "3 Order found", but the cancelled O-2 is left out of the list.
            AmazonOrderResp r = GetOrderList(m_Setup, new DateTime(2021, 3, 1), new DateTime(2021, 4, 1));

            Assert.True(r.Success, r.Message);
            Assert.Equal("3 Order found", r.Message);
            Assert.Equal(new[] { "O-1", "O-3" }, r.lstOrders.Select(o => o.ord.RefVNo));
            Assert.Equal(236, r.lstOrders[0].ord.OrderTotal);
            // O-1 has no address set, so the header's ShippingAddress is expected to stay null
            // rather than empty.
            Assert.Null(r.lstOrders[0].ord.ShippingAddress);
            AmazonOrderHeader h = r.lstOrders[1].ord;
            Assert.Equal(new[] { "o3@marketplace.example", "COD" }, new[] { h.BuyerEmail, h.PaymentMethod });
            Assert.Equal(string.Join(Environment.NewLine, "12 MG Road Camp Gate 2", "Pune MH 411001", "Haveli", "Ph: 9800000001"), h.ShippingAddress);
            var item = Assert.Single(r.lstOrders[1].lstOrderItem);
            Assert.Equal("SKU-O-3", item.SellerSKU);
            Assert.Equal("B000O3", item.ASIN);
            Assert.Equal(20, item.PromotionDiscount);
            Assert.Equal(200, item.ItemPrice);
            Assert.Equal(36, item.ItemTax);
            Assert.Equal(2, item.QuantityShipped);

            // With only one order-items request allowed, fetching items for the second order is
            // expected to be throttled, and the whole call fails with the server's error code as
            // the message prefix.
            MwsServer.m_ItemsQuota = 1;
            r = GetOrderList(m_Setup, new DateTime(2021, 3, 1), new DateTime(2021, 4, 1));
            Assert.False(r.Success);
            Assert.StartsWith("RequestThrottled:", r.Message);

            // A range with no orders counts as a failure, not as an empty success.
            r = GetOrderList(m_Setup, new DateTime(2022, 1, 1), new DateTime(2022, 2, 1));
            Assert.False(r.Success);
            Assert.Equal("Order not found", r.Message);
        }

        [Fact]
        public void GetReportList_gives_the_seller_requests_as_xml()
        {
            // Two requests belong to S1 and one to S2; the list for m_Setup must show only S1's
            // ids.
            string a = MwsServer.SeedRequest("S1", B2B, DateTime.Now, DateTime.Today.AddDays(-30), DateTime.Today);
            string b = MwsServer.SeedRequest("S1", Settlement, DateTime.Now, DateTime.Today.AddDays(-14), DateTime.Today);
            string other = MwsServer.SeedRequest("S2", B2B, DateTime.Now, DateTime.Today, DateTime.Today);

            string xml = GetReportList(m_Setup);

            Assert.Contains("<ReportRequestId>" + a + "</ReportRequestId>", xml);
            Assert.Contains("<ReportRequestId>" + b + "</ReportRequestId>", xml);
            Assert.DoesNotContain(other, xml);
        }

        [Fact]
        public void GetFullInventory_gives_the_seller_supply_as_xml()
        {
            MwsServer.SeedSupply(new MwsSupply { seller_id = "S1", marketplace_id = m_MarketPlaceID, sku = "SKU-A", asin = "B000A", total = 12, in_stock = 9, updated = DateTime.Now });
            // This supply row belongs to the same seller but another marketplace, so it must be
            // filtered out.
            MwsServer.SeedSupply(new MwsSupply { seller_id = "S1", marketplace_id = "OTHER", sku = "SKU-B", asin = "B000B", total = 5, in_stock = 5, updated = DateTime.Now });

            string xml = GetFullInventory(m_Setup);

            Assert.Contains("<SellerSKU>SKU-A</SellerSKU>", xml);
            Assert.Contains("<InStockSupplyQuantity>9</InStockSupplyQuantity>", xml);
            Assert.DoesNotContain("SKU-B", xml);
        }

        [Fact]
        public void ReportRequest_gives_the_request_id_and_refuses_a_null_setup()
        {
            // Dates go in as "yyyy-MM-dd HH:mm:ss" strings, and the returned info carries the
            // start date parsed back.
            IntegrationRetObject r = ReportRequest(m_Setup, AmazonReportRequestMode.B2B_SalesReport, "2021-03-01 00:00:00", "2021-03-31 23:59:59");

            Assert.Equal(IntegrationReturnCode.Ok, r.ReturnCode);
            var info = FromJson<AmazonReportRequestInfo>(r.Message);
            Assert.False(string.IsNullOrEmpty(info.ReportRequestId));
            Assert.Equal(B2B, info.ReportType);
            Assert.Equal(new DateTime(2021, 3, 1), info.StartDate);

            // A null setup is refused with a "not configured" message instead of being sent.
            r = ReportRequest(null, AmazonReportRequestMode.B2B_SalesReport, "2021-03-01 00:00:00", "2021-03-31 23:59:59");
            Assert.Equal(IntegrationReturnCode.Error, r.ReturnCode);
            Assert.Contains("not configured", r.Message);
        }

        [Fact]
        public void GetRequestStatus_is_pending_until_the_report_is_done()
        {
            var info = FromJson<AmazonReportRequestInfo>(ReportRequest(m_Setup, AmazonReportRequestMode.Payment_SettlementReport, "2021-03-01 00:00:00", "2021-03-15 00:00:00").Message);

            // While no report is attached, the status comes back as Error, and the processing
            // status sits in JsonDataTable, not in Message.
            IntegrationRetObject r = GetRequestStatus(info.ReportRequestId);
            Assert.Equal(IntegrationReturnCode.Error, r.ReturnCode);
            Assert.Equal("_SUBMITTED_", r.JsonDataTable);

            // Once AttachReport completes the request, the same call returns Ok with the report id
            // in Message.
            string report_id = MwsServer.AttachReport(info.ReportRequestId, Encoding.UTF8.GetBytes("data"));
            r = GetRequestStatus(info.ReportRequestId);
            Assert.Equal(IntegrationReturnCode.Ok, r.ReturnCode);
            Assert.Equal(report_id, r.Message);
        }

        [Fact]
        public void GetReport_writes_the_report_under_AmazonReport()
        {
            string request_id = MwsServer.SeedRequest("S1", B2B, DateTime.Now, DateTime.Today, DateTime.Today);
            string report_id = MwsServer.AttachReport(request_id, Encoding.UTF8.GetBytes("a,b\n1,2\n"));
            // T2 is S2's token, so downloading S1's report with it is refused. T1 is restored
            // before the real download because GetReport reads the static token.
            m_AuthTokenForABSellerToABDeveloper = "T2";
            Assert.Equal(IntegrationReturnCode.Error, GetReport(report_id, "csv").ReturnCode);
            m_AuthTokenForABSellerToABDeveloper = "T1";

            IntegrationRetObject r = GetReport(report_id, "csv");

            Assert.Equal(IntegrationReturnCode.Ok, r.ReturnCode);
            // The file is saved in the AmazonReport service directory as the report id plus the
            // requested extension, and its path comes back in JsonDataTable.
            Assert.Equal(IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.AmazonReport, false) + "\\" + report_id + ".csv", r.JsonDataTable);
            Assert.Equal("a,b\n1,2\n", File.ReadAllText(r.JsonDataTable));
        }

        /// <summary>
        /// Builds a settlement flat file: a fixed header of nine tab-separated columns, then the
        /// rows, with each '|' in a row replaced by a tab.
        /// </summary>
        static byte[] Tsv(params string[] rows)
        {
            return Encoding.UTF8.GetBytes("settlement-id\tsettlement-start-date\tsettlement-end-date\tdeposit-date\ttotal-amount\torder-id\tamount-type\tamount-description\tamount\n"
                + string.Join("\n", rows.Select(r => r.Replace('|', '\t'))));
        }

        [Fact]
        public void GenerateSettlementReport_sums_each_order_and_skips_booked_reports()
        {
            // This report covers 1 to 15 March, and the DataSet below lists it as already booked,
            // so it must be skipped.
            string booked = MwsServer.AttachReport(MwsServer.SeedRequest("S1", Settlement, new DateTime(2021, 3, 16), new DateTime(2021, 3, 1), new DateTime(2021, 3, 15)), Tsv("S-0|01.03.2021|15.03.2021|16.03.2021|5||||"));
            // This report covers 16 to 30 March and holds the order lines that are summed.
            string fresh = MwsServer.AttachReport(MwsServer.SeedRequest("S1", Settlement, new DateTime(2021, 3, 31), new DateTime(2021, 3, 16), new DateTime(2021, 3, 30)), Tsv(
                "S-1|16.03.2021 00:00:00 UTC|30.03.2021|31.03.2021|1337||||",
                "|||||O-1|ItemPrice|Principal|1000", "|||||O-2|ItemPrice|Principal|500", "|||||O-1|ItemTCS|TCS-IGST|-10",
                "|||||O-1|ItemFees|Commission|-118", "|||||O-1|Promotion|Shipping|-50", "|||||O-2|Shipping|Shipping|40", "||||||other-transaction|Storage Fee|-25"));
            // This report, requested 2 April for 31 March to 1 April, is not expected in the
            // result for the range ending 31 March.
            MwsServer.AttachReport(MwsServer.SeedRequest("S1", Settlement, new DateTime(2021, 4, 2), new DateTime(2021, 3, 31), new DateTime(2021, 4, 1)), Tsv("S-2|31.03.2021|01.04.2021|02.04.2021|9||||"));
            // One report per page, so the three reports arrive over three pages.
            MwsServer.m_PageSize = 1;
            var ds = new DataSet();
            // Booked reports are passed as one table with a report_id column; any id in it is left
            // out.
            ds.Tables.Add().Columns.Add("report_id");
            ds.Tables[0].Rows.Add(booked);

            IntegrationRetObject r = GenerateSettlementReport(m_Setup, "2021-03-01 00:00:00", "2021-03-31 00:00:00", ds);

            Assert.Equal(IntegrationReturnCode.Ok, r.ReturnCode);
            var s = Assert.Single(FromJson<List<amazon_generate_settlement_response>>(r.Message));
            Assert.Equal(fresh, s.generated_report_id);
            // Lines are grouped by order id in the order first seen, and lines with no order id
            // are gathered under OthAmount.
            Assert.Equal(new[] { "O-1", "O-2", "OthAmount" }, s.detail.Select(d => d.order_id));
            var o1 = s.detail[0];
            // For O-1, ItemPrice 1000 goes to amount, ItemTCS -10 to tcs, ItemFees -118 to charges
            // and Promotion -50 to promo. Net pay is 1000 - 10 - 118 - 50 = 822.
            Assert.Equal(new[] { 1000.0, -10, -118, -50, 822 }, new[] { o1.amount, o1.tcs, o1.charges, o1.promo, o1.net_pay });
            Assert.Equal("S-1", o1.settlement_id);
            // The header start date "16.03.2021 00:00:00 UTC" is expected reformatted as
            // "2021-03-16 00:00:00". The header fields are copied onto each detail row.
            Assert.Equal("2021-03-16 00:00:00", o1.settlement_start_date);
            Assert.Equal(1337, o1.total_amount);
            // For O-2, the 500 item price plus the 40 shipping gives 540.
            Assert.Equal(540, s.detail[1].net_pay);
            // The storage fee line has no order id, so its -25 lands in the OthAmount row's
            // amount.
            Assert.Equal(-25, s.detail[2].amount);
        }

        // A GST sales report as the stand-in serves it: a zip holding the report's CSV.
        static string DownloadZip(string entry, string text)
        {
            // Zips the text under the given entry name and attaches it to a new S1 B2B request. It
            // downloads the zip with GetReport and returns the saved file's path.
            var bytes = new MemoryStream();
            // The archive is disposed before bytes.ToArray is read, because ZipArchive writes its
            // central directory on dispose; without that the zip would be incomplete.
            using (var z = new ZipArchive(bytes, ZipArchiveMode.Create))
            using (var w = new StreamWriter(z.CreateEntry(entry).Open()))
                w.Write(text);
            string report_id = MwsServer.AttachReport(MwsServer.SeedRequest("S1", B2B, DateTime.Now, DateTime.Today, DateTime.Today), bytes.ToArray());
            return GetReport(report_id).JsonDataTable;
        }

        [Fact]
        public void GetExcelData_reads_the_sales_csv_from_the_downloaded_zip()
        {
            DateTime from = new DateTime(2021, 3, 1), to = new DateTime(2021, 3, 31);
            string error, good = DownloadZip("GST_MTR_B2B_CUSTOM-S1-2021_03_01-2021_03_31.csv", "Invoice Number,Invoice Amount\nINV-1,893.76\nINV-2,236\n");
            // GetExcelData is expected to unzip the download and read the CSV named for this
            // report type, seller and date range.
            DataTable dt = GetExcelData(good, AmazonReportRequestMode.B2B_SalesReport, "S1", from, to, out error);
            File.Delete(good);

            Assert.Equal("", error);
            Assert.Equal(new[] { "INV-1", "INV-2" }, dt.Rows.Cast<DataRow>().Select(x => x["Invoice Number"]));

            // The same entry name comes again with a changed amount while the CSV from the first
            // call is still on disk. Getting 905.96 back means extraction replaces the old file.
            string corrected = DownloadZip("GST_MTR_B2B_CUSTOM-S1-2021_03_01-2021_03_31.csv", "Invoice Number,Invoice Amount\nINV-1,905.96\nINV-2,236\n");
            dt = GetExcelData(corrected, AmazonReportRequestMode.B2B_SalesReport, "S1", from, to, out error);
            File.Delete(corrected);
            // The extracted CSV is left beside the zip, so it is deleted as well.
            File.Delete(Path.Combine(Path.GetDirectoryName(corrected), "GST_MTR_B2B_CUSTOM-S1-2021_03_01-2021_03_31.csv"));
            Assert.Equal("905.96", dt.Rows[0]["Invoice Amount"]);

            // The entry is named for the B2C report while B2B is requested, so no table comes
            // back, only an extraction error.
            string bad = DownloadZip("GST_MTR_B2C_CUSTOM-S1-2021_03_01-2021_03_31.csv", "Invoice Number\nINV-3\n");
            dt = GetExcelData(bad, AmazonReportRequestMode.B2B_SalesReport, "S1", from, to, out error);
            File.Delete(bad);
            File.Delete(Path.Combine(Path.GetDirectoryName(bad), "GST_MTR_B2C_CUSTOM-S1-2021_03_01-2021_03_31.csv"));
            Assert.Null(dt);
            Assert.StartsWith("Unable to extract zip file", error);
        }

        [Fact]
        public void Mws_refuses_a_wrong_auth_token_or_signature()
        {
            // An order is seeded so that only authentication can make the next calls fail.
            MwsServer.SeedOrder(Order("O-1", new DateTime(2021, 3, 1)));

            // T2 is S2's token, so using it with seller S1 is expected to be AccessDenied.
            AmazonOrderResp r = GetOrderList(new IntegrationSetup { seller_id = "S1", auth_token = "T2" }, new DateTime(2021, 3, 1), new DateTime(2021, 4, 1));
            Assert.False(r.Success);
            Assert.StartsWith("AccessDenied:", r.Message);

            // The server now checks against a different secret, so the signature the integration
            // computes with its own key no longer matches.
            MwsServer.SeedDeveloper(m_DeveleoperAccessKey, "another secret");
            r = GetOrderList(m_Setup, new DateTime(2021, 3, 1), new DateTime(2021, 4, 1));
            Assert.StartsWith("SignatureDoesNotMatch:", r.Message);
        }

        [Fact]
        public void Settlement_and_csv_rules()
        {
            var dt = new DataTable();
            foreach (string c in new[] { "order-id", "amount-type", "amount" })
                dt.Columns.Add(c);
            dt.Rows.Add("O-1", "ItemPrice", "100");
            // The table has none of the settlement header columns, and GetSettlementInfo is
            // expected to give null.
            Assert.Null(GetSettlementInfo(dt, "", "", "R1"));

            string csv = Path.GetTempFileName();
            // The last row has two fields under three headers; such a CSV is expected to give
            // null, not a partial table.
            File.WriteAllText(csv, "a,b,c\n1,2,3\n4,5\n");
            Assert.Null(GetDataTableFromCSV(csv, ','));
            File.Delete(csv);
        }

        [Fact]
        public void Report_types_and_columns()
        {
            Assert.Equal(B2B, GetReportType(AmazonReportRequestMode.B2B_SalesReport));
            Assert.Equal("GET_GST_MTR_B2C_CUSTOM", GetReportType(AmazonReportRequestMode.B2C_SalesReport));
            Assert.Equal(Settlement, GetReportType(AmazonReportRequestMode.Payment_SettlementReport));
            // A mode value outside the known ones gives an empty report type.
            Assert.Equal("", GetReportType((AmazonReportRequestMode)9));

            Dictionary<string, string> b2b = GetReportColumn(AmazonReportRequestMode.B2B_SalesReport), b2c = GetReportColumn(AmazonReportRequestMode.B2C_SalesReport);
            // The B2B columns are the B2C columns plus the bill-to, GSTIN and buyer fields, and
            // B2C has none of its own. Values are the keys with underscores turned into spaces.
            Assert.Equal(new[] { "Bill_To_City", "Bill_To_State", "Bill_To_Country", "Bill_To_Postalcode", "Customer_Bill_To_Gstid", "Customer_Ship_To_Gstid", "Buyer_Name" },
                b2b.Keys.Except(b2c.Keys));
            Assert.Empty(b2c.Keys.Except(b2b.Keys));
            Assert.Equal("Customer Bill To Gstid", b2b["Customer_Bill_To_Gstid"]);
        }
    }
}

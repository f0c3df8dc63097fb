// Runs one ERP bill through the e-way bill jobs against the stand-ins: GetEWayBills, EWay.GetToken and
// EWay.GenerateEWayBill, then prints the e-way bill number and where its PDF was written.
using System;
using System.Collections.Generic;
using System.Data;
using Integration;
using Stubs;
using EWay = Integration.GSPIntegrationService.TaxPro.EWay;

static class Program
{
    static int Main()
    {
        // The account seeded below uses the same gstin, user and pwd that GetToken and
        // GenerateEWayBill receive later, so these values must stay in step.
        StandInServer.Install();
        const string gstin = "27AAAAA0000A1Z5", user = "acme_ewb", pwd = "Ewb@123";
        GspStandIn.SeedAsp("YOUR_ASP_ID", "YOUR_ASP_PASSWORD");
        GspStandIn.SeedAccount(gstin, user, pwd);

        // The seller is in state 27 and the buyer in state 29, so the supply is inter-state and
        // the line carries IGST with no CGST or SGST; the two unset dates use DBMinimumDate rather
        // than DateTime.MinValue.
        var bill = new EWay.EWayDataInput
        {
            vno = "S-1001", vid = "V1001", vdate = DateTime.Today, bill_amount = 1180,
            eway_cancel_date = IntegrationConvert.DBMinimumDate,
            location_name = "Acme Traders", location_gst_no = gstin, location_address = "1 Main Road",
            location_city_name = "Pune", location_pin = 411001, location_state_code = 27,
            subSupplyType = EWay.SubSupplyType.Supply, docType = EWay.DocType.INV,
            party_gst_no = "29BBBBB1111B1Z1", party_name = "Beta Stores", party_address1 = "2 Market St",
            destination = "Bengaluru", party_state_code = 29, actual_to_state_code = 29, party_pin = 560001,
            trans_mode = EWay.TransMode.Road, trans_type = EWay.TransType.Regular, distance = 850,
            vehicle_no = "MH12AB1234", transporter_doc_date = IntegrationConvert.DBMinimumDate
        };
        // The line's figures match the bill: taxable 1000 plus IGST 180 at 18% gives bill_amount
        // 1180.
        bill.detail.Add(new EWay.EWayDataInputDetail
        {
            sequence = 1, item_name = "Widget", item_description = "Steel widget", hsn_code = 7318,
            qty = 10, unit_name = "NOS", taxable = 1000, igst_tax_rate = 18, igst_tax_amount = 180, tax_amount = 180
        });

        var dtResult = new DataTable();
        string error;
        var upload = EWay.GetEWayBills(new List<EWay.EWayDataInput> { bill }, dtResult, ProjectMode.Calveria, out error);
        // A null upload, or any row left in dtResult, counts as a refusal, and those rows are
        // printed as JSON after error; the same table then goes on to GenerateEWayBill.
        if (upload == null || dtResult.Rows.Count > 0)
        {
            Console.WriteLine("Bill refused: " + error + IntegrationConvert.DataTableToJSon(dtResult));
            return 1;
        }

        // On success Message carries the token, which is passed on to GenerateEWayBill.
        var token = EWay.GetToken(gstin, user, pwd);
        if (token.ReturnCode != IntegrationReturnCode.Ok)
        {
            Console.WriteLine("Login failed: " + token.Message);
            return 1;
        }

        var ret = EWay.GenerateEWayBill("Acme Traders", token.Message, upload, dtResult, "", user, pwd);
        // JsonToClass returns null instead of throwing on unreadable JSON, and the check below
        // relies on that; only one bill was sent, so only the first response is read.
        var res = (List<GSPIntegrationService.EWayResponse>)IntegrationConvert.JsonToClass(typeof(List<GSPIntegrationService.EWayResponse>), ret.JsonDataTable);
        if (ret.ReturnCode != IntegrationReturnCode.Ok || res == null || !res[0].Success)
        {
            Console.WriteLine("Not generated: " + ret.Message);
            return 1;
        }
        Console.WriteLine("E-way bill no: " + res[0].eway_bill_no);
        Console.WriteLine("PDF written to: " + res[0].eway_mail_pdfPath);
        return 0;
    }
}

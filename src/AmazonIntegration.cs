/*
 * Wraps the seller web service clients for orders, reports and inventory, and turns their
 * responses into the DataContract classes declared here or into JSON, XML, file paths and
 * DataTables. Each network call builds a fresh config and client from the static service URL, keys
 * and application name. Each public entry point that takes an IntegrationSetup first overwrites
 * the static seller ID and auth token when the setup is not null, and later calls read those
 * values; GetRequestStatus and GetReport take no setup, so they use whatever seller was set last.
 * Orders flow from GetOrderList through paging and per-order item fetches into AmazonOrder
 * objects. Reports flow from the request id returned by ReportRequest, to GetRequestStatus
 * returning the generated report id once the status is _DONE_, to GetReport saving the file, to
 * GetExcelData or GetDataTableFromCSV loading it, while GenerateSettlementReport lists, downloads
 * and folds settlement files with GetSettlementInfo in one pass.
 */
using MarketplaceWebService;
using MarketplaceWebService.Model;
using MarketplaceWebServiceOrders;
using MarketplaceWebServiceOrders.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using static Integration.AmazonIntegration;
using FBAInventoryServiceMWS;
using FBAInventoryServiceMWS.Model;

namespace Integration
{
    public static class AmazonIntegration
    {
        /// <summary>
        /// Static fields shared by every method; the seller ID and auth token are reassigned by
        /// each method given a non-null setup, so the last assignment applies to all later calls.
        /// </summary>
        public static string m_ServiceURL = "https://mws.amazonservices.in";
        /// <summary>
        /// The single marketplace passed to both order listing and inventory requests.
        /// </summary>
        public static string m_MarketPlaceID = "A21TJRUUN4KGV";
        /// <summary>
        /// Developer key pair passed to every client constructor; the seller side of each request
        /// comes from m_SellerID and the auth token.
        /// </summary>
        public static string m_DeveleoperAccessKey = "YOUR_ACCESS_KEY";
        public static string m_DeveleoperSecretKey = "YOUR_SECRET_KEY";
        /// <summary>
        /// Sent as the user agent application name with version "1", and to the inventory client
        /// with version "1.0".
        /// </summary>
        public static string m_ApplicationName = "FenteMexIntegration";
        /// <summary>
        /// Default seller and auth token, replaced from IntegrationSetup.seller_id and auth_token
        /// by the methods that accept a setup.
        /// </summary>
        public static string m_SellerID = "YOUR_SELLER_ID";
        public static string m_AuthTokenForABSellerToABDeveloper = "YOUR_MWS_AUTH_TOKEN";

        /// <summary>
        /// DataContract holder of counts and amounts for invoices, returns, collections, charges
        /// and TCS.
        /// </summary>
        [DataContract]
        public class AmazonStatstics
        {
            [DataMember]
            public int TotalInvMTD_Count;
            [DataMember]
            public double TotalInvMTD_Amount;
            [DataMember]
            public int BookedInvMTD_Count;
            [DataMember]
            public double BookedInvMTD_Amount;
            [DataMember]
            public int TotalReturnMTD_Count;
            [DataMember]
            public double TotalReturnMTD_Amount;
            [DataMember]
            public int BookedReturnMTD_Count;
            [DataMember]
            public double BookedReturnMTD_Amount;
            [DataMember]
            public double PendingCollectionMTD;
            [DataMember]
            public double CollectionMTD;
            [DataMember]
            public double ChargesMTD;
            [DataMember]
            public double TCSMTD;
        }
        /// <summary>
        /// The part of the report request echo that ReportRequest serializes to JSON on success;
        /// ReportRequestId is the value GetRequestStatus expects.
        /// </summary>
        [DataContract]
        public class AmazonReportRequestInfo
        {
            [DataMember]
            public string ReportRequestId;
            [DataMember]
            public string ReportType;
            [DataMember]
            public DateTime StartDate;
            [DataMember]
            public DateTime EndDate;
        }
        /// <summary>
        /// Per-seller settings. Only seller_id and auth_token are read here, and a null setup
        /// leaves the static values unchanged, except in ReportRequest, which rejects it.
        /// </summary>
        [DataContract]
        public class IntegrationSetup
        {
            [DataMember]
            public string seller_id;
            [DataMember]
            public string auth_token;
            [DataMember]
            public string party_id;
            [DataMember]
            public string auth_token_spapi;
        }
        /// <summary>
        /// One parsed settlement file: GetSettlementInfo fills the report type, the request's date
        /// range as strings, the generated report id, and one detail per order id group.
        /// </summary>
        [DataContract]
        public class amazon_generate_settlement_response
        {
            [DataMember]
            public string report_type;
            [DataMember]
            public string start_date;
            [DataMember]
            public string end_date;
            [DataMember]
            public string generated_report_id;
            [DataMember]
            public List<amazon_generate_settlement_response_detail> detail;
        }
        /// <summary>
        /// Per-order totals from a settlement file; the settlement fields are copied from the
        /// file's header row into every detail, and net_pay is amount + tcs + charges + promo.
        /// </summary>
        [DataContract]
        public class amazon_generate_settlement_response_detail
        {
            [DataMember]
            public string settlement_id;
            [DataMember]
            public string settlement_start_date;
            [DataMember]
            public string settlement_end_date;
            [DataMember]
            public string settlement_deposite_date;
            [DataMember]
            public double total_amount;
            [DataMember]
            public string order_id;
            [DataMember]
            public double amount;
            [DataMember]
            public double tcs;
            [DataMember]
            public double charges;
            [DataMember]
            public double promo;
            [DataMember]
            public double net_pay;
            [DataMember]
            public string narration;
        }
        /// <summary>
        /// Pairs an order header with its line items, as built in GetOrderList.
        /// </summary>
        [DataContract]
        public class AmazonOrder
        {
            [DataMember]
            public AmazonOrderHeader ord;
            [DataMember]
            public List<AmazonOrderDetail> lstOrderItem;
        }
        /// <summary>
        /// Result of GetOrderList: Success is false with a message when no orders come back or any
        /// call throws, and then lstOrders is null or holds only the orders mapped before the
        /// failure.
        /// </summary>
        [DataContract]
        public class AmazonOrderResp
        {
            [DataMember]
            public List<AmazonOrder> lstOrders;
            [DataMember]
            public string Message;
            [DataMember]
            public bool Success;
        }
        /// <summary>
        /// Flattened order header; RefVNo and PurchaseOrderNumber both carry the order id,
        /// PurchaseDate is a formatted string, and ShippingAddress is multi-line text.
        /// </summary>
        [DataContract]
        public class AmazonOrderHeader
        {
            [DataMember]
            public string BuyerName;
            [DataMember]
            public string BuyerEmail;
            [DataMember]
            public string MarketplaceId;
            [DataMember]
            public string PaymentMethod;
            [DataMember]
            public double NumberOfItemsShipped;
            [DataMember]
            public double OrderTotal;
            [DataMember]
            public string ShippingAddress;
            [DataMember]
            public string OrderStatus;
            [DataMember]
            public string PurchaseDate;
            [DataMember]
            public string PurchaseOrderNumber;
            [DataMember]
            public string OrderType;
            [DataMember]
            public string RefVNo;
        }
        /// <summary>
        /// Flattened line item; the money fields take the Amount of each source value and stay 0
        /// when that value is absent.
        /// </summary>
        [DataContract]
        public class AmazonOrderDetail
        {
            [DataMember]
            public string ASIN;
            [DataMember]
            public string SellerSKU;
            [DataMember]
            public string Title;
            [DataMember]
            public double QuantityShipped;
            [DataMember]
            public double QuantityOrdered;
            [DataMember]
            public double ItemPrice;
            [DataMember]
            public double PromotionDiscount;
            [DataMember]
            public double ItemTax;
            [DataMember]
            public string OrderItemId;
            [DataMember]
            public string DestinationType;
        }
        /// <summary>
        /// Lists orders created between CreatedAfter and CreatedBefore in the configured
        /// marketplace, follows every NextToken page, drops canceled orders and fetches items with
        /// one request per remaining order. An exception from any of these calls, including a
        /// second failed item fetch, ends up in Message with Success false.
        /// </summary>
        public static AmazonOrderResp GetOrderList(IntegrationSetup setup, DateTime CreatedAfter, DateTime CreatedBefore)
        {
            AmazonOrderResp o = new AmazonOrderResp();
            try
            {
                // A null setup keeps the seller and token from the previous call.
                if (setup != null)
                {
                    m_SellerID = setup.seller_id;
                    m_AuthTokenForABSellerToABDeveloper = setup.auth_token;
                }
                MarketplaceWebServiceOrdersConfig config = new MarketplaceWebServiceOrdersConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");
                ListOrdersRequest lists = new ListOrdersRequest(m_SellerID, new List<string> { m_MarketPlaceID });
                lists.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                lists.CreatedAfter = CreatedAfter;
                lists.CreatedBefore = CreatedBefore;
                MarketplaceWebServiceOrdersClient client = new MarketplaceWebServiceOrdersClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                ListOrdersResponse rs = client.ListOrders(lists);
                // An empty first page is reported as a failure, not as an empty success.
                if (rs == null || rs.ListOrdersResult == null || rs.ListOrdersResult.Orders == null || rs.ListOrdersResult.Orders.Count == 0)
                {
                    o.Success = false;
                    o.Message = "Order not found";
                    return o;
                }
                // The new list is replaced at once, so later pages are appended to the Orders list
                // of the first response itself.
                List<MarketplaceWebServiceOrders.Model.Order> Orders = new List<MarketplaceWebServiceOrders.Model.Order>();
                Orders = rs.ListOrdersResult.Orders;
                string NextToken = "";
                if (!string.IsNullOrWhiteSpace(rs.ListOrdersResult.NextToken))
                {
                    NextToken = rs.ListOrdersResult.NextToken;

                    // Each pass fetches one page; the loop ends when a page has no token or comes
                    // back empty.
                    while (NextToken != "")
                    {
                        ListOrdersByNextTokenRequest req_next = new ListOrdersByNextTokenRequest(m_SellerID, NextToken);
                        req_next.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                        ListOrdersByNextTokenResponse next_resp = client.ListOrdersByNextToken(req_next);
                        if (next_resp == null || next_resp.ListOrdersByNextTokenResult == null || next_resp.ListOrdersByNextTokenResult.Orders == null || next_resp.ListOrdersByNextTokenResult.Orders.Count == 0)
                        {
                            break;
                        }
                        else
                        {
                            Orders.AddRange(next_resp.ListOrdersByNextTokenResult.Orders);
                            if (!string.IsNullOrWhiteSpace(next_resp.ListOrdersByNextTokenResult.NextToken))
                            {
                                NextToken = next_resp.ListOrdersByNextTokenResult.NextToken;
                            }
                            else
                            {
                                NextToken = "";
                            }
                        }
                    }
                }
                o.lstOrders = new List<AmazonOrder>();
                foreach (MarketplaceWebServiceOrders.Model.Order o3 in Orders)
                {
                    // Canceled orders are dropped here, after paging, so they still count in the
                    // message: 10 orders fetched with 2 canceled give 8 entries and "10 Order
                    // found".
                    if (o3.OrderStatus == "Canceled")
                    {
                        continue;
                    }
                    AmazonOrder ord = new AmazonOrder();
                    ord.ord = GetOrderHeader(o3);
                    // The inner call fetches the raw items with one retry; the outer overload maps
                    // them to AmazonOrderDetail.
                    ord.lstOrderItem = GetOrderDetail(GetOrderDetail(o3.AmazonOrderId, true));
                    o.lstOrders.Add(ord);
                }
                o.Success = true;
                o.Message = Orders.Count + " Order found";
            }
            catch (Exception ex)
            {
                o.Success = false;
                o.Message = ex.Message;
            }
            return o;
        }
        /// <summary>
        /// Copies the order's fields into a header through IntegrationConvert; any exception is
        /// swallowed and the partly filled header is still returned.
        /// </summary>
        private static AmazonOrderHeader GetOrderHeader(MarketplaceWebServiceOrders.Model.Order o)
        {
            AmazonOrderHeader OrderHeader = new AmazonOrderHeader();
            try
            {
                OrderHeader.BuyerName = IntegrationConvert.ToString(o.BuyerName);
                OrderHeader.BuyerEmail = IntegrationConvert.ToString(o.BuyerEmail);
                OrderHeader.MarketplaceId = IntegrationConvert.ToString(o.MarketplaceId);
                OrderHeader.PaymentMethod = IntegrationConvert.ToString(o.PaymentMethod);
                OrderHeader.NumberOfItemsShipped = IntegrationConvert.ToDouble(o.NumberOfItemsShipped);
                OrderHeader.RefVNo = IntegrationConvert.ToString(o.AmazonOrderId);
                // A missing total gives 0 rather than an exception.
                if (o.OrderTotal != null)
                {
                    OrderHeader.OrderTotal = IntegrationConvert.ToDouble(o.OrderTotal.Amount);
                }
                else
                {
                    OrderHeader.OrderTotal = 0;
                }
                // Builds "A1 A2 A3", then "City State Code", then the county, then "Ph: number",
                // each on its own line; with no address the field stays null.
                if (o.ShippingAddress != null)
                {
                    OrderHeader.ShippingAddress = IntegrationConvert.ToString(o.ShippingAddress.AddressLine1) + " " + IntegrationConvert.ToString(o.ShippingAddress.AddressLine2) + " " + IntegrationConvert.ToString(o.ShippingAddress.AddressLine3)
                        + Environment.NewLine + IntegrationConvert.ToString(o.ShippingAddress.City) + " " + IntegrationConvert.ToString(o.ShippingAddress.StateOrRegion) + " " + IntegrationConvert.ToString(o.ShippingAddress.PostalCode)
                        + Environment.NewLine + IntegrationConvert.ToString(o.ShippingAddress.County) + Environment.NewLine + "Ph: " + IntegrationConvert.ToString(o.ShippingAddress.Phone);
                }
                OrderHeader.OrderStatus = IntegrationConvert.ToString(o.OrderStatus);
                OrderHeader.PurchaseDate = IntegrationConvert.ToDateTimeString(o.PurchaseDate);
                OrderHeader.PurchaseOrderNumber = IntegrationConvert.ToString(o.AmazonOrderId);
                OrderHeader.OrderType = IntegrationConvert.ToString(o.OrderType);
            }
            catch (Exception)
            {
            }
            return OrderHeader;
        }
        /// <summary>
        /// Maps the raw items one to one in the same order; an empty list gives an empty list.
        /// </summary>
        private static List<AmazonOrderDetail> GetOrderDetail(List<OrderItem> lst_odet)
        {
            List<AmazonOrderDetail> o_det = new List<AmazonOrderDetail>();
            foreach (OrderItem oi in lst_odet)
            {
                AmazonOrderDetail odet = new AmazonOrderDetail();
                odet.ASIN = oi.ASIN;
                odet.SellerSKU = oi.SellerSKU;
                odet.Title = oi.Title;
                odet.QuantityShipped = IntegrationConvert.ToDouble(oi.QuantityShipped);
                odet.QuantityOrdered = IntegrationConvert.ToDouble(oi.QuantityOrdered);
                // Each money field is read only when its object is present, so a missing price,
                // discount or tax stays 0.
                if (oi.ItemPrice != null)
                {
                    odet.ItemPrice = IntegrationConvert.ToDouble(oi.ItemPrice.Amount);
                }
                if (oi.PromotionDiscount != null)
                {
                    odet.PromotionDiscount = IntegrationConvert.ToDouble(oi.PromotionDiscount.Amount);
                }
                if (oi.ItemTax != null)
                {
                    odet.ItemTax = IntegrationConvert.ToDouble(oi.ItemTax.Amount);
                }
                odet.OrderItemId = oi.OrderItemId;
                odet.DestinationType = oi.DestinationType;
                o_det.Add(odet);
            }
            return o_det;
        }
        /// <summary>
        /// Fetches the line items for one order. On any exception it waits five seconds and tries
        /// once more when Retry is true. A second failure is thrown on, so the order list is
        /// reported as failed rather than kept with no items.
        /// </summary>
        private static List<OrderItem> GetOrderDetail(string order_id, bool Retry)
        {
            try
            {
                MarketplaceWebServiceOrdersConfig config = new MarketplaceWebServiceOrdersConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");

                ListOrderItemsRequest listItem = new ListOrderItemsRequest(m_SellerID, order_id);
                listItem.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;

                MarketplaceWebServiceOrdersClient client = new MarketplaceWebServiceOrdersClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);

                ListOrderItemsResponse RespItem = client.ListOrderItems(listItem);
                // A missing or empty item list becomes an empty list for the order, without
                // throwing and so without triggering the retry.
                if (RespItem == null || RespItem.ListOrderItemsResult == null || RespItem.ListOrderItemsResult.OrderItems == null || RespItem.ListOrderItemsResult.OrderItems.Count == 0)
                {
                    return new List<OrderItem>();
                }
                else
                {
                    return RespItem.ListOrderItemsResult.OrderItems;
                }
            }
            catch (Exception)
            {
                // The recursive call passes false, which is what stops a third attempt.
                if (Retry)
                {
                    System.Threading.Thread.Sleep(5000);
                    return GetOrderDetail(order_id, false);
                }
                throw;
            }
        }
        /// <summary>
        /// Maps column keys to display headers for the sales reports: 83 columns for every mode,
        /// plus seven bill-to, GST id and buyer columns for B2B only. Every key must stay unique
        /// because Dictionary.Add throws on a duplicate.
        /// </summary>
        public static Dictionary<string, string> GetReportColumn(AmazonReportRequestMode mode)
        {
            Dictionary<string, string> lstRows = new Dictionary<string, string>();
            lstRows.Add("Seller_Gstin", "Seller Gstin");
            lstRows.Add("Invoice_Number", "Invoice Number");
            lstRows.Add("Invoice_Date", "Invoice Date");
            lstRows.Add("Transaction_Type", "Transaction Type");
            lstRows.Add("Order_Id", "Order Id");
            lstRows.Add("Shipment_Id", "Shipment Id");
            lstRows.Add("Shipment_Date", "Shipment Date");
            lstRows.Add("Order_Date", "Order Date");
            lstRows.Add("Shipment_Item_Id", "Shipment Item Id");
            lstRows.Add("Quantity", "Quantity");
            lstRows.Add("Item_Description", "Item Description");
            lstRows.Add("Asin", "Asin");
            lstRows.Add("hsn", "Hsn/sac");
            lstRows.Add("sku", "sku");
            lstRows.Add("Item_Serial_No", "Item Serial No.");
            lstRows.Add("Product_Tax_Code", "Product Tax Code");
            lstRows.Add("Bill_From_City", "Bill From City");
            lstRows.Add("Bill_From_State", "Bill From State");
            lstRows.Add("Bill_From_Country", "Bill From Country");
            lstRows.Add("Bill_From_Postal_Code", "Bill From Postal Code");
            lstRows.Add("Ship_From_City", "Ship From City");
            lstRows.Add("Ship_From_State", "Ship From State");
            lstRows.Add("Ship_From_Country", "Ship From Country");
            lstRows.Add("Ship_From_Postal_Code", "Ship From Postal Code");
            lstRows.Add("Ship_To_City", "Ship To City");
            lstRows.Add("Ship_To_State", "Ship To State");
            lstRows.Add("Ship_To_Country", "Ship To Country");
            lstRows.Add("Ship_To_Postal_Code", "Ship To Postal Code");
            lstRows.Add("Invoice_Amount", "Invoice Amount");
            lstRows.Add("Tax_Exclusive_Gross", "Tax Exclusive Gross");
            lstRows.Add("Total_Tax_Amount", "Total Tax Amount");
            lstRows.Add("Cgst_Rate", "Cgst Rate");
            lstRows.Add("Sgst_Rate", "Sgst Rate");
            lstRows.Add("Utgst_Rate", "Utgst Rate");
            lstRows.Add("Igst_Rate", "Igst Rate");
            lstRows.Add("Compensatory_Cess_Rate", "Compensatory Cess Rate");
            lstRows.Add("Principal_Amount", "Principal Amount");
            lstRows.Add("Principal_Amount_Basis", "Principal Amount Basis");
            lstRows.Add("Cgst_Tax", "Cgst Tax");
            lstRows.Add("Sgst_Tax", "Sgst Tax");
            lstRows.Add("Igst_Tax", "Igst Tax");
            lstRows.Add("Utgst_Tax", "Utgst Tax");
            lstRows.Add("Compensatory_Cess_Tax", "Compensatory Cess Tax");
            lstRows.Add("Shipping_Amount", "Shipping Amount");
            lstRows.Add("Shipping_Amount_Basis", "Shipping Amount Basis");
            lstRows.Add("Shipping_Cgst_Tax", "Shipping Cgst Tax");
            lstRows.Add("Shipping_Sgst_Tax", "Shipping Sgst Tax");
            lstRows.Add("Shipping_Utgst_Tax", "Shipping Utgst Tax");
            lstRows.Add("Shipping_Igst_Tax", "Shipping Igst Tax");
            lstRows.Add("Shipping_Cess_Tax_Amount", "Shipping Cess Tax Amount");
            lstRows.Add("Gift_Wrap_Amount", "Gift Wrap Amount");
            lstRows.Add("Gift_Wrap_Amount_Basis", "Gift Wrap Amount Basis");
            lstRows.Add("Gift_Wrap_Cgst_Tax", "Gift Wrap Cgst Tax");
            lstRows.Add("Gift_Wrap_Sgst_Tax", "Gift Wrap Sgst Tax");
            lstRows.Add("Gift_Wrap_Utgst_Tax", "Gift Wrap Utgst Tax");
            lstRows.Add("Gift_Wrap_Igst_Tax", "Gift Wrap Igst Tax");
            lstRows.Add("Gift_Wrap_Compensatory_Cess_Tax", "Gift Wrap Compensatory Cess Tax");
            lstRows.Add("Item_Promo_Discount", "Item Promo Discount");
            lstRows.Add("Item_Promo_Discount_Basis", "Item Promo Discount Basis");
            lstRows.Add("Item_Promo_Tax", "Item Promo Discount Tax");
            lstRows.Add("Shipping_Promo_Discount", "Shipping Promo Discount");
            lstRows.Add("Shipping_Promo_Discount_Basis", "Shipping Promo Discount Basis");
            lstRows.Add("Shipping_Promo_Tax", "Shipping Promo Discount Tax");
            lstRows.Add("Gift_Wrap_Promo_Discount", "Gift Wrap Promo Discount");
            lstRows.Add("Gift_Wrap_Promo_Discount_Basis", "Gift Wrap Promo Discount Basis");
            lstRows.Add("Gift_Wrap_Promo_Tax", "Gift Wrap Promo Discount Tax");
            lstRows.Add("Tcs_Cgst_Rate", "Tcs Cgst Rate");
            lstRows.Add("Tcs_Cgst_Amount", "Tcs Cgst Amount");
            lstRows.Add("Tcs_Sgst_Rate", "Tcs Sgst Rate");
            lstRows.Add("Tcs_Sgst_Amount", "Tcs Sgst Amount");
            lstRows.Add("Tcs_Utgst_Rate", "Tcs Utgst Rate");
            lstRows.Add("Tcs_Utgst_Amount", "Tcs Utgst Amount");
            lstRows.Add("Tcs_Igst_Rate", "Tcs Igst Rate");
            lstRows.Add("Tcs_Igst_Amount", "Tcs Igst Amount");
            lstRows.Add("Warehouse_Id", "Warehouse Id");
            lstRows.Add("Fulfillment_Channel", "Fulfillment Channel");
            lstRows.Add("Payment_Method_Code", "Payment Method Code");
            lstRows.Add("Credit_Note_No", "Credit Note No");
            lstRows.Add("Credit_Note_Date", "Credit Note Date");
            lstRows.Add("Irn_Number", "Irn Number");
            lstRows.Add("Irn_Filing_Status", "Irn Filing Status");
            lstRows.Add("Irn_Date", "Irn Date");
            lstRows.Add("Irn_Error_Code", "Irn Error Code");
            if (mode == AmazonReportRequestMode.B2B_SalesReport)
            {
                lstRows.Add("Bill_To_City", "Bill To City");
                lstRows.Add("Bill_To_State", "Bill To State");
                lstRows.Add("Bill_To_Country", "Bill To Country");
                lstRows.Add("Bill_To_Postalcode", "Bill To Postalcode");
                lstRows.Add("Customer_Bill_To_Gstid", "Customer Bill To Gstid");
                lstRows.Add("Customer_Ship_To_Gstid", "Customer Ship To Gstid");
                lstRows.Add("Buyer_Name", "Buyer Name");
            }
            return lstRows;
        }
        /// <summary>
        /// Returns the raw XML of the report requests made since a fixed start time, with no type
        /// filter and only the first page; any exception gives an empty string.
        /// </summary>
        public static string GetReportList(IntegrationSetup setup)
        {
            try
            {
                if (setup != null)
                {
                    m_SellerID = setup.seller_id;
                    m_AuthTokenForABSellerToABDeveloper = setup.auth_token;
                }
                MarketplaceWebServiceConfig config = new MarketplaceWebServiceConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");

                GetReportRequestListRequest request = new GetReportRequestListRequest();

                request.Merchant = m_SellerID;
                request.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                request.RequestedFromDate = new DateTime(2020, 01, 24);
                MarketplaceWebServiceClient client = new MarketplaceWebServiceClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                var response = client.GetReportRequestList(request);
                return response.ToXML();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the raw XML of one ListInventorySupply call for the configured marketplace from
        /// a fixed start time, first page only; any exception gives an empty string.
        /// </summary>
        public static string GetFullInventory(IntegrationSetup setup)
        {
            try
            {
                if (setup != null)
                {
                    m_SellerID = setup.seller_id;
                    m_AuthTokenForABSellerToABDeveloper = setup.auth_token;
                }
                FBAInventoryServiceMWSConfig config = new FBAInventoryServiceMWSConfig();
                config.ServiceURL = m_ServiceURL;

                // This client takes the application name and version directly instead of a user
                // agent set on the config.
                FBAInventoryServiceMWSClient client = new FBAInventoryServiceMWSClient(
                m_DeveleoperAccessKey, m_DeveleoperSecretKey, m_ApplicationName, "1.0", config);

                var request = new ListInventorySupplyRequest();

                request.SellerId = m_SellerID;
                request.MarketplaceId = m_MarketPlaceID;
                request.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                request.QueryStartDateTime = new DateTime(2020, 01, 24);
                ListInventorySupplyResponse r = client.ListInventorySupply(request);
                return r.ToXML();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Asks the service to start building the report for mode over the date range and, when the
        /// request is accepted with status _SUBMITTED_, returns the echoed request as JSON whose
        /// request id is what GetRequestStatus takes. Unlike the other entry points, a null setup
        /// is an error here.
        /// </summary>
        public static IntegrationRetObject ReportRequest(IntegrationSetup setup, AmazonReportRequestMode mode, string from_date, string to_date)
        {
            try
            {
                if (setup != null)
                {
                    m_SellerID = setup.seller_id;
                    m_AuthTokenForABSellerToABDeveloper = setup.auth_token;
                }
                else
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Amazon Integration not configured, please configure in company setup-Integration option");
                }
                MarketplaceWebServiceConfig config = new MarketplaceWebServiceConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");

                RequestReportRequest request = new RequestReportRequest();

                request.Merchant = m_SellerID;
                request.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                // Dates come from IntegrationConvert.ToDateTimeFromString, not from the local
                // ToDateTimeFromString of the same name.
                request.StartDate = IntegrationConvert.ToDateTimeFromString(from_date);
                request.EndDate = IntegrationConvert.ToDateTimeFromString(to_date);
                // A mode GetReportType does not map gives an empty report type, which is still
                // sent.
                request.ReportType = GetReportType(mode);
                MarketplaceWebServiceClient client = new MarketplaceWebServiceClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                RequestReportResponse resp = client.RequestReport(request);
                // A null response returns an error; a response with a null result or info throws
                // instead and is caught below.
                if (resp == null)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Request Response is null");
                }
                // Any status other than _SUBMITTED_ comes back as an error carrying that status
                // text.
                if (resp.RequestReportResult.ReportRequestInfo.ReportProcessingStatus != "_SUBMITTED_")
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Request Response status is " + resp.RequestReportResult.ReportRequestInfo.ReportProcessingStatus);
                }
                AmazonReportRequestInfo req = new AmazonReportRequestInfo();
                req.ReportRequestId = resp.RequestReportResult.ReportRequestInfo.ReportRequestId;
                req.ReportType = resp.RequestReportResult.ReportRequestInfo.ReportType;
                req.StartDate = resp.RequestReportResult.ReportRequestInfo.StartDate;
                req.EndDate = resp.RequestReportResult.ReportRequestInfo.EndDate;
                return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ClassToJson(req));
            }
            catch (Exception ex)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Erro in Request " + ex.Message);
            }
        }
        /// <summary>
        /// Maps each mode to the service's report type name; any other value gives an empty string.
        /// </summary>
        public static string GetReportType(AmazonReportRequestMode mode)
        {
            switch (mode)
            {
                case AmazonReportRequestMode.B2B_SalesReport:
                    return "GET_GST_MTR_B2B_CUSTOM";
                case AmazonReportRequestMode.B2C_SalesReport:
                    return "GET_GST_MTR_B2C_CUSTOM";
                case AmazonReportRequestMode.Payment_SettlementReport:
                    return "GET_V2_SETTLEMENT_REPORT_DATA_FLAT_FILE_V2";
            }
            return "";
        }
        /// <summary>
        /// Lists settlement report requests made between the start of from_date and the end of
        /// to_date, follows the NextToken pages, and for each request not already recorded
        /// downloads the report as a .csv file, parses it as tab-separated text and folds it with
        /// GetSettlementInfo. A report that fails to download, parses to no rows or has no header
        /// row is skipped without an error, so the JSON list can be shorter than the request list
        /// or empty.
        /// </summary>
        public static IntegrationRetObject GenerateSettlementReport(IntegrationSetup setup, string from_date, string to_date, DataSet dsReport)
        {
            try
            {
                MarketplaceWebServiceConfig config = new MarketplaceWebServiceConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");
                // The seller is set after the config is built; the config holds no seller, so this
                // order has no effect.
                if (setup != null)
                {
                    m_SellerID = setup.seller_id;
                    m_AuthTokenForABSellerToABDeveloper = setup.auth_token;
                }
                GetReportRequestListRequest request = new GetReportRequestListRequest();
                request.Merchant = m_SellerID;
                request.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                // The from date is widened to the start of its day and the to date to the end of
                // its day, so both whole days are covered.
                request.RequestedFromDate = IntegrationConvert.ToDateTime_DayStart(IntegrationConvert.ToDateTimeFromString(from_date));
                request.RequestedToDate = IntegrationConvert.ToDateTime_DayEnd(IntegrationConvert.ToDateTimeFromString(to_date));
                request.ReportTypeList = new TypeList();
                request.ReportTypeList.Type = new List<string>();
                // Only settlement report requests are listed.
                request.ReportTypeList.Type.Add(GetReportType(AmazonReportRequestMode.Payment_SettlementReport));
                MarketplaceWebServiceClient client = new MarketplaceWebServiceClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                var response = client.GetReportRequestList(request);
                if (response == null)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Get Settlement response is null");
                }
                // No requests in the range is reported as an error rather than as an empty list.
                if (response.GetReportRequestListResult.ReportRequestInfo.Count <= 0)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Get Settlement response is blank");
                }
                List<ReportRequestInfo> ReportRequestInfo = response.GetReportRequestListResult.ReportRequestInfo;
                string NextToken = response.GetReportRequestListResult.NextToken;
                // Each page's requests are appended to the first response's list; a null page
                // stops paging and keeps what was gathered.
                while (!string.IsNullOrWhiteSpace(NextToken))
                {
                    GetReportRequestListByNextTokenRequest nextTokenRequest = new GetReportRequestListByNextTokenRequest();
                    nextTokenRequest.NextToken = NextToken;
                    nextTokenRequest.Merchant = m_SellerID;
                    nextTokenRequest.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                    GetReportRequestListByNextTokenResponse nextTokenResponse = client.GetReportRequestListByNextToken(nextTokenRequest);
                    if (nextTokenResponse != null && nextTokenResponse.GetReportRequestListByNextTokenResult != null && nextTokenResponse.GetReportRequestListByNextTokenResult.ReportRequestInfo != null)
                    {
                        ReportRequestInfo.AddRange(nextTokenResponse.GetReportRequestListByNextTokenResult.ReportRequestInfo);
                        NextToken = nextTokenResponse.GetReportRequestListByNextTokenResult.NextToken;
                    }
                    else
                    {
                        break;
                    }
                }
                List<amazon_generate_settlement_response> lstOutput = new List<amazon_generate_settlement_response>();
                foreach (ReportRequestInfo rq in ReportRequestInfo)
                {
                    // dsReport lists reports already processed: its first table must have a
                    // report_id column, and a match skips the request. A single quote in the id is
                    // doubled so the Select filter stays a valid string literal.
                    if (dsReport != null && dsReport.Tables[0].Rows.Count > 0)
                    {
                        DataRow[] dr = dsReport.Tables[0].Select("report_id = '" + IntegrationConvert.ToString(rq.GeneratedReportId).Replace("'", "''") + "'");
                        if (dr != null && dr.Length > 0)
                        {
                            continue;
                        }
                    }
                    // The settlement file is saved under a .csv name but read below with a tab
                    // separator.
                    IntegrationRetObject re = GetReport(rq.GeneratedReportId, "csv");
                    if (re.ReturnCode != IntegrationReturnCode.Ok)
                    {
                        continue;
                    }
                    string CSVfilePath = re.JsonDataTable;
                    DataTable dt = GetDataTableFromCSV(CSVfilePath, '\t');
                    if (dt == null || dt.Rows.Count == 0)
                    {
                        continue;
                    }
                    // The request's own date range, not the settlement dates inside the file,
                    // becomes start_date and end_date.
                    amazon_generate_settlement_response output = GetSettlementInfo(dt, IntegrationConvert.ToDateTimeString(rq.StartDate),
                        IntegrationConvert.ToDateTimeString(rq.EndDate), rq.GeneratedReportId);
                    if (output != null)
                    {
                        lstOutput.Add(output);
                    }
                }
                return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ClassToJson(lstOutput));
            }
            catch (Exception ex)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error in Get Settlement " + ex.Message);
            }
        }
        /// <summary>
        /// Folds one settlement table into per-order totals. The first row with empty amount-type
        /// and order-id and a zero amount is taken as the header, and without one the result is
        /// null. Every other row is grouped by order-id on its first appearance, each group's
        /// amounts are summed by amount-type, and groups whose four sums are all zero are dropped.
        /// The table must have the hyphenated columns read below, or the indexers throw.
        /// </summary>
        public static amazon_generate_settlement_response GetSettlementInfo(DataTable dt, string from_date, string to_date, string generated_report_id)
        {
            amazon_generate_settlement_response stment = new amazon_generate_settlement_response();
            stment.report_type = GetReportType(AmazonReportRequestMode.Payment_SettlementReport);
            stment.start_date = from_date;
            stment.end_date = to_date;
            stment.generated_report_id = generated_report_id;
            stment.detail = new List<amazon_generate_settlement_response_detail>();

            DataRow drH = null;
            int rowIndex = -1;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                if (IntegrationConvert.ToString(dr["amount-type"]) == "" && IntegrationConvert.ToString(dr["order-id"]) == ""
                    && IntegrationConvert.ToDouble(dr["amount"]) == 0)
                {
                    drH = dr;
                    rowIndex = i;
                    break;
                }
            }
            if (drH == null)
            {
                return null;
            }
            // Order ids already grouped; a later row with the same id is skipped because its
            // amount was summed on the first visit.
            List<string> lstAdded = new List<string>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (i == rowIndex)
                {
                    continue;
                }
                DataRow dr = dt.Rows[i];
                string order_id = IntegrationConvert.ToString(dr["order-id"]);
                if (lstAdded.Contains(order_id))
                {
                    continue;
                }
                lstAdded.Add(order_id);
                // When order_id is empty, Select also returns the header row; its amount was 0, so
                // it adds nothing to the sums.
                DataRow[] drs = dt.Select("[order-id] = '" + order_id.Replace("'", "''") + "'");
                double amt = 0;
                double tcs = 0;
                double charges = 0;
                double promo = 0;
                string narration = "";
                // Rows ItemPrice 500, ItemTCS -5, ItemFees -50, Promotion -20 and a Shipping row
                // of 40 give amt 540, since an unlisted type falls into amt, then tcs -5, charges
                // -50, promo -20 and net_pay 465.
                foreach (DataRow dr1 in drs)
                {
                    if (IntegrationConvert.ToString(dr1["amount-type"]) == "ItemPrice")
                    {
                        amt += IntegrationConvert.ToDouble(dr1["amount"]);
                    }
                    else if (IntegrationConvert.ToString(dr1["amount-type"]) == "ItemTCS")
                    {
                        tcs += IntegrationConvert.ToDouble(dr1["amount"]);
                    }
                    else if (IntegrationConvert.ToString(dr1["amount-type"]) == "ItemFees")
                    {
                        charges += IntegrationConvert.ToDouble(dr1["amount"]);
                    }
                    else if (IntegrationConvert.ToString(dr1["amount-type"]) == "Promotion")
                    {
                        promo += IntegrationConvert.ToDouble(dr1["amount"]);
                    }
                    else
                    {
                        amt += IntegrationConvert.ToDouble(dr1["amount"]);
                    }
                    // Only the group with an empty order id builds a narration, appending "type
                    // description amount, " for each of its rows.
                    if (string.IsNullOrWhiteSpace(order_id))
                    {
                        narration += IntegrationConvert.ToString(dr1["amount-type"]) + " " + IntegrationConvert.ToString(dr1["amount-description"]) + " " + IntegrationConvert.ToDouble(dr1["amount"]) + ", ";
                    }
                }
                if (amt == 0 && tcs == 0 && charges == 0 && promo == 0)
                {
                    continue;
                }
                amazon_generate_settlement_response_detail oo = new amazon_generate_settlement_response_detail();
                // Settlement fields come from the header row, so every detail of one file carries
                // the same id, dates and total.
                oo.settlement_id = IntegrationConvert.ToString(drH["settlement-id"]);
                // An unreadable header date becomes DBMinimumDate before formatting instead of
                // failing the file.
                oo.settlement_start_date = IntegrationConvert.ToDateTimeString(ToDateTimeFromStringTenDigit(IntegrationConvert.ToString(drH["settlement-start-date"])));
                oo.settlement_end_date = IntegrationConvert.ToDateTimeString(ToDateTimeFromStringTenDigit(IntegrationConvert.ToString(drH["settlement-end-date"])));
                oo.settlement_deposite_date = IntegrationConvert.ToDateTimeString(ToDateTimeFromStringTenDigit(IntegrationConvert.ToString(drH["deposit-date"])));
                oo.total_amount = IntegrationConvert.ToDouble(drH["total-amount"]);

                // The group of rows with no order id is reported under the fixed id "OthAmount".
                oo.order_id = order_id == "" ? "OthAmount" : order_id;
                oo.amount = amt;
                oo.tcs = tcs;
                oo.charges = charges;
                oo.promo = promo;
                oo.net_pay = (amt + tcs + charges + promo);
                oo.narration = narration;
                stment.detail.Add(oo);
            }
            return stment;
        }
        /// <summary>
        /// Looks up one report request by id and returns Ok with its GeneratedReportId once the
        /// status is _DONE_. It takes no setup and uses the seller and token left in the static
        /// fields, so a method that sets them must run first for the same seller. A status other
        /// than _DONE_ returns Error with the status both in Message and in JsonDataTable, which
        /// lets a caller tell a pending request from a failed call.
        /// </summary>
        public static IntegrationRetObject GetRequestStatus(string request_id)
        {
            try
            {
                MarketplaceWebServiceConfig config = new MarketplaceWebServiceConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");
                GetReportRequestListRequest request = new GetReportRequestListRequest();
                request.Merchant = m_SellerID;
                request.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                request.ReportRequestIdList = new IdList();
                request.ReportRequestIdList.Id = new List<string>();
                request.ReportRequestIdList.Id.Add(request_id);
                MarketplaceWebServiceClient client = new MarketplaceWebServiceClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                var response = client.GetReportRequestList(request);

                if (response == null)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Get Request Status response is null");
                }
                if (response.GetReportRequestListResult.ReportRequestInfo.Count <= 0)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Get Request Status response is blank for request id " + request_id);
                }
                ReportRequestInfo rqInfo = response.GetReportRequestListResult.ReportRequestInfo[0];
                IntegrationRetObject obj = new IntegrationRetObject(IntegrationReturnCode.Error, "Error");
                if (rqInfo.ReportProcessingStatus != "_DONE_")
                {
                    obj.ReturnCode = IntegrationReturnCode.Error;
                    obj.Message = "Get Request Status: Status is " + rqInfo.ReportProcessingStatus;
                    obj.JsonDataTable = rqInfo.ReportProcessingStatus;
                    return obj;
                }
                // A _DONE_ status with no generated id is still an error.
                if (IntegrationConvert.ToString(rqInfo.GeneratedReportId) == "")
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Get Request Status: Report ID is blank");
                }
                return new IntegrationRetObject(IntegrationReturnCode.Ok, rqInfo.GeneratedReportId);
            }
            catch (Exception ex)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error in Get Request Status " + ex.Message);
            }
        }

        /// <summary>
        /// Downloads one generated report into the file report directory\report_id.ext by handing
        /// the client an open stream, then returns Ok with the path in JsonDataTable. Report R1
        /// with the default ext becomes R1.zip, and GenerateSettlementReport passes "csv" instead.
        /// Like GetRequestStatus, it reads the static seller and token. The stream is closed on
        /// both the success path and the error path.
        /// </summary>
        public static IntegrationRetObject GetReport(string report_id, string ext = "zip")
        {
            GetReportRequest request = null;
            try
            {
                MarketplaceWebServiceConfig config = new MarketplaceWebServiceConfig();
                config.ServiceURL = m_ServiceURL;
                config.SetUserAgentHeader(m_ApplicationName, "1", "C#");
                request = new GetReportRequest();
                request.Merchant = m_SellerID;
                request.MWSAuthToken = m_AuthTokenForABSellerToABDeveloper;
                request.ReportId = report_id;
                string zipFilePath = IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.AmazonReport, false) + "\\" + report_id + "." + ext;
                // OpenOrCreate reuses an existing file of the same name instead of failing.
                request.Report = File.Open(zipFilePath,
                                   FileMode.OpenOrCreate,
                                   FileAccess.ReadWrite);
                MarketplaceWebServiceClient client = new MarketplaceWebServiceClient(m_DeveleoperAccessKey, m_DeveleoperSecretKey, config);
                GetReportResponse resp = client.GetReport(request);

                System.Threading.Thread.Sleep(3000);
                request.Report.Close();
                if (File.Exists(zipFilePath))
                {
                    IntegrationRetObject o = new IntegrationRetObject(IntegrationReturnCode.Ok, zipFilePath);
                    o.JsonDataTable = zipFilePath;
                    return o;
                }
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error in file generating");
            }
            catch (Exception ex)
            {
                if (request != null && request.Report != null)
                    request.Report.Close();
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Error in generating report: " + ex.Message);
            }
        }
        /// <summary>
        /// Parses the first 8 characters as dd/MM/yy, for example "24/01/20". An empty input or a
        /// parse failure gives DBMinimumDate.
        /// </summary>
        public static DateTime ToDateTimeFromString(string strDate)
        {
            DateTime ds = IntegrationConvert.DBMinimumDate;
            if (String.IsNullOrWhiteSpace(strDate))
            {
                return ds;
            }
            bool success = false;
            // A fixed culture keeps the parse independent of the machine's regional settings.
            var culture = new System.Globalization.CultureInfo("en-US");
            success = DateTime.TryParseExact(IntegrationConvert.LeftString(strDate, 8), "dd/MM/yy", culture, System.Globalization.DateTimeStyles.None, out ds);
            if (success)
            {
                return ds;
            }
            return IntegrationConvert.DBMinimumDate;
        }
        /// <summary>
        /// Parses the first 10 characters as dd.MM.yyyy, as found in settlement date fields, for
        /// example "24.01.2020". An empty input or a parse failure gives DBMinimumDate.
        /// </summary>
        public static DateTime ToDateTimeFromStringTenDigit(string strDate)
        {
            DateTime ds = IntegrationConvert.DBMinimumDate;
            if (String.IsNullOrWhiteSpace(strDate))
            {
                return ds;
            }
            bool success = false;
            var culture = new System.Globalization.CultureInfo("en-US");
            success = DateTime.TryParseExact(IntegrationConvert.LeftString(strDate, 10), "dd.MM.yyyy", culture, System.Globalization.DateTimeStyles.None, out ds);
            if (success)
            {
                return ds;
            }
            return IntegrationConvert.DBMinimumDate;
        }
        /// <summary>
        /// Appends response as one row in a description column, creating that column only when the
        /// table has no columns. A table that already has other columns but no description column
        /// makes the field assignment throw.
        /// </summary>
        public static void AddErrorResponse(DataTable dtResult, string response)
        {
            if (dtResult.Columns.Count == 0)
            {
                dtResult.Columns.Add("description");
            }
            DataRow drError = dtResult.NewRow();
            drError["description"] = response;
            dtResult.Rows.Add(drError);
        }
        /// <summary>
        /// Chooses the report type name in GetReportType, the extra B2B columns in GetReportColumn
        /// and the CSV name prefix in GetExcelData, where Payment_SettlementReport adds no prefix.
        /// </summary>
        [SmartAssembly.Attributes.Integration.DoNotObfuscateType]
        [SmartAssembly.Attributes.Integration.DoNotObfuscate]
        public enum AmazonReportRequestMode
        {
            B2B_SalesReport = 0,
            B2C_SalesReport = 1,
            Payment_SettlementReport = 2
        }
        /// <summary>
        /// Extracts the report zip next to itself, then loads the CSV whose name is built from the
        /// report type, the seller and the date range. For example, B2B, seller S1, from 2020-01-01
        /// to 2020-01-31 gives "GST_MTR_B2B_CUSTOM-S1-2020_01_01-2020_01_31.csv". A file of the same
        /// name left by an earlier report is replaced. Extraction errors are ignored; a missing CSV
        /// then sets Error.
        /// </summary>
        public static DataTable GetExcelData(string ReportZipFilePath, AmazonReportRequestMode mode, string SellerID, DateTime FromDate, DateTime ToDate, out string Error)
        {
            Error = "";
            try
            {

                using (var zip = System.IO.Compression.ZipFile.OpenRead(ReportZipFilePath))
                    foreach (var entry in zip.Entries)
                        System.IO.Compression.ZipFileExtensions.ExtractToFile(entry, Path.Combine(Path.GetDirectoryName(ReportZipFilePath), entry.FullName), true);
            }
            catch (Exception)
            {

            }
            // The built name must match the CSV inside the zip; in settlement mode there is no
            // prefix, so the name starts with the seller id.
            string ExcelFile = System.IO.Path.GetDirectoryName(ReportZipFilePath) + "/";
            if (mode == AmazonReportRequestMode.B2B_SalesReport)
            {
                ExcelFile += "GST_MTR_B2B_CUSTOM-";
            }
            else if (mode == AmazonReportRequestMode.B2C_SalesReport)
            {
                ExcelFile += "GST_MTR_B2C_CUSTOM-";
            }
            ExcelFile += SellerID + "-";
            ExcelFile += FromDate.ToString("yyyy_MM_dd") + "-" + ToDate.ToString("yyyy_MM_dd");
            ExcelFile += ".csv";
            // A missing CSV sets Error, and the read below then returns null because the file read
            // throws inside GetDataTableFromCSV.
            if (!File.Exists(ExcelFile))
            {
                Error = "Unable to extract zip file " + ReportZipFilePath + " into " + ExcelFile;
            }
            DataTable dtdata = GetDataTableFromCSV(ExcelFile, ',');
            return dtdata;
        }
        /// <summary>
        /// Loads a delimited text file into a DataTable whose string columns are named from the
        /// first line, one row per later line. An empty file gives null, and so does any exception,
        /// such as a missing file or a header with a repeated name, which Columns.Add rejects.
        /// </summary>
        public static DataTable GetDataTableFromCSV(string CSVFilePath, char seperator)
        {
            try
            {
                DataTable dtReturn = new DataTable();

                var lines = System.IO.File.ReadAllLines(CSVFilePath);
                if (lines == null || lines.Length == 0)
                {
                    return null;
                }
                string[] Columns = lines[0].Split(new char[] { seperator });

                foreach (var column in Columns)
                    dtReturn.Columns.Add(column);

                // Read the rest 
                for (int i = 1; i < lines.Length; i++)
                {
                    DataRow dr = dtReturn.NewRow();
                    string[] values = lines[i].Split(new char[] { seperator });
                    var j = 0;
                    // Fields beyond the header count are ignored; a line with fewer fields throws
                    // on values[j], which makes the whole file return null.
                    foreach (var column in Columns)
                    {
                        dr[column] = values[j];
                        j++;
                    }
                    dtReturn.Rows.Add(dr);
                }
                return dtReturn;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Numbered stages of a report request, from a generated request through a fetched or
        /// cancelled report.
        /// </summary>
        public enum RequestStatus
        {
            Request_Generated = 0,
            Request_Done = 1,
            Report_Generated = 2,
            Report_Fetched = 3,
            Report_Cancelled = 4
        }
    }
}

// Stand-in for the Amazon MWS server (https://mws.amazonservices.in) that the MWS client libraries post to:
// Orders (ListOrders, ListOrdersByNextToken, ListOrderItems), Reports (RequestReport, GetReportRequestList,
// GetReportRequestListByNextToken, GetReport) and FBA Inventory (ListInventorySupply).
// Each form POST must carry a seeded developer's AWSAccessKeyId with its HMAC-SHA256 Signature (over the
// real host, as MwsConnection signs it) and the seeded MWSAuthToken of its SellerId or Merchant; answers are
// computed from the orders, report requests and supply the tests seed. Lists are answered m_PageSize at a
// time, the rest behind a NextToken. A report request stays _SUBMITTED_ until a test attaches its content.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Stubs
{
    public class MwsOrder
    {
        public string seller_id, marketplace_id, order_id, buyer_name, buyer_email, payment_method, status = "Shipped";
        public DateTime purchase_date;
        public MwsAddress shipping_address;
        public List<MwsOrderItem> items = new List<MwsOrderItem>();
    }

    public class MwsAddress
    {
        public string address_line1, address_line2, address_line3, city, state_or_region, postal_code, county, phone;
    }

    public class MwsOrderItem
    {
        public string sku, title, asin, destination_type;
        public int qty;
        public decimal price, tax;
        public decimal? promotion_discount;
    }

    public class MwsSupply
    {
        public string seller_id, marketplace_id, sku, asin;
        public int total, in_stock;
        public DateTime updated;
    }

    public static class MwsServer
    {
        class ReportRequest
        {
            public string seller_id, id, type, status = "_SUBMITTED_", generated_id;
            public DateTime requested, start, end;
            public byte[] content;
        }

        class Token
        {
            public string seller_id, action, wrapper;
            public List<XElement> rest;
        }

        /// <summary>
        /// Lists here come two items to a page by default, where real MWS ListOrders gives up to
        /// 100 orders a page. This stub also reads no MaxResultsPerPage.
        /// </summary>
        public static int m_PageSize = 2;
        // ListOrderItems calls answered before the seller is throttled; below 0 there is no limit.
        public static int m_ItemsQuota = -1;
        static readonly Dictionary<string, string> m_Developers = new Dictionary<string, string>();
        static readonly Dictionary<string, string> m_Sellers = new Dictionary<string, string>();
        static readonly List<MwsOrder> m_Orders = new List<MwsOrder>();
        static readonly List<MwsSupply> m_Supply = new List<MwsSupply>();
        static readonly List<ReportRequest> m_Requests = new List<ReportRequest>();
        static readonly Dictionary<string, Token> m_Tokens = new Dictionary<string, Token>();
        // Ids run on from the start time so report files saved by an earlier run are not reused.
        static long m_NextId = DateTime.UtcNow.Ticks / 10000;

        public static void Reset()
        {
            lock (m_Requests)
            {
                m_Developers.Clear(); m_Sellers.Clear(); m_Orders.Clear(); m_Supply.Clear(); m_Requests.Clear(); m_Tokens.Clear();
                m_PageSize = 2;
                m_ItemsQuota = -1;
            }
        }

        public static void SeedDeveloper(string access_key, string secret_key) { lock (m_Requests) m_Developers[access_key] = secret_key; }

        public static void SeedSeller(string seller_id, string auth_token) { lock (m_Requests) m_Sellers[seller_id] = auth_token; }

        public static void SeedOrder(MwsOrder order) { lock (m_Requests) m_Orders.Add(order); }

        public static void SeedSupply(MwsSupply supply) { lock (m_Requests) m_Supply.Add(supply); }

        /// <summary>A report request made earlier (e.g. a scheduled settlement); gives its id.</summary>
        public static string SeedRequest(string seller_id, string type, DateTime requested, DateTime start, DateTime end)
        {
            lock (m_Requests)
            {
                var r = new ReportRequest { seller_id = seller_id, id = NextId(), type = type, requested = requested.ToUniversalTime(), start = start.ToUniversalTime(), end = end.ToUniversalTime() };
                m_Requests.Add(r);
                return r.id;
            }
        }

        /// <summary>The report is ready: the request turns _DONE_; gives the generated report id.</summary>
        public static string AttachReport(string request_id, byte[] content)
        {
            lock (m_Requests)
            {
                ReportRequest r = m_Requests.Single(x => x.id == request_id);
                r.status = "_DONE_";
                r.generated_id = NextId();
                r.content = content;
                return r.generated_id;
            }
        }

        static string NextId()
        {
            return (++m_NextId).ToString(CultureInfo.InvariantCulture);
        }

        public static StandInReply Handle(StandInRequest req)
        {
            lock (m_Requests)
            {
                NameValueCollection f = req.Form;
                string secret, token;
                if (f["AWSAccessKeyId"] == null || !m_Developers.TryGetValue(f["AWSAccessKeyId"], out secret))
                    return Error(403, "InvalidAccessKeyId", "The AWS Access Key Id you provided does not exist in our records.");
                // Only the HMAC is checked here. Real MWS also rejects a request whose Timestamp
                // is more than fifteen minutes from its clock. This stub accepts any Timestamp, or
                // none.
                if (f["Signature"] != Sign(req, f, secret))
                    return Error(403, "SignatureDoesNotMatch", "The request signature we calculated does not match the signature you provided.");
                string seller = f["SellerId"] ?? f["Merchant"];
                if (seller == null || !m_Sellers.TryGetValue(seller, out token))
                    return Error(400, "InvalidParameterValue", "Invalid seller id: " + seller);
                if (f["MWSAuthToken"] != token)
                    return Error(401, "AccessDenied", "Access denied: the MWSAuthToken is not valid for seller " + seller);

                string action = f["Action"];
                switch (action)
                {
                    case "ListOrders": return ListOrders(seller, f);
                    case "ListOrdersByNextToken":
                    case "GetReportRequestListByNextToken": return ByNextToken(action, seller, f["NextToken"]);
                    case "ListOrderItems": return ListOrderItems(seller, f["AmazonOrderId"]);
                    case "RequestReport": return RequestReport(seller, f);
                    case "GetReportRequestList": return GetReportRequestList(seller, f);
                    case "GetReport": return GetReport(seller, f["ReportId"]);
                    case "ListInventorySupply": return ListInventorySupply(seller, f);
                }
                return Error(400, "InvalidAction", "Unknown action " + action);
            }
        }

        static string Sign(StandInRequest req, NameValueCollection f, string secret)
        {
            string query = string.Join("&", f.AllKeys.Where(k => k != "Signature").OrderBy(k => k, StringComparer.Ordinal)
                .Select(k => Uri.EscapeDataString(k) + "=" + Uri.EscapeDataString(f[k])));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(req.Method + "\n" + req.Host.ToLowerInvariant() + "\n" + req.Path + "\n" + query)));
        }

        static StandInReply ListOrders(string seller, NameValueCollection f)
        {
            List<string> marketplaces = List(f, "MarketplaceId.Id");
            // Real MWS accepts LastUpdatedAfter in place of CreatedAfter. This stub requires
            // CreatedAfter and ignores LastUpdatedAfter, OrderStatus and FulfillmentChannel
            // filters.
            if (marketplaces.Count == 0 || f["CreatedAfter"] == null)
                return Error(400, "MissingParameter", "ListOrders needs MarketplaceId and CreatedAfter");
            DateTime after = Date(f["CreatedAfter"]);
            DateTime before = f["CreatedBefore"] == null ? DateTime.MaxValue : Date(f["CreatedBefore"]);
            var orders = m_Orders.Where(o => o.seller_id == seller && marketplaces.Contains(o.marketplace_id))
                .Where(o => o.purchase_date.ToUniversalTime() >= after && o.purchase_date.ToUniversalTime() < before)
                .OrderBy(o => o.purchase_date)
                .Select(o => new XElement("Order",
                    new XElement("AmazonOrderId", o.order_id),
                    new XElement("PurchaseDate", Date(o.purchase_date)),
                    new XElement("OrderStatus", o.status),
                    new XElement("OrderType", "StandardOrder"),
                    new XElement("MarketplaceId", o.marketplace_id),
                    new XElement("BuyerName", o.buyer_name),
                    Set("BuyerEmail", o.buyer_email),
                    Set("PaymentMethod", o.payment_method),
                    new XElement("NumberOfItemsShipped", o.status == "Shipped" ? o.items.Sum(i => i.qty) : 0),
                    Money("OrderTotal", o.items.Sum(i => i.price + i.tax)),
                    Address(o.shipping_address)));
            return Page("ListOrders", seller, "Orders", orders.ToList());
        }

        static StandInReply ListOrderItems(string seller, string order_id)
        {
            MwsOrder o = m_Orders.FirstOrDefault(x => x.seller_id == seller && x.order_id == order_id);
            if (o == null)
                return Error(400, "InvalidParameterValue", "Invalid AmazonOrderId: " + order_id);
            // The quota only counts down and comes back only through Reset. Real MWS refills a
            // seller's ListOrderItems allowance over time at its restore rate.
            if (m_ItemsQuota == 0)
                return Error(503, "RequestThrottled", "Request is throttled");
            if (m_ItemsQuota > 0)
                m_ItemsQuota--;
            var items = o.items.Select((i, n) => new XElement("OrderItem",
                Set("ASIN", i.asin),
                new XElement("SellerSKU", i.sku),
                new XElement("OrderItemId", o.order_id + "-" + (n + 1)),
                new XElement("Title", i.title),
                new XElement("QuantityOrdered", i.qty),
                new XElement("QuantityShipped", o.status == "Shipped" ? i.qty : 0),
                Money("ItemPrice", i.price),
                Money("ItemTax", i.tax),
                i.promotion_discount == null ? null : Money("PromotionDiscount", i.promotion_discount.Value),
                Set("DestinationType", i.destination_type)));
            return Reply("ListOrderItems", new XElement("ListOrderItemsResult", new XElement("AmazonOrderId", order_id), new XElement("OrderItems", items)));
        }

        static StandInReply RequestReport(string seller, NameValueCollection f)
        {
            if (string.IsNullOrEmpty(f["ReportType"]))
                return Error(400, "MissingParameter", "ReportType is required");
            DateTime now = DateTime.UtcNow;
            var r = new ReportRequest
            {
                seller_id = seller, id = NextId(), type = f["ReportType"], requested = now,
                start = f["StartDate"] == null ? now : Date(f["StartDate"]), end = f["EndDate"] == null ? now : Date(f["EndDate"])
            };
            if (r.start > r.end)
                return Error(400, "InvalidParameterValue", "StartDate is after EndDate");
            m_Requests.Add(r);
            return Reply("RequestReport", new XElement("RequestReportResult", Info(r)));
        }

        static StandInReply GetReportRequestList(string seller, NameValueCollection f)
        {
            List<string> ids = List(f, "ReportRequestIdList.Id"), types = List(f, "ReportTypeList.Type");
            DateTime from = f["RequestedFromDate"] == null ? DateTime.MinValue : Date(f["RequestedFromDate"]);
            DateTime to = f["RequestedToDate"] == null ? DateTime.MaxValue : Date(f["RequestedToDate"]);
            var list = m_Requests.Where(r => r.seller_id == seller && (ids.Count == 0 || ids.Contains(r.id)) && (types.Count == 0 || types.Contains(r.type))
                && r.requested >= from && r.requested <= to).Select(Info);
            return Page("GetReportRequestList", seller, null, list.ToList());
        }

        static XElement Info(ReportRequest r)
        {
            return new XElement("ReportRequestInfo",
                new XElement("ReportRequestId", r.id),
                new XElement("ReportType", r.type),
                new XElement("StartDate", Date(r.start)),
                new XElement("EndDate", Date(r.end)),
                new XElement("SubmittedDate", Date(r.requested)),
                new XElement("ReportProcessingStatus", r.status),
                r.generated_id == null ? null : new XElement("GeneratedReportId", r.generated_id));
        }

        static StandInReply GetReport(string seller, string report_id)
        {
            ReportRequest r = m_Requests.FirstOrDefault(x => x.seller_id == seller && x.generated_id != null && x.generated_id == report_id);
            if (r == null)
                return Error(400, "InvalidParameterValue", "Invalid ReportId: " + report_id);
            // Real MWS sends a Content-MD5 header with the report body. This stub sends the
            // attached bytes with no such header.
            return new StandInReply { ContentType = "application/octet-stream", Body = r.content };
        }

        static StandInReply ListInventorySupply(string seller, NameValueCollection f)
        {
            // Real MWS requires either SellerSkus or QueryStartDateTime. Here neither is needed: a
            // missing QueryStartDateTime gives every seeded supply row of the marketplace.
            // SellerSkus is ignored, and the whole list comes in one answer with no NextToken.
            if (f["MarketplaceId"] == null)
                return Error(400, "MissingParameter", "MarketplaceId is required");
            DateTime from = f["QueryStartDateTime"] == null ? DateTime.MinValue : Date(f["QueryStartDateTime"]);
            var members = m_Supply.Where(s => s.seller_id == seller && s.marketplace_id == f["MarketplaceId"] && s.updated.ToUniversalTime() >= from)
                .Select(s => new XElement("member",
                    new XElement("SellerSKU", s.sku),
                    new XElement("ASIN", s.asin),
                    new XElement("TotalSupplyQuantity", s.total),
                    new XElement("InStockSupplyQuantity", s.in_stock)));
            return Reply("ListInventorySupply", new XElement("ListInventorySupplyResult", new XElement("InventorySupplyList", members)));
        }

        static StandInReply Page(string action, string seller, string wrapper, List<XElement> items)
        {
            var result = new XElement(action + "Result");
            if (items.Count > m_PageSize)
            {
                string token = Guid.NewGuid().ToString("N");
                string next_action = action.EndsWith("ByNextToken", StringComparison.Ordinal) ? action : action + "ByNextToken";
                m_Tokens[token] = new Token { seller_id = seller, action = next_action, wrapper = wrapper, rest = items.Skip(m_PageSize).ToList() };
                result.Add(new XElement("NextToken", token));
            }
            var page = items.Take(m_PageSize);
            result.Add(wrapper == null ? (object)page : new XElement(wrapper, page));
            return Reply(action, result);
        }

        static StandInReply ByNextToken(string action, string seller, string next_token)
        {
            Token t;
            if (next_token == null || !m_Tokens.TryGetValue(next_token, out t) || t.seller_id != seller || t.action != action)
                return Error(400, "InvalidParameterValue", "Invalid NextToken");
            m_Tokens.Remove(next_token);
            return Page(action, seller, t.wrapper, t.rest);
        }

        static List<string> List(NameValueCollection f, string prefix)
        {
            return f.AllKeys.Where(k => k.StartsWith(prefix + ".", StringComparison.Ordinal)).Select(k => f[k]).ToList();
        }

        static DateTime Date(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        static string Date(DateTime value)
        {
            return value.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        // An element for a seeded value, none where it was not set.
        static XElement Set(string name, string value)
        {
            return value == null ? null : new XElement(name, value);
        }

        static XElement Address(MwsAddress a)
        {
            return a == null ? null : new XElement("ShippingAddress",
                Set("AddressLine1", a.address_line1), Set("AddressLine2", a.address_line2), Set("AddressLine3", a.address_line3),
                Set("City", a.city), Set("County", a.county), Set("StateOrRegion", a.state_or_region), Set("PostalCode", a.postal_code), Set("Phone", a.phone));
        }

        static XElement Money(string name, decimal amount)
        {
            // CurrencyCode is always INR here, whatever the marketplace. Real MWS gives the
            // currency of the order's marketplace.
            return new XElement(name, new XElement("CurrencyCode", "INR"), new XElement("Amount", amount.ToString(CultureInfo.InvariantCulture)));
        }

        static StandInReply Reply(string action, XElement result)
        {
            var root = new XElement(action + "Response", result, new XElement("ResponseMetadata", new XElement("RequestId", Guid.NewGuid())));
            return StandInReply.Text(root.ToString(), 200, "text/xml");
        }

        static StandInReply Error(int status, string code, string message)
        {
            var root = new XElement("ErrorResponse", new XElement("Error", new XElement("Type", "Sender"), new XElement("Code", code), new XElement("Message", message)),
                new XElement("RequestID", Guid.NewGuid()));
            return StandInReply.Text(root.ToString(), status, "text/xml");
        }
    }
}

// Stand-in for the Amazon MWS Orders client library (MarketplaceWebServiceOrders and its .Model), which no
// package registry serves. Only the members AmazonIntegration uses. Each call is one form POST to
// config.ServiceURL (see MwsConnection) and its XML reply is read into the model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MarketplaceWebServiceOrders.Model;
using MwsStandIn;

namespace MarketplaceWebServiceOrders
{
    public class MarketplaceWebServiceOrdersConfig
    {
        public string ServiceURL { get; set; }
        internal string user_agent;

        public MarketplaceWebServiceOrdersConfig SetUserAgentHeader(string applicationName, string applicationVersion, string programmingLanguage)
        {
            user_agent = MwsConnection.UserAgent(applicationName, applicationVersion, programmingLanguage);
            return this;
        }
    }

    public class MarketplaceWebServiceOrdersClient
    {
        private readonly MwsConnection connection;

        public MarketplaceWebServiceOrdersClient(string accessKey, string secretKey, MarketplaceWebServiceOrdersConfig config)
        {
            connection = new MwsConnection(accessKey, secretKey, config.ServiceURL, config.user_agent);
        }

        // Sends SellerId, MWSAuthToken, MarketplaceId.Id.n, CreatedAfter, CreatedBefore.
        // Reads <ListOrdersResponse><ListOrdersResult><NextToken/><Orders><Order/>...</Orders></ListOrdersResult>.
        public ListOrdersResponse ListOrders(ListOrdersRequest request)
        {
            var p = new Dictionary<string, string>
            {
                { "SellerId", request.SellerId },
                { "MWSAuthToken", request.MWSAuthToken },
                { "CreatedAfter", MwsXml.Date(request.CreatedAfter) },
                { "CreatedBefore", MwsXml.Date(request.CreatedBefore) },
            };
            MwsXml.AddList(p, "MarketplaceId.Id", request.MarketplaceId);
            // An <ErrorResponse> reply reaches the caller here as a plain Exception whose message
            // is "Code: Message", unlike the library, which throws
            // MarketplaceWebServiceOrdersException with the error code, type and HTTP status kept
            // as separate properties.
            XElement result = MwsXml.Child(connection.Call("ListOrders", p), "ListOrdersResult");
            var resp = new ListOrdersResponse();
            if (result != null)
                resp.ListOrdersResult = new ListOrdersResult { NextToken = MwsXml.Text(result, "NextToken"), Orders = Order.ReadList(result) };
            return resp;
        }

        // Sends SellerId, MWSAuthToken, NextToken.
        // Reads <ListOrdersByNextTokenResponse><ListOrdersByNextTokenResult>, shaped as ListOrdersResult.
        public ListOrdersByNextTokenResponse ListOrdersByNextToken(ListOrdersByNextTokenRequest request)
        {
            var p = new Dictionary<string, string>
            {
                { "SellerId", request.SellerId },
                { "MWSAuthToken", request.MWSAuthToken },
                { "NextToken", request.NextToken },
            };
            XElement result = MwsXml.Child(connection.Call("ListOrdersByNextToken", p), "ListOrdersByNextTokenResult");
            var resp = new ListOrdersByNextTokenResponse();
            if (result != null)
                resp.ListOrdersByNextTokenResult = new ListOrdersByNextTokenResult { NextToken = MwsXml.Text(result, "NextToken"), Orders = Order.ReadList(result) };
            return resp;
        }

        // Sends SellerId, MWSAuthToken, AmazonOrderId.
        // Reads <ListOrderItemsResponse><ListOrderItemsResult><OrderItems><OrderItem/>...</OrderItems>.
        public ListOrderItemsResponse ListOrderItems(ListOrderItemsRequest request)
        {
            var p = new Dictionary<string, string>
            {
                { "SellerId", request.SellerId },
                { "MWSAuthToken", request.MWSAuthToken },
                { "AmazonOrderId", request.AmazonOrderId },
            };
            XElement result = MwsXml.Child(connection.Call("ListOrderItems", p), "ListOrderItemsResult");
            var resp = new ListOrderItemsResponse();
            if (result != null)
                resp.ListOrderItemsResult = new ListOrderItemsResult
                {
                    OrderItems = MwsXml.Children(MwsXml.Child(result, "OrderItems"), "OrderItem").Select(OrderItem.Read).ToList()
                };
            return resp;
        }
    }
}

namespace MarketplaceWebServiceOrders.Model
{
    public class ListOrdersRequest
    {
        public ListOrdersRequest(string sellerId, List<string> marketplaceId)
        {
            SellerId = sellerId;
            MarketplaceId = marketplaceId;
        }
        public string SellerId { get; set; }
        public List<string> MarketplaceId { get; set; }
        public string MWSAuthToken { get; set; }
        public DateTime? CreatedAfter { get; set; }
        public DateTime? CreatedBefore { get; set; }
    }

    public class ListOrdersByNextTokenRequest
    {
        public ListOrdersByNextTokenRequest(string sellerId, string nextToken)
        {
            SellerId = sellerId;
            NextToken = nextToken;
        }
        public string SellerId { get; set; }
        public string NextToken { get; set; }
        public string MWSAuthToken { get; set; }
    }

    public class ListOrderItemsRequest
    {
        public ListOrderItemsRequest(string sellerId, string amazonOrderId)
        {
            SellerId = sellerId;
            AmazonOrderId = amazonOrderId;
        }
        public string SellerId { get; set; }
        public string AmazonOrderId { get; set; }
        public string MWSAuthToken { get; set; }
    }

    public class ListOrdersResponse
    {
        public ListOrdersResult ListOrdersResult { get; set; }
    }

    public class ListOrdersResult
    {
        public List<Order> Orders { get; set; }
        public string NextToken { get; set; }
    }

    public class ListOrdersByNextTokenResponse
    {
        public ListOrdersByNextTokenResult ListOrdersByNextTokenResult { get; set; }
    }

    public class ListOrdersByNextTokenResult
    {
        public List<Order> Orders { get; set; }
        public string NextToken { get; set; }
    }

    public class ListOrderItemsResponse
    {
        public ListOrderItemsResult ListOrderItemsResult { get; set; }
    }

    public class ListOrderItemsResult
    {
        public List<OrderItem> OrderItems { get; set; }
    }

    // <Order> children: AmazonOrderId, PurchaseDate, OrderStatus, OrderType, MarketplaceId, BuyerName,
    // BuyerEmail, PaymentMethod, NumberOfItemsShipped, OrderTotal (Money), ShippingAddress (Address).
    public class Order
    {
        public string AmazonOrderId { get; set; }
        public DateTime PurchaseDate { get; set; }
        public string OrderStatus { get; set; }
        public string OrderType { get; set; }
        public string MarketplaceId { get; set; }
        public string BuyerName { get; set; }
        public string BuyerEmail { get; set; }
        public string PaymentMethod { get; set; }
        public decimal NumberOfItemsShipped { get; set; }
        public Money OrderTotal { get; set; }
        public Address ShippingAddress { get; set; }

        internal static List<Order> ReadList(XElement result)
        {
            return MwsXml.Children(MwsXml.Child(result, "Orders"), "Order").Select(e => new Order
            {
                AmazonOrderId = MwsXml.Text(e, "AmazonOrderId"),
                PurchaseDate = MwsXml.DateOf(e, "PurchaseDate"),
                OrderStatus = MwsXml.Text(e, "OrderStatus"),
                OrderType = MwsXml.Text(e, "OrderType"),
                MarketplaceId = MwsXml.Text(e, "MarketplaceId"),
                BuyerName = MwsXml.Text(e, "BuyerName"),
                BuyerEmail = MwsXml.Text(e, "BuyerEmail"),
                PaymentMethod = MwsXml.Text(e, "PaymentMethod"),
                NumberOfItemsShipped = MwsXml.Number(e, "NumberOfItemsShipped"),
                OrderTotal = Money.Read(MwsXml.Child(e, "OrderTotal")),
                ShippingAddress = Address.Read(MwsXml.Child(e, "ShippingAddress")),
            }).ToList();
        }
    }

    // <OrderItem> children: ASIN, SellerSKU, OrderItemId, Title, QuantityOrdered, QuantityShipped,
    // ItemPrice, ItemTax, PromotionDiscount (each Money), DestinationType.
    public class OrderItem
    {
        public string ASIN { get; set; }
        public string SellerSKU { get; set; }
        public string OrderItemId { get; set; }
        public string Title { get; set; }
        public decimal QuantityOrdered { get; set; }
        public decimal QuantityShipped { get; set; }
        public Money ItemPrice { get; set; }
        public Money ItemTax { get; set; }
        public Money PromotionDiscount { get; set; }
        public string DestinationType { get; set; }

        internal static OrderItem Read(XElement e)
        {
            return new OrderItem
            {
                ASIN = MwsXml.Text(e, "ASIN"),
                SellerSKU = MwsXml.Text(e, "SellerSKU"),
                OrderItemId = MwsXml.Text(e, "OrderItemId"),
                Title = MwsXml.Text(e, "Title"),
                QuantityOrdered = MwsXml.Number(e, "QuantityOrdered"),
                QuantityShipped = MwsXml.Number(e, "QuantityShipped"),
                ItemPrice = Money.Read(MwsXml.Child(e, "ItemPrice")),
                ItemTax = Money.Read(MwsXml.Child(e, "ItemTax")),
                PromotionDiscount = Money.Read(MwsXml.Child(e, "PromotionDiscount")),
                DestinationType = MwsXml.Text(e, "DestinationType"),
            };
        }
    }

    // Money: <Amount/> (a <CurrencyCode/> beside it is not read); absent element gives null.
    public class Money
    {
        /// <summary>
        /// The library's Money also has a CurrencyCode property. Here only Amount exists, so
        /// callers get no currency for an order total, price, tax or discount.
        /// </summary>
        public string Amount { get; set; }

        internal static Money Read(XElement e)
        {
            return e == null ? null : new Money { Amount = MwsXml.Text(e, "Amount") };
        }
    }

    // Address: <AddressLine1/><AddressLine2/><AddressLine3/><City/><County/><StateOrRegion/><PostalCode/><Phone/>.
    public class Address
    {
        /// <summary>
        /// Unlike the library's Address, this one has no Name or CountryCode, so those parts of a
        /// shipping address never reach the caller.
        /// </summary>
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string StateOrRegion { get; set; }
        public string PostalCode { get; set; }
        public string Phone { get; set; }

        internal static Address Read(XElement e)
        {
            return e == null ? null : new Address
            {
                AddressLine1 = MwsXml.Text(e, "AddressLine1"),
                AddressLine2 = MwsXml.Text(e, "AddressLine2"),
                AddressLine3 = MwsXml.Text(e, "AddressLine3"),
                City = MwsXml.Text(e, "City"),
                County = MwsXml.Text(e, "County"),
                StateOrRegion = MwsXml.Text(e, "StateOrRegion"),
                PostalCode = MwsXml.Text(e, "PostalCode"),
                Phone = MwsXml.Text(e, "Phone"),
            };
        }
    }
}

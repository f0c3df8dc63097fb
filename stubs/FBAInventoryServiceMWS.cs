// Stand-in for the Amazon MWS FBA Inventory client library (FBAInventoryServiceMWS and its .Model), which
// no package registry serves. Only the members AmazonIntegration uses. The call is one form POST to
// config.ServiceURL (see MwsConnection); its caller only wants the reply back as XML.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using FBAInventoryServiceMWS.Model;
using MwsStandIn;

namespace FBAInventoryServiceMWS
{
    public class FBAInventoryServiceMWSConfig
    {
        public string ServiceURL { get; set; }
    }

    public class FBAInventoryServiceMWSClient
    {
        private readonly MwsConnection connection;

        public FBAInventoryServiceMWSClient(string accessKey, string secretKey, string applicationName, string applicationVersion, FBAInventoryServiceMWSConfig config)
        {
            connection = new MwsConnection(accessKey, secretKey, config.ServiceURL, MwsConnection.UserAgent(applicationName, applicationVersion, "C#"));
        }

        // Sends SellerId, MarketplaceId, MWSAuthToken, QueryStartDateTime. The reply's root must be
        // <ListInventorySupplyResponse>; its content (e.g. <ListInventorySupplyResult><NextToken/>
        // <InventorySupplyList><member>...) is kept whole for ToXML, not read field by field.
        public ListInventorySupplyResponse ListInventorySupply(ListInventorySupplyRequest request)
        {
            var p = new Dictionary<string, string>
            {
                { "SellerId", request.SellerId },
                { "MarketplaceId", request.MarketplaceId },
                { "MWSAuthToken", request.MWSAuthToken },
                { "QueryStartDateTime", MwsXml.Date(request.QueryStartDateTime) },
            };
            return new ListInventorySupplyResponse { reply = connection.Call("ListInventorySupply", p) };
        }
    }
}

namespace FBAInventoryServiceMWS.Model
{
    public class ListInventorySupplyRequest
    {
        public string SellerId { get; set; }
        public string MarketplaceId { get; set; }
        public string MWSAuthToken { get; set; }
        public DateTime? QueryStartDateTime { get; set; }
    }

    public class ListInventorySupplyResponse
    {
        internal XElement reply;

        /// <summary>The service's reply as XML text.</summary>
        public string ToXML()
        {
            return reply.ToString();
        }
    }
}

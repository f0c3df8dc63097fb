// Stand-in for the Amazon MWS Reports client library (MarketplaceWebService and its .Model), which no
// package registry serves. Only the members AmazonIntegration uses. Each call is one form POST to
// config.ServiceURL (see MwsConnection); its XML reply is read into the model, and GetReport copies the
// reply body (the report itself) into request.Report.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MarketplaceWebService.Model;
using MwsStandIn;

namespace MarketplaceWebService
{
    public class MarketplaceWebServiceConfig
    {
        public string ServiceURL { get; set; }
        internal string user_agent;

        public MarketplaceWebServiceConfig SetUserAgentHeader(string applicationName, string applicationVersion, string programmingLanguage)
        {
            user_agent = MwsConnection.UserAgent(applicationName, applicationVersion, programmingLanguage);
            return this;
        }
    }

    public class MarketplaceWebServiceClient
    {
        private readonly MwsConnection connection;

        public MarketplaceWebServiceClient(string accessKey, string secretKey, MarketplaceWebServiceConfig config)
        {
            connection = new MwsConnection(accessKey, secretKey, config.ServiceURL, config.user_agent);
        }

        // Sends Merchant, MWSAuthToken, RequestedFromDate, RequestedToDate, ReportTypeList.Type.n,
        // ReportRequestIdList.Id.n. Reads <GetReportRequestListResponse><GetReportRequestListResult>
        // <NextToken/><ReportRequestInfo/>...</GetReportRequestListResult>.
        public GetReportRequestListResponse GetReportRequestList(GetReportRequestListRequest request)
        {
            var p = new Dictionary<string, string>
            {
                { "Merchant", request.Merchant },
                { "MWSAuthToken", request.MWSAuthToken },
                { "RequestedFromDate", MwsXml.Date(request.RequestedFromDate) },
                { "RequestedToDate", MwsXml.Date(request.RequestedToDate) },
            };
            MwsXml.AddList(p, "ReportTypeList.Type", request.ReportTypeList?.Type);
            MwsXml.AddList(p, "ReportRequestIdList.Id", request.ReportRequestIdList?.Id);
            // An <ErrorResponse> reply reaches the caller here as a plain Exception whose message
            // is "Code: Message", unlike the library, which throws MarketplaceWebServiceException
            // with the error code, type and HTTP status kept as separate properties.
            XElement reply = connection.Call("GetReportRequestList", p);
            XElement result = MwsXml.Child(reply, "GetReportRequestListResult");
            // The response carries no ResponseMetadata or request ID, unlike the library's
            // responses. It holds only the parsed result and the raw reply kept for ToXML.
            var resp = new GetReportRequestListResponse { reply = reply };
            if (result != null)
                resp.GetReportRequestListResult = new GetReportRequestListResult { NextToken = MwsXml.Text(result, "NextToken"), ReportRequestInfo = ReportRequestInfo.ReadList(result) };
            return resp;
        }

        // Sends Merchant, MWSAuthToken, NextToken. Reads <GetReportRequestListByNextTokenResponse>
        // <GetReportRequestListByNextTokenResult>, shaped as GetReportRequestListResult.
        public GetReportRequestListByNextTokenResponse GetReportRequestListByNextToken(GetReportRequestListByNextTokenRequest request)
        {
            var p = new Dictionary<string, string>
            {
                { "Merchant", request.Merchant },
                { "MWSAuthToken", request.MWSAuthToken },
                { "NextToken", request.NextToken },
            };
            XElement result = MwsXml.Child(connection.Call("GetReportRequestListByNextToken", p), "GetReportRequestListByNextTokenResult");
            var resp = new GetReportRequestListByNextTokenResponse();
            if (result != null)
                resp.GetReportRequestListByNextTokenResult = new GetReportRequestListByNextTokenResult { NextToken = MwsXml.Text(result, "NextToken"), ReportRequestInfo = ReportRequestInfo.ReadList(result) };
            return resp;
        }

        // Sends Merchant, MWSAuthToken, ReportType, StartDate, EndDate.
        // Reads <RequestReportResponse><RequestReportResult><ReportRequestInfo/></RequestReportResult>.
        public RequestReportResponse RequestReport(RequestReportRequest request)
        {
            var p = new Dictionary<string, string>
            {
                { "Merchant", request.Merchant },
                { "MWSAuthToken", request.MWSAuthToken },
                { "ReportType", request.ReportType },
                { "StartDate", MwsXml.Date(request.StartDate) },
                { "EndDate", MwsXml.Date(request.EndDate) },
            };
            XElement result = MwsXml.Child(connection.Call("RequestReport", p), "RequestReportResult");
            var resp = new RequestReportResponse();
            if (result != null)
                resp.RequestReportResult = new RequestReportResult { ReportRequestInfo = ReportRequestInfo.ReadList(result).FirstOrDefault() };
            return resp;
        }

        // Sends Merchant, MWSAuthToken, ReportId. The reply body is the report, copied into request.Report.
        public GetReportResponse GetReport(GetReportRequest request)
        {
            var p = new Dictionary<string, string>
            {
                { "Merchant", request.Merchant },
                { "MWSAuthToken", request.MWSAuthToken },
                { "ReportId", request.ReportId },
            };
            // The report's Content-MD5 is not checked, and the response is left empty, unlike the
            // library, whose GetReportResponse holds a GetReportResult with the report's
            // ContentMD5.
            connection.Download("GetReport", p, request.Report);
            return new GetReportResponse();
        }
    }
}

namespace MarketplaceWebService.Model
{
    public class IdList
    {
        public List<string> Id { get; set; }
    }

    public class TypeList
    {
        public List<string> Type { get; set; }
    }

    public class GetReportRequestListRequest
    {
        public string Merchant { get; set; }
        public string MWSAuthToken { get; set; }
        public DateTime? RequestedFromDate { get; set; }
        public DateTime? RequestedToDate { get; set; }
        public TypeList ReportTypeList { get; set; }
        public IdList ReportRequestIdList { get; set; }
    }

    public class GetReportRequestListResponse
    {
        internal XElement reply;
        public GetReportRequestListResult GetReportRequestListResult { get; set; }

        /// <summary>The service's reply as XML text.</summary>
        public string ToXML()
        {
            // Gives the reply text as the service sent it, whereas the library builds this XML
            // from its own response object.
            return reply.ToString();
        }
    }

    public class GetReportRequestListResult
    {
        public string NextToken { get; set; }
        public List<ReportRequestInfo> ReportRequestInfo { get; set; }
    }

    public class GetReportRequestListByNextTokenRequest
    {
        public string Merchant { get; set; }
        public string MWSAuthToken { get; set; }
        public string NextToken { get; set; }
    }

    public class GetReportRequestListByNextTokenResponse
    {
        public GetReportRequestListByNextTokenResult GetReportRequestListByNextTokenResult { get; set; }
    }

    public class GetReportRequestListByNextTokenResult
    {
        public string NextToken { get; set; }
        public List<ReportRequestInfo> ReportRequestInfo { get; set; }
    }

    public class RequestReportRequest
    {
        public string Merchant { get; set; }
        public string MWSAuthToken { get; set; }
        public string ReportType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }

    public class RequestReportResponse
    {
        public RequestReportResult RequestReportResult { get; set; }
    }

    public class RequestReportResult
    {
        public ReportRequestInfo ReportRequestInfo { get; set; }
    }

    public class GetReportRequest
    {
        public string Merchant { get; set; }
        public string MWSAuthToken { get; set; }
        public string ReportId { get; set; }
        public Stream Report { get; set; }
    }

    // The report itself is written into GetReportRequest.Report; the reply carries nothing else.
    public class GetReportResponse
    {
    }

    // <ReportRequestInfo> children: ReportRequestId, ReportType, StartDate, EndDate,
    // ReportProcessingStatus (_SUBMITTED_, _IN_PROGRESS_, _DONE_, _CANCELLED_, ...), GeneratedReportId.
    public class ReportRequestInfo
    {
        public string ReportRequestId { get; set; }
        public string ReportType { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string ReportProcessingStatus { get; set; }
        public string GeneratedReportId { get; set; }

        internal static List<ReportRequestInfo> ReadList(XElement result)
        {
            return MwsXml.Children(result, "ReportRequestInfo").Select(e => new ReportRequestInfo
            {
                ReportRequestId = MwsXml.Text(e, "ReportRequestId"),
                ReportType = MwsXml.Text(e, "ReportType"),
                StartDate = MwsXml.DateOf(e, "StartDate"),
                EndDate = MwsXml.DateOf(e, "EndDate"),
                ReportProcessingStatus = MwsXml.Text(e, "ReportProcessingStatus"),
                GeneratedReportId = MwsXml.Text(e, "GeneratedReportId"),
            }).ToList();
        }
    }
}

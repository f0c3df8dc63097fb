/*
 * Checks the Exotel click-to-call and call-log calls of IVRIntegration against ExotelStandIn after
 * StandInServer.Install. xUnit builds a new instance for each test, so the constructor reseeds the
 * account credentials and resets the page size every time, and a test that changes either does not
 * affect the next. ClickToCall is called first to create calls. GetCallLogs is then expected to
 * list those calls by date range and to page through them with the NextPageUri from the previous
 * page.
 */
using System;
using Integration;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace Integration.Tests
{
    public class IVRTests
    {
        public IVRTests()
        {
            StandInServer.Install();
            ExotelStandIn.Seed("<ACCOUNT_SID>", "<API_KEY>", "<API_TOKEN>");
            // Fifty is large enough that the one or two calls a test makes fit on one page; the
            // paging test lowers it to 1.
            ExotelStandIn.PageSize = 50;
        }

        /// <summary>
        /// Formats a date relative to now through IntegrationConvert.ToDateTimeString, so Day(0) is
        /// today and Day(-1) is yesterday, in the form GetCallLogs takes.
        /// </summary>
        static string Day(int offset)
        {
            return IntegrationConvert.ToDateTimeString(DateTime.Now.AddDays(offset));
        }

        [Fact]
        public void ClickToCall_records_the_call()
        {
            var ret = IVRIntegration.ClickToCall("9000000001", "9000000002", "https://erp.example.com/ivr/status?lead=7&src=web");

            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            var call = JObject.Parse(ret.Message)["Call"];
            Assert.Equal("9000000001", (string)call["From"]);
            Assert.Equal("9000000002", (string)call["To"]);
            Assert.False(string.IsNullOrEmpty((string)call["Sid"]));
            Assert.Equal("https://erp.example.com/ivr/status?lead=7&src=web", (string)call["StatusCallback"]);

            // An empty destination number is expected to come back as Error, not as a call.
            Assert.Equal(IntegrationReturnCode.Error, IVRIntegration.ClickToCall("9000000001", "", "").ReturnCode);
        }

        [Fact]
        public void GetCallLogs_answers_the_calls_of_the_range_only()
        {
            string sid = (string)JObject.Parse(IVRIntegration.ClickToCall("9000000001", "9000000003", "").Message)["Call"]["Sid"];

            var today = JObject.Parse(IVRIntegration.GetCallLogs(Day(0), Day(0), "").Message);
            // A range covering only yesterday must hold none of the calls just made, which shows
            // the dates really filter the log.
            var yesterday = JObject.Parse(IVRIntegration.GetCallLogs(Day(-1), Day(-1), "").Message);

            Assert.Equal(sid, (string)Assert.Single(today["Calls"])["Sid"]);
            Assert.Empty(yesterday["Calls"]);

            // Once the seeded token no longer matches, the same request is expected to return
            // Error.
            ExotelStandIn.Seed("<ACCOUNT_SID>", "<API_KEY>", "rotated-token");
            Assert.Equal(IntegrationReturnCode.Error, IVRIntegration.GetCallLogs(Day(0), Day(0), "").ReturnCode);
        }

        [Fact]
        public void GetCallLogs_reaches_the_next_page_through_NextPageUri()
        {
            ExotelStandIn.PageSize = 1;
            IVRIntegration.ClickToCall("9000000001", "9000000004", "");
            IVRIntegration.ClickToCall("9000000001", "9000000005", "");

            var first = JObject.Parse(IVRIntegration.GetCallLogs(Day(0), Day(0), "").Message);
            // The dates are left empty here, so the second page is reached through the NextPageUri
            // alone.
            var second = JObject.Parse(IVRIntegration.GetCallLogs("", "", (string)first["Metadata"]["NextPageUri"]).Message);

            Assert.Equal("9000000004", (string)Assert.Single(first["Calls"])["To"]);
            Assert.Equal("9000000005", (string)Assert.Single(second["Calls"])["To"]);
            // Two calls with a page size of 1 make two pages, so the second page is the last and
            // its NextPageUri is JSON null.
            Assert.Equal(JTokenType.Null, second["Metadata"]["NextPageUri"].Type);
        }
    }
}

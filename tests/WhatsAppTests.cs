/*
 * Checks WhatsAppIntegration.SendWhatsAppMessage against WhatsAppStandIn, seeded with one user.
 * Recipients arrive as one comma list. The test expects phone numbers and ids ending in "@g.us" to
 * go out as two separate messages: phones under receiverMobileNo and groups under recipientIds,
 * each carrying the same attachments.
 */
using System.Collections.Generic;
using System.IO;
using Integration;
using Stubs;
using Xunit;

namespace Integration.Tests
{
    public class WhatsAppTests
    {
        const string m_Url = "https://app.messageautosender.com/api/v1/message/create";

        public WhatsAppTests()
        {
            StandInServer.Install();
            WhatsAppStandIn.Seed("erp", "secret");
        }

        [Fact]
        public void SendWhatsAppMessage_sends_phones_and_groups_apart_with_the_attachments()
        {
            string file = Path.Combine(Path.GetTempPath(), "invoice-wa.pdf");
            // Writes a small file to serve as the one readable attachment.
            File.WriteAllBytes(file, new byte[] { 37, 80, 68, 70, 0, 255 });

            var ret = WhatsAppIntegration.SendWhatsAppMessage(new WhatsAppIntegration.RequestInfo
            {
                url = m_Url, user_name = "erp", password = "secret", message = "Your invoice",
                phone_no = "9100000001,9100000002,team@g.us",
                attachment_paths = new List<string> { file, " ", Path.Combine(Path.GetTempPath(), "missing-wa.pdf") }
            });

            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            Assert.Equal(2, WhatsAppStandIn.Messages.Count);
            var phones = WhatsAppStandIn.Messages[0];
            var group = WhatsAppStandIn.Messages[1];
            Assert.Equal("9100000001,9100000002", phones.fields["receiverMobileNo"]);
            Assert.Equal("Your invoice", phones.fields["message"]);
            Assert.Equal("team@g.us", group.fields["recipientIds"]);
            // The phone message carries the file's exact bytes.
            Assert.Equal(File.ReadAllBytes(file), Assert.Single(phones.files).Value);
            // The group message carries the attachment under its file name.
            Assert.Equal("invoice-wa.pdf", Assert.Single(group.files).Key);
        }

        [Fact]
        public void SendWhatsAppMessage_with_a_wrong_password_records_nothing()
        {
            var ret = WhatsAppIntegration.SendWhatsAppMessage(new WhatsAppIntegration.RequestInfo
            {
                url = m_Url, user_name = "erp", password = "wrong", message = "Hi", phone_no = "9100000001"
            });

            // A wrong password records no message and returns Error carrying the server's reason.
            Assert.Empty(WhatsAppStandIn.Messages);
            Assert.Equal(IntegrationReturnCode.Error, ret.ReturnCode);
            Assert.Contains("Invalid username or password", ret.Message);
        }
    }
}

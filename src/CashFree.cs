/*
 * Wraps a payout REST API. Each public operation first calls GetToken with the client id and
 * secret from IntegrationSetup. It then sends its own request with the returned token in the
 * Authorization header, so every operation makes two HTTP round trips and no token is kept between
 * calls. Request bodies are built as a dynamic JObject, turned into a compact JSON string and
 * passed to postData, which picks the URL, HTTP method and headers from the url_type value. A
 * reply counts as success only when its status is "SUCCESS"; blank, unparseable or failed replies
 * become Error results, are logged through ABLogger, and any returned data travels back in
 * JsonDataTable.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SmartAssembly.Attributes.Integration;

namespace Integration {

public static class CashFree {
    /// <summary>
    /// Selects the endpoint path in GetURL and the HTTP method and headers in postData, so a new
    /// member needs a case in both places.
    /// </summary>
    private enum url_type {
        GetToken,
        GetBalance,
        Withdrawl,
        AddBeneficiery,
        GetBeneficieryID,
        Transfer
    }

    /// <summary>
    /// Joins the production or test host with the path for urltype. A value with no case gives the
    /// empty string; WebRequest.Create then throws inside postData's try block, and the caller gets
    /// an empty response.
    /// </summary>
    private static string GetURL(url_type urltype, bool production)
    {
        var baseurl = production == true ? "https://payout-api.cashfree.com" : "https://payout-gamma.cashfree.com";
        switch (urltype) {
            case url_type.GetToken: return baseurl + "/payout/v1/authorize";
                case url_type.GetBalance: return baseurl + "/payout/v1/getBalance";
                    case url_type.Withdrawl: return baseurl + "/payout/v1/selfWithdrawal";
                        case url_type.AddBeneficiery: return baseurl + "/payout/v1/addBeneficiary";
                            case url_type.GetBeneficieryID: return baseurl + "/payout/v1/getBeneId";
                                case url_type.Transfer: return baseurl + "/payout/v1/requestTransfer";

        }
        return "";
    }

    /// <summary>
    /// Sends one request and returns the response body as text, or an empty string after any
    /// exception. setup is read only for GetToken, so other callers leave it null, and token is
    /// used only for the other types.
    /// </summary>
    private static string postData(url_type urltype, string dataString, string token, IntegrationSetup setup = null) {
        // The URL is built before the try block so the catch can log it. The host is always the
        // production one because production is passed as true. For example, GetBeneficieryID with
        // {"bankAccount":"123","ifsc":"AB0"} ends the URL in
        // /payout/v1/getBeneId?bankAccount=123&ifsc=AB0, while GetBalance with {} leaves a bare
        // trailing "?".
        string url = GetURL(urltype, production : true);
        // GET requests carry no body: the members of dataString's JSON go in the query instead.
        if (urltype == url_type.GetBalance || urltype == url_type.GetBeneficieryID)
            url += "?" + string.Join("&", JObject.Parse(dataString).Properties().Select(p => p.Name + "=" + System.Uri.EscapeDataString((string)p.Value ?? "")));
        string result = string.Empty;

        WebResponse response = null;
        Stream dataStream = null;

        try
        {
            // SecurityProtocol is a static setting on ServicePointManager, so it also applies to
            // other connections the process opens afterwards.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            WebRequest req = WebRequest.Create(url);
            // Timeout is in milliseconds; 12000000 ms is 200 minutes.
            req.Timeout = 12000000;
            req.ContentType = "application/json";

            // GetToken authenticates with the credential headers and no token. All other types
            // pass the token string from GetToken as the Authorization value exactly as it was
            // received.
            if (urltype == url_type.GetToken)
            {
                req.Method = "POST";
                req.Headers.Add("X-Cf-Signature", "");
                req.Headers.Add("X-Client-Secret", setup.client_secret);
                req.Headers.Add("X-Client-Id", setup.client_id);
            } else if (urltype == url_type.GetBalance || urltype == url_type.GetBeneficieryID) {
                req.Method = "GET";
                req.Headers.Add("Authorization", token);
            } else if (urltype == url_type.Withdrawl || urltype == url_type.AddBeneficiery || urltype == url_type.Transfer)
            {
                req.Method = "POST";
                req.Headers.Add("Authorization", token);
            }

            // Only POST writes the body. ContentLength has to be set before GetRequestStream is
            // called, and the body written afterwards must match it in UTF-8 bytes.
            if (req.Method == "POST")
            {
                req.ContentLength = System.Text.Encoding.UTF8.GetByteCount(dataString);
                using (StreamWriter writer = new StreamWriter(req.GetRequestStream()))
                {
                    writer.Write(dataString);
                }
            }

            result = string.Empty;
            // GetResponse throws on a non-success HTTP status. The catch below logs it and leaves
            // result empty, and callers report that as a blank response.
            using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
            {
                result = sr.ReadToEnd();
            }
            return result;
        }
        catch (System.Exception ex) {
            // The logged URL includes any query string. The exception is not rethrown, so callers
            // see only the empty result and report it as a blank response.
            ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, "Cash Free postData Failure : " + url, "");
        }
        finally
        {
            if (dataStream != null)
            {
                dataStream.Close();
            }

            if (response != null)
            {
                response.Close();
            }
        }

        return result;
    }

    [DataContract]
        public class IntegrationSetup {
        [DataMember]
        public string client_secret;

        [DataMember]
        public string client_id;

    }

    /// <summary>
    /// Authorizes by POSTing an empty JSON object, "{}", whose two UTF-8 bytes become the
    /// ContentLength. When the result is not Ok, each public operation returns it unchanged, so a
    /// credential failure reaches the caller with GetToken's message.
    /// </summary>
    private static IntegrationRetObject GetToken(IntegrationSetup setup)
    {
        dynamic data = new JObject();
        string DataStr = data.ToString(Formatting.None);

        string json_response = postData(url_type.GetToken, DataStr, "", setup);
        if (string.IsNullOrWhiteSpace(json_response))
            return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Cash Free");


        // A null result means the reply could not be turned into a dynamic object. The raw reply
        // is then both logged and put into the returned message.
        var obj = IntegrationConvert.JsonToDynamicObject(json_response);
        if (obj == null) {
            ABLogger.LogException(MethodBase.GetCurrentMethod(), null,
                "Cash Free Get Token Failure : " + json_response, "");

            return new IntegrationRetObject(IntegrationReturnCode.Error,
                "unable to cast in response, Response is " + json_response);
        }

        // Only the exact string "SUCCESS" counts as success. Any other status, or a missing one,
        // becomes an Error carrying obj.message.
        // On success the token from data.token is placed in JsonDataTable for the calls that follow.
        if (obj.status == "SUCCESS")
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "") { JsonDataTable = (string)obj.data.token };
        
        ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Get Token Failure : " + json_response, "");
        return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + obj.message);
    }

    /// <summary>
    /// Gets a fresh token, then issues a GET with no parameters. On success the value of
    /// data.balance is returned in JsonDataTable.
    /// </summary>
    public static IntegrationRetObject GetBalance(IntegrationSetup setup)
    {
        dynamic data = new JObject();
        string DataStr = data.ToString(Formatting.None);

        var tokenObj = GetToken(setup);
        if (tokenObj.ReturnCode != IntegrationReturnCode.Ok)
            return tokenObj;

        var token = tokenObj.JsonDataTable;

        string json_response = postData(url_type.GetBalance, DataStr, token);
        if (string.IsNullOrWhiteSpace(json_response))
            return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Cash Free");


        var obj = IntegrationConvert.JsonToDynamicObject(json_response);
        if (obj == null) {
            ABLogger.LogException(MethodBase.GetCurrentMethod(), null,
                "Cash Free Get Balance Failure : " + json_response, "");

            return new IntegrationRetObject(IntegrationReturnCode.Error,
                "unable to cast in response, Response is " + json_response);
        }

        if (obj.status == "SUCCESS")
        {
            // A new result replaces tokenObj, so the token itself is not handed back to the
            // caller.
            tokenObj = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            tokenObj.JsonDataTable = obj.data.balance;            
            return tokenObj;   
        } else {
            ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Get Balance Failure : " + json_response, "");
            return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + obj.message);
        }
    }


    /// <summary>
    /// Sends a withdrawal identified by withdrawalId. amount is a double and goes into the body as
    /// a JSON number. Success returns Ok with no data.
    /// </summary>
    public static IntegrationRetObject SelfWithdrawl(string withdrawalId, double amount, string remarks, IntegrationSetup setup)
    {

        var tokenObj = GetToken(setup);
        if (tokenObj.ReturnCode != IntegrationReturnCode.Ok)
            return tokenObj;

        var token = tokenObj.JsonDataTable;

        dynamic data = new JObject();
        data.withdrawalId = withdrawalId;
        data.amount = amount;
        // remarks is passed through IntegrationConvert.LeftString with 70 before sending, whereas
        // Transfer sends its remarks unchanged.
        data.remarks = IntegrationConvert.LeftString(remarks, 70);
        string DataStr = data.ToString(Formatting.None);

        string json_response = postData(url_type.Withdrawl, DataStr, token);
        if (string.IsNullOrWhiteSpace(json_response))
            return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Cash Free");


        var obj = IntegrationConvert.JsonToDynamicObject(json_response);
        if (obj == null) {
            ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Withdrawl Failure : " + json_response, "");

            return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + json_response);
        }

        if (obj.status == "SUCCESS")
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "");

        ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Withdrawl Failure : " + json_response, "");
        return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + obj.message);
    }

    [DataContract]
    public class AddBeneficieryInfo {

        [DataMember]
        public string beneId;

        [DataMember]
        public string name;


        [DataMember]
        public string email;


        [DataMember]
        public string phone;


        [DataMember]
        public string bankAccount;


        [DataMember]
        public string ifsc;


        [DataMember]
        public string vpa;

        [DataMember]
        public string cardNo;

        [DataMember]
        public string address1;


        [DataMember]
        public string address2;


        [DataMember]
        public string city;


        [DataMember]
        public string state;


        [DataMember]
        public string pincode;

    }

    /// <summary>
    /// Registers a beneficiary from info after getting a token. Success returns Ok without data.
    /// Unlike the other operations, its blank-response message names Add Beneficiery rather than
    /// the service.
    /// </summary>
    public static IntegrationRetObject AddBeneficiery(AddBeneficieryInfo info, IntegrationSetup setup)
    {     
        var tokenObj = GetToken(setup);
        if (tokenObj.ReturnCode != IntegrationReturnCode.Ok)
            return tokenObj;

        var token = tokenObj.JsonDataTable;

        dynamic data = new JObject();
        data.beneId = info.beneId;
        data.name = info.name;
        data.email = info.email;
        data.phone = info.phone;
        data.bankAccount = info.bankAccount;
        data.ifsc = info.ifsc;
        data.vpa = info.vpa;
        data.cardNo = info.cardNo;
        data.address1 = info.address1;
        data.address2 = info.address2;
        data.city = info.city;
        data.state = info.state;
        data.pincode = info.pincode;
        string DataStr = data.ToString(Formatting.None);

        string json_response = postData(url_type.AddBeneficiery, DataStr, token);
        if (string.IsNullOrWhiteSpace(json_response))
            return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Add Beneficiery");


        var obj = IntegrationConvert.JsonToDynamicObject(json_response);
        if (obj == null) {
            ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Add Beneficiery Failure : " + json_response, "");

            return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + json_response);
        }

        if (obj.status == "SUCCESS")
            return new IntegrationRetObject(IntegrationReturnCode.Ok, "");

        ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Add Beneficiery Failure : " + json_response, "");
        return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + obj.message);
    }


    /// <summary>
    /// Looks up a beneficiary id by account and IFSC. Both values travel in the query string,
    /// escaped by postData, and a null argument becomes an empty value: bankAccount null with ifsc
    /// "AB0" gives ?bankAccount=&amp;ifsc=AB0. On success data.beneId comes back in JsonDataTable.
    /// </summary>
    public static IntegrationRetObject GetBeneficieryID(string bankAccount, string ifsc, IntegrationSetup setup)
    {
        var tokenObj = GetToken(setup);
        if (tokenObj.ReturnCode != IntegrationReturnCode.Ok)
            return tokenObj;

        var token = tokenObj.JsonDataTable;

        dynamic data = new JObject();
        data.bankAccount = bankAccount;
        data.ifsc = ifsc;
        string DataStr = data.ToString(Formatting.None);


        string json_response = postData(url_type.GetBeneficieryID, DataStr, token);
        if (string.IsNullOrWhiteSpace(json_response))
            return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Cash Free");


        var obj = IntegrationConvert.JsonToDynamicObject(json_response);
        if (obj == null) {
            ABLogger.LogException(MethodBase.GetCurrentMethod(), null,
                "Cash Free Get Beneficiery ID Failure : " + json_response, "");

            return new IntegrationRetObject(IntegrationReturnCode.Error,
                "unable to cast in response, Response is " + json_response);
        }

        if (obj.status == "SUCCESS")
        {
            tokenObj = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            tokenObj.JsonDataTable = obj.data.beneId;
            return tokenObj;
        } else {
            ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Get Beneficiery ID Failure : " + json_response, "");
            return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + obj.message);
        }

    }

    /// <summary>
    /// Transfer sends the member name as text, so renaming a member changes the value that goes out
    /// in the request.
    /// </summary>
    [SmartAssembly.Attributes.Integration.DoNotObfuscate]
    [DoNotObfuscateType]
    public enum TransferMode
    {
        banktransfer,
        upi,
        paytm,
        amazonpay,
        card
    }

    /// <summary>
    /// Holds one transfer request. Transfer copies each field into the JSON body under the same
    /// name, with transferMode turned into its member name.
    /// </summary>
    [DataContract]
    public class TransferInfo {

        [DataMember]
        public string bankAccount;


        [DataMember]
        public string ifsc;


        [DataMember]
        public string beneId;


        [DataMember]
        public double amount;


        [DataMember]
        public string transferId;


        [DataMember]
        public TransferMode transferMode;


        [DataMember]
        public string remarks;

    }

    /// <summary>
    /// Requests a payout transfer after getting a token. On success the whole data object of the
    /// reply is serialized back to JSON with IntegrationConvert.ClassToJson and returned in
    /// JsonDataTable, whereas the other operations return at most one field.
    /// </summary>
    public static IntegrationRetObject Transfer(TransferInfo info, IntegrationSetup setup) {

        var tokenObj = GetToken(setup);
        if (tokenObj.ReturnCode != IntegrationReturnCode.Ok)
            return tokenObj;

        var token = tokenObj.JsonDataTable;

        dynamic data = new JObject();
        data.bankAccount = info.bankAccount;
        data.ifsc = info.ifsc;
        data.beneId = info.beneId;
        data.amount = info.amount;
        data.transferId = info.transferId;
        // Enum ToString gives the member name, so the body holds "banktransfer" rather than the
        // numeric value 0.
        data.transferMode = info.transferMode.ToString();
        data.remarks = info.remarks;
        string DataStr = data.ToString(Formatting.None);         

        string json_response = postData(url_type.Transfer, DataStr, token);
        if (string.IsNullOrWhiteSpace(json_response))
            return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Cash Free");


        var obj = IntegrationConvert.JsonToDynamicObject(json_response);
        if (obj == null) {
            ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Transfer Failure : " + json_response, "");

            return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + json_response);
        }

        if (obj.status == "SUCCESS")
        {
            tokenObj = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            tokenObj.JsonDataTable = IntegrationConvert.ClassToJson(obj.data);
            return tokenObj;
        }

        ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Cash Free Transfer Failure : " + json_response, "");
        return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + obj.message);
    }

}
}

/*
 * Fetches outstanding order data from the Odoo server in two steps. GetSO first calls LoginOdoo,
 * which posts a JSON-RPC login to the session authentication endpoint and takes the session id
 * from the reply's Set-Cookie header. GetSO then posts the serialized filter to the outstanding
 * order endpoint, sending that id as a Cookie header. The login must finish before the data
 * request, because the cookie comes only from it. Both URLs are built from the ODOO setting read
 * once in the constructor. LoginOdoo rethrows its failures, but GetSO catches every exception,
 * including those from login, and returns an empty SOModelData instead.
 */
using BOSSDashboard.Models;
using DinkToPdf;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NToastNotify;
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace BOSSDashboard.Service
{
    public class SOService
    {
        readonly IConfiguration _config;
        string UrlApi;
        string URLOdoo;
        int TimeoutRequest;
        /// <summary>
        /// With a null configuration the fields stay null and zero. A missing TimeoutRequest
        /// setting becomes 0 through Convert.ToInt32, and a non-numeric one makes the constructor
        /// throw FormatException.
        /// </summary>
        public SOService(IConfiguration config)
        {
            _config = config;
            if (_config != null)
            {
                _config = config;
                UrlApi = _config.GetValue<string>("OnereportAPI");
                URLOdoo = _config.GetValue<string>("ODOO");
                TimeoutRequest = Convert.ToInt32(_config.GetValue<string>("TimeoutRequest"));

            }

        }
        /// <summary>
        /// Takes the text after "session_id=" up to the next semicolon or the end of the string, so
        /// "session_id=abc123; Path=/" gives "abc123". With no such cookie it returns null, and
        /// GetSO then sends "session_id=" with nothing after it.
        /// </summary>
        static string ExtractSessionId(string setCookieHeader)
        {
            Match match = Regex.Match(setCookieHeader, @"session_id=([^;]+)");
            if (match.Success)
            {
                return match.Groups[1].Value;
            }
            return null;
        }
        public async Task<SOModelData> GetSO(SOFilter filter)
        {
            try
            {
                SOModelData result = new SOModelData { };
                JsonRequest WD = new JsonRequest
                {
                    JsonRpc = "2.0",
                    Method = "login",
                    Parameters = new Params
                    {
                        Database = "BENZINE_2020",
                        Login = "admin",
                        Password = "<odoo-password>"
                    }
                };
                // A login reply without a result object makes the cookie line below throw, and the
                // catch turns that into an empty SOModelData.
                OdooLoginRespon LoginRespon = await LoginOdoo(WD);
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(120) })
                {
                    JsonSerializerSettings jsonsetting = new JsonSerializerSettings();
                    // Any DateTime in the filter is written as its date only, with the time of day
                    // dropped.
                    jsonsetting.DateFormatString = "yyyy-MM-dd";
                    var json = JsonConvert.SerializeObject(filter, jsonsetting);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    var Ruri = new UriBuilder(new Uri(URLOdoo + "boss2odoo/private/receipt/outstanding_order"));
                    var requestMsg = new HttpRequestMessage(HttpMethod.Post, Ruri.Uri);
                    requestMsg.Headers.Add("Cookie", "session_id=" + LoginRespon.result.session_id);
                    requestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.SendAsync(requestMsg);
                    var responseString = response.Content.ReadAsStringAsync().Result;
                    // Only a success status with a non-empty body is deserialized. An error status
                    // or an empty body returns the empty SOModelData built at the top.
                    if (responseString != null && response.IsSuccessStatusCode && responseString != "")
                    {
                        result = JsonConvert.DeserializeObject<SOModelData>(responseString);
                        return result;
                    }
                    else return result;
                }
            }
            catch (Exception Ex)
            {
                // Network errors, timeouts after 120 seconds, login failures and JSON errors all
                // end here. The message is read but not reported, so the caller cannot tell a
                // failure from an empty result.
                SOModelData result = new SOModelData { };
                string err = Ex.Message;
                return result;
            }
        }
        /// <summary>
        /// Returns the deserialized login reply, with session_id replaced by the value parsed from
        /// the response headers rather than the one in the body. An error status or an empty body
        /// returns the newly constructed OdooLoginRespon unchanged.
        /// </summary>
        public async Task<OdooLoginRespon> LoginOdoo(JsonRequest filter)
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(120) })
                {
                    OdooLoginRespon LogRes = new OdooLoginRespon { };
                    JsonSerializerSettings jsonsetting = new JsonSerializerSettings();
                    jsonsetting.DateFormatString = "yyyy-MM-dd";
                    var json = JsonConvert.SerializeObject(filter, jsonsetting);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    var Ruri = new UriBuilder(new Uri(URLOdoo + "web/session/authenticate"));
                    var requestMsg = new HttpRequestMessage(HttpMethod.Post, Ruri.Uri);
                    requestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.SendAsync(requestMsg);
                    var responseString = response.Content.ReadAsStringAsync().Result;

                    if (responseString != null && response.IsSuccessStatusCode && responseString != "")
                    {
                        LogRes = JsonConvert.DeserializeObject<OdooLoginRespon>(responseString);
                        // Headers.ToString includes every Set-Cookie line, so the regex finds the
                        // session cookie wherever it sits. If the reply has no result object, the
                        // assignment below throws NullReferenceException, which propagates.
                        LogRes.result.session_id = ExtractSessionId(response.Headers.ToString());
                        return LogRes;
                    }
                    else return LogRes;
                }
            }
            catch (Exception Ex)
            {

                string err = Ex.Message;
                // The plain throw keeps the original stack trace, and GetSO's catch receives the
                // exception.
                throw;
            }
        }
    }
}

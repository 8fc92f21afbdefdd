/*
 * Calls a remote HTTP service whose base address and timeout come from the configuration keys
 * OnereportAPI and TimeoutRequest. Send builds and sends one request, Read turns its reply into T
 * from JSON, and Save turns it into 1 or 0. Every endpoint method below only picks an HTTP method,
 * a relative path, a body and a token for Read or Save.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BOSSDashboard.Models;
using BOSSDashboard.ServiceModel.Model;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using BOSSDashboard.ServiceModel.Response;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using static BOSSDashboard.ServiceModel.Response.DashboardSKDto;

namespace BOSSDashboard.ServiceApi
{
    /// <summary>
    /// Calls of the OnereportAPI server that have no service class of their own.
    /// </summary>
    public class DataRequest
    {
        private readonly IConfiguration _config;
        private string UrlApi;
        private int TimeoutRequest;

        public DataRequest(IConfiguration config)
        {
            _config = config;
            if (_config != null)
            {
                UrlApi = _config.GetValue<string>("OnereportAPI");
                // The setting is read as text and converted, so a missing key gives 0 and
                // non-numeric text throws FormatException during construction.
                TimeoutRequest = Convert.ToInt32(_config.GetValue<string>("TimeoutRequest"));
            }
        }

        /// <summary>
        /// Sends one request to OnereportAPI, with the body as JSON and the token as bearer where
        /// given. Returns the reply body on a success status, else null.
        /// </summary>
        public async Task<string> Send(HttpMethod method, string path, object body, string token)
        {
            // A new client is made for each call and disposed at the end, so the headers added
            // below belong to this request only. TimeoutRequest counts seconds, and HttpClient
            // accepts only a positive timeout.
            using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(TimeoutRequest) })
            {
                if (!string.IsNullOrEmpty(token))
                {
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                }
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The path is joined by plain concatenation. For "users" to become its own
                // segment, UrlApi must end with a slash, and new Uri throws if the joined text is
                // not an absolute URI.
                var builder = new UriBuilder(new Uri(UrlApi + path));
                var request = new HttpRequestMessage(method, builder.Uri);
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }
                // The body is read whatever the status but returned only for a 2xx status. A
                // timeout or connection failure throws from SendAsync instead of giving null.
                var response = await client.SendAsync(request);
                var output = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode ? output : null;
            }
        }

        /// <summary>
        /// Like Send, with the reply read as T; a refused call or an empty reply gives a new T.
        /// </summary>
        public async Task<T> Read<T>(HttpMethod method, string path, object body, string token) where T : new()
        {
            var output = await Send(method, path, body, token);
            // A success with an empty body also gives new T(), while a reply of JSON null
            // deserializes to null for a class type.
            return string.IsNullOrEmpty(output) ? new T() : JsonConvert.DeserializeObject<T>(output);
        }

        /// <summary>
        /// Like Send, for a save: 1 when the server accepted it, else 0.
        /// </summary>
        public async Task<int> Save(HttpMethod method, string path, object body, string token)
        {
            // An empty reply with a success status still gives 1, because Send then returns an
            // empty string, not null.
            return await Send(method, path, body, token) != null ? 1 : 0;
        }

        /// <summary>
        /// This call is sent with no token, so the request has no Authorization header.
        /// </summary>
        public Task<List<TransactionsSK>> gettransactionssk(ReportFilter filter)
        {
            return Read<List<TransactionsSK>>(HttpMethod.Post, "report/gettransactionssk", filter, null);
        }

        public Task<SiteDataInfo> GetLastSyncData(string site, string token)
        {
            // The site is escaped into the query string, and a null site becomes empty, giving
            // "site/getlastsync?site=".
            return Read<SiteDataInfo>(HttpMethod.Get, "site/getlastsync?site=" + Uri.EscapeDataString(site ?? ""), null, token);
        }

        public Task<Terra> GetTerraSite(string site, string token)
        {
            return Read<Terra>(HttpMethod.Get, "terra/getterrasite?site=" + Uri.EscapeDataString(site ?? ""), null, token);
        }

        public Task<List<Terra>> GetTerra(string site, string token)
        {
            return Read<List<Terra>>(HttpMethod.Get, "terra/getterra?site=" + Uri.EscapeDataString(site ?? ""), null, token);
        }

        public Task<List<Users>> GetUsers(string site, string token)
        {
            return Read<List<Users>>(HttpMethod.Get, "users/getbysite?site=" + Uri.EscapeDataString(site ?? ""), null, token);
        }

        public Task<int> InsertUsers(Users users, string token)
        {
            // Insert and update share the path "users"; only POST versus PUT tells them apart.
            return Save(HttpMethod.Post, "users", users, token);
        }

        public Task<int> UpdateUsers(UsersUpdate users, string token)
        {
            return Save(HttpMethod.Put, "users", users, token);
        }

        public Task<List<transactiondeposit>> GetLastDeposit(FilterDeposit filter, string token)
        {
            return Read<List<transactiondeposit>>(HttpMethod.Post, "deposit/getlastdeposit", filter, token);
        }
    }
}

/*
 * Calls a remote reporting API over HTTP with a bearer token to read a site's bill records, read a
 * user's card by email, and post a new card. The constructor reads the base URL and a timeout in
 * seconds from configuration, and each method appends its own path to that base, so the base must
 * end with a slash. Each call creates and disposes its own HttpClient, sends the token and a JSON
 * Accept header, and rethrows any exception to the caller.
 */
using BOSSDashboard.Models;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;

namespace BOSSDashboard.Service
{
    public class SiteBillService
    {
        private readonly IConfiguration _config;
        /// <summary>
        /// Both stay at null and 0 when no configuration is given; every request depends on them.
        /// </summary>
        private string UrlApi;
        private int TimeoutRequest;
        public SiteBillService(IConfiguration config)
        {
            _config = config;
            if (_config != null)
            {
                _config = config;
                UrlApi = _config.GetValue<string>("OnereportAPI");
                // Convert.ToInt32 turns a missing (null) value into 0, while a non-numeric value
                // throws here in the constructor; "30" gives a 30-second timeout.
                TimeoutRequest = Convert.ToInt32(_config.GetValue<string>("TimeoutRequest"));
            }
        }

        public async Task<List<SiteBillModel>> GetSite(string site, string token)
        {
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(TimeoutRequest) })
                {

                    List<SiteBillModel> res = new List<SiteBillModel>();
                    var data = "";
                    // The client is local to this call, so these default headers apply to this
                    // single request only.
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    var builder = new UriBuilder(new Uri(UrlApi + "sitebill/" + site));
                    var request = new HttpRequestMessage(HttpMethod.Get, builder.Uri)
                    {
                        Content =
                            new StringContent(data, Encoding.UTF8, "application/json")
                    };

                    var response = await client.SendAsync(request);
                    // SendAsync buffers the whole response by default, so this blocking read works
                    // on content already received.
                    var content = response.Content.ReadAsStringAsync().Result;
                    // An error status, such as 401 or 404, returns the empty list.
                    if (content != null && response.IsSuccessStatusCode)
                    {
                        res = JsonConvert.DeserializeObject<List<SiteBillModel>>(content);
                        return res;
                    }
                    else
                    {
                        return res;
                    }
                }
            }
            catch (Exception ex)
            {
                // The bare throw keeps the original stack trace; an HttpClient timeout reaches the
                // caller as a TaskCanceledException.
                string message = ex.Message;
                throw;
            }
        }

        public async Task<UserCardModel> GetCard(string nik, string token)
        {
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(TimeoutRequest) })
                {
                    UserCardModel res = new UserCardModel();
                    var data = "";
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    var builder = new UriBuilder(new Uri(UrlApi + "UsersCard?email="+Uri.EscapeDataString(nik ?? "")));
                    var request = new HttpRequestMessage(HttpMethod.Get, builder.Uri)
                    {
                        Content =
                            new StringContent(data, Encoding.UTF8, "application/json")
                    };

                    var response = await client.SendAsync(request);
                    var content = response.Content.ReadAsStringAsync().Result;
                    // As in GetSite, an error status yields the empty default card; a body of
                    // "null" yields null.
                    if (content != null && response.IsSuccessStatusCode)
                    {
                        res = JsonConvert.DeserializeObject<UserCardModel>(content);
                        return res;
                    }
                    else
                    {
                        return res;
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                throw;
            }
        }
        /// <summary>
        /// Posts a card and reports the outcome as 1 for a success status with a non-empty body,
        /// otherwise 0. Its timeout is a fixed 90 seconds rather than the configured value.
        /// </summary>
        public async Task<int> InsertCard(UserCardModel model, string token)
        {
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(90) })
                {

                    JsonSerializerSettings jsons = new JsonSerializerSettings();
                    jsons.DateFormatString = "yyyy-MM-dd";
                    // The request body is the whole model as JSON, posted to the same UsersCard
                    // path that GetCard queries.
                    var data = JsonConvert.SerializeObject(model);
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    var builder = new UriBuilder(new Uri(UrlApi + "UsersCard"));
                    var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri)
                    {
                        Content =
                            new StringContent(data, Encoding.UTF8, "application/json")
                    };

                    var response = await client.SendAsync(request);
                    var content = response.Content.ReadAsStringAsync().Result;
                    // An error status or an empty reply yields 0; transport failures surface as
                    // exceptions.
                    if (content == null || !response.IsSuccessStatusCode || content == "")
                        return 0;
                    else
                        return 1;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                throw;
            }
        }
    }
}

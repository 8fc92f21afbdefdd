/*
 * Reads and updates a single site's record through the report API. Both calls create their own
 * HttpClient, with a timeout taken from the TimeoutRequest setting, and send the caller's token as
 * a Bearer header. Each joins the OnereportAPI base address with a relative path. Exceptions,
 * including timeouts and JSON errors, are rethrown to the caller.
 */
using BOSSDashboard.Models;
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
using System.Threading.Tasks;

namespace BOSSDashboard.Service
{
    public class SiteService
    {
        readonly IConfiguration _config;
        string UrlApi;
        int TimeoutRequest;

        /// <summary>
        /// A missing TimeoutRequest setting becomes 0. HttpClient rejects a zero timeout with
        /// ArgumentOutOfRangeException, so each call would then fail inside its try and rethrow. A
        /// non-numeric value makes the constructor itself throw FormatException.
        /// </summary>
        public SiteService(IConfiguration config)
        {
            _config = config;
            if (_config != null)
            {
                _config = config;
                UrlApi = _config.GetValue<string>("OnereportAPI");
                TimeoutRequest = Convert.ToInt32(_config.GetValue<string>("TimeoutRequest"));
            }
        }

        /// <summary>
        /// Fetches one site's record. A success status is deserialized, and an empty body yields
        /// null. An error status yields an empty Site.
        /// </summary>
        public async Task<Site> GetSite(string site, string token)
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(TimeoutRequest) })
                {
                    Site res = new Site { };
                    var json = "";
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    // The site name is percent-escaped into the query, so characters such as "&"
                    // cannot split it. A null site is sent as an empty value.
                    var Ruri = new UriBuilder(new Uri(UrlApi + "site/getsitedata?site=" + Uri.EscapeDataString(site ?? "")));
                    var requestMsg = new HttpRequestMessage(HttpMethod.Get, Ruri.Uri);
                    requestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.SendAsync(requestMsg);
                    var responseString = response.Content.ReadAsStringAsync().Result;
                    if (responseString != null)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            res = JsonConvert.DeserializeObject<Site>(responseString);
                            return res;
                        }
                        else
                        {
                            return res;
                        }
                    }
                    else return res;
                }
            }
            catch (Exception Ex)
            {
                string err = Ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Returns 1 for a success status and 0 for an error status. The body of the reply is
        /// ignored.
        /// </summary>
        public async Task<int> UpdateSite(Site site, string token)
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(TimeoutRequest) })
                {
                    int res = 0;
                    // The whole Site is serialized as the body. The path carries no id, so the API
                    // has to locate the record from this body.
                    var json = JsonConvert.SerializeObject(site);
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    var Ruri = new UriBuilder(new Uri(UrlApi + "site"));
                    var requestMsg = new HttpRequestMessage(HttpMethod.Put, Ruri.Uri);
                    requestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.SendAsync(requestMsg);
                    var responseString = response.Content.ReadAsStringAsync().Result;
                    if (responseString != null)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            res = 1;
                            return res;
                        }
                        else
                        {
                            return res;
                        }
                    }
                    else return res;
                }
            }
            catch (Exception Ex)
            {
                // The message is read but not used, and the plain throw hands the caller the
                // original exception and stack trace.
                string err = Ex.Message;
                throw;
            }
        }
    }
}

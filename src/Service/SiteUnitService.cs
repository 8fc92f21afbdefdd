/*
 * Fetches the list of units for one site from the report API. Each call uses its own HttpClient
 * with the configured TimeoutRequest and a Bearer token header, and puts the site name in the last
 * path segment.
 */
using BOSSDashboard.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NToastNotify;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace BOSSDashboard.Service
{

    public class SiteUnitService
    {
        readonly IConfiguration _config;
        string UrlApi;
        int TimeoutRequest;

        /// <summary>
        /// A missing TimeoutRequest becomes 0, which HttpClient refuses as a timeout, so GetSite
        /// would then throw and rethrow.
        /// </summary>
        public SiteUnitService(IConfiguration config)
        {
            _config = config;
            if (_config != null)
            {
                _config = config;
                UrlApi = _config.GetValue<string>("OnereportAPI");
                TimeoutRequest = Convert.ToInt32(_config.GetValue<string>("TimeoutRequest"));
            }
        }
        public async Task<List<SiteUnitModel>> GetSite(string site, string token)
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(TimeoutRequest) })
                {
                    List<SiteUnitModel> res = new List<SiteUnitModel> { };
                    var json = "";
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    // The site is inserted without escaping, so "S1" gives "siteunit/S1", while a
                    // value holding "/" or "?" changes the path or starts a query.
                    var Ruri = new UriBuilder(new Uri(UrlApi + "siteunit/" + site));
                    var requestMsg = new HttpRequestMessage(HttpMethod.Get, Ruri.Uri);
                    requestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.SendAsync(requestMsg);
                    var responseString = response.Content.ReadAsStringAsync().Result;
                    if (responseString != null)
                    {
                        // Only status 500 counts as failure and returns the empty list. Any other
                        // status has its body deserialized, which gives null for an empty body and
                        // an exception, rethrown below, for a body that is not a JSON array.
                        if (response.StatusCode.ToString() != "InternalServerError")
                        {
                            res = JsonConvert.DeserializeObject<List<SiteUnitModel>>(responseString);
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


    }
}

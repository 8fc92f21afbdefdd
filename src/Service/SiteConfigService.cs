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

    public class SiteConfigService
    {
        readonly IConfiguration _config;
        string UrlApi;
        /// <summary>
        /// Without a configuration UrlApi stays null. Each call then builds a relative string such
        /// as "siteconfig", and new Uri throws UriFormatException, which the method rethrows.
        /// </summary>
        public SiteConfigService(IConfiguration config)
        {
            _config = config;
            if (_config != null)
            {
                _config = config;
                UrlApi = _config.GetValue<string>("OnereportAPI");
            }

        }
        /// <summary>
        /// Returns the configuration rows for one site; an error status gives the empty list.
        /// </summary>
        public async Task<List<SiteConfigModelcs>> GetSiteConfig(string site, string token)
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) })
                {
                    List<SiteConfigModelcs> res = new List<SiteConfigModelcs> { };
                    var json = "";
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    // The site value is percent-escaped, so "A&B" is sent as "A%26B" and cannot
                    // add query parameters. A null site is sent as an empty value.
                    var Ruri = new UriBuilder(new Uri(UrlApi + "SiteConfig/getbysite?site=" + Uri.EscapeDataString(site ?? "")));
                    var requestMsg = new HttpRequestMessage(HttpMethod.Get, Ruri.Uri);
                    requestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.SendAsync(requestMsg);
                    var responseString = response.Content.ReadAsStringAsync().Result;
                    if (responseString != null)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            // A success reply with an empty body deserializes to null, so callers
                            // can receive null rather than the empty list.
                            res = JsonConvert.DeserializeObject<List<SiteConfigModelcs>>(responseString);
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
                // The message is read but not used, and the plain throw keeps the original stack
                // trace for the caller.
                string ss = Ex.Message;
                throw;
            }
        }
        /// <summary>
        /// Returns 1 when the API answers with a success status, and 0 on an error status. The
        /// response body is not inspected.
        /// </summary>
        public async Task<int> Add(SiteConfigModelcs conf, string token)
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) })
                {
                    int res = 0;
                    // The whole model becomes the body, so the API receives every property,
                    // including any left at its default value.
                    var json = JsonConvert.SerializeObject(conf);
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    var Ruri = new UriBuilder(new Uri(UrlApi + "siteconfig"));
                    var requestMsg = new HttpRequestMessage(HttpMethod.Post, Ruri.Uri);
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
                string ss = Ex.Message;
                throw;
            }
        }
        /// <summary>
        /// Same result rule as Add: 1 for a success status, else 0. The record to update
        /// is identified by the serialized model, not by the URL.
        /// </summary>
        public async Task<int> Put(SiteConfigModelcs conf, string token)
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) })
                {
                    int res = 0;
                    var json = JsonConvert.SerializeObject(conf);
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    var Ruri = new UriBuilder(new Uri(UrlApi + "siteconfig"));
                    // Uses the same path as Add, so only the HTTP method tells an update from a
                    // create.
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
                string ss = Ex.Message;
                throw;
            }
        }
        /// <summary>
        /// Fetches one configuration row by id. Only a 500 status counts as an error and returns
        /// the empty SiteConfigModelcs. Any other status, such as 404 or 401, has its body
        /// deserialized. An empty body gives null, and a body that is not JSON throws, which is
        /// rethrown below.
        /// </summary>
        public async Task<SiteConfigModelcs> GetById(int id, string token)
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) })
                {
                    SiteConfigModelcs res = new SiteConfigModelcs { };
                    var json = "";
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    // The integer id goes straight into the query, so id 42 gives
                    // "SiteConfig/get?id=42".
                    var Ruri = new UriBuilder(new Uri(UrlApi + "SiteConfig/get?id=" + id));
                    var requestMsg = new HttpRequestMessage(HttpMethod.Get, Ruri.Uri);
                    requestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.SendAsync(requestMsg);
                    var responseString = response.Content.ReadAsStringAsync().Result;
                    if (responseString != null)
                    {
                        // The status is compared by its enum name, and "InternalServerError"
                        // matches only code 500.
                        if (response.StatusCode.ToString() != "InternalServerError")
                        {
                            res = JsonConvert.DeserializeObject<SiteConfigModelcs>(responseString);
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
                string ss = Ex.Message;
                throw;
            }
        }
        /// <summary>
        /// Deletes by id in the path. Returns 1 for a success status, and 0 on an error status such
        /// as 404 for an unknown id.
        /// </summary>
        public async Task<int> Del(int id, string token)
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) })
                {
                    // new int() is 0, the same starting value as in Add and Put.
                    int res = new int();
                    var json = "";
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    // The id forms the last path segment, so id 7 targets "siteconfig/7".
                    var Ruri = new UriBuilder(new Uri(UrlApi + "siteconfig/" + id ));
                    var requestMsg = new HttpRequestMessage(HttpMethod.Delete, Ruri.Uri);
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
                string ss = Ex.Message;
                throw;
            }
        }


    }
}

/*
 * Fetches the stock list for one site from the report API. The site is wrapped in a FilterPeriod
 * whose other members keep their defaults, serialized with date-only formatting, and posted with
 * the caller's Bearer token. The reply is deserialized into Stock objects. Failures, including a
 * timeout after 500 seconds, are rethrown to the caller.
 */
using BOSSDashboard.Models;
using BOSSDashboard.ServiceModel.Model;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using DinkToPdf;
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
    public class StockService
    {
        readonly IConfiguration _config;
        string UrlApi;
        /// <summary>
        /// Without a configuration UrlApi stays null. Building the request URI from the bare
        /// relative path then throws UriFormatException, which GetStock rethrows.
        /// </summary>
        public StockService(IConfiguration config)
        {
            _config = config;
            if (_config != null)
            {
                _config = config;
                UrlApi = _config.GetValue<string>("OnereportAPI");
            }
        }
        public async Task<List<Stock>> GetStock(string site, string token)
        {
            try
            {
                // When the 500 seconds run out, HttpClient raises TaskCanceledException, which
                // reaches the catch below and is rethrown.
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(500) })
                {
                    FilterPeriod filter = new FilterPeriod { };
                    filter.Site = site;
                    List<Stock> _Tank = new List<Stock> { };
                    JsonSerializerSettings jsonsetting = new JsonSerializerSettings();
                    // Any DateTime in the filter, here left at its default, is written as its date
                    // only.
                    jsonsetting.DateFormatString = "yyyy-MM-dd";
                    var json = JsonConvert.SerializeObject(filter, jsonsetting);
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    var Ruri = new UriBuilder(new Uri(UrlApi + "stock/getstock"));
                    var requestMsg = new HttpRequestMessage(HttpMethod.Post, Ruri.Uri);
                    requestMsg.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.SendAsync(requestMsg);
                    var responseString = response.Content.ReadAsStringAsync().Result;
                    if (responseString != null && response.IsSuccessStatusCode && responseString != "")
                    {
                        // Only a success reply with a body is read; an error status or an empty
                        // body gives the empty list.
                        _Tank = JsonConvert.DeserializeObject<List<Stock>>(responseString);
                        return _Tank;
                    }
                    else
                        return _Tank;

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

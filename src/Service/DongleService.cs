/*
 * Wraps the dongle endpoints of a remote REST API configured under "OnereportAPI", turning each
 * call into a typed result. Every method opens its own HttpClient with a 60-second timeout,
 * attaches the caller's bearer token and a JSON Accept header, sends one request and reads the
 * body as text. The body is parsed into the nested ApiResponse envelope, and only its status flag
 * decides success; the HTTP status code is not inspected. Reads return typed models and writes
 * return 1 or 0. Any thrown exception is written to the console and rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using BOSSDashboard.Models;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using BOSSDashboard.ServiceModel.Response;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.Json;
using DinkToPdf;
using System.Data;
using System.Threading;


namespace BOSSDashboard.Service
{
    public class DongleService
    {
        private readonly IConfiguration _config;
        /// <summary>
        /// Base address that every request path is appended to by plain string concatenation, with
        /// no separator added, so it needs its own trailing slash.
        /// </summary>
        private string UrlApi { get; set; }
        public DongleService(IConfiguration config)
        {
            _config = config;
            // With a null configuration UrlApi stays null, so each later call builds a relative
            // address and the Uri constructor throws; the catch block then logs and rethrows it.
            if (_config != null)
            {
                _config = config;
                UrlApi = _config.GetValue<string>("OnereportAPI");
            }
        }

        /// <summary>
        /// Returns the dongles for one site, or an empty list when the body is empty, the envelope
        /// reports failure, or data is not a JSON array.
        /// </summary>
        public async Task<List<DongleModel>> GetBySite(string site, string token)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                {
                    List<DongleModel> res = new List<DongleModel>();

                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // The site value is percent-encoded and a null site becomes an empty value, so
                    // "A B" is sent as "site=A%20B" and null as "site=".
                    var _uri = new UriBuilder(new Uri(UrlApi + "dongle/GetBySite?site=" + Uri.EscapeDataString(site ?? "")));
                    var content = new HttpRequestMessage(HttpMethod.Get, _uri.Uri);

                    var result = await client.SendAsync(content);
                    var data = await result.Content.ReadAsStringAsync();

                    // An empty body skips parsing entirely, so the method returns the empty list
                    // created above without logging anything.
                    if (!string.IsNullOrEmpty(data))
                    {
                        var apiResponse = JsonConvert.DeserializeObject<ApiResponse<object>>(data);
                        // Requiring a JArray keeps a successful envelope whose data is an object
                        // or a message from reaching the list deserializer, which would throw on
                        // it.
                        if (apiResponse != null && apiResponse.status && apiResponse.data is JArray)
                        {
                            // The envelope is parsed loosely first, so data is turned back into
                            // JSON text and parsed a second time into the concrete model type.
                            res = JsonConvert.DeserializeObject<List<DongleModel>>(apiResponse.data.ToString());
                        }
                        else
                        {
                            Console.WriteLine("Error: " + (apiResponse?.data?.ToString() ?? "Unknown error"));
                        }
                    }
                    return res;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                // The exception is rethrown after logging, so callers see network, timeout and
                // JSON errors rather than an empty result.
                throw;
            }
        }
        /// <summary>
        /// Returns one dongle by numeric id; on an empty body or a failed envelope the caller
        /// receives a blank DongleModel, not null.
        /// </summary>
        public async Task<DongleModel> GetById(int id, string token)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                {
                    DongleModel res = new DongleModel();

                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var _uri = new UriBuilder(new Uri(UrlApi + "dongle/GetById?id=" + id));
                    var content = new HttpRequestMessage(HttpMethod.Get, _uri.Uri);

                    var result = await client.SendAsync(content);
                    var data = await result.Content.ReadAsStringAsync();

                    if (!string.IsNullOrEmpty(data))
                    {
                        var apiResponse = JsonConvert.DeserializeObject<ApiResponse<object>>(data);
                        // Unlike GetBySite, the shape of data is not checked here. A successful
                        // envelope with null data throws NullReferenceException on ToString, which
                        // the catch block logs and rethrows.
                        if (apiResponse != null && apiResponse.status)
                        {
                            res = JsonConvert.DeserializeObject<DongleModel>(apiResponse.data.ToString());
                        }
                        else
                        {
                            Console.WriteLine("Error: " + (apiResponse?.data?.ToString() ?? "Unknown error"));
                        }
                    }
                    return res;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Creates a dongle from the POST model and returns 1 when the envelope reports success,
        /// otherwise 0. Any id or object the API returns in data is ignored.
        /// </summary>
        public async Task<int> Add(DongleModelPost model, string token)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                {
                    int res = 0;
                    // Dates are written in date-only form, so any time-of-day part of a DateTime
                    // in the model is dropped before it reaches the API.
                    var settings = new JsonSerializerSettings { DateFormatString = "yyyy-MM-dd" };
                    string json = JsonConvert.SerializeObject(model, settings);

                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var _uri = new UriBuilder(new Uri(UrlApi + "dongle"));

                    var content = new        HttpRequestMessage(HttpMethod.Post,_uri.Uri);
                    content.Content = new    StringContent(json, Encoding.UTF8, "application/json");

                    var result = await client.SendAsync(content);
                    var data = await result.Content.ReadAsStringAsync();

                    if (!string.IsNullOrEmpty(data))
                    {
                        var apiResponse = JsonConvert.DeserializeObject<ApiResponse<object>>(data);
                        if (apiResponse != null && apiResponse.status)
                        {
                            // The result is a success flag rather than a row count: it is 1
                            // whenever status is true, whatever data holds.
                            res = 1;
                        }
                        else
                        {
                            Console.WriteLine("Error: " + (apiResponse?.data?.ToString() ?? "Unknown error"));
                        }
                    }
                    return res;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Same flow as Add, but it sends the PUT model to the same "dongle" path with the PUT verb
        /// and returns 1 or 0 the same way.
        /// </summary>
        public async Task<int> Update(DongleModelPut model, string token)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                {
                    int res = 0;
                    var settings = new JsonSerializerSettings { DateFormatString = "yyyy-MM-dd" };
                    string json = JsonConvert.SerializeObject(model, settings);

                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var _uri = new UriBuilder(new Uri(UrlApi + "dongle"));
                    var content = new HttpRequestMessage(HttpMethod.Put, _uri.Uri);
                    content.Content = new StringContent(json, Encoding.UTF8, "application/json");

                    var result = await client.SendAsync(content);
                    var data = await result.Content.ReadAsStringAsync();

                    if (!string.IsNullOrEmpty(data))
                    {
                        var apiResponse = JsonConvert.DeserializeObject<ApiResponse<object>>(data);
                        if (apiResponse != null && apiResponse.status)
                        {
                            res = 1;
                        }
                        else
                        {
                            Console.WriteLine("Error: " + (apiResponse?.data?.ToString() ?? "Unknown error"));
                        }
                    }
                    return res;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                throw;
            }
        }
        
        /// <summary>
        /// Deletes by id passed in the query string and returns 1 when the envelope reports
        /// success, otherwise 0.
        /// </summary>
        public async Task<int> Delete(int? id, string token)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                {
                    int res = 0;
                    string json = "";

                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // A null id adds nothing after "id=", so the request goes to "dongle?id=" and
                    // the API decides what an empty id means.
                    var _uri = new UriBuilder(new Uri(UrlApi + "dongle?id="+id));
                    var content = new HttpRequestMessage(HttpMethod.Delete, _uri.Uri);
                    // An empty body is attached only so the request carries a JSON content type;
                    // it holds no data.
                    content.Content = new StringContent(json, Encoding.UTF8, "application/json");

                    var result = await client.SendAsync(content);
                    var data = await result.Content.ReadAsStringAsync();

                    if (!string.IsNullOrEmpty(data))
                    {
                        var apiResponse = JsonConvert.DeserializeObject<ApiResponse<object>>(data);
                        if (apiResponse != null && apiResponse.status)
                        {
                            res = 1;
                        }
                        else
                        {
                            Console.WriteLine("Error: " + (apiResponse?.data?.ToString() ?? "Unknown error"));
                        }
                    }
                    return res;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Response envelope shared by every dongle call: code is deserialized but never read,
        /// status alone marks success, and data carries the payload or an error message.
        /// </summary>
        public class ApiResponse<T>
        {
            public int code { get; set; }
            public bool status { get; set; }
            /// <summary>
            /// When T is object, Newtonsoft fills data with a JToken (JArray, JObject or JValue),
            /// which is why callers test for JArray and call ToString to reparse it.
            /// </summary>
            public T data { get; set; }
        }

    }
}

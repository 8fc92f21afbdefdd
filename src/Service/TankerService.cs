/*
 * Calls a remote tanker API over HTTP: two reads fetch one tanker or a site's list, and three
 * writes post a model to insert, update or delete. Each method builds its own HttpClient, adds a
 * bearer token and a JSON Accept header, sends one request to a path appended to the base URL, and
 * reads the reply body as a string. Reads deserialize the body only on a success status. Writes
 * return 1 for a success status with a non-empty body, and 0 otherwise. The only shared state is
 * the base URL, which the constructor reads from configuration.
 */
using BOSSDashboard.ServiceModel.Model;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BOSSDashboard.Service
{
    public class TankerService
    {
        private readonly IConfiguration _config;
        /// <summary>
        /// Every request appends its path straight onto this value with no separator, so the
        /// configured base must end with a slash; a base ending in /api/ plus tanker/get gives
        /// .../api/tanker/get.
        /// </summary>
        private string UrlApi;
        public TankerService(IConfiguration config)
        {
            _config = config;
            // With a null configuration UrlApi stays null, so each method builds only a relative
            // string such as tanker/get?site=, and new Uri throws UriFormatException, which the
            // catch rethrows.
            if (_config != null)
            {
                _config = config;
                UrlApi = _config.GetValue<string>("OnereportAPI");
            }
        }
        /// <summary>
        /// Fetches one tanker by numeric id; the id goes into the query unescaped because an int
        /// formats to plain digits.
        /// </summary>
        public async Task<TankerModel> getbyid(int id, string token)
        {
            try
            {
                // The client is created and disposed per call, so the headers added below belong
                // to this request alone; a reply slower than 60 seconds makes SendAsync throw.
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
                
                var res = new TankerModel();
                var str = "";
                client.DefaultRequestHeaders.Add("Authorization", "Bearer" + " " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var builder = new UriBuilder(new Uri(UrlApi + "tanker/getbyid?id=" + id));
                var req = new HttpRequestMessage(HttpMethod.Get, builder.Uri);
                req.Content = new StringContent(str, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(req);
                var result = response.Content.ReadAsStringAsync().Result;
                // An error status leaves the empty model created above in place. A success has its
                // body passed to the deserializer.
                if (result != null && response.IsSuccessStatusCode)
                {
                    res = JsonConvert.DeserializeObject<TankerModel>(result);
                    return res;
                }
                return res;
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see network, timeout and JSON errors unchanged.
                throw;
            }

        }
        /// <summary>
        /// Lists the tankers of one site. On an error status it returns an empty list rather
        /// than null.
        /// </summary>
        public async Task<List<TankerModel>>get(string site, string token)
        {
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

                var res = new List<TankerModel>();
                var str = "";
                client.DefaultRequestHeaders.Add("Authorization", "Bearer" + " " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // A null site is sent as an empty value; EscapeDataString percent-encodes reserved
                // characters, so a site of A&B becomes A%26B and cannot split the query string.
                var builder = new UriBuilder(new Uri(UrlApi + "tanker/get?site=" + Uri.EscapeDataString(site ?? "")));
                var req = new HttpRequestMessage(HttpMethod.Get, builder.Uri);
                req.Content = new StringContent(str, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(req);
                var result = response.Content.ReadAsStringAsync().Result;
                if (result != null && response.IsSuccessStatusCode)
                {
                    res = JsonConvert.DeserializeObject<List<TankerModel>>(result);
                    return res;
                }
                return res;
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                throw;
            }

        }
        /// <summary>
        /// Posts the whole model as JSON and reports the outcome only as 1 or 0, not as the created
        /// record.
        /// </summary>
        public async Task<int> InsertTanker(TankerModel model, string token)
        {
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(90) };
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    DateFormatString = "yyyy-MM-dd"
                };
                // The body is the model's full JSON form, so properties the caller left null are
                // still sent as null.
                var str = JsonConvert.SerializeObject(model);
                client.DefaultRequestHeaders.Add("Authorization", "Bearer" + " " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var builder = new UriBuilder(new Uri(UrlApi + "Tanker/insert"));
                var req = new HttpRequestMessage(HttpMethod.Post, builder.Uri);
                req.Content = new StringContent(str, Encoding.UTF8, "application/json");

                var response = await client.SendAsync(req);
                var result = response.Content.ReadAsStringAsync().Result;
                // Both a success status and a non-empty body are required: a 204, or a 200 with an
                // empty body, yields 0 just as an error status does.
                if (result != null && response.IsSuccessStatusCode && result != "")
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                throw;
            }

        }
        /// <summary>
        /// Same request shape as InsertTanker but sent to Tanker/update, also as a POST; no id goes
        /// in the URL, so the server can identify the record only from the model's own fields.
        /// </summary>
        public async Task<int> UpdateTanker(TankerModel model, string token)
        {
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(90) };
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    DateFormatString = "yyyy-MM-dd"
                };
                var str = JsonConvert.SerializeObject(model);
                client.DefaultRequestHeaders.Add("Authorization", "Bearer" + " " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var builder = new UriBuilder(new Uri(UrlApi + "Tanker/update"));
                var req = new HttpRequestMessage(HttpMethod.Post, builder.Uri);
                req.Content = new StringContent(str, Encoding.UTF8, "application/json");

                var response = await client.SendAsync(req);
                var result = response.Content.ReadAsStringAsync().Result;
                if (result != null && response.IsSuccessStatusCode && result != "")
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                throw;
            }

        }
        /// <summary>
        /// Deletion also posts the full model rather than an id and uses the same 1-or-0 rule and
        /// 90-second limit as the other two writes.
        /// </summary>
        public async Task<int> DeleteTanker(TankerModel model, string token)
        {
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(90) };
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    DateFormatString = "yyyy-MM-dd"
                };
                var str = JsonConvert.SerializeObject(model);
                client.DefaultRequestHeaders.Add("Authorization", "Bearer" + " " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var builder = new UriBuilder(new Uri(UrlApi + "Tanker/delete"));
                var req = new HttpRequestMessage(HttpMethod.Post, builder.Uri);
                req.Content = new StringContent(str, Encoding.UTF8, "application/json");

                var response = await client.SendAsync(req);
                var result = response.Content.ReadAsStringAsync().Result;
                if (result != null && response.IsSuccessStatusCode && result != "")
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                throw;
            }

        }
    }
}

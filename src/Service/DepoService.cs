/*
 * Wraps the depot endpoints of the API whose base URL is the "OnereportAPI" configuration value:
 * listing by site, fetching by id, and insert, update and delete. Each method builds its own
 * HttpClient with a bearer token header, sends a JSON body and maps the reply. The reads return an
 * empty list or a default object on error statuses, and the writes reduce the outcome to 1 or 0.
 * Exceptions from the network or from deserialization are rethrown unchanged.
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
    public class DepoService
    {
        private readonly IConfiguration _config;
        private string UrlApi;

        public DepoService(IConfiguration config)
        {
            _config = config;
            if (_config != null)
            {
                _config = config;
                // Every request path is appended directly to this value, so it must end with a
                // slash.
                UrlApi = _config.GetValue<string>("OnereportAPI");
            }
        }
    
    /// <summary>
    /// Lists the depots of a site. The body is expected to be a bare JSON array. An error status
    /// returns an empty list.
    /// </summary>
    public async Task<List<DepoModel>> get(string site, string token)
        {
            try
            {

                // Each call creates and disposes its own client, so the headers added below apply
                // to this request alone and do not build up across calls.
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(60);


                List<DepoModel> res = new List<DepoModel>();


                var data = "";



                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The site is percent-escaped and a null site becomes an empty value, so "A B" is
                // sent as site=A%20B.
                var inputUrl = new Uri(UrlApi + "Depo/get?site=" + Uri.EscapeDataString(site ?? ""));
                var getUri = new UriBuilder(inputUrl);
                var sendRequest = new HttpRequestMessage(HttpMethod.Get, getUri.Uri);
                // An empty JSON body is attached even to this GET, as in the other calls of this
                // class.
                sendRequest.Content = new StringContent(data, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(sendRequest);
                string responses = response.Content.ReadAsStringAsync().Result;

                if (responses != null)
                {
                    // A 2xx body of "null" deserializes to null rather than to the empty list.
                    if (response.IsSuccessStatusCode)
                    {
                        res = JsonConvert.DeserializeObject<List<DepoModel>>(responses);
                        return res;
                    }
                }


                return res;

            }
            catch (Exception ex)
            {
                string err = ex.Message;
                throw;
            }
        }
        /// <summary>
        /// Fetches one depot. An error status returns a new default DepoModel rather than null,
        /// while an empty success body deserializes to null, so callers should handle both.
        /// </summary>
        public async Task<DepoModel> getbyid(int id, string token)
        {
            try
            {

                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(60);


                DepoModel res = new DepoModel();


                var data = "";



                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The id is an int, so it needs no escaping; id 7 gives getbyid?id=7.
                var inputUrl = new Uri(UrlApi + "Depo/getbyid?id="+id);
                var getUri = new UriBuilder(inputUrl);
                var sendRequest = new HttpRequestMessage(HttpMethod.Get, getUri.Uri);
                sendRequest.Content = new StringContent(data, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(sendRequest);
                string responses = response.Content.ReadAsStringAsync().Result;

                if (responses != null)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // A 2xx body that is a JSON array rather than an object makes this
                        // deserialization throw, and the exception propagates.
                        res = JsonConvert.DeserializeObject<DepoModel>(responses);
                        return res;
                    }
                }


                return res;

            }
            catch (Exception ex)
            {
                string err = ex.Message;
                throw;
            }
        }
        /// <summary>
        /// Posts the whole model as JSON to Depo/insert. It returns 1 only when the status is 2xx
        /// and the body is non-empty, so a 204 No Content or an empty 200 counts as 0.
        /// </summary>
        public async Task<int> InsertDepo(DepoModel model, string token)
        {
            try
            {

                using var client = new HttpClient();
                // The writes allow 90 seconds, against 60 for the reads above.
                client.Timeout = TimeSpan.FromSeconds(90);

                JsonSerializerSettings Jsonconfig = new JsonSerializerSettings()
                {
                    DateFormatString = "yyyy-MM-dd"
                };

                var data = JsonConvert.SerializeObject(model);

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var inputUrl = new Uri(UrlApi + "Depo/insert");
                var getUri = new UriBuilder(inputUrl);
                var sendRequest = new HttpRequestMessage(HttpMethod.Post, getUri.Uri);
                sendRequest.Content = new StringContent(data, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(sendRequest);
                string responses = response.Content.ReadAsStringAsync().Result;
             
                if (responses != null && response.IsSuccessStatusCode && responses != "")
                {
                    return 1;
                }
                else
                {
                    // A 0 covers both non-2xx statuses and empty 2xx bodies; a transport failure
                    // throws instead of returning 0.
                    return 0;
                }
            }
            catch (Exception ex)
            {
                string err = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Uses the same request shape and 1/0 rule as InsertDepo, posted to Depo/update. The
        /// status code and body are not passed back, so a caller cannot tell why a 0 came back.
        /// </summary>
        public async Task<int> UpdateDepo(DepoModel model, string token)
        {
            try
            {

                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(90);

                JsonSerializerSettings Jsonconfig = new JsonSerializerSettings()
                {
                    DateFormatString = "yyyy-MM-dd"
                };

                var data = JsonConvert.SerializeObject(model);

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var inputUrl = new Uri(UrlApi + "Depo/update");
                var getUri = new UriBuilder(inputUrl);
                var sendRequest = new HttpRequestMessage(HttpMethod.Post, getUri.Uri);
                sendRequest.Content = new StringContent(data, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(sendRequest);
                string responses = response.Content.ReadAsStringAsync().Result;

                if (responses != null && response.IsSuccessStatusCode && responses != "")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                string err = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Deletion is a POST carrying the full serialized model rather than an id in the URL, with
        /// the same 1/0 rule as InsertDepo.
        /// </summary>
        public async Task<int> DeleteDepo(DepoModel model, string token)
        {
            try
            {

                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(90);

                JsonSerializerSettings Jsonconfig = new JsonSerializerSettings()
                {
                    DateFormatString = "yyyy-MM-dd"
                };

                var data = JsonConvert.SerializeObject(model);

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var inputUrl = new Uri(UrlApi + "Depo/delete");
                var getUri = new UriBuilder(inputUrl);
                var sendRequest = new HttpRequestMessage(HttpMethod.Post, getUri.Uri);
                sendRequest.Content = new StringContent(data, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(sendRequest);
                string responses = response.Content.ReadAsStringAsync().Result;

                // A 2xx body such as "false" or "0" still returns 1, because only whether the body
                // is empty is tested.
                if (responses != null && response.IsSuccessStatusCode && responses != "")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                string err = ex.Message;
                // After the 90-second limit, HttpClient's timeout reaches callers as a
                // TaskCanceledException.
                throw;
            }
        }
    }
}

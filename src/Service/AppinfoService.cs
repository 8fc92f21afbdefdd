/*
 * Fetches application info records for a site from the API whose base URL is the "OnereportAPI"
 * configuration value. Get sends a GET with a bearer token, takes the "data" member of the JSON
 * reply and deserializes it into AppinfoModel items. It returns an empty list for two error
 * statuses and rethrows any exception.
 */
using BOSSDashboard.Models;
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
    public class AppinfoService
    {
        private readonly IConfiguration _config;
        private string UrlApi;

        public AppinfoService(IConfiguration config)
        {
            _config = config;           
            if (_config != null)
            {
                _config = config;
                // Paths are appended directly to UrlApi, so the configured value needs its
                // trailing slash.
                UrlApi = _config.GetValue<string>("OnereportAPI");
            }
           

        }



        public async Task<List<AppinfoModel>> Get(string Site, string token)
        {
            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(90);

                List<AppinfoModel> _result = new List<AppinfoModel>();

                JsonSerializerSettings Jsonconfig = new JsonSerializerSettings()
                {
                    DateFormatString = "yyyy-MM-dd"
                };
                var data = "";




                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var inputUrl = new Uri(UrlApi + "AppInfo/getappinfobysite?site=" + Site);
                var getUri = new UriBuilder(inputUrl);
                var sendRequest = new HttpRequestMessage(HttpMethod.Get, getUri.Uri);
                sendRequest.Content = new StringContent(data, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(sendRequest);
                string responses = response.Content.ReadAsStringAsync().Result;
                string status = response.StatusCode.ToString();

                // The body is parsed before the status check, so a non-JSON reply throws even on
                // an error status. A reply like {"data":[...]} yields the array text, and a
                // missing data member becomes "null", which deserializes to a null list.
                dynamic jsonObjectResponse = JsonConvert.DeserializeObject(responses);
                string Results = JsonConvert.SerializeObject(jsonObjectResponse.data);

                // Only InternalServerError and NotFound are matched by name; other non-success
                // codes such as Unauthorized still reach deserialization.
                if (status == "InternalServerError" || status == "NotFound" || status == null)
                {
                    return _result;
                }
                else
                {

                    _result = JsonConvert.DeserializeObject<List<AppinfoModel>>(Results);
                    return _result;

                }




            }
            catch (Exception ex)
            {
                string err = ex.Message;
                // throw; rethrows with the original stack trace, so callers see the HttpClient or
                // Json.NET exception unchanged.
                throw;
            }
        }
    }
}

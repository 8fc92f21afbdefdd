/*
 * Client that looks up one user on the same remote API, reading the base address from OnereportAPI
 * when the service is built. GetUsers creates its own HttpClient, sends an authenticated GET and
 * maps a successful reply to Users.
 */
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using BOSSDashboard.ServiceModel.Model;

namespace BOSSDashboard.Service
{
    public class UserService
    {
        private readonly IConfiguration _config;
        /// <summary>
        /// Null when config is null. The URI string built in GetUsers then has no scheme, and new
        /// Uri throws.
        /// </summary>
        private string UrlApi;
        public UserService(IConfiguration config)
        {
            _config = config;
            if (_config != null)
            {
                _config = config;
                UrlApi = _config.GetValue<string>("OnereportAPI");
            }
        }

        /// <summary>
        /// Fetches a user by email and site, passed as path segments. An error status returns an
        /// empty Users object rather than null, and other failures propagate.
        /// </summary>
        public async Task<Users> GetUsers(string email,string site, string token)
        {
            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(90);

                Users result = new Users();
                var settingsJson = new Newtonsoft.Json.JsonSerializerSettings
                {
                    DateFormatString = "yyyy-MM-dd"
                };
                string json = "";

                // The token goes out as a Bearer Authorization header on this request only.
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                // email and site are inserted as path segments exactly as given, so email "x" and
                // site "y" give base + "users/x/y".
                var uriBuilder = new UriBuilder(new Uri(UrlApi + "users/" + email +"/" + site));
                var request = new HttpRequestMessage(HttpMethod.Get, uriBuilder.Uri);
                // The GET carries an empty body labelled as JSON.
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.SendAsync(request);

                var content = response.Content.ReadAsStringAsync().Result;
                var statusCode = response.StatusCode.ToString();

                // Any status outside 200–299 returns the empty Users created above.
                if (!response.IsSuccessStatusCode || statusCode == null)
                {
                    return result;
                }

                // A body of the JSON literal null gives a null result instead of the empty Users.
                result = JsonConvert.DeserializeObject<Users>(content);
                return result;
            }
            catch (Exception ex)
            {
                var errMessage = ex.Message;
                throw;
            }
        }
    }
}

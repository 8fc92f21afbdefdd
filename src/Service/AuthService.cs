/*
 * Signs a user in against the API whose base URL is the "OnereportAPI" configuration value.
 * LoginAsync posts the LoginWebboss object as JSON to auth/loginwebboss and deserializes the reply
 * into LoginData. An InternalServerError reply leaves a new, empty LoginData as the result.
 */
using BOSSDashboard.Models;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BOSSDashboard.Service
{
    public class AuthService
    {
        private readonly IConfiguration _config;
        private string UrlApi;

        public AuthService(IConfiguration config)
        {
            _config = config;
           
            if (_config != null)
            {
                _config = config;
                UrlApi = _config.GetValue<string>("OnereportAPI");
            }
        }
        public async Task<LoginData> LoginAsync(LoginWebboss login)
        {
            try
            {

                using var client = new HttpClient();
                // No bearer header is added here; the request carries only the serialized login
                // body.
                client.Timeout = TimeSpan.FromSeconds(60);


                LoginData responselogin = new LoginData();


                var datalogin = JsonConvert.SerializeObject(login);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var inputUrl = new Uri(UrlApi + "auth/loginwebboss");
                var getUri = new UriBuilder(inputUrl);
                var sendRequest = new HttpRequestMessage(HttpMethod.Post, getUri.Uri);
                sendRequest.Content = new StringContent(datalogin, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(sendRequest);
                string responses = response.Content.ReadAsStringAsync().Result;

                // Every status except InternalServerError is deserialized, including Unauthorized
                // or BadRequest, so a rejected login's body is still mapped onto LoginData and the
                // caller must inspect its fields.
                if (responses != null)
                {
                    if (response.StatusCode.ToString() != "InternalServerError")
                    {
                        responselogin = JsonConvert.DeserializeObject<LoginData>(responses);
                        return responselogin;
                    }
                }


                return responselogin;

            }
            catch (Exception ex)
            {
                string err = ex.Message;
                throw;
            }
        }
    }
}

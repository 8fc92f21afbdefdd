/*
 * Sends password changes to two HTTP services as JSON POST requests and reports the outcome as a
 * bool. The constructor reads the base URLs from configuration and the email, token, site value
 * and cookie from the current session, so it must run inside a request that has session enabled.
 * UbahPassword posts to the API base plus "Employee/Password" with the session cookie attached.
 * UpdatePasswordBoss posts to the OnereportAPI base plus "auth/updatepasswebboss" without that
 * cookie. Each call builds its own HttpClient with a 30-second timeout and turns any exception
 * into false.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BOSSDashboard.Models;
using BOSSDashboard.ServiceModel.Model;
using Newtonsoft.Json;

namespace BOSSDashboard.Data
{
    public class AuthHelper
    {
        private readonly IConfiguration _config;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private string UrlApi;
        private string Email;
        private string token;
        private string SiteValue;
        private string Cookie;
        private string UrlOneReport;
        private string Token;
        /// <summary>
        /// Resolved from the current HttpContext on every access, so reading it when HttpContext is
        /// null throws.
        /// </summary>
        private ISession _session => _httpContextAccessor.HttpContext.Session;
        public AuthHelper(IConfiguration config, IHttpContextAccessor httpContextAccessor)
        {
            _config = config;
            _httpContextAccessor = httpContextAccessor;
            // When config is null every field stays null. A later call then builds its Uri from
            // the relative path alone, new Uri throws, and the method returns false from its
            // catch.
            if(_config!=null)
            {
                UrlApi = _config.GetValue<string>("API");
                // Session values are copied once here, so this instance does not see later changes
                // to the session.
                Email = _session.GetString("Email");
                token = _session.GetString("Token");
                SiteValue = _session.GetString("SiteValue");
                Cookie = _session.GetString("cookies");
                UrlOneReport =_config.GetValue<string>("OnereportAPI");

            }
            
        }
        /// <summary>
        /// Returns false for an error status or an exception.
        /// </summary>
        public async Task<bool> UbahPassword(ChangePassword changePassword)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                {
                    var json = JsonConvert.SerializeObject(changePassword);
                    // TryAddWithoutValidation passes the stored cookie string as it is, instead of
                    // parsing it as a header value.
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Cookie", Cookie);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // Plain concatenation adds no separator, so the configured base must end in a
                    // slash: a base ending in /api/ gives /api/Employee/Password.
                    var uri = new UriBuilder(new Uri(UrlApi + "Employee/Password"));
                    var request = new HttpRequestMessage(HttpMethod.Post, uri.Uri);
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.SendAsync(request);
                    var responseBody = response.Content.ReadAsStringAsync().Result;
                    var status = response.StatusCode.ToString();
                    // Success rests on IsSuccessStatusCode alone: a 204 gives true, and a 400 or
                    // 500 gives false.
                    if (status == null || !response.IsSuccessStatusCode || status == "")
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }

                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                return false;
            }

        }
        public async Task<bool> UpdatePasswordBoss(UpdatePasswordWebboss changePassword)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                {
                    JsonSerializerSettings dateformat = new JsonSerializerSettings();
                    // Any DateTime in the payload is written as year-month-day only, with the time
                    // part dropped.
                    dateformat.DateFormatString = "yyyy-MM-dd";
                    var json = JsonConvert.SerializeObject(changePassword, dateformat);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var uri = new UriBuilder(new Uri(UrlOneReport + "auth/updatepasswebboss"));
                    var request = new HttpRequestMessage(HttpMethod.Post, uri.Uri);
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.SendAsync(request);
                    var DataResult = response.Content.ReadAsStringAsync().Result;
                    // An error status or an empty body is failure.
                    if (DataResult == null || !response.IsSuccessStatusCode || DataResult == "")
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }

                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                return false;
            }

        }
    }
}

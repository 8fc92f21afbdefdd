/*
 * Reads employee and operator data from the same configured REST API as the other services, with
 * each method opening its own HttpClient that uses a 90-second timeout and the caller's bearer
 * token. Unlike the dongle calls, bodies are deserialized directly into the target type with no
 * envelope. A result counts as usable when the body is non-empty and the status is anything but
 * 404, and otherwise a fresh empty object or list is returned. Lookups by operator number or id
 * use POST with query parameters and an empty body, while the schedule query posts a serialized
 * ReportFilter.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using BOSSDashboard.Models;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using BOSSDashboard.ServiceModel.Response;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using BOSSDashboard.ServiceModel.Model;

namespace BOSSDashboard.Service
{
    public class EmployeeService
    {
        private readonly IConfiguration _config;
        private string UrlApi { get; set; }
        public EmployeeService(IConfiguration config)
        {
            _config = config;
            if (_config != null)
            {
                _config = config;
                UrlApi = _config.GetValue<string>("OnereportAPI");
            }
        }

        /// <summary>
        /// Returns the employees of a site, or an empty list on a 404 or an empty body.
        /// </summary>
        public async Task<List<DataEmployee>> GetEmployeeSite(string Site, string token)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(90) })
                {
                    List<DataEmployee> _Employee = new List<DataEmployee>();
                    string json = "";
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // The site is added as a raw path segment without escaping, so a value with a
                    // slash or space changes or breaks the address.
                    var _uri = new UriBuilder(new Uri(UrlApi + "employee/" + Site));
                    var content = new HttpRequestMessage(HttpMethod.Get, _uri.Uri);
                    content.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var result = await client.SendAsync(content);
                    var data = result.Content.ReadAsStringAsync().Result;
                    // Comparing the enum name to "NotFound" excludes only status 404. A 500 with
                    // an error body still goes to the deserializer, which may throw.
                    if (data != null && (result.StatusCode.ToString() != "NotFound" && data != ""))
                    {
                        // A body of literal "null" makes DeserializeObject return null, so callers
                        // can receive null instead of the empty list.
                        _Employee = JsonConvert.DeserializeObject<List<DataEmployee>>(data);
                        return _Employee;
                    }
                    return _Employee;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Fetches one operator by operator number and site. There is no try block here, so request
        /// and parsing exceptions reach the caller unlogged.
        /// </summary>
        public async Task<Operator> GetEmployee(string operatornumber, string site, string token)
        {
            using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(90) })
            {
                Operator _Operator = new Operator();
                string json = "";
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Both query values are concatenated unescaped, so an "&" or "=" inside the
                // operator number or site would split into extra parameters.
                var _uri = new UriBuilder(new Uri(UrlApi + "employee/getemployeedata" + "?" + "operatornumber=" + operatornumber + "&" + "site=" + site));
                var content = new HttpRequestMessage(HttpMethod.Post, _uri.Uri);
                content.Content = new StringContent(json, Encoding.UTF8, "application/json");
                var result = await client.SendAsync(content);
                var data = result.Content.ReadAsStringAsync().Result;
                if (data != null && (result.StatusCode.ToString() != "NotFound" && data != ""))
                {
                    _Operator = JsonConvert.DeserializeObject<Operator>(data);
                    return _Operator;
                }
                return _Operator;
            }
        }
        /// <summary>
        /// Same lookup as GetEmployee but keyed by numeric id; a 404 or empty body yields a blank
        /// Operator.
        /// </summary>
        public async Task<Operator> GetEmployeeById(int id, string site, string token)
        {
            using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(90) })
            {
                Operator _Operator = new Operator();
                string json = "";
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var _uri = new UriBuilder(new Uri(UrlApi + "employee/getemployeedatabyid" + "?" + "id=" + id + "&" + "site=" + site));
                var content = new HttpRequestMessage(HttpMethod.Post, _uri.Uri);
                content.Content = new StringContent(json, Encoding.UTF8, "application/json");
                var result = await client.SendAsync(content);
                var data = result.Content.ReadAsStringAsync().Result;
                if (data != null && (result.StatusCode.ToString() != "NotFound" && data != ""))
                {
                    _Operator = JsonConvert.DeserializeObject<Operator>(data);
                    return _Operator;
                }
                return _Operator;
            }
        }
        /// <summary>
        /// Posts the report filter as JSON and returns the operator schedule rows, or an empty list
        /// on a 404 or an empty body.
        /// </summary>
        public async Task<List<OperatorData>> GetOperatorSchedule(ReportFilter ReportFilter, string token)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(90) })
                {
                    List<OperatorData> _OperatorData = new List<OperatorData>();
                    // The filter's dates go out date-only, so any time component in its DateTime
                    // fields does not reach the schedule query.
                    var settings = new JsonSerializerSettings { DateFormatString = "yyyy-MM-dd" };
                    string json = JsonConvert.SerializeObject(ReportFilter, settings);

                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    var _uri = new UriBuilder(new Uri(UrlApi + "employee/getoperatorschedule"));
                    var content = new HttpRequestMessage(HttpMethod.Post, _uri.Uri);
                    content.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    var result = await client.SendAsync(content);
                    var data = result.Content.ReadAsStringAsync().Result;
                    if (data != null && (result.StatusCode.ToString() != "NotFound" && data != ""))
                    {
                        _OperatorData = JsonConvert.DeserializeObject<List<OperatorData>>(data);
                        return _OperatorData;
                    }
                    return _OperatorData;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}

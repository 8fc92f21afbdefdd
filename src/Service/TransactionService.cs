/*
 * Client for a remote report API whose base address is read from the OnereportAPI configuration
 * key when the service is built. Each method creates its own HttpClient, serializes its input with
 * Newtonsoft.Json using yyyy-MM-dd dates, and sends one request to a path appended to that base.
 * It then turns the reply into models. The base address is the only shared state, and methods that
 * take a token send it as a Bearer Authorization header. Failure handling differs by method:
 * GetTransaksi turns every error into an empty list, while the others rethrow exceptions and
 * return a default result only on some error statuses.
 */
using BOSSDashboard.Models;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using BOSSDashboard.ServiceModel.Model;

namespace BOSSDashboard.Service
{
    public class TransactionService
    {
        private readonly IConfiguration _config;
        /// <summary>
        /// Paths are appended by plain concatenation, so this value must end with a slash. It stays
        /// null when config is null; the string passed to new Uri then lacks a scheme, and the
        /// constructor throws in every method.
        /// </summary>
        private string UrlApi;
        /// <summary>
        /// The base URL is read once here. Methods never read configuration again, so a changed
        /// setting takes effect only in a new instance.
        /// </summary>
        public TransactionService(IConfiguration config)
        {
            _config = config;
            if (_config != null)
            {
                _config = config;
                UrlApi = _config.GetValue<string>("OnereportAPI");
            }
        }


        /// <summary>
        /// Posts the filter to report/gettransactionshistorysk and returns the parsed list. Only
        /// the InternalServerError and NotFound statuses return the empty list. Any other status
        /// sends the body on to deserialization, which throws if the body is not a JSON array.
        /// Exceptions are rethrown unchanged.
        /// </summary>
        public async Task<List<Transactions>> GetTransaksix(ReportFilter ReportFilter)
        {
            try
            {
                using var client = new HttpClient();
                // A reply slower than 90 seconds surfaces as TaskCanceledException, which this
                // method's catch rethrows.
                client.Timeout = TimeSpan.FromSeconds(90);
                List<Transactions> _Transactions = new List<Transactions>();
                // Dates in the filter serialize as yyyy-MM-dd, so any time of day is dropped
                // before the server sees it. A DateTime of 2 PM on some day goes out as that day's
                // date alone.
                var settingsJson = new Newtonsoft.Json.JsonSerializerSettings {
                    DateFormatString = "yyyy-MM-dd"
                };
                string json = JsonConvert.SerializeObject(ReportFilter, settingsJson);

                // Asks for a JSON reply. The header is set on this client only, which is disposed
                // at the end of the method.
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                var uriBuilder = new UriBuilder(new Uri(UrlApi + "report/gettransactionshistorysk"));
                var request = new HttpRequestMessage(HttpMethod.Post, uriBuilder.Uri);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.SendAsync(request);

                var content = response.Content.ReadAsStringAsync().Result;
                // The status is compared by its enum name: HttpStatusCode.NotFound gives
                // "NotFound" and a 500 gives "InternalServerError".
                var statusCode = response.StatusCode.ToString();

                if (statusCode == "InternalServerError" ||
                    statusCode == "NotFound" || statusCode == null)
                {
                    return _Transactions;
                }

                // A body of the JSON literal null deserializes to null, so callers can get null
                // instead of an empty list.
                _Transactions = JsonConvert.DeserializeObject<List<Transactions>>(content);
                return _Transactions;
            }
            catch (Exception ex)
            {
                var errMessage = ex.Message;
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
        /// <summary>
        /// Sends the same request as GetTransaksix but never throws. A null filter, any non-success
        /// status, an empty body, an HTTP error, a timeout or any other exception is logged to the
        /// console and yields an empty list.
        /// </summary>
        public async Task<List<Transactions>> GetTransaksi(ReportFilter ReportFilter)
        {
            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(90);
                List<Transactions> _Transactions = new List<Transactions>();
                // check null 
                if (ReportFilter == null)
                {
                    Console.WriteLine("ReportFilter is null");
                    return _Transactions;
                }
                var settingsJson = new Newtonsoft.Json.JsonSerializerSettings
                {
                    DateFormatString = "yyyy-MM-dd"
                };
                string json = JsonConvert.SerializeObject(ReportFilter, settingsJson);

                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                var uriBuilder = new UriBuilder(new Uri(UrlApi + "report/gettransactionshistorysk"));
                var request = new HttpRequestMessage(HttpMethod.Post, uriBuilder.Uri)
                {
                    Content = new StringContent(json, Encoding.UTF8, "application/json")
                };

                var response = await client.SendAsync(request);

                // Any status outside 200–299 stops here, while GetTransaksix stops only on 500 and
                // 404.
                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                    return _Transactions;
                }

                // Awaited rather than read through .Result, so no thread waits on the body.
                var content = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(content))
                {
                    Console.WriteLine("Response is empty");
                    return _Transactions;
                }

                // Deserialization errors fall to the general catch below and become an empty list.
                // A body of the JSON literal null still returns null.
                _Transactions = JsonConvert.DeserializeObject<List<Transactions>>(content);
                return _Transactions;
            }
            catch (HttpRequestException ex)
            {
                Console.WriteLine("HTTP Request Error: " + ex.Message);
                return new List<Transactions>();
            }
            catch (TaskCanceledException ex)
            {
                Console.WriteLine("Request Timeout: " + ex.Message);
                return new List<Transactions>();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unexpected Error: " + ex.Message);
                return new List<Transactions>();
            }
        }

        /// <summary>
        /// Fetches one correction record, with the transaction number and site as query parameters.
        /// A non-success status or an empty body returns a new koreksi with default values rather
        /// than null. Exceptions are rethrown.
        /// </summary>
        public async Task<Models.koreksi> GetKoreksi(string transactionnumber, string site)
        {
            try
            {
                using var client = new HttpClient();
                // Allows 120 seconds, longer than the 90 used by the report list calls.
                client.Timeout = TimeSpan.FromSeconds(120);

                BOSSDashboard.Models.koreksi _koreksi = new BOSSDashboard.Models.koreksi();
                // Serializing the empty string gives the two-character JSON text "", which goes
                // out as the body of the GET.
                string json = JsonConvert.SerializeObject("");

                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                var uriBuilder = new UriBuilder(new Uri(UrlApi + "report/getkoreksibyTransactions?transactionnumber=" + transactionnumber + "&site=" + site));
                var request = new HttpRequestMessage(HttpMethod.Get, uriBuilder.Uri);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(request);

                var content = response.Content.ReadAsStringAsync().Result;
                var statusCode = response.StatusCode.ToString();

                // Deserializes only for a 2xx status with a non-empty body. Otherwise the
                // default-valued instance created above is returned.
                if (content != null && (response.IsSuccessStatusCode && content != ""))
                {
                    _koreksi = JsonConvert.DeserializeObject<BOSSDashboard.Models.koreksi>(content);
                    return _koreksi;
                }

                return _koreksi;
            }
            catch (Exception ex)
            {
                var errMessage = ex.Message;
                throw;
            }
        }


        /// <summary>
        /// Posts the filter with a bearer token to TransactionPpob/gettransactions. The reply is an
        /// envelope whose data property holds the list. The body is parsed as a dynamic object,
        /// data is turned back into JSON text, and that text is parsed into the typed list. For
        /// example, {"data":[{...}]} becomes "[{...}]" before the typed parse.
        /// </summary>
        public async Task<List<Transactionsppob>> GetTransaksiPPOB(ReportFilter ReportFilter,string token)
        {
            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(120);
                List<Transactionsppob> _Transactions = new List<Transactionsppob>();
                var settingsJson = new Newtonsoft.Json.JsonSerializerSettings
                {
                    DateFormatString = "yyyy-MM-dd"
                };
                string json = JsonConvert.SerializeObject(ReportFilter, settingsJson);

                // The token is added to this client's default headers, so every request it sends
                // carries it.
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                var uriBuilder = new UriBuilder(new Uri(UrlApi + "TransactionPpob/gettransactions"));
                var request = new HttpRequestMessage(HttpMethod.Post, uriBuilder.Uri);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.SendAsync(request);

                var content = response.Content.ReadAsStringAsync().Result;
                var statusCode = response.StatusCode.ToString();

                // Parsing happens before the status check, so a 500 or 404 whose body is not JSON
                // throws here instead of returning the empty list.
                dynamic datas = JsonConvert.DeserializeObject<object>(content);

                // If the body is empty, datas is null, and data comes out null. A JSON object
                // without a data property also gives null. Either way this yields the text "null",
                // which later deserializes to a null list.
                var datajson = JsonConvert.SerializeObject(datas?.data);
                        
                // Only these two statuses return the empty list. Other error statuses still go
                // through the typed parse below.
                if (statusCode == "InternalServerError" ||
                    statusCode == "NotFound" || statusCode == null)
                {
                    return _Transactions;
                }

                _Transactions = JsonConvert.DeserializeObject<List<Transactionsppob>>(datajson);
                return _Transactions;
            }
            catch (Exception ex)
            {
                var errMessage = ex.Message;
                throw;
            }
        }


        /// <summary>
        /// Gets one PPOB transaction by id through the query string and unwraps the data property
        /// the same way GetTransaksiPPOB does. A 500 or 404 returns a new empty Transactionsppob.
        /// Other failures propagate.
        /// </summary>
        public async Task<Transactionsppob> GetTransaksiPPOBById(int id, string token)
        {
            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(120);

                Transactionsppob _Transactions = new Transactionsppob();

                var settingsJson = new Newtonsoft.Json.JsonSerializerSettings
                {
                    DateFormatString = "yyyy-MM-dd"
                };
                // The GET is sent with an empty body labelled as JSON.
                string json = "";

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                // The int id is its own string form in the URL, so id 42 gives
                // "TransactionPpob/getbyid?id=42".
                var uriBuilder = new UriBuilder(new Uri(UrlApi + "TransactionPpob/getbyid?id=" + id.ToString()));
                var request = new HttpRequestMessage(HttpMethod.Get, uriBuilder.Uri);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.SendAsync(request);

                var content = response.Content.ReadAsStringAsync().Result;
                var statusCode = response.StatusCode.ToString();

                dynamic datas = JsonConvert.DeserializeObject<object>(content);

                var datajson = JsonConvert.SerializeObject(datas?.data);

                if (statusCode == "InternalServerError" ||
                    statusCode == "NotFound" || statusCode == null)
                {
                    return _Transactions;
                }

                // When data is missing, the text "null" deserializes to null, not to the empty
                // instance.
                _Transactions = JsonConvert.DeserializeObject<Transactionsppob>(datajson);
                return _Transactions;
            }
            catch (Exception ex)
            {
                var errMessage = ex.Message;
                throw;
            }
        }


        /// <summary>
        /// Same flow and status handling as GetTransaksix, posting instead to
        /// report/gettransactionshistoryskterra.
        /// </summary>
        public async Task<List<Transactions>> GetTransaksiTerra(ReportFilter ReportFilter)
        {
            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(90);
                List<Transactions> _Transactions = new List<Transactions>();
                var settingsJson = new Newtonsoft.Json.JsonSerializerSettings
                {
                    DateFormatString = "yyyy-MM-dd"
                };
                string json = JsonConvert.SerializeObject(ReportFilter, settingsJson);

                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                var uriBuilder = new UriBuilder(new Uri(UrlApi + "report/gettransactionshistoryskterra"));
                var request = new HttpRequestMessage(HttpMethod.Post, uriBuilder.Uri);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.SendAsync(request);

                var content = response.Content.ReadAsStringAsync().Result;
                var statusCode = response.StatusCode.ToString();

                // As in GetTransaksix, other error statuses reach the list parse and can throw
                // there.
                if (statusCode == "InternalServerError" ||
                    statusCode == "NotFound" || statusCode == null)
                {
                    return _Transactions;
                }

                _Transactions = JsonConvert.DeserializeObject<List<Transactions>>(content);
                return _Transactions;
            }
            catch (Exception ex)
            {
                var errMessage = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Submits partner input with the bearer token. It returns 0 on an error status and 1 on a
        /// success status, without reading the response body.
        /// </summary>
        public async Task<int> UpdateTerra(TerraInput terra, string token)
        {
            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(90);
                List<Transactions> _Transactions = new List<Transactions>();
                var settingsJson = new Newtonsoft.Json.JsonSerializerSettings
                {
                    DateFormatString = "yyyy-MM-dd"
                };
                // The TerraInput goes out with dates as yyyy-MM-dd.
                string json = JsonConvert.SerializeObject(terra, settingsJson);

                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                var uriBuilder = new UriBuilder(new Uri(UrlApi + "transactions/inputterra"));
                var request = new HttpRequestMessage(HttpMethod.Post, uriBuilder.Uri);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");

                // Transport errors and timeouts do not map to 0. They rethrow from the catch
                // below.
                var response = await client.SendAsync(request);

                var content = response.Content.ReadAsStringAsync().Result;
                var statusCode = response.StatusCode.ToString();

                // Any 2xx counts as success, whatever the body says.
                if (!response.IsSuccessStatusCode)
                {
                    return 0;
                }

                return 1;
            }
            catch (Exception ex)
            {
                var errMessage = ex.Message;
                throw;
            }
        }

    }
}

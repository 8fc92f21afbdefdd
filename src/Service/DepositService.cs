/*
 * Calls a remote reporting API for deposit, limit, correction and shortfall data, using a base
 * address read once from the "OnereportAPI" configuration key. Each public method creates its own
 * HttpClient with its own timeout. It serializes the filter argument to JSON with dates written as
 * yyyy-MM-dd, sends it to a path appended to the base address, and deserializes the JSON reply
 * into the model type. A failed status or an empty body gives an empty list or a freshly
 * constructed object rather than an exception, while transport, timeout and parse errors are
 * rethrown to the caller. The base address is the only state the methods share.
 */
#pragma warning disable 649,CS0168,CS1717
namespace BOSSDashboard.Service
{
    #region dependencies 
    using System;
    using System.Text;
    using System.Collections.Generic;
    using Microsoft.Extensions.Configuration;
    using BOSSDashboard.ServiceModel.Model.FilteringReport;
    using BOSSDashboard.ServiceModel.Model;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using Newtonsoft.Json;
    using static BOSSDashboard.ServiceModel.Response.DepositDto;
    #endregion

    public class DepositService
    {
        private readonly IConfiguration _config;
        /// <summary>
        /// Relative paths are concatenated directly onto this value, so the configured base must
        /// end with "/" for "deposit/getdeposit" to form a new path segment instead of merging with
        /// the last one.
        /// </summary>
        private string UrlApi;
        public DepositService(IConfiguration config)
        {
            _config = config;
            // With a null configuration, UrlApi stays null, so every call builds a Uri from the
            // bare relative path and throws UriFormatException, which the catch blocks rethrow.
            if (_config != null)
            {
                _config = config;
                // GetValue returns null when the key is absent, which leads to the same
                // UriFormatException on the first request.
                UrlApi = _config.GetValue<string>("OnereportAPI");

            }
        }

        #region getlimitasi 30-03-23
        public async System.Threading.Tasks.Task<List<LimitasiData>> getlimitasidata(FilterLimitasi filter, string token)
        {
            try
            {
                // The 300-second timeout is the longest in the class; the other methods use 120 or
                // 90 seconds. A timeout surfaces as a TaskCanceledException through the rethrow
                // below.
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(300) })
                {
                    List<LimitasiData> _LimitasiData = new List<LimitasiData>();
                    var jsonSerializerSettings = new JsonSerializerSettings();
                    // DateFormatString controls how DateTime properties of the filter are written,
                    // so any time-of-day part is dropped before the server sees it.
                    jsonSerializerSettings.DateFormatString = "yyyy-MM-dd";
                    string JsonStr = JsonConvert.SerializeObject(filter, jsonSerializerSettings);
                    // Only this method and GetKoreksiMultipos add a bearer token; the other
                    // endpoints are called without an Authorization header.
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var builder = new UriBuilder(new Uri(UrlApi + "limitasi/getlimitasidataoperator"));
                    var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri);
                    request.Content = new StringContent(JsonStr, Encoding.UTF8, "application/json");
                    var res = await client.SendAsync(request);
                    var output = res.Content.ReadAsStringAsync().Result;
                    // Deserialization is attempted only for a success status with a non-empty
                    // body. For example, a 404 or a 200 with an empty body returns the empty list
                    // created above. A body of literal "null" passes this check and makes the
                    // method return null.
                    if (output != null && (res.IsSuccessStatusCode && output != ""))
                    {
                        // The reply must be a top-level JSON array; a JSON object here raises a
                        // JsonSerializationException, which reaches the caller.
                        _LimitasiData = JsonConvert.DeserializeObject<List<LimitasiData>>(output);
                        return _LimitasiData;
                    }
                    return _LimitasiData;
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                // A bare throw keeps the original exception type and stack trace, so callers see
                // the HttpRequestException, TaskCanceledException or Json exception as raised.
                throw;
            }
        }
        #endregion

        #region GetSetoran 12-05-23
        /// <summary>
        /// Follows the same request, check and deserialize sequence as getlimitasidata, but posts a
        /// ReportFilter to deposit/getdeposit with a 120-second timeout and sends no token.
        /// </summary>
        public async System.Threading.Tasks.Task<List<deposit>> GetSetoran(ReportFilter ReportFilter)
        {
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(120) })
                {
                    List<deposit> deposit = new List<deposit>();
                    var jsonSerializerSettings = new JsonSerializerSettings();
                    jsonSerializerSettings.DateFormatString = "yyyy-MM-dd";
                    string JsonStr = JsonConvert.SerializeObject(ReportFilter, jsonSerializerSettings);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var builder = new UriBuilder(new Uri(UrlApi + "deposit/getdeposit"));
                    var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri);
                    request.Content = new StringContent(JsonStr, Encoding.UTF8, "application/json");
                    var res = await client.SendAsync(request);
                    var output = res.Content.ReadAsStringAsync().Result;
                    if (output != null && (res.IsSuccessStatusCode && output != ""))
                    {
                        deposit = JsonConvert.DeserializeObject<List<deposit>>(output);
                        return deposit;
                    }
                    return deposit;
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                throw;
            }
        }
        #endregion

        #region GetSetoran By id 12-05-23
        /// <summary>
        /// This overload fetches one record by posting to deposit/getsetoranbysite with the
        /// identifiers in the query string. On failure it returns a default deposit object rather
        /// than null.
        /// </summary>
        public async System.Threading.Tasks.Task<deposit> GetSetoran(string setoranid, string site)
        {
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(120) })
                {
                    deposit deposit = new deposit();
                    var jsonSerializerSettings = new JsonSerializerSettings();
                    jsonSerializerSettings.DateFormatString = "yyyy-MM-dd";
                    // No filter is serialized here; an empty JSON-typed body is posted, and the
                    // identifiers travel only in the URL.
                    string JsonStr = "";
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // setoranid and site are inserted as given, so they must already be URL-safe.
                    // A value containing "&" or "#" would change the query that the server
                    // receives.
                    var builder = new UriBuilder(new Uri(UrlApi + "deposit/getsetoranbysite?nosetoran=" + setoranid + "&site=" + site));
                    var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri);
                    request.Content = new StringContent(JsonStr, Encoding.UTF8, "application/json");
                    var res = await client.SendAsync(request);
                    var output = res.Content.ReadAsStringAsync().Result;
                    if (output != null && (res.IsSuccessStatusCode && output != ""))
                    {
                        // Unlike the list methods, this expects the reply to be a single JSON
                        // object.
                        deposit = JsonConvert.DeserializeObject<deposit>(output);
                        return deposit;
                    }
                    return deposit;
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                throw;
            }
        }
        #endregion

        #region GetKoreksi 23-05-23
        /// <summary>
        /// Posts the ReportFilter to deposit/getkoreksi and maps the array reply onto the
        /// Models.koreksi type, returning an empty list on a failed or empty response.
        /// </summary>
        public async System.Threading.Tasks.Task<List<BOSSDashboard.Models.koreksi>> GetKoreksi(ReportFilter ReportFilter)
        {
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(120) })
                {
                    List<BOSSDashboard.Models.koreksi> _koreksi = new List<BOSSDashboard.Models.koreksi>();
                    var jsonSerializerSettings = new JsonSerializerSettings();
                    jsonSerializerSettings.DateFormatString = "yyyy-MM-dd";
                    string JsonStr = JsonConvert.SerializeObject(ReportFilter, jsonSerializerSettings);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var builder = new UriBuilder(new Uri(UrlApi + "deposit/getkoreksi"));
                    var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri);
                    request.Content = new StringContent(JsonStr, Encoding.UTF8, "application/json");
                    var res = await client.SendAsync(request);
                    var output = res.Content.ReadAsStringAsync().Result;
                    if (output != null && (res.IsSuccessStatusCode && output != ""))
                    {
                        _koreksi = JsonConvert.DeserializeObject<List<BOSSDashboard.Models.koreksi>>(output);
                        return _koreksi;
                    }
                    return _koreksi;
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                throw;
            }
        }
        #endregion

        #region GetKurangSetor 23-05-23
        /// <summary>
        /// Takes a FilterDeposit instead of a ReportFilter and posts it to
        /// deposit/GetLessDepositDebt. The empty-list fallback matches the other list methods.
        /// </summary>
        public async System.Threading.Tasks.Task<List<lessdepositdebt>> GetKurangSetor(FilterDeposit ReportFilter)
        {
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(120) })
                {
                    List<lessdepositdebt> deposit = new List<lessdepositdebt>();
                    var jsonSerializerSettings = new JsonSerializerSettings();
                    jsonSerializerSettings.DateFormatString = "yyyy-MM-dd";
                    string JsonStr = JsonConvert.SerializeObject(ReportFilter, jsonSerializerSettings);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var builder = new UriBuilder(new Uri(UrlApi + "deposit/GetLessDepositDebt"));
                    var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri);
                    request.Content = new StringContent(JsonStr, Encoding.UTF8, "application/json");
                    var res = await client.SendAsync(request);
                    var output = res.Content.ReadAsStringAsync().Result;
                    if (output != null && (res.IsSuccessStatusCode && output != ""))
                    {
                        deposit = JsonConvert.DeserializeObject<List<lessdepositdebt>>(output);
                        return deposit;
                    }
                    return deposit;
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                throw;
            }
        }
        #endregion

        #region GetKurangSetorById 23-05-23
        /// <summary>
        /// Looks up one shortfall record by numeric id with a GET request and a shorter 90-second
        /// timeout. It returns a default lessdepositdebt when the response is unsuccessful or
        /// empty.
        /// </summary>
        public async System.Threading.Tasks.Task<lessdepositdebt> GetKurangSetorById(int id)
        {
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(90) })
                {
                    lessdepositdebt deposit = new lessdepositdebt();
                    var jsonSerializerSettings = new JsonSerializerSettings();
                    jsonSerializerSettings.DateFormatString = "yyyy-MM-dd";
                    string JsonStr = "";
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // The id forms the last path segment; for id 15 the path ends in
                    // "deposit/GetLessDepositDebtById/15".
                    var builder = new UriBuilder(new Uri(UrlApi + "deposit/GetLessDepositDebtById/" + id));
                    var request = new HttpRequestMessage(HttpMethod.Get, builder.Uri);
                    // An empty JSON-typed body is attached even though the method is GET.
                    request.Content = new StringContent(JsonStr, Encoding.UTF8, "application/json");
                    var res = await client.SendAsync(request);
                    var output = res.Content.ReadAsStringAsync().Result;
                    if (output != null && (res.IsSuccessStatusCode && output != ""))
                    {
                        deposit = JsonConvert.DeserializeObject<lessdepositdebt>(output);
                        return deposit;
                    }
                    return deposit;
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                throw;
            }
        }
        #endregion

        #region GetKoreksiMultipos 07-03-23
        /// <summary>
        /// Posts the ReportFilter with a bearer token to TransactionPpob/getcorrectionppob. The
        /// reply here is an object whose "data" property holds the array, so it is unwrapped before
        /// the typed deserialization.
        /// </summary>
        public async System.Threading.Tasks.Task<List<BOSSDashboard.Models.correctionhistoryppob>> GetKoreksiMultipos(ReportFilter ReportFilter, string token)
        {
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(120) })
                {
                    List<BOSSDashboard.Models.correctionhistoryppob> _koreksi = new List<BOSSDashboard.Models.correctionhistoryppob>();
                    var jsonSerializerSettings = new JsonSerializerSettings();
                    jsonSerializerSettings.DateFormatString = "yyyy-MM-dd";
                    string JsonStr = JsonConvert.SerializeObject(ReportFilter, jsonSerializerSettings);
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var builder = new UriBuilder(new Uri(UrlApi + "TransactionPpob/getcorrectionppob"));
                    var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri);
                    request.Content = new StringContent(JsonStr, Encoding.UTF8, "application/json");
                    var res = await client.SendAsync(request);
                    var output = res.Content.ReadAsStringAsync().Result;
                    string status = res.StatusCode.ToString();
                    // This untyped parse runs before the success check. A non-JSON error body
                    // throws a JsonReaderException here. An empty body parses to null, and reading
                    // .data from null then throws a RuntimeBinderException.
                    dynamic resultpos = Newtonsoft.Json.JsonConvert.DeserializeObject(output);
                    var data = resultpos.data;
                    // The "data" value is re-serialized to text so it can be deserialized into the
                    // typed list. If the reply has no "data" property, this text is "null" and the
                    // method returns null instead of an empty list.
                    string replydata = Newtonsoft.Json.JsonConvert.SerializeObject(data);

                    if (output != null && (res.IsSuccessStatusCode && output != ""))
                    {
                        // replydata, not output, is deserialized here, so the element shape must
                        // match correctionhistoryppob inside the "data" wrapper.
                        _koreksi = JsonConvert.DeserializeObject<List<BOSSDashboard.Models.correctionhistoryppob>>(replydata);
                        return _koreksi;
                    }
                    return _koreksi;
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                throw;
            }
        }
        #endregion
    }
}

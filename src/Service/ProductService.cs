/*
 * Wraps a remote product REST service. Each public method creates its own HttpClient with a
 * 60-second timeout, a bearer token and a JSON Accept header, then sends a single request to a
 * path under the base address read from configuration. Read methods deserialize the body with
 * Newtonsoft.Json into a ProductResult list or a Product. Write methods serialize a Product and
 * report 1 for a success status or 0 otherwise. Error statuses never throw, while exceptions
 * raised by sending or reading, such as timeouts, are rethrown to the caller. The base address set
 * once in the constructor is the only state the methods share.
 */
using BOSSDashboard.Models;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using BOSSDashboard.Utility;

namespace BOSSDashboard.Service
{
    public class ProductService
    {
        private readonly IConfiguration _config;
        /// <summary>
        /// Base address of the service. Every request URI is this value with a relative path
        /// concatenated directly onto it, so it must end in a separator. For example, a base ending
        /// in a slash plus "product/getbyid/7" yields ".../product/getbyid/7".
        /// </summary>
        private String UrlApi;
        /// <summary>
        /// When config is null, UrlApi stays null and every request URI becomes only the relative
        /// path, which the Uri constructor rejects. A usable instance therefore needs a
        /// configuration that supplies "OnereportAPI".
        /// </summary>
        public ProductService(IConfiguration config)
        {
            _config = config;
            if (_config != null)
            {
                _config = config;
                // If the key is absent, GetValue returns null, and the later calls fail the same
                // way as with a null config.
                UrlApi = _config.GetValue<string>("OnereportAPI");
            }
        }

        /// <summary>
        /// Lists products for a site. An error status returns the empty list. A success has its
        /// body deserialized, and a body of JSON null yields null.
        /// </summary>
        public async Task<List<ProductResult>> GetProduct(string site, string token)
        {

            try
            {
                // The client is disposed when the method returns, so its headers and timeout apply
                // to this one request only.
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(60);
                List<ProductResult> res = new List<ProductResult>();
                string ReqString = "";
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                // site is appended to the path without escaping.
                UriBuilder builder = new UriBuilder(new Uri(UrlApi + "product/getproductbysite/" + site));
                var request = new HttpRequestMessage(HttpMethod.Get, builder.Uri);
                // A GET still carries an empty JSON-typed content body. The same pattern is
                // repeated in every method.
                request.Content = new StringContent(ReqString, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(request);
                // The body is read before the status is checked, so a failing response's body is
                // also consumed and then discarded.
                var body = response.Content.ReadAsStringAsync().Result;
                if (body != null)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // If the JSON is not a list of ProductResult, JsonConvert throws. The
                        // catch block then rethrows that exception, so malformed bodies surface to
                        // the caller rather than producing an empty list.
                        res = JsonConvert.DeserializeObject<List<ProductResult>>(body);
                        return res;
                    }
                }

                // Reached only on an error status, and it returns the empty list created above,
                // never null.
                return res;

            }
            catch (Exception ex)
            {
                // The message is captured but not used. The bare throw preserves the original
                // stack trace, and this pattern is repeated in every method.
                var msg = ex.Message;
                throw;
            }
        }
        /// <summary>
        /// Returns a new empty Product when the service answers an error status, and the
        /// deserialized body for a success.
        /// </summary>
        public async Task<Product> GetProductById(int id, string token)
        {

            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(60);
                Product Product = new Product();
                string ReqString = "";
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                // The id goes into the path as a segment. Compare DeleteProd, which passes it as a
                // query parameter.
                UriBuilder builder = new UriBuilder(new Uri(UrlApi + "product/getbyid/" + id.ToString()));
                var request = new HttpRequestMessage(HttpMethod.Get, builder.Uri);
                request.Content = new StringContent(ReqString, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(request);
                var body = response.Content.ReadAsStringAsync().Result;
                if (body != null)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // A body of JSON null makes this null, so a success can still return null.
                        Product = JsonConvert.DeserializeObject<Product>(body);
                        return Product;
                    }
                }

                // On an error status the caller gets a default-constructed Product, not null. It
                // cannot be told apart from a real product whose fields hold defaults.
                return Product;

            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                throw;
            }
        }



        /// <summary>
        /// Returns 1 for a success status and 0 for an error status, such as 400, 401 or 500.
        /// </summary>
        public async Task<int> UpdateProduct(Product prod, string token)
        {

            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(60);
                int res = 0;
                // The whole Product is serialized with Newtonsoft defaults and sent as the PUT
                // body.
                string ReqString = JsonConvert.SerializeObject(prod);
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                // The update posts to the collection path "product" with no id in the URI, so the
                // target record must be identified by the serialized body.
                UriBuilder builder = new UriBuilder(new Uri(UrlApi + "product"));
                var request = new HttpRequestMessage(HttpMethod.Put, builder.Uri);
                request.Content = new StringContent(ReqString, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(request);
                var body = response.Content.ReadAsStringAsync().Result;
                if (body != null)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // Only the status decides the result. The response body is never
                        // inspected, so 1 means the service accepted the request.
                        res = 1;
                        return res;
                    }
                }

                return res;

            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                throw;
            }
        }



        /// <summary>
        /// Creates a product by POSTing the serialized Product to the same "product" path that
        /// UpdateProduct uses with PUT. Returns 1 for a success status and 0 for an error status,
        /// while transport failures are rethrown.
        /// </summary>
        public async Task<int> AddProd(Product prod, string token)
        {

            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(60);
                int res = 0;
                string ReqString = JsonConvert.SerializeObject(prod);
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                UriBuilder builder = new UriBuilder(new Uri(UrlApi + "product"));
                // The POST method is the only difference from UpdateProduct's request, so the HTTP
                // verb alone selects create versus update on the service.
                var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri);
                request.Content = new StringContent(ReqString, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(request);
                var body = response.Content.ReadAsStringAsync().Result;
                if (body != null)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        res = 1;
                        return res;
                    }
                }

                return res;

            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                throw;
            }
        }


        /// <summary>
        /// Deletes a product by id and returns 1 for a success status or 0 for an error status. An
        /// id that does not exist yields 0 only if the service answers with an error status.
        /// </summary>
        public async Task<int> DeleteProd(int id, string token)
        {

            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(60);
                int res = 0;
                string ReqString = "";
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                // The id is sent as the query string "?id=", for example "product?id=7". It is not
                // a path segment here.
                UriBuilder builder = new UriBuilder(new Uri(UrlApi + "product?id=" + id.ToString()));
                var request = new HttpRequestMessage(HttpMethod.Delete, builder.Uri);
                request.Content = new StringContent(ReqString, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(request);
                var body = response.Content.ReadAsStringAsync().Result;
                if (body != null)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        res = 1;
                        return res;
                    }
                }

                return res;

            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                throw;
            }
        }



        /// <summary>
        /// Same flow and return rules as GetProduct, including the empty list on an error status
        /// and null for a JSON null body. It differs only in the endpoint it calls.
        /// </summary>
        public async Task<List<ProductResult>> GetProductExecute(string site, string token)
        {

            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(60);
                List<ProductResult> res = new List<ProductResult>();
                string ReqString = "";
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                // The path is "product/getbysite/", whereas GetProduct uses
                // "product/getproductbysite/". Callers choose between the two service endpoints by
                // which method they call.
                UriBuilder builder = new UriBuilder(new Uri(UrlApi + "product/getbysite/" + site));
                var request = new HttpRequestMessage(HttpMethod.Get, builder.Uri);
                request.Content = new StringContent(ReqString, Encoding.UTF8, "application/json");
                var response = await client.SendAsync(request);
                var body = response.Content.ReadAsStringAsync().Result;
                if (body != null)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        res = JsonConvert.DeserializeObject<List<ProductResult>>(body);
                        return res;
                    }
                }

                return res;
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                throw;
            }
        }
    }
}

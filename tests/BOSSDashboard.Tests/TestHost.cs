using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace BOSSDashboard.Tests
{
    /// <summary>
    /// The stand-in server started on a free loopback port with a test's own data, and the
    /// dashboard pointed at it, used through an HttpClient that keeps the session cookie and
    /// follows redirects.
    /// </summary>
    public sealed class TestHost : IDisposable
    {
        public const string SiteCode = "3412301";
        public const string Email = "admin@spbu.id";
        public const string Password = "admin123";
        public const int Utc = 7;

        private readonly WebApplication _standIn;
        private readonly WebApplicationFactory<Program> _factory;

        public HttpClient Client { get; }

        /// <summary>
        /// The site's local time now, as the dashboard computes it (UTC plus the site's offset).
        /// </summary>
        public static DateTime Now => DateTime.UtcNow.AddHours(Utc);

        public TestHost(JsonObject data = null)
        {
            _standIn = OnereportApi.Program.Build(new[] { "--urls", "http://127.0.0.1:0" }, (data ?? Data()).ToJsonString());
            _standIn.Start();
            var url = _standIn.Urls.First();
            _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.ConfigureAppConfiguration((_, config) =>
                config.AddInMemoryCollection(new Dictionary<string, string> { ["OnereportAPI"] = url + "/onereport/", ["API"] = url + "/api/" })));
            Client = _factory.CreateClient();
        }

        /// <summary>
        /// One site with an admin (role 1, whose menu has the dashboard and the account page) and a
        /// supervisor (role 2); tests add the tables that they need.
        /// </summary>
        public static JsonObject Data()
        {
            return new JsonObject
            {
                ["sites"] = new JsonArray(new JsonObject { ["id"] = 1, ["site"] = SiteCode, ["name"] = "SPBU Uji", ["address"] = "Jl. Uji 1", ["city"] = "Jakarta", ["phone"] = "021", ["utc"] = Utc }),
                ["roles"] = new JsonArray(new JsonObject { ["id"] = 1, ["name"] = "Admin" }, new JsonObject { ["id"] = 2, ["name"] = "Supervisor" }),
                ["users"] = new JsonArray(
                    new JsonObject { ["id"] = 1, ["email"] = Email, ["name"] = "Admin Uji", ["password"] = Password, ["site"] = SiteCode, ["roleid"] = 1 },
                    new JsonObject { ["id"] = 2, ["email"] = "spv@spbu.id", ["name"] = "Spv Uji", ["password"] = "spv123", ["site"] = SiteCode, ["roleid"] = 2 }),
                ["menu"] = new JsonArray(
                    new JsonObject { ["id"] = 1, ["roleid"] = 1, ["name"] = "Menu Dashboard", ["url"] = "Home/dashboard" },
                    new JsonObject { ["id"] = 2, ["roleid"] = 1, ["name"] = "Menu Akun", ["url"] = "Auth/UserAccount" },
                    new JsonObject { ["id"] = 3, ["roleid"] = 2, ["name"] = "Menu Supervisor", ["url"] = "Home/dashboard" })
            };
        }

        /// <summary>
        /// Signs in through the Auth/LoginWebBoss form.
        /// </summary>
        public Task<HttpResponseMessage> SignIn(string email = Email, string password = Password, string site = SiteCode)
        {
            return Post("/Auth/LoginWebBoss", new Dictionary<string, string> { ["employeeNumber"] = email, ["password"] = password, ["terminalCode"] = site });
        }

        public async Task<string> Get(string url)
        {
            var response = await Client.GetAsync(url);
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Posts a form; where form is given, the antiforgery token is first read from that page.
        /// </summary>
        public async Task<HttpResponseMessage> Post(string url, Dictionary<string, string> fields, string form = null)
        {
            fields = new Dictionary<string, string>(fields);
            if (form != null)
            {
                var page = await Get(form);
                fields["__RequestVerificationToken"] = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            }
            return await Client.PostAsync(url, new FormUrlEncodedContent(fields));
        }

        public void Dispose()
        {
            Client.Dispose();
            _factory.Dispose();
            _standIn.StopAsync().Wait();
            _standIn.DisposeAsync().AsTask().Wait();
        }
    }
}

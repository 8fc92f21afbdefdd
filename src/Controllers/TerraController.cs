/*
 * Serves the pages that list, add and update Terra records for the site code held in the user's
 * session. The constructor copies config URLs and session values (employee number, site code,
 * token, menu JSON) into fields once per request, and every action relies on them. GET actions put
 * the menu into ViewData and load data through DataRequest. POST actions overwrite site, updateby
 * and lastupdate from those fields, send the record as JSON with a bearer token to the
 * OnereportAPI base URL, set a toast and redirect to DataTerra. The session must already hold
 * these keys when the controller is built, or the fields stay null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BOSSDashboard.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using NToastNotify;
using BOSSDashboard.ServiceModel.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Authorization;
using System.Text;
using System.Net.Http;
using BOSSDashboard.Sessions;
using System.Text.Json;
using BOSSDashboard.ServiceApi;
using BOSSDashboard.ServiceModel;
using BOSSDashboard.ServiceModel.Model;

namespace BOSSDashboard.Controllers
{
    [Auth(Menu = true)]
    public class TerraController : Controller
    {
        #region Propertis
        private readonly IConfiguration _config;
        private readonly IToastNotification _toastNotification;
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Reads the current request's session on each access, so every field set in the
        /// constructor reflects the request that created this controller.
        /// </summary>
        private ISession _session => _httpContextAccessor.HttpContext.Session;
        /// <summary>
        /// These instances built with null arguments are replaced in the constructor by ones that
        /// receive the configuration and context accessor.
        /// </summary>
        private ComboHelper _combo = new ComboHelper(null, null);
        private OperasionalHelper _Opr = new OperasionalHelper(null, null);
        private AuthHelper _Auth = new AuthHelper(null, null);
        private DataRequest _Dr = new DataRequest(null);

        private string UrlApi;
        /// <summary>
        /// Endpoint paths are appended by plain string concatenation, so this configured value
        /// needs a trailing slash; a base ending in "/api/" gives "/api/terra/insertterra".
        /// </summary>
        private string UrlOneReport;
        /// <summary>
        /// Session-derived fields are snapshots taken at construction; GetString returns null for a
        /// missing key, so Site and TokenUser can be null in any action.
        /// </summary>
        private string employeeId;
        private string employeeNumber;
        private string employeeName;
        private string gasStationCode;
        private string Cookie;
        private string Site;
        private string TokenUser;

        /// <summary>
        /// Assigned only in the constructor, and left null when the session holds no menu JSON.
        /// </summary>
        private readonly object datamenu;

        #endregion Propertis

        #region Constructor
        public TerraController(IConfiguration config,
        IHttpContextAccessor httpContextAccessor,
        IToastNotification toastNotification
        )
        {
            _httpContextAccessor = httpContextAccessor;
            _config = config;
            UrlApi = _config.GetValue<string>("API");
            UrlOneReport = _config.GetValue<string>("OnereportAPI");
            // Unlike the other employee values, this one comes from configuration rather than the
            // session.
            employeeId = _config.GetValue<string>("employeeId");
            employeeNumber = _session.GetString("employeeNumber");
            employeeName = _session.GetString("name");
            gasStationCode = _session.GetString("gasStationCode");
            Site = _session.GetString("siteCode");
            Cookie = _session.GetString("cookies");
            TokenUser = _session.GetString("token");
            _combo = new ComboHelper(config, httpContextAccessor);
            _Opr = new OperasionalHelper(config, httpContextAccessor);
            _Auth = new AuthHelper(config, httpContextAccessor);
            _toastNotification = toastNotification;
            _Dr = new DataRequest(_config);

            // The menu list is kept in session as JSON under "AksesMenu"; when the key is absent,
            // datamenu stays null and [Auth(Menu = true)] sends the request to login.
            string stringMenu = _session.GetString("AksesMenu");
            if(stringMenu == null)
            {
                RedirectToAction("~/Auth/LoginWebBoss");
                return;
            }
            // System.Text.Json matches property names case-sensitively by default, so the stored
            // JSON must use the same casing as Menu's properties.
            datamenu = System.Text.Json.JsonSerializer.Deserialize<List<Menu>>(stringMenu);
        }
        #endregion Constructor

        #region  Menu

        [HttpGet]
        public async Task<IActionResult> DataTerra()
        {
            // The same menu list is exposed under both "MenuDto" and "Menu", so views can read
            // either key.
            ViewData["MenuDto"] = datamenu;
            ViewBag.EmployeeName = employeeName;

            ViewData["Menu"] = datamenu;
            var ListTerra = await _Dr.GetTerra(Site, TokenUser);
            // Rows are filtered again on the session site; if Site is null, only rows whose site
            // is also null remain.
            ViewData["TerraDto"] = ListTerra.Where(x => x.site == Site).ToList();
            return View();
        }

        [HttpGet]
        public async Task<IActionResult> AddTerraAsync()
        {
            ViewData["MenuDto"] = datamenu;
            ViewBag.EmployeeName = employeeName;

            ViewData["Menu"] = datamenu;
            // A blank record with only the site prefilled backs the add form.
            var result = new Terra();
            result.site = Site;
            return View(result);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> AddTerra(Terra terra)
        {
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) })
                {
                    DateTime today = DateTime.Now;
                    // Site, updateby and lastupdate are always overwritten from the session and
                    // server clock, so any values posted in the form for these fields are ignored;
                    // lastupdate uses server local time.
                    terra.site = Site;
                    terra.updateby = employeeNumber;
                    terra.lastupdate = today;
                    // Serialized with Newtonsoft.Json, so the outgoing property names follow
                    // Terra's members and any Newtonsoft attributes on them.
                    var content = JsonConvert.SerializeObject(terra);
                    client.DefaultRequestHeaders.Add("Authorization", $"Bearer {TokenUser}");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // The Uri constructor throws UriFormatException if the concatenated string is
                    // not an absolute URI, which lands in the catch below and is rethrown.
                    UriBuilder uriBuilder = new UriBuilder(new Uri(UrlOneReport + "terra/insertterra"));
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, uriBuilder.Uri)
                    {
                        Content = new StringContent(content, Encoding.UTF8, "application/json")
                    };
                    HttpResponseMessage response = await client.SendAsync(request);
                    string responseString = response.Content.ReadAsStringAsync().Result;
                    // Any error status, 4xx or 5xx, leads to the error toast.
                    if (response.IsSuccessStatusCode)
                    {
                        _toastNotification.AddSuccessToastMessage("Sukses Simpan Data", new NotyOptions { Timeout = 1 });
                        // Both outcomes redirect to the list, so the toast is the only sign to the
                        // user of whether the save worked.
                        return RedirectToAction("DataTerra");
                    }
                    else
                    {
                        _toastNotification.AddErrorToastMessage("Gagal Simpan Data", new NotyOptions { Timeout = 1 });
                        return RedirectToAction("DataTerra");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [HttpGet]
        public async Task<IActionResult> UpdateStatusAsync(string site)
        {
            ViewData["MenuDto"] = datamenu;
            ViewBag.EmployeeName = employeeName;

            ViewData["Menu"] = datamenu;
            // The record is looked up by the session's site code; the site argument of this action
            // is not read.
            var terra = await _Dr.GetTerraSite(Site, TokenUser);
            return View(terra);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> UpdateStatus(Terra terra)
        {
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) })
                {
                    DateTime today = DateTime.Now;
                    // Stamps the same three fields as AddTerra before posting to the update
                    // endpoint, which is also called with POST.
                    terra.site = Site;
                    terra.updateby = employeeNumber;
                    terra.lastupdate = today;
                    var content = JsonConvert.SerializeObject(terra);
                    client.DefaultRequestHeaders.Add("Authorization", $"Bearer {TokenUser}");
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    UriBuilder uriBuilder = new UriBuilder(new Uri(UrlOneReport + "terra/updateterra"));
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, uriBuilder.Uri)
                    {
                        Content = new StringContent(content, Encoding.UTF8, "application/json")
                    };
                    HttpResponseMessage response = await client.SendAsync(request);
                    string responseString = response.Content.ReadAsStringAsync().Result;
                    // As in AddTerra, any error status counts as failure.
                    if (response.IsSuccessStatusCode)
                    {
                        _toastNotification.AddSuccessToastMessage("Sukses Ubah Data", new NotyOptions { Timeout = 1 });
                        return RedirectToAction("DataTerra");
                    }
                    else
                    {
                        // On failure the user is still sent back to the list, so the edited values
                        // are not shown again.
                        _toastNotification.AddErrorToastMessage("Gagal Ubah Data", new NotyOptions { Timeout = 1 });
                        return RedirectToAction("DataTerra");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        #endregion
    }
}

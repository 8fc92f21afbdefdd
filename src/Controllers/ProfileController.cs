/*
 * Shows and updates the site profile for the site code stored in the user's session, calling
 * SiteService with the session token. Like the product pages, the constructor copies session
 * values and the menu JSON into fields for the request. IndexAsync loads the site and passes it
 * both as the view model and through ViewData. Update posts the changes, treats a result of 1 as
 * success, queues a two-second toast and redirects back to the index.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using NToastNotify;
using BOSSDashboard.ServiceApi;
using BOSSDashboard.ServiceModel.Model;
using BOSSDashboard.Service;
using System.Text.Json;
using BOSSDashboard.ServiceModel;
using Microsoft.Extensions.Hosting;
using BOSSDashboard.Models;
using BOSSDashboard.Sessions;

namespace BOSSDashboard.Controllers
{
    [Auth(Menu = true)]
    public class ProfileController : Controller
    {
        #region Variable
        private readonly ILogger<ProfileController> _logger;
        private readonly IConfiguration _config;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IToastNotification _toastNotification;
        private ISession _session => _httpContextAccessor.HttpContext.Session;
        /// <summary>
        /// The constructor rebuilds this from the injected configuration, and does the same for
        /// _Dr.
        /// </summary>
        private SiteService _Site = new SiteService(null);
        private DataRequest _Dr = new DataRequest(null);
        private string EmployeeName;
        private string UrlOneReport;
        private string siteCode;
        private string gasStationCode;
        private string gasStationAddress;
        private string TokenUser;
        private int utc;
        /// <summary>
        /// Deserialized menu list for the layout; it stays null when the session has no AksesMenu
        /// entry.
        /// </summary>
        private readonly dynamic datamenu;
        #endregion
        #region Construction
        public ProfileController(IConfiguration config, ILogger<ProfileController> logger, IHttpContextAccessor httpContextAccessor, IToastNotification toastNotification )
        {
            _config = config;
            _httpContextAccessor = httpContextAccessor;
            EmployeeName = _session.GetString("name");
            _logger = logger;
            UrlOneReport = _config.GetValue<string>("OnereportAPI");
            siteCode = _session.GetString("siteCode");
            gasStationCode = _session.GetString("gasStationCode");
            gasStationAddress = _session.GetString("gasStationAddress");
            TokenUser = _session.GetString("token");
            _Site = new SiteService(_config);
            _Dr = new DataRequest(_config);
            // A missing utc value becomes 0 through Convert.ToInt32, and non-numeric text throws.
            utc = Convert.ToInt32(_session.GetString("utc"));
            _toastNotification = toastNotification;
            string stAkses = _session.GetString("AksesMenu");
            // A missing menu leaves datamenu null, and [Auth(Menu = true)] redirects.
            if (stAkses == null)
            {
                RedirectToAction("~/Auth/LoginWebBoss");
                return;
            }
            datamenu = JsonSerializer.Deserialize<List<Menu>>(stAkses);

        }
        #endregion
        #region Site
        /// <summary>
        /// With MVC's default Async suffix trimming, this action is reached as Index, which is what
        /// RedirectToAction("index") below targets; route matching ignores case.
        /// </summary>
        public async Task<IActionResult> IndexAsync()
        {
            Site site = await _Site.GetSite(siteCode, TokenUser);
            // The site is also stored under the "Product" key, so a view reading that key gets a
            // Site object, not a product.
            ViewData["Product"] = site;
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            return View(site);
        }
        [HttpPost]
        public async Task<IActionResult> Update(Site param)
        {
            // Any result other than exactly 1, including 0, is reported as a failure; both
            // branches return to the index page.
            var hasil = await _Site.UpdateSite(param, TokenUser);
            if (hasil == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Ubah Data", new NotyOptions
                {
                    Timeout = 2
                });
                return RedirectToAction("index");
            }
            else
            {
                _toastNotification.AddErrorToastMessage("Gagal Ubah Data", new NotyOptions
                {
                    Timeout = 2
                });
                return RedirectToAction("index");
            }
        }
        #endregion
    }
}

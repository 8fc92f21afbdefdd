/*
 * Serves the pages that list, add, edit and delete site configuration records for the site held in
 * the user's session. The constructor copies per-user values from the session: the name, site
 * code, token, utc offset and the menu JSON. Every action then passes the token to SConf. GET
 * actions fill ViewBag and ViewData for the layout before rendering. POST actions treat a result
 * of 1 as success, queue a toast and redirect to Index.
 */
using BOSSDashboard.Service;
using BOSSDashboard.Sessions;
using BOSSDashboard.ServiceModel.Model;
using BOSSDashboard.ServiceApi;
using BOSSDashboard.Models;
using System;
using System.Collections.Generic;
using NToastNotify;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace BOSSDashboard.Controllers
{
    [Auth(Menu = true)]
    public class SiteConfigController : Controller
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Resolved through the accessor on each use, so it reads the current request's session;
        /// the constructor needs HttpContext to be present.
        /// </summary>
        private ISession _session => _httpContextAccessor.HttpContext.Session;
        private readonly ILogger<SiteConfigController> _logger;
        private readonly IConfiguration _config;
        private string EmployeeName;
        private string UrlOneReport;
        /// <summary>
        /// These initializers receive null configuration and are replaced in the constructor with
        /// config-backed instances.
        /// </summary>
        private SiteConfigService SConf = new SiteConfigService(null);
        private DataRequest _Dr = new DataRequest(null);
        private string siteCode;
        private string gasStationCode;
        private string gasStationAddress;
        private string TokenUser;
        private int utc;
        private readonly object datamenu;
        private readonly IToastNotification _toastNotification;

        public SiteConfigController(IConfiguration config, ILogger<SiteConfigController> logger, IHttpContextAccessor httpContextAccessor, IToastNotification toastNotification)
        {
            _config = config;
            _httpContextAccessor = httpContextAccessor;
            // GetString returns null for a missing key, so this field and the ones below can be
            // null.
            EmployeeName = _session.GetString("name");
            _logger = logger;
            UrlOneReport = _config.GetValue<string>("OnereportAPI");
            siteCode = _session.GetString("siteCode");
            gasStationCode = _session.GetString("gasStationCode");
            gasStationAddress = _session.GetString("gasStationAddress");
            TokenUser = _session.GetString("token");
            SConf = new SiteConfigService(_config);
            _Dr = new DataRequest(_config);
            // Convert.ToInt32 turns a null string into 0, so a missing "utc" key gives 0, while a
            // non-numeric value throws FormatException.
            utc = Convert.ToInt32(_session.GetString("utc"));
            _toastNotification = toastNotification;
            var OmenuString = _session.GetString("AksesMenu");
            // On this early return datamenu stays null, and [Auth(Menu = true)] sends the request
            // to login.
            if (OmenuString == null)
            {
                RedirectToAction("~/Auth/LoginWebBoss");
                return;
            }
            // A malformed menu string makes Deserialize throw JsonException, which fails the whole
            // request.
            datamenu = JsonSerializer.Deserialize<List<Menu>>(OmenuString);
        }

        public async Task<IActionResult> IndexAsync()
        {

            // Lists the configuration for the session's site only; siteCode comes from the
            // session, not from the request.
            ViewData["SiteConfig"] = await SConf.GetSiteConfig(siteCode, TokenUser);
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            // The empty model starts with the session's site code, so the add form is already
            // bound to the current site.
            SiteConfigModelcs NewSiteConfig = new SiteConfigModelcs();
            NewSiteConfig.site = siteCode;
            return View(NewSiteConfig);
        }

        [HttpPost]
        public async Task<IActionResult> AddAsync(SiteConfigModelcs con)
        {
            // Any result other than 1, for example 0, counts as failure; both branches redirect to
            // Index, so the outcome shows only in the toast.
            int resPut = await SConf.Add(con, TokenUser);
            if (resPut == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Tambah Data", new NotyOptions { Timeout = 2 });
                return RedirectToAction("Index");
            }
            else
            {
                _toastNotification.AddErrorToastMessage("Gagal Tambah Data", new NotyOptions { Timeout = 2 });
                return RedirectToAction("Index");
            }
        }

        [HttpGet]
        public async Task<IActionResult> EditAsync(int id)
        {
            var con = await SConf.GetById(id, TokenUser);
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            // Replaces the stored site with the session's site code; if GetById returns null, this
            // line throws NullReferenceException.
            con.site = siteCode;
            return View(con);
        }

        [HttpPost]
        public async Task<IActionResult> Edit(SiteConfigModelcs con)
        {
            // Uses the same rule as AddAsync, where only a result of exactly 1 counts as success.
            int resPut = await SConf.Put(con, TokenUser);
            if (resPut == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Tambah Data", new NotyOptions { Timeout = 2 });
                return RedirectToAction("Index");
            }
            else
            {
                _toastNotification.AddErrorToastMessage("Gagal Tambah Data", new NotyOptions { Timeout = 2 });
                return RedirectToAction("Index");
            }
        }

        [HttpGet]
        public async Task<IActionResult> DeleteAsync(int id)
        {
            var con = await SConf.GetById(id, TokenUser);
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            con.site = siteCode;
            return View(con);
        }

        [HttpPost]
        public async Task<IActionResult> Delete(SiteConfigModelcs con)
        {
            // Only the posted id reaches the service; the model's other fields are ignored.
            int resPut = await SConf.Del(con.id, TokenUser);
            if (resPut == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Delete Data", new NotyOptions { Timeout = 2 });
                return RedirectToAction("Index");
            }
            else
            {
                _toastNotification.AddErrorToastMessage("Gagal Delete Data", new NotyOptions { Timeout = 2 });
                return RedirectToAction("Index");
            }
        }

    }
}

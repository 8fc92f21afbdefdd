/*
 * Serves the dongle pages for the signed-in user's site: a list screen plus add, edit and delete
 * screens, with every service call carrying the session token. The constructor copies
 * configuration and session values into fields. ASP.NET Core creates a controller per request, so
 * each action sees the current request's site, name, token and menu. GET actions put the menu and
 * employee name into ViewData and ViewBag and load data. POST actions call DongleService, turn its
 * integer result into a success or error toast, and redirect to the list.
 */
using BOSSDashboard.Data;
using BOSSDashboard.Models;
using BOSSDashboard.ServiceModel.Model;
using BOSSDashboard.Service;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using NToastNotify;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using BOSSDashboard.Sessions;

namespace BOSSDashboard.Controllers
{
    [Auth(Menu = true)]
    public class DongleController : Controller
    {
        private readonly IConfiguration _config;
        private readonly IToastNotification _toastNotification;
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Evaluated on every access, so it returns the session of whichever request the accessor
        /// currently points at.
        /// </summary>
        private ISession _session => _httpContextAccessor.HttpContext.Session;
        string UrlApi, UrlOneReport, employeeId, employeeNumber, employeeName, gasStationCode, Cookie, Site, TokenUser;
        readonly object datamenu;
        /// <summary>
        /// These start with null arguments and are replaced in the constructor by instances built
        /// from the injected configuration and accessor.
        /// </summary>
        ComboHelper _combo = new(null, null);
        OperasionalHelper _Opr = new(null, null);
        AuthHelper _Auth = new(null, null);
        DongleService _Dongle = new(null);
        public DongleController(IConfiguration config, IHttpContextAccessor httpContextAccessor, IToastNotification toastNotification)
        {
            _httpContextAccessor = httpContextAccessor;
            _config = config;
            UrlApi = _config.GetValue<string>("API");
            UrlOneReport = _config.GetValue<string>("OnereportAPI");
            employeeId = _config.GetValue<string>("employeeId");
            // Any key not set in the session yields null, and that null flows into later service
            // calls as the site or token.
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
            _Dongle = new DongleService(_config);

            // The menu is stored in session as JSON for a list of Menu; when the key is absent,
            // datamenu keeps its default null and views receive null for both menu entries.
            var menu = _session.GetString("AksesMenu");
            if (menu is null)
            {
                RedirectToAction("~/Auth/LoginWebBoss");
            }
            else
            {
                datamenu = JsonSerializer.Deserialize<List<Menu>>(menu);
            }


        }
        public async Task<IActionResult> IndexAsync()
        {
            // The same menu object goes under two keys, MenuDto and Menu, and this trio of
            // assignments is repeated in every GET action so each view gets the layout data.
            ViewData["MenuDto"] = datamenu;
            ViewBag.EmployeeName = employeeName;
            ViewData["Menu"] = datamenu;
            // Loads only the dongles of the session's site, authenticated with the session token;
            // the result is turned into a list before it goes to the view.
            var data = await _Dongle.GetBySite(Site, TokenUser);
            var list = data.ToList();

            ViewData["DataDongle"] = list;
            return View();
        }
        public IActionResult Add()
        {
            ViewData["MenuDto"] = datamenu;
            ViewBag.EmployeeName = employeeName;
            ViewData["Menu"] = datamenu;
            // The new model is pre-set with the session's site so the form posts that site back
            // with the entry.
            var data = new DongleModelPost();
            data.Site = Site;
            return View(data);
        }
        [HttpPost]
        public async Task<IActionResult> Add(DongleModelPost post)
        {
            try
            {
                var result = await _Dongle.Add(post, TokenUser);
                // Success means exactly 1; any other value, such as 0, shows the error toast. Both
                // paths redirect to Index, which reaches IndexAsync because the Async suffix is
                // dropped from action names by default.
                if (result == 1)
                {
                    _toastNotification.AddSuccessToastMessage("Sukses Simpan Data", new NToastNotify.NotyOptions { Timeout = 1 });
                    return RedirectToAction("Index");
                }
                _toastNotification.AddErrorToastMessage("Gagal Simpan Data", new NToastNotify.NotyOptions { Timeout = 1 });
                return RedirectToAction("Index");
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, so service exceptions reach the
                // framework's error handling instead of producing a toast.
                throw;
            }
        }
        public async Task<IActionResult> Update(int id)
        {
            ViewData["MenuDto"] = datamenu;
            ViewBag.EmployeeName = employeeName;
            ViewData["Menu"] = datamenu;
            var data = await _Dongle.GetById(id, TokenUser);
            // Copies the fetched record field by field into the put model that the edit form binds
            // to and posts back.
            var data2 = new DongleModelPut
            {
                Id = data.Id,
                Site = data.Site,
                Skid = data.Skid,
                DongleId = data.DongleId,
                StartDate = data.StartDate,
                EndDate = data.EndDate,
                IsActive = data.IsActive,
            };
            return View(data2);
        }
        [HttpPost]
        public async Task<IActionResult> Update(DongleModelPut post)
        {
            try
            {
                // Same result rule as Add: only 1 counts as success.
                var result = await _Dongle.Update(post, TokenUser);
                if (result == 1)
                {
                    _toastNotification.AddSuccessToastMessage("Sukses Update Data", new NToastNotify.NotyOptions { Timeout = 1 });
                    return RedirectToAction("Index");
                }
                _toastNotification.AddErrorToastMessage("Gagal Update Data", new NToastNotify.NotyOptions { Timeout = 1 });
                return RedirectToAction("Index");
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<IActionResult> Del(int id)
        {
            ViewData["MenuDto"] = datamenu;
            ViewBag.EmployeeName = employeeName;
            ViewData["Menu"] = datamenu;
            var data = await _Dongle.GetById(id, TokenUser);
            // Uses the same put model as Update so the confirmation view can show the full record
            // before deleting it.
            var data2 = new DongleModelPut
            {
                Id = data.Id,
                Site = data.Site,
                Skid = data.Skid,
                DongleId = data.DongleId,
                StartDate = data.StartDate,
                EndDate = data.EndDate,
                IsActive = data.IsActive,
            };
            return View(data2);
        }
        [HttpPost]
        public async Task<IActionResult> Del(DongleModelPut post)
        {
            try
            {
                // Only the posted Id is sent to the service; the other bound fields are ignored by
                // this action.
                var result = await _Dongle.Delete(post.Id, TokenUser);
                if (result == 1)
                {
                    _toastNotification.AddSuccessToastMessage("Sukses Delete Data", new NToastNotify.NotyOptions { Timeout = 1 });
                    return RedirectToAction("Index");
                }
                _toastNotification.AddErrorToastMessage("Gagal Delete Data", new NToastNotify.NotyOptions { Timeout = 1 });
                return RedirectToAction("Index");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

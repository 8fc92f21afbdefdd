/*
 * Serves a site's shift pages: a list, add, edit and delete forms, and the posts that save them.
 * The constructor copies the user's name, site code, token and menu from the session into fields,
 * and every action works with those values. Reads and writes go through ShiftService with the
 * session token, and ComboHelper fills the day and shift drop-downs. Each post puts the session
 * site code on the shift, shows the service status as a toast and returns to the list page.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BOSSDashboard.Data;
using BOSSDashboard.Service;
using BOSSDashboard.Sessions;
using BOSSDashboard.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using BOSSDashboard.ServiceModel.Model;
using NToastNotify;
#endregion

namespace BOSSDashboard.Controllers
{
    [Auth(Menu = true)]
    public class ShiftController : Controller
    {
        private readonly ILogger<ShiftController> _logger;
        private readonly IConfiguration _config;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IToastNotification _toastNotification;
        private string? EmployeeName;
        private string? UrlOneReport;
        /// <summary>
        /// Reads the session from the current HttpContext on each access, so the constructor's
        /// reads come from the request that created this controller.
        /// </summary>
        private ISession _session => _httpContextAccessor.HttpContext.Session;
        private string? siteCode;
        private string? gasStationCode;
        private string? gasStationAddress;
        /// <summary>
        /// Field initializers run before the constructor body, which replaces this instance and
        /// _combo with ones built from the configuration.
        /// </summary>
        private ShiftService? Sh = new ShiftService(null);
        private ComboHelper? _combo = new ComboHelper(null, null);
        private string? TokenUser;
        private int utc;
        private readonly object datamenu;

        public ShiftController(IConfiguration config, ILogger<ShiftController> logger,
            IHttpContextAccessor httpContextAccessor, IToastNotification toastNotification)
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
            // Convert.ToInt32 turns a missing "utc" entry (null) into 0, but throws
            // FormatException for text that is not an integer.
            utc = Convert.ToInt32(_session.GetString("utc"));
            _toastNotification = toastNotification;

            Sh = new ShiftService(config);
            _combo= new ComboHelper(config,httpContextAccessor);

            // A missing "AksesMenu" entry means no menu was stored for this session; the
            // constructor then returns before datamenu is assigned, and the request goes to login.
            string dataJsonmenu = _session.GetString("AksesMenu");
            if (dataJsonmenu == null)
            {
               // A constructor cannot return an action result; [Auth(Menu = true)] redirects.
               RedirectToAction("~/Auth/LoginWebBoss");
               return;
            }
            // When the menu entry is missing, this line is never reached and datamenu stays null,
            // so every action passes null as ViewData["Menu"].
            datamenu = JsonSerializer.Deserialize<List<Menu>>(dataJsonmenu);
        }

        [HttpGet]
        public async Task<IActionResult> ShiftAsync()
        {
            // The service is asked for the shifts of the session's site code, with the user's
            // token.
            var ShiftSite = await Sh.GetShiftSiteDetail(siteCode,TokenUser);
            ViewData["ShiftSite"] = ShiftSite;
            ViewBag.EmployeeName = EmployeeName;

            ViewData["Menu"] = datamenu;

            return View();
        }

        [HttpGet]
        public async Task<IActionResult> AddShiftAsync()
        {
            // The day list comes from a call that uses the token and is awaited, while the shift
            // list is built without the token.
            ViewBag.Day = await _combo.DayToCombo(TokenUser);
            ViewBag.Shift = _combo.ShiftToCombo();
            ViewBag.EmployeeName = EmployeeName;

            ViewData["Menu"] = datamenu;
         
            return View();
        }

        [HttpGet]
        public async Task<IActionResult> UpdateShiftAsync(int id)
        {
            // Loads the shift to edit by id and fills the same drop-downs as the add form, so the
            // view can show the current values.
            var DataShift = await Sh.GetShiftById(id, TokenUser);
            ViewBag.Day = await _combo.DayToCombo(TokenUser);
            ViewBag.Shift = _combo.ShiftToCombo();
            ViewBag.EmployeeName = EmployeeName;

            ViewData["Menu"] = datamenu;

            return View(DataShift);
        }

        [HttpGet]
        public async Task<IActionResult> DeleteShiftAsync(int id)
        {
            // The delete page loads the same data as the edit page, so the form can show the shift
            // before it is removed.
            var DataShift = await Sh.GetShiftById(id, TokenUser);
            ViewBag.Day = await _combo.DayToCombo(TokenUser);
            ViewBag.Shift = _combo.ShiftToCombo();
            ViewBag.EmployeeName = EmployeeName;

            ViewData["Menu"] = datamenu;

            return View(DataShift);
        }

        /// <summary>
        /// ASP.NET Core trims the Async suffix from action names, so this and the GET above both
        /// answer to AddShift and differ only by HTTP method.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> AddShiftAsync(ShiftData shift) 
        {
            // Overwrites any posted site with the session's site code, so the shift is saved under
            // the signed-in user's site.
            shift.site = siteCode;
            int status = await Sh.SaveShift(shift, TokenUser);

            // Only a status of 1 counts as success; any other value, such as 0 or a negative code,
            // shows the error toast.
            if (status == 1)
            {
            _toastNotification.AddSuccessToastMessage("Sukses Tambah Data", new NToastNotify.NotyOptions
            {
                Timeout = 2
            });
            // "Shift" resolves to ShiftAsync because of the trimmed suffix. Both branches redirect
            // there, so only the toast differs.
            return RedirectToAction("Shift");

            }
            else
            {
            _toastNotification.AddErrorToastMessage("Gagal Tambah Data", new NToastNotify.NotyOptions
            {
                Timeout = 2
            });
            return RedirectToAction("Shift");
            }
        }

         [HttpPost]
        public async Task<IActionResult> UpdateShiftAsync(ShiftData shift)
        {
            shift.site = siteCode;
            // Update follows the add pattern: the site comes from the session and status 1 means
            // success.
            int status = await Sh.UpdateShift(shift, TokenUser);

            if (status == 1)
            {
            _toastNotification.AddSuccessToastMessage("Sukses Ubah Data", new NToastNotify.NotyOptions
            {
                Timeout = 2
            });
            return RedirectToAction("Shift");
            }
            else
            {
            _toastNotification.AddErrorToastMessage("Gagal Ubah Data", new NToastNotify.NotyOptions
            {
                Timeout = 2
            });
            return RedirectToAction("Shift");
            }
        }

        [HttpPost]
        public async Task<IActionResult> DeleteShift(ShiftData shift)
        {
             shift.site = siteCode;
            // The whole posted shift goes to the service, not only its id, with the site taken
            // from the session.
            int status = await Sh.DeleteShift(shift, TokenUser);

            if (status == 1)
            {
            _toastNotification.AddSuccessToastMessage("Sukses Delete Data", new NToastNotify.NotyOptions
            {
                Timeout = 2
            });
            return RedirectToAction("Shift");
            }
            else
            {
            _toastNotification.AddErrorToastMessage("Gagal Delete Data", new NToastNotify.NotyOptions
            {
                Timeout = 2
            });
            return RedirectToAction("Shift");
            }
        }
    }
}

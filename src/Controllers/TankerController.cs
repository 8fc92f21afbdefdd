/*
 * Handles listing, adding, editing and deleting tanker records for the site stored in the user's
 * session. The constructor reads the employee name, site code, token, utc offset and menu JSON
 * from session once, and builds the `TankerService` and `DataRequest` helpers from configuration.
 * GET actions load data through `TankerService` and pass the menu and employee name to the layout
 * through ViewData and ViewBag. POST actions send the bound model with the session token, show a
 * two-second toast based on the result, and redirect to Index in both cases.
 */
using BOSSDashboard.Sessions;
using BOSSDashboard.Service;
using BOSSDashboard.ServiceApi;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using NToastNotify;
using BOSSDashboard.ServiceModel.Model;
using System.Collections.Generic;
using System;

namespace BOSSDashboard.Controllers
{
    [Auth(Menu = true)]
    public class TankerController : Controller
    {
        private readonly ILogger<TankerController> _logger;
        private readonly IConfiguration _config;
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Resolves the session from the current HttpContext on each access, so it only works while
        /// a request is active, as it is inside the per-request controller constructor.
        /// </summary>
        private ISession _session => _httpContextAccessor.HttpContext.Session;
        private readonly IToastNotification _toastNotification;
        /// <summary>
        /// Replaced in the constructor by an instance built with the injected configuration.
        /// </summary>
        TankerService Tanker = new TankerService(null);

        /// <summary>
        /// Also replaced in the constructor with a configured instance.
        /// </summary>
        DataRequest _Dr = new DataRequest(null);

        string EmployeeName;
        string UrlOneReport;
        string siteCode;
        string gasStationCode;
        string gasStationAddress;
        string TokenUser;
        /// <summary>
        /// `Convert.ToInt32` turns a missing (null) session value into 0, but a non-numeric string
        /// throws a FormatException and fails construction.
        /// </summary>
        int utc;
        /// <summary>
        /// Holds either null or the `List&lt;Menu&gt;` parsed from session, and is handed to every
        /// view as ViewData["Menu"].
        /// </summary>
        private readonly object datamenu;
        public TankerController(IConfiguration config, ILogger<TankerController> logger, IHttpContextAccessor httpContextAccessor,
            IToastNotification toastNotification)
        {
            _config = config;
            _httpContextAccessor = httpContextAccessor;
            // Session values are copied into fields once, so the actions see them as they were
            // when the controller was created.
            EmployeeName = _session.GetString("name");
            _logger = logger;
            UrlOneReport = _config.GetValue<string>("OnereportAPI");
            siteCode = _session.GetString("siteCode");
            gasStationCode = _session.GetString("gasStationCode");
            gasStationAddress = _session.GetString("gasStationAddress");
            TokenUser = _session.GetString("token");
            _Dr = new DataRequest(_config);
            Tanker = new TankerService(_config);
            utc = Convert.ToInt32(_session.GetString("utc"));


            _toastNotification = toastNotification;
            var DataSessionMenu = _session.GetString("AksesMenu");
            if (DataSessionMenu == null)
            {
                // A constructor cannot redirect: with no "AksesMenu" in session datamenu stays
                // null and [Auth(Menu = true)] sends the request to login.
                this.RedirectToAction("~/Auth/LoginWebBoss");
            }
            else
            {
                // Malformed JSON in "AksesMenu" throws here, before any action runs.
                datamenu = System.Text.Json.JsonSerializer.Deserialize<List<Menu>>(DataSessionMenu);
            }
        }

        public async Task<IActionResult> IndexAsync()
        {
            // Passes the session's site code and token to the service.
            List<TankerModel> TankerModel = await Tanker.get(siteCode,TokenUser);
            ViewData["TankerModel"] = TankerModel;
            ViewBag.EmployeeName = EmployeeName;

            ViewData["Menu"] = datamenu;
            return View();
        }

        public IActionResult InsertTanker()
        {
            TankerModel mdl = new TankerModel();
            // Presets the site so the new record is tied to the current session's site.
            mdl.site = siteCode;
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            return View(mdl);
        }
        public async Task<IActionResult> UpdateTankerAsync(int id)
        {
            // The edit form is pre-filled with the stored record fetched by id.
            TankerModel TankerModel = await Tanker.getbyid(id, TokenUser);
            ViewBag.EmployeeName = EmployeeName;

            ViewData["Menu"] = datamenu;
            return View(TankerModel);
        }

        public async Task<IActionResult> DeleteTankerAsync(int id)
        {
            // Loads the same record as the edit page so the delete view can show what will be
            // removed.
            TankerModel TankerModel = await Tanker.getbyid(id, TokenUser);
            ViewBag.EmployeeName = EmployeeName;

            ViewData["Menu"] = datamenu;
            return View(TankerModel);
        }

        [HttpPost]
        public async Task<IActionResult> InsertTanker(TankerModel model)
        {

            int myData = await Tanker.InsertTanker(model, TokenUser);
            // Only a result of exactly 1 counts as success, and any other value, including 0,
            // shows the error toast. The toast is shown on the Index page after the redirect.
            if (myData == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Tambah Data", new NotyOptions { Timeout = 2 });
                return this.RedirectToAction("Index");
            }
            else
            {
                _toastNotification.AddErrorToastMessage("Gagal Tambah Data", new NotyOptions { Timeout = 2 });
                return this.RedirectToAction("Index");
            }
        }


        [HttpPost]
        public async Task<IActionResult> UpdateTanker(TankerModel model)
        {

            // Uses the same convention as insert, where 1 means success.
            int myData = await Tanker.UpdateTanker(model, TokenUser);
            if (myData == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Update Data", new NotyOptions { Timeout = 2 });
                return this.RedirectToAction("Index");
            }
            else
            {
                _toastNotification.AddErrorToastMessage("Gagal Update Data", new NotyOptions { Timeout = 2 });
                return this.RedirectToAction("Index");
            }
        }

        [HttpPost]
        public async Task<IActionResult> DeleteTanker(TankerModel model)
        {

            // The whole bound model is posted back to the service, not just the id.
            int myData = await Tanker.DeleteTanker(model, TokenUser);
            if (myData == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Hapus Data", new NotyOptions { Timeout = 2 });
                return this.RedirectToAction("Index");
            }
            else
            {
                _toastNotification.AddErrorToastMessage("Gagal Hapus Data", new NotyOptions { Timeout = 2 });
                return this.RedirectToAction("Index");
            }
        }
    }
}

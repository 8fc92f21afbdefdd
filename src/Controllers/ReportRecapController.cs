/*
 * Serves the report recap pages for a signed-in user. The constructor copies the user's name,
 * role, site, gas station code, token and menu access list out of session, reads the API addresses
 * and request timeout from configuration, and builds its helper services from that configuration.
 * Index renders its view with no model. ReportEndShift renders a filter form preset to the
 * session's site, passing the employee name, a shift option list and the menu list to the view.
 */
using System;
using System.Collections.Generic;
using BOSSDashboard.Data;
using BOSSDashboard.Models;
using BOSSDashboard.Service;
using BOSSDashboard.ServiceApi;
using BOSSDashboard.ServiceModel.Model;
using BOSSDashboard.Service.Export.Interface;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using DinkToPdf;
using BOSSDashboard.Sessions;
using NToastNotify;
using System.Text.Json;
using System.Net.Http.Headers;

namespace BOSSDashboard.Controllers
{
    [Auth(Menu = true)]
    public class ReportRecapController : Controller
    {
        /// <summary>
        /// Resolved from the current HttpContext on every access, so the constructor only works
        /// while a request is in progress.
        /// </summary>
        private ISession _session => _httpContextAccessor.HttpContext.Session;
        private readonly IToastNotification _toastNotification;
        private readonly ILogger<ReportRecapController> _logger;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private IUserService _userService { get; set; }
        private string EmployeeName;
        private string RoleEmployee;
        private readonly IConfiguration _config;
        private string UrlApi;
        private string UrlOneReport;
        /// <summary>
        /// These initializers run before the constructor body, which then replaces each helper with
        /// one built from the real configuration.
        /// </summary>
        private ComboHelper _combo = new ComboHelper(null, null);
        private DataRequest _Dr = new DataRequest(null);
        private string siteCode;
        private string gasStationCode;
        private OperasionalHelper _Opr = new OperasionalHelper(null, null);
        private int TimeoutRequest;
        private ShiftService Shf = new ShiftService(null);
        private ReportService Rep = new ReportService(null);
        private TransactionService Trans = new TransactionService(null);
        private string TokenUser;
        private readonly object datamenu;

        public ReportRecapController(IConfiguration config, ILogger<ReportRecapController> logger, IHttpContextAccessor httpContextAccessor,
             IToastNotification toastNotification, IUserService userService
           )
        {
            _config = config;
            _httpContextAccessor = httpContextAccessor;
            // ASP.NET Core creates a controller per request, so these session values are captured
            // once at the start of each request.
            EmployeeName = _session.GetString("name");
            RoleEmployee = _session.GetString("roleid");
            _logger = logger;
            UrlApi = _config.GetValue<string>("API");
            UrlOneReport = _config.GetValue<string>("OnereportAPI");
            siteCode = _session.GetString("siteCode");
            gasStationCode = _session.GetString("gasStationCode");
            // Convert.ToInt32 turns a missing setting (null) into 0 and throws FormatException on
            // non-numeric text.
            TimeoutRequest = Convert.ToInt32(_config.GetValue<string>("TimeoutRequest"));
            _combo = new ComboHelper(config, httpContextAccessor);
            _Dr = new DataRequest(_config);
            TokenUser = _session.GetString("token");
            _Opr = new OperasionalHelper(config, httpContextAccessor);
            _userService = userService;
            Shf = new ShiftService(config);
            Rep = new ReportService(config);
            Trans = new TransactionService(config);
            string menu = _session.GetString("AksesMenu");

            // When the session holds no "AksesMenu", datamenu stays null and [Auth(Menu = true)]
            // sends the request to login.
            if (menu == null)
            {
                this.RedirectToAction("~/Auth/LoginWebBoss");
            }
            else
            {
                // Malformed JSON in "AksesMenu" makes JsonSerializer throw a JsonException here,
                // failing controller construction.
                datamenu = JsonSerializer.Deserialize<List<Menu>>(menu);

            }
        }


        public IActionResult Index()
        {
            return View();
        }
        public IActionResult ReportEndShift()
        {
            ViewBag.EmployeeName = EmployeeName;
            // Only Site is preset, from the session site code; other filter fields keep their
            // defaults.
            ReportFilter filter = new ReportFilter
            {
                Site = siteCode,
            };
            ViewBag.EmployeeName = EmployeeName;
            // Shift choices for the form's drop-down, built by the combo helper.
            ViewBag.shiftworkday = _combo.ShiftToCombo();
            // The layout reads the menu from ViewData; it is null when the session had no menu
            // list.
            ViewData["Menu"] = datamenu;
            return View(filter);
        }




    }
}

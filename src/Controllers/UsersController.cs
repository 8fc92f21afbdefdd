/*
 * Lists, creates and edits dashboard users for the caller's site by calling the DataRequest and
 * UserService helpers with the session token. The constructor reads API settings from
 * configuration, and reads the employee name, site code, token and menu JSON from session into
 * fields that every action reuses. Listing, inserting and updating go through DataRequest, while
 * the edit form loads a single user through UserService. The add and edit posts count a result of
 * 1 as success, show a toast, and redirect to Index.
 */
using System.Threading.Tasks;
using BOSSDashboard.Data;
using BOSSDashboard.Service;
using BOSSDashboard.ServiceApi;
using BOSSDashboard.ServiceModel.Model;
using BOSSDashboard.Sessions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using NToastNotify;
using System;
using System.Runtime.Caching;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.Authorization;
using Newtonsoft.Json;
using System.ComponentModel.Design;
using DinkToPdf;
using DinkToPdf.Contracts;
using Microsoft.AspNetCore.Hosting.Server;
using System.Net;
using System.Text.Json;
using System.Data;
using System.IO.Ports;

using BOSSDashboard.Utility.Export;
using Microsoft.Extensions.Hosting;
using NPOI.SS.Util;

#pragma warning disable IDE0044 // Add readonly modifier
namespace BOSSDashboard.Controllers
{
    [Auth(Menu = true)]

    public class UsersController : Controller
    {

        private readonly Microsoft.Extensions.Configuration.IConfiguration _config;
        private readonly ILogger<UsersController> _logger;
        private readonly IToastNotification _toastNotification;
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Resolved from the current HttpContext on each access, so the constructor reads session
        /// values of the request being served.
        /// </summary>
        private ISession _session => _httpContextAccessor.HttpContext.Session;
        string UrlApi;
        string UrlOneReport;
        string employeeId;
        string employeeNumber;
        string employeeName;
        string gasStationCode;
        string siteCode;
        string Cookie;
        int TimeoutRequest;
        private readonly Random _random = new Random();
        /// <summary>
        /// These field initializers build helpers with null arguments; the constructor replaces all
        /// four with configured instances before it can return early.
        /// </summary>
        OperasionalHelper _Opr = new OperasionalHelper(null, null);
        ComboHelper _combo = new ComboHelper(null, null);
        DataRequest _Dr = new DataRequest(null);
        String TokenUser;
        UserService Usr = new UserService(null);
        /// <summary>
        /// Holds the parsed menu list that the views receive through ViewData["Menu"]; it stays
        /// null when the session has no AksesMenu entry.
        /// </summary>
        private readonly object datamenu;

        public UsersController(Microsoft.Extensions.Configuration.IConfiguration config, ILogger<UsersController> logger, IHttpContextAccessor httpContextAccessor, IToastNotification toastNotification)
        {
            _toastNotification = toastNotification;
            _httpContextAccessor = httpContextAccessor;
            _logger = logger;
            _config = config;
            UrlApi = _config.GetValue<string>("API");
            UrlOneReport = _config.GetValue<string>("OnereportAPI");
            employeeId = _config.GetValue<string>("employeeId");
            // Session values are copied once per controller instance; a missing key leaves the
            // field null, and the actions use these copies rather than rereading the session.
            employeeNumber = _session.GetString("employeeNumber");
            employeeName = _session.GetString("name");
            gasStationCode = _session.GetString("gasStationCode");
            siteCode = _session.GetString("siteCode");
            Cookie = _session.GetString("cookies");
            _Opr = new OperasionalHelper(config, httpContextAccessor);
            _combo = new ComboHelper(config,httpContextAccessor);
            // Convert.ToInt32 turns a missing setting (null) into 0 but throws FormatException for
            // non-numeric text, which stops the controller from being created.
            TimeoutRequest = Convert.ToInt32(_config.GetValue<string>("TimeoutRequest"));
            _Dr = new DataRequest(_config);
            TokenUser = _session.GetString("token");
            Usr = new UserService(config);
            var _menu = _session.GetString("AksesMenu");
            if (_menu == null)
            {
                // A constructor cannot redirect; this skips menu parsing, leaving datamenu null,
                // and [Auth(Menu = true)] sends the request to login.
                this.RedirectToAction("~/Auth/LoginWebBoss");
                return;
            }
            // The session entry must hold a JSON array of Menu objects; malformed JSON makes
            // System.Text.Json throw JsonException here.
            datamenu = System.Text.Json.JsonSerializer.Deserialize<List<BOSSDashboard.ServiceModel.Model.Menu>>(_menu);

        }
        [HttpGet]
        public async Task<IActionResult> IndexAsync()
        {
            // Users are fetched for the session site code and passed to the view through ViewData,
            // not as the view model.
            var model = await _Dr.GetUsers(siteCode, TokenUser);
            ViewData["UsersDto"] = model;
            ViewBag.EmployeeName = employeeName;
            ViewData["Menu"] = datamenu;
            return View();
        }

        [HttpGet]
        public IActionResult AddUsers()
        {
            ViewBag.EmployeeName = employeeName;
            ViewData["Menu"] = datamenu;
            // Only the site is prefilled, taken from the session; every other field keeps its
            // default.
            Users users = new ServiceModel.Model.Users();
            users.site = siteCode;
            return View(users);
        }

        [HttpPost]
        public async Task<IActionResult> AddUsersAsync(Users usr)
        {
            var addJoined = await _Dr.InsertUsers(usr, TokenUser);
            // Only a result of exactly 1 counts as success; any other value, such as 0, shows an
            // error toast and redisplays the form with the posted values and the layout data.
            if (addJoined == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Simpan Data", new NToastNotify.NotyOptions { Timeout = 3 });
                return this.RedirectToAction("Index");
            }
            else
            {
                _toastNotification.AddErrorToastMessage("Gagal Simpan Data", new NToastNotify.NotyOptions { Timeout = 3 });
                ViewBag.EmployeeName = employeeName;
                ViewData["Menu"] = datamenu;
                return View(usr);
            }
            
        }

        [HttpGet]
        public async Task<IActionResult> Ubah(string email)
        {
            var mod = new UsersUpdate();
            // Looks up one user by email within the session site; the list page uses DataRequest
            // for this instead.
            var md = await Usr.GetUsers(email, siteCode, TokenUser);
            // Only email, site, name and id are copied into the update model; other fields of the
            // fetched user are not edited on this page.
            mod.email = md.email;
            mod.site = md.site;
            mod.name = md.name;
            mod.id = md.id;
            ViewBag.EmployeeName = employeeName;
            ViewData["Menu"] = datamenu;

            md.site = siteCode;
            return View(mod);
        }



        [HttpPost]
        public async Task<IActionResult> Ubah(UsersUpdate usr)
        {
            
            
            // Both results redirect to Index, so unlike AddUsersAsync a failed update does not
            // redisplay the form and the entered changes are not kept.
            var addJoined = await _Dr.UpdateUsers(usr, TokenUser);
            if (addJoined == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Ubah Data", new NToastNotify.NotyOptions { Timeout = 3 });
                return this.RedirectToAction("Index");
            }
            else
            {
                _toastNotification.AddErrorToastMessage("Gagal Ubah Data", new NToastNotify.NotyOptions { Timeout = 3 });
                return this.RedirectToAction("Index");
            }
            
        }
    }
}

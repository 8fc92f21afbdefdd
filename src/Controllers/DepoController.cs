/*
 * Serves the depot pages of the dashboard: listing the depots of the current site and showing
 * insert, edit and delete forms whose posts go to DepoService. The constructor reads the user's
 * name, site, token and menu from the session once per request, and every action reuses those
 * fields. Each GET action passes the employee name and menu to its view. Each POST action calls
 * the service, turns its numeric result into a success or failure toast, and redirects back to the
 * list.
 */
using BOSSDashboard.Models;
using BOSSDashboard.Service;
using BOSSDashboard.ServiceApi;
using BOSSDashboard.ServiceModel.Model;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NToastNotify;
using Microsoft.AspNetCore.Http.Features;
using BOSSDashboard.Sessions;

namespace BOSSDashboard.Controllers
{
    /// <summary>
    /// Every action depends on session values read in the constructor, so a missing menu leaves
    /// datamenu null for this attribute to handle.
    /// </summary>
    [Auth(Menu = true)]
    public class DepoController : Controller
    {
        private readonly ILogger<DepoController> _logger;
        private readonly IConfiguration _config;
        private readonly IHttpContextAccessor _httpContextAccessor;
		private readonly IToastNotification _toastNotification;
        /// <summary>
        /// Resolved from the current HttpContext on each access, so it only works while a request
        /// is being handled.
        /// </summary>
        private ISession _session { get { return _httpContextAccessor.HttpContext.Session; } }
        /// <summary>
        /// Built with a null configuration; the constructor replaces both with instances given the
        /// injected configuration.
        /// </summary>
        DepoService Depo = new DepoService(null);
        DataRequest _Dr = new DataRequest(null);
        private string EmployeeName;
        public DepoController(IConfiguration config, ILogger<DepoController> logger,IHttpContextAccessor httpContextAccessor, IToastNotification toastNotification)
        {
            _config = config;
            // Must be assigned before any _session read below, because _session goes through this
            // accessor.
            _httpContextAccessor = httpContextAccessor;
            EmployeeName = _session.GetString("name");
            _logger = logger;
            UrlOneReport = _config.GetValue<string>("OnereportAPI");
            siteCode = _session.GetString("siteCode");
            gasStationCode = _session.GetString("gasStationCode");
            gasStationAddress = _session.GetString("gasStationAddress");
            TokenUser = _session.GetString("token");
            _Dr = new DataRequest(_config);
            Depo = new DepoService(_config);
            // Convert.ToInt32 turns a missing (null) session value into 0 instead of throwing, but
            // a non-numeric string still throws.
            utc = Convert.ToInt32(_session.GetString("utc"));

			_toastNotification = toastNotification;

			var dataMenu = _session.GetString("AksesMenu");
            if (dataMenu == null)
            {
                // A constructor cannot redirect: datamenu stays null and [Auth(Menu = true)] sends
                // the request to login.
                this.RedirectToAction("~/Auth/LoginWebBoss");
                return;
            }
            // The parsed menu list is what every action hands to its view as ViewData["Menu"].
            datamenu = System.Text.Json.JsonSerializer.Deserialize<List<BOSSDashboard.ServiceModel.Model.Menu>>(dataMenu);
        }
        private string UrlOneReport;
        private string siteCode;
        private string gasStationCode;
        private string gasStationAddress;
        private string TokenUser;
        private int utc;
        private readonly object datamenu;
		/// <summary>
		/// Under MVC's default trimming of the Async suffix this is reached as Index, the target of
		/// every redirect below. The list goes to the view through ViewData, not as the model.
		/// </summary>
		public async Task<IActionResult> IndexAsync()
        {
            var list = await this.Depo.get(this.siteCode,this.TokenUser);
            ViewData["DepoModel"] = list;
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            return View();
        }
        public IActionResult InsertDepo()
        {
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            // Starts the new record tied to the session's site.
            var model = new DepoModel();
            model.site = siteCode;
            return View(model);
        }
        public async Task<IActionResult> UpdateDepoAsync(int id)
        {
            // Loads one record by id with the user's token for the edit form whose POST is
            // UpdateDepo.
            var itemdepo = await this.Depo.getbyid(id,this.TokenUser);
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            return View(itemdepo);
        }
        public async Task<IActionResult> DeleteDepoAsync(int id)
        {
            // Loads the record to show before deleting; the confirming POST is DeleteDepo.
            var itemdepo = await this.Depo.getbyid(id,this.TokenUser);
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            return View(itemdepo);
        }
        /// <summary>
        /// Each POST treats a result of exactly 1 as success; 0, a negative value or anything above
        /// 1 shows the failure toast. Both branches redirect to Index, and NToastNotify carries the
        /// message to that next request.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> InsertDepo(DepoModel model)
        {
            var x = await this.Depo.InsertDepo(model,this.TokenUser);
            if (x == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Tambah Data", new NToastNotify.NotyOptions
                {
                    Timeout = 2
                });
                return RedirectToAction("Index");
            }
            else
            {
				_toastNotification.AddErrorToastMessage("Gagal Tambah Data", new NToastNotify.NotyOptions
				{
					Timeout = 2
				});
				return RedirectToAction("Index");
            }
        }

        [HttpPost]
        public async Task<IActionResult> UpdateDepo(DepoModel model)
        {
            var x = await this.Depo.UpdateDepo(model, this.TokenUser);
            if (x == 1)
            {
				_toastNotification.AddSuccessToastMessage("Sukses Update Data", new NToastNotify.NotyOptions
				{
					Timeout = 2
				});
				return RedirectToAction("Index");
            }
            else
            {
				_toastNotification.AddErrorToastMessage("Gagal Update Data", new NToastNotify.NotyOptions
				{
					Timeout = 2
				});
				return RedirectToAction("Index");
            }
        }
        [HttpPost]
        public async Task<IActionResult> DeleteDepo(DepoModel model)
        {
            // Passes the whole posted model, not just an id, together with the session token.
            var x = await this.Depo.DeleteDepo(model, this.TokenUser);
            if (x == 1)
            {
				_toastNotification.AddSuccessToastMessage("Sukses Hapus Data", new NToastNotify.NotyOptions
				{
					Timeout = 2
				});
				return RedirectToAction("Index");
            }
            else
            {
				_toastNotification.AddErrorToastMessage("Gagal Hapus Data", new NToastNotify.NotyOptions
				{
					Timeout = 2
				});
				return RedirectToAction("Index");
			}
        }
    }
}

/*
 * Serves the dashboard's product pages. It lists the current site's products and shows add, edit
 * and delete forms, whose posted data goes to ProductService with the user's token. The
 * constructor copies session values (name, site code, token, utc offset, menu JSON) into fields
 * once, so every action in the request works from that snapshot. GET actions fill the view with a
 * model plus the employee name and the deserialized menu for the layout. POST actions call the
 * service, treat a return of 1 as success and anything else as failure, queue a two-second toast
 * and redirect to Products.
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
    public class ProductController : Controller
    {
        #region Variable
        private readonly ILogger<ProductController> _logger;
        private readonly IConfiguration _config;
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Each access reads the session from the current request's HttpContext, so the constructor
        /// depends on the accessor having a live context when it runs.
        /// </summary>
        private ISession _session => _httpContextAccessor.HttpContext.Session;
        private readonly IToastNotification _toastNotification;
        /// <summary>
        /// The constructor replaces this with an instance built from the injected configuration,
        /// and does the same for _Dr.
        /// </summary>
        private ProductService Prod = new ProductService(null);
        private DataRequest _Dr = new DataRequest(null);
        private string EmployeeName;
        private string UrlOneReport;
        private string siteCode;
        private string gasStationCode;
        private string gasStationAddress;
        private string TokenUser;
        private int utc;
        /// <summary>
        /// Holds the deserialized List&lt;Menu&gt; that every view receives for the layout; it
        /// stays null when the session has no AksesMenu entry.
        /// </summary>
        private readonly dynamic datamenu;
        #endregion
        #region Construction
        public ProductController(IConfiguration config, ILogger<ProductController> logger, IHttpContextAccessor httpContextAccessor, IToastNotification toastNotification)
        {
            _config = config;
            _httpContextAccessor = httpContextAccessor;
            // Session values are read once here. GetString returns null for a missing key, so
            // fields such as siteCode and TokenUser can be null and are passed to the service as
            // they are.
            EmployeeName = _session.GetString("name");
            _logger = logger;
            UrlOneReport = _config.GetValue<string>("OnereportAPI");
            siteCode = _session.GetString("siteCode");
            gasStationCode = _session.GetString("gasStationCode");
            gasStationAddress = _session.GetString("gasStationAddress");
            TokenUser = _session.GetString("token");
            Prod = new ProductService(_config);
            _Dr = new DataRequest(_config);
            // Convert.ToInt32 turns a missing (null) utc value into 0 and throws FormatException
            // on non-numeric text; for example "7" gives 7.
            utc = Convert.ToInt32(_session.GetString("utc"));
            _toastNotification = toastNotification;
            string stAkses = _session.GetString("AksesMenu");
            // When "AksesMenu" is absent, datamenu stays null and [Auth(Menu = true)] redirects.
            if (stAkses == null)
            {
                RedirectToAction("~/Auth/LoginWebBoss");
                return;
            }
            datamenu = JsonSerializer.Deserialize<List<Menu>>(stAkses);

        }
        #endregion
        #region Product
        [HttpGet]
        public async Task<IActionResult> Products()
        {
            // Fetches the products for the session's site code, authenticated with the session
            // token.
            var getProduct = await Prod.GetProduct(siteCode, TokenUser);
            ViewData["Product"] = getProduct;
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            return View();
        }
        /// <summary>
        /// With MVC's default trimming of the Async suffix, this GET/POST pair is routed as
        /// UpdateProd. The GET loads the product by id so the edit form starts with its current
        /// values.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> UpdateProdAsync(int id)
        {
            Product prod = await Prod.GetProductById(id, TokenUser);
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            return View(prod);
        }
        [HttpPost]
        public async Task<IActionResult> UpdateProdAsync(Product prod)
        {
            // Only a result of exactly 1 counts as success; 0 or any other value shows the failure
            // toast, and both paths return to the list.
            var hasil = await Prod.UpdateProduct(prod, TokenUser);
            if (hasil == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Ubah Data", new NotyOptions
                {
                    Timeout = 2
                });
                return RedirectToAction("Products");
            }
            _toastNotification.AddErrorToastMessage("Gagal Ubah Data", new NotyOptions
            {
                Timeout = 2
            });
            return RedirectToAction("Products");
        }
        [HttpGet]
        public IActionResult AddProd()
        {
            // Setting site to the session's site code ties the new product to the current site
            // when the form posts the model back.
            Product prod = new Product();
            prod.site = siteCode;
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            return View(prod);
        }
        [HttpPost]
        public async Task<IActionResult> AddProd(Product prod)
        {
            var hasil = await Prod.AddProd(prod, TokenUser);
            if (hasil == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Tambah Data", new NotyOptions
                {
                    Timeout = 2
                });
                return RedirectToAction("Products");
            }
            _toastNotification.AddErrorToastMessage("Gagal Tambah Data", new NotyOptions
            {
                Timeout = 2
            });
            return RedirectToAction("Products");
        }
        [HttpGet]
        public async Task<IActionResult> DeleteProd(int id)
        {
            // Loads the product so the user can confirm it before the POST action deletes it.
            Product prod = await Prod.GetProductById(id, TokenUser);
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            return View(prod);
        }
        [HttpPost]
        public async Task<IActionResult> DeleteProd(Product prod)
        {
            // Only prod.id is taken from the posted model; the other posted fields play no part in
            // the delete.
            var hasil = await Prod.DeleteProd(prod.id, TokenUser);
            if (hasil == 1)
            {
                _toastNotification.AddSuccessToastMessage("Sukses Delete Data", new NotyOptions
                {
                    Timeout = 2
                });
                return RedirectToAction("Products");
            }
            _toastNotification.AddErrorToastMessage("Gagal Delete Data", new NotyOptions
            {
                Timeout = 2
            });
            return RedirectToAction("Products");
        }
        [HttpGet]
        public IActionResult Detail(int productnumber)
        {

            return View();
        }
        #endregion
    }
}

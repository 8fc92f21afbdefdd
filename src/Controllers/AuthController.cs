/*
 * Handles sign-in, sign-out and password change by turning form posts into remote login calls and
 * copying the returned employee details into the ASP.NET Core session. There are two login flows.
 * Login looks up the site through the operational helper and posts straight to the configured API.
 * LoginWebBoss goes through AuthService and also stores a token and the menu. Later requests rely
 * on the session keys written here, above all employeeNumber, which both GET login actions test to
 * decide whether the user is already signed in.
 */
using BOSSDashboard.Data;
using BOSSDashboard.Models;
using BOSSDashboard.Service;
using BOSSDashboard.ServiceModel.Model;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace BOSSDashboard.Controllers
{
    public class AuthController : Controller
    {
        private readonly IConfiguration _config;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private string UrlApi;

        private ISession _session => _httpContextAccessor.HttpContext.Session;
        /// <summary>
        /// Placeholders built with null arguments; the constructor replaces all three with
        /// instances bound to the injected configuration and accessor.
        /// </summary>
        ComboHelper _combo = new ComboHelper(null, null);
        OperasionalHelper _Opr = new OperasionalHelper(null, null);
        AuthService Auth = new AuthService(null);

        public AuthController(IConfiguration config, IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
            _config = config;
            _combo = new ComboHelper(config, httpContextAccessor);
            _Opr = new OperasionalHelper(config, httpContextAccessor);
            UrlApi = _config.GetValue<string>("OnereportAPI");
            Auth = new AuthService(this._config);
        }
        [HttpGet]
        [AllowAnonymous]
        public IActionResult Login()
        {
            ModelState.Clear();
            // A null or empty employeeNumber counts as signed out. Logout writes an empty string
            // there, so a logged-out session also gets the form.
            var username = HttpContext.Session.GetString("employeeNumber");
            if (username == null || username == "")
            {
                ViewBag.Invalid = false;
                ViewBag.Site = _combo.SiteToCombo();
                return View();
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }
        }
        [HttpPost]
        [AllowAnonymous]
        public async Task<IActionResult> Login(EmployeeLogin _loginUser)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // The site is looked up from the terminal code the user entered; a null site
                    // stops the login with the unregistered-site message further down.
                    var SiteData = await _Opr.GetSite(_loginUser.terminalCode);
                    if (SiteData.site != null)
                    {
                        using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                        {
                            // The configured base is joined to the path by plain string
                            // concatenation, so it must end with a slash for the Employee/Login
                            // path to form correctly.
                            var apiUrl = _config.GetValue<string>("API");
                            // The entered terminal code is replaced by a fixed value before
                            // serializing, so the posted body never carries the user's choice; the
                            // session keeps the looked-up site instead.
                            _loginUser.terminalCode = "GSFWEBI";
                            var inputJson = JsonConvert.SerializeObject(_loginUser);
                            client.DefaultRequestHeaders.Add("XUserAuthId", "ServiceAdmin");
                            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                            var builder = new UriBuilder(new Uri(apiUrl + "Employee/Login"));
                            var httpcontent = new HttpRequestMessage(HttpMethod.Post, builder.Uri);
                            httpcontent.Content = new StringContent(inputJson, Encoding.UTF8, "application/json");
                            var response = await client.SendAsync(httpcontent);
                            var result = response.Content.ReadAsStringAsync().Result;
                            var outputcookies = "";

                            // HttpResponseHeaders groups every Set-Cookie value under one key, so
                            // SingleOrDefault finds at most one entry; when there is none, the
                            // default pair's null Value becomes an empty sequence.
                            var matchingValues = response.Headers.SingleOrDefault(header => header.Key == "Set-Cookie").Value ?? Enumerable.Empty<string>();
                            // Each cookie is cut to the part before its first semicolon. For
                            // example, "a=1; path=/" and "b=2; HttpOnly" give "a=1;b=2;", which is
                            // later stored under the cookies key.
                            foreach (var item in matchingValues)
                            {
                                var cut = item.Split(";");
                                outputcookies = outputcookies + cut[0] + ";";

                            }

                            // A success status alone is not enough; an empty body is also treated
                            // as a failed login.
                            if (response.IsSuccessStatusCode && !string.IsNullOrEmpty(result))
                            {

                                var Logindetail = JsonConvert.DeserializeObject<Loginresponse>(result);
                                HttpContext.Session.SetString("employeeId", Logindetail.employeeId.ToString());
                                HttpContext.Session.SetString("employeeNumber", Logindetail.employeeNumber);
                                HttpContext.Session.SetString("name", Logindetail.name);
                                HttpContext.Session.SetString("roleid", Logindetail.roleid.ToString());
                                HttpContext.Session.SetString("rolename", Logindetail.rolename);
                                HttpContext.Session.SetString("gasStationCode", Logindetail.gasStationCode);
                                HttpContext.Session.SetString("siteCode", SiteData.site);
                                HttpContext.Session.SetString("cookies", outputcookies);

                                return RedirectToAction("Index", "Home");
                            }
                            else
                            {
                                ViewBag.Invalid = true;
                                ModelState.AddModelError(string.Empty, "User ID tidak ditemukan / Password tidak sesuai.");
                            }
                        }
                    }
                    else
                    {
                        ViewBag.Invalid = true;
                        ModelState.AddModelError(string.Empty, "Data SPBU Tidak Terdaftar");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including the 30-second client timeout or a body that does not
                    // deserialize, is reported with the same credential message as a rejected
                    // login.
                    string msg = ex.Message;
                    ViewBag.Invalid = true;
                    ModelState.AddModelError(string.Empty, "User ID tidak ditemukan / Password tidak sesuai.");
                }
            }
            else
            {
                ViewBag.Invalid = true;
                ModelState.AddModelError(string.Empty, "User ID tidak ditemukan / Password tidak sesuai.");
            }
            // Every failure path ends here, rendering the login view with the model errors added
            // above.
            return View();
        }

        [HttpGet]
        public IActionResult Logout()
        {
            // Clear removes every key. The three empty strings written afterwards keep
            // employeeNumber present but empty, which the login actions treat as signed out.
            HttpContext.Session.Clear();
            HttpContext.Session.SetString("Token", "");
            HttpContext.Session.SetString("Email", "");
            HttpContext.Session.SetString("employeeNumber", "");

            return RedirectToAction("LoginWebBoss", "Auth");
        }

        [HttpGet]
        public IActionResult UserAccount()
        {
            ChangePassword model = new ChangePassword();
            // Null when no one is signed in; the view then gets a model with no employee number.
            var employeeNumber = HttpContext.Session.GetString("employeeNumber");
            model.employeeNumber = employeeNumber;
            return View(model);
        }

        [HttpPost]
        public async Task<IActionResult> UserAccount(ChangePassword model)
        {
            // A fresh AuthHelper is built per request; its boolean result picks the message, and
            // the posted model is shown again either way.
            ViewBag.Result = await new AuthHelper(_config, _httpContextAccessor).UbahPassword(model) ? "Sukses Ubah Password" : "Gagal Ubah Password";
            return View(model);
        }

        [HttpGet]
        [AllowAnonymous]
        public IActionResult LoginWebBoss()
        {
            ModelState.Clear();
            var username = HttpContext.Session.GetString("employeeNumber");
            if (username == null || username == "")
            {
                ViewBag.Invalid = false;
                ViewBag.Site = _combo.SiteToCombo();
                return View();
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }
        }
        [HttpPost]
        [AllowAnonymous]
        public async Task<IActionResult> LoginWebBoss(EmployeeLogin _loginUser)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // The form model is mapped onto the request type AuthService expects, with the
                    // terminal code passed as the site.
                    LoginWebboss _loginWeb = new LoginWebboss();
                    _loginWeb.UserName = _loginUser.employeeNumber;
                    _loginWeb.Password = _loginUser.password;
                    _loginWeb.Site = _loginUser.terminalCode;

                    var model = await Auth.LoginAsync(_loginWeb);
                    // A null loginRespone is the only failure signal checked here; exceptions from
                    // the call go to the catch.
                    if (model.loginRespone != null)
                    {
                        HttpContext.Session.SetString("siteCode", _loginUser.terminalCode);
                        HttpContext.Session.SetString("employeeId", model.loginRespone.employeeId.ToString());
                        // If any string member here is null, its ToString call throws and the
                        // catch below reports it as a credential failure.
                        HttpContext.Session.SetString("employeeNumber", model.loginRespone.employeeNumber.ToString());
                        HttpContext.Session.SetString("name", model.loginRespone.name.ToString());
                        HttpContext.Session.SetString("roleid", model.loginRespone.roleid.ToString());
                        HttpContext.Session.SetString("rolename", model.loginRespone.rolename.ToString());
                        HttpContext.Session.SetString("gasStationCode", model.loginRespone.gasStationCode.ToString());
                        HttpContext.Session.SetString("token", model.token);
                        HttpContext.Session.SetString("gasStationName", model.loginRespone.gasStationName.ToString());
                        HttpContext.Session.SetString("gasStationAddress", model.loginRespone.gasStationAddress.ToString());
                        HttpContext.Session.SetString("utc", model.loginRespone.utc.ToString());
                        HttpContext.Session.SetString("oldpassword", _loginUser.password);
                        // This flow stores a token instead of forwarded cookies, so the cookies
                        // key is written empty.
                        HttpContext.Session.SetString("cookies", "");
                        // The company code is written only when the response carries a non-empty
                        // value; otherwise the key is left as it was.
                        if (!string.IsNullOrEmpty(model.loginRespone.companycode))
                        {
                            HttpContext.Session.SetString("companycode", model.loginRespone.companycode);
                        }

                        // The default cache is shared by the whole process, so this entry holds
                        // the menu of the most recent successful login.
                        System.Runtime.Caching.ObjectCache cache = System.Runtime.Caching.MemoryCache.Default;
                        var menuitem = model.menu;
                        string cacheName = "menulist";

                        var cacheItemPolicy = new System.Runtime.Caching.CacheItemPolicy();
                        cacheItemPolicy.AbsoluteExpiration = DateTime.Now.AddHours(1.0);

                        // MemoryCache.Add does not overwrite an existing key, so the old entry is
                        // removed first; the new one expires one hour after being added, by local
                        // clock.
                        cache.Remove(cacheName);
                        cache.Add(cacheName, menuitem, cacheItemPolicy);

                        // The same menu is also kept per user, serialized as JSON in the session
                        // under AksesMenu.
                        string aksesmenu = System.Text.Json.JsonSerializer.Serialize<List<Menu>>(menuitem);
                        HttpContext.Session.SetString("AksesMenu", aksesmenu);

                        // Unlike Login, which goes to Index, this flow lands on the Home
                        // controller's dashboard action.
                        return RedirectToAction("dashboard", "Home");
                    }
                    else
                    {
                        ViewBag.Invalid = true;
                        ModelState.AddModelError(string.Empty, "User ID tidak ditemukan / Password tidak sesuai.");
                    }
                }
                catch (Exception ex)
                {
                    // As in Login, any exception is shown to the user as the generic credential
                    // message.
                    string msg = ex.Message;
                    ViewBag.Invalid = true;
                    ModelState.AddModelError(string.Empty, "User ID tidak ditemukan / Password tidak sesuai.");
                }
            }
            else
            {
                ViewBag.Invalid = true;
                ModelState.AddModelError(string.Empty, "User ID tidak ditemukan / Password tidak sesuai.");
            }
            return View();
        }
    }
}

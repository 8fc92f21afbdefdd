/*
 * Serves a site's dashboard pages and a few small JSON endpoints. The constructor copies the
 * user's site code, token, display values, hour offset and menu from the session into fields, and
 * builds the service helpers from configuration. Most actions then work out local time as UTC plus
 * that offset. They ask ShiftService for the day's shift windows to find the current shift and
 * business date, and pass the resulting ReportFilter to DataRequest or DepositService. Fetched
 * transaction rows are split into "terra" rows and the rest, then grouped, summed and handed to
 * Razor views through ViewData and ViewBag, with chart series serialized to JSON strings.
 */
using System;
using BOSSDashboard.Models;
using BOSSDashboard.ServiceModel.Model;
using BOSSDashboard.Service;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using BOSSDashboard.Sessions;
using BOSSDashboard.Data;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Microsoft.AspNetCore.Mvc.Rendering;
using NPOI;
using static BOSSDashboard.ServiceModel.Response.DashboardSKDto;
using static BOSSDashboard.ServiceModel.Response.DepositDto;
using System.Text.Json;
using BOSSDashboard.ServiceModel.Response;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using BOSSDashboard.ServiceApi;
using BOSSDashboard.Utility.Export;
using Newtonsoft.Json;

namespace BOSSDashboard.Controllers
{
    /// <summary>
    /// The Auth attribute applies to every action here, including the JSON endpoints and Error.
    /// </summary>
    [Auth]
    public class HomeController : Controller
    {
        private readonly ILogger<HomeController> _logger;

        private readonly IConfiguration _config;
        /// <summary>
        /// Resolves the session from the current HttpContext on every access, so
        /// _httpContextAccessor must already be assigned before the first read.
        /// </summary>
        private ISession _session => _httpContextAccessor.HttpContext.Session;
        private readonly IHttpContextAccessor _httpContextAccessor;

        /// <summary>
        /// These initializers build helpers with null configuration; the constructor replaces each
        /// one with an instance built from the injected IConfiguration, so actions use the
        /// configured ones.
        /// </summary>
        OperasionalHelper _Opr = new OperasionalHelper(null, null);
        DataRequest _Dr = new DataRequest(null);
        EmployeeService Emp = new EmployeeService(null);
        ShiftService Shf = new ShiftService(null);
        DepositService Dep = new DepositService(null);
        ComboHelper _combo = new ComboHelper(null, null);
        SiteConfigService SConf = new SiteConfigService(null);

        /// <summary>
        /// The session-derived values below are captured once when the controller is constructed,
        /// which ASP.NET Core does per request, so each request sees the session as it was at the
        /// start of that request.
        /// </summary>
        private string EmployeeName;
        private string UrlOneReport;
        private string siteCode;
        private string gasStationCode;
        private string gasStationAddress;
        private string TokenUser;
        /// <summary>
        /// Hour offset added to DateTime.UtcNow to get the site's local time; for example, an
        /// offset of 7 turns 20:00 UTC into 03:00 on the next day.
        /// </summary>
        private int utc;
        /// <summary>
        /// Menu list for the layout. It is assigned only when the AksesMenu session entry exists;
        /// otherwise it stays null and every view receives a null Menu.
        /// </summary>
        private readonly object datamenu;

        public HomeController(IConfiguration config,
             ILogger<HomeController> logger,IHttpContextAccessor httpContextAccessor)
        {

            _config = config;
            // The accessor is assigned before any session read because the _session property
            // dereferences it.
            _httpContextAccessor = httpContextAccessor;
            EmployeeName = _session.GetString("name");
            _logger = logger;
            // Base address of the report API, read from the OnereportAPI configuration key; no
            // action in this controller reads it.
            UrlOneReport = _config.GetValue<string>("OnereportAPI");
            siteCode = _session.GetString("siteCode");
            gasStationCode = _session.GetString("gasStationCode");
            gasStationAddress = _session.GetString("gasStationAddress");

            TokenUser = _session.GetString("token");
            _Opr = new OperasionalHelper(config, httpContextAccessor);
            _Dr = new DataRequest(_config);
            // Convert.ToInt32 returns 0 for a null string, so a session without "utc" treats local
            // time as UTC; a non-numeric value throws FormatException here.
            utc = Convert.ToInt32(_session.GetString("utc"));
            Emp = new EmployeeService(config);
            Shf = new ShiftService(config);
            Dep = new DepositService(config);
            SConf = new SiteConfigService(_config);
            _combo = new ComboHelper(config, httpContextAccessor);
            // AksesMenu holds a JSON array of Menu objects; when it is missing the constructor
            // stops at the return below and datamenu keeps its default null.
            var getmenu = _session.GetString("AksesMenu");
            if (getmenu == null)
            {
                this.RedirectToAction("~/Auth/LoginWebBoss");
                return;
            }
            datamenu = System.Text.Json.JsonSerializer.Deserialize<List<ServiceModel.Model.Menu>>(getmenu);
        }
        /// <summary>
        /// GET dashboard that renders the page layout without fetching data. The shift list,
        /// transactions, employees, terra and sync info are all freshly created empty objects, so
        /// every total is zero, every chart series is an empty JSON array, and Status is "Get".
        /// </summary>
        [HttpGet]
        public IActionResult IndexAsync()
        {
            // Local time is UTC plus the session offset; d holds today's and diff yesterday's
            // local date, both as yyyy-MM-dd strings.
            var e = DateTime.UtcNow;
            var Dt = e.AddHours(utc);
            var previousDay = Dt.AddDays(-1);

            string d = Dt.ToString("yyyy-MM-dd");
            string diff = previousDay.ToString("yyyy-MM-dd");

            var _rep = new ReportFilter();
            _rep.Site = siteCode;
            _rep.BizDate = d;
            _rep.Shift = 0;
            List<ShiftWorkDay> shiftWorkDays = new List<ShiftWorkDay>();
            // With the empty list here no shift window matches, so FirstOrDefault yields 0 and the
            // branch below sets shift 3 and yesterday's business date.
            int shift = shiftWorkDays.Where(x => Convert.ToDateTime(x.open) <= Dt && Convert.ToDateTime(x.close) >= Dt)
            .Select(x => x.shiftid).FirstOrDefault();
            if (shift == 0)
            {
                shift = 3;
                _rep.BizDate = diff;
            }
            else
            {
                var strshift = shiftWorkDays.Select(x => x.open.ToString()).FirstOrDefault();
                _rep.BizDate = Convert.ToDateTime(strshift).ToString("yyyy-MM-dd");
            }

            if (shiftWorkDays != null)
            {
                _rep.Shift = shift;
            }
            else
            {
                _rep.Shift = 1;
            }


            // These objects are created empty and never filled, so the sums below are 0,
            // DataEmployee is 0, and lastsync and status are the defaults of new instances.
            List<deposit> dep = new List<deposit>();
            List<TransactionsSK> transactionssk = new List<TransactionsSK>();
            SiteDataInfo siteDataInfos = new SiteDataInfo();
            Terra terra = new Terra();
            List<DataEmployee> DataEmp = new List<DataEmployee>();




            // Groups rows by the hour key jam and sums the amounts per hour in hour order, giving
            // the same series shape that the POST Index builds from real data.
            var transactions = transactionssk.GroupBy(t => t.jam)
                    .Select(t => new
                    {
                        jam = t.Key,
                        amount = t.Sum(u => u.amount)

                    }).OrderBy(a => a.jam).ToList();

            var productptransaction = transactionssk.GroupBy(t => t.productname)
                    .Select(t => new
                    {
                        productname = t.Key,
                        quantity = t.Sum(u => u.quantity),
                        color = t.Select(a => a.color).FirstOrDefault()
                    }).OrderBy(a => a.productname).ToList();

            var paymenttransaction = transactionssk.GroupBy(t => t.paymenttype)
                   .Select(t => new
                   {
                       paymenttype = t.Key,
                       amount = t.Sum(u => u.amount)
                   }).OrderBy(a => a.paymenttype).ToList();
            var listvolumeoperator = new List<TransactionsOperator>();


            // Terra rows are totalled separately by volume and amount; here both totals are 0
            // because the list is empty.
            var TotalVolTerra = transactionssk.Where(x => x.transactiontype == "terra")
                  .Sum(t => t.quantity);

            var TotalAmountTerra = transactionssk.Where(x => x.transactiontype == "terra")
                    .Sum(t => t.amount);

            var TotalVolIsiBensin = transactionssk.Where(x => x.paymenttype == "isibensin")
                .Sum(t => t.quantity);

            ViewData["DataEmployee"] = DataEmp.Count();
            ViewData["DataPenjualan"] = transactionssk.Sum(x => x.amount);
            ViewData["DataVolume"] = transactionssk.Sum(x => x.quantity);
            ViewData["DataCash"] = transactionssk.Where(x => x.paymenttype == "cash").Sum(t => t.amount);
            ViewData["DataNonCash"] = transactionssk.Where(x => x.paymenttype != "cash").Sum(t => t.amount);

            // Chart series are passed as JSON strings produced by Newtonsoft.Json, while
            // OprTransaksi carries the list object itself.
            ViewData["AreaTransaksi"] = JsonConvert.SerializeObject(transactions.ToList());
            ViewData["BarProdukTransaksi"] = JsonConvert.SerializeObject(productptransaction.ToList());
            ViewData["PaymentTransaksi"] = JsonConvert.SerializeObject(paymenttransaction.ToList());
            ViewData["VolumeOperator"] = JsonConvert.SerializeObject(listvolumeoperator.ToList());
            ViewData["OprTransaksi"] = listvolumeoperator;
            ViewData["LastSyncData"] = siteDataInfos.lastsync;
            ViewData["TimeZone"] = "";
            ViewData["Menu"] = datamenu;
            ViewData["TotalVolTerra"] = TotalVolTerra;
            ViewData["TotalAmountTerra"] = TotalAmountTerra;
            ViewData["TotalVolIsiBensin"] = TotalVolIsiBensin;


            ViewBag.EmployeeName = EmployeeName;
            ViewBag.gasStationCode = gasStationCode;
            ViewBag.siteCode = siteCode;
            ViewBag.StatusTera = terra.status;

            // Status tells the view which variant produced it: "Get" for the empty render and
            // "Post" for the data-filled ones.
            ViewData["Status"] = "Get";
            ViewData["Title"] = "Dashboard";
            return View();
        }

        /// <summary>
        /// POST dashboard with real data. It resolves the current shift and business date, fetches
        /// the SK transactions for them, and fills the same ViewData keys as the GET variant. Terra
        /// rows are left out of every sales total and chart and appear only in TotalVolTerra and
        /// TotalAmountTerra.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Index()
        {
            var e = DateTime.UtcNow;
            var Dt = e.AddHours(utc);
            var previousDay = Dt.AddDays(-1);

            string d = Dt.ToString("yyyy-MM-dd");
            string PeriodPrevious = previousDay.ToString("yyyy-MM-dd");

            var _rep = new ReportFilter();
            _rep.Site = siteCode;
            _rep.BizDate = d;
            _rep.Shift = 0;
            // Shift windows for today's local date are requested with Shift 0 before the current
            // shift is known.
            List<ShiftWorkDay> shiftWorkDays = await Shf.GetShiftSite(_rep, TokenUser);
            // Picks the shift whose open-to-close window contains local time. When none matches,
            // FirstOrDefault gives 0, which is treated as shift 3 of the previous business day: at
            // 02:00 on the 10th with no matching window, BizDate becomes the 9th and Shift becomes
            // 3. When a window matches, BizDate comes from the open time of the first shift in the
            // list, not necessarily the matched one.
            int shift = shiftWorkDays.Where(x => Convert.ToDateTime(x.open) <= Dt && Convert.ToDateTime(x.close) >= Dt)
            .Select(x => x.shiftid).FirstOrDefault();
            if (shift == 0)
            {
                shift = 3;
                _rep.BizDate = PeriodPrevious;
            }
            else
            {
                var strshift = shiftWorkDays.Select(x => x.open.ToString()).FirstOrDefault();
                _rep.BizDate = Convert.ToDateTime(strshift).ToString("yyyy-MM-dd");
            }
            if (shiftWorkDays != null)
            {
                _rep.Shift = shift;
            }
            else
            {
                _rep.Shift = 1;
            }


            // Fetches the transaction rows for the resolved site, business date and shift; the
            // hour, product, payment type, operator, amount and quantity fields are aggregated
            // below.
            var transactions_sk = await _Dr.gettransactionssk(_rep);


            var transactions = transactions_sk.Where(x => x.transactiontype != "terra").GroupBy(t => t.jam)
                    .Select(t => new
                    {
                        jam = t.Key,
                        amount = t.Sum(u => u.amount)

                    }).OrderBy(a => a.jam).ToList();

            var productptransaction = transactions_sk.Where(x => x.transactiontype != "terra").GroupBy(t => t.productname)
                    .Select(t => new
                    {
                        productname = t.Key,
                        quantity = t.Sum(u => u.quantity),
                        color = t.Select(a=>a.color).FirstOrDefault()
                    }).OrderBy(a => a.productname).ToList();

            // In this series the property named quantity holds the summed amount per payment type,
            // along with the first row's paymentcolor; the JSON keys the view reads follow these
            // property names.
            var paymenttransaction = transactions_sk.Where(x => x.transactiontype != "terra").GroupBy(t => t.paymenttype)
                    .Select(t => new
                    {
                        paymenttype = t.Key,
                        quantity=t.Sum(u=>u.amount),
                        paymentcolor = t.Select(a=>a.paymentcolor).FirstOrDefault()
                    }).OrderBy(a => a.paymenttype).ToList();

            // Totals amount and volume per operator name, taking operatorname from the group's
            // first row, which equals the group key.
            var volOperatorsk = transactions_sk.Where(x => x.transactiontype != "terra").GroupBy(l => l.operatorname)
                    .Select(cl => new TransactionsOperator()
                    {
                        operatorname = cl.First().operatorname,
                        amount = cl.Sum(a => a.amount),
                        volume = cl.Sum(a => a.quantity),

                    }).ToList();

            // The chart series drops the operator names unmanned, ib_fleet and ib_mobile and sorts
            // by ascending volume. OprTransaksi below still receives the full, unsorted
            // per-operator list, including those names.
            var listvolumeoperator = volOperatorsk.Where(n => n.operatorname != "unmanned" && n.operatorname != "ib_fleet" && n.operatorname != "ib_mobile")
           .OrderBy(a => a.volume);

            var TotalVolTerra = transactions_sk.Where(x => x.transactiontype=="terra")
                .Sum(t => t.quantity);

            var TotalAmountTerra = transactions_sk.Where(x => x.transactiontype == "terra")
                    .Sum(t => t.amount);

            // IsiBensin volume counts only non-terra rows whose payment type is exactly
            // "isibensin".
            var TotalVolIsiBensin = transactions_sk.Where(x => x.transactiontype != "terra").Where(x => x.paymenttype == "isibensin")
                .Sum(t => t.quantity);

            // Cash means paymenttype exactly "cash". Every other value, including null, counts as
            // non-cash, so DataCash plus DataNonCash equals DataPenjualan.
            ViewData["DataPenjualan"] = transactions_sk.Where(x => x.transactiontype != "terra").Sum(x => x.amount);
            ViewData["DataVolume"] = transactions_sk.Where(x => x.transactiontype != "terra").Sum(x => x.quantity);
            ViewData["DataCash"] = transactions_sk.Where(x => x.transactiontype != "terra").Where(x => x.paymenttype == "cash").Sum(t => t.amount);
            ViewData["DataNonCash"] = transactions_sk.Where(x => x.transactiontype != "terra").Where(x => x.paymenttype != "cash").Sum(t => t.amount);
            ViewData["AreaTransaksi"] = JsonConvert.SerializeObject(transactions.ToList());
            ViewData["BarProdukTransaksi"] = JsonConvert.SerializeObject(productptransaction.ToList());
            ViewData["PaymentTransaksi"] = JsonConvert.SerializeObject(paymenttransaction.ToList());
            ViewData["VolumeOperator"] = JsonConvert.SerializeObject(listvolumeoperator.ToList());
            ViewData["OprTransaksi"] = volOperatorsk;
            ViewData["TimeZone"] = "";
            ViewData["Menu"] = datamenu;
            ViewData["Status"] = "Post";
            ViewData["TotalVolTerra"] = TotalVolTerra;
            ViewData["TotalAmountTerra"] = TotalAmountTerra;
            ViewData["TotalVolIsiBensin"] = TotalVolIsiBensin;


            ViewBag.EmployeeName = EmployeeName;
            ViewBag.gasStationCode = gasStationCode;
            ViewBag.siteCode = siteCode;
            return View();
        }
        public IActionResult Privacy()
        {
            return View();
        }

        /// <summary>
        /// Turns off response caching and gives the error view the current Activity id, or the
        /// request's trace identifier when no Activity is running.
        /// </summary>
        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }

        /// <summary>
        /// Shows per-operator limit data for the current shift, or for the previous shift when
        /// status is true, along with a DetailData display flag read from the site configuration.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> PersentaseOperator(bool status)
        {
            var e = DateTime.UtcNow;
            var Dt = e.AddHours(utc);
            var previousDay = Dt.AddDays(-1);

            string d = Dt.ToString("yyyy-MM-dd");
            string PeriodPrevious = previousDay.ToString("yyyy-MM-dd");

            var _rep = new ReportFilter();
            _rep.Site = siteCode;
            _rep.BizDate = d;
            _rep.Shift = 0;
            List<ShiftWorkDay> shiftWorkDays = await Shf.GetShiftSite(_rep, TokenUser);
            int shift = shiftWorkDays.Where(x => Convert.ToDateTime(x.open) <= Dt && Convert.ToDateTime(x.close) >= Dt)
            .Select(x => x.shiftid).FirstOrDefault();
            if (shift == 0)
            {
                shift = 3;
                _rep.BizDate = PeriodPrevious;
            }
            else
            {
                var strshift = shiftWorkDays.Select(x => x.open.ToString()).FirstOrDefault();
                _rep.BizDate = Convert.ToDateTime(strshift).ToString("yyyy-MM-dd");
            }
            if (shiftWorkDays != null)
            {
                _rep.Shift = shift;
            }
            else
            {
                _rep.Shift = 1;
            }

            // With status true the filter steps back one shift. From shift 1 the previous shift is
            // shift 3 of the previous day, so the shift list is fetched again for yesterday and
            // its shiftid 3 entry is chosen, or 0 if there is none. From shift 2 or 3 only the
            // number drops by one (3 becomes 2) and BizDate stays as resolved.
            if (status)
            {
                if(shift == 1)
                {
                    // e is reused to hold the previous local day, and d becomes that date, which
                    // also becomes _rep.BizDate.
                    e = Dt.AddDays(-1);
                    d = e.ToString("yyyy-MM-dd");

                    _rep.Site = siteCode;
                    _rep.BizDate = d;
                    _rep.Shift = 0;
                    shiftWorkDays = await Shf.GetShiftSite(_rep, TokenUser);
                    shift = shiftWorkDays.Where(x => x.shiftid == 3)
                    .Select(x => x.shiftid).FirstOrDefault();
                    _rep.Shift = shift;
                }
                else
                {
                    _rep.Shift = shift - 1;
                }
   
            }

            // DetailData defaults to "Hide". A MONITORINGOPERATORDETAIL entry in the site
            // configuration overrides it with its val, while a null list, a missing entry or a
            // null val keeps the default.
            List<BOSSDashboard.Models.SiteConfigModelcs> getSiteConfig = await SConf.GetSiteConfig(siteCode,TokenUser);
            string DetailData = "Hide";
            if (getSiteConfig != null)
            {
                string val = getSiteConfig.Where(x => x.paramname == "MONITORINGOPERATORDETAIL").Select(x => x.val).FirstOrDefault();

                if (val != null)
                {
                    DetailData = val;
                }
            }
            ViewData["DetailData"] = DetailData;

            // Copies the resolved site, date and shift into a FilterLimitasi for the deposit
            // service's limit query; the returned rows go to the view as OprTransaksi.
            FilterLimitasi filterLimitasi = new FilterLimitasi();
            filterLimitasi.Site = _rep.Site;
            filterLimitasi.BizDate= _rep.BizDate;
            filterLimitasi.Shift=_rep.Shift;
            List<LimitasiData> getLimitasidata = await Dep.getlimitasidata(filterLimitasi,TokenUser);

            ViewData["OprTransaksi"] = getLimitasidata;
            ViewData["Menu"] = datamenu;

            ViewBag.EmployeeName = EmployeeName;
            ViewBag.gasStationCode = gasStationCode;
            ViewBag.siteCode = siteCode;
            return View();
        }

        /// <summary>
        /// JSON endpoint that returns the sum of deposit amounts for the currently resolved shift
        /// and business date, or 0 when the deposit list is empty.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetSetoran()
        {
            var e = DateTime.UtcNow;
            var Dt = e.AddHours(utc);
            var previousDay = Dt.AddDays(-1);

            string d = Dt.ToString("yyyy-MM-dd");
            string PeriodPrevious = previousDay.ToString("yyyy-MM-dd");


            var _rep = new ReportFilter();
            _rep.Site = siteCode;
            _rep.BizDate = d;
            _rep.Shift = 0;
            List<ShiftWorkDay> shiftWorkDays = await Shf.GetShiftSite(_rep, TokenUser);
            int shift = shiftWorkDays.Where(x => Convert.ToDateTime(x.open) <= Dt && Convert.ToDateTime(x.close) >= Dt)
            .Select(x => x.shiftid).FirstOrDefault();
            if (shift == 0)
            {
                shift = 3;
                _rep.BizDate = PeriodPrevious;
            }
            else
            {
                var strshift = shiftWorkDays.Select(x => x.open.ToString()).FirstOrDefault();
                _rep.BizDate = Convert.ToDateTime(strshift).ToString("yyyy-MM-dd");
            }

            if (shiftWorkDays != null)
            {
                _rep.Shift = shift;
            }
            else
            {
                _rep.Shift = 1;
            }


            List<deposit> dep = await Dep.GetSetoran(_rep);


            return Ok(dep.Sum(x => x.amount));
        }



        /// <summary>
        /// Returns only the lastsync value from the site's data info.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetLastSyncData()
        {
            SiteDataInfo siteinfo = await _Dr.GetLastSyncData(siteCode,TokenUser);

            return Ok(siteinfo.lastsync);
        }


        /// <summary>
        /// Returns only the status value from the site's terra record.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetTerra()
        {
            Terra terra = await _Dr.GetTerraSite(siteCode, TokenUser);

            return Ok(terra.status);
        }

        /// <summary>
        /// Filterable dashboard that takes the resolved ReportFilter as its model, adds the shift
        /// options, and, like IndexAsync, shows empty data. When the shift service returns null,
        /// the user is redirected to the login page instead.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> dashboardAsync()
        {
            var e = DateTime.UtcNow;
            var Dt = e.AddHours(utc);
            var previousDay = Dt.AddDays(-1);

            string d = Dt.ToString("yyyy-MM-dd");
            string PeriodPrevious = previousDay.ToString("yyyy-MM-dd");

            var _rep = new ReportFilter();
            _rep.Site = siteCode;
            _rep.BizDate = d;
            _rep.Shift = 0;
            List<ShiftWorkDay> shiftWorkDays = await Shf.GetShiftSite(_rep, TokenUser);

            // This guard runs before the shift list is queried, so a null result leads to the
            // redirect instead of the query.
            if (shiftWorkDays != null)
            {
                int shift = shiftWorkDays.Where(x => Convert.ToDateTime(x.open) <= Dt && Convert.ToDateTime(x.close) >= Dt)
                .Select(x => x.shiftid).FirstOrDefault();
                if (shift == 0)
                {
                    shift = 3;
                    _rep.BizDate = PeriodPrevious;
                }
                else
                {
                    var strshift = shiftWorkDays.Select(x => x.open.ToString()).FirstOrDefault();
                    _rep.BizDate = Convert.ToDateTime(strshift).ToString("yyyy-MM-dd");
                }

                if (shiftWorkDays != null)
                {
                    _rep.Shift = shift;
                }
                else
                {
                    _rep.Shift = 1;
                }

                List<deposit> dep = new List<deposit>();
                List<TransactionsSK> transactionssk = new List<TransactionsSK>();
                SiteDataInfo siteDataInfos = new SiteDataInfo();
                Terra terra = new Terra();
                List<DataEmployee> DataEmp = new List<DataEmployee>();


                var transactions = transactionssk.GroupBy(t => t.jam)
                        .Select(t => new
                        {
                            jam = t.Key,
                            amount = t.Sum(u => u.amount)

                        }).OrderBy(a => a.jam).ToList();

                var productptransaction = transactionssk.GroupBy(t => t.productname)
                        .Select(t => new
                        {
                            productname = t.Key,
                            quantity = t.Sum(u => u.quantity),
                            color = t.Select(a => a.color).FirstOrDefault()
                        }).OrderBy(a => a.productname).ToList();

                var paymenttransaction = transactionssk.GroupBy(t => t.paymenttype)
                       .Select(t => new
                       {
                           paymenttype = t.Key,
                           amount = t.Sum(u => u.amount)
                       }).OrderBy(a => a.paymenttype).ToList();

                var listvolumeoperator = new List<TransactionsOperator>();

                var TotalVolTerra = transactionssk.Where(x => x.transactiontype == "terra")
                    .Sum(t => t.quantity);

                var TotalAmountTerra = transactionssk.Where(x => x.transactiontype == "terra")
                        .Sum(t => t.amount);

                var TotalVolIsiBensin = transactionssk.Where(x => x.paymenttype == "isibensin")
                    .Sum(t => t.quantity);

                ViewData["DataEmployee"] = DataEmp.Count();
                ViewData["DataPenjualan"] = transactionssk.Sum(x => x.amount);
                ViewData["DataVolume"] = transactionssk.Sum(x => x.quantity);
                ViewData["DataCash"] = transactionssk.Where(x => x.paymenttype == "cash").Sum(t => t.amount);
                ViewData["DataNonCash"] = transactionssk.Where(x => x.paymenttype != "cash").Sum(t => t.amount);

                ViewData["AreaTransaksi"] = JsonConvert.SerializeObject(transactions.ToList());
                ViewData["BarProdukTransaksi"] = JsonConvert.SerializeObject(productptransaction.ToList());
                ViewData["PaymentTransaksi"] = JsonConvert.SerializeObject(paymenttransaction.ToList());
                ViewData["VolumeOperator"] = JsonConvert.SerializeObject(listvolumeoperator.ToList());
                ViewData["OprTransaksi"] = listvolumeoperator;
                ViewData["LastSyncData"] = siteDataInfos.lastsync;
                ViewData["TimeZone"] = "";
                ViewData["Menu"] = datamenu;
                ViewData["TotalVolTerra"] = TotalVolTerra;
                ViewData["TotalAmountTerra"] = TotalAmountTerra;
                ViewData["TotalVolIsiBensin"] = TotalVolIsiBensin;


                ViewBag.EmployeeName = EmployeeName;
                ViewBag.gasStationCode = gasStationCode;
                ViewBag.siteCode = siteCode;
                ViewBag.StatusTera = terra.status;
                // Shift options from ComboHelper, passed to the view under the shiftworkday key.
                ViewData["shiftworkday"] = _combo.ShiftToComboData();
                ViewData["Status"] = "Get";
                return View(_rep);
            }
            else
            {
                return Redirect("~/Auth/LoginWebBoss");
            }
        }

        /// <summary>
        /// Applies a posted filter. Site always comes from the session, a missing BizDate defaults
        /// to today's local date, and Shift 0 turns on endofday. Unlike the POST Index, it sets no
        /// hourly, operator or terra values in ViewData.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> dashboardAsync(ReportFilter _rep)
        {
            var e = DateTime.UtcNow;
            var Dt = e.AddHours(utc);
            var previousDay = Dt.AddDays(-1);

            string d = Dt.ToString("yyyy-MM-dd");
            string PeriodPrevious = previousDay.ToString("yyyy-MM-dd");

            // Replaces any posted Site so that data is read only for the session's site.
            _rep.Site = siteCode;
            if (_rep.BizDate == null)
            {
                _rep.BizDate = d;
            }

            // endofday is only ever set to true here, so with a nonzero Shift any bound endofday
            // value passes through unchanged.
            if (_rep.Shift == 0)
            {
                _rep.endofday = true;
            }

            var transactions_sk = await _Dr.gettransactionssk(_rep);


            
            var transactions = transactions_sk.Where(x => x.transactiontype != "terra").GroupBy(t => t.jam)
                    .Select(t => new
                    {
                        jam = t.Key,
                        amount = t.Sum(u => u.amount)

                    }).OrderBy(a => a.jam).ToList();

            var productptransaction = transactions_sk.Where(x => x.transactiontype != "terra").GroupBy(t => t.productname)
                    .Select(t => new
                    {
                        productname = t.Key,
                        quantity = t.Sum(u => u.quantity),
                        color = t.Select(a => a.color).FirstOrDefault()
                    }).OrderBy(a => a.productname).ToList();

            var paymenttransaction = transactions_sk.Where(x => x.transactiontype != "terra").GroupBy(t => t.paymenttype)
                    .Select(t => new
                    {
                        paymenttype = t.Key,
                        quantity = t.Sum(u => u.amount),
                        paymentcolor = t.Select(a => a.paymentcolor).FirstOrDefault()
                    }).OrderBy(a => a.paymenttype).ToList();

            ViewData["DataPenjualan"] = transactions_sk.Where(x => x.transactiontype != "terra").Sum(x => x.amount);
            ViewData["DataVolume"] = transactions_sk.Where(x => x.transactiontype != "terra").Sum(x => x.quantity);
            ViewData["DataCash"] = transactions_sk.Where(x => x.transactiontype != "terra").Where(x => x.paymenttype == "cash").Sum(t => t.amount);
            ViewData["DataNonCash"] = transactions_sk.Where(x => x.transactiontype != "terra").Where(x => x.paymenttype != "cash").Sum(t => t.amount);
            ViewData["BarProdukTransaksi"] = JsonConvert.SerializeObject(productptransaction.ToList());
            ViewData["PaymentTransaksi"] = JsonConvert.SerializeObject(paymenttransaction.ToList());
            ViewData["TimeZone"] = "";
            ViewData["Menu"] = datamenu;
            ViewData["Status"] = "Post";

            ViewBag.EmployeeName = EmployeeName;
            ViewBag.gasStationCode = gasStationCode;
            ViewBag.siteCode =  siteCode;
            ViewData["shiftworkday"] = _combo.ShiftToComboData();
            return View(_rep);
        }

        /// <summary>
        /// JSON endpoint that takes the filter from the request body, replaces Site with the
        /// session site, forces endofday to false, and returns the summed deposit amounts.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> GetSetoranByFilter([FromBody] ReportFilter _rep)
        {
            _rep.Site = siteCode;
            _rep.endofday = false;
            List<deposit> dep = await Dep.GetSetoran(_rep);


            return Ok(dep.Sum(x => x.amount));
        }

        /// <summary>
        /// For the current shift, totals non-terra transactions per SK id by amount and volume, and
        /// passes them ordered by skid together with the overall sales, volume, cash and non-cash
        /// totals. It carries no HTTP method attribute, so it answers any verb.
        /// </summary>
        public async Task<IActionResult> transaksiskAsync()


        {
            var e = DateTime.UtcNow;
            var Dt = e.AddHours(utc);
            var previousDay = Dt.AddDays(-1);

            string d = Dt.ToString("yyyy-MM-dd");
            string PeriodPrevious = previousDay.ToString("yyyy-MM-dd");


            var _rep = new ReportFilter();
            _rep.Site = siteCode;
            _rep.BizDate = d;
            _rep.Shift = 0;
            List<ShiftWorkDay> shiftWorkDays = await Shf.GetShiftSite(_rep, TokenUser);
            int shift = shiftWorkDays.Where(x => Convert.ToDateTime(x.open) <= Dt && Convert.ToDateTime(x.close) >= Dt)
            .Select(x => x.shiftid).FirstOrDefault();
            if (shift == 0)
            {
                shift = 3;
                _rep.BizDate = PeriodPrevious;
            }
            else
            {
                var strshift = shiftWorkDays.Select(x => x.open.ToString()).FirstOrDefault();
                _rep.BizDate = Convert.ToDateTime(strshift).ToString("yyyy-MM-dd");
            }

            if (shiftWorkDays != null)
            {
                _rep.Shift = shift;
            }
            else
            {
                _rep.Shift = 1;
            }


            var transactions_sk = await _Dr.gettransactionssk(_rep);
            // A deferred LINQ query: each Sum below enumerates the fetched list again through the
            // terra filter.
            var transactions = transactions_sk.Where(x => x.transactiontype != "terra");

            // One TransactionsBySK per skid, taking skid from the group's first row, which equals
            // the key.
            var volSkid = transactions.GroupBy(l => l.skid)
                 .Select(cl => new TransactionsBySK()
                 {
                     skid = cl.First().skid,
                     amount = cl.Sum(a => a.amount),
                     volume = cl.Sum(a => a.quantity)
                 }).ToList();

            ViewData["DataPenjualan"] = transactions.Sum(x => x.amount);
            ViewData["DataVolume"] = transactions.Sum(x => x.quantity);
            ViewData["DataCash"] = transactions.Where(x => x.paymenttype == "cash").Sum(t => t.amount);
            ViewData["DataNonCash"] = transactions.Where(x => x.paymenttype != "cash").Sum(t => t.amount);
            // OrderBy is also deferred, so the view receives a sequence that is sorted when it is
            // enumerated.
            ViewData["TransactionsDetail"] = volSkid.OrderBy(x => x.skid);
            ViewData["TimeZone"] = "";
            ViewData["Menu"] = datamenu;
            ViewData["Status"] = "Post";

            ViewBag.EmployeeName = EmployeeName;
            ViewBag.gasStationCode = gasStationCode;
            ViewBag.siteCode = siteCode;
            ViewData["shiftworkday"] = _combo.ShiftToComboData();
            return View(_rep);
        }
    }
}

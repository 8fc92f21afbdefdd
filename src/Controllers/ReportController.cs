/*
 * Serves the dashboard's report pages. GET actions return filter forms pre-filled with the
 * session's site code. POST actions pass the bound filter to a report or export service and send
 * the result back as a PDF or Excel download. The constructor copies the user's name, role, token,
 * site code, gas station code and deserialized menu list out of the session once per controller
 * instance, and the actions read those fields rather than the session. Views get the menu through
 * ViewData["Menu"] and the shift choices through ViewBag.shiftworkday. The end-of-shift report is
 * the only PDF path that first checks operator deposits and can return the form with a warning
 * instead of a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using BOSSDashboard.ServiceApi;
using BOSSDashboard.ServiceModel.Model;
using BOSSDashboard.Service;
using BOSSDashboard.Sessions;
using Newtonsoft.Json;
using NToastNotify;
using NPOI.XSSF.UserModel;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using BOSSDashboard.Builder;
using BOSSDashboard.Data;
using BOSSDashboard.ServiceModel.Response;
using BOSSDashboard.Models;
using BOSSDashboard.Service.Export.Interface;
using System.Data;

namespace BOSSDashboard.Controllers
{
    [Auth(Menu = true)]
    public class ReportController : Controller
    {
        /// <summary>
        /// Resolved through the accessor on every use, so it always reads the current request's
        /// session; the constructor depends on it before any action runs.
        /// </summary>
        private ISession _session => _httpContextAccessor.HttpContext.Session;
        private readonly IToastNotification _toastNotification;
        private readonly ILogger<ReportController> _logger;
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Set once in the constructor from the session; actions read these copies, so a session
        /// change made during a request is seen only by the next controller instance.
        /// </summary>
        private string EmployeeName;
        private string RoleEmployee;
        private readonly IConfiguration _config;
        private string UrlApi;
        private string UrlOneReport;
        private string siteCode;
        private string gasStationCode;
        private int TimeoutRequest;
        private string TokenUser;
        /// <summary>
        /// These helpers and services start with null arguments and are replaced in the constructor
        /// by instances built from the injected configuration, plus the HTTP context accessor for
        /// the two helpers.
        /// </summary>
        private ComboHelper _combo = new ComboHelper(null, null);
        private DataRequest _Dr = new DataRequest(null);
        private OperasionalHelper _Opr = new(null, null);
        private IUserService _userService { get; set; }
        private ITransactionExportService _transactionService { get; set; }
        private ShiftService Shf = new ShiftService(null);
        private ReportService Rep = new ReportService(null);
        private TransactionService Trans = new TransactionService(null);
        private DatatableBuilder datatableBuilder = new DatatableBuilder();
        private IReportExportService _reportservice { get; set; }
        /// <summary>
        /// Menu list parsed from the session's AksesMenu JSON and handed unchanged to each view
        /// through ViewData["Menu"]; it stays null when the session has no such entry.
        /// </summary>
        private readonly object datamenu;


        public ReportController(IConfiguration config, ILogger<ReportController> logger, IHttpContextAccessor httpContextAccessor, IToastNotification toastNotification, IUserService userService,
            ITransactionExportService transactionService, IReportExportService reportExportService)
        {
            _config = config;
            _httpContextAccessor = httpContextAccessor;
            // Session reads return null for missing keys, so a session without these values leaves
            // the name, role, site and token fields null.
            EmployeeName = _session.GetString("name");
            RoleEmployee = _session.GetString("roleid");
            _logger = logger;
            UrlApi = _config.GetValue<string>("API");
            UrlOneReport = _config.GetValue<string>("OnereportAPI");
            siteCode = _session.GetString("siteCode");
            gasStationCode = _session.GetString("gasStationCode");
            // Convert.ToInt32 on a null string returns 0, so a missing TimeoutRequest setting
            // gives 0; a non-numeric value throws FormatException.
            TimeoutRequest = Convert.ToInt32(_config.GetValue<string>("TimeoutRequest"));
            _combo = new(config, httpContextAccessor);
            _Dr = new(_config);
            TokenUser = _session.GetString("token");
            _Opr = new OperasionalHelper(config, httpContextAccessor);
            _userService = userService;
            _transactionService = transactionService;

            Shf = new ShiftService(config);
            Rep = new ReportService(config);
            Trans = new TransactionService(config);
            datatableBuilder = new DatatableBuilder();

            // Only when the session holds the AksesMenu JSON does the constructor go on to parse
            // it and assign _reportservice. On null it returns early, which leaves both datamenu
            // and _reportservice null.
            var AksesMenu = _session.GetString("AksesMenu");
            if(AksesMenu == null)
            {
                this.RedirectToAction("~/Auth/LoginWebBoss");
                return;
            }
            else
            {
                // System.Text.Json throws JsonException if the stored string is not a JSON array
                // that fits Menu; property names are matched case-sensitively by default.
                datamenu = System.Text.Json.JsonSerializer.Deserialize<List<Menu>>(AksesMenu);
            }

            _reportservice = reportExportService;
        }

        [HttpGet]
        public IActionResult RepPenjualan()
        {
            TransactionReq _search = new TransactionReq();
            // Pre-selects the current date and time as the form's default search date.
            _search.Date = DateTime.Now;
            ViewBag.EmployeeName = EmployeeName;
            return View(_search);
        }

        [HttpPost]
        public async Task<IActionResult> RepPenjualan(TransactionReq _TransactionReq)
        {
            ViewBag.EmployeeName = EmployeeName;
            // Fetches the full transaction list with the user's token and then narrows it in
            // memory. Each filter below runs only when its field is set, and every filter after
            // the first works on the list already narrowed.
            var repPenjualan = await this.Rep.GetTransactionReport(_TransactionReq, this.TokenUser);
            List<TransactionDto> data = repPenjualan;

            if (_TransactionReq.Id > 0)
            {
                // Example: Id 5 with ShiftId 2 first keeps the records with Id 5, then keeps only
                // those among them in shift 2.
                data = repPenjualan.Where(a => a.Id == _TransactionReq.Id).ToList();
            }
            if (!string.IsNullOrWhiteSpace(_TransactionReq.Number))
            {
                data = data.Where(a => a.Number == _TransactionReq.Number).ToList();
            }

            if (_TransactionReq.ShiftId > 0)
            {
                data = data.Where(a => a.ShiftId == _TransactionReq.ShiftId).ToList();
            }
            // A default DateTime means no date was chosen. Only the date parts are compared, so a
            // transaction at any time of day on that date matches.
            if (_TransactionReq.Date != default)
            {
                data = data.Where(a => a.Date.Date == _TransactionReq.Date.Date).ToList();
            }


            // The view reads the filtered list from ViewData; the action passes no model.
            ViewData["RepPenjualan"] = data;

            return View();
        }

        [HttpGet]
        public IActionResult ReportEndShiftAsync()
        {
            ViewBag.EmployeeName = EmployeeName;
            // Site is pre-filled from the session's site code so the form opens on the user's own
            // site.
            ReportFilter repor = new ReportFilter
            {
                Site = siteCode
            };
            ViewBag.EmployeeName = EmployeeName;
            ViewBag.shiftworkday = _combo.ShiftToCombo();
            ViewData["Menu"] = datamenu;
            return View(repor);
        }

        [HttpGet]
        public IActionResult ReportSettlementAsync()
        {
            ViewBag.EmployeeName = EmployeeName;
            ReportFilter repor = new ReportFilter
            {
                Site = siteCode
            };
            ViewBag.EmployeeName = EmployeeName;
            ViewBag.shiftworkday = _combo.ShiftToCombo();
            ViewData["Menu"] = datamenu;
            return View(repor);
        }

        [HttpPost]
        public async Task<IActionResult> ReportEndShift(ReportFilter filterreport)
        {
            FilterDeposit searchdepo = new FilterDeposit
            {
                Site = filterreport.Site,
                BizDate = filterreport.BizDate,
                Shift = filterreport.Shift
            };
            // Deposits are fetched for the same site, business date and shift as the report, and
            // transactions for the whole filter.
            var GetDeposit = await _Dr.GetLastDeposit(searchdepo, TokenUser);
            var rltrans = await Trans.GetTransaksi(filterreport);
            // Operator numbers 9999, 9998 and 9997 are compared as strings and skipped by the
            // deposit check.
            var Transaksi = rltrans.Where(a => a.operatornumber != "9999" && a.operatornumber != "9998" && a.operatornumber != "9997").ToList();
            // One group per remaining operator number, so each operator is checked once no matter
            // how many transactions they have.
            var ListTransaksi = Transaksi.GroupBy(l => l.operatornumber).ToList();
            string isoperatornotdeposit = "";
            // With no deposit records at all, the form comes back with the warning and no operator
            // is checked one by one.
            if (GetDeposit.Count() == 0)
            {
                ViewBag.EmployeeName = EmployeeName;
                ReportFilter repor = new ReportFilter
                {
                    Site = siteCode
                };
                ViewBag.EmployeeName = EmployeeName;
                ViewBag.shiftworkday = _combo.ShiftToCombo();
                ViewData["Menu"] = datamenu;
                ViewData["Informasi"] = "Setoran terakhir Operator belum di Catat !!";
                return View(repor);
            }
            else
            {
                foreach (var item in ListTransaksi)
                {
                    // An operator passes only if a deposit with islastdeposit == 1 exists for
                    // their number. Example: operators "12" and "15" have transactions and only
                    // "12" has a last deposit, so isoperatornotdeposit becomes " Operator Number
                    // 15, ".
                    var operator1 = GetDeposit.Where(x => x.islastdeposit == 1 && x.operatornumber == item.Key).FirstOrDefault();
                    if(operator1 != null)
                    {
                        continue;
                    }
                    else
                    {
                        // The message keeps growing across the loop. ViewData is overwritten on
                        // every miss, so the final value lists every operator that is missing a
                        // last deposit.
                        isoperatornotdeposit = isoperatornotdeposit + " Operator Number " + item.Key + ", ";
                        ViewBag.EmployeeName = EmployeeName;
                        ReportFilter repor = new ReportFilter
                        {
                            Site = siteCode
                        };
                        ViewBag.EmployeeName = EmployeeName;
                        ViewBag.shiftworkday = _combo.ShiftToCombo();
                        ViewData["Menu"] = datamenu;
                        ViewData["Informasi"] = "Setoran terakhir Operator belum di Catat !!"+ isoperatornotdeposit;
                    }
                }
                    
            }

            // Any operator missing a last deposit sends the form back with the accumulated
            // warning; the PDF is built only when every operator passed.
            if (isoperatornotdeposit != "")
            {
                ViewBag.EmployeeName = EmployeeName;
                ReportFilter repor = new ReportFilter
                {
                    Site = siteCode
                };
                ViewBag.EmployeeName = EmployeeName;
                ViewBag.shiftworkday = _combo.ShiftToCombo();
                ViewData["Menu"] = datamenu;
                ViewData["Informasi"] = "Setoran terakhir Operator belum di Catat !!" + isoperatornotdeposit;
                return View(repor);
            }
            else
            {
                // BizDate is reformatted as dd-MM-yyyy for the file name. An unparsable string
                // throws FormatException, and a null BizDate gives DateTime.MinValue.
                var Period = Convert.ToDateTime(filterreport.BizDate).ToString("dd-MM-yyyy");
                byte[] EndShift = await Rep.GenerateReportEndShift(filterreport, EmployeeName, RoleEmployee);
                // The file name follows the pattern
                // LAPORANAKHIRSHIFT_<site>_<dd-MM-yyyy>_<shift>.pdf.
                return File(EndShift, "application/pdf", "LAPORANAKHIRSHIFT_" + filterreport.Site  + "_" + Period + "_" + filterreport.Shift.ToString() + ".pdf");
            }
        }

        [HttpPost]
        public async Task<IActionResult> ReportSettlement(ReportFilter filterreport)
        {
            // Unlike the end-of-shift report, the settlement report goes straight to PDF
            // generation with no deposit check.
            var Period = Convert.ToDateTime(filterreport.BizDate).ToString("dd-MM-yyyy");
            byte[] Laporan = await Rep.GenerateReportSettlement(filterreport, EmployeeName, RoleEmployee);
            return File(Laporan, "application/pdf", "LAPORANSETTLEMENT_" + filterreport.Site + "_" + Period + "_" + filterreport.Shift.ToString() + ".pdf");
        }

        [HttpGet]
        public IActionResult ReportHarian()
        {
            ViewBag.EmployeeName = EmployeeName;
            ReportFilter repor = new ReportFilter
            {
                Site = siteCode
            };
            ViewBag.EmployeeName = EmployeeName;
            ViewBag.shiftworkday = _combo.ShiftToCombo();
            ViewData["Menu"] = datamenu;
            return View(repor);
        }

        [HttpPost]
        public async Task<IActionResult> ReportHarian(ReportFilter filterreport)
        {

            var Period = Convert.ToDateTime(filterreport.BizDate).ToString("dd-MM-yyyy");
            // Sets the endofday flag on the bound filter before it is passed to the generator.
            filterreport.endofday = true;
            byte[] Laporan = await Rep.GenerateReportEndOfDay(filterreport, EmployeeName, RoleEmployee);
            return File(Laporan, "application/pdf", "LAPORANHARIAN_" + filterreport.Site  + "_" + Period + "_" + filterreport.Shift.ToString() + ".pdf");
        }

        [HttpGet]
        public IActionResult ReportSales()
        {
            ViewBag.EmployeeName = EmployeeName;
            ReportSales repor = new ReportSales
            {
                Site = siteCode
            };
            ViewData["Menu"] = datamenu;
            return View(repor);
        }

        [HttpPost]
        public async Task<IActionResult> ReportSales(ReportSales sales)
        {
            // Periode holds a year and month, so "-01" is appended to make it parse as the first
            // day of that month; for example, yyyy-MM becomes yyyy-MM-01.
            var Period = Convert.ToDateTime(sales.Periode + "-01").ToString("dd-MM-yyyy");
            byte[] Laporan = await Rep.GenerateReportSales(sales, EmployeeName, RoleEmployee);
            // Both the reformatted first day and the raw Periode text appear in the file name.
            return File(Laporan, "application/pdf", "LAPORANBULANAN_" + sales.Site  + "_" + Period + "_" + sales.Periode + ".pdf");
        }

        [HttpGet]
        public IActionResult ReportTotalizator()
        {
            ViewBag.EmployeeName = EmployeeName;
            ReportFilter repor = new ReportFilter
            {
                Site = siteCode
            };
            ViewBag.EmployeeName = EmployeeName;
            ViewBag.shiftworkday = _combo.ShiftToCombo();
            ViewData["Menu"] = datamenu;
            return View(repor);
        }

        [HttpPost]
        public async Task<IActionResult> ReportTotalizator(ReportFilter filterreport)
        {
            var Period = Convert.ToDateTime(filterreport.BizDate).ToString("dd-MM-yyyy");
            // The totalizer report is built per shift, so the shift number is part of the file
            // name.
            byte[] Laporan = await Rep.GenerateReportTotalisator(filterreport, EmployeeName, RoleEmployee);
            return File(Laporan, "application/pdf", "LAPORANTOTALISATOR_" + filterreport.Site  + "_" + Period + "_" + filterreport.Shift.ToString() + ".pdf");
        }

        [HttpGet]
        public IActionResult ReportTotalizatorPeriod()
        {
            ViewBag.EmployeeName = EmployeeName;
            ReportTotalizatorPeriod repor = new ReportTotalizatorPeriod
            {
                Site = siteCode
            };
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            return View(repor);
        }

        [HttpGet]
        public IActionResult ReportTotalizatorEndOfDay()
        {
            ViewBag.EmployeeName = EmployeeName;
            ReportTotalizatorEndOfDay repor = new ReportTotalizatorEndOfDay
            {
                Site = siteCode
            };
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            return View(repor);
        }

        [HttpPost]
        public async Task<IActionResult> ReportTotalizatorEndOfDay(ReportTotalizatorEndOfDay filterreport)
        {
            var Period = Convert.ToDateTime(filterreport.BizDate).ToString("dd-MM-yyyy");
            byte[] Laporan = await Rep.GenerateReportTotalisatorEndOfDay(filterreport, EmployeeName, RoleEmployee);
            // This end-of-day variant has no shift, so the file name has only site and date.
            return File(Laporan, "application/pdf", "LAPORANTOTALISATORENDOFDAY_" + filterreport.Site  + "_" + Period+".pdf");
        }

        [HttpPost]
        public async Task<IActionResult> ReportTotalizatorPeriod(ReportTotalizatorPeriod filterreport)
        {
            // Only StartDate is used for the file name, even though the filter covers a period.
            var Period = Convert.ToDateTime(filterreport.StartDate).ToString("dd-MM-yyyy");
            byte[] Laporan = await Rep.GenerateReportTotalisatorPeriod(filterreport, EmployeeName, RoleEmployee);
            return File(Laporan, "application/pdf", "LAPORANTOTALISATORPERIOD_" + filterreport.Site  + "_" + Period + ".pdf");
        }

        [HttpGet]
        public async Task<IActionResult> Receipt(string transactionnumber, string tanggal)
        {

            // Passes the session's site code along with the transaction number and date taken from
            // the query string.
            byte[] Struk = await Rep.GenerateReceipt(transactionnumber, tanggal, siteCode);
            return File(Struk, "application/pdf", "Struk" + transactionnumber + ".pdf");


        }

        [HttpGet]
        public async Task<IActionResult> ReceiptPPOB(string number, int shift)
        {

            byte[] Struk = await Rep.GenerateReceiptPPOB(number, shift,siteCode);
            // number must be non-null; ToUpper on null throws NullReferenceException before any
            // file is returned.
            return File(Struk, "application/pdf", "NONSPBU" +number.ToUpper()+".pdf");
        }



        [HttpGet]
        public async Task<IActionResult> refund(string transactionnumber)
        {

            byte[] Struk = await Rep.GenerateRefund(transactionnumber, siteCode);
            // transactionnumber must be non-null for the same reason, because ToUpper runs on it
            // to build the file name.
            return File(Struk, "application/pdf", "REFUND" + transactionnumber.ToUpper() + ".pdf");
        }


        [HttpGet]
        public async Task<IActionResult> TransaksiReportAsync()
        {
             
            // BizDateNow is used to find the shift that is open right now; BizDate is today's
            // business date as yyyy-MM-dd.
            DateTime BizDateNow = DateTime.Now;
            string BizDate = DateTime.Now.ToString("yyyy-MM-dd");
            var _rep = new ReportFilter();
            _rep.Site = siteCode;
            _rep.BizDate = BizDate;
            // Shift 0 is a placeholder until the current shift is found below.
            _rep.Shift = 0;


            // Get Current Shift
            var GetShiftMonitoring = await Shf.GetShiftSite(_rep, TokenUser);
            // Takes the first shift whose open-to-close window contains the current time.
            // DateTime.Parse throws if either bound cannot be parsed, and a null service result
            // makes shift null through the ?. operator.
            var shift = GetShiftMonitoring?.Where(x => DateTime.Parse(x.open) <= BizDateNow && DateTime.Parse(x.close) >= BizDateNow).Select(x => x.shiftid).FirstOrDefault();
            // 0 is FirstOrDefault's default, meaning no shift window contains the current time. In
            // that case the page opens on shift 3 of the previous business date.
            if (shift == 0)
            {
                shift = 3;
                _rep.BizDate = BizDateNow.AddDays(-1).ToString("yyyy-MM-dd");
            }
            // Set resulnya buat first load
            if (GetShiftMonitoring != null)
            {
                _rep.Shift = shift.Value;
            }
            else
            {
                _rep.Shift = 1;
            }

            // Transactions are loaded for the site, date and shift resolved above, so the first
            // page load already shows data.
            ViewData["Transaksi"] = await Trans.GetTransaksi(_rep);

            ViewBag.EmployeeName = EmployeeName;
            ViewBag.shiftworkday = _combo.ShiftToCombo();
            ViewData["Menu"] = datamenu;
            return View(_rep);
        }

        [HttpPost]
        public async Task<IActionResult> ExportToExcelAsync(ReportFilter rep)
        {
            // The export service builds the workbook; this action only serializes it and chooses
            // the MIME type and file extension.
            IWorkbook workbook = await _transactionService.ExportTransactionToExcel(rep);
            string contentType = "";
            MemoryStream memoryStream = null;
            MemoryStream stream = null;
            try
            {
                memoryStream = new MemoryStream();
                // The workbook is written to one memory stream and copied into a second. Both are
                // disposed in finally, after File has received its own byte array.
                workbook.Write(memoryStream);

                var tmp_byte = memoryStream.ToArray();

                stream = new MemoryStream();
                stream.Write(tmp_byte, 0, tmp_byte.Length);
                stream.Seek(0, SeekOrigin.Begin);

                // XSSFWorkbook means the xlsx MIME type, and any other workbook type means xls.
                // The extension on the next line is chosen by the same test, so the name and type
                // always agree.
                contentType = (workbook.GetType() == typeof(XSSFWorkbook)) ? "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" : "application/vnd.ms-excel";
                // The timestamp goes down to seconds (ddMMyyyyHHmmss), so exports made in
                // different seconds get different names.
                return File(stream.ToArray(), contentType, "RekapTransaksi_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ((workbook.GetType() == typeof(XSSFWorkbook)) ? ".xlsx" : ".xls"));
            }
            finally
            {
                memoryStream?.Dispose();
                stream?.Dispose();
            }
        }
        #region LAPORAN_KINERJA

        [HttpGet]
        public IActionResult ReportTotalizatorJamAsync()
        {
            ViewBag.EmployeeName = EmployeeName;
            // The form model is ReportTotalizatorTime, pre-filled with the session's site.
            ReportTotalizatorTime repor = new ReportTotalizatorTime
            {
                Site = siteCode
            };
            ViewBag.EmployeeName = EmployeeName;

            ViewData["Menu"] = datamenu;
            return View(repor);
        }

        [HttpPost]
        public async Task<IActionResult> ReportTotalizatorJam(ReportTotalizatorPeriod filterreport)
        {

            var Period = Convert.ToDateTime(filterreport.StartDate).ToString("dd-MM-yyyy");
            byte[] Laporan = await Rep.GenerateReportTotalisatorJam(filterreport, EmployeeName, RoleEmployee);
            return File(Laporan, "application/pdf", "LAPORANTOTALISATORPERJAM_"  + filterreport.Site  + "_" + Period + ".pdf");
        }

        #endregion LAPORAN_KINERJA

        [HttpGet]
        public IActionResult KurangLebihSetor()
        {
            ViewBag.EmployeeName = EmployeeName;
            ReportFilter repor = new ReportFilter
            {
                Site = siteCode
            };
            ViewBag.EmployeeName = EmployeeName;
            ViewBag.shiftworkday = _combo.ShiftToCombo();
            ViewData["Menu"] = datamenu;
            return View(repor);
        }
        [HttpGet]
        public IActionResult KurangLebihSetorPeriode()
        {
            ViewBag.EmployeeName = EmployeeName;
            FilterReportPeriode repor = new FilterReportPeriode
            {
                Site = siteCode
            };
            ViewBag.EmployeeName = EmployeeName;
            ViewBag.shiftworkday = _combo.ShiftToCombo();
            ViewData["Menu"] = datamenu;
            return View(repor);
        }

        [HttpPost]
        public async Task<IActionResult> KurangLebihSetor(ReportFilter filterreport)
        {
            // Builds the over/short deposit PDF for a single business date; the file name has no
            // shift.
            var Period = Convert.ToDateTime(filterreport.BizDate).ToString("dd-MM-yyyy");
            byte[] Kurset = await Rep.GenerateReportKurset(filterreport, EmployeeName, RoleEmployee);
            return File(Kurset, "application/pdf", "LAPORANKURSET_" + filterreport.Site  + "_" + Period + ".pdf");
        }

        [HttpPost]
        public async Task<IActionResult> KurangLebihSetorExcel(ReportFilter filterreport)
        {

            // BizDate is parsed once here; ddMMyyyy is used in the Excel file name below.
            DateTime Dt = Convert.ToDateTime(filterreport.BizDate);
            var Period = Dt.ToString("dd-MM-yyyy");

            // Uses _reportservice, which the constructor assigns only when the session held the
            // menu JSON.
            IWorkbook workbook = await _reportservice.ExportKursetToExcel(filterreport);
            string contentType = "";
            MemoryStream memoryStream = null;
            MemoryStream stream = null;
            try
            {
                memoryStream = new MemoryStream();
                workbook.Write(memoryStream);

                var tmp_byte = memoryStream.ToArray();

                stream = new MemoryStream();
                stream.Write(tmp_byte, 0, tmp_byte.Length);
                stream.Seek(0, SeekOrigin.Begin);

                contentType = (workbook.GetType() == typeof(XSSFWorkbook)) ? "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" : "application/vnd.ms-excel";

                string dateStr = Dt.ToString("ddMMyyyy");
                
                // Unlike the PDF, the Excel file name has no site, only LAPORANKURSET_ and the
                // ddMMyyyy date.
                return File(stream.ToArray(), contentType, "LAPORANKURSET_" + dateStr + ((workbook.GetType() == typeof(XSSFWorkbook)) ? ".xlsx" : ".xls"));
            }
            finally
            {
                memoryStream?.Dispose();
                stream?.Dispose();
            }
        }

        [HttpPost]
        public async Task<IActionResult> KurangLebihSetorPeriode(FilterReportPeriode filterreport)
        {
            // Both ends of the period are parsed only to build the file name. An unparsable value
            // throws before the report is generated.
            DateTime StartDate = Convert.ToDateTime(filterreport.StartDate);
            DateTime EndDate = Convert.ToDateTime(filterreport.EndDate);
            var PeriodStar = StartDate.ToString("ddMMyyyy");
            var PeriodEnd = EndDate.ToString("ddMMyyyy");
            byte[] Kurset = await Rep.GenerateReportKursetPeriode(filterreport, EmployeeName, RoleEmployee);
            return File(Kurset, "application/pdf", "LAPORANKURSET_" + filterreport.Site  + "_" + PeriodStar + "_" + PeriodEnd + ".pdf");
        }

        [HttpPost]
        public async Task<IActionResult> KurangLebihSetorPeriodeExport(FilterReportPeriode filterreport)
        {

            // Same serialization steps as the single-date export, but the workbook covers the
            // StartDate to EndDate range.
            IWorkbook workbook = await _reportservice.ExportKursetToExcelByPeriode(filterreport);
            string contentType = "";
            MemoryStream memoryStream = null;
            MemoryStream stream = null;
            try
            {
                memoryStream = new MemoryStream();
                workbook.Write(memoryStream);

                var tmp_byte = memoryStream.ToArray();

                stream = new MemoryStream();
                stream.Write(tmp_byte, 0, tmp_byte.Length);
                stream.Seek(0, SeekOrigin.Begin);

                contentType = (workbook.GetType() == typeof(XSSFWorkbook)) ? "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" : "application/vnd.ms-excel";

                // The dates are parsed inside try, so a parse failure here still disposes both
                // streams in finally.
                DateTime StartDate = Convert.ToDateTime(filterreport.StartDate);
                DateTime EndDate = Convert.ToDateTime(filterreport.EndDate);
                var PeriodStar = StartDate.ToString("ddMMyyyy");
                var PeriodEnd = EndDate.ToString("ddMMyyyy");
                return File(stream.ToArray(), contentType, "LAPORANKURSETBYPERIODE_" + PeriodStar + "-" + PeriodEnd + ((workbook.GetType() == typeof(XSSFWorkbook)) ? ".xlsx" : ".xls"));
            }
            finally
            {
                memoryStream?.Dispose();
                stream?.Dispose();
            }
        }


        #region "LAPORAN_PRODUKTIVITAS"

        [HttpGet]
        public IActionResult Produktivitas()
        {
            ViewBag.EmployeeName = EmployeeName;
            ReportFilter repor = new ReportFilter
            {
                Site = siteCode
            };
            ViewBag.EmployeeName = EmployeeName;
            ViewBag.shiftworkday = _combo.ShiftToCombo();
            ViewData["Menu"] = datamenu;
            return View(repor);
        }

        [HttpPost]
        public async Task<IActionResult> Produktivitas(ReportFilter filterreport)
        {
            var Period = Convert.ToDateTime(filterreport.BizDate).ToString("dd-MM-yyyy");
            // Builds the productivity PDF for one business date; the file name has site and date
            // but no shift.
            byte[] Laporan = await Rep.GenerateReportProduktivitas(filterreport, EmployeeName, RoleEmployee);
            return File(Laporan, "application/pdf", "LAPORANPRODUKTIVITAS_" + filterreport.Site  + "_" + Period + ".pdf");
        }

        [HttpGet]
        public IActionResult ProduktivitasPeriod()
        {
            ViewBag.EmployeeName = EmployeeName;
            Reportproductivity repor = new Reportproductivity
            {
                Site = siteCode
            };
            ViewBag.EmployeeName = EmployeeName;
            ViewBag.shiftworkday = _combo.ShiftToCombo();
            ViewData["Menu"] = datamenu;
            return View(repor);
        }

        [HttpPost]
        public async Task<IActionResult> ProduktivitasPeriod(Reportproductivity filterreport)
        {
            byte[] Laporan = await Rep.reportproduktivitasperiod(filterreport, EmployeeName, RoleEmployee);
            // StartDate and EndDate go into the file name as submitted, without being parsed or
            // reformatted.
            return File(Laporan, "application/pdf", "LAPORANPRODUKTIVITAS_" + filterreport.Site  + "_" + filterreport.StartDate + "_" + filterreport.EndDate + ".pdf");
        }
        #endregion

        #region "ALUR_DEPOSIT"

        [HttpGet]
        public async Task<IActionResult> strukdeposit(string id)
        {
            // id must be non-null; calling ToString on a null id throws NullReferenceException.
            byte[] Struk = await Rep.GenerateDepositStruk(id, siteCode);
            return File(Struk, "application/pdf", "DEPOSIT" + id.ToString()+".pdf");


        }

        #endregion "ALUR_DEPOSIT"

        #region "ReportPPOB_ThirdParty"

        [HttpGet]
        public IActionResult Reportppob()
        {
            ViewBag.EmployeeName = EmployeeName;
            ReportFilter repor = new ReportFilter
            {
                Site = siteCode
            };
            ViewBag.EmployeeName = EmployeeName;
            ViewBag.shiftworkday = _combo.ShiftToCombo();
            ViewData["Menu"] = datamenu;
            return View(repor);
        }

        [HttpPost]
        public async Task<IActionResult> ReportppobAsync(ReportFilter _rep)
        {
            var Period = Convert.ToDateTime(_rep.BizDate).ToString("dd-MM-yyyy");
            // The report generator used here is the MultiPos one, and the file name follows the
            // pattern LAPORANMULTIPOS_<site>_<dd-MM-yyyy>_<shift>.pdf.
            byte[] ReportBPPob = await Rep.GenerateReportMultiPos(_rep, EmployeeName, RoleEmployee);
            return File(ReportBPPob, "application/pdf", "LAPORANMULTIPOS_" + _rep.Site  + "_" + Period + "_" + _rep.Shift.ToString() + ".pdf");
        }
        #endregion
        /// <summary>
        /// On first load the filter covers today only: start and end are both today's date in
        /// yyyy-MM-dd form, for the session's site.
        /// </summary>
        public async Task<IActionResult> Reportanpr()
        {

            string date = System.DateTime.Now.ToString("yyyy-MM-dd");
            FilterDetectedCar filterDetectedCar = new FilterDetectedCar();
            filterDetectedCar.site = siteCode;
            filterDetectedCar.startDate = date;
            filterDetectedCar.endDate = date;
            ViewBag.EmployeeName = EmployeeName;
            List<DetectedCardModel> data = await Rep.GetDetectedCar(filterDetectedCar, this.TokenUser);
            int total_trs = data.Count();
            // A record counts as valid when license_number equals validated_license_number, so
            // valid plus not-valid always equals the total. Example: 10 records with 7 matches
            // gives 7 valid and 3 not valid.
            int total_not_valid = data.Count(card => card.license_number != card.validated_license_number);
            int total_valid = data.Count(card => card.license_number == card.validated_license_number);

            ViewData["Menu"] = datamenu;
            ViewData["loganpr"] = data;
            ViewData["total_trs"] = total_trs;
            ViewData["total_not_valid"] = total_not_valid;
            ViewData["total_valid"] = total_valid;
            return View(filterDetectedCar);
        }

        [HttpPost]
        public async Task<IActionResult> Reportanpr(FilterDetectedCar filter)
        {
            ViewBag.EmployeeName = EmployeeName;
            ViewData["Menu"] = datamenu;
            // Uses the submitted filter as given, including its site, and computes the same three
            // counts as the first-load action.
            List<DetectedCardModel> data = await Rep.GetDetectedCar(filter, this.TokenUser);

            int total_trs = data.Count();
            int total_not_valid = data.Count(card => card.license_number != card.validated_license_number);
            int total_valid = data.Count(card => card.license_number == card.validated_license_number);

            ViewData["loganpr"] = data;
            ViewData["total_trs"] = total_trs;
            ViewData["total_not_valid"] = total_not_valid;
            ViewData["total_valid"] = total_valid;
            return View(filter);
        }

    }
}

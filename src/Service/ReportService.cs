/*
 * Builds the dashboard's PDF reports and receipts and fetches some raw report data. Each Generate
 * method gathers rows through TransactionService, DepositService or DataRequest, spreading a date
 * range into one call per business day with EachDay. For sales, Sales first rewrites each payment
 * type from the latest correction. Group, Summary or Totalizer then aggregate the rows into object
 * arrays, Table renders them as HTML, and Pdf wraps them in a header with the site's name, address
 * and local print time before conversion. GetKurangSetor is public and also feeds the workbook
 * export.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BOSSDashboard.Models;
using BOSSDashboard.ServiceApi;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using BOSSDashboard.ServiceModel.Response;
using DinkToPdf;
using DinkToPdf.Contracts;
using Microsoft.Extensions.Configuration;
using static BOSSDashboard.ServiceModel.Response.DepositDto;

namespace BOSSDashboard.Service
{
    /// <summary>
    /// The reports of the Report screens: rows fetched from OnereportAPI, figures computed here,
    /// PDFs rendered from HTML.
    /// </summary>
    public class ReportService
    {
        /// <summary>
        /// Static, so all instances share one converter, including the ones ReportExportService
        /// creates per call; SynchronizedConverter runs conversions one at a time.
        /// </summary>
        private static readonly IConverter Converter = new SynchronizedConverter(new PdfTools());
        /// <summary>
        /// This is the Indonesian number style used by Table: N0 of 1234500 gives 1.234.500, and N2
        /// of 12.5 gives 12,50.
        /// </summary>
        private static readonly NumberFormatInfo Angka = new NumberFormatInfo { NumberGroupSeparator = ".", NumberDecimalSeparator = ",", NumberDecimalDigits = 2 };
        private readonly IConfiguration _config;
        private readonly DataRequest _Dr;
        private readonly TransactionService Trans;
        private readonly DepositService Dep;
        private readonly SiteService Sites;

        public ReportService(IConfiguration config)
        {
            _config = config;
            _Dr = new DataRequest(config);
            Trans = new TransactionService(config);
            Dep = new DepositService(config);
            Sites = new SiteService(config);
        }

        /// <summary>
        /// Both of these are plain POSTs to the API with the caller's token; nothing is computed
        /// here.
        /// </summary>
        public Task<List<TransactionDto>> GetTransactionReport(TransactionReq req, string token)
        {
            return _Dr.Read<List<TransactionDto>>(HttpMethod.Post, "report/gettransactionreport", req, token);
        }

        public Task<List<DetectedCardModel>> GetDetectedCar(FilterDetectedCar filter, string token)
        {
            return _Dr.Read<List<DetectedCardModel>>(HttpMethod.Post, "anpr/getdetectedcar", filter, token);
        }

        public async Task<byte[]> GenerateReportEndShift(ReportFilter filter, string name, string role)
        {
            // Sales returns rows whose paymenttype already reflects the corrections, so the cash
            // and non-cash split in the summary uses the corrected payment.
            var (rows, koreksi) = await Sales(filter);
            var deposits = await Dep.GetSetoran(filter);
            // Labels an operator as the number plus the name on that operator's first sale. Sales
            // and deposits share this label, so they land on one summary line. An operator who
            // only deposited is labelled by the number with no name.
            string Operator(string number) => number + " " + rows.FirstOrDefault(r => r.operatornumber == number)?.operatorname;
            return await Pdf(filter.Site, "Laporan Akhir Shift", Shift(filter), name, role, PaperKind.A4,
                Table("Penjualan per Operator dan Produk", new[] { "Operator", "Nama", "Produk", "Transaksi", "Volume (L)", "Penjualan (Rp)" },
                    Group(rows, r => new[] { r.operatornumber, r.operatorname, r.productname }, r => 1, r => r.quantity, r => r.amount)),
                Table("Ringkasan Operator", SummaryHead("Operator"), Summary(rows, deposits, r => Operator(r.operatornumber), d => Operator(d.operatornumber))),
                Table("Koreksi Pembayaran", new[] { "Nomor Transaksi", "Operator", "Dari", "Ke", "Jumlah (Rp)" },
                    Group(koreksi, k => new[] { k.notransactions, k.operatornumber, k.sourcepayment, k.targetpayment }, k => k.amount)));
        }

        public async Task<byte[]> GenerateReportSettlement(ReportFilter filter, string name, string role)
        {
            // Groups by the corrected payment type, so a transaction whose last correction targets
            // another payment counts under that target.
            var (rows, _) = await Sales(filter);
            return await Pdf(filter.Site, "Laporan Settlement", Shift(filter), name, role, PaperKind.A4,
                Table("Penjualan per Jenis Pembayaran", new[] { "Pembayaran", "Transaksi", "Volume (L)", "Jumlah (Rp)" },
                    Group(rows, r => new[] { r.paymenttype }, r => 1, r => r.quantity, r => r.amount)));
        }

        public async Task<byte[]> GenerateReportEndOfDay(ReportFilter filter, string name, string role)
        {
            var (rows, _) = await Sales(filter);
            // Deposits are fetched with the same filter and matched to the sales by shift number
            // in Summary.
            var deposits = await Dep.GetSetoran(filter);
            return await Pdf(filter.Site, "Laporan Harian", Shift(filter), name, role, PaperKind.A4,
                Table("Penjualan per Shift", SummaryHead("Shift"), Summary(rows, deposits, r => "Shift " + r.shiftworkday, d => "Shift " + d.shiftworkday)),
                Table("Penjualan per Produk", new[] { "Produk", "Transaksi", "Volume (L)", "Penjualan (Rp)" },
                    Group(rows, r => new[] { r.productname }, r => 1, r => r.quantity, r => r.amount)));
        }

        public async Task<byte[]> GenerateReportSales(ReportSales filter, string name, string role)
        {
            // Periode is expected as yyyy-MM. Appending -01 gives the first day, and
            // AddMonths(1).AddDays(-1) the last, so a 31-day month makes 31 sequential fetches.
            var start = Convert.ToDateTime(filter.Periode + "-01");
            var days = await EachDay(start, start.AddMonths(1).AddDays(-1), day => Trans.GetTransaksi(new ReportFilter { Site = filter.Site, BizDate = day }));
            var all = days.SelectMany(d => d.Rows).ToList();
            // The product columns follow productnumber order, with each name once; a product sold
            // on no day of the month gets no column.
            var products = all.OrderBy(r => r.productnumber).Select(r => r.productname).Distinct().ToList();
            // A row holds the label, then the volume and amount of each product in column order,
            // then the total volume and amount. With two products that is 1 + 2×2 + 2 = 7 cells,
            // matching head.
            object[] Line(string label, List<Transactions> sold) => new object[] { label }
                .Concat(products.SelectMany(p => new object[] { sold.Where(r => r.productname == p).Sum(r => r.quantity), sold.Where(r => r.productname == p).Sum(r => r.amount) }))
                .Concat(new object[] { sold.Sum(r => r.quantity), sold.Sum(r => r.amount) }).ToArray();
            var head = new[] { "Tanggal" }.Concat(products.Append("Total").SelectMany(p => new[] { p + " (L)", p + " (Rp)" })).ToArray();
            return await Pdf(filter.Site, "Laporan Penjualan Bulanan", "Periode " + start.ToString("MM-yyyy"), name, role, PaperKind.A4,
                Table("Penjualan per Hari", head, days.Select(d => Line(d.Day.ToString("dd-MM-yyyy"), d.Rows)).Append(Line("Total", all))));
        }

        public async Task<byte[]> GenerateReportTotalisator(ReportFilter filter, string name, string role)
        {
            return await Pdf(filter.Site, "Laporan Totalisator Shift", Shift(filter), name, role, PaperKind.A4, Totalizer(await Trans.GetTransaksi(filter), false));
        }

        public async Task<byte[]> GenerateReportTotalisatorEndOfDay(ReportTotalizatorEndOfDay filter, string name, string role)
        {
            // A new filter with endofday set and Shift left at 0 covers the whole business day,
            // and Shift prints it as all shifts.
            var day = new ReportFilter { Site = filter.Site, BizDate = filter.BizDate, endofday = true };
            return await Pdf(filter.Site, "Laporan Totalisator Harian", Shift(day), name, role, PaperKind.A4, Totalizer(await Trans.GetTransaksi(day), false));
        }

        public async Task<byte[]> GenerateReportTotalisatorPeriod(ReportTotalizatorPeriod filter, string name, string role)
        {
            return await Pdf(filter.Site, "Laporan Totalisator Periode", Range(filter), name, role, PaperKind.A4, Totalizer(await PeriodSales(filter), false));
        }

        public async Task<byte[]> GenerateReportTotalisatorJam(ReportTotalizatorPeriod filter, string name, string role)
        {
            // Uses the same rows as the period report, but groups them per hour of deliverystart
            // as well as per pump and nozzle.
            return await Pdf(filter.Site, "Laporan Totalisator per Jam", Range(filter), name, role, PaperKind.A4, Totalizer(await PeriodSales(filter), true));
        }

        public async Task<byte[]> GenerateReportKurset(ReportFilter filter, string name, string role)
        {
            // A single-day report uses BizDate as both ends of the range.
            return await Pdf(filter.Site, "Laporan Kurang Lebih Setor", Shift(filter), name, role, PaperKind.A4,
                Kurset(await GetKurangSetor(filter.Site, filter.BizDate, filter.BizDate, filter.Shift)));
        }

        public async Task<byte[]> GenerateReportKursetPeriode(FilterReportPeriode filter, string name, string role)
        {
            return await Pdf(filter.Site, "Laporan Kurang Lebih Setor", Range(filter), name, role, PaperKind.A4,
                Kurset(await GetKurangSetor(filter.Site, filter.StartDate, filter.EndDate, filter.Shift)));
        }

        public async Task<byte[]> GenerateReportProduktivitas(ReportFilter filter, string name, string role)
        {
            return await Pdf(filter.Site, "Laporan Produktivitas Operator", Shift(filter), name, role, PaperKind.A4, Productivity(await Trans.GetTransaksi(filter)));
        }

        public async Task<byte[]> reportproduktivitasperiod(Reportproductivity filter, string name, string role)
        {
            // Productivity over a period adds up every day of the range for the filter's shift.
            return await Pdf(filter.Site, "Laporan Produktivitas Operator", Range(filter), name, role, PaperKind.A4, Productivity(await PeriodSales(filter)));
        }

        public async Task<byte[]> GenerateReportMultiPos(ReportFilter filter, string name, string role)
        {
            var rows = await Trans.GetTransaksiPPOB(filter, null);
            var koreksi = await Dep.GetKoreksiMultipos(filter, null);
            // Each PPOB row takes the target payment of the last correction with its number, so
            // the per-payment summary below uses corrected payments.
            rows.ForEach(r => r.payment_type = koreksi.LastOrDefault(k => k.number == r.number)?.targetpayment ?? r.payment_type);
            return await Pdf(filter.Site, "Laporan PPOB", Shift(filter), name, role, PaperKind.A4,
                Table("Transaksi PPOB", new[] { "Nomor", "Tanggal", "Operator", "Produk", "Pelanggan", "Pembayaran", "Jumlah (Rp)" },
                    Group(rows, r => new[] { r.number, r.date, r.operator_name, r.product_sku, r.customer_id, r.payment_type }, r => r.payment_amount)),
                Table("Koreksi Pembayaran", new[] { "Nomor", "Operator", "Dari", "Ke", "Jumlah (Rp)" },
                    Group(koreksi, k => new[] { k.number, k.operator_number, k.sourcepayment, k.targetpayment }, k => k.payment_amount)),
                Table("Ringkasan per Jenis Pembayaran", new[] { "Pembayaran", "Transaksi", "Jumlah (Rp)" },
                    Group(rows, r => new[] { r.payment_type }, r => 1, r => r.payment_amount)));
        }

        public async Task<byte[]> GenerateReceipt(string transactionnumber, string tanggal, string site)
        {
            var row = await Transaction(transactionnumber, tanggal, site);
            // A receipt has no period or printer name, so Pdf leaves out the period line and
            // prints only the time. A missing transaction gives a page with the not-found message.
            return await Pdf(site, "Struk Transaksi", null, null, null, PaperKind.A5, row == null ? Missing : Receipt(row));
        }

        public async Task<byte[]> GenerateReceiptPPOB(string number, int shift, string site)
        {
            // Number and site are URL-escaped, with null sent as empty; only the first returned
            // row is used.
            var row = (await _Dr.Read<List<TransactionsReceiptPPOB>>(HttpMethod.Get, "TransactionPpob/getreceipt?number=" + Uri.EscapeDataString(number ?? "") + "&shift=" + shift + "&site=" + Uri.EscapeDataString(site ?? ""), null, null)).FirstOrDefault();
            return await Pdf(site, "Struk PPOB", null, null, null, PaperKind.A5, row == null ? Missing : Pairs("Nomor", row.nomor, "Tanggal", row.tanggal.ToString("dd-MM-yyyy HH:mm"),
                "Produk", row.produk, "Penyedia", row.penyedia, "Pelanggan", row.pelanggan, "Harga (Rp)", row.hargajual, "Petugas", row.petugas));
        }

        public async Task<byte[]> GenerateRefund(string transactionnumber, string site)
        {
            // The transaction is looked up without a delivery date, so the tanggal parameter is
            // sent empty.
            var row = await Transaction(transactionnumber, null, site);
            var koreksi = await Trans.GetKoreksi(transactionnumber, site);
            // The correction block shows a not-found message when no correction came back or it
            // has no transaction number. This check is independent of the receipt block.
            return await Pdf(site, "Struk Refund / Koreksi", null, null, null, PaperKind.A5, row == null ? Missing : Receipt(row),
                koreksi?.notransactions == null ? "<p>Data koreksi tidak ditemukan</p>" : Pairs("Tanggal Koreksi", koreksi.tanggal, "Pembayaran Awal", koreksi.sourcepayment, "Pembayaran Baru", koreksi.targetpayment,
                    "Merchant", koreksi.targetmerchant, "Kode Approval", koreksi.approvalcode, "Jumlah Koreksi (Rp)", koreksi.amount, "Dibuat oleh", koreksi.createdby));
        }

        public async Task<byte[]> GenerateDepositStruk(string id, string site)
        {
            var row = await Dep.GetSetoran(id, site);
            // A deposit without a transaction number counts as not found, and islastdeposit prints
            // Ya only for the value 1.
            return await Pdf(site, "Struk Setoran", null, null, null, PaperKind.A5, row?.transactionnumber == null ? Missing : Pairs("Nomor Setoran", row.transactionnumber, "Waktu", row.date.ToString("dd-MM-yyyy HH:mm"),
                "Tanggal Bisnis", row.bizdate.ToString("dd-MM-yyyy"), "Shift", row.shiftworkday, "Operator", row.operatornumber, "Kasir", row.cashiername, "Jenis", row.type,
                "Jumlah (Rp)", row.amount, "Setoran Terakhir", row.islastdeposit == 1 ? "Ya" : "Tidak"));
        }

        /// <summary>
        /// The short-or-over rows of each business day from start to end (yyyy-MM-dd) for a shift
        /// (0: the whole day), with difference = deposit - amount (below 0: short).
        /// </summary>
        public async Task<List<lessdepositdebt>> GetKurangSetor(string site, string start, string end, int shift)
        {
            // Both ends are parsed into dates, and each day in between, ends included, is fetched
            // separately for the same shift, in order.
            var days = await EachDay(Convert.ToDateTime(start), Convert.ToDateTime(end), day => Dep.GetKurangSetor(new FilterDeposit { Site = site, BizDate = day, Shift = shift }));
            var rows = days.SelectMany(d => d.Rows).ToList();
            // Worked example: an amount of 500000 to deposit and a deposit of 480000 give a
            // difference of -20000, a shortage. Any difference that came back from the API is
            // overwritten.
            rows.ForEach(r => r.difference = r.deposit - r.amount);
            return rows;
        }

        /// <summary>
        /// The sales of a filter, each paid as its last payment correction (koreksi) says, and the corrections.
        /// </summary>
        private async Task<(List<Transactions>, List<koreksi>)> Sales(ReportFilter filter)
        {
            var rows = await Trans.GetTransaksi(filter);
            var koreksi = await Dep.GetKoreksi(filter);
            // If a transaction was corrected more than once, the correction latest in the returned
            // list wins. Rows are changed in place, so callers see the corrected payment types.
            rows.ForEach(r => r.paymenttype = koreksi.LastOrDefault(k => k.notransactions == r.transactionnumber)?.targetpayment ?? r.paymenttype);
            return (rows, koreksi);
        }

        private async Task<List<Transactions>> PeriodSales(FilterReportPeriode filter)
        {
            // Calls GetTransaksi once for each day of the period with the filter's shift, and
            // flattens the results into one list in day order.
            var days = await EachDay(Convert.ToDateTime(filter.StartDate), Convert.ToDateTime(filter.EndDate), day => Trans.GetTransaksi(new ReportFilter { Site = filter.Site, BizDate = day, Shift = filter.Shift }));
            return days.SelectMany(d => d.Rows).ToList();
        }

        /// <summary>
        /// One call per business day from start to end.
        /// </summary>
        private static async Task<List<(DateTime Day, List<T> Rows)>> EachDay<T>(DateTime start, DateTime end, Func<string, Task<List<T>>> fetch)
        {
            var days = new List<(DateTime, List<T>)>();
            // Works on dates only: times are dropped, the end day is included, and an end before
            // the start gives no calls. Days are fetched one after another, and a null reply
            // becomes an empty list so that the day still appears.
            for (var day = start.Date; day <= end.Date; day = day.AddDays(1))
            {
                days.Add((day, await fetch(day.ToString("yyyy-MM-dd")) ?? new List<T>()));
            }
            return days;
        }

        /// <summary>
        /// One fuel transaction of a site by its number (and delivery date, where given); null if none.
        /// </summary>
        private async Task<Transactions> Transaction(string number, string tanggal, string site)
        {
            // Every query value is URL-escaped, with null sent as empty, and no token is passed.
            var rows = await _Dr.Read<List<Transactions>>(HttpMethod.Get, "report/gettransactionbynumber?transactionnumber=" + Uri.EscapeDataString(number ?? "")
                + "&tanggal=" + Uri.EscapeDataString(tanggal ?? "") + "&site=" + Uri.EscapeDataString(site ?? ""), null, null);
            return rows.FirstOrDefault();
        }

        private static string Receipt(Transactions row)
        {
            return Pairs("Nomor", row.transactionnumber, "Waktu", row.deliverystart.ToString("dd-MM-yyyy HH:mm"), "Pompa / Nozzle", row.pumpnumber + " / " + row.nozzlenumber,
                "Produk", row.productname, "Harga (Rp)", row.price, "Volume (L)", row.quantity, "Jumlah (Rp)", row.amount, "Refund (Rp)", row.refund,
                "Pembayaran", row.paymenttype, "Operator", row.operatorname, "No. Polisi", row.platnumber);
        }

        private static string Kurset(List<lessdepositdebt> rows)
        {
            return Table("Kurang Lebih Setor per Operator", new[] { "Operator", "Nama", "Harus Setor (Rp)", "Setoran (Rp)", "Selisih (Rp)" },
                Group(rows, r => new[] { r.operatornumber, r.operatorname }, r => r.amount, r => r.deposit, r => r.difference));
        }

        private static string Productivity(List<Transactions> rows)
        {
            return Table("Produktivitas per Operator", new[] { "Operator", "Nama", "Transaksi", "Volume (L)", "Penjualan (Rp)" },
                Group(rows, r => new[] { r.operatornumber, r.operatorname }, r => 1, r => r.quantity, r => r.amount));
        }

        /// <summary>
        /// Per pump and nozzle (and hour): the first totalizer start, the last totalizer stop, their
        /// difference and the volume sold.
        /// </summary>
        private static string Totalizer(List<Transactions> rows, bool perHour)
        {
            // Rows are sorted by deliverystart before grouping, and GroupBy keeps that order, so
            // First is the earliest delivery and Last the latest in each group. Without perHour
            // the hour key is default for every row, so the grouping is by pump and nozzle alone.
            var lines = rows.OrderBy(r => r.deliverystart).GroupBy(r => (hour: perHour ? r.deliverystart.Date.AddHours(r.deliverystart.Hour) : default, r.pumpnumber, r.nozzlenumber)).OrderBy(g => g.Key)
                .Select(g => new object[] { g.Key.hour.ToString("dd-MM-yyyy HH:00"), g.Key.pumpnumber, g.Key.nozzlenumber, g.First().productname, g.First().totalizerstart, g.Last().totalizerstop,
                    g.Last().totalizerstop - g.First().totalizerstart, g.Sum(r => r.quantity) }.Skip(perHour ? 0 : 1).ToArray()).ToList();
            // The header drops Jam the same way, so head and lines stay aligned.
            var head = new[] { "Jam", "Pompa", "Nozzle", "Produk", "Totalisator Awal", "Totalisator Akhir", "Selisih (L)", "Volume Terjual (L)" }.Skip(perHour ? 0 : 1).ToArray();
            var total = head.Select(h => (object)"").ToArray();
            total[0] = "Total";
            // Only the difference and volume columns are totalled. They are indexed from the end,
            // so the positions hold with or without the hour column; the difference is unboxed as
            // int and the volume as double.
            total[^2] = lines.Sum(l => (int)l[^2]);
            total[^1] = lines.Sum(l => (double)l[^1]);
            return Table("Totalisator per Nozzle", head, lines.Append(total));
        }

        private static string[] SummaryHead(string key) => new[] { key, "Transaksi", "Volume (L)", "Penjualan (Rp)", "Tunai (Rp)", "Non Tunai (Rp)", "Setoran (Rp)", "Selisih Setor (Rp)" };

        /// <summary>
        /// Sales and deposits side by side per key: the cash to deposit, what was deposited and the
        /// difference (deposit - cash).
        /// </summary>
        private static List<object[]> Summary(List<Transactions> rows, List<deposit> deposits, Func<Transactions, string> key, Func<deposit, string> depositKey)
        {
            // Sales and deposits are merged into one list of tuples so Group can sum them under
            // the same key. A sale contributes count 1, volume, amount and cash (only when
            // paymenttype is exactly cash); a deposit contributes only its amount.
            var lines = rows.Select(r => (key: key(r), count: 1.0, volume: r.quantity, amount: (double)r.amount, cash: r.paymenttype == "cash" ? r.amount : 0.0, deposit: 0.0))
                .Concat(deposits.Select(d => (key: depositKey(d), count: 0.0, volume: 0.0, amount: 0.0, cash: 0.0, deposit: (double)d.amount))).ToList();
            // Worked example for one key: a cash sale of 100000, a non-cash sale of 50000 and a
            // deposit of 90000 give amount 150000, cash 100000, non-cash 50000, deposit 90000 and
            // difference -10000.
            return Group(lines, l => new[] { l.key }, l => l.count, l => l.volume, l => l.amount, l => l.cash, l => l.amount - l.cash, l => l.deposit, l => l.deposit - l.cash);
        }

        /// <summary>
        /// One line per key with the sums of the figures, in key order, then a total line.
        /// </summary>
        private static List<object[]> Group<T>(List<T> rows, Func<T, string[]> key, params Func<T, double>[] figures)
        {
            // The key parts are joined with a tab into one group key and sorted as strings, so a
            // key starting 10 comes before one starting 9. The key cells are taken from the first
            // row of each group.
            var lines = rows.GroupBy(r => string.Join("\t", key(r))).OrderBy(g => g.Key)
                .Select(g => key(g.First()).Cast<object>().Concat(figures.Select(f => (object)g.Sum(f))).ToArray()).ToList();
            // The number of key columns is read off the first line; with no rows it falls back to
            // 1, so the total line is Total followed by the zero sums.
            var keys = lines.FirstOrDefault()?.Length - figures.Length ?? 1;
            // The total sums the figures over all rows directly, not over the group lines.
            lines.Add(new object[] { "Total" }.Concat(Enumerable.Repeat((object)"", keys - 1)).Concat(figures.Select(f => (object)rows.Sum(f))).ToArray());
            return lines;
        }

        private const string Missing = "<p>Data tidak ditemukan</p>";

        /// <summary>
        /// Gives the whole-day label when endofday is set or Shift is 0, and the shift number
        /// otherwise.
        /// </summary>
        private static string Shift(ReportFilter filter) => "Tanggal " + Day(filter.BizDate) + (filter.endofday || filter.Shift == 0 ? ", Semua Shift" : ", Shift " + filter.Shift);

        /// <summary>
        /// Shift 0 adds nothing to the period label.
        /// </summary>
        private static string Range(FilterReportPeriode filter) => "Periode " + Day(filter.StartDate) + " s/d " + Day(filter.EndDate) + (filter.Shift == 0 ? "" : ", Shift " + filter.Shift);

        /// <summary>
        /// Reparses a date string, such as one in yyyy-MM-dd, into dd-MM-yyyy for display.
        /// </summary>
        private static string Day(string date) => Convert.ToDateTime(date).ToString("dd-MM-yyyy");

        /// <summary>
        /// Label-value pairs become two-cell rows of a table with no title or header; an odd count
        /// leaves the last row with one cell.
        /// </summary>
        private static string Pairs(params object[] items) => Table(null, null, items.Chunk(2));

        /// <summary>
        /// A table: numbers right-aligned in the Indonesian style (1.234.500, 12,50), text encoded.
        /// </summary>
        private static string Table(string title, string[] head, IEnumerable<object[]> rows)
        {
            var html = new StringBuilder(title == null ? "<table>" : "<h3>" + WebUtility.HtmlEncode(title) + "</h3><table>");
            if (head != null)
            {
                html.Append("<tr>" + string.Concat(head.Select(h => "<th>" + WebUtility.HtmlEncode(h) + "</th>")) + "</tr>");
            }
            foreach (var row in rows)
            {
                // Only int, long and double are formatted as numbers, with N0 when whole and N2
                // otherwise, so 12.0 prints 12 and 12.5 prints 12,50. Values of any other type go
                // through ToString and are HTML-encoded, and null leaves an empty cell.
                html.Append("<tr>" + string.Concat(row.Select(v => v is int || v is long || v is double
                    ? "<td class=\"num\">" + Convert.ToDouble(v).ToString(Convert.ToDouble(v) % 1 == 0 ? "N0" : "N2", Angka) + "</td>"
                    : "<td>" + WebUtility.HtmlEncode(v?.ToString()) + "</td>")) + "</tr>");
            }
            return html.Append("</table>").ToString();
        }

        /// <summary>
        /// The page frame (title, site, period or shift, who printed it and when) around the parts,
        /// converted to a PDF.
        /// </summary>
        private async Task<byte[]> Pdf(string site, string title, string period, string name, string role, PaperKind paper, params string[] parts)
        {
            // An unknown site gives an empty Site, so the header has no name or address, and utc 0
            // prints the time in UTC.
            var info = await Sites.GetSite(site, null) ?? new Site();
            var html = "<html><head><meta charset=\"utf-8\"><style>" + Style + "</style></head><body><h2>" + WebUtility.HtmlEncode(title) + "</h2><p>SPBU "
                + WebUtility.HtmlEncode(site + " " + info.name) + "<br>" + WebUtility.HtmlEncode(info.address) + "</p>"
                + (period == null ? "" : "<p>" + WebUtility.HtmlEncode(period) + "</p>")
                + "<p>Dicetak" + (name == null ? "" : " oleh " + WebUtility.HtmlEncode(name + " (Role " + role + ")")) + " pada " + DateTime.UtcNow.AddHours(info.utc).ToString("dd-MM-yyyy HH:mm") + "</p>"
                + string.Concat(parts) + "</body></html>";
            // Parts are joined in the order given, and the page is converted on the shared
            // synchronized converter, which returns the PDF bytes.
            return Converter.Convert(new HtmlToPdfDocument
            {
                GlobalSettings = { Orientation = Orientation.Portrait, PaperSize = paper },
                Objects = { new ObjectSettings { HtmlContent = html } }
            });
        }

        /// <summary>
        /// td.num right-aligns the numeric cells that Table marks, and nowrap keeps each cell on
        /// one line.
        /// </summary>
        private const string Style = "body{font-family:'DejaVu Sans',sans-serif;font-size:11px}table{border-collapse:collapse;margin-bottom:8px}"
            + "th,td{border:1px solid #999;padding:2px 5px;text-align:left}td{white-space:nowrap}td.num{text-align:right}h3{margin:10px 0 4px}";
    }
}

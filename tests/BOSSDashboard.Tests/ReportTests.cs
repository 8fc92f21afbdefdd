/*
 * Tests of the PDF reports, receipts and short/over workbooks, each on a new TestHost built from
 * Data. Report posts a form with the antiforgery token read from the form's own page. Text then
 * checks the response is a PDF and joins its words with single spaces, so each table row is
 * asserted as one run of words. Numbers appear with "." for thousands and "," for decimals, and
 * dates as dd-MM-yyyy. Workbooks are read with NPOI instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using UglyToad.PdfPig;
using Xunit;

namespace BOSSDashboard.Tests
{
    /// <summary>
    /// The PDF reports, receipts and workbooks, read back and checked against figures worked out
    /// by hand from the rows below. Shift 1 of today: Andi (OP01) sells 10 L for 100.000 cash and
    /// 4 L for 50.000 by debit, corrected to cash; Dewi (OP02) 20 L for 200.000 by QRIS and 2,5 L
    /// for 25.000 cash. Shift 2: Andi 30 L for 300.000 cash. Yesterday, shift 1: Dewi 8 L for
    /// 100.000 cash. Deposits in today's shift 1: Andi 150.000 (last), Dewi 50.000 and 30.000 (last).
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// Days are offsets from the date of TestHost.Now, the site's time at UTC+7, so day 0
        /// matches that clock rather than the test machine's zone. Date gives the yyyy-MM-dd form
        /// used in rows and fields, and Shown gives the dd-MM-yyyy form the PDFs print.
        /// </summary>
        private static string Date(int day) => TestHost.Now.Date.AddDays(day).ToString("yyyy-MM-dd");

        private static string Shown(int day) => TestHost.Now.Date.AddDays(day).ToString("dd-MM-yyyy");

        /// <summary>
        /// Nozzle 1 is Pertalite at 10000 and any other nozzle is Pertamax at 12500. OP01 is Andi
        /// and any other code is Dewi. Quantity and amount are passed in and not worked out from
        /// the price, and start/stop are the totalizer readings.
        /// </summary>
        private static JsonObject Sale(int id, int day, string time, int shift, string op, int nozzle, double quantity, int amount, string payment, int start, int stop)
        {
            return new JsonObject
            {
                ["id"] = id, ["transactionnumber"] = "TRX" + id, ["deliverystart"] = Date(day) + " " + time, ["bizdate"] = Date(day), ["shiftworkday"] = shift,
                ["site"] = TestHost.SiteCode, ["pumpnumber"] = 1, ["nozzlenumber"] = nozzle, ["productnumber"] = nozzle, ["productname"] = nozzle == 1 ? "Pertalite" : "Pertamax",
                ["price"] = nozzle == 1 ? 10000 : 12500, ["quantity"] = quantity, ["amount"] = amount, ["transactiontype"] = "sale", ["paymenttype"] = payment,
                ["operatornumber"] = op, ["operatorname"] = op == "OP01" ? "Andi" : "Dewi", ["totalizerstart"] = start, ["totalizerstop"] = stop
            };
        }

        /// <summary>
        /// Every deposit lands at 13:00 in today's shift 1. last sets islastdeposit, which the
        /// end-shift report checks for each operator.
        /// </summary>
        private static JsonObject Deposit(int id, string op, int amount, int last)
        {
            return new JsonObject
            {
                ["id"] = id, ["date"] = Date(0) + " 13:00:00", ["bizdate"] = Date(0), ["shiftworkday"] = 1, ["site"] = TestHost.SiteCode, ["operatornumber"] = op,
                ["cashiername"] = "Rina", ["transactionnumber"] = "DEP" + id, ["type"] = "cash", ["amount"] = amount, ["islastdeposit"] = last, ["deleted"] = 0
            };
        }

        private static JsonObject Ppob(int id, string op, string sku, string payment, int amount)
        {
            return new JsonObject
            {
                ["id"] = id, ["number"] = "PPOB" + id, ["date"] = Date(0) + " 10:00:00", ["bizdate"] = Date(0), ["shiftworkday"] = 1, ["site"] = TestHost.SiteCode,
                ["operator_number"] = op, ["operator_name"] = op == "OP01" ? "Andi" : "Dewi", ["product_sku"] = sku, ["product_source"] = "Mitra", ["customer_id"] = "CUST" + id,
                ["payment_type"] = payment, ["payment_amount"] = amount, ["product_sale_price"] = amount
            };
        }

        private static JsonObject Data(int lastDepositOfDewi = 1)
        {
            var data = TestHost.Data();
            data["transactions"] = new JsonArray(
                Sale(1, 0, "07:00:00", 1, "OP01", 1, 10, 100000, "cash", 1000, 1010),
                Sale(2, 0, "08:00:00", 1, "OP01", 2, 4, 50000, "debit", 2000, 2004),
                Sale(3, 0, "09:30:00", 1, "OP02", 1, 20, 200000, "qris", 1010, 1030),
                Sale(4, 0, "09:45:00", 1, "OP02", 1, 2.5, 25000, "cash", 1030, 1033),
                Sale(5, 0, "15:00:00", 2, "OP01", 1, 30, 300000, "cash", 1033, 1063),
                Sale(6, -1, "07:30:00", 1, "OP02", 2, 8, 100000, "cash", 1990, 1998),
                Sale(7, 0, "10:00:00", 1, "OP02", 2, 4, 50000, "cash", 2004, 2008));
            data["transactions"][6]["transactiontype"] = "terra";
            // Dewi's two deposits add to 80.000 and Andi's one to 150.000, for 230.000 in shift 1.
            data["deposits"] = new JsonArray(Deposit(1, "OP01", 150000, 1), Deposit(2, "OP02", 50000, 0), Deposit(3, "OP02", 30000, lastDepositOfDewi));
            data["koreksi"] = new JsonArray(new JsonObject
            {
                ["id"] = 1, ["notransactions"] = "TRX2", ["tanggal"] = Date(0), ["bizdate"] = Date(0), ["shiftworkday"] = 1, ["site"] = TestHost.SiteCode, ["operatornumber"] = "OP01",
                ["amount"] = 50000, ["sourcepayment"] = "debit", ["targetpayment"] = "cash", ["createdby"] = "Admin Uji"
            });
            // PPOB1 is 20.500 cash and PPOB2 is 51.500 by QRIS. The correction moves PPOB2 to
            // cash, so the report expects cash 2 for 72.000.
            data["transactionsppob"] = new JsonArray(Ppob(1, "OP01", "PLN20", "cash", 20500), Ppob(2, "OP02", "PULSA50", "qris", 51500));
            data["correctionppob"] = new JsonArray(new JsonObject
            {
                ["id"] = 1, ["number"] = "PPOB2", ["bizdate"] = Date(0), ["shiftworkday"] = 1, ["site"] = TestHost.SiteCode, ["operator_number"] = "OP02",
                ["payment_amount"] = 51500, ["sourcepayment"] = "qris", ["targetpayment"] = "cash"
            });
            return data;
        }

        private static async Task<string> Text(HttpResponseMessage response)
        {
            // The media type is checked first, so an HTML error page fails here with a clear
            // message rather than inside PdfPig.
            Assert.Equal("application/pdf", response.Content.Headers.ContentType?.MediaType);
            using var pdf = PdfDocument.Open(await response.Content.ReadAsByteArrayAsync());
            return string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        }

        /// <summary>
        /// Signs in, opens the report's form and posts it with the fields; the PDF's words.
        /// </summary>
        private static async Task<string> Report(string screen, Dictionary<string, string> fields)
        {
            // Adding Site changes the caller's dictionary. Post then copies it before adding the
            // antiforgery token read from the form page.
            using var host = new TestHost(Data());
            await host.SignIn();
            fields["Site"] = TestHost.SiteCode;
            return await Text(await host.Post("/Report/" + screen, fields, "/Report/" + screen));
        }

        private static Dictionary<string, string> Shift(int shift, int day = 0) => new() { ["BizDate"] = Date(day), ["Shift"] = shift.ToString() };

        /// <summary>
        /// Shift defaults to 0. The period tests expect that to cover every shift, for example
        /// Andi's 3 sales across shifts 1 and 2.
        /// </summary>
        private static Dictionary<string, string> Period(int start, int end, int shift = 0) => new() { ["StartDate"] = Date(start), ["EndDate"] = Date(end), ["Shift"] = shift.ToString() };

        private static async Task<string> Receipt(string url)
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            return await Text(await host.Client.GetAsync(url));
        }

        [Fact]
        public async Task EveryReportFormIsPresetToTheSignedInSite()
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            // Thirteen report forms, each expected to post back to its own action with Site filled
            // in from the signed-in user.
            foreach (var screen in new[] { "ReportEndShift", "ReportSettlement", "ReportHarian", "ReportSales", "ReportTotalizator", "ReportTotalizatorEndOfDay", "ReportTotalizatorPeriod",
                "ReportTotalizatorJam", "KurangLebihSetor", "KurangLebihSetorPeriode", "Produktivitas", "ProduktivitasPeriod", "Reportppob" })
            {
                var page = await host.Get("/Report/" + screen);
                Assert.Contains("action=\"/Report/" + screen + "\"", page);
                Assert.Contains("name=\"Site\" value=\"" + TestHost.SiteCode + "\"", page);
            }
            // The short/over forms carry a second button whose formaction sends the same fields to
            // the workbook export.
            Assert.Contains("formaction=\"/Report/KurangLebihSetorExcel\"", await host.Get("/Report/KurangLebihSetor"));
            Assert.Contains("formaction=\"/Report/KurangLebihSetorPeriodeExport\"", await host.Get("/Report/KurangLebihSetorPeriode"));
            Assert.Contains("action=\"/Report/ReportEndShift\"", await host.Get("/ReportRecap/ReportEndShift"));
            Assert.Contains("Rekap Laporan", await host.Get("/ReportRecap/Index"));
        }

        [Fact]
        public async Task EndShiftTotalsSalesCashAndDepositsPerOperator()
        {
            // Andi: TRX1 10 L plus TRX2 4 L (debit corrected to cash) gives 2 sales, 14 L and
            // 150.000, all cash; his 150.000 deposit leaves a difference of 0. Dewi: TRX3 200.000
            // QRIS plus TRX4 25.000 cash gives 2 sales and 22,50 L; 80.000 deposited minus 25.000
            // cash is 55.000. The columns are count, litres, amount, cash, non-cash, deposit and
            // difference.
            var text = await Report("ReportEndShift", Shift(1));
            Assert.Contains("Laporan Akhir Shift", text);
            Assert.Contains("SPBU 3412301 SPBU Uji", text);
            Assert.Contains("Tanggal " + Shown(0) + ", Shift 1", text);
            Assert.Contains("Admin Uji (Role 1)", text);
            Assert.Contains("OP02 Dewi Pertalite 2 22,50 225.000", text);
            Assert.Contains("OP01 Andi 2 14 150.000 150.000 0 150.000 0", text);
            Assert.Contains("OP02 Dewi 2 22,50 225.000 25.000 200.000 80.000 55.000", text);
            Assert.Contains("Total 4 36,50 375.000 175.000 200.000 230.000 55.000", text);
            Assert.Contains("TRX2 OP01 debit cash 50.000", text);
        }

        [Fact]
        public async Task EndShiftIsRefusedWhileAnOperatorHasNoLastDeposit()
        {
            using var host = new TestHost(Data(lastDepositOfDewi: 0));
            await host.SignIn();
            var fields = Shift(1);
            fields["Site"] = TestHost.SiteCode;
            var response = await host.Post("/Report/ReportEndShift", fields, "/Report/ReportEndShift");
            Assert.Contains("Setoran terakhir Operator belum di Catat !! Operator Number OP02", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task SettlementTotalsEachPaymentTypeAfterCorrections()
        {
            // Cash holds TRX1, TRX2 after its correction and TRX4: 10 + 4 + 2,5 = 16,50 L for
            // 175.000. No debit row remains because the only debit sale was corrected.
            var text = await Report("ReportSettlement", Shift(1));
            Assert.Contains("cash 3 16,50 175.000", text);
            Assert.Contains("qris 1 20 200.000", text);
            Assert.DoesNotContain("debit", text);
            Assert.Contains("Total 4 36,50 375.000", text);
            Assert.Contains("cash 1 30 300.000", await Report("ReportSettlement", Shift(2)));
        }

        [Fact]
        public async Task DailyReportCoversEveryShiftOfTheDay()
        {
            // The form asks for shift 1, yet the report covers the whole day. Shift 2 has TRX5's
            // 300.000 cash and no deposits, so its difference is -300.000, and 55.000 - 300.000
            // gives -245.000 for the day. Pertalite is TRX1, 3, 4 and 5: 62,50 L.
            var text = await Report("ReportHarian", Shift(1));
            Assert.Contains("Semua Shift", text);
            Assert.Contains("Shift 1 4 36,50 375.000 175.000 200.000 230.000 55.000", text);
            Assert.Contains("Shift 2 1 30 300.000 300.000 0 0 -300.000", text);
            Assert.Contains("Total 5 66,50 675.000 475.000 200.000 230.000 -245.000", text);
            Assert.Contains("Pertalite 4 62,50 625.000", text);
        }

        [Fact]
        public async Task MonthlySalesListsEachDayPerProduct()
        {
            var text = await Report("ReportSales", new() { ["Periode"] = TestHost.Now.ToString("yyyy-MM") });
            Assert.Contains("Periode " + TestHost.Now.ToString("MM-yyyy"), text);
            Assert.Contains(Shown(0) + " 62,50 625.000 4 50.000 66,50 675.000", text);
            // On the first of the month, yesterday belongs to the previous month and the total is
            // today's alone. Otherwise TRX6 adds 8 L and 100.000 of Pertamax: 12 L, 150.000, and
            // 74,50 L for 775.000 overall.
            Assert.Contains(TestHost.Now.ToString("yyyy-MM") + "-01" == Date(0) ? "Total 62,50 625.000 4 50.000" : "Total 62,50 625.000 12 150.000 74,50 775.000", text);
        }

        [Fact]
        public async Task ShiftTotalizerTakesFirstStartAndLastStopPerNozzle()
        {
            // Pertalite runs from TRX1's start 1.000 to TRX4's stop 1.033, a meter difference of
            // 33 against 32,50 L sold. Pertamax is TRX2 alone, 2.000 to 2.004. Totals: 33 + 4 = 37
            // and 32,50 + 4 = 36,50.
            var text = await Report("ReportTotalizator", Shift(1));
            Assert.Contains("1 1 Pertalite 1.000 1.033 33 32,50", text);
            Assert.Contains("1 2 Pertamax 2.000 2.004 4 4", text);
            Assert.Contains("Total 37 36,50", text);
        }

        [Fact]
        public async Task DayTotalizerSpansAllShifts()
        {
            var text = await Report("ReportTotalizatorEndOfDay", new() { ["BizDate"] = Date(0) });
            Assert.Contains("1 1 Pertalite 1.000 1.063 63 62,50", text);
        }

        [Fact]
        public async Task PeriodTotalizerSpansTheDays()
        {
            // Pertamax starts at yesterday's TRX6 reading 1.990 and stops at TRX2's 2.004: 14 by
            // meter against 8 + 4 = 12 L sold.
            var text = await Report("ReportTotalizatorPeriod", Period(-1, 0));
            Assert.Contains("Periode " + Shown(-1) + " s/d " + Shown(0), text);
            Assert.Contains("1 2 Pertamax 1.990 2.004 14 12", text);
        }

        [Fact]
        public async Task HourlyTotalizerSplitsByHour()
        {
            // The 09:00 hour holds TRX3 (1.010–1.030) and TRX4 (1.030–1.033): 23 by meter and
            // 22,50 L. The 15:00 hour holds TRX5 alone.
            var text = await Report("ReportTotalizatorJam", Period(0, 0));
            Assert.Contains(Shown(0) + " 09:00 1 1 Pertalite 1.010 1.033 23 22,50", text);
            Assert.Contains(Shown(0) + " 15:00 1 1 Pertalite 1.033 1.063 30 30", text);
        }

        [Fact]
        public async Task ShortOrOverDepositOfAShift()
        {
            // Columns are cash sales, deposits and deposits minus cash. Shift 3 has no rows, so
            // every total is 0.
            var text = await Report("KurangLebihSetor", Shift(1));
            Assert.Contains("OP01 Andi 150.000 150.000 0", text);
            Assert.Contains("OP02 Dewi 25.000 80.000 55.000", text);
            Assert.Contains("Total 175.000 230.000 55.000", text);
            Assert.Contains("Total 0 0 0", await Report("KurangLebihSetor", Shift(3)));
        }

        [Fact]
        public async Task ShortOrOverDepositOfAPeriodAddsUpTheDays()
        {
            // Andi's cash is 100.000 + 50.000 + 300.000 = 450.000 against 150.000 deposited,
            // giving -300.000. Dewi's is 25.000 + yesterday's 100.000 = 125.000 against 80.000,
            // giving -45.000.
            var text = await Report("KurangLebihSetorPeriode", Period(-1, 0));
            Assert.Contains("OP01 Andi 450.000 150.000 -300.000", text);
            Assert.Contains("OP02 Dewi 125.000 80.000 -45.000", text);
            Assert.Contains("Total 575.000 230.000 -345.000", text);
        }

        /// <summary>
        /// screen is the export action that answers the post, and form is the page whose
        /// antiforgery token is sent with it.
        /// </summary>
        private static async Task<ISheet> Workbook(string screen, string form, Dictionary<string, string> fields)
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            fields["Site"] = TestHost.SiteCode;
            var response = await host.Post("/Report/" + screen, fields, "/Report/" + form);
            return new XSSFWorkbook(await response.Content.ReadAsStreamAsync()).GetSheetAt(0);
        }

        /// <summary>
        /// The workbook's rows as operator, shift and difference.
        /// </summary>
        private static List<string> Differences(ISheet sheet)
        {
            // Columns are found by their header text in row 0. Range(1, LastRowNum) walks rows 1
            // to LastRowNum, because that index is zero-based.
            var head = sheet.GetRow(0).Cells.Select(c => c.StringCellValue).ToList();
            return Enumerable.Range(1, sheet.LastRowNum).Select(sheet.GetRow).Select(r => r.GetCell(head.IndexOf("operatornumber")).StringCellValue + " "
                + r.GetCell(head.IndexOf("shiftworkday")).NumericCellValue + " " + r.GetCell(head.IndexOf("difference")).NumericCellValue).ToList();
        }

        [Fact]
        public async Task ShortOrOverWorkbooksHoldTheRowsWithTheirDifference()
        {
            Assert.Equal(new[] { "OP01 1 0", "OP02 1 55000" }, Differences(await Workbook("KurangLebihSetorExcel", "KurangLebihSetor", Shift(1))));
            // The period workbook is expected to list yesterday's Dewi row first: TRX6's 100.000
            // cash with no deposit gives -100.000. Today's shift 1 rows follow, then Andi's shift
            // 2 row at -300.000.
            Assert.Equal(new[] { "OP02 1 -100000", "OP01 1 0", "OP02 1 55000", "OP01 2 -300000" }, Differences(await Workbook("KurangLebihSetorPeriodeExport", "KurangLebihSetorPeriode", Period(-1, 0))));
        }

        [Fact]
        public async Task ProductivityOfAShiftPerOperator()
        {
            var text = await Report("Produktivitas", Shift(1));
            Assert.Contains("OP01 Andi 2 14 150.000", text);
            Assert.Contains("Total 4 36,50 375.000", text);
        }

        [Fact]
        public async Task ProductivityOfAPeriodPerOperator()
        {
            var text = await Report("ProduktivitasPeriod", Period(-1, 0));
            // Andi: TRX1, TRX2 and TRX5 give 10 + 4 + 30 = 44 L and 450.000. Dewi: TRX3, TRX4 and
            // TRX6 give 20 + 2,5 + 8 = 30,50 L and 325.000.
            Assert.Contains("OP01 Andi 3 44 450.000", text);
            Assert.Contains("OP02 Dewi 3 30,50 325.000", text);
        }

        [Fact]
        public async Task PpobReportAppliesItsCorrections()
        {
            // PPOB2's correction appears as its own row, and the total is 20.500 + 51.500 =
            // 72.000. Shift 2 has no PPOB rows; only its heading is checked.
            var text = await Report("Reportppob", Shift(1));
            Assert.Contains("PPOB2 OP02 qris cash 51.500", text);
            Assert.Contains("Total 72.000", text);
            Assert.Contains("cash 2 72.000", text);
            Assert.Contains("Shift 2", await Report("Reportppob", Shift(2)));
        }

        [Fact]
        public async Task FuelReceiptShowsTheTransaction()
        {
            var text = await Receipt("/Report/Receipt?transactionnumber=TRX3&tanggal=" + Date(0));
            Assert.Contains("Nomor TRX3", text);
            Assert.Contains("Volume (L) 20 Jumlah (Rp) 200.000", text);
            Assert.Contains("Operator Dewi", text);
        }

        [Fact]
        public async Task PpobReceiptShowsTheSale()
        {
            var text = await Receipt("/Report/ReceiptPPOB?number=PPOB1&shift=1");
            Assert.Contains("Nomor PPOB1", text);
            Assert.Contains("Produk PLN20", text);
            Assert.Contains("Harga (Rp) 20.500 Petugas Andi", text);
        }

        [Fact]
        public async Task RefundShowsTheTransactionAndItsCorrection()
        {
            var text = await Receipt("/Report/refund?transactionnumber=TRX2");
            Assert.Contains("Nomor TRX2", text);
            Assert.Contains("Pembayaran Awal debit Pembayaran Baru cash", text);
            Assert.Contains("Jumlah Koreksi (Rp) 50.000", text);
            // TRX3 has no koreksi row, so the refund PDF carries the not-found message instead.
            Assert.Contains("Data koreksi tidak ditemukan", await Receipt("/Report/refund?transactionnumber=TRX3"));
        }

        [Fact]
        public async Task DepositSlipShowsTheDeposit()
        {
            // Id 3 is Dewi's 30.000 deposit, marked last by Data's default. Id 9 matches no
            // deposit.
            var text = await Receipt("/Report/strukdeposit?id=3");
            Assert.Contains("Operator OP02", text);
            Assert.Contains("Jumlah (Rp) 30.000 Setoran Terakhir Ya", text);
            Assert.Contains("Data tidak ditemukan", await Receipt("/Report/strukdeposit?id=9"));
        }
    }
}

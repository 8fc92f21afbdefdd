/*
 * Drives the signed-in dashboard, monitoring, per-SKID, operator-limit and deposit endpoints
 * against one fixed set of shifts, sales and deposits, and checks the figures each page prints.
 * Data builds that set from TestHost's base data with Sale and Deposit rows dated by TestHost.Now,
 * so every expected number can be traced by hand from six sales and three deposits. Page removes
 * the white space between tags so that whole table rows can be matched as one string, and Figure
 * pulls out the text of one element by its id. Each test builds its own TestHost and signs in
 * before any other request.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace BOSSDashboard.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// Formatted as yyyy-MM-dd, the same form the bizdate fields and the page's date input use,
        /// so string comparisons against both line up.
        /// </summary>
        private static string Today => TestHost.Now.ToString("yyyy-MM-dd");
        private static string Yesterday => TestHost.Now.AddDays(-1).ToString("yyyy-MM-dd");

        /// <summary>
        /// Today's shift 1 from open to close (all day unless told), yesterday's shift 3, and the
        /// sales and deposits whose sums the tests know: today's shift 1 sells 100000 cash,
        /// 50000 qris and 20000 isibensin, plus a 30000 terra delivery.
        /// </summary>
        private static JsonObject Data(string open = "00:00:00", string close = "23:59:59")
        {
            var data = TestHost.Data();
            // Shift 1's daynumber is today's DayOfWeek (Sunday is 0) and shift 3's is yesterday's,
            // so shift 1 is current whenever Now lies between open and close, and shift 3 is the
            // cross-day 22:00 to 06:00 window that began the day before.
            data["shifts"] = new JsonArray(
                new JsonObject { ["id"] = 1, ["site"] = TestHost.SiteCode, ["shiftid"] = 1, ["openhour"] = open, ["closehour"] = close, ["iscrossday"] = false, ["daynumber"] = (int)TestHost.Now.DayOfWeek },
                new JsonObject { ["id"] = 2, ["site"] = TestHost.SiteCode, ["shiftid"] = 3, ["openhour"] = "22:00:00", ["closehour"] = "06:00:00", ["iscrossday"] = true, ["daynumber"] = (int)TestHost.Now.AddDays(-1).DayOfWeek });
            data["products"] = new JsonArray(
                new JsonObject { ["id"] = 1, ["productnumber"] = 1, ["productname"] = "Pertalite", ["site"] = TestHost.SiteCode, ["color"] = "#2e7d32" },
                new JsonObject { ["id"] = 2, ["productnumber"] = 2, ["productname"] = "Pertamax", ["site"] = TestHost.SiteCode, ["color"] = "#1565c0" });
            data["paymenttypes"] = new JsonArray(new JsonObject { ["id"] = 1, ["name"] = "qris", ["color"] = "#8e24aa" });
            // Today's shift 1 sales other than terra are 100000 cash + 50000 qris + 20000
            // isibensin = 170000 over 16 litres. Adding shift 2's 100000 cash (8 litres) gives the
            // whole day's 270000 over 24 litres. Sale 4 is terra, and sale 6 belongs to
            // yesterday's shift 3.
            data["transactions"] = new JsonArray(
                Sale(1, Today, "08:10:00", 1, "SK01", 1, 10, 100000, "cash", "OP01", "Andi"),
                Sale(2, Today, "09:20:00", 1, "SK02", 2, 4, 50000, "qris", "OP02", "Dewi"),
                Sale(3, Today, "09:40:00", 1, "SK01", 1, 2, 20000, "isibensin", "OP01", "Andi"),
                Sale(4, Today, "10:00:00", 1, "SK01", 1, 3, 30000, "cash", "OP01", "Andi", "terra"),
                Sale(5, Today, "15:00:00", 2, "SK02", 2, 8, 100000, "cash", "OP02", "Dewi"),
                Sale(6, Yesterday, "23:00:00", 3, "SK02", 1, 7, 70000, "cash", "OP02", "Dewi"));
            // Shift 1 has two deposits, 40000 by OP01 and 10000 by OP02, which make 50000
            // together; shift 2 has a single 100000 deposit.
            data["deposits"] = new JsonArray(
                Deposit(1, Today, 1, "OP01", 40000),
                Deposit(2, Today, 1, "OP02", 10000),
                Deposit(3, Today, 2, "OP02", 100000));
            // LIMITSETOR 200000 is the divisor of the operator percentages. The second row
            // switches on the detailed operator columns, and the limits test removes it to hide
            // them.
            data["siteconfig"] = new JsonArray(
                new JsonObject { ["id"] = 1, ["paramname"] = "LIMITSETOR", ["val"] = "200000", ["site"] = TestHost.SiteCode },
                new JsonObject { ["id"] = 2, ["paramname"] = "MONITORINGOPERATORDETAIL", ["val"] = "Show", ["site"] = TestHost.SiteCode });
            data["terra"] = new JsonArray(new JsonObject { ["id"] = 1, ["site"] = TestHost.SiteCode, ["status"] = 1 });
            return data;
        }

        /// <summary>
        /// created and deliverystart hold the same date and time. productname follows the product
        /// number: 1 gives Pertalite and any other number gives Pertamax, which matches the
        /// products table.
        /// </summary>
        private static JsonObject Sale(int id, string date, string time, int shift, string skid, int product, double quantity, int amount, string payment, string operatorNumber, string operatorName, string type = "sale")
        {
            return new JsonObject
            {
                ["id"] = id, ["transactionnumber"] = "TRX" + id, ["created"] = date + " " + time, ["deliverystart"] = date + " " + time, ["bizdate"] = date,
                ["shiftworkday"] = shift, ["site"] = TestHost.SiteCode, ["skid"] = skid, ["productnumber"] = product, ["productname"] = product == 1 ? "Pertalite" : "Pertamax",
                ["quantity"] = quantity, ["amount"] = amount, ["transactiontype"] = type, ["paymenttype"] = payment, ["operatornumber"] = operatorNumber, ["operatorname"] = operatorName
            };
        }

        private static JsonObject Deposit(int id, string date, int shift, string operatorNumber, int amount)
        {
            return new JsonObject { ["id"] = id, ["bizdate"] = date, ["shiftworkday"] = shift, ["site"] = TestHost.SiteCode, ["operatornumber"] = operatorNumber, ["amount"] = amount, ["deleted"] = 0 };
        }

        /// <summary>
        /// The page with the white space between tags taken out.
        /// </summary>
        private static async Task<string> Page(HttpResponseMessage response) => Regex.Replace(await response.Content.ReadAsStringAsync(), @">\s+<", "><");

        /// <summary>
        /// Captures the text from the element with that id up to the next tag. When nothing
        /// matches, the group value is an empty string, so a missing figure fails the comparison
        /// instead of throwing.
        /// </summary>
        private static string Figure(string page, string id) => Regex.Match(page, "id=\"" + id + "\">([^<]*)<").Groups[1].Value;

        [Fact]
        public async Task DashboardShowsTheCurrentShiftThenTheChosenDayAndItsDeposits()
        {
            using var host = new TestHost(Data());
            // Signing in lands on the dashboard with today's date filled in and shift 1 selected,
            // because shift 1's window covers the whole day.
            var landed = await Page(await host.SignIn());
            Assert.Contains("value=\"" + Today + "\"", landed);
            Assert.Contains("<option selected=\"selected\" value=\"1\">Shift 1</option>", landed);

            // Shift 0 selects every shift of the day. Sales of 300000 less the 30000 terra
            // delivery give 270000, cash is 100000 + 100000, non-cash is 50000 qris + 20000
            // isibensin, and volume is 10 + 4 + 2 + 8 = 24.
            var day = await Page(await host.Post("/Home/dashboard", new Dictionary<string, string> { ["BizDate"] = Today, ["Shift"] = "0" }, "/Home/dashboard"));
            Assert.Equal(("270000", "200000", "70000", "24"), (Figure(day, "DataPenjualan"), Figure(day, "DataCash"), Figure(day, "DataNonCash"), Figure(day, "DataVolume")));
            // The payment row takes its colour from the paymenttypes table.
            Assert.Contains("<tr><td>qris</td><td class=\"num\">50000</td><td style=\"background:#8e24aa\">#8e24aa</td></tr>", day);

            // This endpoint takes a JSON body with a numeric Shift rather than form fields, and it
            // answers with the bare deposit total, here shift 2's single deposit.
            var deposits = await host.Client.PostAsync("/Home/GetSetoranByFilter", new StringContent("{\"BizDate\":\"" + Today + "\",\"Shift\":2}", Encoding.UTF8, "application/json"));
            Assert.Equal("100000", await deposits.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task MonitoringLeavesTerraOutOfTheSalesAndCountsItApart()
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            Assert.Contains("id=\"muat\"", await host.Get("/Home/Index"));
            // An empty form gives the current shift, shift 1: 100000 + 50000 + 20000 = 170000 over
            // 10 + 4 + 2 = 16 litres. Sale 4 appears only in the terra figures, 30000 over 3
            // litres, and the isibensin volume is sale 3's 2 litres.
            var page = await Page(await host.Post("/Home/Index", new Dictionary<string, string>(), "/Home/Index"));
            Assert.Equal(("170000", "100000", "70000", "16"), (Figure(page, "DataPenjualan"), Figure(page, "DataCash"), Figure(page, "DataNonCash"), Figure(page, "DataVolume")));
            Assert.Equal(("30000", "3", "2"), (Figure(page, "TotalAmountTerra"), Figure(page, "TotalVolTerra"), Figure(page, "TotalVolIsiBensin")));
            Assert.Contains("<tr><td class=\"num\">8</td><td class=\"num\">100000</td></tr>", page);
            // Pertalite's 12 litres and Andi's 120000 over 12 litres both come from sales 1 and 3;
            // terra sale 4 is left out of both.
            Assert.Contains("<tr><td>Pertalite</td><td class=\"num\">12</td><td style=\"background:#2e7d32\">#2e7d32</td></tr>", page);
            Assert.Contains("<tr><td>Andi</td><td class=\"num\">120000</td><td class=\"num\">12</td></tr>", page);

            // GetSetoran sums shift 1's deposits, 40000 + 10000. GetLastSyncData returns the
            // latest created time across all sales, which is shift 2's 15:00 sale, so it is not
            // limited to the current shift. GetTerra returns the terra row's status.
            Assert.Equal("50000", await host.Get("/Home/GetSetoran"));
            Assert.Equal(Today + " 15:00:00", await host.Get("/Home/GetLastSyncData"));
            Assert.Equal("1", await host.Get("/Home/GetTerra"));
        }

        [Fact]
        public async Task SalesPerSkidOfTheCurrentShift()
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            // SK01 sums sales 1 and 3 (100000 + 20000, over 10 + 2 litres) without terra sale 4,
            // and SK02 holds only sale 2. The row string also fixes the order, with SK01 before
            // SK02.
            var page = await Page(await host.Client.GetAsync("/Home/transaksisk"));
            Assert.Contains("tanggal " + Today + ", Shift 1", page);
            Assert.Contains("<tr><td>SK01</td><td class=\"num\">120000</td><td class=\"num\">12</td></tr><tr><td>SK02</td><td class=\"num\">50000</td><td class=\"num\">4</td></tr></table>", page);
        }

        [Fact]
        public async Task TimeOutsideEveryShiftWindowReadsShiftThreeOfTheDayBefore()
        {
            // Gives shift 1 a one-hour window twelve hours away from now, so Now never falls
            // inside it. For example, at 10:xx the window runs 22:00 to 22:59, and the page falls
            // back to yesterday's shift 3, whose only sale is 70000.
            var hour = (TestHost.Now.Hour + 12) % 24;
            using var host = new TestHost(Data(hour.ToString("00") + ":00:00", hour.ToString("00") + ":59:59"));
            await host.SignIn();
            var page = await Page(await host.Client.GetAsync("/Home/transaksisk"));
            Assert.Contains("tanggal " + Yesterday + ", Shift 3", page);
            Assert.Equal("70000", Figure(page, "DataPenjualan"));
        }

        [Fact]
        public async Task OperatorLimitsOfTheCurrentShiftOrFromShiftOneOfShiftThreeTheDayBefore()
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            // The percentage is (sales − deposits) / limit × 100. Andi gets (120000 − 40000) /
            // 200000 = 40 and Dewi gets (50000 − 10000) / 200000 = 20. Andi's sales leave out the
            // terra sale.
            var current = await Page(await host.Client.GetAsync("/Home/PersentaseOperator?status=false"));
            Assert.Contains("<td>OP01</td><td>Andi</td><td class=\"num\">200000</td><td class=\"num\">120000</td><td class=\"num\">40000</td><td class=\"num\">40</td>", current);
            Assert.Contains("<td>OP02</td><td>Dewi</td><td class=\"num\">200000</td><td class=\"num\">50000</td><td class=\"num\">10000</td><td class=\"num\">20</td>", current);

            // status=true reads yesterday's shift 3, where Dewi sold 70000 and deposited nothing,
            // giving 70000 / 200000 = 35. Andi sold nothing in that shift, so he has no row.
            var previous = await Page(await host.Client.GetAsync("/Home/PersentaseOperator?status=true"));
            Assert.Contains("<td>OP02</td><td>Dewi</td><td class=\"num\">200000</td><td class=\"num\">70000</td><td class=\"num\">0</td><td class=\"num\">35</td>", previous);
            Assert.DoesNotContain("Andi", previous);

            var data = Data();
            // Without MONITORINGOPERATORDETAIL each row keeps only number, name and percentage,
            // and no Limit heading appears.
            data["siteconfig"].AsArray().RemoveAt(1);
            using var hidden = new TestHost(data);
            await hidden.SignIn();
            var page = await Page(await hidden.Client.GetAsync("/Home/PersentaseOperator?status=false"));
            Assert.Contains("<td>OP01</td><td>Andi</td><td class=\"num\">40</td>", page);
            Assert.DoesNotContain("Limit", page);
        }

        [Fact]
        public async Task AShiftWithoutSalesOrDepositsYetShowsNoneOfThem()
        {
            var data = Data();
            // With no rows at all, the operator table still renders and the deposit total reads 0
            // rather than being blank.
            data["transactions"] = new JsonArray();
            data["deposits"] = new JsonArray();
            using var host = new TestHost(data);
            await host.SignIn();
            Assert.Contains("<table id=\"OprTransaksi\">", await host.Get("/Home/PersentaseOperator?status=false"));
            Assert.Equal("0", await host.Get("/Home/GetSetoran"));
        }
    }
}

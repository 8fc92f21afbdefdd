/*
 * Tests of the transaction and plate-detection list pages and the shift export. Each test adds its
 * own tables to TestHost.Data, starts a TestHost with them and signs in. It then fetches a page or
 * posts a form and checks which transaction numbers or counts show up. Sale takes both the
 * business date and the delivery time from one DateTime, so a row falls before, inside or after a
 * day depending only on the hours added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using NPOI.XSSF.UserModel;
using Xunit;

namespace BOSSDashboard.Tests
{
    public class ReportListTests
    {
        /// <summary>
        /// bizdate is the date part of delivery, so today minus 15 hours gives yesterday's bizdate.
        /// type defaults to "sale"; any other value, such as "terra", lets a test check that the
        /// row is left out.
        /// </summary>
        private static JsonObject Sale(int id, DateTime delivery, int shift, string type = "sale")
        {
            return new JsonObject
            {
                ["id"] = id, ["transactionnumber"] = "TRX" + id, ["site"] = TestHost.SiteCode, ["bizdate"] = delivery.ToString("yyyy-MM-dd"),
                ["shiftworkday"] = shift, ["deliverystart"] = delivery.ToString("yyyy-MM-dd HH:mm:ss"), ["productname"] = "Pertalite",
                ["quantity"] = 10, ["amount"] = 100000, ["paymenttype"] = "cash", ["operatorname"] = "Andi", ["transactiontype"] = type
            };
        }

        [Fact]
        public async Task SalesListHoldsOnlyTheFilteredRows()
        {
            var today = DateTime.Today;
            var data = TestHost.Data();
            // TRX1 and TRX2 are today's shift 1 sales at 08:00 and 09:00. TRX3 is today's shift 2,
            // TRX4 lands at 09:00 yesterday, and TRX5 is shift 1 but of type terra. The shift
            // filter should therefore keep only the first two.
            data["transactions"] = new JsonArray(Sale(1, today.AddHours(8), 1), Sale(2, today.AddHours(9), 1), Sale(3, today.AddHours(15), 2),
                Sale(4, today.AddHours(-15), 1), Sale(5, today.AddHours(10), 1, "terra"));
            using var host = new TestHost(data);
            await host.SignIn();
            var fields = new Dictionary<string, string> { ["Date"] = today.ToString("yyyy-MM-dd"), ["ShiftId"] = "1", ["Number"] = "", ["Id"] = "0" };

            var shift = await (await host.Post("/Report/RepPenjualan", fields)).Content.ReadAsStringAsync();
            // The "<" after the number means it must be directly followed by markup, so "TRX1" as
            // part of a longer text does not count.
            Assert.Contains("TRX1<", shift);
            Assert.Contains("TRX2<", shift);
            Assert.DoesNotContain("TRX3<", shift);
            Assert.DoesNotContain("TRX4<", shift);
            Assert.DoesNotContain("TRX5<", shift);

            fields["Number"] = "TRX2";
            var number = await (await host.Post("/Report/RepPenjualan", fields)).Content.ReadAsStringAsync();
            Assert.Contains("1 transaksi", number);
            Assert.DoesNotContain("TRX1<", number);
        }

        [Fact]
        public async Task CurrentShiftTransactionsLinkTheirReceiptsAndExport()
        {
            var now = DateTime.Now;
            var data = TestHost.Data();
            // There are seven shift rows, one for each daynumber 0 to 6, and each runs 00:00:00 to
            // 23:59:59 without crossing the day. Whatever the weekday, the current time falls in
            // shift 1.
            data["shifts"] = new JsonArray(Enumerable.Range(0, 7).Select(day => (JsonNode)new JsonObject
            {
                ["id"] = day + 1, ["site"] = TestHost.SiteCode, ["shiftid"] = 1, ["shiftname"] = "Shift 1", ["openhour"] = "00:00:00",
                ["closehour"] = "23:59:59", ["nextshiftnumber"] = 1, ["iscrossday"] = false, ["daynumber"] = day
            }).ToArray());
            data["transactions"] = new JsonArray(Sale(1, now.Date.AddHours(1), 1), Sale(2, now.Date.AddHours(2), 1), Sale(3, now.Date.AddHours(3), 2));
            using var host = new TestHost(data);
            await host.SignIn();

            var page = await host.Get("/Report/TransaksiReport");
            // The "&" between query values is HTML-encoded in the page, hence "&amp;". The receipt
            // link carries the day as tanggal, while the refund link carries only the number.
            Assert.Contains("/Report/Receipt?transactionnumber=TRX1&amp;tanggal=" + now.ToString("yyyy-MM-dd"), page);
            Assert.Contains("/Report/refund?transactionnumber=TRX2", page);
            Assert.DoesNotContain("TRX3", page);

            var export = await host.Post("/Report/ExportToExcel", new Dictionary<string, string> { ["Site"] = TestHost.SiteCode, ["BizDate"] = now.ToString("yyyy-MM-dd"), ["Shift"] = "1" });
            var sheet = new XSSFWorkbook(await export.Content.ReadAsStreamAsync()).GetSheetAt(0);
            // LastRowNum is the zero-based index of the last row, so 2 means a header row plus the
            // two shift 1 sales.
            Assert.Equal(2, sheet.LastRowNum);
            var column = Enumerable.Range(0, sheet.GetRow(0).LastCellNum).First(c => sheet.GetRow(0).GetCell(c).StringCellValue == "transactionnumber");
            Assert.Equal(new[] { "TRX1", "TRX2" }, new[] { sheet.GetRow(1).GetCell(column).StringCellValue, sheet.GetRow(2).GetCell(column).StringCellValue });
        }

        [Fact]
        public async Task CurrentShiftTransactionsOutsideEveryWindowAreYesterdaysShiftThree()
        {
            var today = DateTime.Today;
            var data = TestHost.Data();
            data["shifts"] = new JsonArray();
            // With no shift windows, both sales sit in shift 3. TRX1 at 23:00 yesterday has
            // yesterday's bizdate and TRX2 at 01:00 has today's, so the page should show
            // yesterday's shift 3 with only TRX1.
            data["transactions"] = new JsonArray(Sale(1, today.AddHours(-1), 3), Sale(2, today.AddHours(1), 3));
            using var host = new TestHost(data);
            await host.SignIn();

            var page = await host.Get("/Report/TransaksiReport");
            Assert.Contains("Transaksi Shift 3, " + today.AddDays(-1).ToString("yyyy-MM-dd"), page);
            Assert.Contains("TRX1", page);
            Assert.DoesNotContain("TRX2", page);
        }

        [Fact]
        public async Task PlateDetectionsAreCountedForTodayAndForAPeriod()
        {
            var today = DateTime.Today;
            JsonObject Detection(int id, DateTime time, string plate, string validated, int deleted = 0) => new JsonObject
            {
                ["id"] = id, ["site"] = TestHost.SiteCode, ["detection_time"] = time.ToString("yyyy-MM-ddTHH:mm:ss"), ["license_number"] = plate,
                ["validated_license_number"] = validated, ["deleted"] = deleted, ["transaction_number"] = "TRX" + id
            };
            var data = TestHost.Data();
            // Today's count is 3: detections 1, 2 and 3, while 4 is three days old and 5 is
            // deleted. Of these, 1 and 2 have matching read and validated plates and are valid.
            // Detection 3 reads "B 3 X" against "B 3 A" and is not valid.
            data["detectedcars"] = new JsonArray(Detection(1, today.AddHours(7), "B 1 A", "B 1 A"), Detection(2, today.AddHours(8), "B 2 A", "B 2 A"),
                Detection(3, today.AddHours(9), "B 3 X", "B 3 A"), Detection(4, today.AddDays(-3).AddHours(9), "B 4 A", "B 4 A"),
                Detection(5, today.AddHours(10), "B 5 A", "B 5 A", deleted: 1));
            using var host = new TestHost(data);
            await host.SignIn();

            var todayPage = await host.Get("/Report/Reportanpr");
            Assert.Contains("Total Deteksi<b>3</b>", todayPage);
            Assert.Contains("Valid<b>2</b>", todayPage);
            Assert.Contains("Tidak Valid<b>1</b>", todayPage);

            var period = await (await host.Post("/Report/Reportanpr", new Dictionary<string, string>
            {
                ["site"] = TestHost.SiteCode, ["startDate"] = today.AddDays(-3).ToString("yyyy-MM-dd"), ["endDate"] = today.AddDays(-1).ToString("yyyy-MM-dd")
            })).Content.ReadAsStringAsync();
            Assert.Contains("Total Deteksi<b>1</b>", period);
            Assert.Contains("B 4 A", period);
        }
    }
}

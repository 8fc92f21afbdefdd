using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static OnereportApi.Store;

namespace OnereportApi
{
    /// <summary>
    /// Routes of the dashboard screens: the shift windows of a business date, the sales of a shift
    /// as the charts read them, the site's last sync and the operators' deposit limits.
    /// </summary>
    public static class HomeRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
            // The site's shifts for the weekday of the business date, as date-time windows; a shift
            // that crosses midnight closes on the next day.
            app.MapPost("/onereport/shift/getshiftworkday", async (HttpRequest request) =>
            {
                var filter = await Body(request);
                var date = DateTime.Parse(Text(filter, "bizdate").Substring(0, 10));
                var shifts = store.List("shifts", r => Text(r, "site") == Text(filter, "site") && Num(r, "daynumber") == (int)date.DayOfWeek
                    && (Num(filter, "shift") == 0 || Num(r, "shiftid") == Num(filter, "shift")));
                return Reply(Array(shifts.OrderBy(r => Num(r, "shiftid")).Select(r => new JsonObject
                {
                    ["shiftid"] = Num(r, "shiftid"),
                    ["open"] = date.ToString("yyyy-MM-dd ") + Text(r, "openhour"),
                    ["close"] = date.AddDays(Text(r, "iscrossday") == "true" ? 1 : 0).ToString("yyyy-MM-dd ") + Text(r, "closehour")
                })));
            });

            // Every transaction of the filter, terra included, with the hour of delivery and the
            // chart colours of its product and payment type.
            app.MapPost("/onereport/report/gettransactionssk", async (HttpRequest request) =>
            {
                var filter = await Body(request);
                var products = store.List("products", r => Text(r, "site") == Text(filter, "site"));
                var payments = store.List("paymenttypes");
                return Reply(Array(store.List("transactions", r => InFilter(r, filter)).OrderBy(r => Text(r, "deliverystart")).Select(r => new JsonObject
                {
                    ["transactionnumber"] = Text(r, "transactionnumber"),
                    ["jam"] = DateTime.Parse(Text(r, "deliverystart")).Hour,
                    ["amount"] = Num(r, "amount"),
                    ["quantity"] = Num(r, "quantity"),
                    ["productname"] = Text(r, "productname"),
                    ["color"] = products.Where(p => Num(p, "productnumber") == Num(r, "productnumber")).Select(p => Text(p, "color")).FirstOrDefault(),
                    ["paymenttype"] = Text(r, "paymenttype"),
                    ["paymentcolor"] = payments.Where(p => Text(p, "name") == Text(r, "paymenttype")).Select(p => Text(p, "color")).FirstOrDefault(),
                    ["transactiontype"] = Text(r, "transactiontype"),
                    ["operatorname"] = Text(r, "operatorname"),
                    ["skid"] = Text(r, "skid")
                })));
            });

            // The site's last sync: the latest creation time among its transactions.
            app.MapGet("/onereport/site/getlastsync", (string site) =>
            {
                var last = store.List("transactions", r => Text(r, "site") == site).Select(r => Text(r, "created")).Max();
                return last == null ? Results.NotFound() : Reply(new JsonObject { ["site"] = site, ["lastsync"] = last });
            });

            // Per operator of the shift: sales (terra left out), deposits made, the site's LIMITSETOR,
            // and the sales not yet deposited as a percentage of that limit.
            app.MapPost("/onereport/limitasi/getlimitasidataoperator", async (HttpRequest request) =>
            {
                var filter = await Body(request);
                var limit = store.List("siteconfig", r => Text(r, "site") == Text(filter, "site") && Text(r, "paramname") == "LIMITSETOR").Select(r => Num(r, "val")).FirstOrDefault();
                var deposits = store.Deposits(filter);
                var sales = store.Sales(filter);
                return Rows(sales.GroupBy(r => Text(r, "operatornumber")).OrderBy(g => g.Key).Select(g =>
                {
                    var amount = g.Sum(r => Num(r, "amount"));
                    var deposit = deposits.Where(r => Text(r, "operatornumber") == g.Key).Sum(r => Num(r, "amount"));
                    return new JsonObject
                    {
                        ["operatornumber"] = g.Key,
                        ["operatorname"] = Text(g.First(), "operatorname"),
                        ["limit"] = limit,
                        ["amount"] = amount,
                        ["deposit"] = deposit,
                        ["persentase"] = limit == 0 ? 0 : Math.Round((amount - deposit) * 100 / limit, 2)
                    };
                }));
            });
        }
    }
}

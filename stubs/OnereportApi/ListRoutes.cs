using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static OnereportApi.Store;

namespace OnereportApi
{
    /// <summary>
    /// The lists of the report screens: sales of a day and licence-plate detections of a period.
    /// </summary>
    public static class ListRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
            // The sales delivered on the request's Date at the token's site, as TransactionDto rows.
            app.MapPost("/onereport/report/gettransactionreport", async (HttpRequest request) =>
            {
                var req = await Body(request);
                var site = store.SiteOf(request);
                var day = DateTime.Parse(Text(req, "date")).Date;
                var rows = store.List("transactions", r => Text(r, "site") == site && Text(r, "transactiontype") != "terra" && DateTime.Parse(Text(r, "deliverystart")).Date == day);
                return Reply(Array(rows.OrderBy(r => Text(r, "deliverystart")).Select(r => new JsonObject
                {
                    ["Id"] = Num(r, "id"),
                    ["Number"] = Text(r, "transactionnumber"),
                    ["ShiftId"] = Num(r, "shiftworkday"),
                    ["Date"] = Text(r, "deliverystart"),
                    ["ProductName"] = Text(r, "productname"),
                    ["Quantity"] = Num(r, "quantity"),
                    ["Amount"] = Num(r, "amount"),
                    ["PaymentType"] = Text(r, "paymenttype"),
                    ["OperatorName"] = Text(r, "operatorname")
                })));
            });

            // The site's detections whose detection_time falls from startDate to endDate, both days included.
            app.MapPost("/onereport/anpr/getdetectedcar", async (HttpRequest request) =>
            {
                var filter = await Body(request);
                var start = DateTime.Parse(Text(filter, "startDate")).Date;
                var end = DateTime.Parse(Text(filter, "endDate")).Date;
                return Reply(Array(store.List("detectedcars", r => Text(r, "site") == Text(filter, "site") && Num(r, "deleted") == 0
                    && DateTime.Parse(Text(r, "detection_time")).Date >= start && DateTime.Parse(Text(r, "detection_time")).Date <= end)
                    .OrderBy(r => Text(r, "detection_time"))));
            });
        }
    }
}

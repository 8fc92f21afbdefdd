using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static OnereportApi.Store;

namespace OnereportApi
{
    /// <summary>
    /// Routes that several screens read: the site's configuration, its calibration status, and the
    /// transactions and deposits of a report filter.
    /// </summary>
    public static class SharedRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("/onereport/SiteConfig/getbysite", (string site) => Reply(Array(store.List("siteconfig", r => Text(r, "site") == site))));

            app.MapGet("/onereport/terra/getterrasite", (string site) => One(store.List("terra", r => Text(r, "site") == site).MaxBy(r => Num(r, "id"))));

            // The sales of a filter, terra (calibration) deliveries left out, in delivery order.
            app.MapPost("/onereport/report/gettransactionshistorysk", async (HttpRequest request) =>
            {
                var filter = await Body(request);
                return Reply(Array(store.Sales(filter).OrderBy(r => Text(r, "deliverystart"))));
            });

            app.MapPost("/onereport/deposit/getdeposit", async (HttpRequest request) =>
            {
                var filter = await Body(request);
                return Rows(store.Deposits(filter));
            });
        }
    }
}

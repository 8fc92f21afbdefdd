using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static OnereportApi.Store;

namespace OnereportApi
{
    /// <summary>
    /// The rows that the PDF reports and receipts read: deposits, short-or-over figures, payment
    /// corrections, bill-payment (PPOB) transactions and single transactions.
    /// </summary>
    public static class ReportRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
            // The rows of a table in a report filter, bare or in a {"data": [...]} envelope (404 if none).
            void MapFilter(string path, string table, bool envelope, System.Func<JsonObject, bool> where = null)
            {
                app.MapPost("/onereport/" + path, async (HttpRequest request) =>
                {
                    var filter = await Body(request);
                    return Rows(store.List(table, r => InFilter(r, filter) && (where == null || where(r))), envelope);
                });
            }

            MapFilter("deposit/getlastdeposit", "deposits", false, r => Num(r, "deleted") == 0 && Num(r, "islastdeposit") == 1);
            MapFilter("deposit/getkoreksi", "koreksi", false);
            MapFilter("TransactionPpob/gettransactions", "transactionsppob", true);
            MapFilter("TransactionPpob/getcorrectionppob", "correctionppob", true);

            // Per business date, shift and operator that sold or deposited in the filter: the cash
            // to deposit (terra left out, each sale paid as its latest correction says) and the
            // deposits made that are not deleted, numbered 1, 2, ... in the order returned.
            app.MapPost("/onereport/deposit/GetLessDepositDebt", async (HttpRequest request) =>
            {
                var filter = await Body(request);
                var site = Text(filter, "site");
                var koreksi = store.List("koreksi", r => Text(r, "site") == site);
                var sales = store.Sales(filter);
                var deposits = store.Deposits(filter);
                var names = store.List("transactions", r => Text(r, "site") == site);
                string Paid(JsonObject r) => koreksi.LastOrDefault(k => Text(k, "notransactions") == Text(r, "transactionnumber")) is JsonObject k ? Text(k, "targetpayment") : Text(r, "paymenttype");
                (string day, double shift, string op) Key(JsonObject r) => (Text(r, "bizdate").Substring(0, 10), Num(r, "shiftworkday"), Text(r, "operatornumber"));
                return Rows(sales.Concat(deposits).Select(Key).Distinct().OrderBy(k => k).Select((k, i) => new JsonObject
                {
                    ["id"] = i + 1,
                    ["site"] = site,
                    ["bizdate"] = k.day,
                    ["shiftworkday"] = k.shift,
                    ["operatornumber"] = k.op,
                    ["operatorname"] = names.Where(r => Text(r, "operatornumber") == k.op).Select(r => Text(r, "operatorname")).FirstOrDefault(),
                    ["amount"] = sales.Where(r => Key(r) == k && Paid(r) == "cash").Sum(r => Num(r, "amount")),
                    ["deposit"] = deposits.Where(r => Key(r) == k).Sum(r => Num(r, "amount"))
                }));
            });

            // One deposit of a site by its id or its number (and below, the correction of a transaction), or 404 with a message.
            app.MapPost("/onereport/deposit/getsetoranbysite", (string nosetoran, string site) =>
                One(store.List("deposits", r => Text(r, "site") == site && Num(r, "deleted") == 0 && (Text(r, "id") == nosetoran || Text(r, "transactionnumber") == nosetoran)).FirstOrDefault(), "Data tidak ditemukan"));

            app.MapGet("/onereport/report/getkoreksibyTransactions", (string transactionnumber, string site) =>
                One(store.List("koreksi", r => Text(r, "site") == site && Text(r, "notransactions") == transactionnumber).LastOrDefault(), "Data tidak ditemukan"));

            // A transaction of a site by number, and by delivery date where tanggal is given.
            app.MapGet("/onereport/report/gettransactionbynumber", (string transactionnumber, string tanggal, string site) =>
                Reply(Array(store.List("transactions", r => Text(r, "site") == site && Text(r, "transactionnumber") == transactionnumber
                    && (string.IsNullOrEmpty(tanggal) || Text(r, "deliverystart").StartsWith(tanggal))))));

            // The receipt fields of a PPOB transaction of a site and shift.
            app.MapGet("/onereport/TransactionPpob/getreceipt", (string number, int shift, string site) =>
                Reply(Array(store.List("transactionsppob", r => Text(r, "site") == site && Text(r, "number") == number && Num(r, "shiftworkday") == shift)
                    .Select(r => new JsonObject
                    {
                        ["nomor"] = Text(r, "number"),
                        ["tanggal"] = Text(r, "date"),
                        ["produk"] = Text(r, "product_sku"),
                        ["penyedia"] = Text(r, "product_source"),
                        ["hargajual"] = Num(r, "product_sale_price"),
                        ["petugas"] = Text(r, "operator_name"),
                        ["pelanggan"] = Text(r, "customer_id")
                    }))));
        }
    }
}

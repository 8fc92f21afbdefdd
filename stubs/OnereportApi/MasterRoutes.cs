using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static OnereportApi.Store;

namespace OnereportApi
{
    /// <summary>
    /// Master data of a site: web users, the site's record, products, site configuration and shift
    /// definitions. A refused save answers 400; a delete of an unknown id answers 404 (400 for
    /// shifts).
    /// </summary>
    public static class MasterRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
            // The users table is also the sign-in table: the email is the user name, so no two users
            // share one; a new user needs a password and a known role. Passwords are never sent back.
            app.MapGet("/onereport/users/getbysite", (string site) => Reply(Array(store.List("users", r => Text(r, "site") == site).Select(Hide))));
            app.MapGet("/onereport/users/{email}/{site}", (string email, string site) => One(store.List("users", r => Text(r, "email") == email && Text(r, "site") == site).Select(Hide).FirstOrDefault()));
            Saves(app, store, "/onereport/users", "users", 400, r => store.List("sites", s => Text(s, "site") == Text(r, "site")).Any()
                && (Num(r, "id") > 0 || !string.IsNullOrEmpty(Text(r, "password")) && store.List("roles", x => Num(x, "id") == Num(r, "roleid")).Any()), "email");

            app.MapPut("/onereport/site", async (HttpRequest request) =>
            {
                var site = await Body(request);
                return !string.IsNullOrWhiteSpace(Text(site, "name")) && store.Update("sites", site, "site") ? Results.Ok() : Results.StatusCode(400);
            });

            // ProductResult reads execution_time as a DateTime, so it must be a time of day.
            app.MapGet("/onereport/product/getproductbysite/{site}", (string site) => Reply(Array(store.List("products", r => Text(r, "site") == site).OrderBy(r => Num(r, "productnumber")))));
            app.MapGet("/onereport/product/getbyid/{id}", (long id) => One(store.Get("products", id)));
            Saves(app, store, "/onereport/product", "products", 400, r => !string.IsNullOrWhiteSpace(Text(r, "productname")) && Num(r, "productnumber") > 0 && TimeSpan.TryParse(Text(r, "execution_time"), out _), "site", "productnumber");
            app.MapDelete("/onereport/product", (long id) => Gone(store, "products", id, 404));

            // SiteConfigService.GetById's caller sets a field on what it reads, so an unknown id gives {}.
            app.MapGet("/onereport/SiteConfig/get", (long id) => store.Get("siteconfig", id) is JsonObject row ? Reply(row) : Reply(new JsonObject(), 404));
            Saves(app, store, "/onereport/siteconfig", "siteconfig", 400, r => Stamp(store, r), "site", "paramname");
            app.MapDelete("/onereport/siteconfig/{id}", (long id) => Gone(store, "siteconfig", id, 404));

            // Rows of "shifts" keep their shape (no dayname; hours "HH:mm:ss"): the day name is joined
            // from "days" for the list only.
            app.MapGet("/onereport/shift/getday", () => Reply(Array(store.List("days").OrderBy(r => Num(r, "daynumber")))));
            app.MapGet("/onereport/shift/getbysite", (string site) =>
            {
                var days = store.List("days");
                return Reply(Array(store.List("shifts", r => Text(r, "site") == site).OrderBy(r => Num(r, "daynumber")).ThenBy(r => Num(r, "shiftid")).Select(r =>
                {
                    r["dayname"] = days.Where(d => Num(d, "daynumber") == Num(r, "daynumber")).Select(d => Text(d, "dayname")).FirstOrDefault();
                    return r;
                })));
            });
            app.MapGet("/onereport/shift/getbyid", (long id) => One(store.Get("shifts", id)));
            Saves(app, store, "/onereport/shift", "shifts", 400, r => store.List("days", d => Num(d, "daynumber") == Num(r, "daynumber")).Any() && Hour(r, "openhour") && Hour(r, "closehour"), "site", "daynumber", "shiftid");
            app.MapDelete("/onereport/shift", (long id) => Gone(store, "shifts", id, 400));
        }

        /// <summary>
        /// POST inserts and PUT updates (by id) a row that passes the check and whose unique fields
        /// are filled and match no other row of the table; a refusal answers with status refused.
        /// </summary>
        private static void Saves(WebApplication app, Store store, string path, string table, int refused, Func<JsonObject, bool> fits, params string[] unique)
        {
            Func<JsonObject, bool> valid = r => fits(r) && unique.All(f => !string.IsNullOrWhiteSpace(Text(r, f)))
                && !store.List(table, o => Num(o, "id") != Num(r, "id") && unique.All(f => string.Equals(Text(o, f), Text(r, f), StringComparison.OrdinalIgnoreCase))).Any();
            app.MapPost(path, async (HttpRequest request) =>
            {
                var row = await Body(request);
                return valid(row) ? Reply(Hide(store.Insert(table, row))) : Results.StatusCode(refused);
            });
            app.MapPut(path, async (HttpRequest request) =>
            {
                var row = await Body(request);
                return valid(row) && store.Update(table, row) ? Reply(Hide(row)) : Results.StatusCode(refused);
            });
        }

        private static IResult Gone(Store store, string table, long id, int refused) => store.Delete(table, id) ? Results.Ok() : Results.StatusCode(refused);

        private static JsonObject Hide(JsonObject row)
        {
            row.Remove("password");
            return row;
        }

        /// <summary>
        /// The server stamps the time of a save, in the site's time; an edit keeps who made the entry
        /// and when.
        /// </summary>
        private static bool Stamp(Store store, JsonObject row)
        {
            var utc = store.List("sites", s => Text(s, "site") == Text(row, "site")).Select(s => Num(s, "utc")).FirstOrDefault();
            var now = DateTime.UtcNow.AddHours(utc).ToString("yyyy-MM-dd HH:mm:ss");
            if (Num(row, "id") == 0)
            {
                row["createddate"] = now;
            }
            else
            {
                row.Remove("createdby");
                row.Remove("createddate");
                row["changedate"] = now;
            }
            return true;
        }

        /// <summary>
        /// Whether the field is a time of day, which it then holds as "HH:mm:ss".
        /// </summary>
        private static bool Hour(JsonObject row, string field)
        {
            if (!TimeSpan.TryParse(Text(row, field), out var time) || time < TimeSpan.Zero || time >= TimeSpan.FromDays(1))
            {
                return false;
            }
            row[field] = time.ToString(@"hh\:mm\:ss");
            return true;
        }
    }
}

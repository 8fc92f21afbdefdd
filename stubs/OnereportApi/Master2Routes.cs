using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static OnereportApi.Store;

namespace OnereportApi
{
    /// <summary>
    /// Depots, tankers, dongles and the calibration (terra) records of a site. An unknown id is
    /// refused in the shape that each calling service reads as failure; a save that lacks its
    /// required field answers 400 with a message.
    /// </summary>
    public static class Master2Routes
    {
        public static void Map(WebApplication app, Store store)
        {
            foreach (var (path, table, key) in new[] { ("Depo", "depots", "depocode"), ("Tanker", "tankers", "platnumber") })
            {
                app.MapGet($"/onereport/{path}/get", (string site) => Reply(Array(store.List(table, r => Text(r, "site") == site))));

                app.MapGet($"/onereport/{path}/getbyid", (long id) => One(store.Get(table, id)));

                app.MapPost($"/onereport/{path}/insert", async (HttpRequest request) =>
                {
                    var row = await Body(request);
                    return Missing(row, key) ?? Reply(store.Insert(table, row));
                });

                app.MapPost($"/onereport/{path}/update", async (HttpRequest request) =>
                {
                    var row = await Body(request);
                    return Missing(row, key) ?? (store.Update(table, row) ? Reply(row) : Results.NotFound());
                });

                app.MapPost($"/onereport/{path}/delete", async (HttpRequest request) =>
                {
                    var row = store.Get(table, (long)Num(await Body(request), "id"));
                    return row != null && store.Delete(table, (long)Num(row, "id")) ? Reply(row) : Results.NotFound();
                });
            }

            app.MapGet("/onereport/dongle/GetBySite", (string site) => Dongle(Array(store.List("dongles", r => Text(r, "site") == site))));

            app.MapGet("/onereport/dongle/GetById", (long id) => Dongle(store.Get("dongles", id)));

            app.MapPost("/onereport/dongle", async (HttpRequest request) =>
            {
                var row = Lower(await Body(request));
                row["createddate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                return Dongle(store.Insert("dongles", row));
            });

            app.MapPut("/onereport/dongle", async (HttpRequest request) =>
            {
                var row = Lower(await Body(request));
                row["updateddate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                return Dongle(store.Update("dongles", row) ? store.Get("dongles", (long)Num(row, "id")) : null);
            });

            app.MapDelete("/onereport/dongle", (long? id) =>
            {
                var row = store.Get("dongles", id ?? 0);
                return Dongle(row != null && store.Delete("dongles", id.Value) ? row : null);
            });

            app.MapGet("/onereport/terra/getterra", (string site) => Reply(Array(store.List("terra", r => Text(r, "site") == site))));

            app.MapPost("/onereport/terra/insertterra", async (HttpRequest request) =>
            {
                var row = await Body(request);
                return Missing(row, "notes") ?? Reply(store.Insert("terra", row));
            });

            app.MapPost("/onereport/terra/updateterra", async (HttpRequest request) =>
            {
                var row = await Body(request);
                return store.Update("terra", row) ? Reply(row) : Results.NotFound();
            });
        }

        /// <summary>
        /// A 400 reply naming the field when the row leaves it blank; null when it is filled.
        /// </summary>
        private static IResult Missing(JsonObject row, string field) => string.IsNullOrWhiteSpace(Text(row, field)) ? Reply(new JsonObject { ["message"] = field + " belum diisi" }, 400) : null;

        /// <summary>
        /// The {"code", "status", "data"} envelope of the dongle routes; no data is an unknown id.
        /// </summary>
        private static IResult Dongle(JsonNode data)
        {
            var found = data != null;
            return Reply(new JsonObject { ["code"] = found ? 200 : 404, ["status"] = found, ["data"] = data ?? "Data dongle tidak ditemukan" }, found ? 200 : 404);
        }

        /// <summary>
        /// The posted dongle (PascalCase, as the dashboard sends it) with the store's lower-case names.
        /// </summary>
        private static JsonObject Lower(JsonObject row) => new JsonObject(row.Select(f => new System.Collections.Generic.KeyValuePair<string, JsonNode>(f.Key.ToLowerInvariant(), f.Value?.DeepClone())), Options);
    }
}

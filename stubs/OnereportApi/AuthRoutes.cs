using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static OnereportApi.Store;

namespace OnereportApi
{
    /// <summary>
    /// Sign-in, password and site lookups. A user signs in with the email of a row of "users",
    /// its password and, for OnereportAPI, its site.
    /// </summary>
    public static class AuthRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("/onereport/auth/loginwebboss", async (HttpRequest request) =>
            {
                var login = await Body(request);
                var user = store.List("users", u => Text(u, "email") == Text(login, "username") && Text(u, "password") == Text(login, "password") && Text(u, "site") == Text(login, "site")).FirstOrDefault();
                if (user == null)
                {
                    return Reply(new JsonObject { ["message"] = "User ID / Password salah" }, 401);
                }
                var menu = store.List("menu", m => Num(m, "roleid") == Num(user, "roleid"));
                return Reply(new JsonObject
                {
                    ["loginRespone"] = Employee(store, user),
                    ["token"] = store.IssueToken(Text(user, "site")),
                    ["menu"] = Array(menu)
                });
            });

            app.MapPost("/api/Employee/Login", async (HttpRequest request, HttpResponse response) =>
            {
                var login = await Body(request);
                var user = store.List("users", u => Text(u, "email") == Text(login, "employeeNumber") && Text(u, "password") == Text(login, "password")).FirstOrDefault();
                if (user == null)
                {
                    return Reply(new JsonObject { ["message"] = "User ID / Password salah" }, 401);
                }
                // A user whose row has "cookie": false gets no session cookie.
                if (Text(user, "cookie") != "false")
                {
                    response.Headers.SetCookie = ".AspNetCore.Cookies=" + store.IssueToken(Text(user, "site")) + "; path=/; httponly";
                }
                return Reply(Employee(store, user));
            });

            app.MapPost("/api/Employee/Password", async (HttpRequest request) =>
            {
                var change = await Body(request);
                var user = store.List("users", u => Text(u, "email") == Text(change, "employeeNumber") && Text(u, "password") == Text(change, "oldPassword")).FirstOrDefault();
                if (user == null)
                {
                    return Reply(new JsonObject { ["message"] = "Password lama tidak sesuai" }, 401);
                }
                if (string.IsNullOrEmpty(Text(change, "newPassword")))
                {
                    return Reply(new JsonObject { ["message"] = "Password baru belum diisi" }, 400);
                }
                store.Update("users", new JsonObject { ["id"] = Num(user, "id"), ["password"] = Text(change, "newPassword") });
                return Reply(new JsonObject { ["message"] = "Password diubah" });
            });

            app.MapGet("/onereport/site/getallsite", () => Reply(Array(store.List("sites"))));

            app.MapGet("/onereport/site/getsitedata", (string site) => One(store.List("sites", s => Text(s, "site") == site).FirstOrDefault()));
        }

        /// <summary>
        /// The signed-in employee as both sign-in routes answer it.
        /// </summary>
        private static JsonObject Employee(Store store, JsonObject user)
        {
            var site = store.List("sites", s => Text(s, "site") == Text(user, "site")).FirstOrDefault() ?? new JsonObject();
            return new JsonObject
            {
                ["employeeId"] = Num(user, "id"),
                ["employeeNumber"] = Text(user, "email"),
                ["name"] = Text(user, "name"),
                ["roleid"] = Num(user, "roleid"),
                ["rolename"] = store.List("roles", r => Num(r, "id") == Num(user, "roleid")).Select(r => Text(r, "name")).FirstOrDefault() ?? "",
                ["gasStationCode"] = Text(site, "site"),
                ["gasStationName"] = Text(site, "name"),
                ["gasStationAddress"] = Text(site, "address"),
                ["utc"] = Num(site, "utc"),
                ["companycode"] = Text(site, "companycode")
            };
        }
    }
}

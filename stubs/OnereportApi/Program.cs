// Stand-in for the two servers that the dashboard calls and that cannot be had here: OnereportAPI
// (reports and master data, under /onereport/) and the older employee API (under /api/). It keeps
// its data in an in-memory store loaded at start from a JSON file (data.json beside it, or the file
// named by --data PATH); every answer is computed from the store and the request, and changes last
// until it stops. It listens on http://localhost:5100 unless --urls says otherwise.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;

namespace OnereportApi
{
    public static class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>
        /// The server with its routes; data is the store's JSON text, else the data file is read.
        /// </summary>
        public static WebApplication Build(string[] args, string data = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls("http://localhost:5100");
            }
            var app = builder.Build();
            var store = new Store(data ?? File.ReadAllText(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
            AuthRoutes.Map(app, store);
            SharedRoutes.Map(app, store);
            HomeRoutes.Map(app, store);
            MasterRoutes.Map(app, store);
            Master2Routes.Map(app, store);
            ReportRoutes.Map(app, store);
            ListRoutes.Map(app, store);
            return app;
        }
    }
}

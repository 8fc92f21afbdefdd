/*
 * Configures services and the request pipeline for the MVC app. ConfigureServices registers cookie
 * sessions, controllers with views and runtime Razor compilation, the export services and utility
 * as transient, and toastr notifications. Configure puts sessions before routing and endpoints and
 * maps the default route to Auth/LoginWebBoss.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HttpsPolicy;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NToastNotify;

namespace BOSSDashboard
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddSession(options => {

                // The timeout is idle time: each request that uses the session restarts the 30
                // minutes. After that, values such as employeeNumber are gone and the Auth filter
                // redirects to login.
                options.IdleTimeout = TimeSpan.FromMinutes(30);
                options.Cookie.Name = ".Boss.Session";
                // IsEssential lets the session cookie be written even when a cookie-consent policy
                // would block non-essential cookies.
                options.Cookie.IsEssential = true;
                options.Cookie.HttpOnly = true;
              
            });


            services.AddControllersWithViews();
            services.AddControllersWithViews().AddRazorRuntimeCompilation();

            services.AddTransient<Service.Export.Interface.IUserService, Service.Export.UserService>();
            services.AddTransient<Service.Export.Interface.ITransactionExportService, Service.Export.TransactionExportService>();
            services.AddTransient<Service.Export.Interface.IReportExportService, Service.Export.ReportExportService>();


            services.AddTransient<Utility.Export.Interface.IExportUtility, Utility.Export.ExportUtility>();
            services.AddMvc().AddNToastNotifyToastr(new ToastrOptions()
            {
                ProgressBar = false,
                PositionClass = ToastPositions.TopRight
            });   
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler("/Home/Error");
                // The default HSTS value is 30 days. You may want to change this for production scenarios, see https://aka.ms/aspnetcore-hsts.
                app.UseHsts();
            }
            app.UseHttpsRedirection();
            app.UseStaticFiles();
            // UseSession must come before UseEndpoints so that controllers and the Auth filter can
            // read HttpContext.Session.
            app.UseSession();
            app.UseRouting();

            app.UseAuthorization();

            app.UseEndpoints(endpoints =>
            {
                // With these defaults a request to / runs LoginWebBoss on the Auth controller, and
                // /Home/Index/5 binds 5 to an id parameter.
                endpoints.MapControllerRoute(
                name: "default",
                pattern: "{controller=Auth}/{action=LoginWebBoss}/{id?}"); ;
            });
        }
    }
}

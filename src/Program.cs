/*
 * Builds and runs the web host with default configuration, using Startup for services and the
 * request pipeline and listening on localhost port 5000.
 */
using System.IO.Ports;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace BOSSDashboard
{
    public class Program
    {
        
        public static void Main(string[] args)
        {
           
            // Run blocks until the host is shut down, for example by Ctrl+C.
            CreateHostBuilder(args).Build().Run();
        }
        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseStartup<Startup>();
                    webBuilder.UseUrls("http://localhost:5000");
                });
    }
}

using Microsoft.AspNetCore.Builder;

namespace OnereportApi
{
    public static class ReportRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
        }
    }
}

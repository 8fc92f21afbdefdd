using Microsoft.AspNetCore.Builder;

namespace OnereportApi
{
    public static class HomeRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
        }
    }
}

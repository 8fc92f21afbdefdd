using Microsoft.AspNetCore.Builder;

namespace OnereportApi
{
    public static class ListRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
        }
    }
}

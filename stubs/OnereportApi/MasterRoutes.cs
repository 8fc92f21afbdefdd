using Microsoft.AspNetCore.Builder;

namespace OnereportApi
{
    public static class MasterRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
        }
    }
}

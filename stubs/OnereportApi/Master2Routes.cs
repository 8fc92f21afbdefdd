using Microsoft.AspNetCore.Builder;

namespace OnereportApi
{
    public static class Master2Routes
    {
        public static void Map(WebApplication app, Store store)
        {
        }
    }
}

using System.Threading.Tasks;
using BOSSDashboard.Models;
using BOSSDashboard.Service;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace BOSSDashboard.Data
{
    /// <summary>
    /// Lookups of the site that a user signs in for.
    /// </summary>
    public class OperasionalHelper
    {
        private readonly SiteService _Site;

        public OperasionalHelper(IConfiguration config, IHttpContextAccessor httpContextAccessor)
        {
            _Site = new SiteService(config);
        }

        /// <summary>
        /// The site with this code; an unknown code gives a Site whose site is null.
        /// </summary>
        public async Task<Site> GetSite(string terminalCode)
        {
            return await _Site.GetSite(terminalCode, null) ?? new Site();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BOSSDashboard.Models;
using BOSSDashboard.ServiceApi;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace BOSSDashboard.Data
{
    /// <summary>
    /// Choices for the drop-down lists of the forms.
    /// </summary>
    public class ComboHelper
    {
        private readonly DataRequest _Dr;

        public ComboHelper(IConfiguration config, IHttpContextAccessor httpContextAccessor)
        {
            _Dr = new DataRequest(config);
        }

        /// <summary>
        /// The registered sites, for the sign-in form.
        /// </summary>
        public List<Combo> SiteToCombo()
        {
            var sites = _Dr.Read<List<Site>>(HttpMethod.Get, "site/getallsite", null, null).Result;
            return sites.Select(x => new Combo { Value = x.site, Text = x.site + " - " + x.name }).ToList();
        }

        /// <summary>
        /// Shifts 1 to 3 of a business day.
        /// </summary>
        public List<Combo> ShiftToCombo()
        {
            return Enumerable.Range(1, 3).Select(x => new Combo { Value = x.ToString(), Text = "Shift " + x }).ToList();
        }

        /// <summary>
        /// As ShiftToCombo, led by 0 for the whole business day.
        /// </summary>
        public List<Combo> ShiftToComboData()
        {
            return ShiftToCombo().Prepend(new Combo { Value = "0", Text = "Semua Shift" }).ToList();
        }

        /// <summary>
        /// The days of the week as the server numbers them.
        /// </summary>
        public async Task<List<Combo>> DayToCombo(string token)
        {
            var days = await _Dr.Read<List<CalenderDay>>(HttpMethod.Get, "shift/getday", null, token);
            return days.Select(x => new Combo { Value = x.daynumber.ToString(), Text = x.dayname }).ToList();
        }
    }
}

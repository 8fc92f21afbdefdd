/*
 * A named configuration value for a site, with its scheduled execution and status. The created
 * date is a DateTime while the changed date is a string. configdetail links a site and skid to
 * their notes and execution state.
 */
using System;

namespace BOSSDashboard.Models
{
    public class SiteConfigModelcs
    { 
        public int id { get; set; }
        public string paramname { get; set; }
        public string val { get; set; }
        public string notes { get; set; }
        public string site { get; set; }
        public string createdby { get; set; }
        public DateTime createddate { get; set; }
        public string changeby { get; set; }
        public string changedate { get; set; }
        public DateTime execution_schedule { get; set; }
        public string execution_time { get; set; }
        public int execution_status { get; set; }
    }

    public class configdetail
    {
        public int id { get; set; }
        public string site { get; set; }
        public string skid { get; set; }
        public string notes { get; set; }
        public string execution_time { get; set; }
        public int execution_status { get; set; }
    }
}

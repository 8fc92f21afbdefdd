using System;

namespace BOSSDashboard.Models
{
    /// <summary>
    /// A unit at a site with its product, price, serial number and status. ScheduleData describes a
    /// repeat: an interval count, its unit and a start time, all as plain values.
    /// </summary>
    public class SiteUnitModel
    {
        public int id { get; set; }
        public string site { get; set; }
        public string site_name { get; set; }
        public string product_code { get; set; }
        public string product_description { get; set; }
        public int unit_price { get; set; }
        public string serial_number { get; set; }
        public int unit_status { get; set; }
        public string createdby { get; set; }
        public DateTime? createdat { get; set; }
        public string updatedby { get; set; }
        /// <summary>
        /// The creation and update times are nullable, so a missing value binds as null.
        /// </summary>
        public DateTime? updatedat { get; set; }
    }

    public class ScheduleData
    {
        public int interval { get; set; }
        public string interval_unit { get; set; }
        public string start_time { get; set; }
    }
}

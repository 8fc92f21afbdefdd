/*
 * Plain data holder for one application record: integer id, five text fields, three DateTime
 * values, and a status that may be null.
 */
using System;

namespace BOSSDashboard.Models
{
    public partial class AppinfoModel
    {
        public int id { get; set; }
        public string app_name { get; set; }
        public string site { get; set; }
        public string version { get; set; }
        public DateTime post_time { get; set; }
        public DateTime start_app { get; set; }
        public DateTime stop_app { get; set; }
        public string? status_app { get; set; }
    }
}

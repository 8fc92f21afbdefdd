/*
 * A site's bill for a date range, with its payment method and merchant. The creation and update
 * times are nullable, so missing values bind as null.
 */
using System;

namespace BOSSDashboard.Models
{
    public class SiteBillModel
    {
        public int id { get; set; }
        /// <summary>
        /// The start and end dates are strings and are not parsed when they bind.
        /// </summary>
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string site { get; set; }
        public string sitename { get; set; }
        public int total_bill { get; set; }
        public string payment_method { get; set; }
        public string payment_merchant { get; set; }
        public string createdby { get; set; }
        public DateTime? createdat { get; set; }
        public string updatedby { get; set; }
        public DateTime? updatedat { get; set; }
    }
}

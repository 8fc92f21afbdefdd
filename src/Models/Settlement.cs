/*
 * Settlement totals for one site, business date and shift, split into cash, debit, credit and
 * prepaid, with audit fields for creation and update.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BOSSDashboard.Models
{
    public class Settlement
    {
        public long id { get; set; }
        public string site { get; set; }
        /// <summary>
        /// Rendered and edited as a date without a time.
        /// </summary>
        [DataType(DataType.Date)]
        public DateTime bizdate { get; set; }
        public int shiftworkday { get; set; }
        public decimal cash { get; set; }
        public decimal debit { get; set; }
        public decimal credit { get; set; }
        public decimal prepaid { get; set; }
        public string createdby { get; set; }
        public DateTime createddate { get; set; }
        public string updateby { get; set; }
        public DateTime updateddate { get; set; }
        /// <summary>
        /// Soft-delete flag: the row is marked, not removed.
        /// </summary>
        public bool isdelete { get; set; }
    }
}

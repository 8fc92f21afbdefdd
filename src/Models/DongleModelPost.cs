/*
 * Input shape for dongle data, without id or audit fields. Both dates render as yyyy-MM-dd, in
 * edit mode too, so their form fields show no time part.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BOSSDashboard.Models
{
    public partial class DongleModelPost
    {
        public string Site { get; set; }
        public string Skid { get; set; }
        public string DongleId { get; set; }

        [DisplayFormat(ApplyFormatInEditMode = true, DataFormatString = "{0:yyyy-MM-dd}")]
        public DateTime? StartDate { get; set; }
        [DisplayFormat(ApplyFormatInEditMode = true, DataFormatString = "{0:yyyy-MM-dd}")]
        public DateTime? EndDate { get; set; }
        public int? IsActive { get; set; }
    }
}

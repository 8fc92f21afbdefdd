/*
 * Data holder for one dongle record with audit fields. Every value-type property is nullable, so
 * an unset id, date or IsActive reads as null rather than zero or DateTime.MinValue.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BOSSDashboard.Models
{
    public partial class DongleModel
    {
        public int? Id { get; set; }
        public string Site { get; set; }
        public string Skid { get; set; }
        public string DongleId { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
        public int? IsActive { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }

        public string UpdatedBy { get; set; }
        public DateTime? UpdatedDate { get; set; }
    }
}

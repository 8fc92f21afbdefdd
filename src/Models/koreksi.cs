/*
 * Plain data holder for one koreksi record. The tanggal and createddate dates are strings, not
 * DateTime, so they keep whatever format the source sends. paymentid is long, while id and amount
 * are int.
 */
namespace BOSSDashboard.Models
{
    public partial class koreksi
    {
        public int id { get; set; }
        public string notransactions { get; set; }
        public long paymentid { get; set; }
        public string tanggal { get; set; }

        public string? operatornumber { get; set; }
        public int amount { get; set; }
        public string? paymenttype { get; set; }
        public string? sourcepayment { get; set; }
        public string? targetpayment { get; set; }
        public string? approvalcode { get; set; }
        public string? targetmerchant { get; set; }
        public string? site { get; set; }

        public int shiftworkday { get; set; }
        public string createddate { get; set; }
        public string createdby { get; set; }

    }
}

/*
 * Data shapes for deposit records: a header type, a detail type linked to it by
 * transactiondepositid, a flat list type that carries fields of both in one row, and a wrapper
 * that holds one header with one detail. None of them has logic. Fields such as deleted, enabled
 * and islastdeposit are ints, not bools.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BOSSDashboard.Models
{
    /// <summary>
    /// Holds a single detail, not a list of them. Neither property is initialized, so both stay
    /// null until they are set.
    /// </summary>
    public class Deposit
    {
        public transactiondeposit _transactiondeposit { get; set; }
        public transactiondepositdetail _transactiondepositdetail { get; set; }
    }

    public partial class depositlist
    {

        public long id { get; set; }
        public DateTime date { get; set; }
        public string cashiernumber { get; set; }
        public string cashiername { get; set; }
        public string operatornumber { get; set; }
        public int islastdeposit { get; set; }
        public int deleted { get; set; }
        public int enabled { get; set; }
        /// <summary>
        /// Tags bizdate as a date-only value for MVC display and editor templates. The stored
        /// DateTime can still carry a time part.
        /// </summary>
        [DataType(DataType.Date)]
        public DateTime bizdate { get; set; }
        public int shiftworkday { get; set; }

        public string? site { get; set; }
        public string barcode { get; set; }

        /// <summary>
        /// From here the fields mirror transactiondepositdetail, so one row joins a header with one
        /// of its details. Only the header's id, deleted, enabled and site are kept, not the
        /// detail's own copies.
        /// </summary>
        public long transactiondepositid { get; set; }
        public string type { get; set; }
        public string transactionnumber { get; set; }
        public int amount { get; set; }
        public int ispresetamount { get; set; }
        public string? created { get; set; }
    }

    public partial class transactiondeposit
    {
        public long id { get; set; }
        public DateTime date { get; set; }
        public string cashiernumber { get; set; }
        public string cashiername { get; set; }
        public string operatornumber { get; set; }
        public int islastdeposit { get; set; }
        public int deleted { get; set; }
        public int enabled { get; set; }
        [DataType(DataType.Date)]
        public DateTime bizdate { get; set; }
        public int shiftworkday { get; set; }
        
        public string? site { get; set; }
        public string barcode { get; set; }
    }

    public partial class transactiondepositdetail
    {
        public int id { get; set; }
        /// <summary>
        /// Matches transactiondeposit.id, which is also long, while this type's own id is an int.
        /// </summary>
        public long transactiondepositid { get; set; }
        public string type { get; set; }
        public string transactionnumber { get; set; }
        public string? created { get; set; }
        public int amount { get; set; }
        public int ispresetamount { get; set; }
        public int deleted { get; set; }
        public int enabled { get; set; }
        public string? site { get; set; }
    }   
}

/*
 * Sales-order rows and their filter. SOModelData pairs a count with a list of rows.
 */
using System.Collections.Generic;

namespace BOSSDashboard.Models
{
    public class SOModelData
    {
        public int count { get; set; }
        public List<SOModel> rows { get; set; }
    }
    public class SOModel
    {
        public int id { get; set; }
        public string company_code { get; set; }
        public string warehouse_code { get; set; }
        public string vendor_so { get; set; }
        public string date_order { get; set; }
        public string product { get; set; }
        public string product_barcode { get; set; }
        /// <summary>
        /// Ordered and received quantities are doubles, so fractional units are allowed.
        /// </summary>
        public double qty { get; set; }
        public string uom { get; set; }
        public double qty_received { get; set; }
        public double subtotal { get; set; }

    }
    /// <summary>
    /// Filters by product, company and warehouse, each as a plain string.
    /// </summary>
    public class SOFilter
    { 
        public string product { get; set; }
        public string company_code { get; set; }
        public string warehouse_code { get; set; }
    }
}

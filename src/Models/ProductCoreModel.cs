/*
 * Describes a product and its price for a site, together with a scheduled execution. The two
 * classes have the same fields except execution_time, which is a string in Product and a DateTime
 * in ProductResult.
 */
using System;

namespace BOSSDashboard.Models
{
    public class Product { 

        public int id { get; set; }
        public int productnumber { get; set; }
        public string productname { get; set; }
        public int price { get; set; }
        public string site { get; set; }
        public int pricefactor { get; set; }
        public string color { get; set; }
        /// <summary>
        /// Deletion flag stored as an int, not a bool.
        /// </summary>
        public int deleted { get; set; }

        public DateTime execution_schedule { get; set; }
        /// <summary>
        /// A string here, so any time text binds without parsing.
        /// </summary>
        public string execution_time { get; set; }
        public int execution_status { get; set; }

    }

    public class ProductResult
    {

        public int id { get; set; }
        public int productnumber { get; set; }
        public string productname { get; set; }
        public int price { get; set; }
        public string site { get; set; }
        public int pricefactor { get; set; }
        public string color { get; set; }
        public int deleted { get; set; }

        public DateTime execution_schedule { get; set; }
        /// <summary>
        /// A DateTime here, so the value must parse as a date and time when it binds.
        /// </summary>
        public DateTime execution_time { get; set; }
        public int execution_status { get; set; }

    }
}

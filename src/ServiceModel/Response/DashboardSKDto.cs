namespace BOSSDashboard.ServiceModel.Response
{
    public class DashboardSKDto
    {
        /// <summary>
        /// One sale of a shift as the dashboard charts it: jam is the hour of delivery, skid the
        /// dispenser unit, color and paymentcolor the chart colours of the product and payment type.
        /// </summary>
        public class TransactionsSK
        {
            public string transactionnumber { get; set; }
            public int jam { get; set; }
            public int amount { get; set; }
            public double quantity { get; set; }
            public string productname { get; set; }
            public string color { get; set; }
            public string paymenttype { get; set; }
            public string paymentcolor { get; set; }
            public string transactiontype { get; set; }
            public string operatorname { get; set; }
            public string skid { get; set; }
        }
    }
}

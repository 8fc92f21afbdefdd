/*
 * Holds one sale with typed fields. Date is a DateTime rather than text, Amount is an int and
 * Quantity is a double.
 */
using System;

namespace BOSSDashboard.ServiceModel.Response
{
    /// <summary>
    /// A sales transaction as Report/RepPenjualan lists it.
    /// </summary>
    public class TransactionDto
    {
        public long Id { get; set; }
        public string Number { get; set; }
        public int ShiftId { get; set; }
        public DateTime Date { get; set; }
        public string ProductName { get; set; }
        public double Quantity { get; set; }
        public int Amount { get; set; }
        public string PaymentType { get; set; }
        public string OperatorName { get; set; }
    }
}

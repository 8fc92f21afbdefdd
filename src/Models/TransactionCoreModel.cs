/*
 * Transaction models for fuel sales and for PPOB payments. TransactionReq is the query by id,
 * shift, number and date. Transactions is a full fuel-sale record. Transactionsppob,
 * correctionhistoryppob and TransactionsReceiptPPOB cover PPOB sales, their payment corrections
 * and their receipts. TerraInput carries calibration edits for one transaction.
 * TransactionsOperator and TransactionsBySK hold amount and volume totals per operator name and
 * per skid.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BOSSDashboard.Models
{
    public class TransactionReq
    {
        public int Id { get; set; }
        public int ShiftId { get; set; }
        public string Number { get; set; }
        /// <summary>
        /// DisplayFormat shows the date as a two-digit day, an abbreviated month name and a
        /// four-digit year.
        /// </summary>
        [DataType(DataType.Date), Display(Name = "Tanggal")]
        [DisplayFormat(DataFormatString = "{0:dd MMM yyyy}")]
        public DateTime Date { get; set; }
    }
    /// <summary>
    /// Money and counter fields here are int, which caps them at 2,147,483,647. Quantity is a
    /// double, so fractional volumes keep their decimals.
    /// </summary>
    public class Transactions
    {
        public string transactionnumber { get; set; }
        public string created { get; set; }
        public int presetamount { get; set; }
        public int price { get; set; }
        public string transactiontype { get; set; }
        public string paymenttype { get; set; }
        public int productnumber { get; set; }
        public string productname { get; set; }
        public int scheduleid { get; set; }
        public string operatornumber { get; set; }
        public string operatorname { get; set; }
        public string merchant { get; set; }
        public int refund { get; set; }
        public string accountname { get; set; }
        public string accountnumber { get; set; }
        public string approvalcode { get; set; }
        public int amount { get; set; }
        public int pumpnumber { get; set; }
        public double quantity { get; set; }
        public int nozzlenumber { get; set; }
        public int totalizerstart { get; set; }
        public int totalizerstop { get; set; }
        public DateTime deliverystart { get; set; }
        public int island { get; set; }
        public string platnumber { get; set; }
        /// <summary>
        /// Calibration values are float here but double in TerraInput. Copying from TerraInput
        /// needs an explicit cast, which can lose precision.
        /// </summary>
        public float calibrationvalue { get; set; }
        public float calibrationtemperature { get; set; }
        public string calibrationremark { get; set; }
        public string site { get; set; }
        public long id { get; set; }
        public int shiftworkday { get; set; }
    }
    /// <summary>
    /// Several fields that look boolean or date-like, such as is_success, deleted, date and
    /// syncdate, are strings and are stored unparsed.
    /// </summary>
    public class Transactionsppob
    {

        public int id { get; set; }
        public string date { get; set; }
        public int shift_id { get; set; }
        public string number { get; set; }
        public string payment_code { get; set; }
        public string payment_type { get; set; }
        public string product_source { get; set; }
        public string order_id { get; set; }
        public string customer_id { get; set; }
        public string operator_number { get; set; }
        public string product_sku { get; set; }
        /// <summary>
        /// Base and sale prices are doubles while payment_amount is an int, so assigning a price to
        /// the amount needs an explicit conversion.
        /// </summary>
        public double product_base_price { get; set; }
        public double product_sale_price { get; set; }
        public int payment_amount { get; set; }
        public double quantity { get; set; }
        public string status { get; set; }
        public string is_success { get; set; }
        public string deleted { get; set; }
        public string payment_merchant { get; set; }
        public string operator_name { get; set; }
        public int product_number { get; set; }
        public string product_category { get; set; }
        public int shift_workday { get; set; }
        public string site { get; set; }
        public string syncdate { get; set; }
        public string skid { get; set; }
        public string order_token { get; set; }
        public string payment_app_code { get; set; }
        /// <summary>
        /// The balances before and after the payment, as ints.
        /// </summary>
        public int start_balance { get; set; }
        public int end_balance { get; set; }



    }

    /// <summary>
    /// One payment correction: the source and target payment types, the target merchant and the
    /// status.
    /// </summary>
    public class correctionhistoryppob
    {

        public int id { get; set; }
        public string number { get; set; }
        public string tanggal { get; set; }
        public string operator_number { get; set; }
        public string payment_code { get; set; }
        public string payment_type { get; set; }
        public int payment_amount { get; set; }
        /// <summary>
        /// The source and target fields record the payment before and after the correction.
        /// </summary>
        public string sourcepayment { get; set; }
        public string targetpayment { get; set; }
        public string targetmerchant { get; set; }
        public string site { get; set; }
        public string createdby { get; set; }
        public string createddate { get; set; }
        public string status { get; set; }
        public int shiftworkday { get; set; }
    }
    /// <summary>
    /// Receipt fields for display; tanggal is a DateTime while the other records keep dates as
    /// strings.
    /// </summary>
    public class TransactionsReceiptPPOB
    {
        public string nomor { get; set; }
        public DateTime tanggal { get; set; }
        public string produk { get; set; }
        public string penyedia { get; set; }
        public int hargajual { get; set; }
        public string petugas { get; set; }
        public string pelanggan { get; set; }
        
    }

    /// <summary>
    /// Calibration update keyed by site, shift workday, transaction number and id.
    /// </summary>
    public class TerraInput
    {
        public string site { get; set; }
        public int shiftworkday { get; set; }
        public string transactionnumber { get; set; }
        public double calibrationvalue { get; set; }
        public double calibrationtemperature { get; set; }
        public string calibrationremark { get; set; }
        public int id { get; set; }

    }

    /// <summary>
    /// Amount and volume totals for one operator name.
    /// </summary>
    public class TransactionsOperator
    {
        public string operatorname { get; set; }
        public double amount { get; set; }
        public double volume { get; set; }
    }
    /// <summary>
    /// Amount and volume totals for one skid.
    /// </summary>
    public class TransactionsBySK
    {
        public string skid { get; set; }
        public double amount { get; set; }
        public double volume { get; set; }
    }
}

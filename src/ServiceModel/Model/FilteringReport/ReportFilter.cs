/*
 * Filter objects for report requests, each naming a site with dates held as text. ReportFilter and
 * FilterDeposit go out as JSON bodies through DataRequest. The DataType and Display attributes
 * only shape how MVC forms render and label the fields.
 */
using System.ComponentModel.DataAnnotations;

namespace BOSSDashboard.ServiceModel.Model.FilteringReport
{
    /// <summary>
    /// Site, business date (yyyy-MM-dd) and shift; Shift 0 with endofday asks for the whole day.
    /// </summary>
    public class ReportFilter
    {
        public string Site { get; set; }
        /// <summary>
        /// DataType.Date is only a hint for the editor and display format. The value stays a
        /// string, and nothing here checks that it is a date.
        /// </summary>
        [DataType(DataType.Date), Display(Name = "Tanggal")]
        public string BizDate { get; set; }
        public int Shift { get; set; }
        public bool endofday { get; set; }
    }

    /// <summary>
    /// This class has no attributes, so a form shows BizDate as plain text; FilterDeposit below has
    /// the same three fields.
    /// </summary>
    public class FilterLimitasi
    {
        public string Site { get; set; }
        public string BizDate { get; set; }
        public int Shift { get; set; }
    }

    public class FilterDeposit
    {
        public string Site { get; set; }
        public string BizDate { get; set; }
        public int Shift { get; set; }
    }

    /// <summary>
    /// A period from StartDate to EndDate (yyyy-MM-dd), both days included; Shift 0 for whole days.
    /// </summary>
    public class FilterReportPeriode
    {
        public string Site { get; set; }
        [DataType(DataType.Date), Display(Name = "Tanggal Awal")]
        public string StartDate { get; set; }
        [DataType(DataType.Date), Display(Name = "Tanggal Akhir")]
        public string EndDate { get; set; }
        public int Shift { get; set; }
    }

    /// <summary>
    /// Adds no members, so an instance holds just the period fields of its base.
    /// </summary>
    public class ReportTotalizatorPeriod : FilterReportPeriode
    {
    }

    public class ReportTotalizatorTime : FilterReportPeriode
    {
    }

    public class Reportproductivity : FilterReportPeriode
    {
    }

    public class ReportTotalizatorEndOfDay
    {
        public string Site { get; set; }
        [DataType(DataType.Date), Display(Name = "Tanggal")]
        public string BizDate { get; set; }
    }

    /// <summary>
    /// A month of a site; Periode is "yyyy-MM".
    /// </summary>
    public class ReportSales
    {
        public string Site { get; set; }
        [Display(Name = "Periode")]
        public string Periode { get; set; }
    }

    public class FilterPeriod
    {
        public string Site { get; set; }
    }

    public class FilterDetectedCar
    {
        /// <summary>
        /// These names are lower-case, so with Newtonsoft's default naming the JSON keys differ in
        /// case from the other filters.
        /// </summary>
        public string site { get; set; }
        [DataType(DataType.Date), Display(Name = "Tanggal Awal")]
        public string startDate { get; set; }
        [DataType(DataType.Date), Display(Name = "Tanggal Akhir")]
        public string endDate { get; set; }
    }
}

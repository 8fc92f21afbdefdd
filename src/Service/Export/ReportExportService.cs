/*
 * Produces NPOI workbooks of the short-or-over deposit rows, for one business date or for a date
 * range. Both public methods fetch rows through a new ReportService built from the stored
 * configuration. Workbook then makes a DataTable named KurangLebihSetor from them, which the
 * injected export utility converts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BOSSDashboard.Builder;
using BOSSDashboard.Service.Export.Interface;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using BOSSDashboard.Utility.Export.Interface;
using Microsoft.Extensions.Configuration;
using NPOI.SS.UserModel;
using static BOSSDashboard.ServiceModel.Response.DepositDto;

namespace BOSSDashboard.Service.Export
{
    /// <summary>
    /// The short-or-over deposit report of a shift or a period as a workbook.
    /// </summary>
    public class ReportExportService : IReportExportService
    {
        private readonly IConfiguration _config;
        private readonly IExportUtility _exportUtility;

        public ReportExportService(IConfiguration config, IExportUtility exportUtility)
        {
            _config = config;
            _exportUtility = exportUtility;
        }

        public async Task<IWorkbook> ExportKursetToExcel(ReportFilter filter)
        {
            // BizDate is passed as both start and end, so exactly one business day is fetched.
            return Workbook(await new ReportService(_config).GetKurangSetor(filter.Site, filter.BizDate, filter.BizDate, filter.Shift));
        }

        public async Task<IWorkbook> ExportKursetToExcelByPeriode(FilterReportPeriode filter)
        {
            // Each day from StartDate to EndDate is fetched in turn, and the rows are joined in
            // day order.
            return Workbook(await new ReportService(_config).GetKurangSetor(filter.Site, filter.StartDate, filter.EndDate, filter.Shift));
        }

        private IWorkbook Workbook(List<lessdepositdebt> rows)
        {
            return _exportUtility.ToWorkbook(new DatatableBuilder().Build(rows, "KurangLebihSetor"));
        }
    }
}

using System;
using System.Threading.Tasks;
using BOSSDashboard.Service.Export.Interface;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using BOSSDashboard.Utility.Export.Interface;
using Microsoft.Extensions.Configuration;
using NPOI.SS.UserModel;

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

        public Task<IWorkbook> ExportKursetToExcel(ReportFilter filter)
        {
            throw new NotImplementedException();
        }

        public Task<IWorkbook> ExportKursetToExcelByPeriode(FilterReportPeriode filter)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Declares three interfaces. ITransactionExportService and IReportExportService return NPOI
 * workbooks asynchronously for a report filter or a period filter, and IUserService declares no
 * members.
 */
using System.Threading.Tasks;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using NPOI.SS.UserModel;

namespace BOSSDashboard.Service.Export.Interface
{
    public interface IUserService
    {
    }

    public interface ITransactionExportService
    {
        Task<IWorkbook> ExportTransactionToExcel(ReportFilter rep);
    }

    public interface IReportExportService
    {
        Task<IWorkbook> ExportKursetToExcel(ReportFilter filter);
        Task<IWorkbook> ExportKursetToExcelByPeriode(FilterReportPeriode filter);
    }
}

/*
 * Exports the transactions matching a report filter as an NPOI workbook. A TransactionService
 * created in the constructor supplies the rows, DatatableBuilder turns them into a DataTable named
 * Transaksi, and the injected export utility converts that table.
 */
using System.Threading.Tasks;
using BOSSDashboard.Builder;
using BOSSDashboard.Service.Export.Interface;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using BOSSDashboard.Utility.Export.Interface;
using Microsoft.Extensions.Configuration;
using NPOI.SS.UserModel;

namespace BOSSDashboard.Service.Export
{
    /// <summary>
    /// The transactions of a filter as a workbook, one row per transaction.
    /// </summary>
    public class TransactionExportService : ITransactionExportService
    {
        private readonly TransactionService Trans;
        private readonly IExportUtility _exportUtility;

        public TransactionExportService(IConfiguration config, IExportUtility exportUtility)
        {
            Trans = new TransactionService(config);
            _exportUtility = exportUtility;
        }

        public async Task<IWorkbook> ExportTransactionToExcel(ReportFilter rep)
        {
            var rows = await Trans.GetTransaksi(rep);
            // The columns follow the public properties of the row type GetTransaksi returns, so a
            // property added to that model becomes a new column.
            return _exportUtility.ToWorkbook(new DatatableBuilder().Build(rows, "Transaksi"));
        }
    }
}

/*
 * Contract for turning a DataTable into an NPOI workbook.
 */
using System.Data;
using NPOI.SS.UserModel;

namespace BOSSDashboard.Utility.Export.Interface
{
    public interface IExportUtility
    {
        IWorkbook ToWorkbook(DataTable table);
    }
}

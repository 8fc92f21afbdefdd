using System;
using System.Data;
using BOSSDashboard.Utility.Export.Interface;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace BOSSDashboard.Utility.Export
{
    /// <summary>
    /// Writes a DataTable to an xlsx workbook: one sheet named after the table, a header row of
    /// the column names, then a row per data row, numbers as numeric cells.
    /// </summary>
    public class ExportUtility : IExportUtility
    {
        public IWorkbook ToWorkbook(DataTable table)
        {
            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(table.TableName);
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < table.Columns.Count; c++)
            {
                header.CreateCell(c).SetCellValue(table.Columns[c].ColumnName);
            }
            for (int r = 0; r < table.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    object value = table.Rows[r][c];
                    ICell cell = row.CreateCell(c);
                    if (value is int || value is long || value is double || value is float || value is decimal)
                    {
                        cell.SetCellValue(Convert.ToDouble(value));
                    }
                    else if (value is DateTime date)
                    {
                        cell.SetCellValue(date.ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                    else
                    {
                        cell.SetCellValue(value == DBNull.Value ? "" : value.ToString());
                    }
                }
            }
            return workbook;
        }
    }
}

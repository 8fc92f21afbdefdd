/*
 * Flattens any sequence of objects into a DataTable named by the caller. The public properties of
 * T, read by reflection, fix the columns once. Each object becomes one row, with its values in
 * that column order and null stored as DBNull.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace BOSSDashboard.Builder
{
    /// <summary>
    /// Turns a list of rows into a DataTable with a column per public property.
    /// </summary>
    public class DatatableBuilder
    {
        public DataTable Build<T>(IEnumerable<T> rows, string name)
        {
            var table = new DataTable(name);
            var properties = typeof(T).GetProperties();
            foreach (var property in properties)
            {
                // DataTable columns can't be Nullable<T>, so an int? property becomes an int
                // column.
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            }
            foreach (var row in rows)
            {
                var values = new object[properties.Length];
                for (int i = 0; i < properties.Length; i++)
                {
                    values[i] = properties[i].GetValue(row) ?? DBNull.Value;
                }
                table.Rows.Add(values);
            }
            return table;
        }
    }
}

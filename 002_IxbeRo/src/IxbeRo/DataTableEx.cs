using System.Data;
using System.Linq;

namespace IxbeRo
{
    public static class DataTableEx
    {
        /// <summary>
        /// Sets the same value in one column of every row. The rows are copied into a list first,
        /// and then each is assigned. It throws if the column is not in the table. An empty table
        /// is left unchanged.
        /// </summary>
        public static void UpdateAll(this DataTable dt, string column, object value)
        {
            dt.Rows.Cast<DataRow>().ToList().ForEach(dr => dr[column] = value);
        }

    }
}

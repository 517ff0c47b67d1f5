using System.Collections.Generic;
using System.Data;
using IxbeRo.Database;

namespace IxbeRo.Mappers
{
    /// <summary>
    /// Maps a DataTable into a list of DataRows. This is a 1 to 1. There is no manipulation of the DataRows
    /// </summary>
    public class DataTableToListOfDataRowsMapper : IMapper<DataTable, List<DataRow>>
    {
        private Connection _connection;
        public override Connection Connection
        {
            get { return _connection; }
        }

        public DataTableToListOfDataRowsMapper(Connection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// A null table returns null, not an empty list; the rows themselves are shared with the
        /// table, not copied.
        /// </summary>
        public override List<DataRow> MapFrom(DataTable item)
        {
            // Create the object
            var newList = default(List<DataRow>);

            // Were we supplied the data
            if (item == null)
            {
                return newList;
            }

            // New capacity
            newList = new List<DataRow>(item.Rows.Count);

            // Populate the list
            foreach (DataRow dataRow in item.Rows)
            {
                newList.Add(dataRow);
            }

            return newList;
        }
    }
}

using System;

namespace IxbeRo
{
    /// <summary>
    /// Generic table description whose name, columns and key are supplied at construction, for
    /// tables with no dedicated class.
    /// </summary>
    public class DbTable : IDbTable
    {
        #region Constructors


        public DbTable(string name, string[] columns, string pk)
        {
            Name = name;
            ColumnList = columns;
            PrimaryKeycolumnName = pk;
            // Tables built this way are marked as free of foreign keys, so they count as safe to
            // empty; set the property to false after construction when that does not hold.
            CanBeTruncated_NoFK = true;

        }
        #endregion

        #region Properties

        public bool CanBeTruncated_NoFK { get; set; }
        public string Name { get; set; }
        public string[] ColumnList { get; set; }
        public string PrimaryKeycolumnName { get; set; }

        public virtual string SelectAllColoumns {
            get { return "select * from " + Name; }
        }

        public virtual string SelectAllColumns_PopulateSentToMain
        {
            get
            {
                return this.SelectAllColoumns;
            }
        }
        #endregion

        /// <summary>
        /// There is no per-district filter here: an empty string means the caller reads every row.
        /// </summary>
        public virtual string GetDistrictwherecondition(string districtBelogingTo)
        {
            return String.Empty;
        }
    }
}

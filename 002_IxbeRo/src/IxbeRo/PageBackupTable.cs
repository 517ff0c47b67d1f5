namespace IxbeRo
{
    /// <summary>
    /// Same columns, key and district filter as Page, stored under a different table name. It works
    /// only because Name is virtual in PageTable and SelectAllColoumns reads Name.
    /// </summary>
    public class PageBackupTable : PageTable
    {
        /// <summary>
        /// The "new" keyword hides the base constant and static property; it does not override
        /// them. Code that calls PageTable.TableName still gets "Page", so go through the instance
        /// Name to reach the backup table.
        /// </summary>
        new private const string _name = "PageBackup";
        new public static string TableName
        {
            get
            {
                return _name;
            }
        }

        public override string Name
        {
            get { return PageBackupTable.TableName; }
        }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace IxbeRo.Sync
{
    /// <summary>
    /// Fixed set of tables the device pushes. Each instance adds itself to _all in its constructor.
    /// </summary>
    public class PushedTable
    {
        public const string PDAID_COL = "PDAID";

 
        public const string IsProcessed_COL = "IsProcessed";
        public const string PDA_PUSHED_TABLE_NAME_SUFFIX = "_PDA_PUSHED";
        public const string AgentNumber_COL = "AgentNumber";
        public readonly string TableName;
        public readonly string PK; // column that guarantees uniqueness within the PDA

        public static IEnumerable<PushedTable> All
        {
            // Returns a copy so callers cannot change the registry.
            get { return _all.ToArray(); }
        }

        public string PdaPushedTable {
            get { return TableName + PDA_PUSHED_TABLE_NAME_SUFFIX; }
        }

        public bool HasUploadDate
        {
            // Reference comparison: only Audit and Policy lack an upload date.
            get { return this != PushedTable.Audit && this!= PushedTable.Policy; }
        }

        private PushedTable( string tableName, string pk)
        {
            TableName = tableName;
            PK = pk;
            _all.Add(this);
        }
        /// <summary>
        /// Must stay above the instances below, since static fields initialize in textual order and
        /// the constructor adds to this list.
        /// </summary>
        private static readonly List<PushedTable> _all = new List<PushedTable>();
        public static readonly PushedTable Transactions = new PushedTable("Transactions", "TransactionID");
        public static readonly PushedTable OtherBusiness = new PushedTable("OtherBusiness", "OtherBusinessID");
        
        public static readonly PushedTable Audit = new PushedTable("Audit", "AuditID");
        
        public static readonly PushedTable Policy = new PushedTable("Policy", "PolicyID");
    }
}

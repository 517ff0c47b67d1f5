/*
 * Writes one audit row to SQLite through the shared Connection. The INSERT text is built by hand:
 * the date, description and agent number are bound as parameters, while the type code, a fresh
 * GUID and the next id go straight into the SQL.
 */
using Mono.Data.Sqlite;
using IxbeRo.Database;
using System;
using System.Text;

namespace IxbeRo.Repositories
{
    public class AuditRepository
    {
        public Connection Connection { get; private set; }

        public AuditRepository(Connection conn)
        {
            Connection = conn;
        }

        public bool MakeAudit(string agentNumber, string description, AuditRecord.AuditTypes type, DateTime creationDateTime)
        {
            var queryText = new StringBuilder();
            queryText.Append("INSERT INTO ");
            queryText.Append(AuditTable.TableName);
            queryText.Append(" ( ");
            queryText.Append(AuditTable.Columns.AuditID.Name + ", ");
            queryText.Append(AuditTable.Columns.CreationDate.Name + ", ");
            queryText.Append(AuditTable.Columns.Description.Name + ", ");
            queryText.Append(AuditTable.Columns.Type.Name + ", ");
            queryText.Append("PDAID, ");
            queryText.Append(AuditTable.Columns.AgentNumber.Name + ") ");
            queryText.Append(" VALUES (");
            // The next id is one above the current maximum, or 1 when the table is empty; a
            // maximum of 41 gives 42.
            queryText.AppendFormat("(SELECT coalesce(MAX({0}) + 1, 1) from {1}),", AuditTable.Columns.AuditID.Name, AuditTable.TableName);
            queryText.Append("@CreationDate, @Description");
            // A description over 140 characters keeps only its first 139, so a 200-character text
            // is stored as 139 characters.
            var auditDescription = description.Length > 140 ? description.Substring(0, 139) : description;
            queryText.Append(", " + (int)type + ", ");
            queryText.AppendFormat(" '{0}',", Guid.NewGuid());
            queryText.Append("@AgentNumber)");

            // The date is bound in the sortable "s" pattern, and a null agent number binds as an
            // empty string.
            var x = Connection.ExecuteNonQuery(queryText.ToString(),
                                               new SqliteParameter("@CreationDate", creationDateTime.ToString("s")),
                                               new SqliteParameter("@Description", auditDescription),
                                               new SqliteParameter("@AgentNumber", agentNumber ?? string.Empty));

            return x;
        }

    }
}

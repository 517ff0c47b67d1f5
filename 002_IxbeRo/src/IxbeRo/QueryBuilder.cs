/*
 * Builds SQL text for SELECT, INSERT and UPDATE statements from pieces that callers add to the
 * instance beforehand. Select items, WHERE and HAVING fragments, grouping, ordering and named
 * parameters accumulate in fields. BuildQuery or a BuildSelect overload then joins them, and
 * SelectOptions appends the trailing clauses. INSERT and UPDATE emit one "?" placeholder per
 * parameter key in the order the keys enumerate, so values must be bound in that order. State
 * persists between builds until Reset or ClearParameters empties it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace IxbeRo
{
    public class QueryBuilder
    {
        /// <summary>
        /// WHERE fragments, normally joined with AND by WHERE(). A fragment whose text ends in "OR"
        /// is joined to the next fragment by that OR instead.
        /// </summary>
        private List<string> _where;
        /// <summary>
        /// HAVING fragments, joined with AND by HAVING().
        /// </summary>
        private List<string> _having;
        /// <summary>
        /// Bare column names without the table prefix, recorded by each select method.
        /// </summary>
        private List<string> _selectedItems;
        /// <summary>
        /// Maps column name to value. Only the keys are read here, to produce the column lists of
        /// INSERT and UPDATE.
        /// </summary>
        private Dictionary<string, object> _parameters;
        /// <summary>
        /// Select, order and group lists each grow as "item, " entries; the trailing ", " is
        /// trimmed when the query is built.
        /// </summary>
        private string _orderBy;
        private string _groupBy;
        private string _select;
        /// <summary>
        /// mBraketStart is set by BraketStart. mBraketOn records that " ( " has already been
        /// written, so only the first condition after BraketStart gets it; BraketEnd clears both
        /// flags.
        /// </summary>
        private bool mBraketStart;
        private bool mBraketOn;

        /// <summary>
        /// Concatenates the string form of each object, e.g. BuildString("a", 1, 'b') gives "a1b".
        /// </summary>
        public static string BuildString(params object[] objs)
        {
            var sb = new StringBuilder();
            BuildStringWithBuilder(sb, objs);
            return sb.ToString();
        }

        public static void BuildStringWithBuilder(StringBuilder sb, params object[] objs)
        {
            foreach (var obj in objs)
            {
                sb.Append(obj);
            }
        }

        /// <summary>
        /// With greaterThanZero true it gives " length(RTrim(col)) &gt; 0 ". With false it gives "
        /// length(RTrim(col)) = 0".
        /// </summary>
        public static string AddLengthFunction(string colName, bool greaterThanZero)
        {
            string lastPart = greaterThanZero ? ")) > 0 " : ")) = 0";
            return " length(RTrim(" + colName + lastPart;
        }

        public enum QueryType
        {
            Select, Insert, Delete, Update
        }

        public QueryBuilder()
        {
            _where = new List<string>();
            _having = new List<string>();
            _parameters = new Dictionary<string, object>();
            _selectedItems = new List<string>();
            _select = _orderBy = _groupBy = string.Empty;
        }

        /// <summary>
        /// Insert uses only the table name. Delete yields the empty string from BuildDelete, and a
        /// value outside the four cases returns null.
        /// </summary>
        public string BuildQuery(QueryType type, IDbTable table)
        {
            string query = null;

            switch (type)
            {
                case QueryType.Select:
                    query = BuildSelect(table);
                    break;

                case QueryType.Insert:
                    query = BuildInsert(table.Name);
                    break;

                case QueryType.Delete:
                    query = BuildDelete(table);
                    break;

                case QueryType.Update:
                    query = BuildUpdate(table);
                    break;
            }

            return query;
        }

        private string BuildUpdate(IDbTable table)
        {
            var sb = new StringBuilder("UPDATE ");
            sb.Append(table.Name);
            sb.Append(" SET ");

            // With keys Name and Age on table T with key Id this yields "UPDATE T SET Name = ?,Age
            // = ? WHERE Id = ?", so the key value is bound after all column values.
            var columnList = _parameters.Keys;

            foreach (var column in columnList)
            {
                sb.Append(column);
                sb.Append(" = ?,");
            }

            // Only the single trailing comma left by the last "= ?," is removed.
            sb = new StringBuilder(sb.ToString().TrimEnd(new char[] { ',' }));
            sb.Append(" WHERE ");
            sb.Append(table.PrimaryKeycolumnName);
            sb.Append(" = ?");

            return sb.ToString();
        }

        private string BuildInsert(string tableName)
        {
            var sbI = new StringBuilder("INSERT INTO ");
            var sbV = new StringBuilder(" Values ( ");

            sbI.Append(tableName);
            sbI.Append(" ( ");

            // With keys A and B on table T the result is "INSERT INTO T ( A,B )  Values ( ?, ? )
            // ".
            foreach (var item in _parameters.Keys)
            {
                sbI.Append(item + ",");
                sbV.Append("?, ");
            }

            string ser1 = sbI.ToString().TrimEnd(new char[] { ',' });
            // Both comma and space are trimmed because each placeholder is followed by ", ".
            string ser2 = sbV.ToString().TrimEnd(new char[] { ',', ' ' });
            string query = ser1 + " ) " + ser2 + " ) ";
            return query;
        }

		public string BuildSelect(IDbTable table)
		{
			return BuildSelect(table, null);
		}

		public string BuildSelect(Join joinOpt)
		{
			return BuildSelect(null, joinOpt);
		}

        /// <summary>
        /// A non-null table takes precedence over the join. With both null, nothing follows FROM.
        /// </summary>
        public string BuildSelect(IDbTable table, Join joinOpt)
        {
            StringBuilder sb = new StringBuilder("SELECT ");
            // The trimmed text is stored back into _select, not only used for this query.
            _select = _select.TrimEnd(new char[] { ' ', ',' });
            sb.Append(_select);
            sb.Append(" FROM ");

			if (table != null)
			{
				sb.Append(table.Name);
			}
			else if (joinOpt != null)
			{
				sb.Append(joinOpt.JoinStatement);
			}
			            
			return SelectOptions(sb.ToString());
        }

        public void ClearParameters()
        {
            _parameters.Clear();
        }

        public void BraketStart()
        {
            mBraketStart = true;
        }

        /// <summary>
        /// Appends " ) " to the last WHERE fragment, or to the last HAVING fragment when isWhere is
        /// false or there are no WHERE fragments. Example: BraketStart, AddCondition("a = 1 OR"),
        /// AddCondition("b = 2"), BraketEnd builds "WHERE  ( a = 1 OR b = 2 )  ".
        /// </summary>
        public void BraketEnd(bool isWhere = true)
        {
            mBraketStart = false;
            mBraketOn = false;
            string cond;

            if (isWhere && _where.Count > 0)
            {
                cond = _where[_where.Count - 1].ToString();
                cond += " ) ";
                _where.RemoveAt(_where.Count - 1);
                _where.Add(cond);
            }
            else if (_having.Count > 0)
            {
                cond = _having[_having.Count - 1].ToString();
                cond += " ) ";
                _having.RemoveAt(_having.Count - 1);
                _having.Add(cond);
            }
        }

        /// <summary>
        /// The condition text follows "Table.column " unchanged, e.g. (T, "Age", "&gt; 18") adds
        /// "T.Age &gt; 18". End it with "OR" to join it to the next condition with OR.
        /// </summary>
        public void AddCondition(IDbTable table, string columnName, string condition)
        {
            string condStr = table.Name + "." + columnName + " " + condition;

            if (mBraketStart && mBraketOn == false)
            {
                mBraketOn = true;
                condStr = " ( " + condStr;
            }

            _where.Add(condStr);
        }

        public void AddCondition(string condition)
        {
            if (mBraketStart && mBraketOn == false)
            {
                mBraketOn = true;
                condition = " ( " + condition;
            }

            _where.Add(condition);
        }

        public void AddHaving(string columnName, string having)
        {
            string havingStr = columnName + " " + having;

            if (mBraketStart && mBraketOn == false)
            {
                mBraketOn = true;
                havingStr = " ( " + havingStr;
            }

            _having.Add(havingStr);
        }

        /// <summary>
        /// Prepends "DISTINCT " once; later calls see the prefix and leave _select unchanged.
        /// </summary>
        private void AddDistinct()
        {
            if (String.IsNullOrEmpty(_select) || _select.StartsWith("DISTINCT") == false)
            {
                if (string.IsNullOrEmpty(_select))
                {
                    _select += "DISTINCT ";
                }
                else
                {
                    _select = _select.Insert(0, "DISTINCT ");
                }
            }
        }

        public void GroupBy(IDbTable table, string colName)
        {
            // Adds "T.col, "; the separator is trimmed in SelectOptions.
            _groupBy += table.Name + "." + colName + ", ";
        }

        public void GroupByAllColumnsInTable(IDbTable table)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string s in table.ColumnList)
            {
                sb.Append(table.Name);
                sb.Append(".");
                sb.Append(s);
                sb.Append(", ");
            }

            _groupBy += sb.ToString();
        }

        public void OrderBy(IDbTable table, string colName, bool byASC)
        {
            string orderStr = table.Name + "." + colName;

            // For example, (T, "Name", false) adds "T.Name DESC, ".
            _orderBy += byASC ? orderStr + " ASC, " : orderStr + " DESC, ";
        }

        public void OrderByAllColumnsInTable(IDbTable table, bool byASC)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string s in table.ColumnList)
            {
                sb.Append(table.Name);
                sb.Append(".");
                sb.Append(s);

                if (byASC)
                {
                    sb.Append(" ASC, ");
                }
                else
                {
                    sb.Append(" DESC, ");
                }
            }

            _orderBy += sb.ToString();
        }

        private string BuildDelete(IDbTable table)
        {
            return string.Empty;
        }

        public void PassParameter(string colName, object value)
        {
            // Dictionary.Add throws ArgumentException if the same column name is passed twice
            // before Reset or ClearParameters.
            _parameters.Add(colName, value);
        }

        public void SelectItem(IDbTable table, string colName, bool isDistinct = false)
        {
            if (isDistinct)
            {
                AddDistinct();
            }

            // Adds "T.col, " to the select list, so items appear in the order of the calls.
            _select += table.Name + "." + colName + ", ";
            _selectedItems.Add(colName);
        }

        public void SelectAllItems(IDbTable tableToSelectFrom, bool areDistinct = false)
        {
            StringBuilder sb = new StringBuilder();

            // Adds every column in ColumnList order, each prefixed with the table name.
            foreach (string s in tableToSelectFrom.ColumnList)
            {
                sb.Append(tableToSelectFrom.Name);
                sb.Append(".");
                sb.Append(s);
                sb.Append(", ");
                _selectedItems.Add(s);
            }

            _select += sb.ToString();
        }

		/// <summary>
		/// This assumes the caller's join gives the PolicyLoans table the alias "pol". The two
		/// extra columns end with a comma like the others, so anything selected afterwards follows
		/// them.
		/// </summary>
		public void SelectAllOtherBusinessItemsWithPONames(OtherBusinessTable otherBusiness, PolicyLoansTable policyLoans, bool areDistinct)
		{
			StringBuilder sb = new StringBuilder();

			foreach (string s in otherBusiness.ColumnList)
			{
				sb.Append(otherBusiness.Name);
				sb.Append(".");
				sb.Append(s);
				sb.Append(", ");
				_selectedItems.Add(s);
			}

			// PolicyLoans policTable to join here
			var pName = "pol";
			// Appends the two aliased columns after the table's own columns. The column name is
			// reused as the alias, so each comes out as "pol.Name AS Name".
			sb.Append (string.Format (" {0}.{1} AS {1} ", pName, PolicyLoansTable.Columns.POName.Name));
			sb.Append (string.Format (" ,{0}.{1} AS {1}, ", pName, PolicyLoansTable.Columns.PolicyPlan.Name));

			_select += sb.ToString();
		}

        /// <summary>
        /// Empties all lists, parameters and clause strings, but leaves the bracket flags as they
        /// are.
        /// </summary>
        public void Reset()
        {
            _having.Clear();
            _selectedItems.Clear();
            _where.Clear();
            _parameters.Clear();
            _select = _orderBy = _groupBy = string.Empty;
        }

        private string SelectOptions(string qry)
        {
            // Clauses follow in the fixed order WHERE, GROUP BY, HAVING, ORDER BY. WHERE() returns
            // null when empty, and appending null adds nothing.
            StringBuilder sb = new StringBuilder(" ");
            sb.Append(WHERE());
            if (!string.IsNullOrEmpty(_groupBy))
            {
                // The trimmed group and order lists are stored back into their fields, like
                // _select.
                _groupBy = _groupBy.TrimEnd(new char[] { ' ', ',' });
                sb.Append("GROUP BY ");
                sb.Append(_groupBy);
            }

            sb.Append(" ");
            sb.Append(HAVING());

            if (!string.IsNullOrEmpty(_orderBy))
            {
                _orderBy = _orderBy.TrimEnd(new char[] { ' ', ',' });
                sb.Append(" ORDER BY ");
                sb.Append(_orderBy);
            }

            qry += sb.ToString();
            return qry;
        }

        private string HAVING()
        {
            string having = string.Empty;
            StringBuilder sb = new StringBuilder("HAVING");

            foreach (var s in _having)
            {
                sb.Append(" ");
                sb.Append(s);
                sb.Append(" AND");
            }

            having = sb.ToString();
            // Strips the trailing "AND" letters of the last " AND", leaving a space. With no
            // fragments only "HAVING" remains, which becomes the empty string.
            having = having.TrimEnd(new char[] { 'A', 'N', 'D' });

            if (having != "HAVING")
            {
                return having;
            }
            return string.Empty;
        }

        private string WHERE()
        {
            string where = string.Empty;
            StringBuilder sb = new StringBuilder("WHERE");

            foreach (var s in _where)
            {
                // No " AND" follows a fragment ending in "OR", so that fragment's OR links it to
                // the next one.
                if (s.EndsWith("OR"))
                {
                    sb.Append(" ");
                    sb.Append(s);
                }
                else
                {
                    sb.Append(" ");
                    sb.Append(s);
                    sb.Append(" AND");
                }
            }

            where = sb.ToString();
            where = where.TrimEnd(new char[] { 'A', 'N', 'D' });
            where = where.TrimEnd(new char[] { 'O', 'R' });

            // The bare keyword means no fragments were added, so null is returned and no WHERE
            // clause is written.
            if (where != "WHERE")
            {
                return where;
            }
            return null;
        }

        public void SelectItem(string specialSelect, string columnName, bool isDistinct)
        {
            if (isDistinct)
            {
                AddDistinct();
            }

            // Only the spellings "as", "AS" and "As" are recognised as an existing alias.
            specialSelect = specialSelect.EndsWith("as " + columnName)
                            || specialSelect.EndsWith("AS " + columnName)
                            || specialSelect.EndsWith("As " + columnName) //string special selections ending with "as gwapo" stops the process of adding another "as" statement at the end of the select,
                            ? specialSelect                               //e.g., SELECT CASE WHEN column1 IS NULL THEN "" ELSE column1 AS gwapo, instead of
                            : specialSelect + " AS " + columnName;        //CASWHE WHEN column1 IS NULL THEN "" ELSE column1 AS gwapo AS gwapo

            _select += specialSelect + ", ";
            _selectedItems.Add(columnName);
        }

        public static string SafeSqlLikeClauseLiteral(string inputSQL)
        {
            // Doubles single quotes and wraps [, % and _ in brackets so LIKE matches them
            // literally, e.g. "5%_a'b" becomes "5[%][_]a''b". "[" is replaced first so the
            // brackets added for % and _ are not escaped again.
            return inputSQL.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
        }

        /// <summary>
        /// Adds a prefix match such as "T.col  LIKE 'Sm%'" for value "Sm". A null or empty value
        /// adds no condition.
        /// </summary>
        public static void AddLikeConditionIfValueNotNullOrEmpty(IDbTable table, ref QueryBuilder qryBuilder, string columntoAdd, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                qryBuilder.AddCondition(table, columntoAdd, " LIKE '" + QueryBuilder.SafeSqlLikeClauseLiteral(value) + "%'");
            }
        }
    }
}

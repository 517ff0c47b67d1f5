using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using IxbeRo.Database;
using IxbeRo.Mappers;
using PelvoFen;

namespace IxbeRo.Domain
{
    /// <summary>
    /// Reads agent, staff and secretary rows from the local Agent table; disposing disconnects the
    /// shared connection passed in.
    /// </summary>
    public class AgentRepository : IDisposable
    {
        Connection _connection;
        readonly DataRowToAgentMapper _dataRowMapper;
        readonly ILogger _logger;
        DateTime _currentSystemMonth = DateTime.MinValue;

        public AgentRepository (Connection connection, DataRowToAgentMapper dataRowMapper, ILogger logger)
        {
            _connection = connection;
            _dataRowMapper = dataRowMapper;
            _logger = logger;
        }

        public void Dispose ()
        {
            if(_connection != null){
                _connection.Disconnect();
            }
        }

        /// <summary>
        /// Runs the query on every read; the field keeps the last parsed value, so a null or
        /// missing result returns the previous month, while any exception resets it to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CurrentSystemMonth {
            get {
                try {
                    var stb = new StringBuilder("select distinct ");
                    stb.Append (AgentTable.Columns.CurrentMonth.Name);
                    stb.Append (" From ");
                    stb.Append (AgentTable.TableName);
                    stb.Append (" where ");
                    stb.Append (AgentTable.Columns.CurrentMonth.Name);
                    stb.Append (" is not null");
                    object result = _connection.ExecuteScalar(stb.ToString());
                    if (result != DBNull.Value && result != null) {
                        // DateTime.Parse uses the current culture, so the stored text must match
                        // the device's date format or the catch below sets MinValue.
                        _currentSystemMonth = DateTime.Parse(result.ToString ());
                        _logger.Info(string.Format ("_currentSystemMonth set to {0}", _currentSystemMonth.ToString ()));
                    }
                } catch (Mono.Data.Sqlite.SqliteException exception) {
                    _currentSystemMonth = DateTime.MinValue;
                    _logger.Error ("renrelio", "CurrentSystemMonth msg = {0}, stacktrace = {1}", exception.Message, exception.StackTrace);
                } catch (Exception exception) {
                    _currentSystemMonth = DateTime.MinValue;
                    _logger.Error ("renrelio", "CurrentSystemMonth msg = {0}, stacktrace = {1}", exception.Message, exception.StackTrace);
                }
                return _currentSystemMonth;
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue for a blank number, a number that is not exactly four
        /// characters, no matching row, or any query or parse failure.
        /// </summary>
        public DateTime GetLastSyncDateFor(string agentNumber)
        {
            DateTime res = DateTime.MinValue;
            _logger.Info(string.Format("minimum date value = {0}", DateTime.MinValue));
            if(string.IsNullOrWhiteSpace(agentNumber))
            {
                return res;
            }
            if(agentNumber.Length != 4)
            {
                return res;
            }
            // A null LastSync is replaced with MinValue's text so the parse yields MinValue
            // instead of the null check skipping it.
            var query = @"select coalesce(LastSync,'1/1/0001 12:00:00 AM') 
                                    from Agent where AgentNumber = @agentNumber";
            try {
                object result = _connection.ExecuteScalar(query, new Mono.Data.Sqlite.SqliteParameter("@agentNumber", agentNumber));
                if(result!=DBNull.Value && result != null)
                {
                    res = DateTime.Parse(result.ToString());
                }
            } catch (Mono.Data.Sqlite.SqliteException exception) {
                _logger.Error ("renrelio", "GetLastSyncDateFor msg = {0}, stacktrace = {1}", exception.Message, exception.StackTrace);
            } catch (Exception exception) {
                _logger.Error ("renrelio", "GetLastSyncDateFor msg = {0}, stacktrace = {1}", exception.Message, exception.StackTrace);
            }

            return res;
        }

        /// <summary>
        /// Unlike the other lookups this does not catch exceptions; it returns null when no row
        /// matches and maps only the first row when several do.
        /// </summary>
        public Agent GetAgentWithId(string agentId)
        {
            var query = @"select * from Agent where agentNumber = @agentId";
            var data = _connection.GetData(query, new Mono.Data.Sqlite.SqliteParameter("@agentId", agentId));
            if (data.Rows.Count == 0) {
                return null;
            }

            return _dataRowMapper.MapFrom (data.Rows [0]);
        }

        public List<Agent> GetAgentsInDistrict()
        {
            return GetUsers(false);
        }

        public List<Agent> GetAgentsAndStaffInDistrict()
        {
            var result = new List<Agent>();
            string query = string.Empty;
            try {
                var agentNumberColumn = AgentTable.Columns.AgentNumber.Name;
                // Staff are not excluded in SQL here; the loop below drops only rows whose third
                // character is '0'.
                query = GetAgentQuery (false, String.Empty);

                var data = _connection.GetData(query);
                if (data != null) {
                    foreach (DataRow row in data.Rows) {
                        // Indexing [2] throws for agent numbers shorter than three characters,
                        // which the catch turns into a partial list.
                        if (row [agentNumberColumn].ToString () [2] != '0') {
                            result.Add (_dataRowMapper.MapFrom (row));
                        }
                    }
                }
            } catch (SystemException exception) {
                _logger.Error ("renrelio", "AgentRepository => GetAgentsAndStaffInDistrict {0}, {1}", exception.Message, exception.StackTrace);
             } catch (Exception exception) {
                _logger.Error ("renrelio", "AgentRepository => GetAgentsAndStaffInDistrict {0}, {1}", exception.Message, exception.StackTrace);
            }

            return result;
        }

        public List<Agent> GetSecretariesInDistrict()
        {
            return GetUsers (true);
        }

        /// <summary>
        /// A district number that is not exactly two characters is ignored by GetAgentQuery, so
        /// every district is returned.
        /// </summary>
        public List<Agent> GetAgentInDistict(string districtNumber)
        {
            var agentNumberColumn = AgentTable.Columns.AgentNumber.Name;
            var result = new List<Agent>();
            var query = GetAgentQuery (false, districtNumber);
            try {
                var data = _connection.GetData(query);
                if (data == null) {
                    return result;
                }

                foreach (DataRow row in data.Rows) {
                    if (row [agentNumberColumn].ToString () [2] != '0') {
                        result.Add (_dataRowMapper.MapFrom (row));
                    }
                }
            } catch (SystemException exception) {
                _logger.Error ("renrelio", "GetAgentInDistrict => {0}, {1}", exception.Message, exception.StackTrace);
            } catch (Exception exception) {
                _logger.Error ("renrelio", "GetAgentInDistrict => {0}, {1}", exception.Message, exception.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// With excludeStaff, numbers ending in '0' are dropped; a two-character district adds a
        /// prefix match. The district is formatted into the SQL text, not bound as a parameter.
        /// </summary>
        private string GetAgentQuery(bool excludeStaff, string districtNumber)
        {
            var qb = new QueryBuilder ();
            var agentTable = new AgentTable ();
            var agentNumberColumn = AgentTable.Columns.AgentNumber.Name;
            qb.SelectAllItems (agentTable);

            if (excludeStaff) {
                qb.AddCondition (agentTable, agentNumberColumn, " NOT LIKE '%0'");
            }
            if(!string.IsNullOrEmpty(districtNumber) && districtNumber.Length == 2)
            {
                qb.AddCondition (agentTable, agentNumberColumn, string.Format(" LIKE '{0}%'", districtNumber));
            }
            qb.OrderBy (agentTable, agentNumberColumn, true);

            return qb.BuildQuery(QueryBuilder.QueryType.Select, agentTable);
        }

        /// <summary>
        /// Secretaries are rows whose third character is '0'; otherwise only the rest. Both sets
        /// exclude numbers ending in '0', e.g. "1204" is a secretary, "1234" an agent, "1230"
        /// neither.
        /// </summary>
        private List<Agent> GetUsers(bool secretaries)
        {
            var result = new List<Agent>();
            string query = string.Empty;
            try {
                var agentNumberColumn = AgentTable.Columns.AgentNumber.Name;
                query = GetAgentQuery(true, string.Empty);

                var data = _connection.GetData(query);
                if (data != null) {
                    foreach (DataRow row in data.Rows) {
                        var agentNumber = row [agentNumberColumn].ToString ();
                        if (!secretaries) {
                            if (agentNumber [2] != '0') {
                                result.Add (_dataRowMapper.MapFrom (row));
                            }
                        } else {
                            if (agentNumber [2] == '0') {
                                result.Add (_dataRowMapper.MapFrom (row));
                            }
                        }
                    }
                }
            } catch (SystemException exception) {
                _logger.Error ("renrelio", "GetUsers => {0}, {1}", exception.Message, exception.StackTrace);
            } catch (Exception exception) {
                _logger.Error ("renrelio", "GetUsers => {0}, {1}", exception.Message, exception.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Exact, case-sensitive comparison; an empty list returns false, and a null list throws.
        /// </summary>
        public bool FindMatchByAgentNumber(List<Agent> agents, string agentNumber)
        {
            var result = false;
            foreach (var agent in agents) {
                if (agent.AgentNumber == agentNumber) {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }
}

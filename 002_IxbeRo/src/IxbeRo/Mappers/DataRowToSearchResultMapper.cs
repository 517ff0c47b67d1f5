using System;
using System.Data;
using IxbeRo.Database;
using IxbeRo.Domain;
using IxbeRo.Domain.Search;
using PelvoFen.Domain.TableStructures;

namespace IxbeRo.Mappers
{
    /// <summary>
    /// Builds a search result from a row; optional page totals, worst multiple and collected amount
    /// are read only when the query selected those columns.
    /// </summary>
    public class DataRowToSearchResultMapper : IMapper<DataRow, SearchResult>
    {
        private readonly Connection _connection;
        private readonly PelvoFen.ILogger _logger;
        private readonly DataRowToAddressMapper _addressMapper; 
        private readonly DataRowToInsuredDetailsMapper _insuredDetailsMapper;
        private const string COLLECTED_COLUMN = "Amount";

        public DataRowToSearchResultMapper(Connection connection, PelvoFen.ILogger logger, DataRowToAddressMapper addressMapper, DataRowToInsuredDetailsMapper insuredDetailsMapper)
        {
            _connection = connection;
            _logger = logger;
            _addressMapper = addressMapper;
            _insuredDetailsMapper = insuredDetailsMapper;
        }

        public override Connection Connection
        {
            get { return _connection; }
        }

        public override SearchResult MapFrom(System.Data.DataRow item)
        {
            var searchResult = new SearchResult();

            // Default to zero to work around old data. DBNull.Value will generate an exception during validation.
            Money TotalCollection = new Money(0f);
            Money TotalPremium = new Money(0f);

            object _obj = DBNull.Value;

            searchResult.InsuredDetails = _insuredDetailsMapper.MapFrom(item);
            // The last paid date is parsed from text, so a null or unparsable value throws here.
            searchResult.DLP = DateTime.Parse(item[PolicyTable.Columns.DLP.Name].ToString());

            // The collected amount is optional; Amount stays unset when the column is missing or
            // null.
            if (ColumnExists(item, COLLECTED_COLUMN))
            {
                 var _val =  item[COLLECTED_COLUMN];
                 if (_val != DBNull.Value && _val != null)
                 {
                     searchResult.Amount = new Money(_val.ToString());
                 }
            }
            // The direct cast throws if the agent number is null.
            searchResult.AgentNumber = (string)item[PolicyTable.Columns.AgentNumber.Name];
            searchResult.PolicyPlan = item[PolicyTable.Columns.PolicyPlan.Name].ToString();
            searchResult.PolicyNumber = item[PolicyTable.Columns.PolicyNumber.Name].ToString();
            searchResult.Premium = new Money(item[PolicyTable.Columns.Premium.Name].ToString());

            // Null multiples default to 0 rather than failing.
            object val = item[PolicyTable.Columns.CurDLPMult.Name];
            int curDLPMult = 0;
            if (val != DBNull.Value && val != null)
            {
                curDLPMult = Convert.ToInt32(val);
            }
            searchResult.CurDLPMult = curDLPMult;

            object valOrigDLPMult = item[PolicyTable.Columns.OrigDLPMult.Name];
            int origDLPMults = 0;
            if (valOrigDLPMult != DBNull.Value && valOrigDLPMult != null)
            {
                origDLPMults = Convert.ToInt32(valOrigDLPMult);
            }
            searchResult.OrigDLPMult = origDLPMults;

            searchResult.FullAddress = _addressMapper.MapFrom(item);

            // A missing pay day defaults to the first of the month.
            int _payday = 1;
            object valPayDay = item[PolicyTable.Columns.PayDay.Name];
            if (valPayDay != DBNull.Value && valPayDay != null)
            {
                _payday = Convert.ToInt32(int.Parse(item[PolicyTable.Columns.PayDay.Name].ToString()));
            }
            searchResult.PayDay = _payday;

            searchResult.PageNumber = int.Parse(item[PageTable.Columns.PageNumber.Name].ToString());

            // When the column exists but is null, the total is still set, as zero.
            if (ColumnExists(item, PageTable.Columns.TotCollection.Name))
            {
                _obj = item[PageTable.Columns.TotCollection.Name];
                if (_obj != DBNull.Value && _obj != null)
                {
                    TotalCollection = new Money(_obj.ToString());
                }
                searchResult.TotalCollection = TotalCollection;
            }

            if (ColumnExists(item, PageTable.Columns.TotPremium.Name))
            {
                _obj = item[PageTable.Columns.TotPremium.Name];
                if (_obj != DBNull.Value && _obj != null)
                {
                    TotalPremium = new Money(_obj.ToString());
                }
                searchResult.TotalPremium = TotalPremium;
            }

            // Unlike the totals, WorstDLPMult is left untouched when null.
            if (ColumnExists(item, PageTable.Columns.WorstDLPMult.Name))
            {
                object worstDLPMult = item[PageTable.Columns.WorstDLPMult.Name];
                if (worstDLPMult != DBNull.Value && worstDLPMult != null)
                {
                    searchResult.WorstDLPMult = Convert.ToInt32(worstDLPMult);
                }
            }

            return searchResult;
        }

        private bool ColumnExists(DataRow row, string colName)
        {
            return row.Table.Columns.Contains(colName);
        }
    }
}

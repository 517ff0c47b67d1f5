using System;
using System.Data;
using IxbeRo.Database;
using IxbeRo.Domain;

namespace IxbeRo.Mappers
{
    /// <summary>
    /// Maps a row to a results page carrying the agent, page, phone and pay day.
    /// </summary>
    public class DataRowToResultsAgentPageMapper : IMapper<DataRow, ResultsAgentPage>
    {
        private Connection _connection;

        public DataRowToResultsAgentPageMapper(Connection connection)
        {
            _connection = connection;
        }

        public override Connection Connection
        {
            get { return _connection; }
        }

        public override ResultsAgentPage MapFrom(System.Data.DataRow item)
        {
            if (item == null)
            {
                return null;
            }
            object _obj = item[PolicyTable.Columns.AgentNumber.Name];
            string _agentNumber = this.ValidateValueFromDbAndAssign<string>(_obj);

            _obj = item[PageTable.Columns.PageNumber.Name];
            int _pageNumber = this.ValidateValueFromDbAndAssign<int>(_obj);

            _obj = item[PolicyTable.Columns.Phone.Name];
            string _phoneNumber = this.ValidateValueFromDbAndAssign<string>(_obj);

            // Pay day is read as a byte, so the stored value must fit 0 to 255; it is widened to
            // int for the page.
            _obj = item[PolicyTable.Columns.PayDay.Name];
            byte _dayOfMonth = this.ValidateValueFromDbAndAssign<byte>(_obj);

            ResultsAgentPage _newAgentPage = new ResultsAgentPage(_agentNumber, _pageNumber, _phoneNumber, Convert.ToInt32(_dayOfMonth));
            return _newAgentPage;
        }
    }
}

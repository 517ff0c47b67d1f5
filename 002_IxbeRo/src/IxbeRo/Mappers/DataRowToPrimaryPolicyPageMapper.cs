using System;
using System.Data;
using IxbeRo.Database;
using IxbeRo.Domain;

namespace IxbeRo.Mappers
{
    /// <summary>
    /// Maps a <see cref="DataRow"/> item to an <see cref="PrimaryPolicyPage"/>.
    /// </summary>
    public class DataRowToPrimaryPolicyPageMapper : IMapper<DataRow, PrimaryPolicyPage>
    {
        private Connection _connection;
        private readonly DataRowToAddressMapper _addressMapper; 

        public DataRowToPrimaryPolicyPageMapper(Connection connection, DataRowToAddressMapper addressMapper)
        {
            _connection = connection;

            // Use the supplied address mapper, or create one when none is given.
            if(addressMapper == null){
                _addressMapper = new DataRowToAddressMapper(connection);
            }else {
                _addressMapper = addressMapper;
            }
        }

        public override Connection Connection
        {
            get { return _connection; }
        }

        public override PrimaryPolicyPage MapFrom(DataRow item)
        {
            // Create the object in the scope of the function
            PrimaryPolicyPage _newPrimaryPolicyPage = null;

            // A null row yields null, so callers must check before use.
            if (item == null){
                return _newPrimaryPolicyPage;
            }

            // Page number
            object val = item[PageTable.Columns.PageNumber.Name];
            int pageNumber = this.ValidateValueFromDbAndAssign<int>(val);

            // Agent number
            val = item[PageTable.Columns.AgentNumber.Name];
            string agentNumber = this.ValidateValueFromDbAndAssign<string>(val);

            // Policy number
            val = item[PolicyTable.Columns.PolicyNumber.Name];
            string policyNumber = this.ValidateValueFromDbAndAssign<string>(val);

            // First name
            val = item[PolicyTable.Columns.FirstName.Name];
            string firstName = this.ValidateValueFromDbAndAssign<string>(val);

            // Last name
            val = item[PolicyTable.Columns.LastName.Name];
            string lastName = this.ValidateValueFromDbAndAssign<string>(val);

            // Address
            Address address = _addressMapper.MapFrom(item);

            // Names are trimmed before building the page; a null first or last name value is passed
            // on as null.
            _newPrimaryPolicyPage = new PrimaryPolicyPage(pageNumber, agentNumber, policyNumber, firstName != null ? firstName.Trim() : null, lastName != null ? lastName.Trim() : null, address);
            return _newPrimaryPolicyPage;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using IxbeRo.Database;
using IxbeRo.Domain;
using IxbeRo.Domain.Search;

namespace IxbeRo.Mappers
{
    /// <summary>
    /// Reads the address from the page columns of the row, so the row has to carry the page
    /// columns.
    /// </summary>
    public class DataRowToAddressMapper : IMapper<DataRow, Address>
    {
        Connection _connection;
        public override Connection Connection { get { return _connection; } }

        public DataRowToAddressMapper(Connection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// A null row gives a null address; a row without any of these columns throws.
        /// </summary>
        public override Address MapFrom(DataRow item)
        {
            Address address = null;
            if (item == null)
            {
                return address;
            }
            var addressLine1Value = item[PageTable.Columns.AddressLine1.Name];
            String addressLine1 = ValidateValueFromDbAndAssign<String>(addressLine1Value);

            var addressLine2Value = item[PageTable.Columns.AddressLine2.Name];
            String addressLine2 = ValidateValueFromDbAndAssign<String>(addressLine2Value);

            var addressLine3Value = item[PageTable.Columns.AddressLine3.Name];
            String addressLine3 = ValidateValueFromDbAndAssign<String>(addressLine3Value);

            var cityValue = item[PageTable.Columns.City.Name];
            String city = ValidateValueFromDbAndAssign<String>(cityValue);

            var stateValue = item[PageTable.Columns.State.Name];
            String state = ValidateValueFromDbAndAssign<String>(stateValue);

            var zipValue = item[PageTable.Columns.Zip.Name];
            String zip = ValidateValueFromDbAndAssign<String>(zipValue);

            address = new Address(addressLine1, addressLine2, addressLine3, city, state, zip);
            return address;
        }
    }

    public class DataRowToAgentMapper : IMapper<DataRow, Agent>
    {
        Connection _connection;
        public override Connection Connection { get { return _connection; } }

        public DataRowToAgentMapper(Connection connection)
        {
            _connection = connection;
        }

        public override Agent MapFrom(DataRow item)
        {
            Agent agent = null;
            if (item == null)
            {
                return agent;
            }
            // Each value goes through ValidateValueFromDbAndAssign, which takes the stored value
            // and returns the typed value the entity needs.
            var agentIDValue = item[AgentTable.Columns.AgentID.Name];
            Int32 agentID = ValidateValueFromDbAndAssign<Int32>(agentIDValue);

            var agentNumberValue = item[AgentTable.Columns.AgentNumber.Name];
            String agentNumber = ValidateValueFromDbAndAssign<String>(agentNumberValue);

            var agentNameValue = item[AgentTable.Columns.AgentName.Name];
            String agentName = ValidateValueFromDbAndAssign<String>(agentNameValue);

            var currentMonthValue = item[AgentTable.Columns.CurrentMonth.Name];
            DateTime currentMonth = ValidateValueFromDbAndAssign<DateTime>(currentMonthValue);

            var lastSyncValue = item[AgentTable.Columns.LastSync.Name];
            DateTime lastSync = ValidateValueFromDbAndAssign<DateTime>(lastSyncValue);

            return new Agent(agentID, agentNumber, currentMonth, agentName, lastSync);
        }
    }

    public class DataRowToInsuredDetailsMapper : IMapper<DataRow, InsuredDetails>
    {
        Connection _connection;
        public override Connection Connection { get { return _connection; } }

        public DataRowToInsuredDetailsMapper(Connection connection)
        {
            _connection = connection;
        }

        public override InsuredDetails MapFrom(DataRow item)
        {
            InsuredDetails insuredDetails = null;
            if (item == null)
            {
                return insuredDetails;
            }
            var firstNameValue = item[PolicyTable.Columns.FirstName.Name];
            String name1 = ValidateValueFromDbAndAssign<String>(firstNameValue);

            var lastNameValue = item[PolicyTable.Columns.LastName.Name];
            String name = ValidateValueFromDbAndAssign<String>(lastNameValue);

            var phoneValue = item[PolicyTable.Columns.Phone.Name];
            String phone = ValidateValueFromDbAndAssign<String>(phoneValue);

            return new InsuredDetails(name1, name, phone);
        }
    }

    /// <summary>
    /// Maps the single non-cash option on an other-business row; a type id of 0 means there is none
    /// and gives null.
    /// </summary>
    public class DataRowToNonCashOptionForNonRegularcollMapper : IMapper<DataRow, NonCashOption>
    {
        Connection _connection;
        public override Connection Connection { get { return _connection; } }

        public DataRowToNonCashOptionForNonRegularcollMapper(Connection connection)
        {
            _connection = connection;
        }

        public override NonCashOption MapFrom(DataRow item)
        {
            NonCashOption nonCashOption = null;
            if (item == null)
            {
                return nonCashOption;
            }
            var nonCashOptionTypeValue = item[OtherBusinessTable.Columns.NonCashOptionType.Name];
            Int32 nonCashOptionTypeID = ValidateValueFromDbAndAssign<Int32>(nonCashOptionTypeValue);

            // A type id of 0 means no non-cash option, so the number and amount columns are not
            // read.
            if (nonCashOptionTypeID != 0)
            {
                NonCashOptionType type = NonCashOptionType.GetNonCashOptionType(nonCashOptionTypeID);

                var noncashIdValue = item[OtherBusinessTable.Columns.NonCashOptionNumber.Name];
                String noncashId = ValidateValueFromDbAndAssign<String>(noncashIdValue);

                var nonCashOptionAmtValue = item[OtherBusinessTable.Columns.NonCashOptionAmt.Name];
                Money nonCashOptionAmt = new Money(ValidateValueFromDbAndAssign<Double>(nonCashOptionAmtValue));
                nonCashOption = new NonCashOption(type, noncashId, nonCashOptionAmt);
            }
            return nonCashOption;
        }
    }

    /// <summary>
    /// A regular transaction row holds up to three non-cash slots, so the list has room for three.
    /// </summary>
    public class DataRowToNonCashOptionForRegCollMapper : IMapper<DataRow, List<NonCashOption>>
    {
        Connection _connection;
        public override Connection Connection { get { return _connection; } }

        public DataRowToNonCashOptionForRegCollMapper(Connection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// A null row gives an empty list, not null. Empty slots are skipped, so each option's
        /// place in the list may not match its slot number.
        /// </summary>
        public override List<NonCashOption> MapFrom(DataRow item)
        {
            List<NonCashOption> nonCashOptionList = new List<NonCashOption>(3);
            if (item == null)
            {
                return nonCashOptionList;
            }
            GetNonCashColl(item, TransactionsTable.Columns.NonCashOption1Type.Name,
                           TransactionsTable.Columns.NonCashOption1Number.Name,
                           TransactionsTable.Columns.NonCashOption1Amt.Name, nonCashOptionList);
            GetNonCashColl(item, TransactionsTable.Columns.NonCashOption2Type.Name,
                           TransactionsTable.Columns.NonCashOption2Number.Name,
                           TransactionsTable.Columns.NonCashOption2Amt.Name, nonCashOptionList);
            GetNonCashColl(item, TransactionsTable.Columns.NonCashOption3Type.Name,
                           TransactionsTable.Columns.NonCashOption3Number.Name,
                           TransactionsTable.Columns.NonCashOption3Amt.Name, nonCashOptionList);
            return nonCashOptionList;
        }

        /// <summary>
        /// Adds one option when the slot's type id is not zero, and leaves the list unchanged
        /// otherwise.
        /// </summary>
        void GetNonCashColl(DataRow item, String typeCol, String idCol, String amtCol,
                            List<NonCashOption> optionList)
        {
            var nonCashOptionTypeValue = item[typeCol];
            Int32 nonCashOptionTypeID = ValidateValueFromDbAndAssign<Int32>(nonCashOptionTypeValue);

            if (nonCashOptionTypeID != 0)
            {
                NonCashOptionType type = NonCashOptionType.GetNonCashOptionType(nonCashOptionTypeID);

                var noncashIdValue = item[idCol];
                String noncashId = ValidateValueFromDbAndAssign<String>(noncashIdValue);

                var nonCashOptionAmtValue = item[amtCol];
                Money nonCashOptionAmt = new Money(ValidateValueFromDbAndAssign<Double>(nonCashOptionAmtValue));
                optionList.Add(new NonCashOption(type, noncashId, nonCashOptionAmt));
            }
        }
    }

    public class DataRowToNonRegularTransactionMapper : IMapper<DataRow, NonRegularTransaction>
    {
        Connection _connection;
        public override Connection Connection { get { return _connection; } }

        public DataRowToNonRegularTransactionMapper(Connection connection)
        {
            _connection = connection;
        }

        public override NonRegularTransaction MapFrom(DataRow item)
        {
            NonRegularTransaction nonRegularTransaction = null;
            if (item == null)
            {
                return nonRegularTransaction;
            }
            var applicationValue = item[OtherBusinessTable.Columns.Application.Name];
            String application = ValidateValueFromDbAndAssign<String>(applicationValue);

            var otherBusinessIdValue = item[OtherBusinessTable.Columns.OtherBusinessID.Name];
            Int32 otherBusinessId = ValidateValueFromDbAndAssign<Int32>(otherBusinessIdValue);

            var policyNumberValue = item[OtherBusinessTable.Columns.PolicyNumber.Name];
            String policyNumber = ValidateValueFromDbAndAssign<String>(policyNumberValue);

            var planNumberValue = item[OtherBusinessTable.Columns.PlanNumber.Name];
            String planNumber = ValidateValueFromDbAndAssign<String>(planNumberValue);

            var nameValue = item[OtherBusinessTable.Columns.Name.Name];
            String name = ValidateValueFromDbAndAssign<String>(nameValue);

            var phoneValue = item[OtherBusinessTable.Columns.PhoneNumber.Name];
            String phoneNumber = ValidateValueFromDbAndAssign<String>(phoneValue);

            var collTypeValue = item[OtherBusinessTable.Columns.CollectionType.Name];
            CollectionType collType =
                CollectionType.GetCollectionType(ValidateValueFromDbAndAssign<String>(collTypeValue));

            var premiumValue = item[OtherBusinessTable.Columns.Premium.Name];
            Money premium = new Money(ValidateValueFromDbAndAssign<Double>(premiumValue));

            var premiumMultValue = item[OtherBusinessTable.Columns.PremiumMult.Name];
            Int32 premiumMult = ValidateValueFromDbAndAssign<Int32>(premiumMultValue);

            var isNewBusinessValue = item[OtherBusinessTable.Columns.IsNewBusiness.Name];
            Boolean isNewBusiness = ValidateValueFromDbAndAssign<Boolean>(isNewBusinessValue);

            var agentNumberValue = item[OtherBusinessTable.Columns.AgentNumber.Name];
            String agentNumber = ValidateValueFromDbAndAssign<String>(agentNumberValue);

            var transDateValue = item[OtherBusinessTable.Columns.TransDate.Name];
            DateTime transDate = ValidateValueFromDbAndAssign<DateTime>(transDateValue);

            NonCashOption nonCashOption1 = null;

            var nonCashOptionTypeValue = item[OtherBusinessTable.Columns.NonCashOptionType.Name];
            Int32 nonCashOptionTypeID = ValidateValueFromDbAndAssign<Int32>(nonCashOptionTypeValue);

            if (nonCashOptionTypeID != 0)
            {
                NonCashOptionType type = NonCashOptionType.GetNonCashOptionType(nonCashOptionTypeID);

                var noncashIdValue = item[OtherBusinessTable.Columns.NonCashOptionNumber.Name];
                String noncashId = ValidateValueFromDbAndAssign<String>(noncashIdValue);

                var nonCashOptionAmtValue = item[OtherBusinessTable.Columns.NonCashOptionAmt.Name];
                Money nonCashOptionAmt = new Money(ValidateValueFromDbAndAssign<Double>(nonCashOptionAmtValue));
                nonCashOption1 = new NonCashOption(type, noncashId, nonCashOptionAmt);
            }
            // The name, plan and upload date are read only when the result set has those columns;
            // otherwise they stay empty or null, so the same mapper works for queries with and
            // without those joins.
            String poName = String.Empty;
            if (item.Table.Columns.Contains(PolicyLoansTable.Columns.POName.Name))
            {
                var poNameValue = item[PolicyLoansTable.Columns.POName.Name];
                poName = ValidateValueFromDbAndAssign<String>(poNameValue);
            }
            String policyPlan = String.Empty;
            if (item.Table.Columns.Contains(PolicyLoansTable.Columns.PolicyPlan.Name))
            {
                var policyPlanValue = item[PolicyLoansTable.Columns.PolicyPlan.Name];
                policyPlan = ValidateValueFromDbAndAssign<String>(policyPlanValue);
            }
            DateTime? uploadDate = null;
            if (item.Table.Columns.Contains(OtherBusinessTable.Columns.UploadDate.Name))
            {
                var uploadDateValue = item[OtherBusinessTable.Columns.UploadDate.Name];
                DateTime date;
                // The upload date is read as text and parsed; text that does not parse gives null
                // rather than throwing.
                uploadDate = DateTime.TryParse(ValidateValueFromDbAndAssign<String>(uploadDateValue), out date) ? new DateTime?(date) : null;
            }
            nonRegularTransaction = new NonRegularTransaction(name, agentNumber, policyNumber, planNumber, collType,
                                                              premiumMult,
                                                              premium, application, phoneNumber, poName, policyPlan, uploadDate);
            // The option, id and transaction date are not constructor parameters, so they are set
            // after the object is built.
            nonRegularTransaction.NonCashOption1 = nonCashOption1;
            nonRegularTransaction.TransactionID = otherBusinessId;
            nonRegularTransaction.CurrentDate = transDate;
            return nonRegularTransaction;
        }
    }

    /// <summary>
    /// Uses the address mapper on the same row, so the page query has to return the address columns
    /// together with the page columns.
    /// </summary>
    public class DataRowToPageMapper : IMapper<DataRow, Page>
    {
        Connection _connection;

        public override Connection Connection { get { return _connection; } }

        readonly DataRowToAddressMapper _addressMapper;

        public DataRowToPageMapper(Connection connection, DataRowToAddressMapper addressMapper)
        {
            _connection = connection;
            _addressMapper = addressMapper;
        }

        public override Page MapFrom(DataRow item)
        {
            Page page = null;
            if (item == null)
            {
                return page;
            }

            var pageIdValue = item[PageTable.Columns.PageID.Name];
            Int32 pageId = ValidateValueFromDbAndAssign<Int32>(pageIdValue);

            var pageNumValue = item[PageTable.Columns.PageNumber.Name];
            Int32 pageNumber = ValidateValueFromDbAndAssign<Int32>(pageNumValue);

            var agentNumValue = item[PageTable.Columns.AgentNumber.Name];
            String agentNumber = ValidateValueFromDbAndAssign<String>(agentNumValue);

            var curMonthValue = item[PageTable.Columns.CurrentMonth.Name];
            DateTime currentMonth = ValidateValueFromDbAndAssign<DateTime>(curMonthValue);

            Address adr = _addressMapper.MapFrom(item);

            var totalPremiumValue = item[PageTable.Columns.TotPremium.Name];
            Money totalPremium = new Money(ValidateValueFromDbAndAssign<Double>(totalPremiumValue));

            var totalCollectionValue = item[PageTable.Columns.TotCollection.Name];
            Money totalCollection = new Money(ValidateValueFromDbAndAssign<Double>(totalCollectionValue));

            var worstDlpValue = item[PageTable.Columns.WorstDLP.Name];
            DateTime worstDlp = ValidateValueFromDbAndAssign<DateTime>(worstDlpValue);

            var worstDlpMultValue = item[PageTable.Columns.WorstDLPMult.Name];
            Int32 worstDlpMult = ValidateValueFromDbAndAssign<Int32>(worstDlpMultValue);

            var isAllEFTValue = item[PageTable.Columns.IsAllEFT.Name];
            Boolean isAllEFT = ValidateValueFromDbAndAssign<Boolean>(isAllEFTValue);
            return new Page(pageId, pageNumber, agentNumber, currentMonth, adr, totalPremium,
                            totalCollection, worstDlp, worstDlpMult, isAllEFT);
        }
    }

    public class DataRowToPolicyMapper : IMapper<DataRow, Policy>
    {
        Connection _connection;
        public override Connection Connection { get { return _connection; } }

        readonly DataRowToInsuredDetailsMapper _insuredDetailsMapper;

        public DataRowToPolicyMapper(Connection connection, DataRowToInsuredDetailsMapper insuredDetailsMapper)
        {
            _connection = connection;
            _insuredDetailsMapper = insuredDetailsMapper;
        }

        public override Policy MapFrom(DataRow item)
        {
            Policy policy = null;
            if (item == null)
            {
                return policy;
            }

            var policyIdValue = item[PolicyTable.Columns.PolicyID.Name];
            Int32 policyId = ValidateValueFromDbAndAssign<Int32>(policyIdValue);

            var pageIdValue = item[PolicyTable.Columns.PageID.Name];
            Int32 pageId = ValidateValueFromDbAndAssign<Int32>(pageIdValue);

            var policyNumberValue = item[PolicyTable.Columns.PolicyNumber.Name];
            // Trim is called on the value returned for these columns, so a null value would throw
            // here.
            String policyNumber = ValidateValueFromDbAndAssign<String>(policyNumberValue).Trim();

            var policyPlanValue = item[PolicyTable.Columns.PolicyPlan.Name];
            String policyPlan = ValidateValueFromDbAndAssign<String>(policyPlanValue).Trim();

            var premiumValue = item[PolicyTable.Columns.Premium.Name];
            Money premium = new Money(ValidateValueFromDbAndAssign<Double>(premiumValue));

            var dlpValue = item[PolicyTable.Columns.DLP.Name];
            DateTime dlp = ValidateValueFromDbAndAssign<DateTime>(dlpValue);

            // The insured details come from the same policy row, so the query has to include the
            // name and phone columns.
            InsuredDetails insuredDetails = _insuredDetailsMapper.MapFrom(item);

            var EFTIndicatorValue = item[PolicyTable.Columns.EFTIndicator.Name];
            Boolean eftIndicator = ValidateValueFromDbAndAssign<Boolean>(EFTIndicatorValue);

            var isPageValue = item[PolicyTable.Columns.IsPage.Name];
            Boolean isPage = ValidateValueFromDbAndAssign<Boolean>(isPageValue);

            var origDlpMultValue = item[PolicyTable.Columns.OrigDLPMult.Name];
            Int32 origDlpMult = ValidateValueFromDbAndAssign<Int32>(origDlpMultValue);

            var currDlpMultValue = item[PolicyTable.Columns.CurDLPMult.Name];
            Int32 currDlpMult = ValidateValueFromDbAndAssign<Int32>(currDlpMultValue);

            var agentNumberValue = item[PolicyTable.Columns.AgentNumber.Name];
            String agentNumber = ValidateValueFromDbAndAssign<String>(agentNumberValue);

            var lastIssueValue = item[PolicyTable.Columns.LastIssue.Name];
            Boolean lastIssue = ValidateValueFromDbAndAssign<Boolean>(lastIssueValue);

            var payDayValue = item[PolicyTable.Columns.PayDay.Name];
            // The pay day is read as a Byte, so stored values must fit in 0 to 255.
            Byte payDay = ValidateValueFromDbAndAssign<Byte>(payDayValue);

            var pduValue = item[PolicyTable.Columns.PDUpdated.Name];
            Boolean pdUpdated = ValidateValueFromDbAndAssign<Boolean>(pduValue);

            var faceAmountValue = item[PolicyTable.Columns.FaceAmount.Name];
            Money faceAmount = new Money(ValidateValueFromDbAndAssign<Double>(faceAmountValue));

            policy = new Policy(policyId, pageId, policyNumber, policyPlan, premium, dlp, insuredDetails, eftIndicator,
                                isPage, origDlpMult, currDlpMult, agentNumber, lastIssue, payDay, pdUpdated, faceAmount, PolicyType.Life);
            // Runs after construction, once every field of the policy has been set.
            policy.SetMinNewDLP();
            return policy;
        }
    }
}

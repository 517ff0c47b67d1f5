using System;
using Newtonsoft.Json;

namespace IxbeRo.Domain
{
    /// <summary>
    /// To encapsulate all the information associated with a non-cash option.
    /// </summary>
    public class NonCashOption
    {
        public NonCashOptionType Type { get; set; }
        public Money Amount { get; set; }
        public string IDNumber { get; set; }

        /// <summary>
        /// Parameterless constructor for JSON deserialization; it leaves the properties null.
        /// </summary>
        [JsonConstructor]
        public NonCashOption() {}

        public NonCashOption(NonCashOptionType type, string number, Money amount)
        {
            Type = type;
            IDNumber = number;
            Amount = amount;
        }

        /// <summary>
        /// Valid only when the type is not None, the amount is greater than 0, and IDNumber is not
        /// blank. A null Amount throws.
        /// </summary>
        public bool IsValid()
        {
            if (this.Type != NonCashOptionType.None)
            {
                if (this.Amount.Amount > 0)
                {
                    return !string.IsNullOrWhiteSpace(IDNumber);
                }
                else return false;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// To carry a 'NonCashOption' as a source-payment option for a 'Policy'-'CollectionType'-'Premium' combination in an earlier/current batch for an agent.
    /// </summary>
    public class NonCashOptionDetails : BaseSourceDetails
    {
        #region Constructors

        public NonCashOptionDetails(NonCashOption option, int pageNumber, string PolicyAppNum, string debit, CollectionType typeOfColl, DateTime transactionDate)
            : this(option, pageNumber, PolicyAppNum, debit, typeOfColl, transactionDate, null) { }

        public NonCashOptionDetails(NonCashOption option, int pageNumber, string PolicyAppNum, string debit, CollectionType typeOfColl, DateTime transactionDate, int? collectionID)
            : base(pageNumber, PolicyAppNum, debit, typeOfColl, transactionDate, collectionID)
        { 
            Option = option;
        }

        #endregion Constructors

        #region Readonly properties

        public NonCashOption Option { get; set; }
        public Money Premium { get; set; }

        #endregion Readonly properties

        /// <summary>
        /// Throws when Option or its Type is null.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Type : {0}, Debit : {1}, Number : {2}, Amount : {3}, Page : {4}, Policy = {5}, PayType={6}",
                                 Option.Type.Text, Debit, Option.IDNumber, Option.Amount, PageNumber, PolicyNumber, PayType == null ? string.Empty : PayType.SpanishTranslation);
        }
    }
}

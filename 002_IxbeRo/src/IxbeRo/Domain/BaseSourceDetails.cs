using System;

namespace IxbeRo.Domain
{
    public interface ISourceDetails : IEquatable<ISourceDetails>
    {
        DateTime TransactionDate { get; set; }
        int PageNumber { get; set; } 
        CollectionType PayType { get; set; }
        string Debit { get; set; }
        string PolicyNumber { get; set; }
        int? CollectionID { get; set; }
    }

    /// <summary>
    /// Shared fields for a payment source tied to a page, policy, collection type and debit.
    /// </summary>
    public class BaseSourceDetails : ISourceDetails
    {
        /// <summary>
        /// CollectionID is left out, so a stored and an unsaved entry with the same page, policy,
        /// debit, pay type and date compare equal. GetHashCode is not overridden, so hashed
        /// collections will not use this equality.
        /// </summary>
        public bool Equals(ISourceDetails other)
        {
            if (other == null) return false;

            return (
                    TransactionDate == other.TransactionDate &&
                    PolicyNumber == other.PolicyNumber &&
                    PageNumber == other.PageNumber &&
                    (PayType == null ? other.PayType == null : PayType.Equals(other.PayType)) &&
                    Debit == other.Debit
                   );

        }

        public DateTime TransactionDate { get; set; }
        public int PageNumber { get; set; }
        public CollectionType PayType { get; set; }
        public string Debit { get; set; }
        public string PolicyNumber { get; set; }
        public int? CollectionID { get; set; }

        public BaseSourceDetails(
                        int pageNumber,
                        string PolicyAppNum,
                        string debit, 
                        CollectionType typeOfColl,
                        DateTime transactionDate
                        )
        {
            PageNumber = pageNumber;
            PolicyNumber = PolicyAppNum;
            Debit = debit;
            PayType = typeOfColl;
            TransactionDate  = transactionDate;
        }

        /// <summary>
        /// The chained constructor runs first, then the optional collection id is set.
        /// </summary>
        public BaseSourceDetails(
                    int pageNumber,
                    string PolicyAppNum,
                    string debit,
                    CollectionType typeOfColl,
                    DateTime transactionDate,
                    int? collectionID)
            : this(pageNumber, PolicyAppNum,  debit, typeOfColl, transactionDate)
        {
            CollectionID = collectionID;
        }


    }
}

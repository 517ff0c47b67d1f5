using System;
using System.Collections.Generic;
using IxbeRo;

namespace IxbeRo.Domain
{
    /// <summary>
    /// All the different collection types that an agent can process.
    /// </summary>
    public class CollectionType : IEquatable<CollectionType>
    {
        #region Supported types 

        /// <summary>
        /// Empty code marks no collection type chosen.
        /// </summary>
        public static readonly CollectionType None = new CollectionType("", "", false, false, false);

        //Actual Regular Collection
        public static readonly CollectionType Regular = new CollectionType("PRM", "PrimaMDO", true, false, true);
        public static readonly CollectionType Discount = new CollectionType("DES", "Descuento", false, false, false);

        //Other business type (11.1.3)
        public static readonly CollectionType PolicyDuplicate = new CollectionType("DUP", "DuplicadoPoliza", false, false, false);
        public static readonly CollectionType WeeklyPremium = new CollectionType("WKY", "WeeklyPrima", false, true, false);
        public static readonly CollectionType MDOLoan = new CollectionType("PMD", "Prestamo MDO", false, false, false);
        public static readonly CollectionType OrdinaryLoan = new CollectionType("POD", "Prestamo ORD", false, false, false);
        public static readonly CollectionType OrdinaryPremium = new CollectionType("PRO", "Prima Ordinario", false, false, false);
        public static readonly CollectionType OtherDistrictPremium = new CollectionType("PRD", "Otros Debitos y Polizas Nuevas", true, true, false);
        public static readonly CollectionType NewBusiness = new CollectionType("PRN", "Nuevo Negocio", true, true, false, true);
        public static readonly CollectionType Misc = new CollectionType("MIS", "Misc.", false, false, false);
        public static readonly CollectionType Reinstal = new CollectionType("REI", "Reinstal", false, false, false);
        public static readonly CollectionType SroPayment = new CollectionType("SRO-P", "SRO Pago", false, false, false);
        public static readonly CollectionType SroNewBusiness = new CollectionType("SRO-N", "SRO Nuevo Negocio", false, true, false, true);
        #endregion Supported types

        /// <summary>
        /// Regular, Discount, MDOLoan, OrdinaryLoan and OrdinaryPremium are not in this list, so
        /// GetCollectionType does not resolve them by code.
        /// </summary>
        public static readonly List<CollectionType> OtherBusinessCollectionTypes;
        /// <summary>
        /// The first entry is a new "All" instance with an empty code, so it equals None under
        /// Equals. SroNewBusiness is not in this list.
        /// </summary>
        public static readonly List<CollectionType> collectionTypesForComboBoxesWithEmptyItemAdded;

        /// <summary>
        /// Runs after the static field initializers above, so every instance added here already
        /// exists.
        /// </summary>
        static CollectionType()
        {
            //CollectionType list of Other Business collections
            OtherBusinessCollectionTypes = new List<CollectionType>();

            OtherBusinessCollectionTypes.Add(PolicyDuplicate);
            OtherBusinessCollectionTypes.Add(WeeklyPremium);
            OtherBusinessCollectionTypes.Add(OtherDistrictPremium);
            OtherBusinessCollectionTypes.Add(NewBusiness);
            OtherBusinessCollectionTypes.Add(Misc);
            OtherBusinessCollectionTypes.Add(Reinstal);
            OtherBusinessCollectionTypes.Add(SroPayment);
            OtherBusinessCollectionTypes.Add(SroNewBusiness);

            //List of Collection Types with Empty Item at the beginning for use in ComboBoxes
            collectionTypesForComboBoxesWithEmptyItemAdded = new List<CollectionType>();
            collectionTypesForComboBoxesWithEmptyItemAdded.Add(new CollectionType(string.Empty, "All", false, false, false));
            collectionTypesForComboBoxesWithEmptyItemAdded.Add(Regular);
            collectionTypesForComboBoxesWithEmptyItemAdded.Add(Discount);
            collectionTypesForComboBoxesWithEmptyItemAdded.Add(PolicyDuplicate);
            collectionTypesForComboBoxesWithEmptyItemAdded.Add(WeeklyPremium);
            collectionTypesForComboBoxesWithEmptyItemAdded.Add(MDOLoan);
            collectionTypesForComboBoxesWithEmptyItemAdded.Add(OrdinaryLoan);
            collectionTypesForComboBoxesWithEmptyItemAdded.Add(OrdinaryPremium);
            collectionTypesForComboBoxesWithEmptyItemAdded.Add(OtherDistrictPremium);
            collectionTypesForComboBoxesWithEmptyItemAdded.Add(NewBusiness);
            collectionTypesForComboBoxesWithEmptyItemAdded.Add(Misc);
            collectionTypesForComboBoxesWithEmptyItemAdded.Add(Reinstal);
			collectionTypesForComboBoxesWithEmptyItemAdded.Add(SroPayment);
        }


        #region Static methods

        /// <summary>
        /// Returns a valid Collection type on the basis of provided Code or null (for invalid input).
        /// </summary>
        /// <param name="colType">Code of the collection type for which instance is required</param>
        /// <returns>Valid Collection type on the basis of provided Code or null (for invalid input)</returns>
        public static CollectionType GetCollectionType(string colType)
        {
            // Input is uppercased before matching. Regular and Discount match by code only. The
            // other types match by code or by Spanish text. Because the input is uppercased,
            // mixed-case texts such as "Misc." never match by text, so in practice these match
            // mostly by code.
            colType = colType?.ToUpper ();
            if (string.IsNullOrEmpty(colType))
                return null;
            // A whitespace-only input returns null here, before any matching.
            if (colType.Trim().Length == 0)
                return null;
            if (colType.Trim() == Regular.Code)
                return Regular;
            if (colType.Trim() == Discount.Code)
                return Discount;

            // Returns null when nothing matches.
            return OtherBusinessCollectionTypes.Find(collectionType => collectionType.Code == colType.Trim()
                || collectionType.SpanishTranslation == colType.Trim());
        }

        #endregion Static methods

        #region Constructors

        /// <summary>
        /// Constructor to create a Collection type with a Code, SpanishTranslation, OffersDisocunt and RequiresPlanNumber policy
        /// </summary>
        /// <param name="code">Code of the Payment Mode e.g. PRM</param>
        /// <param name="spanishTranslation">Full text for the mode in spanish e.g. Prima de BELLERO (Primary Paycheck) </param>
        /// <param name="offersDiscount">A regular or other district premium may over the pass server automatically generate a discount.</param>
        /// <param name="requiresPlanNumber">True if a plan number is required.</param>
        /// <param name="isRegularCollection">True for Regular prima collection. For all other collections false should be specified</param>
        /// <param name="isBrandNewBusiness">
        /// True ONLY if the new business collection type indicates that this is 
        /// truely a new policy that has never appeared before.
        /// </param>
        private CollectionType(string code, string spanishTranslation, bool offersDiscount, bool requiresPlanNumber, bool isRegularCollection, bool isBrandNewBusiness = false)
        {
            this._code = code;
            this._spanishTranslation = spanishTranslation;
            this._offersDiscount = offersDiscount;
            this._requiresPlanNumber = requiresPlanNumber;
            this._isRegularcollection = isRegularCollection;
            this.IsBrandNewBusiness = isBrandNewBusiness;
        }
        #endregion Constructors

        #region Private state & supporting read-only properties

        private string _code;
        private string _spanishTranslation;
        private bool _offersDiscount;
        private bool _requiresPlanNumber;
        private bool _isRegularcollection;

        /// <summary>
        /// True for Regular prima collection. False for all other kind of collections
        /// </summary>
        public bool IsRegularCollection
        {
            get { return _isRegularcollection; }
        }

        /// <summary>
        /// True if and only if the new business collection type indicates that 
        /// this is truly a new policy that has never appeared before.
        /// </summary>
        public bool IsBrandNewBusiness { get; private set; }

        #endregion Private state & supporting read-only properties

        #region Public Properties

        /// <summary>
        /// Returns whether or not a plan number is required for this collection
        /// </summary>
        public bool RequiresPlanNumber
        {
            get { return _requiresPlanNumber; }
        }

        /// <summary>
        /// Returns the three character code representing the Payment Mode e.g. PRM
        /// </summary>
        public string Code
        {
            get { return _code; }
        }

        /// <summary>
        /// Returns the Spanish Translation for the Payment Mode e.g. Prima de BELLERO (Primary Paycheck)
        /// </summary>
        public string SpanishTranslation
        {
            get { return _spanishTranslation; }
        }

        public override string ToString()
        {
            return _spanishTranslation;
        }

        /// <summary>
        /// Regular and other business (except PRD) does not get discount
        /// </summary>
        public bool OffersDiscount
        {
            get { return this._offersDiscount; }
        }

        /// <summary>
        /// Compares codes, so any instance with code "DES" counts as a discount.
        /// </summary>
        public bool IsDiscount { get { return Code == Discount.Code; } }

        #endregion Public Properties

        #region Base method overridden

        #region Equality

        /// <summary>
        /// Equality is by Code only; operator == is not overloaded, so == still compares
        /// references. Equals(object) and GetHashCode are not overridden.
        /// </summary>
        public bool Equals(CollectionType other)
        {
            if (other == null) return false;    // We can't be null, because this representation exists
            return Code == other.Code;
        }
        #endregion Equality

        #endregion Base method overridden

    }
}

using System.Collections.Generic;
using System.Linq;

namespace IxbeRo.Domain
{
    /// <summary>
    /// Closed set of non-cash kinds, looked up by integer ID.
    /// </summary>
    public class NonCashOptionType
    {
        #region Supported NonCash types

        /// <summary>
        /// The text is a single space, not empty. Its display label can be replaced with
        /// SetTextforFirstEmptyOption.
        /// </summary>
        public static readonly NonCashOptionType None = new NonCashOptionType(0, " ", false);
        public static readonly NonCashOptionType Check = new NonCashOptionType(1, "Check", true);
        public static readonly NonCashOptionType MoneyOrder = new NonCashOptionType(2, "Money Order", true);
        /// <summary>
        /// ForNewOther is true only for Check and MoneyOrder.
        /// </summary>
        public static readonly NonCashOptionType CreditCard = new NonCashOptionType(3, "Credit Card", false);
        public static readonly NonCashOptionType DebitCard = new NonCashOptionType(4, "Debit Card", false);
        public static readonly NonCashOptionType Check21 = new NonCashOptionType(5, "Check21", false);
        
        static List<NonCashOptionType> nonCashoptiontypeList = new List<NonCashOptionType>() 
        {
            None,
            Check,
            MoneyOrder,
            CreditCard,
            DebitCard,
            Check21
        };
        
        #endregion Supported NonCash types

        #region Static methods

        /// <summary>
        /// Returns all defined 'NonCashOption type' objects
        /// </summary>
        public static System.Collections.Generic.IEnumerable<NonCashOptionType> All { get { return nonCashoptiontypeList.ToArray(); } }

        /// <summary>
        /// Returns null for an unknown ID.
        /// </summary>
        public static NonCashOptionType GetNonCashOptionType(int key)
        {
            return nonCashoptiontypeList.Find(type => type.ID == key);
        }
        #endregion Static methods

        #region Private state and supporting read-only properties

        private int _id;
        private string _text;
        private string _alternativeText;
        private bool _useAlternativeText;
        public readonly bool ForNewOther;

        #endregion Private state and supporting read-only properties

        #region Public Properties

        public int ID { get { return _id; } }
        public string Text { get { return _text; } }

        /// <summary>
        /// Gets/Sets the alternative text for the non-cash option.
        /// </summary>
        public string AlternativeText
        {
            get { return _alternativeText; }
            set { _alternativeText = value; }
        }

        /// <summary>
        /// Whether the AlternativeText should be displayed?
        /// </summary>
        public bool UseAlternativeText
        {
            get { return _useAlternativeText; }
            set { _useAlternativeText = value; }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// With no alternative text, UseAlternativeText stays false.
        /// </summary>
        private NonCashOptionType(int id, string text, bool forNewOther) : this(id, text, string.Empty, forNewOther) { }
        private NonCashOptionType(int id, string text, string alternativeText, bool forNewOther)
        {
            _id = id;
            _text = text;
            _alternativeText = alternativeText;
            ForNewOther = forNewOther;

            if (!string.IsNullOrEmpty(alternativeText))
                _useAlternativeText = true;
        }

        /// <summary>
        /// The public parameterless constructor leaves ID 0 and Text null, so the new object shares
        /// None's ID but is a different instance.
        /// </summary>
        public NonCashOptionType() { }

        #endregion Constructors

        #region Base methods overridden

        public override string ToString()
        {
            if (!_useAlternativeText)
                return _text;
            return _alternativeText;
        }

        #endregion Base methods overridden

        /// <summary>
        /// Changes the shared None instance, so the label changes everywhere it is shown. Passing
        /// an empty text restores the original label.
        /// </summary>
        public static void SetTextforFirstEmptyOption(string text)
        {
            NonCashOptionType.None.AlternativeText = text;
            NonCashOptionType.None.UseAlternativeText = !string.IsNullOrEmpty(text);
        }
    }

}

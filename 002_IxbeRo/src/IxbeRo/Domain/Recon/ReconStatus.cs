using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeRo.Domain.Recon
{
    public class ReconStatus : IEquatable<ReconStatus>
    {
        /// <summary>
        /// StatusList is declared first because static fields are set up in text order, and each
        /// constructor adds itself to this list; moving it lower would make the list null while the
        /// statuses are built.
        /// </summary>
        public static readonly List<ReconStatus> StatusList = new List<ReconStatus>();
        public static readonly ReconStatus All = new ReconStatus("All", 0, String.Empty);
        /// <summary>
        /// Actual and Arrears split on the original DLP multiplier: below 2 is Actual, 2 or more is
        /// Arrears. The condition is built from the table-qualified column name.
        /// </summary>
        public static readonly ReconStatus Actual = new ReconStatus("Actual", 1, OriginalDLPMultColumn + "< 2");
        public static readonly ReconStatus Arrears = new ReconStatus("Arrears", 2, OriginalDLPMultColumn + ">= 2");
        /// <summary>
        /// These statuses filter other-business rows by collection type code, not policy rows.
        /// </summary>
        public static readonly ReconStatus PolicyDuplicate = new ReconStatus("DuplicadoPoliza", 3,
                                                                             GetOtherBusinessCondition(
                                                                                 CollectionType.PolicyDuplicate));
        public static readonly ReconStatus WeeklyPremium = new ReconStatus("WeeklyPrima", 4,
                                                                           GetOtherBusinessCondition(
                                                                               CollectionType.WeeklyPremium));

        /// <summary>
        /// The index values skip 5 to 7, so Index is not a position in StatusList.
        /// </summary>
        public static readonly ReconStatus
            OtherDistrictPremium = new ReconStatus("Prima Otros Debitos/Distritos", 8,
                                                                               GetOtherBusinessCondition(
                                                                                   CollectionType.OtherDistrictPremium));

        public static readonly ReconStatus NewBusiness = new ReconStatus("Nuevo Negocio", 9,
                                                                         GetOtherBusinessCondition(
                                                                             CollectionType.NewBusiness));
        public static readonly ReconStatus Misc = new ReconStatus("Misc.", 10,
                                                                  GetOtherBusinessCondition(CollectionType.Misc));

        public static readonly ReconStatus Reinstal = new ReconStatus("Reinstal", 11,
                                                                      GetOtherBusinessCondition(
                                                                          CollectionType.Reinstal));
        public static readonly ReconStatus
            SROPayment = new ReconStatus("SRO Payment", 12, GetOtherBusinessCondition(CollectionType.SroPayment));
        public static readonly ReconStatus
            SRONewBusiness = new ReconStatus("SRO New Business", 13,
                                             GetOtherBusinessCondition(CollectionType.SroNewBusiness));

        String _text;
        Int32 _index;
        String _condition;
        /// <summary>
        /// A cache for the qualified column name; it is built the first time a static field asks
        /// for it while the class is being set up.
        /// </summary>
        static String _originalDLPCol;

        private ReconStatus(String text, Int32 index, String condition)
        {
            _text = text;
            _index = index;
            _condition = condition;
            StatusList.Add(this);
        }

        /// <summary>
        /// Matches the display text without regard to case and returns null when nothing matches; a
        /// null text throws.
        /// </summary>
        public static ReconStatus GetStatus(String text)
        {
            return StatusList.FirstOrDefault(s => s.Text.ToUpper().Equals(text.ToUpper()));
        }

        /// <summary>
        /// True for All and every other-business status; false only for Actual and Arrears.
        /// </summary>
        public Boolean IsNewAndOtherCompatibleStatus
        {
            get { return !Equals(Actual) && !Equals(Arrears); }
        }

        /// <summary>
        /// All appears in both groups, so it applies to regular and other-business collections
        /// alike.
        /// </summary>
        public Boolean IsRegularCollectionCompatibleStatus
        {
            get { return Equals(All) || Equals(Actual) || Equals(Arrears); }
        }

        public Boolean IsReconCriteriaApplicable(Boolean isForRegularCollection)
        {
            return isForRegularCollection ? IsRegularCollectionCompatibleStatus : IsNewAndOtherCompatibleStatus;
        }

        public override String ToString()
        {
            return _text;
        }

        public String Text
        {
            get { return _text; }
        }

        public Int32 Index
        {
            get { return _index; }
        }

        public String Condition
        {
            get { return _condition; }
        }

        static String GetOtherBusinessCondition(CollectionType type)
        {
            // The stored column is trimmed before the compare, so padded codes still match; the
            // code is put straight into the SQL text.
            return String.Format("trim({0})='{1}' ", OtherBusinessTable.Columns.CollectionType.Name, type.Code);
        }

        private static String OriginalDLPMultColumn
        {
            get
            {
                // Builds "table.column" once and reuses it for later calls.
                if (String.IsNullOrEmpty(_originalDLPCol))
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder(PolicyTable.TableName);
                    builder.Append(".");
                    builder.Append(PolicyTable.Columns.OrigDLPMult.Name);
                    _originalDLPCol = builder.ToString();
                }
                return _originalDLPCol;
            }
        }

        #region Implementation of IEquatable<ReconStatus>
        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the other parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public Boolean Equals(ReconStatus other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Two statuses are equal when both their text and their index match. GetHashCode and
            // Equals(object) are not overridden, so hashed collections still compare by reference.
            return Text == other.Text && Index == other.Index;
        }
        #endregion
    }
}

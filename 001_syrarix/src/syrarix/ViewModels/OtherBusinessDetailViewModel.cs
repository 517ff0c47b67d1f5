using System;
using System.Collections.Generic;
using System.Linq;
using SyraRix.Utils.IntentFilters;
using IxbeRo.Domain;
using PelvoFen.Domain.NewOther;
using PelvoFen.Services.NewOther;

namespace SyraRix.ViewModels
{
    public class OtherBusinessDetailViewModel : BaseViewModel, IViewModel
    {
        public const string IdCardCaptureTag = "image_id_card";
        public const string OtherImageTag = "other_image_1";

        public Action<NonRegularTransaction> OnCancelTransaction;
        private readonly MoneyViewModel _premiumVM;
        private bool _isModeSet;
        private readonly NewOtherMode[] _modes;
        private readonly CollectionType[] _types;
        private readonly CollectionType _newBusiness;
        private readonly NewOtherDetailSavable _newOtherDetailSaveable;

        public event Action ReadyToClose;
        public event Action NonWriteableTextFieldsUpdated;
        public event Action<bool> ShowDialogFor;

        public INumbersOnly NumbersOnlyFilter { get; private set; }
        public IDecimalsOnly DecimalsOnlyFilter { get; private set; }
        public IPersonNameInputFilter PersonNameFilter { get; private set; }
        public ICharactersAndNumbersOnlyInputFilter AlphaNumericFilter { get; private set; }
        public Dictionary<string, string> ImageData { get; private set; }
        public Action SaveApplication { get; set; }

        public string GetImageData(string key)
        {
            if (!ImageData.ContainsKey(key)) return null;

            return ImageData[key];
        }

        public int PersonNameMaxLength
        {
            get { return 50; }
        }

        public int PolicyNumberMaxLength
        {
            get { return 12; }
        }

        public int PolicyPlanMaxLength
        {
            get { return 5; }
        }

        public bool IsNewBusiness { get; set; }

        public string AgentNumber
        {
            get { return Txn.AgentNumber; }
        }

        public Money Total
        {
            get { return Txn.Amount; }
        }

        public Money Discount
        {
            get { return Txn.Discount; }
        }

        /// <summary>
        /// A transaction that is not an insert is shown read-only, and its only action is to void
        /// it.
        /// </summary>
        public bool ReadOnly
        {
            get { return !_newOtherDetailSaveable.IsInsert; }
        }

        public string SaveCancelButtonText
        {
            get { return ReadOnly ? "Void" : "Collect"; }
        }

        public string Phone
        {
            get { return Txn.PhoneNumber; }
            set { Txn.PhoneNumber = value; }
        }

        public string Name
        {
            get { return Txn.Name; }
            set { Txn.Name = value; }
        }

        public string Plan
        {
            get { return Txn.PolicyPlan; }
            set { Txn.PolicyPlan = value; }
        }

        public string AppOrPolicy
        {
            get { return Txn.AppOrPolicy; }
            set { Txn.SetAppOrPolicyNumber(value); }
        }

        public string AppOrPolicyHeader
        {
            get { return Txn.AppOrPolicy_Header; }
        }

        public IEnumerable<string> MonthsOptions
        {
            get { return Enumerable.Range(1, 12).Select(i => i.ToString()); }
        }

        public int Months
        {
            get { return Txn.PremiumMult; }
            set
            {
                Txn.PremiumMult = value;
                OnValuesUpdated();
            }
        }

        public string Premium
        {
            get { return _premiumVM.Amount; }
            set { _premiumVM.Amount = value; }
        }

        public IEnumerable<string> Types { get; private set; }
        /// <summary>
        /// The New Business type is filtered by its ToString text, while Types holds Spanish
        /// translations; the filter relies on the two matching.
        /// </summary>
        public IEnumerable<string> GetApplicableTypes(bool includeNewBusiness)
        {
            if (includeNewBusiness)
            {
                return Types;
            }

            return Types.Where(str => str != CollectionType.NewBusiness.ToString());
        }

        public string Type
        {
            get
            {
                var type = Txn.CollectionType;
                // With no collection type set, the first entry of _types is shown, which is the
                // transaction's own type or None.
                return type != null ? type.SpanishTranslation : _types.First().SpanishTranslation;
            }
            set
            {
                // Throws if the value matches no Spanish translation in _types.
                var type = _types.First(t => t.SpanishTranslation == value);
                Txn.SetCollectionTypeAndUpdateOtherFields(type);
                OnValuesUpdated();
            }
        }

        public IEnumerable<string> Modes { get; private set; }

        public string Mode
        {
            get
            {
                // Until the user picks a mode on a new entry, the cash mode (the one with no
                // non-cash type) is shown whatever the transaction holds.
                if (_isModeSet || ReadOnly)
                {
                    return _modes.First(m => m.NonCashOptionType == NonCashOptionType).Display;
                }
                else
                {
                    return _modes.First(m => m.NonCashOptionType == null).Display;
                }
            }
            set
            {
                _isModeSet = true;
                var mode = _modes.First(m => m.Display == value);

                // Choosing the cash mode clears any non-cash details.
                if (mode.NonCashOptionType == null)
                {
                    Txn.NonCashOption1 = null;
                    OnValuesUpdated();
                }
                else
                {
                    // When a non-cash option already exists only its type changes, keeping the
                    // check number and amount; otherwise a blank option is raised for the details
                    // screen to fill.
                    if (NonCashOptionType != null)
                    {
                        Txn.NonCashOption1.Type = mode.NonCashOptionType;
                        OnValuesUpdated();
                    }
                    else
                    {
                        OnValuesUpdated();
                        OnNeedNonCashOption(new NonCashOption(mode.NonCashOptionType, null, new Money(0)));
                    }
                }
            }
        }

        public event Action<NonCashOption> NeedNonCashOptionDetails;

        private NonCashOptionType NonCashOptionType
        {
            get { return Txn.NonCashOption1 != null ? Txn.NonCashOption1.Type : null; }
        }

        public void SetNonCashOption(NonCashOption opt)
        {
            Txn.NonCashOption1 = opt;
            OnValuesUpdated();
        }

        public bool CanEnterNonCash
        {
            get { return NonCashOptionType != null; }
        }

        /// <summary>
        /// Precondition: CanEnterNonCash must be true, or NonCashOption1 is null here. A copy is
        /// sent so that edits on the details screen do not touch the transaction until
        /// SetNonCashOption is called.
        /// </summary>
        public void EnterNonCash()
        {
            OnNeedNonCashOption(new NonCashOption(
                Txn.NonCashOption1.Type,
                Txn.NonCashOption1.IDNumber,
                Txn.NonCashOption1.Amount));
        }

        private void OnNeedNonCashOption(NonCashOption opt)
        {
            NeedNonCashOptionDetails.RaiseIfNotNull(opt);
        }

        /// <summary>
        /// A read-only transaction is voided without validation; a new one is inserted only if
        /// ValidateInsert passes. Both paths then close the screen.
        /// </summary>
        public void SaveOrCancel()
        {
            if (ReadOnly)
            {
                _newOtherDetailSaveable.Cancel(OnCancelTransaction);
                ReadyToClose.RaiseIfNotNull();
                return;
            }

            if (!ValidateInsert()) return;

            // SaveApplication is handed to Insert as a follow-up action, so it must be set before
            // saving.
            _newOtherDetailSaveable.Insert(new List<Action> {SaveApplication});
            ReadyToClose.RaiseIfNotNull();
        }

        private bool ValidateInsert()
        {
            var errors = new List<string>();

            // Each check adds null when it passes; the blanks are removed below so that only real
            // messages are counted.
            errors.Add(GetMustHaveValueError(AppOrPolicyHeader, AppOrPolicy));
            errors.Add(GetMustHaveValueError("Name", Name));
            errors.Add(GetMustHaveValueError("Phone", Phone));
            errors.Add(GetMustHaveValueError("Plan", Plan));
            errors.Add(GetMustHaveValueError("Mode", Mode));
            errors.Add(_premiumVM.ValidationErrorMessage("Premium", true));
            errors.Add(GetMustHaveValueError("Type", Type));

            // For new business, a photo stored under IdCardCaptureTag is required.
            if (IsNewBusiness)
            {
                string idCardImageData = ImageData.ContainsKey(IdCardCaptureTag) ? ImageData[IdCardCaptureTag] : null;
                errors.Add(GetMustHaveValueError("ID Capture", idCardImageData));
            }

            errors.RemoveAll(string.IsNullOrWhiteSpace);

            if (errors.Count >= 1)
            {
                // The second argument is true when there is more than one error.
                RaiseToast(string.Join(Environment.NewLine, errors), errors.Count >= 2);
            }

            return errors.Count == 0;
        }

        private void OnValuesUpdated()
        {
            NonWriteableTextFieldsUpdated.RaiseIfNotNull();
        }

        private NonRegularTransaction Txn
        {
            get { return _newOtherDetailSaveable.CurrentTxn; }
        }


        public string SaveNewOtherMessage
        {
            get { return "Proceed with Save? "; }
        }

        public string VoidNewOtherMessage
        {
            get { return "This will void the transaction. Proceed? "; }
        }

        public void PromptUserBeforeAction()
        {
            ShowDialogFor.RaiseIfNotNull(!ReadOnly);
        }

        public OtherBusinessDetailViewModel(NewOtherDetailSavable newOtherDetailSaveable,
            INumbersOnly numbersOnlyFilter,
            IDecimalsOnly decimalsOnlyFilter,
            IPersonNameInputFilter personNameInputFilter,
            ICharactersAndNumbersOnlyInputFilter alphaNumericFilter)
        {
            NumbersOnlyFilter = numbersOnlyFilter;
            DecimalsOnlyFilter = decimalsOnlyFilter;
            PersonNameFilter = personNameInputFilter;
            AlphaNumericFilter = alphaNumericFilter;
            _newOtherDetailSaveable = newOtherDetailSaveable;
            _modes = NewOtherMode.All.ToArray();

            // The transaction's current type is placed first so that a stored type outside the
            // other-business list still shows; Distinct keeps it from appearing twice.
            var currentType = Txn.CollectionType ?? CollectionType.None;
            _types = new[] {currentType}
                .Concat(CollectionType.OtherBusinessCollectionTypes)
                .Distinct()
                .ToArray();

            _newBusiness = CollectionType.NewBusiness;

            _premiumVM = new MoneyViewModel(m =>
            {
                Txn.Premium = m;
                OnValuesUpdated();
            });

            // Only an existing transaction preloads its premium; a new one starts with an empty
            // premium field.
            if (ReadOnly)
            {
                _premiumVM.AmountMoney = Txn.Premium;
            }

            Modes = _modes.Select(m => m.Display);
            Types = _types.Select(t => t.SpanishTranslation);
            ImageData = new Dictionary<string, string>();
        }

        private static string GetMustHaveValueError(string fieldName, string value)
        {
            var hasValue = !string.IsNullOrWhiteSpace(value);

            if (hasValue)
            {
                // The phone is checked by length only, so "Phone" must match the field name passed
                // in ValidateInsert exactly.
                if (fieldName == "Phone" && value.Length != 10)
                {
                    return fieldName + " must have 10 digits.";
                }
            }
            else // if no value
            {
                // The ID photo error has its own wording and is matched case-insensitively against
                // "ID Capture".
                if (fieldName.ToLower() == "id capture")
                {
                    return "Photo 1 is Required.";
                }

                return fieldName + " must have a value.";
            }

            return null;
        }

        public void Reset()
        {

            // Reset must not wipe fields on a transaction that is being viewed for voiding.
            if (ReadOnly) return;

            // Each assignment goes through its property setter, so AppOrPolicy goes through
            // SetAppOrPolicyNumber and Premium is reparsed.
            Name =
            Plan =
            AppOrPolicy =
            Premium =
            Phone = string.Empty;

            var type = _types.First();
            Txn.SetCollectionTypeAndUpdateOtherFields(type);
            Txn.PremiumMult = 1;

            _isModeSet = false;
            Txn.NonCashOption1 = null;
            _premiumVM.Amount = "0";
        }

    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using SyraRix.Bundlers;
using IxbeRo.Domain;
using SyraRix.Utils.IntentFilters;
using PelvoFen.Domain.NewOther;

namespace SyraRix.ViewModels
{
    public class NonCashOptionsDetailsViewModel : BaseViewModel
    {
        private readonly NonCashOptionType[] _nonCashTypes;
        private readonly NonCashOptionViewModel[] _options;

        public IDecimalsOnly DecimalsOnlyInputFilter { get; private set; }

        public IEnumerable<NonCashOptionType> NonCashTypes
        {
            get { return _nonCashTypes.ToArray(); }
        }

        public IEnumerable<NonCashOptionViewModel> Options
        {
            get { return _options.ToArray(); }
        }

        public NonCashOptionsDetailsViewModel(NonCashOptionsBundle bundle,
            IDecimalsOnly decimalsOnlyInputFilter)
        {
            DecimalsOnlyInputFilter = decimalsOnlyInputFilter;

            // At most three options from the bundle are shown; any beyond the third are dropped
            // without a message.
            _options =
                bundle
                    .UnBundle()
                    .Take(3)
                    .Select(o => new NonCashOptionViewModel(o))
                    .ToArray();

            var newBusinessNonCashTypes =
                NewOtherMode.All
                    .Where(m => m.NonCashOptionType != null)
                    .Select(m => m.NonCashOptionType);

            // With exactly one option the "None" type is not offered, so that single option must
            // keep a real type; with zero, two or three options "None" comes first and Distinct
            // keeps it from repeating.
            if (_options.Length != 1)
            {
                newBusinessNonCashTypes =
                    new[] {NonCashOptionType.None}
                        .Concat(newBusinessNonCashTypes)
                        .Distinct();
            }

            _nonCashTypes = newBusinessNonCashTypes.ToArray();
        }

        public event Action<IEnumerable<NonCashOption>> DoneWithOptions;

        /// <summary>
        /// DoneWithOptions is raised only when every non-"None" option passes; otherwise the errors
        /// go to a toast, joined one per line.
        /// </summary>
        public void Save()
        {
            List<string> validationErrors;
            NonCashOptionViewModel[] readyOptions;
            Validate(out validationErrors, out readyOptions);

            if (validationErrors.Count == 0)
            {
                DoneWithOptions.RaiseIfNotNull(readyOptions.Select(o => o.Option));
                return;
            }

            RaiseToast(
                string.Join(Environment.NewLine, validationErrors.ToArray()),
                validationErrors.Count > 1);
        }

        private void Validate(out List<string> validationErrors, out NonCashOptionViewModel[] readyOptions)
        {
            validationErrors = new List<string>();

            var optionNumber = 1;

            // Options left at "None" are skipped, so they are neither validated nor passed on by
            // Save.
            readyOptions =
                Options
                    .Where(opt => opt.Option.Type != NonCashOptionType.None)
                    .ToArray();

            foreach (var opt in readyOptions)
            {
                // The number in each message counts only the options that passed the "None"
                // filter, so it can differ from the on-screen slot.
                var error = "Option " + optionNumber;

                if (!opt.AmountModel.IsValid)
                {
                    validationErrors.Add(error + ": Invalid amount: " + opt.Amount);
                }
                else if (opt.Option.Amount.Amount <= 0)
                {
                    validationErrors.Add(error
                        + ": Invalid amount (must be greater than zero): "
                        + opt.Amount);
                }

                if (string.IsNullOrWhiteSpace(opt.Option.IDNumber))
                {
                    validationErrors.Add(error + ": Invalid Check #: Empty");
                }

                optionNumber++;
            }
        }
    }

    public class NonCashOptionViewModel
    {
        public readonly NonCashOption Option;
        public readonly MoneyViewModel AmountModel;

        public NonCashOptionViewModel(NonCashOption opt)
        {
            Option = opt;

            // The callback writes each parsed amount back into the shared NonCashOption, so edits
            // reach the caller's object directly.
            AmountModel = new MoneyViewModel(m => { Option.Amount = m; });
            AmountModel.AmountMoney = Option.Amount;
        }

        public string Amount
        {
            get
            {
                // Shows the zero Money text while the amount model holds no parsed value.
                return AmountModel.AmountMoney == null
                    ? new Money(0).ToString()
                    : AmountModel.AmountMoney.Value.Amount.ToString();
            }
            set { AmountModel.Amount = value; }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using SyraRix.Bundlers;
using IxbeRo.Domain;

namespace SyraRix.ViewModels
{
    /// <summary>
    /// Every change to months or non-cash options reruns the calculator and then raises
    /// NonWriteableTextFieldsUpdated, so the read-only totals can be redrawn.
    /// </summary>
    public class PolicyCollectionViewModel : BaseViewModel
    {
        readonly NonCashHelper _nonCashHelper;
        readonly RegularPaymentCalculator _calculator;
        readonly PolicyViewModel _policyViewModel;
        public NonCashHelper NonCashHelper { get { return _nonCashHelper; } }
        public PolicyViewModel PolicyViewModel { get { return _policyViewModel; } }

        public event System.Action ReadyToClose;
        public event System.Action NonWriteableTextFieldsUpdated;

        public PolicyCollectionViewModel(
            PolicyViewModelBundler policyViewModelBundler,
            NonCashHelper nonCashHelper,
            RegularPaymentCalculator calculator
        )
        {
            _nonCashHelper = nonCashHelper;
            _calculator = calculator;
            _policyViewModel = policyViewModelBundler.UnBundle();
        }

        public string PremiumString { get { return _policyViewModel.Policy.Premium.ToString(); } }
        public string CollectedString { get { return _policyViewModel.Policy.TotalCollected.ToString(); } }
        public string DiscountString { get { return _calculator.Discount.ToString(); } }
        public string NonCashTotalString { get { return _calculator.NonCashTotal.ToString(); } }
        public string DiffString { get { return _calculator.AmountToPayInCash.ToString(); } }
        
        public IEnumerable<string> MonthsOptions 
        {
            get
            {
                // Enumerable.Range throws if MaxDLPMult is negative; zero gives an empty list.
                var maxMonths = _policyViewModel.MaxDLPMult;
                return Enumerable.Range(1, maxMonths).Select(month => month.ToString());
            }
        }
        public string SumString { get { return _calculator.Sum.ToString(); } }

        public int Months {
            get { return _policyViewModel.MonthsToPay; }
            set {
                _policyViewModel.MonthsToPay = value;
                UpdateValuesAndPublishUIRefeshRequest();
            }
        }

        public List<NonCashOption> NonCashOptions
        {
            get
            {
                // Runs on every read, so the option list is set up again each time before it is
                // returned.
                _nonCashHelper.SetupThreeNonCashOptions(_policyViewModel.NonCashOptions);
                return _policyViewModel.NonCashOptions;
            }
            set
            {
                _policyViewModel.NonCashOptions = value;
                // UpdateValues recomputes this total too, so this line is repeated work that
                // leaves the result unchanged.
                _calculator.NonCashTotal = GetPolicyNonCashTotal();
                UpdateValuesAndPublishUIRefeshRequest();
            }
        }

        Money GetPolicyNonCashTotal()
        {
            return _nonCashHelper.GetNonCashTotal(new [] { _policyViewModel.NonCashOptions });
        }

        public void Reset()
        {
            // Resets months to the minimum, not to 1. Each non-cash option object is cleared in
            // place rather than removed.
            _policyViewModel.MonthsToPay = _policyViewModel.MinDLPMult;
            _calculator.NonCashTotal = new Money(0.0f);
            _policyViewModel.NonCashOptions.ForEach(nc =>
            {
                nc.Amount = new Money(0.0f);
                nc.IDNumber = string.Empty;
                nc.Type = NonCashOptionType.None;
            });

            UpdateValuesAndPublishUIRefeshRequest();
        }

        void UpdateValuesAndPublishUIRefeshRequest()
        {
            UpdateValues();

            NonWriteableTextFieldsUpdated.RaiseIfNotNull();
        }

        void UpdateValues()
        {
            // The calculator always covers just this one policy, for the selected months.
            _calculator.SelectedPolicyDurations = new []{
                new PolicyPayment {
                    Policy = _policyViewModel.Policy,
                    Months = _policyViewModel.MonthsToPay
                }
            };

            // The non-cash total must be set before Calculate, because Sum and AmountToPayInCash
            // are derived from it.
            _calculator.NonCashTotal = GetPolicyNonCashTotal();
            _calculator.Calculate();
        }
    }
}

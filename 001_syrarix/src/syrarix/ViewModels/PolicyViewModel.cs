/*
 * Wraps a Policy for display with its page number, position index, a selected flag and a list of
 * non-cash options. Months to pay is not stored here but read from and written to the wrapped
 * Policy, so setting it changes that policy. The options list is handed to a NonCashHelper on
 * every read. Reset and Set restore or copy the selection, options and months from another
 * instance.
 */
using System;
using System.Collections.Generic;
using IxbeRo.Domain;

namespace SyraRix.ViewModels
{
    public class PolicyViewModel : IEquatable<PolicyViewModel>
    {
        #region Initializers
        public PolicyViewModel(Policy policy, int pageNumber, int index, NonCashHelper nonCashHelper)
        {
            _nonCashHelper = nonCashHelper;
            Policy = policy;
            PageNumber = pageNumber;
            Index = index;
            // Runs after Policy is assigned, because the setter calls SetNewDLP on it; this starts
            // the policy at its minimum multiple.
            MonthsToPay = policy.MinDLPMult;
            Selected = true;
            _nonCashOptions = new List<NonCashOption>(3); 
        }
        #endregion

        #region private fields
        private readonly NonCashHelper _nonCashHelper;
        private List<NonCashOption> _nonCashOptions;

        #endregion

        #region Public properties
        public int PageNumber { get; private set; }

        public Policy Policy { get; private set; }

        public int Index { get; private set; }

        public int MonthsToPay
        {
            get { return Policy.NewDLPMult;  }
            set {
                Policy.SetNewDLP(value);
            }
        }

        public bool Selected { get; set; }
        
        #region Methods

        public void Reset()
        {
            Selected = false;
            MonthsToPay = Policy.MinDLPMult;
            _nonCashOptions.Clear();
        }

        public void Set(PolicyViewModel policyViewModel)
        {
            if (policyViewModel == null)
                return;
            Selected = policyViewModel.Selected;
            // Copies the list reference, so both instances share one list afterward; reading the
            // other's property first runs its helper setup.
            NonCashOptions = policyViewModel.NonCashOptions;
            MonthsToPay = policyViewModel.MonthsToPay;
        }
        #endregion

        #region Overrides

        public override bool Equals(Object obj)
        {
            return Equals(obj as PolicyViewModel);
        }

        public override int GetHashCode()
        {
            // Uses only number and plan, both of which Equals also compares, so equal instances
            // hash alike; for example, number A1 and plan B hash the string A1B.
            return string.Format("{0}{1}", Policy.PolicyNumber, Policy.PolicyPlan).GetHashCode();
        }

        #endregion

        #region IEquatable implementation

        public bool Equals(PolicyViewModel other)
        {
            if (other == null)
            {
                return false;
            }
            return PageNumber == other.PageNumber && Policy.PolicyNumber == other.Policy.PolicyNumber && Policy.PolicyPlan == other.Policy.PolicyPlan && Index == other.Index;
        }


        #endregion
        #endregion


        #region Private methods

        private void SetupThreeNonCashOptions()
        {
            _nonCashHelper.SetupThreeNonCashOptions(_nonCashOptions);
        }

        #endregion

        #region Public properties
        public List<NonCashOption> NonCashOptions
        {
            get
            {
                // Each read passes the current list to the helper before returning it.
                SetupThreeNonCashOptions();
                return _nonCashOptions;
            }
            set { _nonCashOptions = value; }
        } 

        public bool IsLife
        {
            get { return Policy.IsLife;}
        }

        public int MaxDLPMult
        {
            get { return Policy.MaxDLPMult; }
        }

        public bool IsAuto
        {
            get { return Policy.IsAuto; }
        }

        public int MinDLPMult
        {
            get { return Policy.MinDLPMult; }
        }
        #endregion

        public bool CanBePaid
        {
            // A minimum multiple of zero or less means false.
            get { return MinDLPMult > 0; }
        }
    }
}

using System.Linq;
using Android.Content;
using SyraRix.ViewModels;
using IxbeRo.Domain;

namespace SyraRix.Bundlers
{
    /// <summary>
    /// Writes the view model fields and then delegates to the policy and non-cash bundlers. All of
    /// them share one intent, so their key names must not collide.
    /// </summary>
    public class PolicyViewModelBundler : IBundler<PolicyViewModel>
    {
        private readonly Intent _intent;
        private readonly PolicyBundler _policyBundler;
        private readonly NonCashOptionsBundle _nonCashOptionsBundler;
        private readonly NonCashHelper _nonCashHelper;
        public PolicyViewModelBundler(Intent intent, PolicyBundler policyBundler, NonCashOptionsBundle nonCashOptionsBundler, NonCashHelper nonCashHelper)
        {
            _intent = intent;
            _policyBundler = policyBundler;
            _nonCashOptionsBundler = nonCashOptionsBundler;
            _nonCashHelper = nonCashHelper;
        }

        public void Bundle(PolicyViewModel options)
        {
            _intent.PutExtra("Index", options.Index);
            _intent.PutExtra("Selected", options.Selected);
            _intent.PutExtra("MonthsToPay", options.MonthsToPay);
            // This uses the same "PageNumber" key as PageAndAgentNumberBundler and
            // SearchCriteriaBundler, so they must not share an intent.
            _intent.PutExtra("PageNumber", options.PageNumber);
            _policyBundler.Bundle(options.Policy);
            _nonCashOptionsBundler.Bundle(options.NonCashOptions);
        }

        public PolicyViewModel UnBundle()
        {
            var index = _intent.GetIntExtra("Index", -1);
            var months = _intent.GetIntExtra("MonthsToPay", -1);
            var page = _intent.GetIntExtra("PageNumber", -1);
            var selected = _intent.GetBooleanExtra("Selected", false);
            var policy = _policyBundler.UnBundle();
            var nonCassOptions = _nonCashOptionsBundler.UnBundle();
            return new PolicyViewModel(policy, page, index, _nonCashHelper)
            {
                Selected = selected,
                NonCashOptions = nonCassOptions.ToList(),
                MonthsToPay = months
            };
        }
    }
}

using Android.Content;
using IxbeRo.Domain;

namespace SyraRix.Bundlers
{
    /// <summary>
    /// Copies a ClientInfoResult into Intent extras and reads it back. The key names must match on
    /// both sides.
    /// </summary>
    internal class ClientInfoResultBundler : IBundler<ClientInfoResult>
    {
        private readonly Intent _intent;

        public ClientInfoResultBundler(Intent intent)
        {
            _intent = intent;
        }

        public void Bundle(ClientInfoResult options)
        {
            _intent.PutExtra("PolicyNumber", options.PolicyNumber);
            _intent.PutExtra("PolicyPlan", options.PolicyPlan);
            _intent.PutExtra("PolicyPayDay", options.PolicyPayDay);
            _intent.PutExtra("UpdateEntirePage", options.UpdateEntirePage);
            _intent.PutExtra("PageID", options.PageID);
        }

        public ClientInfoResult UnBundle()
        {
            var policyNumber = _intent.GetStringExtra("PolicyNumber");
            var policyPlan = _intent.GetStringExtra("PolicyPlan");
            // PolicyPayDay defaults to 1 when missing, and PageID defaults to -1.
            var payday = _intent.GetIntExtra("PolicyPayDay", 1);
            var updateEntire = _intent.GetBooleanExtra("UpdateEntirePage", false);
            var pageId = _intent.GetIntExtra("PageID", -1);

            return new ClientInfoResult(policyNumber, policyPlan, payday, updateEntire, pageId);
        }
    }
}

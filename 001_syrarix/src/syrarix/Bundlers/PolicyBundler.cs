using System;
using Android.Content;
using IxbeRo.Domain;

namespace SyraRix.Bundlers
{
    public class PolicyBundler : IBundler<Policy>
    {
        private readonly Intent _intent;
        /// <summary>
        /// The policy type is stored as its int value. It reads back as 0 when the key is missing.
        /// </summary>
        private const string POLICY_TYPE = "Policy.PolicyType";

        public PolicyBundler(Intent intent)
        {
            _intent = intent;
        }

        public void Bundle(Policy options)
        {
            _intent.PutExtra("Policy.PolicyNumber", options.PolicyNumber);
            _intent.PutExtra("Policy.PolicyPlan", options.PolicyPlan);
            _intent.PutExtra("Policy.PolicyID", options.PolicyID);
            _intent.PutExtra("Policy.Premium", options.Premium.Amount);
            _intent.PutExtra("Policy.TotalCollected.Amount", options.TotalCollected.Amount);
            _intent.PutExtra("Policy.InsuredDetails.FirstName", options.InsuredDetails.FirstName);
            _intent.PutExtra("Policy.InsuredDetails.LastName", options.InsuredDetails.LastName);
            _intent.PutExtra("Policy.InsuredDetails.Phone", options.InsuredDetails.Phone);
            _intent.PutExtra(POLICY_TYPE, (int)options.PolicyType);
            _intent.PutExtra("Policy.AgentNumber", options.AgentNumber);
            _intent.PutExtra("Policy.CurDLPMult", options.CurDLPMult);
            // Both DLP dates travel as strings and are re-parsed with DateTime.Parse. That parse
            // uses the current culture and throws when the key is missing.
            _intent.PutExtra("Policy.DLP", options.DLP.ToString());
            _intent.PutExtra("Policy.EftIndicator", options.EftIndicator);
            _intent.PutExtra("Policy.IsPage", options.IsPage);
            _intent.PutExtra("Policy.LastIssue", options.LastIssue);
            _intent.PutExtra("Policy.NewDLP", options.NewDLP.ToString());
            _intent.PutExtra("Policy.NewDLPMult", options.NewDLPMult);
            _intent.PutExtra("Policy.OrigDLPMult", options.OrigDLPMult);
            _intent.PutExtra("Policy.PageID", options.PageID);
            _intent.PutExtra("Policy.PayDay", (sbyte)options.PayDay);
            _intent.PutExtra("Policy.PDUpdated", options.PDUpdated);
            _intent.PutExtra("Policy.FaceAmount", options.FaceAmount.Amount);
        }

        public Policy UnBundle()
        {
            var firstName = _intent.GetStringExtra("Policy.InsuredDetails.FirstName");
            var lastName = _intent.GetStringExtra("Policy.InsuredDetails.LastName");
            var phone = _intent.GetStringExtra("Policy.InsuredDetails.Phone");
            var insured = new InsuredDetails(firstName, lastName, phone);
            var agentNumber = _intent.GetStringExtra("Policy.AgentNumber");
            var curMult = _intent.GetIntExtra("Policy.CurDLPMult", -1);
            var dlp = DateTime.Parse(_intent.GetStringExtra("Policy.DLP"));
            var eft = _intent.GetBooleanExtra("Policy.EftIndicator", false);
            var isPage = _intent.GetBooleanExtra("Policy.IsPage", false);
            var lastIssue = _intent.GetBooleanExtra("Policy.LastIssue", false);
            var type = (PolicyType)_intent.GetIntExtra(POLICY_TYPE, 0);
            var newDLP = DateTime.Parse(_intent.GetStringExtra("Policy.NewDLP"));
            var newMult = _intent.GetIntExtra("Policy.NewDLPMult", -1);
            var origMult = _intent.GetIntExtra("Policy.OrigDLPMult", -1);
            var pageId = _intent.GetIntExtra("Policy.PageID", -1);
            var policyNumber = _intent.GetStringExtra("Policy.PolicyNumber");
            var policyPlan = _intent.GetStringExtra("Policy.PolicyPlan");
            var policyId = _intent.GetIntExtra("Policy.PolicyID", -1);
            // Missing amounts read back as -1 and missing ids read back as -1.
            var premium = _intent.GetFloatExtra("Policy.Premium", -1.0f);
            var totalCollected = _intent.GetFloatExtra("Policy.TotalCollected.Amount", -1.0f);
            byte payDay;
            try
            {
                // PayDay is read as a byte. If it was stored as another type, the read can fail,
                // and the catch then falls back to 0.
                payDay = (byte)_intent.GetByteExtra("Policy.PayDay", (sbyte)0);
            }
            catch
            {
                payDay = 0;
            }
            var pdUpdated = _intent.GetBooleanExtra("Policy.PDUpdated", false);
            var faceAmount = _intent.GetFloatExtra("Policy.FaceAmount", -1.0f);

            var policy = new Policy(policyId, pageId, policyNumber, policyPlan, 
                new Money(premium), dlp, insured, eft, isPage, origMult,
                curMult, agentNumber, lastIssue, payDay, pdUpdated, new Money(faceAmount), type) {TotalCollected = new Money(totalCollected),};
            // NewDLPMult is applied through SetNewDLP, not through the constructor.
            policy.SetNewDLP(newMult);
            return policy;
        }
    }
}

using Android.Content;
using IxbeRo.Domain;

namespace SyraRix.Bundlers
{
    /// <summary>
    /// Both directions cast to AgentPage. Bundle throws for any other BasicAgentPage.
    /// </summary>
    public class PageAndAgentNumberBundler : IBundler<BasicAgentPage>
    {
        private readonly Intent _intent;

        public PageAndAgentNumberBundler(Intent intent)
        {
            _intent = intent;
        }

        public void Bundle(BasicAgentPage options)
        {
            _intent.PutExtra("PageNumber", ((AgentPage)options).PageNumber);
            _intent.PutExtra("AgentNumber", ((AgentPage)options).AgentNumber);
        }

        public BasicAgentPage UnBundle()
        {
            var pageNumber = _intent.GetIntExtra("PageNumber", -1);
            return new BasicAgentPage(_intent.GetStringExtra("AgentNumber"), pageNumber);
        }
    }
}

using SyraRix.ViewModels;
using IxbeRo.Repositories;

namespace SyraRix
{
    /// <summary>
    /// Only exposes the repository that the activity queries for new-business payments.
    /// </summary>
    public class CollectionsHealthViewModel : BaseViewModel
    {
        readonly NonRegularTransactionRepository newBizRepo; 
        public NonRegularTransactionRepository NewBizRepo { get { return newBizRepo; } }

        public CollectionsHealthViewModel(NonRegularTransactionRepository newBizRepo)
        {
            this.newBizRepo = newBizRepo;
        }
    }
}

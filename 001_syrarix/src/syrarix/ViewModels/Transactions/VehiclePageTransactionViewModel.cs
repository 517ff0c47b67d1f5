namespace SyraRix.ViewModels.Transactions
{
    using IxbeRo.Domain;

    /// <summary>
    /// Page entry for a vehicle transaction, which has only one non-cash option.
    /// </summary>
    public class VehiclePageTransactionViewModel : BasePageTransactionViewModel<NonRegularTransaction>
    {
        public VehiclePageTransactionViewModel(NonRegularTransaction model, int index) : base(model, index)
        {
        }

        public override bool IsAuto
        {
            get
            {
                return true;
            }
        }

        public override string CollectingAgent
        {
            get
            {
                // The collecting agent is taken from the transaction's AgentNumber field.
                return Model.AgentNumber;
            }
        }

        public override NonCashOption NonCashOption1
        {
            get
            {
                return Model.NonCashOption1;
            }
        }

        public override NonCashOption NonCashOption2
        {
            get
            {
                return null;
            }
        }

        public override NonCashOption NonCashOption3
        {
            get
            {
                return null;
            }
        }

        public override Money NonCashTotal
        {
            get
            {
                // With no option the total is zero; otherwise it is that option's amount.
                if(NonCashOption1 == null)
                {
                    return new Money(0.0f);
                }
                return NonCashOption1.Amount;
            }
        }
    }
}

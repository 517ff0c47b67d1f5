namespace SyraRix.ViewModels.Transactions
{
    using IxbeRo.Domain;

    /// <summary>
    /// Page entry for a life transaction, which can carry up to three non-cash options.
    /// </summary>
    public class RegularPageTransactionViewModel : BasePageTransactionViewModel<Transaction>
    {
        private Money? _nonCashTotal;

        public RegularPageTransactionViewModel(Transaction model, int index)
            : base(model, index)
        {
        }

        public override bool IsAuto
        {
            get
            {
                return false;
            }
        }

        public override string CollectingAgent
        {
            get
            {
                return Model.CollectingAgent;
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
                return Model.NonCashOption2;
            }
        }

        public override NonCashOption NonCashOption3
        {
            get
            {
                return Model.NonCashOption3;
            }
        }

        public override Money NonCashTotal
        {
            get
            {
                // The total is worked out once and cached, so later changes to the model's options
                // are not reflected.
                if(_nonCashTotal.HasValue)
                {
                    return _nonCashTotal.Value;
                }

                _nonCashTotal = new Money(0.0f);
                if(!Model.HasNonCashOptions)
                {
                    return _nonCashTotal.Value;
                }

                // Example: options of 10.00 and 5.50 give a total of 15.50.
                var total = new Money(0.0f);
                foreach(var nonCashOption in Model.GetNonCashOptions())
                {
                    total = total.Add(nonCashOption.Amount);
                }
                _nonCashTotal = total;
                return _nonCashTotal.Value;
            }
        }
    }
}

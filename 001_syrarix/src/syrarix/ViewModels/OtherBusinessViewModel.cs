using System;
using System.Collections.Generic;
using SyraRix.Bundlers;
using IxbeRo.Domain;
using IxbeRo.Repositories;

namespace SyraRix.ViewModels
{
    public class OtherBusinessViewModel : BaseViewModel
    {
        private readonly NonRegularTransactionRepository _repo;

        public OtherBusinessViewModel(NonRegularTransactionRepository repo)
        {
            _repo = repo;
        }

        public event Action<int?, CollectionType> ReadyToNavigateToDetailsWithID;
        public event Action TransactionsChanged;

        public void OnDetailsResult()
        {
            TransactionsChanged.RaiseIfNotNull();
        }

        /// <summary>
        /// A null transaction means "create new": the ID and the collection type are both sent as
        /// null.
        /// </summary>
        public void View(NonRegularTransaction txn)
        {
            ReadyToNavigateToDetailsWithID.RaiseIfNotNull(txn == null ? null : (int?) txn.TransactionID,
                txn == null ? null : txn.CollectionType);
        }

        public void CreateNewOther()
        {
            View(null);
        }

        /// <summary>
        /// Reads from the repository on every call; nothing is cached here.
        /// </summary>
        public IEnumerable<NonRegularTransaction> GetAllNewOther()
        {
            return _repo.GetNonPageTransactionsDoneSoFar();
        }

    }
}

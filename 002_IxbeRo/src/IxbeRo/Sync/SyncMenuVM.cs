using System;

namespace IxbeRo.Sync
{
	public class SyncMenuVM
	{
		private bool locaDbExists;
		private Action<SyncStrategy> _implement;
		public SyncMenuVM(bool localDbExists, Action<SyncStrategy> strategyAction)
		{
			locaDbExists = localDbExists;
			_implement = strategyAction;
		}
		/// <summary>
		/// Sync and refresh both depend only on whether the local database existed at construction.
		/// </summary>
		public bool SyncPossible {
			get { return locaDbExists; }
		}
		public bool RefreshPossible {
			get { return locaDbExists; }
		}
        public void SyncStrategyChosen(SyncStrategy strategy)
        {
            // With no action supplied, choosing a strategy does nothing.
            if (_implement != null)
            {
                _implement(strategy);
            }
        }
	}
}

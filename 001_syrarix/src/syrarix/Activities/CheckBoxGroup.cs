using System;
using Android.Widget;

namespace SyraRix.Activities
{
	/// <summary>
	/// Makes (multiple) checkboxes act like radio buttons.
	/// </summary>
	public class CheckBoxGroup
	{
		public event Action SelectionClear;

		/// <summary>
		/// Unchecking the current item raises SelectionClear. Checking another item records it
		/// first, then unchecks the old one, so the re-entrant handler finds it is no longer the
		/// selected item and does not raise SelectionClear.
		/// </summary>
		public void AddItem(CheckBox item, Action onItemSelected = null)
		{
			item.CheckedChange += (s, e) =>
				{
					if (item == _selectedItem)
					{
						SelectionClear.RaiseIfNotNull();
						_selectedItem = null;
					}

					if (e.IsChecked)
					{
						onItemSelected.RaiseIfNotNull();

						var temp = _selectedItem;
						_selectedItem = item;

						if (temp != null)
							temp.Checked = false;
					}
				};
		}

		private CheckBox _selectedItem;
	}
}

using System;
using IxbeRo.Domain;

namespace SyraRix.ViewModels
{
	/// <summary>
	/// Binds a text amount to a Money value and pushes every parsable entry to the model through
	/// the callback.
	/// </summary>
	public class MoneyViewModel
	{
		private readonly Action<Money> _setOnModel;

		public MoneyViewModel(Action<Money> setOnModel)
		{
			_setOnModel = setOnModel;
		}

		private string _amount;
		public string Amount
		{
			set
			{
				_amount = value;
				var money = this.AmountMoney; 
				// Unparsable text is stored but never reaches the model.
				if(money != null)
				{
					_setOnModel((Money)money);
				}
			}
			get { return _amount; }
		}

		public Money? AmountMoney 
		{
			set 
			{
				if(value != null)
				{
					// Skips writing when the text already matches, so a value set from the model
					// does not echo back through the callback.
					if(value.Value.ToString() == this.Amount)
					{
						return;
					}
				}
				this.Amount = value != null ? value.Value.ToString() : null;
			}
			get 
			{
				return Money.TryParseOrNull(this.Amount); 
			}
		}

		public bool IsValid
		{
			get { return this.AmountMoney != null; }
		}

		public string ValidationErrorMessage(string fieldName, bool mustBeZeroOrMore)
		{
			if (this.AmountMoney == null)
			{
				return fieldName + " has invalid value: " + this.Amount;
			}

			if (mustBeZeroOrMore)
			{
				// Zero passes; only negative amounts fail.
				if (this.AmountMoney.Value.Amount < 0.0f)
				{
					return fieldName + " must have a value zero or greater";
				}
			}
			return null;
		}
	}
}

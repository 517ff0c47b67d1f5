using System.Collections.Generic;
using Android.Content;
using Android.OS;
using IxbeRo.Domain;

namespace SyraRix.Bundlers
{
    /// <summary>
    /// Options are stored under keys with an index suffix (Type0, Type1 and so on), and each key
    /// type must match between writes and reads.
    /// </summary>
    public class NonCashOptionsBundle : IBundler<IEnumerable<NonCashOption>>
    {
        private Intent _intent;

        public NonCashOptionsBundle(Intent intent)
        {
            _intent = intent;
        }

        /// <summary>
        /// This Bundle variant stores every value as a string. It is not readable by UnBundle,
        /// which expects an int type and a float amount.
        /// </summary>
        public void FillSpecificBundle(Bundle bundleToPopulate, IEnumerable<NonCashOption> options)
        {
            var index = 0;
            foreach (var option in options)
            {
                bundleToPopulate.PutString("Type" + index, option.Type == null ? "-1" : option.Type.ID.ToString());
                bundleToPopulate.PutString("IDNumber" + index, option.IDNumber);
                bundleToPopulate.PutString("Amount" + index, option.Amount.Amount.ToString());
                index++;
            }
        }

        public void Bundle(IEnumerable<NonCashOption> options)
        {
            var index = 0;
            foreach (var option in options)
            {
                _intent.PutExtra("Type" + index, option.Type == null ? -1 : option.Type.ID);
                _intent.PutExtra("IDNumber" + index, option.IDNumber);
                _intent.PutExtra("Amount" + index, option.Amount.Amount);
                index++;
            }
        }

        public IEnumerable<NonCashOption> UnBundle()
        {
            var i = 0;
            // Reading stops at the first missing TypeN key, so the indices must run without gaps.
            // Options from an earlier, longer Bundle on the same intent would reappear.
            while (_intent.HasExtra("Type" + i))
            {
                var type = NonCashOptionType.GetNonCashOptionType(_intent.GetIntExtra("Type" + i, -1));
                var idNumber = _intent.GetStringExtra("IDNumber" + i);
                // Amount is read as a float, so the value stored by Bundle has to be a float as
                // well.
                var amount = new Money(_intent.GetFloatExtra("Amount" + i, 0.0f));

                yield return new NonCashOption(type, idNumber, amount);

                i++;
            }
        }
    }
}

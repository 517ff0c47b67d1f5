using System;
using System.Collections.Generic;

namespace IxbeRo.Domain.Recon{
public class ReconPaymentOptions
    {
    public static readonly ReconPaymentOptions SinceLastSync;
    public static readonly ReconPaymentOptions ForThisMonth;
        private string _text;
        public static readonly List<ReconPaymentOptions> OptionList;
        public string Text
        {
            get { return _text; }
        }

        /// <summary>
        /// Both options are created before the list is filled, so OptionList holds the same
        /// instances the static fields expose.
        /// </summary>
        static ReconPaymentOptions()
        {
            SinceLastSync = new ReconPaymentOptions("Since Last Upload");
            ForThisMonth = new ReconPaymentOptions("For This Month");
            OptionList = new List<ReconPaymentOptions>(2);
            OptionList.Add(SinceLastSync);
            OptionList.Add(ForThisMonth);
        }

        public ReconPaymentOptions(string text){
            _text = text;
        }

        public override string ToString()
        {
            return _text;

        }

        /// <summary>
        /// Null, blank or unrecognised text always yields SinceLastSync; only a case-insensitive
        /// match on ForThisMonth's text returns ForThisMonth.
        /// </summary>
        public static ReconPaymentOptions GetOption(string option)
        {
            if (string.IsNullOrWhiteSpace(option)){
                return SinceLastSync;
            }
            if (option.ToLower().Equals(ForThisMonth.Text.ToLower())){
                return ForThisMonth;
            } else {
                return SinceLastSync;
            }
        }

    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Views;
using Android.Widget;
using IxbeRo.Domain.Search;
using SyraRix.Utils;
using PelvoFen;
using IxbeRo.Domain;

namespace SyraRix.Adapters
{
    /// <summary>
    /// Search results by policy or by client; the layout and bound text view differ between the two
    /// modes.
    /// </summary>
    public class ResultsListAdapter : ArrayAdapter<SearchResult>
    {
        private readonly ILogger _logger;
        readonly bool _resultsByPolicy;
        private bool _isXLarge;

        public ResultsListAdapter(Context context, ILogger logger, bool resultsByPolicy, IList<SearchResult> results, bool isXLarge)
            : base(context, resultsByPolicy ? Resource.Layout.search_item_line1 : Resource.Layout.search_item_line , resultsByPolicy ? Resource.Id.txtName : Resource.Id.Id, results)
        {
            _logger = logger;
            _resultsByPolicy = resultsByPolicy;
            _isXLarge = isXLarge;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = base.GetView(position, convertView, parent);

            var item = GetItem(position);
            if (item != null)
            {

                if (_resultsByPolicy)
                {
                    view.FindViewById<ImageView>(Resource.Id.imgmultplesStatus).SetImageResource(
                        PolicyStatusImages.GetImageIndexByMonths(item.CurDLPMult).ResourceId);


                    // XLarge size A Tablet

					if (_isXLarge) {
						view.FindViewById<TextView> (Resource.Id.txtPage).Text = string.Format ("{0}", item.PageNumber);
						view.FindViewById<TextView> (Resource.Id.txtPolicyNum).Text = string.Format ("{0}", item.PolicyNumber);
						view.FindViewById<TextView> (Resource.Id.txtName).Text = item.InsuredDetails.FullName;

						view.FindViewById<TextView> (Resource.Id.txtPhone).Text = string.Format ("{0}", item.InsuredDetails.Phone.FormatAsPhoneNumber ());
						// The shown date shifts DLP by the months paid since origin, e.g.
						// OrigDLPMult 6 and CurDLPMult 4 add two months.
						view.FindViewById<TextView> (Resource.Id.txtDlp).Text = string.Format ("{0}", item.DLP.AddMonths (item.OrigDLPMult - item.CurDLPMult).ToShortDateString ());
						view.FindViewById<TextView> (Resource.Id.txtPremium).Text = string.Format ("{0}", item.Premium);
						// City and zip are lowercased and then title-cased in the current culture,
						// so "SAN JUAN" becomes "San Juan".
						view.FindViewById<TextView> (Resource.Id.txtCityZip).Text = string.Format ("{0}", Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase (item.FullAddress.CityZip.ToLower ()));

						view.FindViewById<TextView> (Resource.Id.txtPlan).Text = string.Format ("{0}", item.PolicyPlan);
					
	
						view.FindViewById<TextView> (Resource.Id.txtLastPayday).Text = string.Format ("{0}", item.PayDay.ToString ());
					}
					else {
						// Smaller screens have no column headers, so each value carries its own
						// label prefix.
						view.FindViewById<TextView> (Resource.Id.txtPage).Text = string.Format ("Page: {0}", item.PageNumber);
						view.FindViewById<TextView> (Resource.Id.txtPolicyNum).Text = string.Format ("Pol: {0}", item.PolicyNumber);
						view.FindViewById<TextView> (Resource.Id.txtName).Text = item.InsuredDetails.FullName;

						view.FindViewById<TextView> (Resource.Id.txtPhone).Text = string.Format ("{0}", item.InsuredDetails.Phone.FormatAsPhoneNumber ());
						view.FindViewById<TextView> (Resource.Id.txtDlp).Text = string.Format ("DLP: {0}", item.DLP.AddMonths (item.OrigDLPMult - item.CurDLPMult).ToShortDateString ());
						view.FindViewById<TextView> (Resource.Id.txtPremium).Text = string.Format ("Prem: {0}", item.Premium);
						view.FindViewById<TextView> (Resource.Id.txtCityZip).Text = string.Format ("{0}", Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase (item.FullAddress.CityZip.ToLower ()));

						view.FindViewById<TextView> (Resource.Id.txtPlan).Text = string.Format ("Plan: {0}", item.PolicyPlan);
	
						view.FindViewById<TextView> (Resource.Id.txtLastPayday).Text = string.Format ("Pay Day: {0}", item.PayDay);
					}

                } else
                {
					view.FindViewById<ImageView>(Resource.Id.imgmultplesStatus).SetImageResource(
						PolicyStatusImages.GetImageIndexByMonths(item.CurDLPMult).ResourceId);

					if (_isXLarge) {
						view.FindViewById<TextView> (Resource.Id.txtPage).Text = string.Format ("{0}", item.PageNumber);
						// In client mode the name goes into the Id view, the base adapter's bound
						// text view.
						view.FindViewById<TextView> (Resource.Id.Id).Text = item.InsuredDetails.FullName;
						view.FindViewById<TextView> (Resource.Id.txtPhone).Text = string.Format ("{0}", item.InsuredDetails.Phone.FormatAsPhoneNumber ());
						view.FindViewById<TextView> (Resource.Id.txtCityZip).Text = string.Format ("{0}", Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase (item.FullAddress.CityZip.ToLower ()));
	
						view.FindViewById<TextView> (Resource.Id.txtTotalCollected).Text = string.Format ("{0}", item.TotalCollection);
						view.FindViewById<TextView> (Resource.Id.txtTotalPremium).Text = string.Format ("{0}", item.TotalPremium);
						view.FindViewById<TextView> (Resource.Id.txtLastPayday).Text = string.Format ("{0}", item.PayDay);
					} else {

						view.FindViewById<TextView> (Resource.Id.txtPage).Text = string.Format ("Page: {0}", item.PageNumber);
						view.FindViewById<TextView> (Resource.Id.Id).Text = item.InsuredDetails.FullName;
						view.FindViewById<TextView> (Resource.Id.txtPhone).Text = string.Format ("{0}", item.InsuredDetails.Phone.FormatAsPhoneNumber ());
						view.FindViewById<TextView> (Resource.Id.txtCityZip).Text = string.Format ("City/Zip: {0}", Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase (item.FullAddress.CityZip.ToLower ()));
	
						view.FindViewById<TextView> (Resource.Id.txtTotalCollected).Text = string.Format ("Total Collected: {0}", item.TotalCollection);
						view.FindViewById<TextView> (Resource.Id.txtTotalPremium).Text = string.Format ("Total Prem: {0}", item.TotalPremium);
						view.FindViewById<TextView> (Resource.Id.txtLastPayday).Text = string.Format ("Pay Day: {0}", item.PayDay);
					}

                }

            }

            return view;
        }
    }
}

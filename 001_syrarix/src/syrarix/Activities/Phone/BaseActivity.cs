using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using SyraRix.ViewModels;
using TinyIoC;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// A screen over a view model: the view model is resolved once the activity is current, so its
    /// registrations can read this activity's intent, and its finish and toast events act on the
    /// screen.
    /// </summary>
    public class BaseActivity<T> : Activity where T : class, IViewModel
    {
        protected T _viewModel;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SyraRixlication.CurrentActivity = this;
            _viewModel = TinyIoCContainer.Current.Resolve<T>();
            _viewModel.Finish += Finish;
            _viewModel.FinishActivity += FinishActivity;
            _viewModel.Toaster += (message, durationLong) =>
                Toast.MakeText(this, message, durationLong ? ToastLength.Long : ToastLength.Short).Show();
        }

        protected ArrayAdapter<string> CreateSpinnerArrayAdapter(IEnumerable<string> items)
        {
            return CreateSpinnerArrayAdapter(items, Android.Resource.Layout.SimpleSpinnerItem);
        }

        protected ArrayAdapter<string> CreateSpinnerArrayAdapter(IEnumerable<string> items, int itemLayout)
        {
            var adapter = new ArrayAdapter<string>(this, itemLayout, items.ToList());
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            return adapter;
        }
    }
}

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using IxbeRo.Domain;
using SyraRix.ViewModels;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Shows the QR code of the e-payment link for the policies selected on the page's collection
    /// screen, which passes their payment data as JSON.
    /// </summary>
    [Activity(Label = "RenreLio - E-Payment", Theme = "@style/DefalutTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class EPaymentActivity : BaseActivity<EPaymentViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.EPayment);

            var json = Intent.GetStringExtra(RegularCollectionActivity.EXTRA_EPAYMENT_JSON);
            // The view model is resolved without the payment data, so it is given here.
            _viewModel._policyEPayment = string.IsNullOrEmpty(json) ? null : new PolicyEPayment(json);

            if (_viewModel._policyEPayment != null)
            {
                FindViewById<TextView>(Resource.Id.epayment_total).Text = new Money(_viewModel._policyEPayment.TotalPayment).ToString();
            }

            // QRCode builds a new bitmap on every read, so it is read once.
            FindViewById<ImageView>(Resource.Id.epayment_qr_code).SetImageBitmap(_viewModel.QRCode);
        }
    }
}

using Android.App;
using Android.OS;

using SyraRix.Activities.Phone.Calculator;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// The IRP quote on small screens: hosts IRPFragment, which holds the logic, and hands it the
    /// calculator's extras (MenuDescSelected, Insured, Spouse, Child) as its arguments. The plans
    /// below, which have only a fragment, are hosted the same way.
    /// </summary>
    [Activity(Label = "IRP", Theme = "@style/DefalutTheme",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class IRPActivity : Activity
    {
        const string FRAGMENT_TAG = "irpFragment";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.IRP);

            // A recreated activity gets its fragment back from the fragment manager.
            if (bundle == null)
            {
                var fragment = NewFragment();
                fragment.Arguments = this.Intent.Extras ?? new Bundle();

                var transaction = FragmentManager.BeginTransaction();
                transaction.Replace(Resource.Id.irpFragmentContainer, fragment, FRAGMENT_TAG);
                transaction.Commit();
            }
        }

        protected virtual Fragment NewFragment() { return new IRPFragment(); }
    }

    [Activity(Label = "1st Diag. Cancer", Theme = "@style/DefalutTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CancerFirstDiagActivity : IRPActivity
    {
        protected override Fragment NewFragment() { return new CancerFirstDiagFragment(); }
    }

    [Activity(Label = "Heart Care", Theme = "@style/DefalutTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class HeartCareActivity : IRPActivity
    {
        protected override Fragment NewFragment() { return new HeartCareFragment(); }
    }

    [Activity(Label = "Radiotherapy", Theme = "@style/DefalutTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class RadiotherapyActivity : IRPActivity
    {
        protected override Fragment NewFragment() { return new RadiotherapyFragment(); }
    }
}

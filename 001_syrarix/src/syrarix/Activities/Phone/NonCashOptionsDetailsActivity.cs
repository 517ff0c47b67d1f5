using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using IxbeRo.Domain;
using SyraRix.Bundlers;
using SyraRix.Utils.ViewMapper;
using SyraRix.ViewModels;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Edits up to three non-cash options (type, ID number, amount) and returns the filled ones in a
    /// NonCashOptionsBundle.
    /// </summary>
    [Activity(Label = "RenreLio - Non-Cash Options", Theme = "@style/DefalutTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NonCashOptionsDetailsActivity : BaseActivity<NonCashOptionsDetailsViewModel>
    {
        /// <summary>
        /// The four arrays are parallel: row i uses index i of each. At most three options get a
        /// row.
        /// </summary>
        static readonly int[] OptionRowIds = { Resource.Id.non_cash_option_1, Resource.Id.non_cash_option_2, Resource.Id.non_cash_option_3 };
        static readonly int[] TypeIds = { Resource.Id.non_cash_type_1, Resource.Id.non_cash_type_2, Resource.Id.non_cash_type_3 };
        static readonly int[] IDNumberIds = { Resource.Id.non_cash_id_number_1, Resource.Id.non_cash_id_number_2, Resource.Id.non_cash_id_number_3 };
        static readonly int[] AmountIds = { Resource.Id.non_cash_amount_1, Resource.Id.non_cash_amount_2, Resource.Id.non_cash_amount_3 };

        readonly ControlModelMapper _mapper = new ControlModelMapper();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.NonCashOptionsDetails);

            // The mapper bindings must exist before the Save click and the MapFromModelAll call
            // below use them.
            setupMapper();

            // Subscribed before Save can be pressed, so the options always come back to the
            // caller.
            _viewModel.DoneWithOptions += (options) =>
            {
                var resultIntent = new Intent();
                new NonCashOptionsBundle(resultIntent).Bundle(options);
                SetResult(Result.Ok, resultIntent);
                Finish();
            };

            FindViewById<Button>(Resource.Id.non_cash_save).Click += (s, e) =>
            {
                // Copies the screen into the options before Save, so Save sees the latest edits.
                _mapper.MapToModelAll();
                _viewModel.Save();
            };

            // Fills the controls from the options only after every binding exists.
            _mapper.MapFromModelAll();
        }

        /// <summary>
        /// One row per option; the rows of missing options are hidden.
        /// </summary>
        void setupMapper()
        {
            // Clearing first means a second setup does not leave duplicate bindings.
            _mapper.Clear();
            var mapB = new MappedControlBuilder(this, _mapper);

            var types = _viewModel.NonCashTypes.ToList();
            var options = _viewModel.Options.ToList();

            for (int i = 0; i < OptionRowIds.Length; i++)
            {
                // Rows past the option count are hidden; with two options, row 3 is gone. Options
                // past the third get no row.
                if (i >= options.Count)
                {
                    FindViewById(OptionRowIds[i]).Visibility = ViewStates.Gone;
                    continue;
                }

                // Declared inside the loop, so each row's lambdas bind to their own option.
                var option = options[i];

                mapB.AddSpinner(
                    TypeIds[i],
                    CreateSpinnerArrayAdapter(types.Select(t => t.ToString())),
                    () => option.Option.Type == null ? null : option.Option.Type.ToString(),
                    v => option.Option.Type = types.First(t => t.ToString() == v),
                    () => true
                );

                mapB.AddEditText(
                    IDNumberIds[i],
                    () => option.Option.IDNumber,
                    v => option.Option.IDNumber = v,
                    () => true
                );

                mapB.AddEditText(
                    AmountIds[i],
                    () => option.Amount,
                    v => option.Amount = v,
                    () => true
                );

                // The length cap counts every character, the decimal point included; "1234.56" is
                // 7.
                FindViewById<EditText>(AmountIds[i]).SetFilters(
                    new IInputFilter[] {
                        _viewModel.DecimalsOnlyInputFilter,
                        new InputFilterLengthFilter(7) // 5 digits and two decimals, as on the other business screen
                    }
                );
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Widget;
using SyraRix.Utils;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Searches the vehicle policies by owner, plate and licence expiration, and lists them with VehicleAdapter.
    /// </summary>
    [Activity(Label = "Vehicle Search", Theme = "@style/AppCompatTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class VehicleSearchActivity : AppCompatActivity, Android.Support.V4.App.LoaderManager.ILoaderCallbacks
    {
        /// <summary>
        /// One loader id is used for every search, so RestartLoader replaces the previous query's
        /// loader instead of adding another.
        /// </summary>
        private const int VEHICLE_LOADER = 0;
        private const string ARG_QUERY = "query";

        /// <summary>
        /// Sort choices as shown, with the ORDER BY each one gives VehicleQuerySpec.
        /// </summary>
        private static readonly KeyValuePair<string, string>[] SortOptions =
        {
            new KeyValuePair<string, string>("Last Name", "c.Paternal"),
            new KeyValuePair<string, string>("First Name", "c.FirstName"),
            new KeyValuePair<string, string>("License Plate", "v.LicensePlate"),
            new KeyValuePair<string, string>("License Expiration", "v.LicenseExpirationYear, v.LicenseExpirationMonth"),
            new KeyValuePair<string, string>("Page Number", "p.PageNumber"),
        };

        /// <summary>
        /// The spec turns the filters into query text and raises QueryChange when they change,
        /// unless NotifyOnChange is off.
        /// </summary>
        private readonly VehicleQuerySpec _spec = new VehicleQuerySpec();
        private VehicleAdapter _adapter;

        private EditText _firstName;
        private EditText _lastName;
        private EditText _socialSecurityNumber;
        private EditText _licensePlate;
        private Button _startDate;
        private Button _endDate;
        private Spinner _sort;
        private TextView _count;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.VehicleSearch);

            _firstName = FindViewById<EditText>(Resource.Id.vehicle_search_first_name);
            _lastName = FindViewById<EditText>(Resource.Id.vehicle_search_last_name);
            _socialSecurityNumber = FindViewById<EditText>(Resource.Id.vehicle_search_ssn);
            _licensePlate = FindViewById<EditText>(Resource.Id.vehicle_search_license_plate);
            _startDate = FindViewById<Button>(Resource.Id.vehicle_search_start_date);
            _endDate = FindViewById<Button>(Resource.Id.vehicle_search_end_date);
            _sort = FindViewById<Spinner>(Resource.Id.vehicle_search_sort);
            _count = FindViewById<TextView>(Resource.Id.vehicle_search_count);

            // The list starts empty so the RecyclerView has an adapter before the first load
            // finishes.
            _adapter = new VehicleAdapter(new List<VehicleDto>());
            var results = FindViewById<RecyclerView>(Resource.Id.vehicle_search_results);
            results.SetLayoutManager(new LinearLayoutManager(this));
            results.SetAdapter(_adapter);

            var sortAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, SortOptions.Select(o => o.Key).ToList());
            sortAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            _sort.Adapter = sortAdapter;

            ShowDates();
            HookupFields();

            // Each filter change rebuilds the query; a new query reloads the list.
            _spec.QueryChange += query => SupportLoaderManager.RestartLoader(VEHICLE_LOADER, QueryArgs(query), this);
            // This runs after the fields and QueryChange are hooked up. InitLoader reuses an
            // existing loader with this id rather than starting a new one.
            SupportLoaderManager.InitLoader(VEHICLE_LOADER, QueryArgs(_spec.Query), this);
        }

        private void HookupFields()
        {
            _firstName.TextChanged += (s, e) => _spec.FirstName = _firstName.Text;
            _lastName.TextChanged += (s, e) => _spec.LastName = _lastName.Text;
            _socialSecurityNumber.TextChanged += (s, e) => _spec.SocialSecurityNumber = _socialSecurityNumber.Text;
            _licensePlate.TextChanged += (s, e) => _spec.LicensePlate = _licensePlate.Text;
            // The position indexes SortOptions directly because the spinner adapter was built from
            // SortOptions in the same order.
            _sort.ItemSelected += (s, e) => _spec.Sort = SortOptions[e.Position].Value;

            _startDate.Click += (s, e) => PickMonth(_spec.StartDate, date =>
            {
                _spec.StartDate = date;
                ShowDates();
            });
            _endDate.Click += (s, e) => PickMonth(_spec.EndDate, date =>
            {
                _spec.EndDate = date;
                ShowDates();
            });

            FindViewById<Button>(Resource.Id.vehicle_search_clear).Click += (s, e) => Clear();
        }

        /// <summary>
        /// Only the month and year of the picked date count in the search.
        /// </summary>
        private void PickMonth(DateTime? current, Action<DateTime> dateSet)
        {
            var date = current ?? DateTime.Today;
            // DatePickerDialog takes a zero-based month, so April (4) is passed as 3. The picked
            // day is always replaced by 1.
            new DatePickerDialog(this, (s, e) => dateSet(new DateTime(e.Date.Year, e.Date.Month, 1)), date.Year, date.Month - 1, 1).Show();
        }

        private void ShowDates()
        {
            _startDate.Text = _spec.StartDate.HasValue ? _spec.StartDate.Value.ToString("MMM yyyy") : "Any";
            _endDate.Text = _spec.EndDate.HasValue ? _spec.EndDate.Value.ToString("MMM yyyy") : "Any";
        }

        /// <summary>
        /// Empties every filter with notifications held back, then reloads once.
        /// </summary>
        private void Clear()
        {
            // Without this, every field reset below would raise QueryChange and restart the loader
            // once per field.
            _spec.NotifyOnChange = false;
            _firstName.Text = "";
            _lastName.Text = "";
            _socialSecurityNumber.Text = "";
            _licensePlate.Text = "";
            _spec.StartDate = null;
            _spec.EndDate = null;
            // The spinner's ItemSelected may arrive after notifications are back on, so the first
            // sort is also set directly for the single reload.
            _sort.SetSelection(0);
            _spec.Sort = SortOptions[0].Value;
            // The dates were set on the spec, not through the buttons, so the button labels are
            // refreshed by hand.
            ShowDates();
            _spec.NotifyOnChange = true;
            _spec.NotifyChanges();
        }

        private static Bundle QueryArgs(string query)
        {
            var args = new Bundle();
            args.PutString(ARG_QUERY, query);
            return args;
        }

        public Android.Support.V4.Content.Loader OnCreateLoader(int id, Bundle args)
        {
            // The query travels in the args, so each loader runs the query it was started with,
            // even if the filters have changed since.
            var query = args.GetString(ARG_QUERY);
            // As in VehicleDetailsActivity, the connection is resolved and used on the loader's thread.
            var loader = new SimpleBackgroundLoader<List<VehicleDto>>(() =>
            {
                var connection = TinyIoC.TinyIoCContainer.Current.Resolve<IxbeRo.Database.Connection>();
                var data = connection.GetDataDict(query);
                connection.Disconnect();
                // Every row needs an "Id" column that converts to long. It becomes the row's
                // AndroidId.
                return data.Select(x => new VehicleDto { AndroidId = Convert.ToInt64(x["Id"]), Data = x }).ToList();
            });
            return new BetterAsyncLoader<List<VehicleDto>>(this, loader);
        }

        public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Java.Lang.Object data)
        {
            var vehicles = data.Unwrap<List<VehicleDto>>();
            _adapter.SwapList(vehicles);
            // Only exactly one gives the singular, so zero shows as "0 vehicles".
            _count.Text = vehicles.Count == 1 ? "1 vehicle" : vehicles.Count + " vehicles";
        }

        public void OnLoaderReset(Android.Support.V4.Content.Loader loader)
        {
            // The old list belonged to the reset loader, so the adapter gets an empty one.
            _adapter.SwapList(new List<VehicleDto>());
            _count.Text = "";
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using SyraRix.Bundlers;
using SyraRix.extensions;
using SyraRix.Utils;
using IxbeRo.Domain;
using IxbeRo.Domain.Search;
using PelvoFen.Extensions;
using Dimension = Android.Views.Animations.Dimension;
using Activity = Android.App.Activity;
using SyraRix.Activities.Phone;

namespace SyraRix.Activities
{
    /// <summary>
    /// Adapter for the vehicle list. At most one row is expanded at a time, and ExpandedPosition
    /// holds its index or NotExpanded.
    /// </summary>
    public class VehicleAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Sentinel for ExpandedPosition when no row shows its button bar.
        /// </summary>
        private const int NotExpanded = -1;

        public List<VehicleDto> Items { get; private set; }
        public int ExpandedPosition { get; private set; } = NotExpanded;

        public VehicleAdapter(List<VehicleDto> items)
        {
            Items = items;
        }

        /// <summary>
        /// Replaces the whole list and collapses any open row, because the old index means nothing
        /// in the new list.
        /// </summary>
        public void SwapList(List<VehicleDto> items)
        {
            Items = items;
            NotifyDataSetChanged();
            // This is reset after the notify call, so rows bound during the refresh follow their
            // own IsExpanded flags, not this index.
            ExpandedPosition = NotExpanded;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = (VehicleViewHolder)holder;
            var item = Items[position];
            vh.ClientName.Text = item.FullName;
            // These keys are read with the indexer and no default, so a row missing Year, Maker,
            // Model, LicensePlate, PlanCode or PageNumber throws here.
            vh.Year.Text = item.Data["Year"].ToString();
            vh.Make.Text = item.Data["Maker"].ToString();
            vh.Model.Text = item.Data["Model"].ToString();
            vh.Vin.Text = item.Data.Get("VIN", "Not Listed");
            // The renewal date is optional; an empty or missing value shows "Unknown" and is never
            // parsed.
            var rd = item.Data.Get("RenewalDate", "");
            vh.RenewalDate.Text = !rd.IsNullOrEmpty()
                ? Android.Text.Format.DateFormat.GetMediumDateFormat(vh.ItemView.Context).Format(ParseDate(rd))
                : "Unknown";
            vh.LicensePlate.Text = item.Data["LicensePlate"].ToString();
            // A zero amount, or a missing key, shows as blank rather than a formatted zero.
            var pa = item.Data.Get<float>("PolicyAmount", 0);
            vh.PolicyAmount.Text = pa == 0 ? "" : pa.FormatCurrency();
            var pda = item.Data.Get<float>("PaidAmount", 0);
            vh.PaidAmount.Text = pda == 0 ? "" : pda.FormatCurrency();

            // Only the last four SSN digits are stored, so the rest is masked in a fixed pattern.
            vh.OwnerSsn.Text = "xxx-xx-" + item.Data["SSNL4"];
            vh.PlanCode.Text = item.Data["PlanCode"].ToString();

            // The unboxing cast needs the stored value to be a boxed long exactly; a boxed int
            // would throw. Month must be 1–12, or the DateTime constructor throws.
            long year = (long)item.Data["LicenseExpirationYear"];
            long month = (long)item.Data["LicenseExpirationMonth"];
            var date = new DateTime((int)year, (int)month, 1);
            // The day is always the 1st, so only month and year are shown, e.g. year 2024 and
            // month 3 give "Mar 2024".
            vh.ExpirationDate.Text = date.ToString("MMM yyyy");

            vh.PageNumber.Text = item.Data["PageNumber"].ToString();

            // The bar's visibility comes from the item's own flag, so recycled views never carry
            // over another row's expanded state.
            vh.ButtonBar.Visibility = item.IsExpanded ? ViewStates.Visible : ViewStates.Gone;

            // Status "P" rows swap the collect action for a conversion label and hide the details
            // button. The Collect handler checks the same status.
            if (item.Data["Status"].ToString() == "P")
            {
                vh.Collect.Text = "Convert to Application";
                vh.Details.Visibility = ViewStates.Gone;
            }
            else
            {
                vh.Collect.Text = "Collect";
                vh.Details.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Converts a parsed date string into milliseconds since the Unix epoch in UTC, which is
        /// what Java.Util.Date takes. For example, 1970-01-02 00:00 UTC gives 86400000.
        /// </summary>
        private Java.Util.Date ParseDate(string data)
        {
            // DateTime.Parse uses the current culture and throws on text it cannot read.
            var date = DateTime.Parse(data);
            return new Java.Util.Date((long)date.ToUniversalTime().Subtract(
                new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
        }

        /// <summary>
        /// Handlers are attached once per view holder. Each one reads AdapterPosition when clicked,
        /// because the row the holder shows changes as views are recycled.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_vehicle, parent, false);
            var vh = new VehicleViewHolder(view);
            view.Click += (s, e) =>
            {
                var pos = vh.AdapterPosition;
                var item = Items[pos];
                // Clicking the expanded row collapses it. Clicking any other row closes the
                // previous one first, then opens this one.
                if (ExpandedPosition == pos)
                {
                    item.IsExpanded = false;
                    NotifyItemChanged(ExpandedPosition);
                    // The sentinel is set after NotifyItemChanged, which still needs the old index
                    // to redraw that row.
                    ExpandedPosition = NotExpanded;

                    Collapse(vh);
                }
                else
                {
                    if (ExpandedPosition != NotExpanded)
                    {
                        // Clears the flag on the previously open item so that its row binds as
                        // collapsed.
                        Items[ExpandedPosition].IsExpanded = false;
                        NotifyItemChanged(ExpandedPosition);
                        Collapse(vh);
                    }
                    // The index is updated before the notify call, so the call redraws the newly
                    // opened row.
                    ExpandedPosition = pos;
                    item.IsExpanded = true;
                    NotifyItemChanged(ExpandedPosition);
                    Expand(vh);
                }
            };
            vh.Collect.Click += (s, e) =>
            {
                var p = vh.AdapterPosition;
                var vehicleDto = Items[p];
                var context = vh.ItemView.Context;

                // Conversion for status "P" rows is not offered here; only a toast is shown.
                if (vehicleDto.Data["Status"].ToString() == "P")
                {
                    Toast.MakeText(context, "Coming Soon", ToastLength.Short).Show();
                    return;
                }

                var intent = new Intent(context, typeof(RegularCollectionActivity));
                // DebitNumber fills both agent fields. The address is left empty and the maternal
                // surname is passed as "", so the collection screen gets only what this row holds.
                new SearchResultBundler(intent).Bundle(new SearchResult
                                                           {
                                                               CollectionAgentNumber = vehicleDto.Data["DebitNumber"].ToString(),
                                                               AgentNumber = vehicleDto.Data["DebitNumber"].ToString(),
                                                               PageNumber = int.Parse(vehicleDto.Data["PageNumber"].ToString()),
                                                               FullAddress = new Address("", "", "", "", "", ""),
                                                               InsuredDetails = new InsuredDetails(vehicleDto.Data["FirstName"].ToString(),
                                                                                                   vehicleDto.Data["Paternal"].ToString(), "")
                                                           });
                context.StartActivity(intent);
            };
            vh.Details.Click += (s, e) =>
            {
                var p = vh.AdapterPosition;
                var vehicleDto = Items[p];
                var context = vh.ItemView.Context;
                var subtitle = vehicleDto.Data["Year"] + " " + vehicleDto.Data["Maker"] + " " + vehicleDto.Data["Model"];
                // Only the row id crosses to the details screen. That screen reloads everything
                // else from the database.
                context.StartActivity(VehicleDetailsActivity.CreateIntent(context, vehicleDto.FullName, subtitle, vehicleDto.AndroidId));
            };

            return vh;
        }

        /// <summary>
        /// Shrinks the bar vertically from full height to zero over 150 ms. The pivot Y of 0
        /// relative to self anchors it at the top edge.
        /// </summary>
        private void Collapse(VehicleViewHolder vh)
        {
            var animation = new ScaleAnimation(1, 1, 1, 0, Dimension.RelativeToSelf, 0, Dimension.RelativeToSelf, 0)
            { Duration = 150 };
            vh.ButtonBar.StartAnimation(animation);
        }

        /// <summary>
        /// The reverse of Collapse: the bar grows from zero height to full height over 150 ms,
        /// anchored at its top edge.
        /// </summary>
        private void Expand(VehicleViewHolder vh)
        {
            var animation = new ScaleAnimation(1, 1, 0, 1, Dimension.RelativeToSelf, 0, Dimension.RelativeToSelf, 0)
            { Duration = 150 };
            vh.ButtonBar.StartAnimation(animation);
        }

        public override int ItemCount
        {
            get { return Items.Count; }
        }
    }

    /// <summary>
    /// Shows one vehicle's policy and owner contact data, loaded in the background by row id.
    /// </summary>
    [Android.App.Activity(Label = "", Theme = "@style/AppCompatTheme")]
    public class VehicleDetailsActivity : AppCompatActivity, Android.Support.V4.App.LoaderManager.ILoaderCallbacks
    {
        private const string EXTRA_TITLE = "extra_title";
        private const string EXTRA_SUBTITLE = "extra_subtitle";
        private const string EXTRA_ANDROID_ID = "extra_android_id";
        
        /// <summary>
        /// Builds the only intent this activity reads. Title, subtitle and row id must all be set
        /// here.
        /// </summary>
        public static Android.Content.Intent CreateIntent(Android.Content.Context context, string title, string subtitle, long androidId)
        {
            var intent = new Android.Content.Intent(context, typeof(VehicleDetailsActivity));
            intent.PutExtra(EXTRA_TITLE, title);
            intent.PutExtra(EXTRA_SUBTITLE, subtitle);
            intent.PutExtra(EXTRA_ANDROID_ID, androidId);
            return intent;
        }

        private VehicleDetailsItemView LicensePlate { get; set; }
        private VehicleDetailsItemView LicenseExpiration { get; set; }
        private VehicleDetailsItemView Maker { get; set; }
        private VehicleDetailsItemView Model { get; set; }
        private VehicleDetailsItemView Year { get; set; }
        private VehicleDetailsItemView VIN { get; set; }
        private VehicleDetailsItemView PlanCode { get; set; }
        private VehicleDetailsItemView PolicyAmount { get; set; }
        private VehicleDetailsItemView PaidAmount { get; set; }
        private VehicleDetailsItemView Installments { get; set; }
        private VehicleDetailsItemView PageNumber { get; set; }
        private VehicleDetailsItemView SocialSecurity { get; set; }
        private VehicleDetailsItemView FirstName { get; set; }
        private VehicleDetailsItemView MiddleInitial { get; set; }
        private VehicleDetailsItemView Paternal { get; set; }
        private VehicleDetailsItemView Maternal { get; set; }
        private VehicleDetailsItemView PostalAddress { get; set; }
        private VehicleDetailsItemView PhysicalAddress { get; set; }
        private VehicleDetailsItemView Telephone1 { get; set; }
        private VehicleDetailsItemView Telephone2 { get; set; }
        private VehicleDetailsItemView Email { get; set; }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The action bar comes from the theme, so it can be set before the content view.
            SupportActionBar.Title = Intent.GetStringExtra(EXTRA_TITLE);
            SupportActionBar.Subtitle = Intent.GetStringExtra(EXTRA_SUBTITLE);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.activity_vehicle_details);
            FindViews();
            // Loader id 0 with an empty bundle is enough. OnCreateLoader takes the row id from the
            // Intent, not from args.
            SupportLoaderManager.InitLoader(0, new Android.OS.Bundle(), this);
        }

        private void FindViews()
        {
            LicensePlate = FindViewById<VehicleDetailsItemView>(Resource.Id.licensePlv);
            LicenseExpiration = FindViewById<VehicleDetailsItemView>(Resource.Id.licenseExpv);
            Maker = FindViewById<VehicleDetailsItemView>(Resource.Id.makerv);
            Model = FindViewById<VehicleDetailsItemView>(Resource.Id.modelv);
            Year = FindViewById<VehicleDetailsItemView>(Resource.Id.yearv);
            VIN = FindViewById<VehicleDetailsItemView>(Resource.Id.vinv);
            PlanCode = FindViewById<VehicleDetailsItemView>(Resource.Id.planCodev);
            PageNumber = FindViewById<VehicleDetailsItemView>(Resource.Id.pageNumberv);
            PolicyAmount = FindViewById<VehicleDetailsItemView>(Resource.Id.policyAmountv);
            PaidAmount = FindViewById<VehicleDetailsItemView>(Resource.Id.paidAmountv);
            Installments = FindViewById<VehicleDetailsItemView>(Resource.Id.installmentsv);
            SocialSecurity = FindViewById<VehicleDetailsItemView>(Resource.Id.clientSocialSecurityv);
            FirstName = FindViewById<VehicleDetailsItemView>(Resource.Id.clientFirstNamev);
            MiddleInitial = FindViewById<VehicleDetailsItemView>(Resource.Id.clientMiddleInitialv);
            Paternal = FindViewById<VehicleDetailsItemView>(Resource.Id.clientPaternalv);
            Maternal = FindViewById<VehicleDetailsItemView>(Resource.Id.clientMaternalv);
            PostalAddress = FindViewById<VehicleDetailsItemView>(Resource.Id.clientPostalAddressv);
            PhysicalAddress = FindViewById<VehicleDetailsItemView>(Resource.Id.clientPhysicalAddressv);
            Telephone1 = FindViewById<VehicleDetailsItemView>(Resource.Id.clientTelephone1v);
            Telephone2 = FindViewById<VehicleDetailsItemView>(Resource.Id.clientTelephone2v);
            Email = FindViewById<VehicleDetailsItemView>(Resource.Id.clientEmailv);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The Up arrow finishes this screen and returns to the list.
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        private void Bind(VehicleDetailsViewModel viewModel)
        {
            LicensePlate.Value = viewModel.LicensePlate;
            LicenseExpiration.Value = viewModel.LicenseExpiration;
            Maker.Value = viewModel.Maker;
            Model.Value = viewModel.Model;
            Year.Value = viewModel.Year;
            VIN.Value = viewModel.VIN;
            PlanCode.Value = viewModel.PlanCode;
            PageNumber.Value = viewModel.PageNumber;
            PolicyAmount.Value = viewModel.PolicyAmount;
            PaidAmount.Value = viewModel.PaidAmount;
            Installments.Value = viewModel.Installments;
            SocialSecurity.Value = viewModel.SocialSecurityNumber;
            FirstName.Value = viewModel.FirstName;
            MiddleInitial.Value = viewModel.MiddleInitial;
            Paternal.Value = viewModel.Paternal;
            Maternal.Value = viewModel.Maternal;
            PostalAddress.Value = viewModel.PostalAddress;
            PhysicalAddress.Value = viewModel.PhysicalAddress;
            Telephone1.Value = viewModel.Telephone1;
            Telephone2.Value = viewModel.Telephone2;
            Email.Value = viewModel.Email;
        }

        /// <summary>
        /// Blanks every field when the loader is reset, so no stale data stays on screen.
        /// </summary>
        private void Clear()
        {
            LicensePlate.Value = "";
            LicenseExpiration.Value = "";
            Maker.Value = "";
            Model.Value = "";
            Year.Value = "";
            VIN.Value = "";
            PlanCode.Value = "";
            PageNumber.Value = "";
            PolicyAmount.Value = "";
            PaidAmount.Value = "";
            Installments.Value = "";
            SocialSecurity.Value = "";
            FirstName.Value = "";
            MiddleInitial.Value = "";
            Paternal.Value = "";
            Maternal.Value = "";
            PostalAddress.Value = "";
            PhysicalAddress.Value = "";
            Telephone1.Value = "";
            Telephone2.Value = "";
            Email.Value = "";
        }

        public Android.Support.V4.Content.Loader OnCreateLoader(int id, Android.OS.Bundle args)
        {
            // A missing extra falls back to 0.
            var androidId = Intent.GetLongExtra(EXTRA_ANDROID_ID, 0);
            // The query runs off the UI thread. The connection is resolved inside the callback, so
            // it is obtained on that background thread.
            var r = new SimpleBackgroundLoader<VehicleDetailsViewModel>(() =>
            {
                var connection = TinyIoC.TinyIoCContainer.Current.Resolve<IxbeRo.Database.Connection>();
                var data = connection.GetDataDict($@"
SELECT
  v.SSNL4,
  v.LicensePlate,
  v.LicenseExpirationMonth,
  v.LicenseExpirationYear,
  v.Maker,
  v.Model,
  v.Year,
  v.SalesDate,
  v.VIN,
  v.RegistrationNumber,
  v.PlanCode,
  v.PolicyAmount,
  v.PaidAmount,
  v.Installments,
  v.Company,
  p.PageNumber,
  c.FirstName,
  c.MiddleNameInitial,
  c.Paternal,
  c.Maternal,
  c.PostalAddress1,
  c.PostalAddress2,
  c.PostalCity,
  c.PostalState,
  c.PostalZip,
  c.PhysicalAddress1,
  c.PhysicalAddress2,
  c.PhysicalCity,
  c.PhysicalState,
  c.PhysicalZip,
  c.Telephone1,
  c.Telephone2,
  c.Email
FROM Vehicle v
LEFT JOIN Page p ON v.PageId = p.PageId
LEFT JOIN Client c ON v.ClientId = c.Id
WHERE v.Id={androidId}
");
                connection.Disconnect();
                // Only the first row is used. If nothing matches, the result is null.
                return data.Select(x => new VehicleDetailsViewModel(x)).FirstOrDefault();
            });
            return new BetterAsyncLoader<VehicleDetailsViewModel>(this, r);
        }

        public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Java.Lang.Object data)
        {
            // The loader result arrives wrapped in a Java.Lang.Object and must be unwrapped to get
            // the view model.
            var viewModel = data.Unwrap<VehicleDetailsViewModel>();
            Bind(viewModel);
        }

        public void OnLoaderReset(Android.Support.V4.Content.Loader loader)
        {
            Clear();
        }
    }

    /// <summary>
    /// Formats a raw details row for display. Every property reads its key when accessed, so a
    /// missing key throws at bind time, not at construction.
    /// </summary>
    public class VehicleDetailsViewModel
    {
        private readonly Dictionary<string, object> _data;

        public VehicleDetailsViewModel(Dictionary<string, object> data)
        {
            _data = data;
        }

        public string LicensePlate { get { return _data["LicensePlate"].ToString(); } }
        public string Maker { get { return _data["Maker"].ToString(); } }
        public string Model { get { return _data["Model"].ToString(); } }
        public string Year { get { return _data["Year"].ToString(); } }
        public string VIN { get { return _data["VIN"].ToString(); } }
        public string LicenseExpiration { get { return BuildLicenseExpiration(); } }

        public string FirstName { get { return _data["FirstName"].ToString(); } }
        public string MiddleInitial { get { return _data["MiddleNameInitial"].ToString(); } }
        public string Paternal { get { return _data["Paternal"].ToString(); } }
        public string Maternal { get { return _data["Maternal"].ToString(); } }
        /// <summary>
        /// Only the last four digits are shown, e.g. 1234 becomes "xxx-xx-1234".
        /// </summary>
        public string SocialSecurityNumber { get { return string.Format("xxx-xx-{0}", _data["SSNL4"]); } }
        public string PostalAddress { get { return BuildAddress("Postal"); } }
        public string PhysicalAddress { get { return BuildAddress("Physical"); } }
        /// <summary>
        /// Formats the stored digits with the platform phone-number formatter.
        /// </summary>
        public string Telephone1 { get { return Android.Telephony.PhoneNumberUtils.FormatNumber(_data["Telephone1"].ToString()); } }
        public string Telephone2 { get { return Android.Telephony.PhoneNumberUtils.FormatNumber(_data["Telephone2"].ToString()); } }
        public string Email { get { return _data["Email"].ToString(); } }

        public string PageNumber { get { return _data["PageNumber"].ToString(); } }
        public string PlanCode { get { return _data["PlanCode"].ToString(); } }
        /// <summary>
        /// A missing amount formats as currency zero; this screen does not blank it as the list
        /// does.
        /// </summary>
        public string PolicyAmount { get { return _data.Get<float>("PolicyAmount", 0).FormatCurrency(); } }
        public string PaidAmount { get { return _data.Get<float>("PaidAmount", 0).FormatCurrency(); } }
        public string Installments { get { return _data["Installments"].ToString(); } }

        /// <summary>
        /// Builds a multi-line address from keys prefixed with "Postal" or "Physical". Line two is
        /// left out when blank. For example, "1 Main", "", "Town", "ST", "00001" gives "1
        /// Main\nTown, ST 00001".
        /// </summary>
        private string BuildAddress(string type)
        {
            var lineOneKey = type + "Address1";
            var lineTwoKey = type + "Address2";
            var cityKey = type + "City";
            var stateKey = type + "State";
            var zipKey = type + "Zip";
            var lineOne = _data[lineOneKey].ToString();
            var lineTwo = _data[lineTwoKey].ToString();
            var address = lineOne.Trim();
            if (!String.IsNullOrWhiteSpace(lineTwo))
            {
                address = lineOne.Trim() + "\n" + lineTwo.Trim();
            }
            var city = _data[cityKey].ToString();
            var state = _data[stateKey].ToString();
            var zip = _data[zipKey].ToString();
            return address + "\n" + city + ", " + state + " " + zip;
        }

        private string BuildLicenseExpiration()
        {
            // The same long-unboxing and month 1–12 rules apply as in the list row.
            long year = (long)_data["LicenseExpirationYear"];
            long month = (long)_data["LicenseExpirationMonth"];
            var date = new DateTime((int)year, (int)month, 1);
            return date.ToString("MMM yyyy");
        }
    }

    /// <summary>
    /// A label over a value, both inflated from a layout. The label can also be set from XML
    /// through the VehicleDetailsItem styleable.
    /// </summary>
    public class VehicleDetailsItemView : LinearLayout
    {
        private TextView _labelView;
        private TextView _valueView;

        public string Label
        {
            get { return _labelView.Text; }
            set { _labelView.Text = value; }
        }

        public string Value
        {
            get { return _valueView.Text; }
            set { _valueView.Text = value; }
        }

        public VehicleDetailsItemView(Android.Content.Context context) : base(context)
        {
            Init();
        }

        public VehicleDetailsItemView(Android.Content.Context context, Android.Util.IAttributeSet attrs)
            : base(context, attrs)
        {
            // Init must run first, because setting Label writes to the label view that Init finds.
            Init();
            LoadAttributes(attrs);
        }

        public VehicleDetailsItemView(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Init();
            LoadAttributes(attrs);
        }

        public VehicleDetailsItemView(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
            LoadAttributes(attrs);
        }

        private void Init()
        {
            Orientation = Orientation.Vertical;
            // Passing attachToRoot true adds the inflated children to this layout, which lets
            // FindViewById find them right after.
            LayoutInflater.From(Context).Inflate(Resource.Layout.view_vehicle_details_item, this, true);
            _labelView = FindViewById<TextView>(Resource.Id.label);
            _valueView = FindViewById<TextView>(Resource.Id.value);
        }

        private void LoadAttributes(Android.Util.IAttributeSet attrs)
        {
            var styleableResource = Resource.Styleable.VehicleDetailsItem;
            var a = Context.Theme.ObtainStyledAttributes(attrs, styleableResource, 0, 0);
            try
            {
                Label = a.GetString(Resource.Styleable.VehicleDetailsItem_label);
            }
            finally
            {
                // The TypedArray is recycled in finally, so it is returned to the pool even if
                // reading the label fails.
                a.Recycle();
            }
        }
    }
}

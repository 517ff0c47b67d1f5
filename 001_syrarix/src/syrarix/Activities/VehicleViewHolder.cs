using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace SyraRix.Activities
{
    /// <summary>
    /// The views of one vehicle cell (cell_vehicle).
    /// </summary>
    public class VehicleViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Every view is set only in the constructor, so a bound cell never has its views swapped.
        /// </summary>
        public TextView ClientName { get; private set; }
        public TextView Year { get; private set; }
        public TextView Make { get; private set; }
        public TextView Model { get; private set; }
        public TextView Vin { get; private set; }
        public TextView RenewalDate { get; private set; }
        public TextView LicensePlate { get; private set; }
        public TextView PolicyAmount { get; private set; }
        public TextView PaidAmount { get; private set; }
        public TextView OwnerSsn { get; private set; }
        public TextView PlanCode { get; private set; }
        public TextView ExpirationDate { get; private set; }
        public TextView PageNumber { get; private set; }
        public View ButtonBar { get; private set; }
        public Button Collect { get; private set; }
        public Button Details { get; private set; }

        /// <summary>
        /// Each view is looked up once per holder instead of on every bind. Any id missing from the
        /// cell layout leaves its property null.
        /// </summary>
        public VehicleViewHolder(View itemView) : base(itemView)
        {
            ClientName = itemView.FindViewById<TextView>(Resource.Id.vehicleClientName);
            Year = itemView.FindViewById<TextView>(Resource.Id.vehicleYear);
            Make = itemView.FindViewById<TextView>(Resource.Id.vehicleMake);
            Model = itemView.FindViewById<TextView>(Resource.Id.vehicleModel);
            Vin = itemView.FindViewById<TextView>(Resource.Id.vehicleVin);
            RenewalDate = itemView.FindViewById<TextView>(Resource.Id.vehicleRenewalDate);
            LicensePlate = itemView.FindViewById<TextView>(Resource.Id.vehicleLicensePlate);
            PolicyAmount = itemView.FindViewById<TextView>(Resource.Id.vehiclePolicyAmount);
            PaidAmount = itemView.FindViewById<TextView>(Resource.Id.vehiclePaidAmount);
            OwnerSsn = itemView.FindViewById<TextView>(Resource.Id.vehicleOwnerSsn);
            PlanCode = itemView.FindViewById<TextView>(Resource.Id.vehiclePlanCode);
            ExpirationDate = itemView.FindViewById<TextView>(Resource.Id.vehicleExpirationDate);
            PageNumber = itemView.FindViewById<TextView>(Resource.Id.vehiclePageNumber);
            // The button bar is held as a plain View; only the two buttons below are typed.
            ButtonBar = itemView.FindViewById(Resource.Id.vehicleButtonBar);
            Collect = itemView.FindViewById<Button>(Resource.Id.vehicleCollect);
            Details = itemView.FindViewById<Button>(Resource.Id.vehicleDetails);
        }
    }
}

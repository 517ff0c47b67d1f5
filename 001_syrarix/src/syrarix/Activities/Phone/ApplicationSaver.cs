using System;
using System.Json;
using Android.App;
using Android.Content;
using formbuilder.repositories;
using PelvoFen;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Writes the premium collected with a new-business e-application into its form and marks the form completed.
    /// </summary>
    public class ApplicationSaver
    {
        private readonly Activity _activity;
        private readonly long _appId;
        private readonly JsonObject _eApp;

        public ApplicationSaver(Activity activity, long appId, JsonObject eApp)
        {
            this._activity = activity;
            this._appId = appId;
            this._eApp = eApp;
        }

        /// <summary>
        /// The amount goes under data.amount_paid_with_application.value and the mode under
        /// data.payment_check_or_cash.data.payment_type, as the form's controls store them.
        /// </summary>
        public void SaveApplication(string amount, string mode)
        {
            // Without a linked e-application there is nothing to save.
            if (this._eApp == null || this._appId == 0) return;

            this._eApp.Apply(amount, FormDataBuilder.DATA_KEY, FormDataBuilder.AMOUNT_PAID_WITH_APPLICATION, "value");
            this._eApp.Apply(mode, FormDataBuilder.DATA_KEY, FormDataBuilder.PAYMENT_CHECK_OR_CASH, "data", FormDataBuilder.PAYMENT_TYPE);

            var values = new ContentValues();
            values.Put(FormProvider.Constants.JSON, this._eApp.ToString());
            values.Put(FormProvider.Constants.STATUS, FormProvider.Constants.STATUS_COMPLETED);
            values.Put(FormProvider.Constants.DESCRIPTION, "Completed: " + DateTime.Now.ToString());
            this._activity.ContentResolver.Update(FormProvider.Constants.CONTENT_URI, values, "_id=?", new[] { this._appId.ToString() });
        }
    }
}

/*
 * End-to-end tests drive a signed-in phone against a CompanyServer with scripted taps, typing and
 * picks, then check the rendered screen text, the top activity and database rows through
 * ReconTests.Scalar. One test covers a refused, then saved, listed and voided other-business
 * collection; another syncs a new-business payment and opens its detail; the third inserts a form
 * through the content provider, starts the detail activity with extras and checks the saved
 * payment and the form's JSON and status. The using blocks dispose the phone and the server at the
 * end of each test.
 */
using System;
using System.Json;
using Android.App;
using Android.Content;
using formbuilder.repositories;
using Xunit;

namespace SyraRix.Tests
{
    public class NewAndOtherBusinessTests
    {
        [Fact]
        public void AnOtherCollectionIsRefusedUntilComplete_ThenSavedListedAndVoided()
        {
            using (var server = new CompanyServer())
            using (var phone = ReconTests.SignedIn(server))
            {
                phone.Do("tap New and Other Business");
                phone.Do("tap other_business_btn_new");
                // Saving the empty form and confirming with Yes is expected to produce validation
                // messages for the policy number and the name rather than a saved row.
                phone.Do("tap Save");
                var screen = phone.Do("tap Yes");
                Assert.Contains("toast: Policy # must have a value.", screen);
                Assert.Contains("Name must have a value.", screen);

                phone.Do("pick other_detail_type Misc.");
                phone.Do("type other_detail_name ROSA PEREZ");
                phone.Do("type other_detail_phone_number 7875550909");
                phone.Do("type other_detail_plan 01201");
                phone.Do("type other_detail_app 1000101");
                phone.Do("type other_detail_premium 20");
                phone.Do("pick other_detail_months 1");
                phone.Do("pick other_detail_mode 1");
                phone.Do("type non_cash_id_number_1 5521");
                phone.Do("type non_cash_amount_1 40");
                // The first Save is expected to show the total, $40.00, which equals the non-cash
                // amount; the second Save, confirmed with Yes, stores the collection.
                phone.Do("tap Save");
                Assert.Contains("Total: $40.00", phone.Screen);
                phone.Do("tap Save");
                screen = phone.Do("tap Yes");

                Assert.Equal("OtherBusinessActivity", phone.Top);
                Assert.Contains("ROSA PEREZ 7875550909 Policy #: 1000101 Plan:  01201 Amount:  $40.00   Months:  2 Type:  Misc.   Payment:  Check", screen);
                // The stored row must carry both the policy number and the non-cash number, and
                // its PDAID must be filled.
                Assert.Equal(1L, ReconTests.Scalar("SELECT count(*) FROM OtherBusiness WHERE PolicyNumber = '1000101' AND NonCashOptionNumber = '5521' AND PDAID IS NOT NULL"));

                // Voiding the only list entry removes it from the list and from the table, yet one
                // Audit row naming the policy must remain.
                phone.Do("pick other_business_list 0");
                phone.Do("tap Void");
                screen = phone.Do("tap Yes");

                Assert.Contains("other_business_list ListView (0 rows)", screen);
                Assert.Equal(0L, ReconTests.Scalar("SELECT count(*) FROM OtherBusiness WHERE PolicyNumber = '1000101'"));
                Assert.Equal(1L, ReconTests.Scalar("SELECT count(*) FROM Audit WHERE Description LIKE '%policy 1000101%'"));
            }
        }

        [Fact]
        public void AtSyncAnOrphanNewBusinessPaymentOpensItsDetail()
        {
            using (var server = new CompanyServer())
            using (var phone = ReconTests.SignedIn(server))
            {
                phone.Do("tap New and Other Business");
                phone.Do("tap other_business_btn_new");
                phone.Do("pick other_detail_type SRO Nuevo Negocio");
                phone.Do("type other_detail_name ROSA PEREZ");
                phone.Do("type other_detail_phone_number 7875550909");
                phone.Do("type other_detail_plan SRO01");
                phone.Do("type other_detail_app EA01");
                phone.Do("type other_detail_premium 40");
                phone.Do("tap Save");
                phone.Do("tap Yes");
                // Back leaves the list before Sync, and the sync screen is only reached after the
                // secretary logs in with PIN 4134.
                phone.Do("back");
                phone.Do("tap Sync");
                phone.Do("tap Secretary Login");
                phone.Do("type secretary_pin_input 4134");
                phone.Do("tap Submit");
                // Until waits for the sync button to appear before it is tapped.
                phone.Until("pda_sync_btn_sync");
                var screen = phone.Do("tap pda_sync_btn_sync");
                // Sync is expected to stop on CollectionsHealthActivity, which lists the payment
                // by its application number.
                Assert.Equal("CollectionsHealthActivity", phone.Top);
                Assert.Contains("ROSA PEREZ 7875550909 Application #: EA01", screen);

                // Opening the listed entry shows the application number locked and offers Void.
                screen = phone.Do("pick lvCollectionsHealth 0");
                Assert.Equal("OtherBusinessDetailActivity", phone.Top);
                Assert.Contains("other_detail_app EditText \"EA01\" (disabled)", screen);
                Assert.Contains("void_button Button \"Void\"", screen);
            }
        }

        /// <summary>
        /// A completed e-application's premium, as the form's Complete starts its collection: the
        /// photo of the ID card is required, the camera's picture goes into the form, and the
        /// saved payment marks the form completed.
        /// </summary>
        [Fact]
        public void ANewBusinessCollectionTakesItsPhotosAndCompletesItsForm()
        {
            using (var server = new CompanyServer())
            using (var phone = ReconTests.SignedIn(server))
            {
                // The form is inserted directly through the ContentResolver as in progress, with
                // e-sign number EA01 matching the app extra; the id parsed from the returned URI
                // is passed as app_id to tie the payment to that form.
                var resolver = Application.Context.ContentResolver;
                var values = new ContentValues();
                values.Put(FormProvider.Constants.NAME, "ELENA CRUZ - Accident");
                values.Put(FormProvider.Constants.JSON, @"{""controls"": [], ""data"": {}}");
                values.Put(FormProvider.Constants.STATUS, FormProvider.Constants.STATUS_IN_PROGRESS);
                values.Put(FormProvider.Constants.E_SIGN_NUMBER, "EA01");
                long formId = ContentUris.ParseId(resolver.Insert(FormProvider.Constants.CONTENT_URI, values));

                // The activity type is resolved by name from the application assembly, and
                // RunUntilIdle lets it render before the screen is read.
                var detail = new Intent(Android.App.Device.CurrentActivity, typeof(SyraRixlication).Assembly.GetType("SyraRix.Activities.Phone.OtherBusinessDetailActivity"));
                detail.PutExtra("name", "ELENA CRUZ");
                detail.PutExtra("phone", "7875550501");
                detail.PutExtra("premium", "25.00");
                detail.PutExtra("plan", "T4865");
                detail.PutExtra("app", "EA01");
                detail.PutExtra("is_new_business", true);
                detail.PutExtra("app_id", formId);
                detail.PutExtra("collection_type", "PRN");
                Android.App.Device.CurrentActivity.StartActivityForResult(detail, 1);
                Android.App.Device.RunUntilIdle();

                var screen = phone.Screen;
                // The plan passed in the extras is shown but cannot be edited.
                Assert.Contains("other_detail_plan EditText \"T4865\" (disabled)", screen);
                phone.Do("tap Save");
                Assert.Contains("toast: Photo 1 is Required.", phone.Do("tap Yes"));

                // Tapping both image slots supplies camera pictures, so the second Save passes the
                // photo check.
                phone.Do("tap other_detail_image_1");
                phone.Do("tap other_detail_image_2");
                phone.Do("tap Save");
                phone.Do("tap Yes");

                Assert.Equal("MainActivity", phone.Top);
                Assert.Equal(1L, ReconTests.Scalar("SELECT count(*) FROM OtherBusiness WHERE Application = 'EA01' AND PlanNumber = 'T4865' AND CollectionType = 'PRN' AND Amount = 25"));
                // The form row is read back to check its JSON data and status after the payment
                // was saved.
                var cursor = resolver.Query(FormProvider.Constants.CONTENT_URI, new[] { "json", "status" }, "_id=?", new[] { formId.ToString() }, null);
                Assert.True(cursor.MoveToFirst());
                var data = (JsonObject)JsonValue.Parse(cursor.GetString(0))["data"];
                Assert.NotEmpty((string)data["image_id_card"]["encoding"]);
                // The camera's 640x480 picture is fitted to 600 on its longer side.
                var photo = Convert.FromBase64String((string)data["image_id_card"]["encoding"]);
                var bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(photo, 0, photo.Length);
                // 640 becomes 600, so the height scales by the same factor: 480 × 600 / 640 = 450.
                Assert.Equal(new[] { 600, 450 }, new[] { bitmap.Width, bitmap.Height });
                Assert.NotEmpty((string)data["other_image_1"]["encoding"]);
                // The premium passed as "25.00" is expected in the form's data as "25".
                Assert.Equal("25", (string)data["amount_paid_with_application"]["value"]);
                Assert.Equal(FormProvider.Constants.STATUS_COMPLETED, cursor.GetInt(1));
            }
        }
    }
}

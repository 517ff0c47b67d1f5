/*
 * Start tests launch the app on a fresh Phone and check that the first screen asks for the
 * secretary PIN and can open the settings, and that the forms table is seeded with five forms. A
 * Phone created with keepData keeps the stored data from the previous start, so seeding can be
 * checked across restarts.
 */
using Android.App;
using Xunit;

namespace SyraRix.Tests
{
    public class StartTests
    {
        static int Forms()
        {
            // Counts the rows of the forms table whose status is 1, read through a new
            // DatabaseHelper.
            var db = new formbuilder.repositories.DatabaseHelper(Application.Context).ReadableDatabase;
            var cursor = db.RawQuery("SELECT COUNT(*) FROM forms WHERE status = 1", null);
            cursor.MoveToFirst();
            return cursor.GetInt(0);
        }

        [Fact]
        public void AFirstStartAsksForTheSecretaryPinAndItsSettingsOpen()
        {
            using (var phone = new Phone())
            {
                Assert.Equal("SecretaryPinActivity", phone.Top);
                Assert.Contains("secretary_pin_input EditText", phone.Screen);

                Assert.Contains("config_txt_server_ip EditText", phone.Do("tap Settings"));
                Assert.Equal("SettingsActivity", phone.Top);
            }
        }

        [Fact]
        public void TheFiveFormsAreSeededOnceOnly()
        {
            using (new Phone())
                Assert.Equal(5, Forms());
            using (new Phone(keepData: true))
            {
                Assert.Equal(5, Forms());
                // A table left with only a blank form is seeded again at the next start.
                var db = new formbuilder.repositories.DatabaseHelper(Application.Context).WritableDatabase;
                var blank = new Android.Content.ContentValues();
                blank.Put("json", "{}");
                blank.Put("status", formbuilder.repositories.FormProvider.Constants.STATUS_BLANK);
                // Deleting every form and inserting one blank form leaves the table in the state
                // the next start must seed again.
                db.Delete("forms", null, null);
                db.Insert("forms", null, blank);
            }
            using (new Phone(keepData: true))
                Assert.Equal(5, Forms());
        }
    }
}

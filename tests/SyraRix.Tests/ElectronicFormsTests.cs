using System.IO;
using System.Linq;
using System.Json;
using Android.App;
using Android.Content;
using formbuilder.repositories;
using Mono.Data.Sqlite;
using Xunit;

namespace SyraRix.Tests
{
    /// <summary>
    /// The electronic application jobs as a user runs them on the device, after the README's first
    /// session: settings, secretary PIN, Change Agent (the bootstrap) and the login of agent 1234.
    /// </summary>
    public class ElectronicFormsTests
    {
        /// <summary>
        /// Name of the saved form the bootstrap leaves for agent 1234. The quote tests pick it from
        /// the dialog by this text.
        /// </summary>
        const string Saved = "CARMEN DIAZ - Accident";

        /// <summary>
        /// Phone after the full bootstrap against the given server. Tests that go through the long
        /// merged forms pass 1280 instead of 800.
        /// </summary>
        static Phone SignedIn(CompanyServer server, int screenHeight = 800)
        {
            var phone = new Phone(screenHeight: screenHeight);
            phone.Bootstrap(server);
            return phone;
        }

        /// <summary>
        /// Runs the commands in order and returns the screen after the last one. With no commands
        /// it returns the screen as it stands.
        /// </summary>
        static string Run(Phone phone, params string[] commands)
        {
            foreach (var command in commands)
                phone.Do(command);
            return phone.Screen;
        }

        /// <summary>
        /// Returns one column (json by default) of the first matching form row by _id, or null when
        /// no row matches. The condition is raw SQL handed to the provider.
        /// </summary>
        static string Form(string condition, string column = "json")
        {
            var cursor = Application.Context.ContentResolver.Query(FormProvider.Constants.CONTENT_URI, new[] { column }, condition, null, "_id");
            var value = cursor.MoveToFirst() ? cursor.GetString(0) : null;
            cursor.Close();
            return value;
        }

        /// <summary>
        /// Number of form rows the condition matches, zero when none.
        /// </summary>
        static long Count(string condition)
        {
            var cursor = Application.Context.ContentResolver.Query(FormProvider.Constants.CONTENT_URI, new[] { "_id" }, condition, null, null);
            var count = cursor.Count;
            cursor.Close();
            return count;
        }

        [Fact]
        public void EachTabListsItsFormsASavedOneOpensReadOnlyAndSelectedOnesAreDeleted()
        {
            using (var server = new CompanyServer())
            using (var phone = SignedIn(server))
            {
                Assert.Contains("0: Auto Liability", phone.Do("tap Electronic Forms"));
                Assert.Contains("(0 rows)", phone.Do("tap Sold"));
                var saved = phone.Do("tap Saved");
                Assert.Contains("0: " + Saved, saved);

                // A saved form opens with its fields disabled.
                var form = phone.Do("pick android:list 0");
                Assert.Equal("FormBuilderActivity", phone.Top);
                Assert.Contains("firstName EditText \"CARMEN\" (disabled)", form);
                Assert.Contains("ESIGN_NUMBER TextView \"FA07\"", phone.Do("tap Form Review"));

                phone.Do("back");
                phone.Do("tap Requested");
                // A long tap selects the row instead of opening it, and the title counts the
                // selection.
                Assert.Contains("FormSelectionActivity \"1 Selected\"", phone.Do("longtap Auto Liability"));
                Assert.Contains("(0 rows)", phone.Do("menu Delete"));
                Assert.Equal(0, Count("status = 2"));
            }
        }

        [Fact]
        public void AFormShowsEachControlsErrorResetsAndKeepsWhatWasTypedWhenLeft()
        {
            using (var server = new CompanyServer())
            using (var phone = SignedIn(server))
            {
                // Eight digits, short of the ten the phone field takes.
                Run(phone, "tap Electronic Forms", "pick android:list 0", "type firstName Juan", "type textbox#1 78755501");
                var errors = phone.Do("menu Validate");
                Assert.Contains("lastName EditText \"\" (hint \"Last name\") (error \"Cannot be empty\")", errors);
                Assert.Contains("textbox EditText \"78755501\" (error \"10 digit phone number expected.\")", errors);

                // Reset clears what was typed, so the names and phone are entered again.
                Assert.Contains("firstName EditText \"\"", phone.Do("menu Reset Form"));
                // Leaving with back saves the form rather than dropping it. The list then shows
                // the name in capitals.
                Run(phone, "type firstName Juan", "type lastName Perez", "type textbox#1 7875550404", "back");

                Assert.Contains("0: JUAN PEREZ - Auto Liability", phone.Screen);
                var data = JsonValue.Parse(Form("status = 2"))["data"];
                Assert.Equal("7875550404", (string)data["primary_insured_phone_number_1"]["value"]);
                Assert.Contains("firstName EditText \"JUAN\"", phone.Do("pick android:list 0"));
            }
        }

        [Fact]
        public void AQuoteMakesTheMergedFormWithTheImportedAnswersAndEveryControlFills()
        {
            using (var server = new CompanyServer())
            using (var phone = SignedIn(server, 1280))
            {
                // Answering No to the same-person question adds the Policy Holder and Policy
                // Holder Signature pages checked below.
                Run(phone, "tap Calculator", "pick spPlans Accident", "tap txtCFacAFace10cnt");
                Assert.Contains("Is the policy holder the same person as the insured?", phone.Screen);
                Assert.Contains("0: Funeral & Accident Plan [x]", phone.Do("tap No"));
                Assert.Contains("Is this a new policy", phone.Do("tap Proceed"));
                Assert.Contains(Saved, phone.Do("tap Yes"));

                var form = phone.Do("pick dialog " + Saved + " Completed: 11/20/2026 10:15:00 AM");
                Assert.Equal("FormBuilderActivity", phone.Top);
                Assert.Contains("TextView \"Policy Holder\"", form);
                Assert.Contains("TextView \"Policy Holder Signature\"", form);
                Assert.Contains("firstName EditText \"CARMEN\"", form);

                var details = phone.Do("tap Insured Details");
                Assert.Contains("TextView \"$10,000.00\"", details);
                Assert.DoesNotContain("Give the details", details);
                // Nine feet is outside 0 to 8. Copy repeats the typed address into the second
                // address control, so it is counted twice below. Page 101 fills its name, and
                // Yes#1 brings up the details question.
                Run(phone, "type heightFeet 9", "type file URB. SOL", "tap copy", "type pageNumber 101", "tap Yes#1");
                details = phone.Do("menu Validate");
                Assert.Contains("heightFeet EditText \"9\" (error \"Must be between 0 and 8.\")", details);
                Assert.Contains("pageName TextView \"ANA TORRES\"", details);
                Assert.Contains("TextView \"Give the details\"\n  textbox EditText \"\" (error \"Cannot be empty.\")", details);
                Assert.Equal(2, Regex(details, "file EditText \"URB. SOL\""));

                // Filling a member adds a blank row after it, hence two firstName fields and a
                // Remove button.
                Run(phone, "tap Family", "type firstName Luis", "type lastName Diaz", "pick spinner 2", "tap signature_display");
                var family = phone.Screen;
                Assert.Equal(2, Regex(family, "firstName EditText"));
                Assert.Contains("delete_button Button \"Remove\"", family);
                Run(phone, "menu Save");
                var data = JsonValue.Parse(Form("status = 2 AND number = '233'"))["data"];
                Assert.Equal("LUIS", (string)data["family_members"][0]["member_name"]["firstName"]);
                Assert.Equal("9", (string)data["primary_insured_height"]["feet"]);
                Assert.Equal("Yes", (string)data["health"]["data"]["hospitalized"]);
                // Only the length of the photo encoding is checked, not its content.
                Assert.True(((string)data["id_photo"]["encoding"]).Length > 100);
                Assert.Equal("9.50", (string)data["premium_to_collect"]);
            }
        }

        [Fact]
        public void AnAgentWithNoSavedFormsStartsANewPolicyFromTheBlankFormOfTheChosenTemplates()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone(screenHeight: 1280))
            {
                // Agent 1245 has no saved forms, so the dialog offers only the blank template at
                // position 0.
                phone.Bootstrap(server, "1245", "4145");
                Run(phone, "tap Calculator", "pick spPlans Accident", "tap txtCFacAFace10cnt", "tap No", "tap Proceed");
                Assert.Contains("0: Funeral & Accident Plan Blank", phone.Do("tap Yes"));
                Assert.Contains("TextView \"Policy Holder\"", phone.Do("pick dialog 0"));
                Assert.Equal("FormBuilderActivity", phone.Top);
            }
        }

        static int Regex(string text, string pattern) => System.Text.RegularExpressions.Regex.Matches(text, System.Text.RegularExpressions.Regex.Escape(pattern)).Count;

        [Fact]
        public void AFinishedApplicationGetsItsESignNumberIsCollectedAndStoredAsSoldWithItsSignature()
        {
            using (var server = new CompanyServer())
            using (var phone = SignedIn(server, 1280))
            {
                Run(phone, "tap Calculator", "pick spPlans IRP", "tap txtCreateIRPApp", "tap Yes", "tap Proceed", "tap Yes",
                    "pick dialog " + Saved + " Completed: 11/20/2026 10:15:00 AM");
                Assert.Contains("TextView \"IRP\"\n  TextView \"INS-M-N-30\"\n  TextView \"25\"\n  TextView \"$11.25\"", phone.Do("tap Coverage"));
                Run(phone, "pick spinner Monthly", "tap Beneficiary", "type firstName Luis", "type lastName Diaz", "type textbox Hijo");
                // Finish stays disabled until the signature page is completed.
                Assert.Contains("FINISH_BUTTON Button \"Finish\" (disabled)", phone.Do("tap Form Review"));

                Run(phone, "tap Proposed Insured Signature", "tap form_control_disclaimer_expandCollapseText", "tap form_control_sentence_checkbox", "tap signature_display");
                Assert.Contains("SignaturePadView (signed)", phone.Do("type SignaturePadView Carmen Diaz"));
                Run(phone, "tap OK");
                // The trailing newline ensures "(disabled)" no longer follows the button.
                Assert.Contains("FINISH_BUTTON Button \"Finish\"\n", phone.Do("tap Form Review"));
                // The first finished application in this setup gets EA01.
                Assert.Contains("The E-Sign number for this application is: \nEA01", phone.Do("tap Finish"));

                // The collect screen is prefilled from the application: name, e-sign number,
                // phone.
                var collect = phone.Do("tap OK");
                Assert.Equal("OtherBusinessDetailActivity", phone.Top);
                Assert.Contains("other_detail_name EditText \"CARMEN DIAZ\"", collect);
                Assert.Contains("other_detail_app EditText \"EA01\"", collect);
                Assert.Contains("other_detail_phone_number EditText \"7875550303\"", collect);
                Run(phone, "tap other_detail_image_1", "tap Save", "tap Yes");

                Assert.Equal("CalculatorActivity", phone.Top);
                // Once collected, the row is stored with status 3 and its e-sign number.
                Assert.Equal("EA01", Form("status = 3", "esign"));
                var signature = (string)JsonValue.Parse(Form("status = 3"))["data"]["primary_insured_signature"]["value"];
                // Only the first 11 characters of the stored signature value are compared.
                Assert.Equal("iVBORw0KGgo", signature.Substring(0, 11));
            }
        }

        /// <summary>
        /// Date this many months from today, in the datepicker's yyyy-MM-dd text, so the test holds
        /// as the clock moves. Day(13) is thirteen months ahead.
        /// </summary>
        static string Day(int months) => System.DateTime.Now.AddMonths(months).ToString("yyyy-MM-dd");

        [Fact]
        public void AnAutoLiabilityApplicationFromTheMenuCollectsItsFirstInstallmentAndAnExpiryItCannotSplitCreatesNone()
        {
            using (var server = new CompanyServer())
            using (var phone = SignedIn(server))
            {
                // A new Auto Liability application defaults to a private vehicle, an expiry two
                // months out and $99.00 due.
                var opened = Run(phone, "tap Electronic Forms", "menu Auto Liability Application");
                Assert.Contains("PersonalVehicle RadioButton \"Privado\" [x]", opened);
                Assert.Contains("PolicyExpirationButton Button \"" + System.DateTime.Now.AddMonths(2).ToString("MM/yyyy") + "\"", opened);
                Assert.Contains("AutoLiabilityPremiumDue TextView \"$99.00\"", opened);

                // Thirteen months out is rejected with a toast and $0.00 due, and Create then
                // opens no dialog.
                Run(phone, "tap PolicyExpirationButton", "type android:datepicker " + Day(13));
                var invalid = phone.Do("tap OK");
                Assert.Contains("toast: Expiration date is invalid.", invalid);
                Assert.Contains("AutoLiabilityPremiumDue TextView \"$0.00\"", invalid);
                Assert.DoesNotContain("-- dialog", phone.Do("tap Create"));

                // Five months out with a commercial vehicle. Spinner position 2 is "3"
                // installments, of four choices.
                var quote = Run(phone, "menu Auto Liability Application", "tap CommercialVehicle", "tap PolicyExpirationButton",
                    "type android:datepicker " + Day(5), "tap OK", "pick AL_NumInstallmentSelection 2");
                Assert.Contains("AL_NumInstallmentSelection Spinner = \"3\" of 4", quote);
                // A premium of 148 over 3 installments is 148 / 3 = 49.33..., shown as $49.34. The
                // last of the three falls two months from now.
                Assert.Contains("AutoLiabilityPremiumDue TextView \"$49.34\"", quote);
                Assert.Contains("AutoLiabilityLastPayment TextView \"" + System.DateTime.Now.AddMonths(2).ToShortDateString() + "\"", quote);

                Run(phone, "tap Create", "tap Yes", "tap Proceed", "tap Yes", "pick dialog Auto Liability Policy Blank",
                    "type firstName Ana", "type lastName Rivera", "type textbox#1 123456789", "tap form_control_sex_options_female",
                    "type textbox#2 7875551234", "type EDIT_URB_POBOXHCRR Las Lomas", "type EDIT_NUMBERSTREET 12 Calle 3",
                    "type EDIT_CITY San Juan", "type EDIT_ZIP 00921", "type EDIT_COUNTRY PR", "tap Vehicle",
                    "type textbox#1 Toyota", "type textbox#2 Corolla", "type textbox#3 2018", "type textbox#4 ABC123", "type textbox#5 VIN123",
                    "tap Proposed Insured Signature", "tap form_control_disclaimer_expandCollapseText", "tap form_control_sentence_checkbox",
                    "tap signature_display", "type SignaturePadView Ana Rivera", "tap OK", "tap Form Review");
                Assert.Contains("EA01", phone.Do("tap Finish"));

                var collect = phone.Do("tap OK");
                Assert.Contains("other_detail_premium EditText \"49.34\"", collect);
                // On the collect screen the months spinner is fixed at 1 and disabled.
                Assert.Contains("other_detail_months Spinner = \"1\" of 12 (disabled)", collect);
                Assert.Contains("other_detail_type Spinner = \"SRO Nuevo Negocio\"", collect);
                var data = JsonValue.Parse(Form("esign = 'EA01'"))["data"];
                // String values are read as stored and other values through ToString, so a number
                // or boolean compares by its JSON text.
                Assert.Equal(new[] { "VCU", "148", "49.34", "3", "true", "SRO-N" },
                    new[] { "plan", "premium", "premium_to_collect", "installments", "policy_holder_is_owner", "collection_type" }
                        .Select(key => data[key].JsonType == JsonType.String ? (string)data[key] : data[key].ToString()));

                Run(phone, "tap other_detail_image_1", "tap Save", "tap Yes", "back");
                // The collection shows in Recon at row 3 as new business.
                Assert.Contains("3: SRO New Business $49.34", phone.Do("tap Recon"));
            }
        }

        [Fact]
        public void AFinishedProspectIsPendingThenUploadedAtTheNextSync()
        {
            using (var server = new CompanyServer())
            using (var phone = SignedIn(server))
            {
                // Finishing a form opened from the list returns to the selection screen with no
                // collect step.
                Run(phone, "tap Electronic Forms", "pick android:list 0", "type firstName Juan", "type lastName Perez", "type textbox#1 7875550404",
                    "tap Form Review", "tap Finish");
                Assert.Equal("FormSelectionActivity", phone.Top);
                // Until the next sync the finished prospect sits in Cancelled and Approved with
                // status 6 and the next e-sign number.
                Assert.Contains("0: JUAN PEREZ - Auto Liability Completed:", phone.Do("tap Cancelled and Approved"));
                Assert.Equal("FA08", Form("status = 6", "esign"));

                Run(phone, "back", "tap Sync", "tap Secretary Login", "type secretary_pin_input 4134", "tap Submit", "tap pda_sync_btn_sync", "tap Continue to Sync");
                Assert.Contains("Sync Complete", phone.Screen);
                // After the sync the row has status 7 and the server holds it as a Prospect.
                Assert.Equal(1, Count("status = 7"));
                Assert.Equal("JUAN PEREZ - Auto Liability", ServerScalar(server, "SELECT Name FROM PushedApplication WHERE Kind = 'Prospect'"));
            }
        }

        static object ServerScalar(CompanyServer server, string sql)
        {
            // Reads the server's database file directly to see what the sync stored. ExecuteScalar
            // gives the first column of the first row, or null when there is none.
            using (var cn = new SqliteConnection("Data Source=" + Path.Combine(server.Folder, "renrelio-server.db3")))
            {
                cn.Open();
                using (var command = new SqliteCommand(sql, cn))
                    return command.ExecuteScalar();
            }
        }

        [Fact]
        public void SyncPullsTemplatesAsNewFormsSendsCompletedOnesAndBringsProcessedOnesBackOnce()
        {
            using (var server = new CompanyServer())
            using (var phone = SignedIn(server))
            {
                // The bootstrap already holds template 486 with status 1, and no form numbered 0.
                Assert.Equal("Consent", Form("status = 1 AND number = '486'", "name"));
                Assert.Equal(0, Count("number = '0'"));

                Run(phone, "tap Sync", "tap Secretary Login", "type secretary_pin_input 4134", "tap Submit");
                // Refresh Data ends at the agent login, so each refresh is followed by logging in
                // agent 1234 again. Two refreshes run before the checks.
                Run(phone, "menu Refresh Data", "tap Yes", "tap Ok", "type login_agent_number 1234", "tap Login",
                    "tap Sync", "tap Secretary Login", "type secretary_pin_input 4134", "tap Submit", "menu Refresh Data", "tap Yes");
                // After them the FA08 prospect is back with status 2 and FA07 with status 4.
                Assert.Equal(1, Count("status = 2 AND esign = 'FA08'"));
                Assert.Equal(1, Count("status = 4 AND esign = 'FA07'"));

                // A completed form added straight through the provider, so the next sync has one
                // to send.
                var values = new ContentValues();
                values.Put("name", "ANA RIVERA - Accident");
                values.Put("number", "233");
                values.Put("json", "{\"controls\":[],\"data\":{}}");
                values.Put("status", FormProvider.Constants.STATUS_COMPLETED);
                values.Put("esign", "EA05");
                Application.Context.ContentResolver.Insert(FormProvider.Constants.CONTENT_URI, values);
                Run(phone, "tap Ok", "type login_agent_number 1234", "tap Login",
                    "tap Sync", "tap Secretary Login", "type secretary_pin_input 4134", "tap Submit", "tap pda_sync_btn_sync", "tap Continue to Sync");

                // The server marks EA05 processed, and the phone then holds exactly one EA05 row,
                // with status 4.
                Assert.Equal("ANA RIVERA - Accident", ServerScalar(server, "SELECT Name FROM PushedApplication WHERE EsignNumber = 'EA05' AND IsProcessed = 1"));
                Assert.Equal(1, Count("status = 4 AND esign = 'EA05'"));
            }
        }
    }
}

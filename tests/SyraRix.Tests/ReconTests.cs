using System;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

namespace SyraRix.Tests
{
    public class ReconTests
    {
        /// <summary>The README's first start: the server's address, the secretary PIN, the agent's bootstrap, then the login.</summary>
        internal static Phone SignedIn(CompanyServer server, string agent = "1234", string secretaryPin = "4134")
        {
            // A new Phone, so the device data starts empty before the bootstrap.
            var phone = new Phone();
            phone.Bootstrap(server, agent, secretaryPin);
            return phone;
        }

        /// <summary>
        /// Each call opens its own connection to the device's database under Home. ExecuteScalar
        /// answers SQLite counts as long, hence the 1L comparisons.
        /// </summary>
        internal static object Scalar(string sql)
        {
            using (var cn = new SqliteConnection("Data Source=" + Path.Combine(Phone.Home, "renrelio.db3") + ";"))
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    return cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Dates are typed into the pickers as yyyy-MM-dd. The screen after the end date's OK holds
        /// the filtered list.
        /// </summary>
        static string Between(Phone phone, string from, string to)
        {
            phone.Do("tap Transactions");
            phone.Do("tap recon_use_dates");
            phone.Do("tap recon_start_date");
            phone.Do("type android:datepicker " + from);
            phone.Do("tap OK");
            phone.Do("tap recon_end_date");
            phone.Do("type android:datepicker " + to);
            return phone.Do("tap OK");
        }

        [Fact]
        public void TheAgentsCollectionsBetweenDatesOpenTheirPageOrTheirNewBusiness()
        {
            using (var server = new CompanyServer())
            using (var phone = SignedIn(server))
            {
                // The bootstrap already synced, so a last sync time is set.
                Assert.DoesNotContain("Last Sync: Not Set", phone.Do("tap Recon"));
                var screen = Between(phone, "2026-12-01", "2026-12-31");

                // These three transactions come from the server's test data for December 2026.
                Assert.Contains("3 transaction(s)", screen);
                Assert.Contains("Pol/App:  A5501", screen);

                // Row 1 is a new-business payment and opens its detail; row 0 is a regular
                // collection and opens its page.
                screen = phone.Do("pick recon_transactions_list 1");
                Assert.Equal("OtherBusinessDetailActivity", phone.Top);
                Assert.Contains("other_detail_app EditText \"A5501\"", screen);
                Assert.Contains("other_detail_plan EditText \"01201\"", screen);
                Assert.Contains("void_button Button \"Void\"", screen);

                phone.Do("back");
                screen = phone.Do("pick recon_transactions_list 0");
                Assert.Equal("RegularCollectionActivity", phone.Top);
                Assert.Contains("regular_collection_page TextView \"102\"", screen);
            }
        }

        [Fact]
        public void ADistrictManagerPicksAllOrOneAgent()
        {
            // Agent 1201 with PIN 4120 signs in as a district manager, whose selector lists "All"
            // plus agents, 3 entries in all.
            using (var server = new CompanyServer())
            using (var phone = SignedIn(server, "1201", "4120"))
            {
                var screen = phone.Do("tap Recon");
                Assert.Contains("recon_agent_selector Spinner = \"All\" of 3", screen);
                Assert.Contains("Payments for Month $30.00", screen);

                Assert.Contains("4 transaction(s)", Between(phone, "2026-12-01", "2026-12-31"));

                // Picking position 2 narrows the list to one agent's single transaction.
                screen = phone.Do("pick recon_agent_selector 2");
                Assert.Contains("1 transaction(s)", screen);
                Assert.Contains("Debit:  1245", screen);
            }
        }
    }
}

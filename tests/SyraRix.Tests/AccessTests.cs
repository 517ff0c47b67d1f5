using System;
using System.IO;
using Android.App;
using Mono.Data.Sqlite;
using Xunit;

namespace SyraRix.Tests
{
    /// <summary>A new user's way in, as the README's start shows it, and the data of both sides.</summary>
    static class Access
    {
        /// <summary>
        /// This is the same file CollectionTests reads, in the phone's data folder.
        /// </summary>
        public static string Database => Path.Combine(Phone.Home, "renrelio.db3");

        /// <summary>From the main screen through the secretary login to the sync menu.</summary>
        public static string SyncMenu(this Phone phone, string pin = "4134")
        {
            // Returns the screen shown after Submit. The default PIN is the secretary PIN the
            // tests accept.
            phone.Do("tap btnSync");
            phone.Do("tap Secretary Login");
            phone.Do("type secretary_pin_input " + pin);
            return phone.Do("tap Submit");
        }

        public static object Server(this CompanyServer server, string sql, params object[] values)
        {
            return Sql(Path.Combine(server.Folder, RenreLioServer.ServerData.DATABASE_NAME), sql, values);
        }

        public static object Local(string sql, params object[] values)
        {
            return Sql(Database, sql, values);
        }

        public static object Sql(string path, string sql, params object[] values)
        {
            using (var cn = new SqliteConnection("Data Source=" + path + ";"))
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                        cmd.Parameters.AddWithValue("@p" + i, values[i]);
                    return cmd.ExecuteScalar();
                }
            }
        }
    }

    public class AccessTests
    {
        [Fact]
        public void TheServiceUrlIsSavedAndOneTheCodeRejectsIsRefused()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                Assert.Contains("http://10.103.x.10/", phone.Do("tap Settings"));
                phone.Do("type config_txt_server_ip my server");
                // A value that is not a URL is refused, and the settings screen stays on top.
                Assert.Contains("toast: Invalid Url Format", phone.Do("tap Save"));
                Assert.Equal("SettingsActivity", phone.Top);

                phone.Do("type config_txt_server_ip " + server.Address);
                phone.Do("tap Save");
                // A valid address is kept, and the start goes on to the secretary PIN.
                Assert.Equal("SecretaryPinActivity", phone.Top);
                Assert.Contains("config_txt_server_ip EditText \"" + server.Address + "\"", phone.Do("tap Settings"));
            }
        }

        [Fact]
        public void AWrongSecretaryPinIsRefusedAndTheRightOneOpensTheSyncMenu()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                Assert.Contains("toast: Invalid Pin", phone.FirstStart(server, "1111"));
                Assert.Equal("SecretaryPinActivity", phone.Top);

                phone.Do("type secretary_pin_input 4134");
                var screen = phone.Do("tap Submit");
                Assert.Equal("SyncMenuActivity", phone.Top);
                // No agent is stored before the first sync, so Sync stays disabled.
                Assert.Contains("Agent Number : not set", screen);
                Assert.Contains("pda_sync_btn_sync Button \"Sync\" (disabled)", screen);
            }
        }

        [Fact]
        public void AnUnreachableServerIsToldApartFromAWrongPin()
        {
            using (var phone = new Phone())
            {
                phone.Do("tap Settings");
                phone.Do("type config_txt_server_ip 127.0.0.1:1");
                phone.Do("tap Save");
                phone.Do("type secretary_pin_input 4134");
                Assert.Contains("toast: Problem validating secretary PIN.  Please validate connection settings.", phone.Do("tap Submit"));
            }
        }

        [Fact]
        public void TheBootstrapPullsTheAgentsDataAndTheMainScreenShowsHim()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                var main = phone.Bootstrap(server);
                Assert.Equal("MainActivity", phone.Top);
                Assert.Contains("txtAgentName TextView \"JOSE ORTIZ\"", main);
                Assert.Contains("txtAgentNumber TextView \"1234\"", main);
                Assert.Contains("txtCurrentMonth TextView \"December 2026\"", main);

                // The server's calculator.db reaches the phone byte for byte.
                Assert.Equal(File.ReadAllBytes(Path.Combine(server.Folder, "calculator.db")), File.ReadAllBytes(Path.Combine(Phone.Home, "calculator.db")));
                var forms = new formbuilder.repositories.DatabaseHelper(Application.Context).ReadableDatabase.RawQuery("SELECT COUNT(*) FROM forms WHERE status = 1 AND number = '39'", null);
                forms.MoveToFirst();
                Assert.Equal(1, forms.GetInt(0));
                // The bootstrap leaves the same LastSync on both sides.
                Assert.Equal(server.Server("SELECT LastSync FROM Agent WHERE AgentNumber = '1234'"), Access.Local("SELECT LastSync FROM Agent WHERE AgentNumber = '1234'"));
            }
        }

        [Fact]
        public void TheNextStartTakesTheStoredAgentNumberOnlyOrTheSecretaryLogin()
        {
            using (var server = new CompanyServer())
            {
                using (var phone = new Phone())
                    phone.Bootstrap(server);
                // keepData keeps the first phone's files, so this start finds the stored agent and
                // opens the login screen.
                using (var phone = new Phone(keepData: true))
                {
                    Assert.Equal("LoginActivity", phone.Top);
                    phone.Do("type login_agent_number 1201");
                    // Only the stored agent number is taken.
                    Assert.Contains("toast: Invalid agent number", phone.Do("tap Login"));

                    phone.Do("type login_agent_number 1234");
                    Assert.Contains("JOSE ORTIZ", phone.Do("tap Login"));
                }
                using (var phone = new Phone(keepData: true))
                {
                    Assert.Contains("secretary_pin_btn_cancel Button \"Cancel\"", phone.Do("tap Secretary Login"));
                    Assert.Equal("SecretaryPinActivity", phone.Top);
                }
            }
        }

        [Fact]
        public void ALoginWithoutASyncInTheLastFiveDaysIsSentToTheSecretaryLogin()
        {
            using (var server = new CompanyServer())
            {
                using (var phone = new Phone())
                    phone.Bootstrap(server);
                // A sync exactly five days old already counts as not recent. "s" writes the
                // sortable form yyyy-MM-ddTHH:mm:ss.
                Access.Local("UPDATE Agent SET LastSync = @p0", DateTime.Now.AddDays(-5).ToString("s"));
                using (var phone = new Phone(keepData: true))
                {
                    phone.Do("type login_agent_number 1234");
                    Assert.Contains("toast: There is no recent sync. Use the secretary login to sync.", phone.Do("tap Login"));
                    Assert.Equal("LoginActivity", phone.Top);
                }
            }
        }

        [Fact]
        public void ARefusedChangeOfAgentLeavesTheAgentHeHad()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                phone.Bootstrap(server);
                phone.SyncMenu();
                phone.Do("menu Change Agent");
                phone.Do("type change_agent_number 1201");
                phone.Do("tap Ok");
                // Until waits for the failure message before the dialog is dismissed.
                phone.Until("Sync Failed. Please Try Again");
                phone.Do("tap Ok");

                phone.Do("tap Secretary Login");
                phone.Do("type secretary_pin_input 4134");
                Assert.Contains("Agent Number : 1234", phone.Do("tap Submit"));
            }
        }

        [Fact]
        public void TheAgentPinGivesTheSecretaryPinAndASyncMenuWithoutItsMenu()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                phone.Bootstrap(server);
                phone.Do("tap btnSync");
                phone.Do("tap Secretary Login");
                // With the agent-PIN box ticked, the secretary PIN is refused and the agent's PIN
                // 7334 is taken.
                phone.Do("tap chkUseAgentPin");
                phone.Do("type secretary_pin_input 4134");
                Assert.Contains("toast: Invalid Pin", phone.Do("tap Submit"));

                phone.Do("type secretary_pin_input 7334");
                var screen = phone.Do("tap Submit");
                Assert.Equal("SyncMenuActivity", phone.Top);
                Assert.DoesNotContain("menu:", screen);
                // After the agent-PIN route, the stored secretary PIN reads 4134.
                Assert.Equal("4134", new IxbeRo.AppPreferences(Application.Context).GetSecretaryPin());
            }
        }
    }
}

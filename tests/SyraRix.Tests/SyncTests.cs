using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using formbuilder.repositories;
using IxbeRo;
using Xunit;

namespace SyraRix.Tests
{
    public class SyncTests
    {
        // A collection and a new-business payment as the device writes them, waiting for the push.
        const string Collection = @"INSERT INTO Transactions (Amount, AgentNumber, PolicyNumber, PolicyPlan, TransactionDate, CollectingAgent, PDABatchStatus, CurDLPMult, PagePremium, CollectionType, Source, PDAID)
            VALUES (32.0, '1234', '1000201', '01201', @p0, '1234', 'C', 1, 32.0, 'PRM', 'PDA', @p1)";
        const string NewBusiness = @"INSERT INTO OtherBusiness (Application, PlanNumber, Amount, AgentNumber, TransDate, IsNewBusiness, Premium, PremMult, Name, PhoneNumber, PDABatchStatus, CollectionType, Source, PDAID)
            VALUES (@p0, '39', 25.0, '1234', @p1, 1, 25.0, 1, @p2, '7875550702', 'C', 'PRN', 'PDA', @p3)";

        /// <summary>
        /// Answers the PDAID so a test can find this row; after a successful push and pull no local
        /// row keeps a PDAID.
        /// </summary>
        static string Collect()
        {
            var pdaId = Guid.NewGuid().ToString();
            Access.Local(Collection, DateTime.Now.ToString("s"), pdaId);
            return pdaId;
        }

        /// <summary>
        /// The "esign" column is written by name. A prospect passes null.
        /// </summary>
        static void Form(string number, int status, string esign)
        {
            var values = new ContentValues();
            values.Put(FormProvider.Constants.NAME, "Form " + number);
            values.Put(FormProvider.Constants.NUMBER, number);
            values.Put(FormProvider.Constants.JSON, "{\"controls\":[],\"data\":{}}");
            values.Put(FormProvider.Constants.STATUS, status);
            values.Put("esign", esign);
            Application.Context.ContentResolver.Insert(FormProvider.Constants.CONTENT_URI, values);
        }

        /// <summary>
        /// Answers the e-sign numbers of the forms with this status.
        /// </summary>
        static List<string> Forms(int status)
        {
            var list = new List<string>();
            var cursor = Application.Context.ContentResolver.Query(FormProvider.Constants.CONTENT_URI, new[] { "esign" }, "status=?", new[] { status.ToString() }, null);
            while (cursor.MoveToNext())
                list.Add(cursor.GetString(0));
            cursor.Close();
            return list;
        }

        /// <summary>
        /// Sync opens the health list; its Exit button runs the push and pull and answers the
        /// result.
        /// </summary>
        static string Sync(Phone phone)
        {
            phone.Do("tap Sync");
            return phone.Do("tap btnCollectionsHealthExit");
        }

        [Fact]
        public void ASyncListsOrphanNewBusinessThenPushesTheLocalRowsAndPulls()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                phone.Bootstrap(server);
                var collection = Collect();
                // EA01 has a completed form below and EA02 has none, so only LUIS COLON is listed
                // as an orphan.
                Access.Local(NewBusiness, "EA01", DateTime.Now.ToString("s"), "CARMEN RIVERA", Guid.NewGuid().ToString());
                Access.Local(NewBusiness, "EA02", DateTime.Now.ToString("s"), "LUIS COLON", Guid.NewGuid().ToString());
                Form("39", FormProvider.Constants.STATUS_COMPLETED, "EA01");
                Form("987", FormProvider.Constants.STATUS_PROSPECT, null);
                // The device starts with prefix EB. After sync it also holds EC, which the server
                // assigns to agent 1234.
                Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit().PutString("esign.prefixes", "[\"EB\"]").Commit();
                phone.SyncMenu();

                var health = phone.Do("tap Sync");
                Assert.Contains("lvCollectionsHealth ListView (1 rows)", health);
                Assert.Contains("LUIS COLON", health);
                // Opening an orphan's detail and going back returns to the health list; the sync
                // goes on only at Exit.
                Assert.Contains("other_detail_app EditText \"EA02\"", phone.Do("pick lvCollectionsHealth 0"));
                phone.Do("back");
                Assert.Equal("CollectionsHealthActivity", phone.Top);
                Assert.Contains("Sync Complete", phone.Do("tap btnCollectionsHealthExit"));

                // With the server's default settings the collection is processed in the same sync.
                Assert.Equal(1L, server.Server("SELECT COUNT(*) FROM PushedRow WHERE TableName = 'Transactions' AND PDAID = @p0 AND IsProcessed = 1", collection));
                // Both OtherBusiness rows are pushed, the listed orphan included.
                Assert.Equal(2L, server.Server("SELECT COUNT(*) FROM PushedRow WHERE TableName = 'OtherBusiness'"));
                // A completed form goes up as an Application, a prospect as a Prospect.
                Assert.Equal(1L, server.Server("SELECT COUNT(*) FROM PushedApplication WHERE Kind = 'Application' AND EsignNumber = 'EA01'"));
                Assert.Equal(1L, server.Server("SELECT COUNT(*) FROM PushedApplication WHERE Kind = 'Prospect'"));
                // After the pull the collection is back without a PDAID but with an UploadDate,
                // and with the same amount.
                Assert.Equal(0L, Access.Local("SELECT COUNT(*) FROM Transactions WHERE PDAID IS NOT NULL"));
                Assert.Equal(1L, Access.Local("SELECT COUNT(*) FROM Transactions WHERE PolicyNumber = '1000201' AND UploadDate IS NOT NULL AND Amount = 32.0"));
                Assert.Contains("EA01", Forms(FormProvider.Constants.STATUS_PROCESSED));
                Assert.Single(Forms(FormProvider.Constants.STATUS_PROSPECT_UPLOADED));
                Assert.Equal(server.Server("SELECT LastSync FROM Agent WHERE AgentNumber = '1234'"), Access.Local("SELECT LastSync FROM Agent WHERE AgentNumber = '1234'"));
                Assert.Contains("\"EB\",\"EC\"", Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Application.Context).GetString("esign.prefixes", ""));
                Assert.Equal("1234", server.Server("SELECT AgentNumber FROM ESignPrefix WHERE Prefix = 'EC'"));
            }
        }

        [Fact]
        public void NoPullWhileTheServerHoldsUnprocessedRows()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                phone.Bootstrap(server);
                // With ProcessOnPush off, pushed rows stay unprocessed on the server.
                server.Server("UPDATE Setting SET Value = '0' WHERE Name = 'ProcessOnPush'");
                server.Server("UPDATE Agent SET AgentName = 'JOSE A. ORTIZ' WHERE AgentNumber = '1234'");
                var collection = Collect();
                phone.SyncMenu();

                Assert.Contains("Sync Complete", Sync(phone));
                // The local collection keeps its PDAID, yet the agent's new name still comes down.
                Assert.Equal(collection, Access.Local("SELECT PDAID FROM Transactions WHERE PDAID IS NOT NULL"));
                Assert.Equal("JOSE A. ORTIZ", Access.Local("SELECT AgentName FROM Agent WHERE AgentNumber = '1234'"));

                // Once the server has processed the rows, the next sync replaces the local one.
                server.Server("UPDATE PushedRow SET IsProcessed = 1");
                // Each new sync needs the secretary PIN again.
                phone.Do("tap Ok");
                phone.Do("tap Secretary Login");
                phone.Do("type secretary_pin_input 4134");
                phone.Do("tap Submit");
                Assert.Contains("Sync Complete", Sync(phone));
                Assert.Equal(0L, Access.Local("SELECT COUNT(*) FROM Transactions WHERE PDAID IS NOT NULL"));
            }
        }

        [Fact]
        public void APushTheServerRefusesFailsTheSyncAndKeepsTheRows()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                phone.Bootstrap(server);
                var collection = Collect();
                phone.SyncMenu();
                phone.Do("tap Sync");
                // The PIN changes on the server after Sync was tapped but before Exit, so the push
                // with 4134 is refused.
                server.Server("UPDATE AgentPin SET SecretaryPIN = '4999' WHERE AgentNumber = '1234'");

                Assert.Contains("Sync Failed. Please Try Again", phone.Do("tap btnCollectionsHealthExit"));
                // A failed push keeps the local row and leaves nothing on the server.
                Assert.Equal(collection, Access.Local("SELECT PDAID FROM Transactions WHERE PDAID IS NOT NULL"));
                Assert.Equal(0L, server.Server("SELECT COUNT(*) FROM PushedRow"));
            }
        }

        [Fact]
        public void ARefreshPullsOnlyAfterItsWarning()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                phone.Bootstrap(server);
                Collect();
                phone.SyncMenu();

                Assert.Contains("Warning: This sync will remove any unprocessed transactions. Continue?", phone.Do("menu Refresh Data"));
                // Answering No leaves the unpushed collection in place.
                phone.Do("tap No");
                Assert.Equal(1L, Access.Local("SELECT COUNT(*) FROM Transactions WHERE PDAID IS NOT NULL"));

                phone.Do("menu Refresh Data");
                // Answering Yes drops the unpushed collection without pushing it.
                Assert.Contains("Sync Complete", phone.Do("tap Yes"));
                Assert.Equal(0L, Access.Local("SELECT COUNT(*) FROM Transactions WHERE PDAID IS NOT NULL"));
                Assert.Equal(0L, server.Server("SELECT COUNT(*) FROM PushedRow"));
            }
        }

        [Fact]
        public void ARefreshKeepsOneCopyOfAnApplicationTheServerHoldsUnprocessed()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                phone.Bootstrap(server);
                // With ProcessOnPush off, the pushed application EB05 stays unprocessed on the
                // server.
                server.Server("UPDATE Setting SET Value = '0' WHERE Name = 'ProcessOnPush'");
                Form("37", FormProvider.Constants.STATUS_COMPLETED, "EB05");
                phone.SyncMenu();
                Sync(phone);

                // Two refreshes each pull EB05 back, yet only one in-progress copy may remain.
                for (int i = 0; i < 2; i++)
                {
                    phone.Do("tap Ok");
                    phone.Do("tap Secretary Login");
                    phone.Do("type secretary_pin_input 4134");
                    phone.Do("tap Submit");
                    phone.Do("menu Refresh Data");
                    Assert.Contains("Sync Complete", phone.Do("tap Yes"));
                }
                Assert.Single(Forms(FormProvider.Constants.STATUS_IN_PROGRESS).Where(esign => esign == "EB05"));
            }
        }

        [Fact]
        public void AnApplicationTheServerSentComesBackOnceAndAPushAfterItsProcessingKeepsItProcessed()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                // The server holds unprocessed application FA09 for agent 1234 before the
                // bootstrap pulls it down.
                server.Server(@"INSERT INTO PushedApplication (Kind, AgentNumber, PDAID, EsignNumber, Name, Number, Json, IsProcessed)
                                VALUES ('Application', '1234', 'pending-fa09', 'FA09', 'ANA RIVERA - Form 39', '39', '{""controls"":[],""data"":{}}', 0)");
                phone.Bootstrap(server);
                server.Server("UPDATE Setting SET Value = '0' WHERE Name = 'ProcessOnPush'");
                var completed = new ContentValues();
                completed.Put(FormProvider.Constants.STATUS, FormProvider.Constants.STATUS_COMPLETED);
                // The device marks the pulled form completed by its e-sign number.
                Application.Context.ContentResolver.Update(FormProvider.Constants.CONTENT_URI, completed, "esign=?", new[] { "FA09" });
                Collect();
                phone.SyncMenu();
                Sync(phone);

                // Runs the server's processing of the pending pushed rows.
                new System.Net.WebClient().UploadString("http://" + server.Address + "/RenreLioServ/Admin.aspx/Process", "");
                foreach (var step in new[] { "tap Ok", "tap Secretary Login", "type secretary_pin_input 4134", "tap Submit" })
                    phone.Do(step);
                Sync(phone);
                foreach (var step in new[] { "tap Ok", "tap Secretary Login", "type secretary_pin_input 4134", "tap Submit", "menu Refresh Data" })
                    phone.Do(step);
                Assert.Contains("Sync Complete", phone.Do("tap Yes"));

                // After the processed push and a refresh, FA09 exists once as processed and not as
                // in progress.
                Assert.Single(Forms(FormProvider.Constants.STATUS_PROCESSED).Where(esign => esign == "FA09"));
                Assert.DoesNotContain("FA09", Forms(FormProvider.Constants.STATUS_IN_PROGRESS));
            }
        }

        [Fact]
        public void ARestoreBringsBackTheDatabaseThatWasBackedUp()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                phone.Bootstrap(server);
                phone.SyncMenu();
                // The backup is written under Home's sdcard/Download/RenreLio/BackupDB.
                Assert.Contains("toast: Process completed successfully...", phone.Do("menu Back Up Database"));
                Assert.True(File.Exists(Path.Combine(Phone.Home, "sdcard/Download/RenreLio/BackupDB/renrelio.db3")));
                // This collection is made after the backup, so the restore removes it.
                Collect();

                Assert.Contains("Are you sure do you want to restore the database?", phone.Do("menu Restore Database"));
                Assert.Contains("toast: Process completed successfully...", phone.Do("tap Yes"));
                Assert.Equal(0L, Access.Local("SELECT COUNT(*) FROM Transactions WHERE PDAID IS NOT NULL"));
            }
        }

        [Fact]
        public void NewerVersionsOnTheServerAreDownloadedAndTheInstallerIsShown()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                phone.Bootstrap(server);
                // Both versions are raised above the installed ones; the appended line makes the
                // apk's bytes checkable.
                server.Server("UPDATE Setting SET Value = '2.4' WHERE Name = 'AndroidVersion'");
                server.Server("UPDATE Setting SET Value = '1.1' WHERE Name = 'AndroidCalcDBVersion'");
                File.AppendAllText(Path.Combine(server.Folder, "renrelio_update.apk"), "2.4\n");
                // Menu row 99 shows whether the new calculator database replaced the local one.
                Access.Sql(Path.Combine(server.Folder, "calculator.db"), "INSERT INTO Menu (MenuId, Desc) VALUES (99, 'PLAN OF 1.1')");
                phone.SyncMenu();

                Assert.Contains("Sync Complete. An update has been downloaded please complete the installation process.", Sync(phone));
                var apk = Path.Combine(Phone.Home, "sdcard/Download/RenreLio/renrelio_update.apk");
                Assert.Equal(File.ReadAllBytes(Path.Combine(server.Folder, "renrelio_update.apk")), File.ReadAllBytes(apk));
                // Ok shows the install intent with the file URI and the package MIME type.
                Assert.Contains("intent: Intent { act=android.intent.action.VIEW dat=file://" + apk + " typ=application/vnd.android.package-archive }", phone.Do("tap Ok"));
                Assert.Equal("PLAN OF 1.1", Access.Sql(Path.Combine(Phone.Home, "calculator.db"), "SELECT Desc FROM Menu WHERE MenuId = 99"));
                // The server's "1.1" is kept as version 1.1.0.0.
                Assert.Equal(new Version(1, 1, 0, 0), new AppPreferences(Application.Context).CalcDBVersion);
            }
        }

        [Fact]
        public void VersionsEqualToTheInstalledOnesAreNotDownloaded()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                phone.Bootstrap(server);
                // The server's version equals the installed one. The junk calculator file must not
                // replace the local database.
                server.Server("UPDATE Setting SET Value = '2.3' WHERE Name = 'AndroidVersion'");
                File.WriteAllText(Path.Combine(server.Folder, "calculator.db"), "not this one");
                phone.SyncMenu();

                Assert.Contains("android:message TextView \"Sync Complete\"", Sync(phone));
                Assert.False(File.Exists(Path.Combine(Phone.Home, "sdcard/Download/RenreLio/renrelio_update.apk")));
                Assert.NotEqual("not this one", File.ReadAllText(Path.Combine(Phone.Home, "calculator.db")));
            }
        }
    }
}

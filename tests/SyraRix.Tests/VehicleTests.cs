using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using SyraRix.Activities;
using Xunit;

namespace SyraRix.Tests
{
    public class VehicleTests
    {
        [Fact]
        public void ASearchBySocialSecurityShowsTheVehiclesDetailsAndCollectsItsPage()
        {
            using (var server = new CompanyServer())
            using (var phone = ReconTests.SignedIn(server))
            {
                Assert.Contains("2 vehicles", phone.Do("tap Vehicle Search"));
                var screen = phone.Do("type vehicle_search_ssn 0301");
                Assert.Contains("1 vehicle", screen);
                Assert.Contains("PABLO A. RIOS LOPEZ 2021   TOYOTA   COROLLA", screen);

                phone.Do("pick vehicle_search_results 0");
                screen = phone.Do("tap Details");
                Assert.Equal("VehicleDetailsActivity", phone.Top);
                Assert.Contains("value TextView \"PO BOX 301\nPONCE, PR 00716\"", screen);
                Assert.Contains("value TextView \"787-555-0611\"", screen);

                phone.Do("back");
                screen = phone.Do("tap Collect");
                Assert.Equal("RegularCollectionActivity", phone.Top);
                Assert.Contains("regular_collection_page TextView \"101\"", screen);
            }
        }

        static List<string> Plates(VehicleQuerySpec spec)
        {
            // Each call gets its own database file so no call sees another call's data.
            var db = Path.Combine(Path.GetTempPath(), "vehicles-" + Guid.NewGuid().ToString("N") + ".db3");
            try
            {
                using (var cn = new SqliteConnection("Data Source=" + db + ";"))
                {
                    cn.Open();
                    using (var cmd = cn.CreateCommand())
                    {
                        // The script builds and fills the tables before the spec's query runs
                        // against them.
                        cmd.CommandText = File.ReadAllText(Path.Combine(Phone.TestFolder, "Data", "renrelio.sql"));
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = spec.Query;
                        var plates = new List<string>();
                        using (var reader = cmd.ExecuteReader())
                            while (reader.Read())
                                plates.Add((string)reader["LicensePlate"]);
                        return plates;
                    }
                }
            }
            finally
            {
                // Pooled connections can keep the database file open, so the pools are cleared
                // before the file is deleted.
                SqliteConnection.ClearAllPools();
                File.Delete(db);
            }
        }

        [Fact]
        public void EachFilterNarrowsTheVehiclesAndTheSortOrdersThem()
        {
            Assert.Equal(new[] { "JMT-702", "HXK-301" }, Plates(new VehicleQuerySpec()));
            Assert.Equal(new[] { "JMT-702" }, Plates(new VehicleQuerySpec { SocialSecurityNumber = "583220302" }));
            Assert.Equal(new[] { "HXK-301" }, Plates(new VehicleQuerySpec { FirstName = "pa", LastName = "Ri" }));
            // A quote in a filter value must give an empty result, not a broken query.
            Assert.Empty(Plates(new VehicleQuerySpec { LastName = "o'neil" }));
            Assert.Equal(new[] { "HXK-301" }, Plates(new VehicleQuerySpec { LicensePlate = "k-3" }));
            // Both bounds count whole months and take their own month in.
            Assert.Equal(new[] { "JMT-702" }, Plates(new VehicleQuerySpec { StartDate = new DateTime(2027, 2, 20), EndDate = new DateTime(2027, 5, 1) }));
            // Sorting by page number reverses the default order seen above.
            Assert.Equal(new[] { "HXK-301", "JMT-702" }, Plates(new VehicleQuerySpec { Sort = "p.PageNumber" }));
        }

        [Fact]
        public void TheListReloadsOnceForAChangedQueryOnly()
        {
            var spec = new VehicleQuerySpec();
            var loads = new List<string>();
            spec.QueryChange += loads.Add;

            spec.LicensePlate = "JMT";
            // Setting the same value again must not raise a second reload.
            spec.LicensePlate = "JMT";
            Assert.Single(loads);

            // With notifications off, changes are held back until NotifyChanges raises a single
            // reload for all of them.
            spec.NotifyOnChange = false;
            spec.FirstName = "SONIA";
            spec.LicensePlate = "";
            Assert.Single(loads);
            spec.NotifyChanges();
            Assert.Equal(2, loads.Count);
            // The raised query carries the first name in lower case.
            Assert.Contains("sonia", loads.Last());
        }
    }
}

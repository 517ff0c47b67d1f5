using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Data.Sqlite;
using PelvoFen.Domain.Calculator;
using Xunit;

// The calculator reads its database from a static path (LocalCommon), so classes that each make
// their own calculator.db must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxbeRo.Tests
{
    /// <summary>The rules the calculator screens rest on, on a calculator.db made from the server stand-in's SQL.</summary>
    public class PremiumRulesTests : IClassFixture<CalculatorDatabase>
    {
        /// <summary>
        /// Primary unless told otherwise.
        /// </summary>
        static Person Born(string gender, bool smoker, DateTime birth, InsuredType type = InsuredType.Primary) =>
            new Person(gender, smoker, birth, type);

        /// <summary>
        /// One day past the last birthday, so Aged(40) is 40 full years on any run date and never a
        /// day short.
        /// </summary>
        static DateTime Aged(int years, int months = 0) => DateTime.Today.AddYears(-years).AddMonths(-months).AddDays(-1);

        /// <summary>
        /// Sets the menu and household on the person and hands back the same object.
        /// </summary>
        static Person Household(Person person, string menu, params Person[] household)
        {
            person.MenuDescSelected = menu;
            person.InsuredsList = household.ToList();
            return person;
        }

        [Fact]
        public void TheAgeMethodPicksTheAgeAPlanIsPricedAndOfferedOn()
        {
            // 30 years and 8 months: age 30, age at nearest birthday 31.
            var insured = Household(Born("Male", false, Aged(30, 8)), "HOME SERVICE");
            insured.ProductDescSelected = "ENDOWMENT";
            // Endowment is priced at the nearest birthday.
            Assert.Equal(31, insured.PolicyAge());
            insured.ProductDescSelected = "ACCIDENT";
            // Accident takes the plain age.
            Assert.Equal(30, insured.PolicyAge());
            // Term Life holds plans of three methods: the plain age is shown.
            insured.ProductDescSelected = "TERM LIFE";
            Assert.Equal(30, insured.PolicyAge());

            // Endow at 18 is offered up to 12 at the nearest birthday: not at 12 years 8 months.
            var child = Household(Born("Female", false, Aged(12, 2), InsuredType.Child), "HOME SERVICE");
            child.ProductDescSelected = "ENDOWMENT";
            Assert.Contains("Endow at 18", DBTransactions.getAllPlanControlDesc(child));
            // At 12 years 8 months the nearest birthday is 13.
            child.DateOfBirth = Aged(12, 8);
            Assert.DoesNotContain("Endow at 18", DBTransactions.getAllPlanControlDesc(child));
        }

        [Fact]
        public void PlansAndRatesTakeTheInsuredsSexAndSmokingOrTheAnyWildcard()
        {
            // Writes straight into the calculator.db at the static path the calculator reads.
            // IClassFixture builds that file once for the class, so these rows are also there for
            // the class's other tests.
            using (var cn = new SqliteConnection("Data Source=" + LocalCommon.DB_PATH_AND_NAME + ";"))
            {
                cn.Open();
                var cmd = cn.CreateCommand();
                // One plan for female smokers only, ages 16 to 64, on age method A.
                cmd.CommandText = "INSERT INTO Products (ProdId, MenuId, [Desc]) VALUES (@id, 1, @desc); " +
                    "INSERT INTO PlanControl (ControlCode, ProdId, [Desc], SmallDesc, FromAge, ToAge, Gender, Smoker, DisplayDesc, TerminationDate, IsManco, MinFaceValue, MaxFaceValue, AgeCalcMethod) " +
                    "VALUES (@code, @id, @desc, @desc, 16, 64, @sex, @smoker, 'False', '2099-12-31', 'False', 5000, 20000, 'A')";
                cmd.Parameters.AddWithValue("@id", 99);
                cmd.Parameters.AddWithValue("@desc", "Smoking Women Accident");
                cmd.Parameters.AddWithValue("@code", "ACCSW");
                cmd.Parameters.AddWithValue("@sex", "F");
                cmd.Parameters.AddWithValue("@smoker", "S");
                cmd.ExecuteNonQuery();
            }

            Func<string, bool, List<string>> products = (sex, smoker) =>
                DBTransactions.getAllProductsDesc(Household(Born(sex, smoker, Aged(40)), "ACCIDENT"));
            // Only a female smoker sees the new product; Accident matches every sex and smoking
            // state.
            Assert.Equal(new[] { "Accident", "Smoking Women Accident" }, products("Female", true));
            Assert.Equal(new[] { "Accident" }, products("Female", false));
            Assert.Equal(new[] { "Accident" }, products("Male", true));

            // Accident rates are per sex and for any smoker.
            Func<string, bool, decimal> premium = (sex, smoker) =>
            {
                var insured = Household(Born(sex, smoker, Aged(40)), "ACCIDENT");
                insured.ProductDescSelected = "ACCIDENT";
                insured.PlanControlDescSelected = "ACCIDENT";
                return insured.Premium(10000);
            };
            // Smoking makes no difference: men pay 9.50 for 10000 of face either way, women 8.00.
            Assert.Equal(9.50m, premium("Male", false));
            Assert.Equal(9.50m, premium("Male", true));
            Assert.Equal(8.00m, premium("Female", true));
        }

        [Fact]
        public void CancerRidersAddUpAndARiderOutsideItsAgesOrHouseholdPricesNothing()
        {
            var insured = Household(Born("Male", false, Aged(40)), "CANCER");
            insured.ProductDescSelected = "Individual";
            var transplant = new Rider("Individual", "Transplant", 1);
            insured.addCancerRider(new Rider("Individual", "Basic 65", 1));
            insured.addCancerRider(new Rider("Individual", "Sick 100", 100));
            insured.addCancerRider(transplant);
            // Basic 65 costs 19.25, Sick 100 at 100 units costs 8.00, and Transplant costs 2.25.
            Assert.Equal(19.25m + 8.00m + 2.25m, insured.computeCancerPremium());
            // Deleting a rider takes its premium back out of the total.
            insured.deleteCancerRider(transplant);
            Assert.Equal(19.25m + 8.00m, insured.computeCancerPremium());

            // Basic 55 stops at 55; a couple's rider needs a spouse in the household.
            var older = Household(Born("Male", false, Aged(60)), "CANCER");
            older.ProductDescSelected = "Individual";
            var basic55 = new Rider("Individual", "Basic 55", 1);
            older.addCancerRider(basic55);
            // At 60 the Basic 55 rider is still added but priced at zero.
            Assert.Equal(0, basic55.Premium);
            insured.ProductDescSelected = "Couple";
            var couple = new Rider("Couple", "Basic 65", 1);
            insured.addCancerRider(couple);
            // This insured's household is empty, so the couple rider finds no spouse and prices
            // nothing.
            Assert.Equal(0, couple.Premium);
        }

        [Fact]
        public void ATermPolicyFindsTheFaceBackFromItsPremiumWithAllItsRiders()
        {
            var primary = Born("Male", false, Aged(45));
            var spouse = Born("Female", false, Aged(41), InsuredType.Spouse);
            // Each person gets both in the household, so the joint plan can find the spouse from
            // either side.
            foreach (var person in new[] { primary, spouse })
                Household(person, "HOME SERVICE", primary, spouse);
            var client = new Client(primary, spouse, null);
            client.SetProductDescSelected("TERM LIFE");

            foreach (var planName in new[] { "DECREASING TERM 20", "JOINT DECR TERM 20", "5 YR RENEWABLE TERM" })
            {
                client.SetPlanControlDescSelected(planName);
                var plan = primary.mPlanSelected;
                // The policy class follows the plan name's prefix, and each gets the plan's face
                // and age limits.
                QuickQuotePolicy policy =
                    planName.StartsWith("DECR") ? new PolicyDecrTerm(client, primary, 20, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge) :
                    planName.StartsWith("JOINT") ? new PolicyJointDecrTerm(client, primary, 20, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge) :
                    (QuickQuotePolicy)new Policy5YearRenTerm(client, primary, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge);
                // All riders are on, so CalcFace must take each of them back out.
                policy.WaiverPremium = true;
                policy.DisabilityIncome = true;
                policy.DisabilityIncomePlan = 2;
                policy.FaceValue = 20000;

                decimal premium = policy.CalcRate();

                // The face found from the premium lands within 10 of the 20000 priced.
                Assert.InRange(policy.CalcFace(premium), 19990m, 20010m);
            }
        }

        [Fact]
        public void TheRenewableTermScheduleChargesNoWaiverFromItsEndDate()
        {
            var insured = Household(Born("Male", false, Aged(45)), "HOME SERVICE");
            var client = new Client(insured, null, null);
            client.SetProductDescSelected("TERM LIFE");
            client.SetPlanControlDescSelected("5 YR RENEWABLE TERM");
            var plan = insured.mPlanSelected;
            var policy = new Policy5YearRenTerm(client, insured, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge) { WaiverPremium = true, FaceValue = 20000 };
            policy.CalcRate();

            // Renewal rows read: date, age, basic, [WP,] total. The waiver ends at 60.
            var rows = policy.Details().Split('\n').Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(r => r.Length > 0 && r[0].Count(c => c == '/') == 2).ToList();
            // Only lines whose first word has two slashes, the dated renewal rows, are kept. At
            // 45, renewals fall every five years from 50 to 65.
            Assert.Equal(new[] { 50, 55, 60, 65 }, rows.Select(r => int.Parse(r[1])));
            // Rows before 60 carry the WP column and have five fields; from 60 on, they have four.
            Assert.All(rows, r => Assert.Equal(int.Parse(r[1]) < 60 ? 5 : 4, r.Length));
        }
    }
}

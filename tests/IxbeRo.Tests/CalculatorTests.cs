using System;
using System.IO;
using PelvoFen.Domain.Calculator;
using Xunit;

namespace IxbeRo.Tests
{
    /// <summary>A calculator.db made from the server stand-in's SQL, as CalcDBUpdater would leave it.</summary>
    public sealed class CalculatorDatabase : IDisposable
    {
        readonly string _folder = Path.Combine(Path.GetTempPath(), "calc-tests-" + Guid.NewGuid().ToString("N"));

        public CalculatorDatabase()
        {
            Directory.CreateDirectory(_folder);
            // These are static, so this points every calculator in the test run at this file.
            LocalCommon.DB_PATH = _folder;
            LocalCommon.DB_NAME = "calculator.db";
            LocalCommon.DB_PATH_AND_NAME = Path.Combine(_folder, LocalCommon.DB_NAME);
            AgentDatabase.Exec(LocalCommon.DB_PATH_AND_NAME, File.ReadAllText(AgentDatabase.DataFile("calculator.sql")));
        }

        public void Dispose()
        {
            Mono.Data.Sqlite.SqliteConnection.ClearAllPools();
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }
    }

    public class CalculatorTests : IClassFixture<CalculatorDatabase>
    {
        static Person Insured(Person.Genders gender, int age, InsuredType type = InsuredType.Primary) =>
            new Person(gender == Person.Genders.Male ? "Male" : "Female", false, DateTime.Today.AddYears(-age).AddDays(-30), type);

        static Person WithPlan(Person person, string menu)
        {
            // The one text is used as menu, product and plan control.
            person.MenuDescSelected = menu;
            person.ProductDescSelected = menu;
            person.PlanControlDescSelected = menu;
            return person;
        }

        [Fact]
        public void AccidentPremiumGrowsWithTheFaceAmount()
        {
            var insured = WithPlan(Insured(Person.Genders.Male, 35), "ACCIDENT");

            var premiums = new[] { 5000m, 10000m, 15000m, 20000m };
            for (int i = 0; i < premiums.Length; i++)
                premiums[i] = insured.Premium(premiums[i]);

            Assert.True(premiums[0] > 0);
            Assert.True(premiums[0] < premiums[1] && premiums[1] < premiums[2] && premiums[2] < premiums[3]);
        }

        [Fact]
        public void AnInsuredOutsideThePlanAgesGetsNoPlan()
        {
            // Ages 15 and 70 fall outside the accident plan. Age 16 is the lowest age that is
            // inside it.
            Assert.Null(WithPlan(Insured(Person.Genders.Female, 70), "ACCIDENT").GetPlan);
            Assert.Null(WithPlan(Insured(Person.Genders.Female, 15), "ACCIDENT").GetPlan);
            Assert.NotNull(WithPlan(Insured(Person.Genders.Female, 16), "ACCIDENT").GetPlan);
        }

        [Fact]
        public void WholeLifeQuotesThePremiumForAFaceAndTheFaceBackFromIt()
        {
            var insured = Insured(Person.Genders.Female, 40);
            insured.MenuDescSelected = "HOME SERVICE";
            var client = new Client(insured, null, null);
            client.SetProductDescSelected("WHOLE LIFE");
            client.SetPlanControlDescSelected("WHOLE LIFE");
            var plan = insured.mPlanSelected;
            Assert.Equal("WHLIFE", plan.ControlCode);

            var policy = new PolicyWholeLife(client, insured, plan.MinFaceValue, plan.MaxFaceValue, plan.FromAge, plan.ToAge) { FaceValue = 5000 };
            decimal premium = policy.CalcRate();

            Assert.True(premium > 0);
            // Converting the premium back gives the face within 1% (plus or minus 50 of 5000),
            // which allows for rounding in the rates.
            Assert.InRange(policy.CalcFace(premium), 4950m, 5050m);
        }
    }
}

using System;
using Xunit;

namespace SyraRix.Tests
{
    /// <summary>
    /// Agent 1234 bootstrapped once from the server stand-in, as the README's session does: the
    /// phone's data folder then holds the calculator.db that the server made from its SQL.
    /// </summary>
    public sealed class BootstrappedAgent : IDisposable
    {
        /// <summary>
        /// Runs once for the class. Dispose leaves the phone's data in place, so each test starts a
        /// phone with keepData and logs in as 1234 without a bootstrap.
        /// </summary>
        public BootstrappedAgent()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
                phone.Bootstrap(server);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Each plan family quoted on the calculator screen of a 30-year-old male non-smoker (the
    /// screen's default insured), with the spouse and child the screen adds.
    /// </summary>
    public class CalculatorTests : IClassFixture<BootstrappedAgent>
    {
        static Phone Calculator(bool tablet = true)
        {
            // The two sizes give different layouts. For the same plan the tablet shows
            // txtCFacAFace fields and the phone shows txtFace fields.
            var phone = new Phone(keepData: true, screenWidth: tablet ? 800 : 480, screenHeight: tablet ? 1280 : 800);
            phone.Do("type login_agent_number 1234");
            phone.Do("tap Login");
            phone.Do("tap Calculator");
            return phone;
        }

        static void SpouseAged(Phone phone, int age)
        {
            phone.Do("tap btnSDOB");
            // Thirty days past the birthday, so the spouse is age full years old whatever today's
            // date is.
            phone.Do("type android:datepicker " + DateTime.Today.AddYears(-age).AddDays(-30).ToString("yyyy-MM-dd"));
            phone.Do("tap OK");
        }

        [Fact]
        public void AccidentQuotesItsFourFacesForTheChosenInsured()
        {
            using (var phone = Calculator())
            {
                phone.Do("tap chkSpouse");
                var screen = phone.Do("pick spPlans Accident");
                // $4.75 for face 5 and $19.00 for face 20 are one rate, 0.95 per unit of face.
                Assert.Contains("txtCFacAFace5 TextView \"$4.75\"", screen);
                Assert.Contains("txtCFacAFace20 TextView \"$19.00\"", screen);

                // Insured 1 rates 0.80 per unit, so face 10 costs $8.00.
                Assert.Contains("txtCFacAFace10 TextView \"$8.00\"", phone.Do("pick spCFacAccInsured 1"));
            }
        }

        [Fact]
        public void TheAccidentScreenQuotesTheSpouse()
        {
            using (var phone = Calculator(tablet: false))
            {
                phone.Do("tap chkSpouse");
                Assert.Contains("txtFace10 TextView \"$9.50\"", phone.Do("pick spPlans Accident"));

                Assert.Contains("txtFace10 TextView \"$8.00\"", phone.Do("pick spInsuredType 1"));
            }
        }

        [Fact]
        public void IrpQuotesTheWeeklyBenefitChosenAndNothingForAChild()
        {
            using (var phone = Calculator())
            {
                // With only the child box ticked, index 1 of the insured list is the child, whose
                // IRP premium is zero.
                phone.Do("tap chkChild");
                Assert.Contains("txtComPprem TextView \"$11.25\"", phone.Do("pick spPlans IRP"));
                Assert.Contains("txtComPprem TextView \"$36.00\"", phone.Do("tap opt80"));

                Assert.Contains("txtComPprem TextView \"$0.00\"", phone.Do("pick spInsuredType 1"));
            }
        }

        [Fact]
        public void CancerAddsEachRiderToTheTotalAndItsDetail()
        {
            using (var phone = Calculator())
            {
                Assert.Contains("txtPremiumVal TextView \"Premium: $12.50\"", phone.Do("pick spPlans Cancer"));
                phone.Do("tap chkTransplant");
                phone.Do("tap chkAccDeath");
                // 19.75 − 12.50 = 7.25 for the two riders. The detail puts $5.00 of it on Acc 25,
                // leaving 2.25 for the transplant rider.
                Assert.Contains("txtPremiumVal TextView \"Premium: $19.75\"", phone.Do("pick spAccDeathFaceVal 1"));

                var detail = phone.Do("tap txtShowDetail");
                Assert.Contains("TextView \"Acc 25\"\n  TextView \"$5.00\"", detail);
                Assert.Contains("TextView \"Total\"\n  TextView \"$19.75\"", detail);
            }
        }

        [Fact]
        public void FirstDiagnosisCancerQuotesTheFaceChosen()
        {
            using (var phone = Calculator())
            {
                Assert.Contains("txtPremium TextView \"Premium: $2.55\"", phone.Do("pick spPlans 1st Diag. Cancer"));
                // Face index 2 triples the premium: 3 × 2.55 = 7.65. The radiotherapy screen below
                // does the same, 3 × 1.60 = 4.80.
                Assert.Contains("txtPremium TextView \"Premium: $7.65\"", phone.Do("pick spFirstCancerDiagFaceVal 2"));

                Assert.Contains("TextView \"1st Cancer Diagnosis\"\n  TextView \"$7.65\"", phone.Do("tap txtShowDetail"));
            }
        }

        [Fact]
        public void RadiotherapyQuotesTheFaceChosen()
        {
            using (var phone = Calculator())
            {
                Assert.Contains("txtPremiumR TextView \"Premium: $1.60\"", phone.Do("pick spPlans Radiotherapy"));
                Assert.Contains("txtPremiumR TextView \"Premium: $4.80\"", phone.Do("pick spRadiotherapyFaceVal 2"));
            }
        }

        [Fact]
        public void HeartCareDropsARiderTheInsuredIsTooOldForAndHasNoPlanPast70()
        {
            using (var phone = Calculator())
            {
                phone.Do("tap chkSpouse");
                // At 67 the spouse still has a Heart Care plan but not the Intensive Care rider.
                // At 73 there is no plan at all.
                SpouseAged(phone, 67);
                phone.Do("pick spPlans Heart Care");
                Assert.Contains("txtHeartCalcPremium TextView \"Premium: $14.50\"", phone.Do("tap chkHeartIC"));

                // Choosing the spouse unticks and disables the rider, and the premium is quoted
                // without it.
                var screen = phone.Do("pick spHeartInsuredType 1");
                Assert.Contains("toast: Client does not qualify for Intensive Care", screen);
                Assert.Contains("chkHeartIC CheckBox \"Intensive Care\" (disabled) [ ]", screen);
                Assert.Contains("txtHeartCalcPremium TextView \"Premium: $16.00\"", screen);

                SpouseAged(phone, 73);
                // The plan is picked again so the new birth date is read.
                phone.Do("pick spPlans Heart Care");
                Assert.Contains("txtHeartCalcPremium TextView \"Premium: INVALID\"", phone.Do("pick spHeartInsuredType 1"));
            }
        }

        [Fact]
        public void HeartCareOnAPhoneQuotesAsOnTheTablet()
        {
            using (var phone = Calculator(tablet: false))
            {
                Assert.Contains("txtHeartCalcPremium TextView \"Premium: $9.50\"", phone.Do("pick spPlans Heart Care"));
                Assert.Equal("HeartCareActivity", phone.Top);
            }
        }

        [Fact]
        public void HomeServiceFindsTheFaceForAPremiumWithItsRiders()
        {
            using (var phone = Calculator())
            {
                phone.Do("pick spPlans Home Service");
                phone.Do("tap spHSProductSelected1");
                phone.Do("pick dialog Term Life");
                // Ticking WP and DI raises 5.80 to 8.20 once the plan is picked.
                Assert.Contains("txtHSPremLeft1 TextView \"5.80\"", phone.Do("pick dialog 5 Yr Renewable Term"));
                phone.Do("tap chkWPLeft");
                phone.Do("tap chkDILeft");
                Assert.Contains("txtHSPremLeft1 TextView \"8.20\"", phone.Do("pick dialog Plan II"));

                // Tapping the premium opens a dialog of premiums. The face is then found for the
                // premium chosen, and the detail totals 23.00.
                phone.Do("tap txtHSPremLeft1");
                phone.Do("pick dialog 20.00");
                var screen = phone.Do("pick dialog 23.00");
                Assert.Contains("txtHSPremLeft2 TextView \"24\"", screen);
                Assert.Contains("txtHSPremLeft3 TextView \"25\"", screen);
                Assert.Contains("TOTAL:             23.00", phone.Do("tap txtHSLeftDetail"));
            }
        }

        [Fact]
        public void TheHomeServiceScreenFindsTheWholeLifeFaceForAPremium()
        {
            using (var phone = Calculator(tablet: false))
            {
                phone.Do("pick spPlans Home Service");
                phone.Do("tap txtHSProd1");
                phone.Do("pick dialog Whole Life");
                phone.Do("tap txtHSFace1");
                // Each dialog pick enters one digit.
                phone.Do("pick dialog 1");
                phone.Do("pick dialog 2");
                Assert.Contains("txtHSFace2 TextView \"12121.21\"", phone.Do("pick dialog 0"));

                phone.Do("tap txtHSPrem1");
                // Digits 3 and 2 enter a premium of 32.00, the total the detail shows.
                phone.Do("pick dialog 3");
                Assert.Contains("txtHSFace1 TextView \"13852.81\"", phone.Do("pick dialog 2"));
                Assert.Contains("detailTotalPremLeft TextView \"32.00\"", phone.Do("tap txtHSLeftDetail"));
            }
        }

        [Fact]
        public void TheHomeServiceScreenQuotesTheInsuredChosen()
        {
            using (var phone = Calculator(tablet: false))
            {
                phone.Do("tap chkSpouse");
                phone.Do("pick spPlans Home Service");
                phone.Do("pick spHSInsurerRight 1");
                phone.Do("tap txtHSProd2");
                phone.Do("pick dialog Term Life");

                Assert.Contains("txtHSPrem4 TextView \"4.20\"", phone.Do("pick dialog Decreasing Term 20"));
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using IxbeRo.Domain;
using Newtonsoft.Json;
using Xunit;

namespace IxbeRo.Tests
{
    public class PaymentRulesTests
    {
        [Fact]
        public void TwelveMonthsCost1111PremiumsAndNonCashLowersTheCashPart()
        {
            using (var db = new AgentDatabase())
            {
                var policies = db.Policies.GetPoliciesFor(1);
                var luis = policies.Single(p => p.PolicyNumber == "1000102");
                var rosa = policies.Single(p => p.PolicyNumber == "1000103");
                // The non-cash part lowers only the amount to pay in cash, not the sum or the
                // discount.
                var calculator = new RegularPaymentCalculator { NonCashTotal = new Money(30.5) };

                calculator.SelectedPolicyDurations = new[] { new PolicyPayment { Policy = luis, Months = 12 }, new PolicyPayment { Policy = rosa, Months = 2 } };
                calculator.Calculate();
                // Twelve months of 20 cost 11.11 × 20 = 222.2, plus 2 × 15 = 30, for a sum of
                // 252.2. The discount is 240 − 222.2 = 17.8, and the cash is 252.2 − 30.5 = 221.7.
                Assert.Equal(252.2f, calculator.Sum.Amount, 2);
                Assert.Equal(17.8f, calculator.Discount.Amount, 2);
                Assert.Equal(221.7f, calculator.AmountToPayInCash.Amount, 2);

                // A new run starts from nothing: one month, no discount.
                calculator.SelectedPolicyDurations = new[] { new PolicyPayment { Policy = luis, Months = 1 } };
                calculator.Calculate();
                // Only the one month of 20 is priced.
                Assert.Equal(20f, calculator.Sum.Amount, 2);
                Assert.True(calculator.Discount.IsZero);
            }
        }

        [Fact]
        public void AVehiclePolicyIsPaidAtMostForWhatItStillOwes()
        {
            using (var db = new AgentDatabase())
            {
                var vehicle = new PelvoFen.Repositories.VehicleRepository(db.Connection, new Mappers.DataRowVechicleToPolicyMapper(db.Connection), db.Logger)
                    .GetPoliciesFor(db.Pages.GetPage(101, "1234")).Single();

                // 540 over 12 instalments, 90 paid or pending: ten instalments of 45 are left.
                Assert.Equal(45f, vehicle.Premium.Amount, 2);
                Assert.Equal(10, vehicle.MaxDLPMult);
                // Asking for 12 months is held to the 10 still owed.
                vehicle.SetNewDLP(12);
                Assert.Equal(10, vehicle.NewDLPMult);
            }
        }

        [Fact]
        public void EPaymentPricesTwelveMonthsAsTheCollectionDoes()
        {
            var payment = new PolicyEPayment(JsonConvert.SerializeObject(new List<EPaymentData> {
                new EPaymentData("1000102", "01203", 12, 20f, "12/1/2026", "1234"),
                new EPaymentData("1000103", "02100", 2, 15f, "12/1/2026", "1234") }));

            // The e-payment applies the same 11.11 premiums for twelve months, giving 222.2. Two
            // months of 15 have no discount.
            Assert.Equal(222.2f, payment.PaymentData[0].Amt, 2);
            Assert.Equal(30f, payment.PaymentData[1].Amt, 2);
            Assert.Equal(252.2f, payment.TotalPayment, 2);
            // The QR data is URL-encoded JSON whose Policy field is the policy number and plan
            // joined by a semicolon.
            Assert.Contains("%22Policy%22%3A%221000102%3B01203%22", payment.QRCodeData);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using IxbeRo.Domain;
using Xunit;

namespace IxbeRo.Tests
{
    public class NonRegularTransactionTests
    {
        [Fact]
        public void AFailingFollowUpUndoesTheSaveAndTheVoid()
        {
            using (var db = new AgentDatabase())
            {
                var payment = new NonRegularTransaction("ROSA PEREZ", "1234", "1000101", "01201", CollectionType.Misc, 1, new Money(20.0), null, "7875550909");
                Action fails = () => { throw new InvalidOperationException("the form could not be saved"); };

                // A throwing follow-up makes the insert return false and takes the saved row back
                // out.
                Assert.False(db.OtherBusiness.InsertAsTransaction(payment, new List<Action> { fails }));
                Assert.Equal(0, db.Int("SELECT count(*) FROM OtherBusiness WHERE Name = 'ROSA PEREZ'"));

                // A null entry in the follow-up list is accepted and the save stands.
                Assert.True(db.OtherBusiness.InsertAsTransaction(payment, new List<Action> { null }));
                var saved = db.OtherBusiness.GetNonPageTransactionsDoneSoFar().Single();
                // Misc is stored under the code MIS.
                Assert.Equal("MIS", saved.CollectionType.Code);

                // If the follow-up to a cancel throws, the row stays and no audit is left, so the
                // delete and its audit are undone together.
                Assert.False(db.OtherBusiness.CancelNewAndOtherTransaction(saved, t => { throw new InvalidOperationException("the form could not be reset"); }));
                Assert.Equal(1, db.Int("SELECT count(*) FROM OtherBusiness WHERE Name = 'ROSA PEREZ'"));
                Assert.Equal(0, db.Int("SELECT count(*) FROM Audit"));
            }
        }

        [Fact]
        public void AVoidedOtherPaymentIsAuditedWithItsAmountAfterPaymentOf()
        {
            using (var db = new AgentDatabase())
            {
                Assert.True(db.OtherBusiness.Insert(new NonRegularTransaction("ROSA PEREZ", "1234", "1000888", "01201", CollectionType.Misc, 1, new Money(40.0), null, "7875550909")));

                Assert.True(db.OtherBusiness.CancelNewAndOtherTransaction(db.OtherBusiness.GetNonPageTransactionsDoneSoFar().Single(), null));
                // The amount is written with a dollar sign and two decimals; only the text up to
                // the plan is checked.
                Assert.StartsWith("Cancelled other collection payment of $40.00 for policy 1000888 plan ", (string)db.Scalar("SELECT Description FROM Audit"));
            }
        }

        [Fact]
        public void TheDaysListLeavesOutUploadedRowsAndVehiclePaymentsOfAPage()
        {
            using (var db = new AgentDatabase())
            {
                Assert.True(db.OtherBusiness.Insert(new NonRegularTransaction("PABLO RIOS", "1234", "7000301", "SRO01", CollectionType.SroPayment, 1, new Money(45.0), null, "7875550601")));
                Assert.True(db.OtherBusiness.Insert(new NonRegularTransaction("ELENA CRUZ", "1234", null, "T4865", CollectionType.SroNewBusiness, 1, new Money(25.0), "EA01", "7875550501")));

                var listed = db.OtherBusiness.GetNonPageTransactionsDoneSoFar().ToList();

                // Of the two rows inserted, only the new-business one with no policy number stays
                // in the day's list; the SRO payment is a vehicle payment of page 101.
                Assert.Equal("EA01", listed.Single().AppOrPolicy);
                Assert.Equal(2, db.OtherBusiness.GetVehicleTransactionsForPage(101, "1234").Count);
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Widget;
using Mono.Data.Sqlite;
using Xunit;

namespace SyraRix.Tests
{
    /// <summary>
    /// The collection jobs on a page, from the app's start, on agent 1234's database as the bootstrap
    /// pulls it from the server stand-in.
    /// </summary>
    public class CollectionTests
    {
        /// <summary>
        /// Boots agent 1234 on a new phone and opens the first result of a search by page. The Top
        /// check stops the test here if navigation fails. The caller disposes the phone.
        /// </summary>
        static Phone AgentOnPage101(CompanyServer server)
        {
            var phone = new Phone();
            phone.Bootstrap(server);
            foreach (var command in new[] { "tap Search", "pick search_spn_results_by Page", "tap search_btn_search", "pick results_list 0" })
                phone.Do(command);
            Assert.Equal("RegularCollectionActivity", phone.Top);
            return phone;
        }

        static int Int(string sql) => Convert.ToInt32(Scalar(sql));

        /// <summary>
        /// Each call opens its own connection to the phone's renrelio.db3.
        /// </summary>
        static object Scalar(string sql)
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

        [Fact]
        public void SearchFindsByNameAndByPageAndTotalsWhatTheRowsShow()
        {
            using (var server = new CompanyServer())
            using (var phone = new Phone())
            {
                phone.Bootstrap(server);
                // The lower-case "ana" finds TORRES ANA.
                foreach (var command in new[] { "tap Search", "type search_txt_name ana" })
                    phone.Do(command);
                var byName = phone.Do("tap search_btn_search");
                Assert.Contains("1 result(s)", byName);
                Assert.Contains("0: TORRES ANA Page: 101 Pol: 1000101", byName);

                phone.Do("back");
                phone.Do("tap search_btn_reset");
                phone.Do("pick search_spn_results_by Page");
                var byPage = phone.Do("tap search_btn_search");
                Assert.Contains("Total Prem: $60.50", byPage);
                Assert.Contains("Total Prem: $32.00", byPage);
                // 60.50 + 32.00 = 92.50, the sum of the two page totals listed.
                Assert.Contains("Total Premium: $92.50\nTotal Collected: $12.00", phone.Do("tap Totals"));
            }
        }

        [Fact]
        public void CollectingThePageAsksAboutTheMismatchThenWritesTheTransactions()
        {
            using (var server = new CompanyServer())
            using (var phone = AgentOnPage101(server))
            {
                // The collected sum differs from the 60.50 page premium, which is why Collect asks
                // first.
                Assert.Contains("regular_collection_sum TextView \"$105.50\"", phone.Screen);
                Assert.Contains("the monthly page premium does not match", phone.Do("tap Collect"));
                Assert.Contains("saved. Collected $105.50", phone.Do("tap Yes"));

                // Three life transactions are written, each stamped with the 60.50 page premium.
                Assert.Equal(3, Int("SELECT count(*) FROM Transactions WHERE PDAID IS NOT NULL AND PagePremium = 60.5"));
                Assert.Equal(1, Int("SELECT count(*) FROM OtherBusiness WHERE PolicyNumber = '7000301' AND UploadDate IS NULL"));
                // Collecting the month leaves CurDLPMult at 9.
                Assert.Equal(9, Int("SELECT CurDLPMult FROM Policy WHERE PolicyNumber = '1000101'"));
                // TotCollection takes 60.50 of the 105.50. The vehicle payment is kept apart in
                // OtherBusiness with no UploadDate.
                Assert.Equal(60.5, Convert.ToDouble(Scalar("SELECT TotCollection FROM Page WHERE PageNumber = 101")));
                Assert.Contains("Total Collected: $60.50", phone.Do("tap Ok"));
            }
        }

        [Fact]
        public void NothingSelectedIsRefusedAndOnePolicyIsCollectedForItsMonths()
        {
            using (var server = new CompanyServer())
            using (var phone = AgentOnPage101(server))
            {
                // Unticking the entire-premium option leaves no policy selected.
                phone.Do("tap regular_collection_pay_entire_premium");
                Assert.Contains("toast: At least one policy needs to be selected", phone.Do("tap Collect"));

                Assert.Contains("policy_collection_policy_number TextView \"1000102\"", phone.Do("tap ChkPolicySel 1"));
                // Index 1 of the months list is two months, as "Months:  2" on the row shows.
                Assert.Contains("policy_collection_sum TextView \"$40.00\"", phone.Do("pick policy_collection_months 1"));
                var page = phone.Do("tap policy_collection_done");
                Assert.Contains("Pol:  1000102   Plan:  01203   Tel:  (787) 555-0101 DLP:  01/2027   Months:  2", page);
                Assert.Contains("regular_collection_sum TextView \"$40.00\"", page);
            }
        }

        [Fact]
        public void WhatMatchesThePagePremiumIsCollectedWithoutAsking()
        {
            using (var server = new CompanyServer())
            using (var phone = AgentOnPage101(server))
            {
                // Each policy is selected for its own months, and together they match the 60.50
                // page premium, so Collect saves without asking. The vehicle row is left out, so
                // no pending OtherBusiness row is written.
                foreach (var command in new[] { "tap regular_collection_pay_entire_premium", "tap ChkPolicySel 0", "tap policy_collection_done",
                    "tap ChkPolicySel 1", "tap policy_collection_done", "tap ChkPolicySel 2", "tap policy_collection_done" })
                    phone.Do(command);

                Assert.Contains("saved. Collected $60.50", phone.Do("tap Collect"));
                Assert.Equal(0, Int("SELECT count(*) FROM OtherBusiness WHERE UploadDate IS NULL"));
            }
        }

        [Fact]
        public void NonCashOptionsNeedAPositiveAmountAndANumber()
        {
            using (var server = new CompanyServer())
            using (var phone = AgentOnPage101(server))
            {
                // Each option needs an amount above zero and a number, and the message names the
                // option. An empty Money Order number is reported as "Check #" too.
                foreach (var command in new[] { "tap regular_collection_non_cash", "pick non_cash_type_1 Check", "type non_cash_id_number_1 5521",
                    "type non_cash_amount_1 0" })
                    phone.Do(command);
                Assert.Contains("toast: Option 1: Invalid amount (must be greater than zero): 0", phone.Do("tap Save"));
                phone.Do("type non_cash_amount_1 20.50");
                phone.Do("pick non_cash_type_2 Money Order");
                phone.Do("type non_cash_amount_2 10");
                Assert.Contains("toast: Option 2: Invalid Check #: Empty", phone.Do("tap Save"));
                phone.Do("type non_cash_id_number_2 MO-77");

                var page = phone.Do("tap Save");
                Assert.Contains("regular_collection_non_cash_total TextView \"$30.50\"", page);
                // 105.50 − 30.50 = 75.00.
                Assert.Contains("regular_collection_difference TextView \"$75.00\"", page);
            }
        }

        [Fact]
        public void APolicysPayDayAndThePagesPayDayAreSaved()
        {
            using (var server = new CompanyServer())
            using (var phone = AgentOnPage101(server))
            {
                Assert.Contains("ClientInfoPolicyHolderCityStateZip TextView \"PONCE, PR 00716\"", phone.Do("longtap 1000102"));
                // The pay-day picker index is the day minus one: 19 saves 20, and 24 saves 25.
                phone.Do("pick ClientInfoPayDaySelector 19");
                Assert.Contains("new Pay Day = 20", phone.Do("menu Save"));
                Assert.Contains("Pol:  1000102   Plan:  01203   Tel:  (787) 555-0101 DLP:  12/2026   Months:  1   Pay Day:  20", phone.Do("tap Ok"));
                Assert.Equal(20, Int("SELECT PayDay FROM Policy WHERE PolicyNumber = '1000102'"));

                phone.Do("tap regular_collection_pay_day");
                phone.Do("pick page_pay_day_selector 24");
                Assert.Contains("new Pay Day = 25", phone.Do("menu Save"));
                phone.Do("tap Ok");
                // The page's pay day is written to all three of its policies, and each is marked
                // PDUpdated.
                Assert.Equal(3, Int("SELECT count(*) FROM Policy WHERE PageID = 1 AND PayDay = 25 AND PDUpdated = 1"));
            }
        }

        [Fact]
        public void AVehicleRowOpensNoPayDayItCannotSave()
        {
            using (var server = new CompanyServer())
            using (var phone = AgentOnPage101(server))
            {
                // A long tap on the vehicle row leaves the collection screen on top.
                phone.Do("longtap 7000301");
                Assert.Equal("RegularCollectionActivity", phone.Top);
            }
        }

        [Fact]
        public void VoidingTakesOnlySelectedPendingPaymentsBack()
        {
            using (var server = new CompanyServer())
            using (var phone = AgentOnPage101(server))
            {
                // Collects once with a 20.50 check, then reopens the page.
                foreach (var command in new[] { "tap regular_collection_non_cash", "pick non_cash_type_1 Check", "type non_cash_id_number_1 5521",
                    "type non_cash_amount_1 20.50", "tap Save", "tap Collect", "tap Yes", "tap Ok", "pick results_list 0" })
                    phone.Do(command);
                var voids = phone.Do("tap Void");
                // There are four pending payments and one uploaded payment. Only pending ones can
                // be voided.
                Assert.Contains("void_transactions_pending ListView (4 rows)", voids);
                Assert.Contains("void_transactions_uploaded ListView (1 rows)", voids);
                Assert.Contains("toast: Select at least one pending collection to void.", phone.Do("tap void_transactions_void"));

                // The fifth check box is the uploaded payment's: it cannot be selected.
                Assert.Throws<InvalidOperationException>(() => phone.Do("tap CHKitemSelected 4"));
                phone.Do("tap CHKitemSelected 2");
                // The non-cash button lists the check taken with the selected payments.
                Assert.Contains("Check #5521: $20.50", phone.Do("tap void_transactions_non_cash"));
                phone.Do("tap Ok");
                phone.Do("tap CHKitemSelected 3");
                phone.Do("tap void_transactions_void");
                Assert.Contains("The selected collections were voided.", phone.Do("tap Yes"));
                Assert.Contains("regular_collection_collected TextView \"$35.00\"", phone.Do("tap Ok"));

                // With payments 2 and 3 voided, 1000101 has no transaction and its DLP is back at
                // 10. The vehicle row stays, and two Audit rows are written.
                Assert.Equal(0, Int("SELECT count(*) FROM Transactions WHERE PolicyNumber = '1000101'"));
                Assert.Equal(10, Int("SELECT CurDLPMult FROM Policy WHERE PolicyNumber = '1000101'"));
                Assert.Equal(1, Int("SELECT count(*) FROM OtherBusiness WHERE PolicyNumber = '7000301'"));
                Assert.Equal(2, Int("SELECT count(*) FROM Audit"));
            }
        }

        [Fact]
        public void EPaymentShowsTheQrCodeOfTheSelectedPolicies()
        {
            using (var server = new CompanyServer())
            using (var phone = AgentOnPage101(server))
            {
                // Index 2 of the months list is three months, as "Months":3 in the code shows. For
                // 1000101 that is 3 × 25.50 = 76.50.
                Assert.Contains("regular_collection_sum TextView \"$316.50\"", phone.Do("pick regular_collection_months 2"));
                Assert.Contains("epayment_total TextView \"$316.50\"", phone.Do("tap E-Payment"));

                var view = (ImageView)Android.App.Device.FindView("epayment_qr_code");
                var bitmap = ((BitmapDrawable)view.Drawable).Bitmap;
                // Every pixel that is not exactly white becomes black, giving the decoder a
                // two-level Gray8 image.
                var gray = new byte[bitmap.Width * bitmap.Height];
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                        gray[y * bitmap.Width + x] = (byte)(bitmap.GetPixel(x, y) == Android.Graphics.Color.White ? 255 : 0);
                var text = new ZXing.QrCode.QRCodeReader().decode(new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(
                    new ZXing.RGBLuminanceSource(gray, bitmap.Width, bitmap.Height, ZXing.RGBLuminanceSource.BitmapFormat.Gray8)))).Text;

                // The QR text is URL-escaped, so it is unescaped before the JSON is matched. Each
                // Policy is given as number;plan.
                var data = Uri.UnescapeDataString(text);
                Assert.StartsWith("https://payments.example/ePayment?data=[{\"Policy\":\"1000101;01201\",\"Months\":3,\"Prem\":25.5,\"Amt\":76.5", data);
                Assert.Contains("\"Policy\":\"7000301;SRO01\"", data);
            }
        }
    }
}

using System;
using System.Json;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using formbuilder.controls;
using formbuilder.factories;
using formbuilder.repositories;
using SyraRix.Utils;
using Xunit;

namespace SyraRix.Tests
{
    /// <summary>The rules the form jobs rest on: validators, dependencies, the merging of forms, the provider's queries.</summary>
    public class FormRulesTests
    {
        /// <summary>
        /// Needs a running Phone, since the inflater comes from the current activity.
        /// </summary>
        static IControl Control(string json)
        {
            var activity = Android.App.Device.CurrentActivity;
            return (IControl)ControlFactory.Instance.createView(LayoutInflater.From(activity), new LinearLayout(activity), JsonValue.Parse(json));
        }

        /// <summary>
        /// Types the texts into the control's EditTexts in layout order, from a list taken once
        /// before typing. EditTexts past the last text keep their text, and more texts than
        /// EditTexts throws.
        /// </summary>
        static bool ValidWith(IControl control, params string[] texts)
        {
            var edits = Views<EditText>(control).ToList();
            for (int i = 0; i < texts.Length; i++)
                edits[i].Text = texts[i];
            return control.IsValid();
        }

        /// <summary>
        /// Depth-first in child order. A view of type T is returned without searching inside it.
        /// </summary>
        static System.Collections.Generic.IEnumerable<T> Views<T>(View view) where T : View
        {
            if (view is T found)
                yield return found;
            else if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var child in Views<T>(group.GetChildAt(i)))
                        yield return child;
        }

        [Fact]
        public void EachControlChecksItsOwnRule()
        {
            using (new Phone())
            {
                var phone = Control(@"{ ""type"": ""PhoneNumber"", ""id"": ""p"", ""required"": true }");
                // Nine digits fail. The optional phone passes empty but not partly filled.
                Assert.False(ValidWith(phone, "787555010"));
                Assert.True(ValidWith(phone, "7875550101"));
                var optionalPhone = Control(@"{ ""type"": ""PhoneNumber"", ""id"": ""p"" }");
                Assert.True(ValidWith(optionalPhone, ""));
                Assert.False(ValidWith(optionalPhone, "78755"));
                var ssn = Control(@"{ ""type"": ""SocialSecurity"", ""id"": ""s"", ""required"": true }");
                // The social security field needs nine digits.
                Assert.False(ValidWith(ssn, "12345678"));
                Assert.True(ValidWith(ssn, "123456789"));

                var email = Control(@"{ ""type"": ""Email"", ""id"": ""e"" }");
                Assert.True(ValidWith(email, ""));
                Assert.False(ValidWith(email, "ana@example"));
                Assert.True(ValidWith(email, "ana.rivera@example.com"));
                Assert.True(ValidWith(email, "ana.rivera+pr@correo.info"));
                // The blank row that follows the filled ones does not count against the maximum.
                var family = Control(@"{ ""type"": ""List"", ""id"": ""l"", ""maxItems"": 1, ""controls"": [ { ""type"": ""FullName"", ""id"": ""m"", ""required"": true } ] }");
                Assert.True(ValidWith(family, "ANA", "", "RIVERA"));
                Assert.False(ValidWith(family, "ANA", "", "RIVERA", "", "LUIS", "", "DIAZ"));

                // min and max are inclusive: 64 passes and 65 fails. Empty fails when required.
                var age = Control(@"{ ""type"": ""Number"", ""id"": ""n"", ""min"": 16, ""max"": 64, ""required"": true }");
                Assert.False(ValidWith(age, ""));
                Assert.False(ValidWith(age, "65"));
                Assert.True(ValidWith(age, "64"));
                var height = Control(@"{ ""type"": ""Height"", ""id"": ""h"", ""required"": true }");
                // Inches run from 0 to 11.
                Assert.False(ValidWith(height, "5", "12"));
                Assert.True(ValidWith(height, "5", "11"));
                var address = Control(@"{ ""type"": ""Address"", ""id"": ""a"", ""required"": true }");
                // A four-digit zip fails, while the second address line may be empty.
                Assert.False(ValidWith(address, "URB. SOL", "1 CALLE", "PONCE", "0071", "PR"));
                Assert.True(ValidWith(address, "URB. SOL", "", "PONCE", "00716", "PR"));

                var name = Control(@"{ ""type"": ""FullName"", ""id"": ""f"", ""required"": true }");
                // The last name is required, the middle name is not.
                Assert.False(ValidWith(name, "ANA", "", ""));
                Assert.True(ValidWith(name, "ANA", "", "RIVERA"));
                // Position 0 is a placeholder, so the first option sits at 1.
                var dropdown = Control(@"{ ""type"": ""Dropdown"", ""id"": ""d"", ""required"": true, ""options"": [ { ""label"": ""Yes"", ""value"": ""y"" } ] }");
                Assert.False(dropdown.IsValid());
                dropdown.FindViewById<Spinner>(Resource.Id.spinner).SetSelection(1);
                Assert.True(dropdown.IsValid());
                // A required disclaimer that has not been accepted is invalid.
                Assert.False(Control(@"{ ""type"": ""Disclaimer"", ""id"": ""c"", ""title"": ""T"", ""text"": ""X"", ""required"": true, ""signatures"": [] }").IsValid());
            }
        }

        [Fact]
        public void ADependentShowsWhileItsCriteriaHoldAndOnlyThenCountsAndExports()
        {
            using (new Phone())
            {
                var dropdown = Control(@"{ ""type"": ""Dropdown"", ""id"": ""smoker"", ""options"": [ { ""value"": ""yes"" }, { ""value"": ""no"" } ],
                    ""dependencies"": [ { ""id"": ""how_much"", ""controls"": [ { ""type"": ""Number"", ""id"": ""per_day"" } ], ""criteria"": { ""type"": ""selection"", ""option"": ""yes"" } } ] }");
                var spinner = dropdown.FindViewById<Spinner>(Resource.Id.spinner);
                var dependent = (View)dropdown.FindViewWithTag("how_much");
                Assert.Equal(ViewStates.Gone, dependent.Visibility);
                spinner.SetSelection(1);
                // The selection reaches the dependent only once pending work has run.
                Android.App.Device.RunUntilIdle();
                Assert.Equal(ViewStates.Visible, dependent.Visibility);
                // Position 2 is "no", which hides it again.
                spinner.SetSelection(2);
                Android.App.Device.RunUntilIdle();
                Assert.Equal(ViewStates.Gone, dependent.Visibility);

                var questions = Control(@"{ ""type"": ""MultiSelect"", ""id"": ""health"", ""required"": true, ""options"": [ { ""text"": ""Yes"" }, { ""text"": ""No"" } ],
                    ""items"": [ { ""id"": ""q1"", ""text"": ""One?"" }, { ""id"": ""q2"", ""text"": ""Two?"" } ],
                    ""dependencies"": [ { ""id"": ""details"", ""controls"": [ { ""type"": ""TextField"", ""id"": ""why"", ""required"": true } ], ""criteria"": { ""type"": ""selection"", ""option"": ""Yes"", ""min"": 2 } } ] }");
                // Two questions with two options each: 0 and 1 are q1's Yes and No, 2 and 3 are
                // q2's.
                var buttons = Views<RadioButton>(questions).ToList();
                buttons[0].Checked = true;
                // q2 is unanswered, so the control is invalid.
                Assert.False(questions.IsValid());
                // One Yes is below min 2, so details stays hidden, does not count and is not
                // exported.
                buttons[3].Checked = true;
                Assert.True(questions.IsValid());
                Assert.False(questions.AsJson().ContainsKey("details"));

                // Both Yes reaches min 2: details shows, and its empty required field makes the
                // control invalid.
                buttons[2].Checked = true;
                Assert.Equal(ViewStates.Visible, ((View)questions.FindViewWithTag("details")).Visibility);
                Assert.False(questions.IsValid());
                // Switching q1 to No drops back to one Yes, hiding details again.
                buttons[1].Checked = true;
                Assert.True(questions.IsValid());
                Assert.Equal("No", (string)questions.AsJson()["data"]["q1"]);
            }
        }

        /// <summary>
        /// Wraps pages and data in the controls/data shape the merger takes.
        /// </summary>
        static JsonValue Form(string pages, string data = "{}") => JsonValue.Parse(@"{ ""controls"": " + pages + @", ""data"": " + data + " }");

        static string Titles(JsonValue form) => string.Join(", ", ((JsonArray)form["controls"]).Select(p => (string)p["title"]));

        /// <summary>
        /// An element is named by its title, else its id, else empty.
        /// </summary>
        static string Elements(JsonValue page) => string.Join(", ", ((JsonArray)page["elements"]).Select(e => (string)e.Get("title", (string)e.Get("id", ""))));

        [Fact]
        public void MergedFormsEndWithOneSigningPageASignatureHoldingItsDisclaimersOnce()
        {
            var merger = new FormMerger(new JsonMerger());
            merger.Merge(Form(@"[ { ""title"": ""Insured"", ""elements"": [ { ""type"": ""TextField"", ""id"": ""name"" } ] },
                { ""title"": ""Declaration"", ""elements"": [
                    { ""type"": ""Disclaimer"", ""title"": ""Truth"", ""signatures"": [ ""insured_signature"", ""holder_signature"" ] },
                    { ""type"": ""Signature"", ""id"": ""insured_signature"", ""label"": ""Insured Signature"" } ] } ]", @"{ ""plan"": ""865"", ""premium"": ""4.75"" }"));
            merger.Merge(Form(@"[ { ""title"": ""Health"", ""elements"": [ { ""type"": ""Number"", ""id"": ""weight"" },
                    { ""type"": ""disclaimer"", ""title"": ""Truth"", ""signatures"": [ ""insured_signature"" ] },
                    { ""type"": ""Disclaimer"", ""title"": ""Health Record"", ""signatures"": [ ""holder_signature"" ] },
                    { ""type"": ""Signature"", ""id"": ""holder_signature"", ""label"": ""Holder Signature"" } ] } ]", @"{ ""premium"": ""9.50"" }"));
            // The third form goes in at page index 1, between Insured and Health.
            merger.Merge(Form(@"[ { ""title"": ""Holder"", ""elements"": [ { ""type"": ""FullName"", ""id"": ""holder_name"" } ] } ]"), 1);

            var form = merger.Build();
            // Each Signature moves from its page to a page at the end, titled by its label,
            // holding every disclaimer that names it and then the signature. Declaration, left
            // empty, is gone.
            Assert.Equal("Insured, Holder, Health, Insured Signature, Holder Signature", Titles(form));
            // Truth names both signatures, so it appears on both pages but only once on each,
            // despite its repeat in Health.
            Assert.Equal("Truth, insured_signature", Elements(form["controls"][3]));
            Assert.Equal("Truth, Health Record, holder_signature", Elements(form["controls"][4]));
            // Later data wins per key, and keys only in earlier data remain.
            Assert.Equal("9.50", (string)form["data"]["premium"]);
            Assert.Equal("865", (string)form["data"]["plan"]);

            merger = new FormMerger(new JsonMerger());
            merger.Merge(form);
            // Moves holder_signature's disclaimers onto insured_signature's page and drops the
            // holder page. Truth is not repeated.
            merger.MoveDisclaimers("holder_signature", "insured_signature");
            form = merger.Build();
            Assert.Equal("Insured, Holder, Health, Insured Signature", Titles(form));
            Assert.Equal("Truth, Health Record, insured_signature", Elements(form["controls"][3]));
        }

        [Fact]
        public void JsonMergerLetsTheRightObjectWinJoinsArraysAndRefusesMixedKinds()
        {
            var merger = new JsonMerger();
            // The right value replaces a nested object whole, so b loses x.
            var merged = merger.Merge(JsonValue.Parse(@"{ ""a"": 1, ""b"": { ""x"": 1 } }"), JsonValue.Parse(@"{ ""b"": { ""y"": 2 }, ""c"": 3 }"));
            Assert.Equal(@"{""a"": 1, ""b"": {""y"": 2}, ""c"": 3}", merged.ToString());
            // Arrays are joined, left then right.
            Assert.Equal("[1, 2, 3]", merger.Merge(JsonValue.Parse("[1,2]"), JsonValue.Parse("[3]")).ToString());
            Assert.Throws<ArgumentException>(() => merger.Merge(JsonValue.Parse("{}"), JsonValue.Parse("[]")));
        }

        [Fact]
        public void TheProviderOffersTemplatesByNumberAndForImportTheFormsAReplacementAllows()
        {
            using (new Phone())
            {
                var resolver = Application.Context.ContentResolver;
                // Empties the provider so only the seven rows below exist: one per status 1 to 7,
                // all numbered 233.
                resolver.Delete(FormProvider.Constants.CONTENT_URI, null, null);
                for (int status = 1; status <= 7; status++)
                {
                    var values = new ContentValues();
                    values.Put(FormProvider.Constants.NAME, "Form " + status);
                    values.Put(FormProvider.Constants.NUMBER, "233");
                    values.Put(FormProvider.Constants.STATUS, status);
                    resolver.Insert(FormProvider.Constants.CONTENT_URI, values);
                }
                Func<ContentProviderQueryDTO, string> names = query =>
                {
                    var cursor = resolver.Query(query.ContentUri, query.QueryParameters, query.WhereClause, query.WhereArgs, query.OrderByClause);
                    var found = new System.Collections.Generic.List<string>();
                    while (cursor.MoveToNext())
                        found.Add(cursor.GetString(cursor.GetColumnIndex(FormProvider.Constants.NAME)));
                    cursor.Close();
                    return string.Join(", ", found);
                };
                var queries = new FormProvider.QueryBuilder();

                // The template lookup finds only status 1, and nothing for an unknown number.
                Assert.Equal("Form 1", names(queries.queryForFormName("233")));
                Assert.Equal("", names(queries.queryForFormName("39")));
                // Import offers statuses 3 and 4 with true, and 2 to 5 with false.
                Assert.Equal("Form 3, Form 4", names(queries.queryForImporting(true, "233")));
                Assert.Equal("Form 2, Form 3, Form 4, Form 5", names(queries.queryForImporting(false, "233")));
            }
        }
    }
}

using System.Json;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using formbuilder.factories;
using formbuilder.repositories;
using Xunit;

namespace SyraRix.Tests
{
    public class FormTests
    {
        /// <summary>
        /// The Label has no id, so only the two controls with ids can be found by tag; all three
        /// still become children of the page.
        /// </summary>
        const string Page = @"[
            { ""type"": ""TextField"", ""id"": ""first_name"", ""label"": ""First name"", ""required"": true },
            { ""type"": ""Dropdown"", ""id"": ""smoker"", ""label"": ""Smoker"", ""options"": [ { ""label"": ""No"", ""value"": ""no"" }, { ""label"": ""Yes"", ""value"": ""yes"" } ] },
            { ""type"": ""Label"", ""text"": ""Thank you"" } ]";

        [Fact]
        public void APageOfControlsExportsWhatWasEntered()
        {
            using (var phone = new Phone())
            {
                var activity = Android.App.Device.CurrentActivity;
                var page = new LinearLayout(activity);
                // The count of three children below only holds if createView adds each view to the
                // parent it is given.
                foreach (JsonValue control in JsonValue.Parse(Page))
                    ControlFactory.Instance.createView(LayoutInflater.From(activity), page, control);

                Assert.Equal(3, page.ChildCount);
                var name = (formbuilder.controls.IControl)page.FindViewWithTag("first_name");
                // A required field with no text is invalid until something is typed into its
                // textbox.
                Assert.False(name.IsValid());
                name.FindViewById<EditText>(Resource.Id.textbox).Text = "Ana";
                ((formbuilder.controls.IControl)page.FindViewWithTag("smoker")).FindViewById<Spinner>(Resource.Id.spinner).SetSelection(2);

                Assert.True(name.IsValid());
                // "Ana" was typed but "ANA" is expected, so the control answers its value
                // upper-cased.
                Assert.Equal("ANA", (string)name.AsJson()["value"]);
                Assert.Contains("yes", ((formbuilder.controls.IControl)page.FindViewWithTag("smoker")).AsJson().ToString());
            }
        }

        [Fact]
        public void AnUnknownControlTypeIsRefused()
        {
            using (var phone = new Phone())
            {
                var activity = Android.App.Device.CurrentActivity;
                // An unknown type throws ArgumentException rather than being skipped.
                Assert.Throws<System.ArgumentException>(() =>
                    ControlFactory.Instance.createView(LayoutInflater.From(activity), new LinearLayout(activity), JsonValue.Parse(@"{ ""type"": ""Slider"" }")));
            }
        }

        [Fact]
        public void TheFormProviderAnswersAnInsertAndAQueryByItsUri()
        {
            using (new Phone())
            {
                var resolver = Application.Context.ContentResolver;
                var values = new ContentValues();
                values.Put(FormProvider.Constants.NAME, "Test Form");
                values.Put(FormProvider.Constants.NUMBER, "39");
                values.Put(FormProvider.Constants.JSON, "{}");
                values.Put(FormProvider.Constants.STATUS, FormProvider.Constants.STATUS_NEW);
                var uri = resolver.Insert(FormProvider.Constants.CONTENT_URI, values);
                Assert.NotNull(uri);

                // This is given the NUMBER value "39", not the NAME. It still finds the inserted
                // row, and the row's first column is the name.
                var query = new FormProvider.QueryBuilder().queryForFormName("39");
                var cursor = resolver.Query(query.ContentUri, query.QueryParameters, query.WhereClause, query.WhereArgs, query.OrderByClause);
                Assert.True(cursor.MoveToFirst());
                Assert.Equal("Test Form", cursor.GetString(0));
                // Exactly one row matches.
                Assert.False(cursor.MoveToNext());
            }
        }
    }
}

/*
 * Lets the user pick a saved form to import from, then builds a new form whose data carries over
 * the chosen form's answers. The factory From stores the new form's definition, its data, name,
 * form numbers and replacement flag in Arguments. OnCreateDialog reads the flag, creates an empty
 * cursor adapter and starts a loader whose query depends on that flag and those numbers; the
 * loader callbacks then swap result cursors into the adapter shown as the dialog's list. A click
 * loads the picked row's JSON, copies the fields the new form also defines, merges in the new
 * form's data, inserts a new in-progress row and raises FinishImport with its id and the merged
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using formbuilder.repositories;
using SyraRix.Controls.Events;
using SyraRix.Utils;
using System.Json;

namespace SyraRix.Fragments
{
    public class FormImportDialogFragment : DialogFragment, LoaderManager.ILoaderCallbacks
    {
        public event EventHandler<ImportEventArgs> FinishImport;

        public const string ARG_FORM = "id";
        /// <summary>
        /// ARG_DATA names both the argument key and the key inside that argument's JSON object that
        /// holds the field values, as OnClick reads it.
        /// </summary>
        public const string ARG_DATA = "data";
        const string ARG_NAME = "name";
        const string ARG_COMMA_SEPERATED_FORM_NUMBERS = "numbers";
        const string ARG_IS_A_REPLACEMENT = "is_a_replacement";
        const int LOADER_ID = 0;
        /// <summary>
        /// Passed to InitLoader; OnCreateLoader ignores its Bundle and reads Arguments instead.
        /// </summary>
        const Bundle EMPTY_LOADER_ARGS = null;

        /// <summary>
        /// Set from Arguments in OnCreateDialog before InitLoader, which can call OnCreateLoader at
        /// once, so both the loader query and the premium calculation see it.
        /// </summary>
        bool isAReplacement = false;

        IListAdapter ListAdapter { get; set; }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            isAReplacement = Arguments.GetBoolean(ARG_IS_A_REPLACEMENT);
            CreateListAdapter();
            
            LoaderManager.InitLoader(LOADER_ID, EMPTY_LOADER_ARGS, this);

            return new AlertDialog.Builder(Activity).SetAdapter(ListAdapter, OnClick).SetTitle("Import From:").Create();
        }

        void CreateListAdapter()
        {
            // The cursor starts null and is supplied by OnLoadFinished. The name and description
            // columns fill the two text views of each row, and GetItemId later reads the row's
            // _id.
            ListAdapter = new SimpleCursorAdapter(Activity, 
                Resource.Layout.form_item, 
                null, 
                new string[] { ARG_NAME, "description" }, 
                new int[] { Resource.Id.name, Resource.Id.description });
        }

        /// <summary>
        /// Any text that does not parse as a decimal, including null, yields zero, so a blank or
        /// malformed premium counts as no premium instead of failing the import.
        /// </summary>
        private decimal getAmountFrom(string amount) {
            decimal val;
            if (!decimal.TryParse(amount, out val)) {
                return decimal.Zero;
            }
            return val;
        }

        public void OnClick(object sender, DialogClickEventArgs args)
        {
            // Which is the clicked row's position; the adapter turns it into the stored row id
            // used to fetch that form's JSON.
            var fromId = ListAdapter.GetItemId(args.Which);
            JsonValue formToBeCopied = System.Json.JsonValue.Parse(GetJsonForId (fromId));
            JsonValue newForm = System.Json.JsonValue.Parse (Arguments.GetString (ARG_FORM));
            // A source form without a data object contributes nothing but still produces a new
            // form.
            JsonValue dataToBeCopied = formToBeCopied.Get (ARG_DATA, new JsonObject ());
            // The data argument is a JSON object whose data key holds the new form's field values.
            JsonValue newFormData = System.Json.JsonValue.Parse (Arguments.GetString (ARG_DATA))[ARG_DATA];
            // "Current" is the premium of the form being copied; the "spaj" premium comes from the
            // new form's own data, its premium to collect where the quote set one (an installment
            // of an auto liability policy), else its premium. A missing premium counts as "0.0".
            decimal currentPremiumAmount = getAmountFrom((string)dataToBeCopied.Get("premium", "0.0"));
            decimal spajPremiumAmount = getAmountFrom((string)newFormData.Get("premium_to_collect", newFormData.Get("premium", "0.0")));
            
            JsonObject mergedFormData = new JsonObject();
            // Every element id from every control of the new form's definition, flattened into one
            // sequence.
            IEnumerable<string> newFormKeys = newForm["controls"].As<JsonArray>().SelectMany(x => x["elements"].As<JsonArray>().Select(z => (string)z.Get("id","")));
            foreach (KeyValuePair<string, JsonValue> content in dataToBeCopied) {
                // Only fields the new form defines are copied, and any key containing signature in
                // any letter case is dropped, so signatures are never copied from the source form.
                // For example, source keys name, client_signature and old against new ids name and
                // client_signature leave just name.
                if (newFormKeys.Contains(content.Key) && !content.Key.ToLower().Contains("signature")) {
                    mergedFormData.Add(content.Key, content.Value);
                }
            }

            JsonMerger merger = new JsonMerger();
            // JsonMerger combines the filtered source fields with the new form's own data; the
            // result becomes the imported form's data.
            mergedFormData = merger.Merge(mergedFormData, newFormData).As<JsonObject>();

            // The inserted row stores the new form's definition; the merged data is not written
            // here but handed to FinishImport subscribers.
            long originalFormId = CreateForm (newForm.ToString ());

            var newJson = new JsonObject(
                new KeyValuePair<string, JsonValue>(ARG_DATA, mergedFormData));
            // Hands newJson to FormDataBuilder with the premium to collect, computed by
            // PremiumToCollectCalculator from the replacement flag and both premiums, and with the
            // replacement status.
            new PelvoFen.FormDataBuilder(newJson).
                setPremiumToCollect(new PelvoFen.PremiumToCollectCalculator(isAReplacement, spajPremiumAmount, currentPremiumAmount).calculate()).
                setReplacementStatus(isAReplacement);
            
            // Subscribers receive the new row's id and the data JSON serialized after the builder
            // calls.
            var importArgs = new ImportEventArgs(originalFormId, newJson.ToString());

            EventHandler<ImportEventArgs> eventHandler = FinishImport;
            if (eventHandler != null)
                eventHandler(this, importArgs);
        } 

        long CreateForm(string json)
        {
            // Inserts through the content provider with status in progress, the name and
            // comma-separated numbers from Arguments, and a Last Saved description in local time.
            // ParseId reads the new row id from the last segment of the returned URI.
            var cv = new ContentValues();
            cv.Put("json", json);
            cv.Put("status", FormProvider.Constants.STATUS_IN_PROGRESS);
            cv.Put(ARG_NAME, Arguments.GetString(ARG_NAME));
            cv.Put("number", Arguments.GetString (ARG_COMMA_SEPERATED_FORM_NUMBERS));
            cv.Put("description", "Last Saved: " + DateTime.Now.ToString());
            return ContentUris.ParseId(Activity.ContentResolver.Insert(FormProvider.Constants.CONTENT_URI, cv));
        }

        bool PagesContainKey(JsonValue pages, string key)
        {
            for (int i = 0; i < pages.Count; i++)
            {
                for (int j = 0; j < pages[i]["elements"].Count; j++)
                {
                    string tmp_key = (string)pages[i]["elements"][j].Get("id", "");
                    if (key.Equals(tmp_key))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        string GetJsonForId(long id)
        {
            // Selects only the json column of the row whose _id matches; the cursor is closed
            // after reading.
            var cursor = Activity.ContentResolver.Query(FormProvider.Constants.CONTENT_URI, new string[] { "json" }, "_id=?", new[] { id.ToString() }, null);
            cursor.MoveToFirst();
            var json = cursor.GetString(cursor.GetColumnIndex("json"));
            cursor.Close();
            return json;
        }

        public Android.Content.Loader OnCreateLoader(int p0, Bundle p1)
        {
            // Both loader parameters are unused; QueryBuilder supplies the query pieces, chosen by
            // the replacement flag and the form numbers.
            var queryDTO = new FormProvider.QueryBuilder().queryForImporting(isAReplacement, Arguments.GetString(ARG_COMMA_SEPERATED_FORM_NUMBERS));
            return new CursorLoader(
                Activity,
                queryDTO.ContentUri,
                queryDTO.QueryParameters,
                queryDTO.WhereClause,
                queryDTO.WhereArgs,
                queryDTO.OrderByClause);
        }

        string CreatePlaceHolders(int count)
        {
            var placeholders = "";
            for (var i = 0; i < count; i++)
            {
                placeholders += ",?";
            }
            return placeholders.Substring(1);
        }

        /// <summary>
        /// ChangeCursor swaps the loaded cursor into the list and closes the one it replaces.
        /// </summary>
        public void OnLoadFinished(Android.Content.Loader loader, Java.Lang.Object cursor)
        {
            ((CursorAdapter)ListAdapter).ChangeCursor(cursor.JavaCast<ICursor>());
        }

        /// <summary>
        /// Detaching with null releases the adapter's cursor once the loader's data is no longer
        /// valid.
        /// </summary>
        public void OnLoaderReset(Android.Content.Loader loader)
        {
            ((CursorAdapter)ListAdapter).ChangeCursor(null);
        }

        /// <summary>
        /// Arguments must be set this way before the dialog is created, because OnCreateDialog,
        /// OnClick, CreateForm and OnCreateLoader all read them; a Bundle also survives the
        /// fragment being recreated.
        /// </summary>
        public static FormImportDialogFragment From(string form, string data, string name, string commaSeperatedFormNumbers, bool isAReplacement)
        {
            FormImportDialogFragment frag = new FormImportDialogFragment{ Arguments = new Bundle() };
            frag.Arguments.PutString(ARG_FORM, form);
            frag.Arguments.PutString(ARG_DATA, data);
            frag.Arguments.PutString(ARG_NAME, name);
            frag.Arguments.PutString(ARG_COMMA_SEPERATED_FORM_NUMBERS, commaSeperatedFormNumbers);
            frag.Arguments.PutBoolean(ARG_IS_A_REPLACEMENT, isAReplacement);
            return frag;
        }
    }
}

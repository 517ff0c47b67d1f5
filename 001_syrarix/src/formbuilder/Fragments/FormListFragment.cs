using System;
using System.Linq;
using System.Collections.Generic;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using formbuilder.Activities;
using formbuilder.repositories;
using Android.Content;
using Android.Support.Graphics.Drawable;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics;
using Java.Lang;
using SyraRix;

namespace formbuilder.Fragments
{
    /// <summary>
    /// Lists forms whose status is in the given set; multi-select deletion is enabled only when
    /// that set includes in-progress.
    /// </summary>
    public class FormListFragment : ListFragment, LoaderManager.ILoaderCallbacks, AbsListView.IMultiChoiceModeListener, ActionMode.ICallback
    {
        const string KEY_TYPES = "types";

        /// <summary>
        /// Held only between OnAttach and OnDetach; null outside that span.
        /// </summary>
        FormSelectionActivity Context { get; set; }
        List<long> idsSelected = default(List<long>);
        int[] types = null;

        public static FormListFragment From(int[] types)
        {
            var fragment = new FormListFragment();
            fragment.Arguments = new Bundle();
            fragment.Arguments.PutIntArray(KEY_TYPES, types);
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.types = Arguments.GetIntArray(KEY_TYPES);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            ListView.ItemLongClick += OnItemLongClick;
        }

        public void OnItemLongClick(object sender, AdapterView.ItemLongClickEventArgs args)
        {
            // Long clicks are ignored unless in-progress forms are listed.
            if (!types.Contains(FormProvider.Constants.STATUS_IN_PROGRESS)) return;
            // Sets the checked state to its current value.
            ListView.SetItemChecked(args.Position, ListView.IsItemChecked(args.Position));
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            var adapter = new Android.Widget.SimpleCursorAdapter(
                            Activity,
                            Resource.Layout.FormListItem, null,
                            new string[] { FormProvider.Constants.NAME, FormProvider.Constants.DESCRIPTION, FormProvider.Constants.STATUS },
                            new int[] { Resource.Id.formName, Resource.Id.formDescription, Resource.Id.status }
                        );
            adapter.ViewBinder = new FormViewBinder();
            ListAdapter = adapter;

            if (types.Contains(FormProvider.Constants.STATUS_IN_PROGRESS))
            {
                ListView.ChoiceMode = ChoiceMode.MultipleModal;
                ListView.SetMultiChoiceModeListener(this);
            }
            else
            {
                ListView.ChoiceMode = ChoiceMode.None;
            }

            // The cursor arrives through the loader; the adapter starts with no cursor.
            LoaderManager.InitLoader(0, null, this);
        }

        public override void OnListItemClick(ListView host, View view, int position, long id)
        {
            base.OnListItemClick(host, view, position, id);
            FormBuilderActivity.Start(Activity, id);
        }

        /// <summary>
        /// Filters by the status set with one placeholder per status and shows the most recently
        /// updated first.
        /// </summary>
        public Android.Support.V4.Content.Loader OnCreateLoader(int loaderId, Android.OS.Bundle bundleArgs)
        {
            return new Android.Support.V4.Content.CursorLoader(Activity, FormProvider.Constants.CONTENT_URI, new string[] { 
                FormProvider.Constants._ID, 
                FormProvider.Constants.NAME, 
                FormProvider.Constants.DESCRIPTION,
                FormProvider.Constants.STATUS
            },
                "status IN (" + CreatePlaceHolders(types) + ")",
            types.Select(x => x.ToString()).ToArray(),
                "updated_at desc"
            );
        }
        private string CreatePlaceHolders(IEnumerable<int> fields)
        {
            return string.Join(",", fields.Select(x => "?"));
        }

        public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Java.Lang.Object cursor)
        {
            ((Android.Widget.CursorAdapter)ListAdapter).ChangeCursor(cursor.JavaCast<Android.Database.ICursor>());
        }

        public void OnLoaderReset(Android.Support.V4.Content.Loader loader)
        {
            ((Android.Widget.CursorAdapter)ListAdapter).ChangeCursor(null);
        }

        public void SelectAll() {
            var count = ListAdapter.Count;
            for (var i = 0; i < count; ++i) {
                if (ListView.IsItemChecked(i) == false) {
                    ListView.SetItemChecked(i, true);
                }
            }
        }

        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.select_all_forms_option:
                    SelectAll();
                    return true;
                case Resource.Id.delete_forms_option:
                    // Deletes all selected ids in one call; the delete menu is reached only while
                    // at least one item is checked, keeping the placeholder count above zero.
                    Activity.ContentResolver.Delete(FormProvider.Constants.CONTENT_URI, "_id IN (" + GetPlaceHolders(idsSelected.Count) + ")", idsSelected.Select(x => x.ToString()).ToArray());
                    mode.Finish();
                    return true;
                default:
                    return false;
            }
        }

        private string GetPlaceHolders(int count)
        {
            string placeholders = "";
            for (var i = 0; i < count; i++)
            {
                placeholders += ",?";
            }

            return placeholders.Substring(1);
        }

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            mode.MenuInflater.Inflate(Resource.Menu.selected_forms_action, menu);

            // A fresh selection list for each action mode; it is null outside one.
            idsSelected = new List<long>();

            // Publishes the mode to the activity so it can finish it.
            Context.ActionMode = mode;

            return true;
        }

        public void OnDestroyActionMode(ActionMode mode)
        {
            idsSelected = null;

            Context.ActionMode = null;
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            return false;
        }

        public void OnItemCheckedStateChanged(ActionMode mode, int position, long id, bool isChecked)
        {
            if (isChecked)
            {
                idsSelected.Add(id);
            }
            else
            {
                idsSelected.Remove(id);
            }

            // Shows the selection count, e.g. "3 Selected".
            mode.Title = idsSelected.Count + " Selected";

        }

        public override void OnAttach(Android.App.Activity activity)
        {
            base.OnAttach(activity);

            Context = activity.As<FormSelectionActivity>();
        }

        public override void OnDetach()
        {
            base.OnDetach();

            Context = null;
        }

        /// <summary>
        /// Shows a check icon only for uploaded prospects; other statuses clear the image so
        /// recycled rows do not keep an old icon.
        /// </summary>
        public class FormViewBinder : Java.Lang.Object, SimpleCursorAdapter.IViewBinder
        {
            public bool SetViewValue (Android.Views.View view, ICursor cursor, int columnIndex)
            {
                if (cursor.GetColumnName (columnIndex) == "status") {
                    int statusInt = cursor.GetInt(columnIndex);
                    var imageView = (ImageView) view;
                    Drawable img = null;
                    if (statusInt == FormProvider.Constants.STATUS_PROSPECT_UPLOADED) {
                        img = VectorDrawableCompat.Create(view.Context.Resources, Resource.Drawable.venus_btn_check_on_holo_light, view.Context.Theme);
                    }
                    imageView.SetImageDrawable(img);
                    return true;
                }

                // Returning false lets the adapter bind name and description as plain text.
                return false;
            }
        }
    }
}

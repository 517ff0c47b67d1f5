using System.Json;
using Android.Support.V4.App;
using formbuilder.Fragments;
using ViewPagerIndicator;

namespace formbuilder.adapters
{
    /// <summary>
    /// An adapter from a JSON document to the fragment pages in a view pager.
    /// </summary>
    public class FormPagerAdapter : FragmentPagerAdapter, TitleProvider
    {
        private JsonValue pages;
        private JsonValue data;
        private bool readOnly;
        private FragmentManager fragmentManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormPagerAdapter"/> class.
        /// </summary>
        /// <param name="fm">The fm.</param>
        /// <param name="form">The form.</param>
        /// <param name="readOnly">if set to <c>true</c> [read only].</param>
        public FormPagerAdapter(FragmentManager fm, JsonValue form, bool readOnly)
            : base(fm)
        {
            this.fragmentManager = fm;
            // "controls" holds one entry per input page, each with "title" and "elements". "data"
            // is shared by every page.
            this.pages = form["controls"];
            this.data = form["data"];
            this.readOnly = readOnly;
        }

        /// <summary>
        /// Gets the number of items.
        /// Adds an additional page for the form review
        /// </summary>
        /// <value>The count.</value>
        public override int Count
        {
            // One page per control entry plus a final review page. For example, 3 entries give a
            // Count of 4, with the review page at position 3.
            get { return this.pages.Count + 1; }
        }

        /// <summary>
        /// Returns whether the fragment in the specified position is a form fragment or not
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        public bool IsInputPage(int position)
        {
            // True for positions 0 to Count-2. The last position is the review page.
            return position >= 0 && position < this.Count - 1;
        }

        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>The fragment in the specified position</returns>
        public override Fragment GetItem(int position)
        {
            // Positions past the control entries get the review page, with the "eSign" value or
            // empty text when the key is absent.
            if (position < pages.Count)
                return FormBuilderFragment.From((string)pages[position]["title"], pages[position]["elements"], data, readOnly);
            else
                return FormReviewFragment.From(this.readOnly, data.ContainsKey("eSign") ? (string)data["eSign"] : "");
        }

        /// <summary>
        /// Helper function used to get the current fragment displayed.
        /// </summary>
        /// <returns>The current fragment instance</returns>
        public Fragment GetFragment(int position)
        {
            // Looks up the fragment by the tag form "android:switcher:<pager id>:<position>". It
            // returns null if no fragment has been added under that tag.
            return this.fragmentManager.FindFragmentByTag("android:switcher:" + Resource.Id.formbuilder__form_pager + ":" + position);
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>The title for the fragment in the specified position</returns>
        public string GetTitle(int position)
        {
            // Must follow the same position rule as GetItem so each tab title matches the page
            // shown.
            if (position < this.pages.Count)
                return (string)this.pages[position]["title"];
            else
                return "Form Review";
        }
    }
}

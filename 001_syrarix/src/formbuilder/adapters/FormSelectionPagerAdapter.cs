using System.Collections.Generic;
using Android.Support.V4.App;
using Android.Views;
using formbuilder.Fragments;
using ViewPagerIndicator;

namespace formbuilder.adapters
{
    /// <summary>
    /// The adapter to handle the form selection categories.
    /// </summary>
    public class FormSelectionPagerAdapter : FragmentStatePagerAdapter, TitleProvider
    {

        /// <summary>
        /// Represents a single category on the form selection pager.
        /// </summary>
        public class FormCategory
        {
            /// <summary>
            /// Gets or sets the title.
            /// </summary>
            /// <value>
            /// The title.
            /// </value>
            public string Title { get; private set; }

            /// <summary>
            /// Gets or sets the statuses for this category
            /// </summary>
            /// <value>
            /// The statuses.
            /// </value>
            public int[] Statuses { get; private set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="FormCategory"/> class.
            /// </summary>
            /// <param name="title">The title.</param>
            /// <param name="statuses">The statuses.</param>
            public FormCategory(string title, params int[] statuses)
            {
                this.Title = title;
                // A category may cover several statuses, e.g. a title with statuses 6 and 7.
                this.Statuses = statuses;
            }
        }

        /// <summary>
        /// The order of this array is the order of the tabs.
        /// </summary>
        private FormCategory[] formCategories;
        private readonly Dictionary<int, FormListFragment> registeredFragments = new Dictionary<int, FormListFragment>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FormSelectionPagerAdapter"/> class.
        /// </summary>
        /// <param name="fm">The fm.</param>
        /// <param name="formCategories">The form categories.</param>
        public FormSelectionPagerAdapter(
            FragmentManager fm,
            FormCategory[] formCategories)
            : base(fm)
        {
            this.formCategories = formCategories;
        }

        /// <summary>
        /// Helper function used to get the current fragment displayed.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>The current fragment instance</returns>
        public FormListFragment GetFragment(int position)
        {
            // Returns null if no fragment is registered at that position, or if the one found is not a
            // FormListFragment.
            FormListFragment fragment;
            return this.registeredFragments.TryGetValue(position, out fragment) ? fragment : null;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var item = base.InstantiateItem(container, position);
            this.registeredFragments[position] = item as FormListFragment;
            return item;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            this.registeredFragments.Remove(position);
            base.DestroyItem(container, position, @object);
        }

        /// <summary>
        /// Gets the number of form categories.
        /// </summary>
        /// <value>The count.</value>
        public override int Count
        {
            get { return this.formCategories.Length; }
        }

        /// <summary>
        /// Gets the item.
        /// Returns a FormListFragment containing the forms that correspond to the fragment's category at <param name="position"/> 
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>The form list fragment for the specified position</returns>
        public override Fragment GetItem(int position)
        {
            // Each tab lists the forms whose status is in its category's statuses.
            return FormListFragment.From(this.formCategories[position].Statuses);
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>
        /// The title of the fragment in the specified position.
        /// </returns>
        public string GetTitle(int position)
        {
            // position must be in the range 0 to Count-1.
            return this.formCategories[position].Title;
        }
    }
}

namespace ViewPagerIndicator
{

    /// <summary>
    /// Provides the titles of the views shown by a pager.
    /// </summary>
    public interface TitleProvider
    {
        /// <summary>
        /// Gets the title of the view at the specified position.
        /// </summary>
        /// <param name="position">the position of the view whose title should be returned</param>
        /// <returns>title of the view, or null if no title</returns>
        string GetTitle(int position);
    }
}

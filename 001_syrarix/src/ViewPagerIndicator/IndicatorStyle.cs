namespace ViewPagerIndicator
{
    /// <summary>
    /// Visual style of the indicator drawn under the current page title.
    /// </summary>
    public enum IndicatorStyle
    {
        /// <summary>
        /// None draws no marker under the title; the numbers are stable explicit values.
        /// </summary>
        None = 0,
        Triangle = 1,
        Underline = 2,
    }
}

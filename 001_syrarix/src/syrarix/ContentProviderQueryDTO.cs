namespace SyraRix
{
    /// <summary>
    /// The parts of a content provider query: the uri, the projection, the selection with its
    /// arguments and the sort order.
    /// </summary>
    public class ContentProviderQueryDTO
    {
        public Android.Net.Uri ContentUri { get; set; }
        public string[] QueryParameters { get; set; }
        public string WhereClause { get; set; }
        public string[] WhereArgs { get; set; }
        public string OrderByClause { get; set; }
    }
}

namespace Telranix.ContentBrowser.Extension.ItemInterfaces
{
    /// <summary>
    /// Item that exposes keywords for search.
    /// </summary>
    public interface ISearchableItem
    {
        /// <summary>
        /// Gets the keywords.
        /// </summary>
        /// <value>
        /// The keywords.
        /// </value>
        string[] Keywords { get; }
    }
}

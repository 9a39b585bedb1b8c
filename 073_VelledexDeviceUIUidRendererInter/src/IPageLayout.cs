namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// This defines the behaviours for page size used in the layout engine. Defines the 
    /// inheriting class's ability to handle page size based on the inheriting class's element
    /// logic. E.g Tab Control may handle when a page is scrollable, while the page can set the scrollablity
    /// changes for its inner elements.
    /// </summary>
    public interface IPageLayout
    {
        /// <summary>
        /// Lets a container turn scrolling of the page on or off.
        /// </summary>
        bool IsPageScrollEnabled { get; set; }
    }
}

namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.CCS.Client.Interfaces;

    /// <summary>
    /// An interface for the content comparison of the layout
    /// </summary>
    public interface IUidLayoutContentComparer
    {
        /// <summary>
        /// Gets the left content.
        /// </summary>
        IUidContent LeftContent { get; }

        /// <summary>
        /// Gets the right content.
        /// </summary>
        IUidContent RightContent { get; }
    }
}

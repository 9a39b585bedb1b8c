namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Client.Interfaces;

    /// <summary>
    /// This defines the interface for the uid layout with UidContent specifier.
    /// </summary>
    public interface IUidLayoutContentSpecifier : IUidSpecifier
    {
        /// <summary>
        /// Layout content and the layout node it belongs to.
        /// </summary>
        IUidLayoutContent UidLayoutContent { get; }

        IUidBase UidLayout { get; }
    }
}

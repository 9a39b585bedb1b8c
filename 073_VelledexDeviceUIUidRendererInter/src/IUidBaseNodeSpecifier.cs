namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Client.Interfaces;

    /// <summary>
    /// This interface defines the concrete classes for the UidBase specifier.
    /// </summary>
    public interface IUidBaseNodeSpecifier : IUidSpecifier
    {
        /// <summary>
        /// Base node the layout is built from.
        /// </summary>
        IUidBase UidBaseNode { get; }
    }
}

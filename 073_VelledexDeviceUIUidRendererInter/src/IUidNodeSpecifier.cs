namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Client.Interfaces;

    /// <summary>
    /// This interface defines the concrete classes for the specific layout manager.
    /// </summary>
    public interface IUidNodeSpecifier : IUidSpecifier
    {
        /// <summary>
        /// Node used for the layout.
        /// </summary>
        IUid UidNode { get; }
    }
}

namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.CCS.Client.Interfaces;

    /// <summary>
    /// interface for Uid base wrapper.
    /// </summary>
    public interface IUidBaseWrapper
    {
        /// <summary>
        /// Gets the UID.
        /// </summary>
        IUidBase Uid { get; }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        void Initialize();
    }
}

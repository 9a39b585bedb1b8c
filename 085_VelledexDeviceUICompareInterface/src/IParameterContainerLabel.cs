namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.CCS.Client.Interfaces;

    /// <summary>
    /// Parameter Container Label
    /// </summary>
    public interface IParameterContainerLabel
    {
        /// <summary>
        /// Gets the UID parameter.
        /// </summary>
        IUidParameter UidParameter { get; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Gets the label string.
        /// </summary>
        string Label { get; }
    }
}

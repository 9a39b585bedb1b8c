namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.CCS.Client.Interfaces;

    /// <summary>
    /// UID model wrapper factory
    /// </summary>
    public interface IUidModelWrapperFactory
    {
        /// <summary>
        /// create model wrapper for UID
        /// </summary>
        /// <param name="uidModel">Uid Model</param>
        /// <returns>Uid base wrapper model</returns>
        IUidBaseWrapper CreateModelWrapper(IUidBase uidModel);

        /// <summary>
        /// Gets the parameter compare label provider.
        /// </summary>
        IParameterCompareLabelProvider ParameterCompareLabelProvider { get; }
    }
}

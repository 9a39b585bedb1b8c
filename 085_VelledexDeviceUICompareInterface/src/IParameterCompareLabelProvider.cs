namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.CCS.Client.Interfaces;

    /// <summary>
    /// IParameterLabelProvider
    /// </summary>
    public interface IParameterCompareLabelProvider
    {
        /// <summary>
        /// Gets the specified container.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="uidParameter">The UID parameter.</param>
        /// <returns>returns the Label string</returns>
        string Get(IUidContainerModel container, IUidParameter uidParameter);

        /// <summary>
        /// Adds the specified container.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="labelModel">The label model.</param>
        void Add(IUidContainerModel container, IParameterContainerLabel labelModel);
    }
}

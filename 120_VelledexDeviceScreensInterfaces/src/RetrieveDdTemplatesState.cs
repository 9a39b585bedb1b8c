namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Retrieve DD Template State of the node
    /// </summary>
    public enum RetrieveDdTemplatesState
    {
        /// <summary>
        /// Retrieve DD Template in progress
        /// </summary>
        InProgress,

        /// <summary>
        /// Retrieve DD Template complete
        /// </summary>
        Complete,
        NotStart,
    }
}

namespace Velledex.CCS.InformationModel.Implementation.Actions
{
    /// <summary>
    /// Represents the various states a device node enters while executing the direct access action.
    /// </summary>
    public enum DirectAccessState
    {
        /// <summary>
        /// The device node is in its ordinary state 
        /// </summary>
        None,

        /// <summary>
        /// The device node is beginning the direct access activity
        /// </summary>
        EnteringDirectAccess,

        /// <summary>
        /// Direct access is in progress
        /// </summary>
        DirectAccessInProgress
    }
}

namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Communication State
    /// </summary>
    public enum CommunicationState
    {
        /// <summary>
        /// Initialize state
        /// </summary>
        Initialize,

        /// <summary>
        /// Unintialize state
        /// </summary>
        UnInitialize,

        /// <summary>
        /// Disconnect state.
        /// </summary>
        Disconnect,

        /// <summary>
        /// Aborted state.
        /// </summary>
        Aborted,

        /// <summary>
        /// Connect state.
        /// </summary>
        Connect
    }
}

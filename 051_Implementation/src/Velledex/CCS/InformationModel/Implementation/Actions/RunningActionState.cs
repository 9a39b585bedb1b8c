namespace Velledex.CCS.InformationModel.Implementation.Actions
{
    /// <summary>
    /// Represents the various states a running action can be in.
    /// </summary>
    public enum RunningActionState
    {
        /// <summary>
        /// The action has been invoked but has not begun execution.
        /// </summary>
        Invoked,

        /// <summary>
        /// The action has completed execution.
        /// </summary>
        Completed,

        /// <summary>
        /// The action is invoked and is awaiting execution.
        /// </summary>
        PendingInvoked,

        /// <summary>
        /// The action is currently waiting for user feedback.
        /// </summary>
        WaitingForUserFeedback
    }
}

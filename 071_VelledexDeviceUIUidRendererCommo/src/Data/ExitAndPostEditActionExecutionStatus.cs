namespace Velledex.DeviceUI.UidRenderer.Common.Data
{
    /// <summary>
    /// IExitActions and IPostEditActions are executed asynchronously.
    /// This enumeration represents their execution status.
    /// </summary>
    public enum ExitAndPostEditActionExecutionStatus
    {
        /// <summary>
        /// Execution is initialized.
        /// </summary>
        Initialized,

        /// <summary>
        /// The execution is finished.
        /// </summary>
        ExecuteFinished,

        /// <summary>
        /// The execution is finished with an exception.
        /// </summary>
        ExecutedFinishedWithError,
        Pending,
        Unknown,
    }
}

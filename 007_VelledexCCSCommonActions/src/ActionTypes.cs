namespace Velledex.CCS.Common.Actions
{
    /// <summary>
    /// Enumeration encoding a State for an Action.
    /// </summary>
    public enum ActionStateEnum
    {
        /// <summary>
        /// The Action is created but not active..
        /// </summary>
        Created,

        /// <summary>
        /// The Action is running.
        /// </summary>
        Running,

        /// <summary>
        /// The Action is aborting.
        /// </summary>
        Aborting,

        /// <summary>
        /// The Action is in a time delay state.
        /// </summary>
        TimeDelay,

        /// <summary>
        /// The Action is waiting for feedback.
        /// </summary>
        WaitingForFeedback,

        /// <summary>
        /// The Action is in a time delay abort state.
        /// </summary>
        TimeDelayA,

        /// <summary>
        /// The Action is waiting for feedback abort.
        /// </summary>
        WaitingForFeedbackA,

        /// <summary>
        /// The action is aborted.
        /// </summary>
        Aborted,

        /// <summary>
        /// The action is completed.
        /// </summary>
        Completed,

        /// <summary>
        /// The Action has been queued for invocation.
        /// </summary>
        Queued,

        /// <summary>
        /// Action has been queued and cancelled.
        /// </summary>
        CancelledNotInvoked,
        Confirm,
        InvokeActionInvoked,
        Interrupted,
        Paused,
        UserAborted,
        Responding,
        Failed,
        Closed,
        PendingComplete,
        Error,

        // Other spellings of the members above.
        AlreadyActive = Running,
        Continue = Running,
        Cancelling = Aborting,
        Abort = Aborting,
        WaitingForInput = WaitingForFeedback,
        Complete = Completed,
        Succeeded = Completed,
        Cancelled = Aborted,
    }

    /// <summary>
    ///  Enumeration for different action types.
    /// </summary>
    public enum ActionTypeEnum
    {
        /// <summary>
        /// Unknown Action Type.
        /// </summary>
        UnknownActions,

        /// <summary>
        /// Pre Edit Action Type.
        /// </summary>
        PreEditActions,
        /// <summary>
        /// Post Edit Action Type.
        /// </summary>
        PostEditActions,

        /// <summary>
        /// Refresh Action Type.
        /// </summary>
        RefreshActions,

        /// <summary>
        /// Init Action Type.
        /// </summary>
        InitActions,

        /// <summary>
        /// Exit Action Type.
        /// </summary>
        ExitActions,

        /// <summary>
        /// Pre Read Action Type.
        /// </summary>
        PreReadActions,

        /// <summary>
        /// Post Read Action Type.
        /// </summary>
        PostReadActions,

        /// <summary>
        /// Pre Write Action Type.
        /// </summary>
        PreWriteActions,

        /// <summary>
        /// Post Write Action Type.
        /// </summary>
        PostWriteActions,

        /// <summary>
        /// Bit Action type.
        /// </summary>
        BitActions,

        /// <summary>
        /// User Action Type.
        /// </summary>
        UserActions,
        Method,
        NotLocal,
        Reference,
        Shallow,
        Variable,
        VariableActivate,
        VariableAdd,
        VariableDelete,
        VariableRemove,
        ReadResponse,
        WriteResponse,
        Command,
        CommandResponse,
        CommandComplete,
        MethodInvokeComplete,
        DeviceConfiguration,
        CapsuleUpdate,
        WatchdogAction,
        BatchSequencerConfiguration,
        CommandLineInterface,
        DeviceSimulation,
        PreDownloadActions,
        PostDownloadActions,
        PreUploadActions,
        PostUploadActions,
        DeviceAction,
        CancelAction,
        ParameterSelect,
        ParameterInput,
        InputByParameter,
        CommandByParameter,
        SelectByParameter,

        // Other spellings of the members above.
        Unknown = UnknownActions,
        None = UnknownActions,
        BitAction = BitActions,
        UserDefined = UserActions,
        PostEdit = PostEditActions,
        PreEdit = PreEditActions,
        Read = PostReadActions,
        Write = PostWriteActions,
        PreCommand = PreReadActions,
    }
}

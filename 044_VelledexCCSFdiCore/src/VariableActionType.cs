namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// The moments around reading, writing and editing a variable at which actions run.
    /// </summary>
    public enum VariableActionType
    {
        PreReadVariableAction,
        PostReadVariableAction,
        PreWriteVariableAction,
        PostWriteVariableAction,
        PreEditVariableAction,
        PostEditVariableAction,
        RefreshVariableActionOnAccess,
        RefreshVariableAction,
    }
}

/*
 * Lists the variable action kinds: ten distinct members numbered 0 to 9 in declaration order,
 * followed by aliases.
 */
namespace Velledex.CCS.Fdi.Core
{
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
        LIMITCHECK_VALUE,
        PRE_USER_REQUEST,

        // Other spellings of the members above.
        POST_EDIT = PostEditVariableAction,
        /// <summary>
        /// Aliases share their target's value; for example POST_READ, Post, OnPostRead and PostRead
        /// are all 1. Enum.Parse therefore accepts any spelling, but ToString on a value with
        /// several names may return any one of them.
        /// </summary>
        POST_READ = PostReadVariableAction,
        POST_WRITE = PostWriteVariableAction,
        PRE_EDIT = PreEditVariableAction,
        PRE_READ = PreReadVariableAction,
        PRE_WRITE = PreWriteVariableAction,
        Refresh = RefreshVariableAction,
        Post = PostReadVariableAction,
        OnPostRead = PostReadVariableAction,
        PostRead = PostReadVariableAction,
        PreRead = PreReadVariableAction,
        Access = RefreshVariableActionOnAccess,
        OnAccess = RefreshVariableActionOnAccess,
        Get = RefreshVariableActionOnAccess,
        Read = RefreshVariableActionOnAccess,
    }
}

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// One executable builtin; the return value says whether the call ended, failed or has to wait
    /// for the user.
    /// </summary>
    public interface IBuiltinSupport
    {   
        /// <param name="argumentList">The builtin argument list.</param>
        /// <remarks>
        /// Normal behavior is to return null IConfigurationBuiltinArgumentList for BUILTIN_CALL_OK, BUILTIN_CALL_FAILED.  
        /// In the BUILTIN_WAIT_FOR_USER and BUILTIN_INTERPRETER_EXIT case this list contains arguments for delayed BUILTIN execution that was interrupted because
        /// of the user interaction that is need. For the BUILTIN_WAIT_FOR_USER case, the GetBuiltinOutput method is up to the
        /// caller with the same user response data appended to the returned list (i.e. BUILTIN calling the user then modifies 
        /// returned list and just uses ctx.GetBuiltinOutput() later). For the BUILTIN_INTERPRETER_EXIT we need to continue asking
        /// user the same question if she selects the same action later again, as we have to redo the same DD operations in fact.
        /// </remarks>
        ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList);
    }
}

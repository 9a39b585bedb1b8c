/*
 * Converts a wrapper workspace into wrapper workspace information and maps a status error type
 * onto the wrapper error type.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper
{
    public interface IWrapperInfoResolver
    {
        WrapperWorkspaceInformation ResolveEddWrapperItemType(WrapperWorkspace wrapperWorkspace);


        EddWrapperErrorType GetErrorType(ErrorType errorType);
    }
}

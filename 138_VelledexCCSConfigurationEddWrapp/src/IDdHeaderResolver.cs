/*
 * Turns the wrapper's header information into the workspace's DD header record.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces
{
    public interface IDdHeaderResolver
    {
        DdHeaderInformation ResolveHeader(WrapperHeaderInfo info);
    }
}

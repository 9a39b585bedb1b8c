/*
 * Builds a command data item from an EDD service reference.
 */
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.CommRequest
{
    public interface ICommandDataItemResolver
    {
        CommandDataItem BuildCommandDataItem(EddServiceReference reference);
    }
}

/*
 * Creates a command transaction from a command item id, a command number, and the request and
 * reply data item sequences.
 */
using Velledex.CCS.Common.Data.Command;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.CommRequest
{
    public interface ICommandTransactionFactory
    {
        ICommandTransaction CreateCommandTransaction(uint commandItemId, uint number, IEnumerable<CommandDataItem> requestItems, IEnumerable<CommandDataItem> replyItems);
    }
}

/*
 * Puts CommandTransaction construction behind ICommandTransactionFactory, passing the command item
 * id, number, and request and reply items through unchanged and returning a new instance on every
 * call.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Configuration.EddWrapperSupport.CommRequest;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.CommRequest;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    public class CommandTransactionFactory : ICommandTransactionFactory
    {
        public ICommandTransaction CreateCommandTransaction(uint commandItemId, uint number, IEnumerable<CommandDataItem> requestItems,
            IEnumerable<CommandDataItem> replyItems)
        {
            return new CommandTransaction(commandItemId, number, requestItems, replyItems);
        }
    }
}

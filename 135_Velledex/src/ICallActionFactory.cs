using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;

/// <summary>
/// Creates call actions for a list of items.
/// </summary>
public interface ICallActionFactory
{
    /// <summary>
    /// Creates the call action for the specified list of items.
    /// </summary>
    ReferenceItemLists CreateCallAction(ICallContextManager callContextManager, CallHandleContext context, IEnumerable<IdedValueItemReferenceIdentifier> references, bool revertedBy, ILogger logger);
}

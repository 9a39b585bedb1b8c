using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Provides actions and creates reference item lists for an item.
/// </summary>
public interface IActionSource
{
    /// <summary>
    /// Gets the actions list.
    /// </summary>
    IEnumerable<ReferenceValue> Actions { get; }

    /// <summary>
    /// Creates the reference item lists for the given item.
    /// </summary>
    /// <param name="callContextManager">The call context manager</param>
    /// <param name="itemIdentity">The item identity</param>
    /// <param name="context">call context</param>
    ReferenceItemLists Create(ICallContextManager callContextManager, ItemIdentity itemIdentity, CallHandleContext context);
}

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Used to define the Command selection algorithm for a specific protocol and to identify the command/s to be performed for an item or a group of items in the cache,
/// given the request/item values that needs to be read/written.
/// </summary>
/// <seealso cref="ICommandListBuilder" />
public abstract class CommandSelectorBase : ICommandListBuilder
{
    /// <summary>
    /// Backing flag for IsReady, written only through IsEnabled. It starts false, so a selector
    /// that never sets IsEnabled is never chosen by the fallback pass in CompositeCommandSelector.
    /// </summary>
    private bool isReady;

    /// <summary>
    /// Determines whether a request can be sent for the specified system identifier.
    /// </summary>
    /// <param name="systemId">The system identifier.</param>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <param name="requestOperation">The request operation.</param>
    /// <returns><c>true</c> if a request can be sent; otherwise, <c>false</c>.</returns>
    public abstract bool CanSendRequest(SystemId systemId, IdedValueItemReferenceIdentifier referenceIdentifier, RequestOperation requestOperation);

    /// <summary>
    /// Builds the list of commands that are to be performed for getting the values of cached items of the device specified.
    /// </summary>
    /// <param name="systemId">The system's identifier</param>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <param name="requestOperation">The request operation.</param>
    /// <param name="commandList">The list of commands known to complete the getting of values for cached items, may be empty</param>
    /// <param name="lowPriorityCommands">The commands to be placed at the end of the resulting list</param>
    /// <returns>List of commands that have to be performed on the device</returns>
    public abstract IEnumerable<CommandListElement> BuildCommandList(SystemId systemId, IdedValueItemReferenceIdentifier referenceIdentifier, RequestOperation requestOperation, IEnumerable<CommandListElement> commandList, IEnumerable<CommandListElement> lowPriorityCommands);

    /// <summary>Gets a value indicating whether this instance is ready.</summary>
    /// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
    public bool IsReady
    {
        get
        {
            return isReady;
        }
    }

    /// <summary>Sets a value indicating whether this instance is enabled.</summary>
    protected bool IsEnabled
    {
        // Setter only: subclasses switch readiness through this, while callers read it through
        // IsReady.
        set
        {
            isReady = value;
        }
    }

    /// <summary>Orders the commands by their weight.</summary>
    /// <param name="commandList">The command list.</param>
    /// <returns>The command list ordered by weight.</returns>
    /// <exception cref="ArgumentNullException">commandList</exception>
    protected IEnumerable<CommandListElement> OrderByWeight(IEnumerable<CommandListElement> commandList)
    {
        if (commandList == null)
        {
            throw new ArgumentNullException("commandList");
        }

        // OrderBy is ascending and stable, so the lowest weight comes first and equal weights keep
        // their input order. The result is deferred: it is sorted each time it is enumerated, and
        // any change to the source before then shows up.
        return commandList.OrderBy(command => command.Weight);
    }

    /// <summary>
    /// Protected, so only subclasses construct it; readiness starts as false.
    /// </summary>
    protected CommandSelectorBase()
    {
    }
}

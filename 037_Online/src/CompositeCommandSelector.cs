using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using System;
using System.Collections.Generic;

/// <summary>
/// Selects the command list builder to be used for a given item and request operation.
/// </summary>
/// <seealso cref="ICommandBuilderFactory" />
public class CompositeCommandSelector : ICommandBuilderFactory
{
    /// <summary>
    /// Command selectors to be used in getting the commands.
    /// </summary>
    private IEnumerable<ICommandListBuilder> m_commandSelectors;

    /// <summary>Gets or sets the command selectors.</summary>
    /// <value>The command selectors.</value>
    private IEnumerable<ICommandListBuilder> commandSelectors
    {
        get
        {
            return m_commandSelectors;
        }

        set
        {
            m_commandSelectors = value;
        }
    }

    /// <summary>
    /// Gets the first command selector that can send the request; otherwise the first one that is ready.
    /// </summary>
    /// <param name="systemId">The system identifier.</param>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <param name="requestOperation">The request operation.</param>
    /// <returns>The command selector to be used.</returns>
    /// <exception cref="ArgumentNullException">systemId or referenceIdentifier</exception>
    public ICommandListBuilder GetCommandListBuilder(SystemId systemId, IdedValueItemReferenceIdentifier referenceIdentifier, RequestOperation requestOperation)
    {
        if (systemId == null)
        {
            throw new ArgumentNullException("systemId");
        }

        if (referenceIdentifier == null)
        {
            throw new ArgumentNullException("referenceIdentifier");
        }

        // First pass: the first builder, in sequence order, that reports it can send this request
        // wins. Reordering the injected sequence changes which builder is picked.
        foreach (var commandSelector in commandSelectors)
        {
            if (commandSelector.CanSendRequest(systemId, referenceIdentifier, requestOperation))
            {
                return commandSelector;
            }
        }

        // Fallback pass: this enumerates the sequence a second time. It returns the first ready
        // builder even if it has just said it cannot send the request.
        foreach (var commandSelector in commandSelectors)
        {
            if (commandSelector.IsReady)
            {
                return commandSelector;
            }
        }

        // Reached when the sequence is empty or no builder can send the request and none is ready.
        throw new NotImplementedException("Command selector not implemented");
    }

    /// <summary>Initializes a new instance of the <see cref="CompositeCommandSelector"/> class.</summary>
    /// <param name="commandSelectors">The command selectors.</param>
    /// <exception cref="ArgumentNullException">commandSelectors</exception>
    public CompositeCommandSelector(IEnumerable<ICommandListBuilder> commandSelectors)
    {
        if (commandSelectors == null)
        {
            throw new ArgumentNullException("commandSelectors");
        }

        // Keeps the reference rather than a copy, so later changes to the sequence affect the
        // selection.
        this.commandSelectors = commandSelectors;
    }
}

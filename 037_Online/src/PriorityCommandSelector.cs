/*
 * Reorders a protocol's candidate command list by configured command numbers. BuildCommandList
 * picks HighPriorityCommands for reads and LowPriorityCommands for every other operation. It puts
 * the matching elements first, in that list's order, and appends the rest in their input order. It
 * then moves each given low-priority element to the end. CanSendRequest always returns false, so
 * CompositeCommandSelector reaches this selector only through its IsReady fallback.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Command selector that orders the commands by the configured priority command numbers.
/// </summary>
public class PriorityCommandSelector : CommandSelectorBase
{
    private List<int> lowPriorityCommands;
    private List<int> highPriorityCommands;

    public PriorityCommandSelector()
    {
        // Sets the base IsReady flag; without it the composite's fallback loop would pass over
        // this selector.
        IsEnabled = true;
        // An empty list means reads keep the input order, apart from the final move of
        // low-priority elements.
        HighPriorityCommands = new List<int> { };
        // Used for non-read operations, where matching elements are moved to the front in exactly
        // this order.
        LowPriorityCommands = new List<int> { 48, 3, 0, 9, 33 };
    }

    /// <summary>Gets or sets the high priority command list.</summary>
    /// <value>The high priority command list.</value>
    protected List<int> HighPriorityCommands
    {
        get
        {
            return highPriorityCommands;
        }

        set
        {
            highPriorityCommands = value;
        }
    }

    /// <summary>Gets or sets the low priority command list.</summary>
    /// <value>The low priority command list.</value>
    protected List<int> LowPriorityCommands
    {
        get
        {
            return lowPriorityCommands;
        }

        set
        {
            lowPriorityCommands = value;
        }
    }

    public override bool CanSendRequest(SystemId systemId, IdedValueItemReferenceIdentifier referenceIdentifier, RequestOperation requestOperation)
    {
        return false;
    }

    public override IEnumerable<CommandListElement> BuildCommandList(SystemId systemId, IdedValueItemReferenceIdentifier referenceIdentifier, RequestOperation requestOperation, IEnumerable<CommandListElement> commandList, IEnumerable<CommandListElement> lowPriorityCommands)
    {
        IList<CommandListElement> hartCommandLists;

        if (commandList == null)
        {
            throw new ArgumentNullException("commandList");
        }

        if (lowPriorityCommands == null)
        {
            throw new ArgumentNullException("lowPriorityCommands");
        }

        // Materialises the input once, because it is scanned in both passes below.
        hartCommandLists = commandList as IList<CommandListElement> ?? commandList.ToList();

        List<CommandListElement> hartNewCommandLists = new List<CommandListElement>();
        var identifiedCommandsResult = new List<int>();

        // priority logic when read operation is issued
        if (requestOperation == RequestOperation.Read)
        {
            identifiedCommandsResult.AddRange(HighPriorityCommands);
        }
        else
        {
            identifiedCommandsResult.AddRange(LowPriorityCommands);
        }

        // Example: a write with input command numbers 9, 1, 48 yields 48, 9 from this pass, then 1
        // from the next pass, giving 48, 9, 1.
        foreach (var command in identifiedCommandsResult)
        {
            // Every matching element is added, so inputs sharing a number are all kept. A number
            // repeated in the priority list would add its elements more than once.
            foreach (var commandElement in hartCommandLists)
            {
                if (commandElement.CommandNumber == command)
                {
                    hartNewCommandLists.Add(commandElement);
                }
            }
        }

        // Appends the elements that matched no priority number, keeping their input order.
        foreach (var commandElement in hartCommandLists)
        {
            bool found = false;

            foreach (var command in identifiedCommandsResult)
            {
                if (commandElement.CommandNumber == command)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                hartNewCommandLists.Add(commandElement);
            }
        }

        // Remove relies on CommandListElement equality and drops only the first match. Elements
        // not present are skipped, so this step never adds new commands.
        foreach (var lowPriorityCommand in lowPriorityCommands)
        {
            if (hartNewCommandLists.Remove(lowPriorityCommand))
            {
                hartNewCommandLists.Add(lowPriorityCommand);
            }
        }

        // The result is a new list; the caller's commandList is not modified.
        return hartNewCommandLists;
    }
}

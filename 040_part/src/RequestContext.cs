using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;

/// <summary>
/// A GPE command request: the command's transaction with its operation, symbol name and command
/// item id, and the command string (the header the GPE channel sends with the request data).
/// </summary>
public class RequestContext : CommandRequest
{
    public RequestContext(string transactionString, RequestOperation requestOperation, ICommandTransaction transaction, string symbolName, uint commandItemId)
        : base(requestOperation, transaction, symbolName, commandItemId)
    {
        Mode = transactionString;
    }

    /// <summary>
    /// Gets the command string.
    /// </summary>
    public string Mode { get; private set; }

    /// <summary>
    /// The variables of the command's request items, in request order.
    /// </summary>
    public override IEnumerable<IdedValueItemReferenceIdentifier> GetInputIdentifiers()
    {
        return GetTransaction().RequestItems.OfType<ReferenceItem>().Select(item => item.ReferenceIdentifier).ToList();
    }

    /// <summary>
    /// The variables of the command's reply items, in reply order.
    /// </summary>
    public override IEnumerable<IdedValueItemReferenceIdentifier> GetOutputIdentifiers()
    {
        return GetTransaction().ReplyItems.OfType<ReferenceItem>().Select(item => item.ReferenceIdentifier).ToList();
    }
}

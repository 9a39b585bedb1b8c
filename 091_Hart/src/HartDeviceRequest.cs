/*
 * Wraps one HART command request so that the communication layer can match it against items, list
 * its parameters and describe it. It holds the command item identifier and the command definition.
 * UpdateRequest replaces the definition and the underlying request together under a lock on the
 * instance, and CanHandle reads them under the same lock, so a match check does not see one
 * updated without the other. Both parameter getters throw until a definition exists.
 * GetDescription falls back to the identifier alone when no definition exists.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;

//anything related to device communication and its parsing
public class HartDeviceRequest : HandledRequest
{
    public ReferenceCommandRequest CommandDefinition { get; private set; }

    public IdedValueItemReferenceIdentifier ReferenceIdentifier { get; private set; }

    /// <summary>
    /// The command definition may be null here. CanHandle and GetDescription handle that case,
    /// while GetReferences and GetDependentReferences throw.
    /// </summary>
    public HartDeviceRequest(IdedValueItemReferenceIdentifier commandItemId, ReferenceCommandRequest commandDefinition, RequestBase request, RequestOperation requestOperation, CallHandleContext context) : base(requestOperation, request, context)
    {
        ReferenceIdentifier = commandItemId;
        CommandDefinition = commandDefinition;
    }

    public void UpdateRequest(ReferenceCommandRequest commandDefinition, RequestBase request)
    {
        // The lock on this pairs with the lock in CanHandle, so the request and its definition
        // change as one step.
        lock(this)
        {
            base.SetRequest(request);
            this.CommandDefinition = commandDefinition;
        }
    }

    public override bool CanHandle(IdedValueItemReferenceIdentifier commandItemId)
    {
        bool isMatched = false;
        lock(this)
        {
            // A direct identifier match applies only to Read operations. Both ids are expanded to
            // full references and compared by value access key, and the casts throw if either full
            // identifier is not a DdItemReferenceIdentifier.
            if (Operation == RequestOperation.Read && ReferenceIdentifier != null)
                isMatched = ((DdItemReferenceIdentifier)ReferenceIdentifier.ToFullReferenceIdentifier()).ValueAccessKeyEquals((DdItemReferenceIdentifier)commandItemId.ToFullReferenceIdentifier());

            // If there is no direct match, the item still matches when the command's transaction
            // contains it for this operation, so Write requests are matched here too.
            if (!isMatched && CommandDefinition != null)
                isMatched = CommandDefinition.GetTransaction().IsContainingItem(new HartProtocol(1), commandItemId.ToFullReferenceIdentifier(), Operation);
        }
        return isMatched;
    }

    //get the write parameters for the command definition (as defined by spec)
    public override IEnumerable<IdedValueItemReferenceIdentifier> GetDependentReferences()
    {
        // Dependent references are the command's input (write) identifiers.
        if (CommandDefinition == null)
            throw new InvalidOperationException(string.Format("Cannot GetWriteParameters() because HartDeviceRequest is missing its command Definition for id {0}", Name));

        return CommandDefinition.GetInputIdentifiers();
    }

    //get the reply parameters for the command definition (as defined by spec)
    public override IEnumerable<IdedValueItemReferenceIdentifier> GetReferences()
    {
        // References are the command's output (reply) identifiers.
        if (CommandDefinition == null)
            throw new InvalidOperationException(string.Format("Cannot GetReplyParameters() because HartDeviceRequest is missing its command Definition for id {0}", Name));

        return CommandDefinition.GetOutputIdentifiers();
    }

    public override string GetDescription()
    {
        string commandDefinitionInfo;
        if (CommandDefinition != null)
        {
            var replyParameters = string.Join (",", CommandDefinition.GetOutputIdentifiers());
            var writeParameters = string.Join (",", CommandDefinition.GetInputIdentifiers());
            // Placeholders are bound by index, not by position: {7} is the identifier's full
            // string, which is empty when ReferenceIdentifier is null, {3} is the command Address,
            // and {1} is the request id.
            return string.Format ("Operation [{0}], RefId [{7}], CommandNumber [{3}], Name [{4}], Reply [{5}], Write [{6}], CommandItemID [{1}], Transaction [{2}], ", Operation, CommandDefinition.GetRequestId(), CommandDefinition.GetTransaction().TransactionNumber, CommandDefinition.Address, CommandDefinition.GetName(), replyParameters, writeParameters, ReferenceIdentifier?.ToFullString ());
        }
        else
        {
            // Without a definition, only the operation and identifier are reported, with fixed
            // text when the identifier is also missing.
            commandDefinitionInfo = (ReferenceIdentifier != null) ? ReferenceIdentifier.ToFullString () : " RefId not available";
            return string.Format ("Operation [{0}], RefId [{1}], CommandDefinition not defined yet", Operation, commandDefinitionInfo);
        }
    }
}

/*
 * Declares a builder contract that reports readiness, checks whether a request can be sent, and
 * builds commands for a device, item and operation.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Fdi.Core;

public interface ICommandListBuilder
{
    bool IsReady { get; }

    bool CanSendRequest(SystemId deviceId, IdedValueItemReferenceIdentifier itemId, RequestOperation operationType);

    /// <summary>
    /// Takes both the current and the target command lists with the request and returns a sequence
    /// of elements.
    /// </summary>
    IEnumerable<CommandListElement> BuildCommandList(SystemId deviceId, IdedValueItemReferenceIdentifier itemId, RequestOperation operationType, IEnumerable<CommandListElement> currentCommandList, IEnumerable<CommandListElement> targetCommandList);
}

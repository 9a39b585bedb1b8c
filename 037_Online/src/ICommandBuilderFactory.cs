/*
 * Declares a factory contract that returns a command list builder for a device, item and request
 * operation.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;

public interface ICommandBuilderFactory
{
    ICommandListBuilder GetCommandListBuilder(SystemId deviceId, IdedValueItemReferenceIdentifier itemId, RequestOperation operationType);
}

/*
 * Contract for one command transaction: its item and transaction numbers, the request and reply
 * item sequences, and a test of whether it contains a given item for a protocol and request
 * operation.
 */
using System.Collections.Generic;

namespace Velledex.CCS.Common.Data.Command
{
    public interface ICommandTransaction
    {
        uint CommandItemId { get; set; }

        uint TransactionNumber { get; set; }

        IEnumerable<CommandDataItem> RequestItems { get; set; }

        IEnumerable<CommandDataItem> ReplyItems { get; set; }

        bool IsContainingItem(IProtocol protocol, ReferenceIdentifier.IdedValueItemReferenceIdentifier referenceIdentifier, SendRequest.RequestOperation requestOperation);
    }
}

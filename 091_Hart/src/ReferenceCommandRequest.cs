/*
 * Represents a command request that also carries an address, and lists the reference identifiers
 * of its transaction's request and reply items. Both identifier methods keep only the
 * ReferenceItem entries, drop every other item type, and return their identifiers as a new list in
 * the original order.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.Command;
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;

public class ReferenceCommandRequest : CommandRequest
{
  private uint _address;

  /// <summary>
  /// Assigned once in the constructor; the private setter keeps it fixed for the request's
  /// lifetime.
  /// </summary>
  public uint Address
  {
    get
    {
      return this._address;
    }
    private set
    {
      this._address = value;
    }
  }

  public ReferenceCommandRequest(
    uint address,
    Velledex.CCS.Common.Data.SendRequest.RequestOperation requestOperation,
    ICommandTransaction command,
    string name,
    uint requestId)
    : base(requestOperation, command, name, requestId)
  {
    this.Address = address;
  }

  public override IEnumerable<IdedValueItemReferenceIdentifier> GetInputIdentifiers()
  {
      // Returns an empty list when the transaction has no ReferenceItem entries; ToList takes a
      // snapshot, so later changes to RequestItems do not alter the result.
      return this.GetTransaction().RequestItems.OfType<ReferenceItem>().Select<ReferenceItem, IdedValueItemReferenceIdentifier>((Func<ReferenceItem, IdedValueItemReferenceIdentifier>) (req => req.ReferenceIdentifier)).ToList<IdedValueItemReferenceIdentifier>();
  }

  public override IEnumerable<IdedValueItemReferenceIdentifier> GetOutputIdentifiers()
  {
      // Same filtering as GetInputIdentifiers, applied to the reply items.
      return this.GetTransaction().ReplyItems.OfType<ReferenceItem>().Select<ReferenceItem, IdedValueItemReferenceIdentifier>((Func<ReferenceItem, IdedValueItemReferenceIdentifier>) (req => req.ReferenceIdentifier)).ToList<IdedValueItemReferenceIdentifier>();
  }
}

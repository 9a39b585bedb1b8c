/*
 * Holds the request definition and the operation for one handled request, and answers which item
 * references the request covers. GetReferences returns every item of the definition, which
 * GetDescription labels Reply, while GetDependentReferences returns only the write items. The
 * definition is checked for null once in the constructor and is not reassigned by this class
 * afterwards.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

public class RequestOperationHandler : HandledRequest
{
    private ItemIdentifierBase _requestDef;
    private RequestOperation _requestOperation;

    public RequestOperationHandler(ItemIdentifierBase requestDefinition, RequestBase request, RequestOperation reqOperation, CallHandleContext callContext) : base(reqOperation, request, callContext)
    {
        if (requestDefinition == null)
        {
            throw new ArgumentNullException("requestDefinition");
        }
        this._requestDef = requestDefinition;
        this._requestOperation = reqOperation;
    }

    public override bool CanHandle(IdedValueItemReferenceIdentifier itemReference)
    {
        // Matches by value access key rather than full equality, after converting the incoming
        // reference to its full form. Both sides are cast to DdItemReferenceIdentifier, so an
        // identifier of another type makes the cast throw.
        return this.GetRequestDefinition().GetAllValueItems.Any<IdedValueItemReferenceIdentifier>(listItem => ((DdItemReferenceIdentifier) listItem).ValueAccessKeyEquals((DdItemReferenceIdentifier) itemReference.ToFullReferenceIdentifier()));
    }

    public override string GetDescription() => 
        ((this.GetRequestDefinition() == null) ? string.Format("Operation [{0}], RequestDefinition not defined yet (FF)", base.Operation) : string.Format("Operation [{0}], ObjectIndex [{1}], Reply [{2}], Write [{3}]", new object[] { base.Operation, this.GetRequestDefinition().Sequence, string.Join<IdedValueItemReferenceIdentifier>(",", this.GetRequestDefinition().GetAllValueItems), string.Join<IdedValueItemReferenceIdentifier>(",", this.GetRequestDefinition().GetValueItems) }));

    /// <summary>
    /// Only the write items are dependent, matching the items BuildWriteData packs.
    /// </summary>
    public override IEnumerable<IdedValueItemReferenceIdentifier> GetDependentReferences() =>
        this.GetRequestDefinition().GetValueItems;

    public override IEnumerable<IdedValueItemReferenceIdentifier> GetReferences() =>
        this.GetRequestDefinition().GetAllValueItems;

    public ItemIdentifierBase GetRequestDefinition() => 
        this._requestDef;

    public RequestOperation GetOperation() => 
        this._requestOperation;
}

/*
 * Ties one asynchronous GetSourceValueResult to an IdedValueItemReferenceIdentifier, with both set
 * only through the constructor.
 */
#nullable disable
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;
using System;

public class ResultPair
{
    public AsyncResult<GetSourceValueResult> Result { get; private set; }

    public IdedValueItemReferenceIdentifier ReferenceId { get; private set; }

    public ResultPair(AsyncResult<GetSourceValueResult> asyncResult, IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        // Both arguments are checked before either is stored, so a constructed pair never holds a
        // null Result or ReferenceId.
        if (asyncResult == null)
          throw new ArgumentNullException(nameof (asyncResult));
        if (referenceIdentifier == null)
          throw new ArgumentNullException(nameof (referenceIdentifier));
        this.Result = asyncResult;
        this.ReferenceId = referenceIdentifier;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// A GPE device request: the variable it was made for (null for a command read), the command
/// request it sends and the comms request with the command's data.
/// </summary>
public class GpeOperationContext : HandledRequest
{
    public GpeOperationContext(IdedValueItemReferenceIdentifier referenceIdentifier, RequestContext requestContext, RequestBase request, RequestOperation requestOperation, CallHandleContext context)
        : base(requestOperation, request, context)
    {
        ReferenceIdentifier = referenceIdentifier;
        RequestSide = requestContext;
    }

    /// <summary>
    /// Gets the variable the request was made for.
    /// </summary>
    public IdedValueItemReferenceIdentifier ReferenceIdentifier { get; private set; }

    /// <summary>
    /// Gets the command request.
    /// </summary>
    public RequestContext RequestSide { get; private set; }

    /// <summary>
    /// Sets the command request and the comms request once the command is chosen; both change under
    /// one lock.
    /// </summary>
    public void Initialize(RequestContext requestContext, RequestBase request)
    {
        lock (this)
        {
            SetRequest(request);
            RequestSide = requestContext;
        }
    }

    /// <summary>
    /// The request serves its own variable on a read, and every variable its command carries.
    /// </summary>
    public override bool CanHandle(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        lock (this)
        {
            if (Operation == RequestOperation.Read && ReferenceIdentifier != null
                && ((DdItemReferenceIdentifier)ReferenceIdentifier.ToFullReferenceIdentifier()).ValueAccessKeyEquals((DdItemReferenceIdentifier)referenceIdentifier.ToFullReferenceIdentifier()))
            {
                return true;
            }

            return RequestSide != null && RequestSide.GetTransaction().IsContainingItem(new GpeProtocol(), referenceIdentifier.ToFullReferenceIdentifier(), Operation);
        }
    }

    /// <summary>
    /// The variables the command's request carries.
    /// </summary>
    public override IEnumerable<IdedValueItemReferenceIdentifier> GetDependentReferences()
    {
        if (RequestSide == null)
        {
            throw new InvalidOperationException(string.Format("GPE request {0} has no command yet", Name));
        }

        return RequestSide.GetInputIdentifiers();
    }

    /// <summary>
    /// The variables the command's reply carries; for a write command without reply items, the variables it wrote (the
    /// command handler reports those as the write's results).
    /// </summary>
    public override IEnumerable<IdedValueItemReferenceIdentifier> GetReferences()
    {
        if (RequestSide == null)
        {
            throw new InvalidOperationException(string.Format("GPE request {0} has no command yet", Name));
        }

        var replied = RequestSide.GetOutputIdentifiers().ToList();
        return replied.Count == 0 && RequestSide.GetOperation() == RequestOperation.Write ? RequestSide.GetInputIdentifiers() : replied;
    }

    public override string GetDescription()
    {
        if (RequestSide == null)
        {
            return string.Format("Operation [{0}], RefId [{1}], command not defined yet (GPE)", Operation, ReferenceIdentifier?.ToFullString());
        }

        return string.Format("Operation [{0}], RefId [{1}], Command [{2}], CommandItemID [{3}], Transaction [{4}], Header [{5}], Reply [{6}], Write [{7}]",
            Operation, ReferenceIdentifier?.ToFullString(), RequestSide.GetName(), RequestSide.GetRequestId(), RequestSide.GetTransaction().TransactionNumber,
            RequestSide.Mode, string.Join(",", RequestSide.GetOutputIdentifiers()), string.Join(",", RequestSide.GetInputIdentifiers()));
    }
}

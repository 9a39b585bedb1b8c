using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Fdi.Core;
using System;

public class ValueRequest : RequestBase2, DdRequest
{
    private RequestOperation requestOperation;
    private CallHandleContext readCallHandleContext;
    private IdedValueItemReferenceIdentifier referenceIdentifier;
    private SourceValue sourceValue;

    /// <summary>
    /// The request operation of the read.
    /// </summary>
    public RequestOperation Operation
    {
        get { return requestOperation; }
    }

    /// <summary>
    /// The context of the call handle which the data is read.
    /// </summary>
    public CallHandleContext CallContext
    {
        get { return readCallHandleContext; }
    }

    /// <summary>
    /// Never returns null, since the constructor rejects a missing identifier.
    /// </summary>
    public IdedValueItemReferenceIdentifier ValueReference
    {
        get { return referenceIdentifier; }
    }

    /// <summary>
    /// The typed value for the ReferenceId item.
    /// </summary>
    public SourceValue SourceValue
    {
        get { return sourceValue; }
    }

    public ValueRequest(RequestOperation requestOperation, CallHandleContext callHandle,
        IdedValueItemReferenceIdentifier referenceIdentifier, SourceValue sourceValue)
    {
        // Both checks run before any field is set, so a rejected call builds nothing; when both
        // are missing, the error names the identifier.
        if (referenceIdentifier == null)
            throw new ArgumentNullException("referenceIdentifier");
        if (sourceValue == null)
            throw new ArgumentNullException("sourceValue");

        // The operation and call handle are not checked and are stored as passed.
        this.requestOperation = requestOperation;
        this.readCallHandleContext = callHandle;
        this.referenceIdentifier = referenceIdentifier;
        this.sourceValue = sourceValue;
    }
}

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;

/// <summary>
/// Base for requests handled against a comms request and call context. Operation and call context
/// are fixed; only the comms request can be replaced, and only by subclasses.
/// </summary>
public abstract class HandledRequest : IReferenceRequestSource, IRequestContext
{
    /// <summary>
    /// Gets the request identifier.
    /// </summary>
    /// <value>
    /// The request identifier.
    /// </value>
    public string Name { get; private set; }

    /// <summary>
    /// Gets the requested operation.
    /// </summary>
    /// <value>
    /// The request operation.
    /// </value>
    public RequestOperation Operation { get; private set; }

    /// <summary>
    /// Gets the comms request.
    /// </summary>
    /// <value>
    /// The comms request.
    /// </value>
    public RequestBase Request { get; private set; }

    /// <summary>
    /// Gets the call handle context.
    /// </summary>
    /// <value>
    /// The call handle context.
    /// </value>
    public CallHandleContext CallContext { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="HandledRequest"/> class.
    /// </summary>
    /// <param name="requestOperation">The request operation.</param>
    /// <param name="commsRequest">The comms request.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    protected HandledRequest(RequestOperation requestOperation, RequestBase commsRequest, CallHandleContext callHandleContext)
    {
        // Each instance gets a fresh GUID string as its name, so two requests built from the same
        // arguments still differ by name.
        this.Name = Guid.NewGuid().ToString();
        this.Operation = requestOperation;
        this.Request = commsRequest;
        this.CallContext = callHandleContext;
    }

    /// <summary>
    /// Sets the comms request.
    /// </summary>
    /// <param name="commsRequest">The comms request.</param>
    protected void SetRequest(RequestBase commsRequest)
    {
        this.Request = commsRequest;
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <returns></returns>
    public abstract string GetDescription();

    /// <summary>
    /// Gets the references.
    /// </summary>
    /// <returns></returns>
    public abstract IEnumerable<IdedValueItemReferenceIdentifier> GetReferences();

    /// <summary>
    /// Gets the dependent references.
    /// </summary>
    /// <returns></returns>
    public abstract IEnumerable<IdedValueItemReferenceIdentifier> GetDependentReferences();

    /// <summary>
    /// Whether or not the reference can be handled.
    /// </summary>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <returns>True if the reference can be handled.</returns>
    public abstract bool CanHandle(IdedValueItemReferenceIdentifier referenceIdentifier);
}

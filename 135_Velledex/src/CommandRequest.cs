using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base for configuration requests. Operation, transaction, name and request id are fixed at
/// construction and only exposed through getters; subclasses supply the input and output
/// references.
/// </summary>
public abstract class CommandRequest : IdentifiedValueProvider
{
    private RequestOperation operation;

    private string name;

    private uint requestId;

    private ICommandTransaction transaction;

    /// <summary>
    /// Gets the requested operation.
    /// </summary>
    /// <returns>
    /// The request operation.
    /// </returns>
    public RequestOperation GetOperation()
    {
        return this.operation;
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <returns>
    /// The name.
    /// </returns>
    public string GetName()
    {
        return this.name;
    }

    /// <summary>
    /// Gets the request identifier.
    /// </summary>
    /// <returns>
    /// The request identifier.
    /// </returns>
    public uint GetRequestId()
    {
        return this.requestId;
    }

    /// <summary>
    /// Gets the command transaction.
    /// </summary>
    /// <returns>
    /// The command transaction.
    /// </returns>
    public ICommandTransaction GetTransaction()
    {
        return this.transaction;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandRequest"/> class.
    /// </summary>
    /// <param name="requestOperation">The request operation.</param>
    /// <param name="transaction">The command transaction.</param>
    /// <param name="name">The name.</param>
    /// <param name="requestId">The request identifier.</param>
    protected CommandRequest(RequestOperation requestOperation, ICommandTransaction transaction, string name, uint requestId)
    {
        this.operation = requestOperation;
        this.transaction = transaction;
        this.name = name;
        this.requestId = requestId;
    }
}

/// <summary>
/// Splits a request's references into those it reads (inputs) and those it writes (outputs).
/// </summary>
public abstract class IdentifiedValueProvider
{
    /// <summary>
    /// Gets the input identifiers.
    /// </summary>
    /// <returns></returns>
    public abstract IEnumerable<IdedValueItemReferenceIdentifier> GetInputIdentifiers();

    /// <summary>
    /// Gets the output identifiers.
    /// </summary>
    /// <returns></returns>
    public abstract IEnumerable<IdedValueItemReferenceIdentifier> GetOutputIdentifiers();
}

/*
 * Adapts an attribute writer's Begin/End write pair to the IAsyncReadSource read pattern.
 * BeginRead starts the write with the request stored at construction, and the caller must then
 * pass the returned IAsyncResult to EndRead. EndRead turns the outcome into a one-entry list, and
 * any exception thrown by the writer becomes an error result carrying the request's name and is
 * logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

/// <inheritdoc />
public class WriteSubOperation : IAsyncReadSource<AttributeWriteResult>
{
    /// <summary>
    /// Constructs an object for an attribute write operation.
    /// </summary>
    /// <param name="attributeWriter">Service used for the write calls.</param>
    /// <param name="request">Request describing the attribute to write.</param>
    /// <param name="logger">Logger</param>
    public WriteSubOperation(
        IAttributeWriter attributeWriter,
        NodeRequest request,
        ILogger logger)
    {
        this._attributeWriter = attributeWriter;
        this._request = request;
        this._logger = logger;
    }

    /// <inheritdoc />
    public IAsyncResult BeginRead(CallContext context, AsyncCallback callback, object state)
    {
        // The call context argument is not passed on; only the stored request, callback and state
        // reach the writer.
        return this._attributeWriter.BeginWriteAttribute(this._request, callback, state);
    }

    /// <inheritdoc />
    public IEnumerable<AttributeWriteResult> EndRead(IAsyncResult result)
    {
        // One entry is added whether the write succeeds or fails, so callers get a result per
        // request instead of a rethrown exception.
        List<AttributeWriteResult> ret = new List<AttributeWriteResult>();
        
        try
        {
            ret.Add(this._attributeWriter.EndWriteAttribute(result));
        }
        catch (StatusException ex)
        {
            // The status carried by the StatusException is reported unchanged, under the name
            // taken from the request.
            ret.Add(this._generateErrorReply(this._request.GetName(), ex.Status));

            var entry = new LogEntry(
                "Write Sub operation EndRun() ended unsuccessfully with StatusException.",
                new List<string>() { "General", "Information Model" },
                null,
                TraceEventType.Error);

            // The log entry carries this sub operation and the exception as extended properties,
            // so the failing request can be found from the log.
            entry.ExtendedProperties.Add("SubOperation", this);
            entry.ExtendedProperties.Add("Exception", ex);
            this._logger.Log(entry);
        }
        catch (Exception ex)
        {
            // Any other exception is reduced to a generic Fail status of type Bad; its details
            // reach only the log.
            ret.Add(this._generateErrorReply(this._request.GetName(), new Status(
                StatusCodes.InformationModelStatus.Fail,
                StatusType.Bad,
                false)));

            var entry = new LogEntry(
                "Unhandled exception occurred while executing EndRun() for Write Sub operation.",
                new List<string>() { "General", "Information Model" },
                null,
                TraceEventType.Error);

            entry.ExtendedProperties.Add("SubOperation", this);
            entry.ExtendedProperties.Add("Exception", ex);
            this._logger.Log(entry);
        }

        return ret;
    }

    /// <summary>
    /// Generate error reply for write operations for the current attribute.
    /// </summary>
    /// <param name="attributeName">Attribute name.</param>
    /// <param name="status">Operation status.</param>
    /// <returns>An error write result object.</returns>
    private AttributeWriteResult _generateErrorReply(string attributeName, Status status)
    {
        // Only the name and status are set; the result's other members keep their defaults.
        return new AttributeWriteResult()
        {
            AttributeName = attributeName,
            Status = status
        };
    }

    private readonly IAttributeWriter _attributeWriter;
    private readonly ILogger _logger;
    private readonly NodeRequest _request;
}

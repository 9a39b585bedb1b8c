/*
 * Serves one read-only attribute, ActionType, by asking the node in a read request for its action
 * type and wrapping the answer in the asynchronous Begin/End read pattern. BeginReadAttributes
 * does the work inline and returns a result that is already completed with one
 * AttributeReadResult, which EndReadAttributes unwraps. Failures become an entry with a null value
 * and an error status and are logged rather than thrown to the caller.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class ActionTypeAttributeProvider : IAttributeProvider
{
    private readonly ILogger _logger;

    public ActionTypeAttributeProvider(ILogger logger)
    {
        this._logger = logger;
    }

    #region Implementation of IAttributeProvider

    public IEnumerable<string> GetReadableAttributes()
    {
        // Only this name is advertised, and BeginReadAttributes ignores which attributes the
        // request names, answering for ActionType every time.
        return new List<string>
        {
            "ActionType"
        };
    }
    
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier,
        AsyncCallback callback, object state)
    {
        // Each path below adds one entry, so callers get a one-item list even on failure; a null
        // request or a null Node ends in the general handler with a Bad status.
        var attributeReadResults = new List<AttributeReadResult>();
        var result = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

        try
        {
            // Assumes the node implements IActionTypeProvider. A failed cast is caught
            // by the general handler and reported as a Bad status.
            var actionTypeProvider = (IActionTypeProvider) internalReadSpecifier.Node;

            attributeReadResults.Add(new AttributeReadResult()
            {
                AttributeName = "ActionType",
                AttributeValue = actionTypeProvider.GetActionType(),
                Status = new Status(null, StatusType.InformationModel, true)
            });
        }
        catch (StatusException ex)
        {
            // This handler comes before the general one, so a status raised by the node is passed
            // through unchanged rather than replaced by Bad.
            attributeReadResults.Add(new AttributeReadResult()
            {
                AttributeName = "ActionType",
                AttributeValue = null,
                Status = ex.Status
            });

            var logEntry = new LogEntry("Status Exception reading ActionType attribute", AttributeProviderHandler.ReadPath, null, TraceEventType.Error)
            {
                ExtendedProperties =
                {
                    {"Exception", ex},
                    {"Status", ex.Status}
                }
            };
            _logger.Log(logEntry);
        }
        catch (Exception ex)
        {
            attributeReadResults.Add(new AttributeReadResult()
            {
                AttributeName = "ActionType",
                AttributeValue = null,
                Status = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.InformationModel, false)
            });

            var logEntry = new LogEntry("Exception reading ActionType attribute", AttributeProviderHandler.ReadPath, null, TraceEventType.Error)
            {
                ExtendedProperties =
                {
                    {"Exception", ex}
                }
            };
            _logger.Log(logEntry);
        }

        // The result is completed here, before it is returned, with the single entry built by the
        // try or by a catch.
        result.SetAsCompleted(attributeReadResults, null, true);

        return result;
    }

    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // Only a result made by BeginReadAttributes can be passed here; any other IAsyncResult
        // fails the cast.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>) asyncResult).EndInvoke();
    }

    #endregion
}

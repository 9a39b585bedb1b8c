/*
 * Supplies a single boolean attribute, "IsCritical", for a configuration reference node by asking
 * the node's configuration manager for the workspace's critical parameter references and checking
 * whether the node's own reference is among them. BeginReadAttributes checks that exactly
 * "IsCritical" is requested, starts BeginGetCriticalParameters, and passes the caller's
 * AsyncResult together with the node as the callback state. ReadCallback unpacks that pair, ends
 * the manager call, builds a one-item result list and completes the AsyncResult, which
 * EndReadAttributes then ends. A failed status or an exception from the manager becomes a logged
 * error entry in the result instead of an exception for the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// This class provides IsCritical attribute for a Reference Node
/// </summary>
public class CriticalParameterAttributeProvider : IAttributeProvider
{
    /// <summary>
    /// Used only by ReadCallback, to record failed reads, exceptions while reading and exceptions
    /// that escape the callback.
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// Constructor
    /// </summary>
    public CriticalParameterAttributeProvider(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Returns readable attribute names
    /// </summary>
    /// <returns>A collection of supported attributes</returns>
    public IEnumerable<string> GetReadableAttributes()
    {
        return new List<string>() { "IsCritical" };
    }

    /// <summary>
    /// Asynchronously reads the IsCritical attribute of a reference node
    /// </summary>
    /// <param name="internalReadSpecifier"><see cref="InternalReadSpecifier"/></param>
    /// <param name="callback">Callback when read was successful</param>
    /// <param name="state">The primary reason for passing the state in between</param>
    /// <returns><see cref="IAsyncResult"/></returns>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        //Cast to the proper Node Type
        var node = (IConfigurationReferenceNode)internalReadSpecifier.Node;
        // Reuses the sequence when it already is a list, otherwise copies it once, so
        // CheckAttribute can count it and take its first item without enumerating the source
        // twice.
        var requestedAttributes = internalReadSpecifier.AttributeNames as IList<string> ?? internalReadSpecifier.AttributeNames.ToList();
        // Throws ArgumentException synchronously, before any asynchronous work starts, so an
        // invalid request never reaches the configuration manager.
        CheckAttribute(node, requestedAttributes);

        // The request names the whole workspace through the manager identifier and the node's
        // workspace handle, not this node alone; narrowing to this node happens later in
        // CheckCriticalParameters.
        var readSpecifier = new GetCriticalParametersSpecifier(node.ConfigurationManager.Identifier, node.WorkspaceHandle, internalReadSpecifier.CallContext);

        var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        // ReadCallback is shared by all requests, so this tuple is its only link back to the
        // pending result (Item1) and the node being read (Item2).
        var workSpecifier = new Tuple<AsyncResult<IEnumerable<AttributeReadResult>>, IConfigurationReferenceNode>(asyncResult, node);

        //Call Get Critical Parameters
        node.ConfigurationManager.BeginGetCriticalParameters(readSpecifier, ReadCallback, workSpecifier);

        // Returned before the manager call finishes; the caller gets the outcome through
        // EndReadAttributes.
        return asyncResult;
    }

    private void ReadCallback(IAsyncResult asyncResult)
    {
        // This outer handler covers unpacking the state and completing the result; exceptions
        // caught here are only logged.
        try
        {
            var callbackState = (Tuple<AsyncResult<IEnumerable<AttributeReadResult>>, IConfigurationReferenceNode>)asyncResult.AsyncState;
            var result = callbackState.Item1;
            var refNode = callbackState.Item2;
            var readResult = new List<AttributeReadResult>();

            try
            {
                // An exception thrown here, or later in the membership check, is caught below and
                // turned into a DataUnavailable entry.
                var response = refNode.ConfigurationManager.EndGetCriticalParameters(asyncResult);
                // On a non-successful status the single entry carries the manager's status and no
                // value.
                if (response.Status.IsSuccessful == false)
                {
                    //Failure
                    readResult.Add(new AttributeReadResult()
                    {
                        AttributeName = "IsCritical",
                        Status = response.Status
                    });
                    var failureEntry = new LogEntry("Failed to Read Critical Parameters for IsCritical Attribute.", AttributeProviderHandler.ReadPath, null, System.Diagnostics.TraceEventType.Error);
                    failureEntry.ExtendedProperties.Add("Status", response.Status);
                    _logger.Log(failureEntry);
                }
                else
                {
                    //Success
                    readResult = CheckCriticalParameters(refNode, response);
                }
            }
            catch (Exception ex)
            {
                // Keeps the result shape fixed, so the caller still receives exactly one
                // IsCritical entry even when the read threw.
                readResult.Add(new AttributeReadResult()
                {
                    AttributeName = "IsCritical",
                    Status = new Velledex.CCS.Common.Status.Status(Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus.DataUnavailable)
                });
                var exceptionEntry = new LogEntry("Exception reading IsCritical attribute", AttributeProviderHandler.ReadPath, null, System.Diagnostics.TraceEventType.Error);
                exceptionEntry.ExtendedProperties.Add("Exception", ex);
                _logger.Log(exceptionEntry);
            }
            // Reached on every inner path, success, bad status or exception, each with a one-item
            // list.
            result.SetAsCompleted(readResult, null, false);
        }
        catch (Exception exception)
        {
            var unhandledEntry = new LogEntry("Unhandled exception in ReadCallback for Fetching Critical Parameters for IsCritical attribute.", AttributeProviderHandler.ReadPath, null, System.Diagnostics.TraceEventType.Error);
            unhandledEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(unhandledEntry);
        }
    }

    /// <summary>
    /// Completes the asynchronous request.
    /// </summary>
    /// <param name="asyncResult"><see cref="IAsyncResult"/></param>
    /// <returns><see cref="AttributeReadResult"/></returns>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // Throws InvalidCastException if handed an IAsyncResult that did not come from
        // BeginReadAttributes.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Checks if the requested attributes are valid
    /// </summary>
    /// <param name="node"><see cref="INode"/></param>
    /// <param name="requestedAttributes">Attribtues to be read</param>
    private void CheckAttribute(INode node, IList<string> requestedAttributes)
    {
        string attribute;
        // Exactly one name must be requested; for example ["IsCritical", "Label"] has a count of 2
        // and is rejected, as is an empty list.
        if (requestedAttributes.Count() != 1)
        {
            throw new ArgumentException("Invalid attribute count requested.  This provider only supports one attribute IsCritical.");
        }

        attribute = requestedAttributes.First();
        if(string.IsNullOrEmpty(attribute))
        {
            throw new ArgumentException("Attribute can not be null or empty");
        }
        // The comparison is ordinal and case-sensitive, so "iscritical" is rejected.
        if (attribute != "IsCritical")
        {
            throw new ArgumentException(string.Format("Attribute {0} does exists for this node {1}", attribute, node.BrowseName));
        }
    }

    /// <summary>
    /// Wraps the membership answer in a one-item list whose entry is named IsCritical and carries a
    /// newly built status.
    /// </summary>
    private List<AttributeReadResult> CheckCriticalParameters(IConfigurationReferenceNode refNode, GetCriticalParametersResult getCriticalParametersResult)
    {
        var result = new List<AttributeReadResult>();
        var attribute = new AttributeReadResult();
        attribute.AttributeName = "IsCritical";
        attribute.Status = new Velledex.CCS.Common.Status.Status(null, default(Velledex.CCS.Common.Status.StatusType), true);
        attribute.AttributeValue = CheckCriticalParameters(refNode, getCriticalParametersResult.CriticalParameterReferences);
        result.Add(attribute);
        return result;
    }

    private bool CheckCriticalParameters(IConfigurationReferenceNode refNode, IEnumerable<Reference> getCriticalParametersResult)
    {
        // True when any returned reference matches the node's configuration reference identifier
        // by ValueAccessKeyEquals; an empty reference list gives false.
        return getCriticalParametersResult.Any(reference => reference.Identifier.ValueAccessKeyEquals(refNode.ConfigurationReference.Identifier));
    }
}

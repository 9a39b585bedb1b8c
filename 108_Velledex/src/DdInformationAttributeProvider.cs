/*
 * Supplies a single "DdInformation" attribute for a configuration node by combining the node's
 * header information, fetched asynchronously from its configuration manager, with a short Dd path
 * looked up from the package service by the node's access-control SystemId. BeginReadAttributes
 * checks the request, starts BeginGetHeaderInformation and passes a tuple of node, call context
 * and the caller's AsyncResult as state. ReadCallback ends the header call, performs the path
 * lookup, builds one result entry and completes the AsyncResult, which EndReadAttributes then
 * ends. A failure in either lookup becomes an entry with an error status and the value false
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Attribute provider for Dd Information attribute
/// </summary>
public class DdInformationAttributeProvider : IAttributeProvider
{
    /// <summary>
    /// Queried in ReadCallback, after the header read has returned a successful status.
    /// </summary>
    private readonly IPackageService _packageService;

    /// <summary>
    /// Constructor
    /// </summary>
    public DdInformationAttributeProvider(IPackageService packageService)
    {
        _packageService = packageService;
    }

    /// <summary>
    /// Returns readable attribute names
    /// </summary>
    /// <returns>A collection of supported attributes</returns>
    public IEnumerable<string> GetReadableAttributes()
    {
        return new List<string>() { "DdInformation" };
    }

    /// <summary>
    /// Asynchronously reads the Dd Information from a node
    /// </summary>
    /// <param name="internalReadSpecifier"><see cref="InternalReadSpecifier"/></param>
    /// <param name="callback">Callback when read was successful</param>
    /// <param name="state">The primary reason for passing the state in between</param>
    /// <returns><see cref="IAsyncResult"/></returns>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        IList<string> requestedAttributes;
        // Created before validation; when validation throws, this object is never handed to the
        // caller.
        var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        // Uses the sequence directly when it is already a list, otherwise copies it once so it can
        // be counted and its first item taken.
        switch (internalReadSpecifier.AttributeNames)
        {
            case IList<string> s:
                requestedAttributes = s;
                break;
            default:
                requestedAttributes = internalReadSpecifier.AttributeNames.ToList();
                break;
        }

        // Zero names or several names throw here, before the configuration manager is called.
        if (requestedAttributes.Count() != 1)
            throw new ArgumentException("Invalid attribute count requested.  This provider only supports one attribute i.e. CanDownload");

        //We only have one item in the list so let's flatten it at this point for better use.
        var requestedAttribute = requestedAttributes.First();
        // A null or empty name, or any name other than "DdInformation", throws ArgumentException
        // synchronously.
        CheckAttribute(requestedAttribute, internalReadSpecifier.Node);
        // Throws InvalidCastException when the node is not an IConfigurationNode.
        var topologyElementNode = (IConfigurationNode)internalReadSpecifier.Node;
        var specifier = new GetHeaderInformationSpecifier(internalReadSpecifier.CallContext);
        // The tuple carries the node (Item1) and the pending result (Item3) into the shared
        // ReadCallback.
        topologyElementNode.ConfigurationManager.BeginGetHeaderInformation(specifier, ReadCallback, new Tuple<IConfigurationNode, CallContext, AsyncResult<IEnumerable<AttributeReadResult>>>(topologyElementNode, internalReadSpecifier.CallContext, asyncResult));
        
        return asyncResult;
    }

    private void CheckAttribute(string attribute, INode node)
    {
        if (attribute == null)
        {
            throw new ArgumentException("Attribute can not be null or empty");
        }
        else
        {
            if (string.IsNullOrEmpty(attribute) == true)
            {
                throw new ArgumentException("Attribute can not be null or empty");
            }
        }
        // The comparison is ordinal and case-sensitive, so "ddinformation" is rejected.
        if (attribute != "DdInformation")
        {
            throw new ArgumentException(string.Format("Attribute {0} does not exists for the DdInformation attribute provider for node {1}", attribute, node.BrowsePath));
        }
    }

    private void ReadCallback(IAsyncResult asyncResult)
    {
        var attribute = new AttributeReadResult();
        var state = (Tuple<IConfigurationNode, CallContext, AsyncResult<IEnumerable<AttributeReadResult>>>)asyncResult.AsyncState;
        var node = state.Item1;
        var result = state.Item3;

        try
        {
            GetHeaderInformationResult headerInfoResult = node.ConfigurationManager.EndGetHeaderInformation(asyncResult);
            // A bad status is raised as a StatusException so that one catch block records the
            // manager's own status in the entry.
            if (!headerInfoResult.Status.IsSuccessful)
                throw new StatusException(headerInfoResult.Status,
                    $"Bad status attempting to GetAttribute DdHeaderInformation for Node {node.BrowseName}, with status {headerInfoResult.Status}");

            // Reached only after the header read succeeded; this lookup runs synchronously on the
            // callback's thread.
            GetDdPathResult getDdPathResult = _packageService.GetShortDdPath(node.AccessControlNode.SystemId);
            if (!getDdPathResult.Status.IsSuccessful)
                throw new StatusException(getDdPathResult.Status,
                    $"Bad status attempting to GetAttribute ShortPath for Node {node.BrowseName}, with status {getDdPathResult.Status}");


            // Both lookups succeeded, so the value pairs the header information with the short
            // path.
            var ddInformation = new DdInformation(headerInfoResult.HeaderInfo, getDdPathResult.Path);
            attribute.Status = new Status(null, default(StatusType), true);
            attribute.AttributeValue = ddInformation;
        }
        catch (StatusException ex)
        {
            // Keeps the failing status from whichever lookup failed, with false in place of a
            // DdInformation value.
            attribute.Status = ex.Status;
            attribute.AttributeValue = false;
        }
        catch (Exception)
        {
            // Any other exception, for example from EndGetHeaderInformation or the package
            // service, maps to BadNoDataAvailable; the class has no logger, so nothing is logged.
            attribute.Status = new Status(Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus.BadNoDataAvailable);
            attribute.AttributeValue = false;
        }

        // Set after the try so the entry carries the name on every path.
        attribute.AttributeName = "DdInformation";
        var attributeReadResult = new List<AttributeReadResult>() { attribute };
        // Completes with a one-item list on success and on both caught failure paths.
        result.SetAsCompleted(attributeReadResult, null, true);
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

}

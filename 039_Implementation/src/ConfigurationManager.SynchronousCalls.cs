/*
 * Handles the manager's synchronous and Begin/End operations, mostly by handing each request to
 * one of three collaborators: referenceListBuilder answers lookups of blocks, children,
 * parameters, arrays, collections, menus and templates; workspaceDirector reads and writes values,
 * commits, discards and scans; actionHandler cancels actions. Only GetAttributes does its own
 * work, looping over resolvers found by attributeResolverLocator and turning their exceptions into
 * error results for each attribute. The Begin/End methods follow the IAsyncResult pattern, so the
 * object a Begin method returns must be passed to the matching End method.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
#endregion

namespace Velledex.CCS.Configuration.Implementation;

public partial class ConfigurationManager : IConfigurationManager, IDisposable
{
    #region Implementation of IConfigurationManager

    #region Synchronous

    /// <summary>
    /// Errors are reported per attribute, never through the returned status, which is always a
    /// default ConfigurationStatus, so callers must check each AttributeResult. An exception from
    /// one resolver does not stop the loop, and later resolvers still add their results.
    /// </summary>
    private GetAttributesResult GetAttributes(GetAttributesSpecifier getAttributesSpecifier, CallHandleContext callHandleContext)
    {
        // Results are gathered across all containers in the order the locator yields them. If the
        // locator yields no containers, the result list is empty.
        List<AttributeResult> allAttResults = new List<AttributeResult>();
        // The request is rebuilt as an EddAttributesSpecifier carrying the call context. The
        // locator then returns containers, each pairing a resolver with the specifier it must be
        // called with.
        EddAttributesSpecifier eddAttributesSpecifier = new EddAttributesSpecifier(getAttributesSpecifier.DdItemReferenceIdentifier, getAttributesSpecifier.Attributes, callHandleContext);
        IEnumerable<AttributeResolverContainer> attResolverContainers = attributeResolverLocator.GetAttributeResolvers(eddAttributesSpecifier);

        foreach (var attResolver in attResolverContainers)
        {
            // Starts as an empty list so the catch blocks below can add error results even when
            // the resolver call throws before the assignment.
            List<AttributeResult> attResults = new List<AttributeResult>();
            // The resolver's return value is cast to List<AttributeResult>. Any other type raises
            // InvalidCastException, which the general catch turns into UnhandledException results.
            try
            {
                // Get the attributes
                attResults = (List<AttributeResult>)attResolver.AttributeResolver.GetAttributes(attResolver.EddAttributesSpecifier, callHandleContext);
            }
            catch (StatusException se)
            {
                // For a StatusException, the exception's own Status is copied into the results.
                // For example, a container asking for two attributes that throws yields two
                // results, each with se.Status and a null value.
                LogEntry logEntry = new LogEntry("StatusException occurred.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error)
                {
                    ExtendedProperties = {{"Exception", se}}
                };

                // ShouldLog is asked first so entries the logger filters out are never written.
                if (this.logger.ShouldLog(logEntry))
                {
                    this.logger.Log(logEntry);
                }

                // Set an attribute result for each for the error status
                foreach (AttributeSpecifier attribute in attResolver.EddAttributesSpecifier.Attributes)
                {
                    // The container's specifier lists the attributes, not the original request, so
                    // only the attributes this resolver was given get error results.
                    attResults.Add(new AttributeResult(se.Status, null, attribute.AttributeName));
                }
            }
            catch (ObjectDisposedException)
            {
                // Set an attribute result for each for the error status
                foreach (AttributeSpecifier attribute in attResolver.EddAttributesSpecifier.Attributes)
                {
                    // A disposed object is not logged. Its attributes get the common
                    // ObjectDisposed status instead.
                    attResults.Add(new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed), null, attribute.AttributeName));
                }
            }
            catch (Exception ex)
            {
                // Catches everything not handled above. The more specific catches must stay before
                // this one, because C# rejects a specific catch placed after catch (Exception).
                LogEntry logEntry = new LogEntry("Unhandled exception occurred.", new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Error)
                {
                    ExtendedProperties = {{"Exception", ex}}
                };

                if (this.logger.ShouldLog(logEntry))
                {
                    this.logger.Log(logEntry);
                }

                // Set an attribute result for each for the error status
                foreach (AttributeSpecifier attribute in attResolver.EddAttributesSpecifier.Attributes)
                {
                    // Each attribute of the failing container gets an UnhandledException status.
                    // The exception itself appears only in the log entry.
                    attResults.Add(new AttributeResult(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnhandledException), null, attribute.AttributeName));
                }
            }

            // Add to the overall results
            allAttResults.AddRange(attResults);
        }

        // Return the results
        return new GetAttributesResult(new ConfigurationStatus(), allAttResults);
    }

    private GetBlockSetResult GetBlockSet(GetBlockSetSpecifier getBlockSetSpecifier, CallHandleContext callHandleContext)
    {
        // Passes the specifier and context on unchanged, and returns the builder's result as is.
        return this.referenceListBuilder.GetBlockSet(getBlockSetSpecifier, callHandleContext);
    }

    private GetBlockByNameResult GetBlockByName(GetBlockByNameSpecifier getBlockByNameSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetBlockByName(getBlockByNameSpecifier, callHandleContext);
    }

    /// <summary>
    /// Only the call context reaches the workspace director's commit. Its CommitChangesResult is
    /// returned unchanged.
    /// </summary>
    private CommitChangesResult CommitChanges2(CommitChangesSpecifier commitChangesSpecifier, CallHandleContext callHandleContext)
    {
        return this.workspaceDirector.CommitChanges(callHandleContext);
    }

    /// <summary>
    /// Passes only the call context to the director, the same way CommitChanges2 does.
    /// </summary>
    private DiscardChangesResult DiscardChanges2(DiscardChangesSpecifier discardChangesSpecifier, CallHandleContext callHandleContext)
    {
        return this.workspaceDirector.DiscardChanges(callHandleContext);
    }

    /// <summary>
    /// Cancellation is delegated to the action handler, the only use of it in this part of the
    /// class.
    /// </summary>
    private CancelActionResult CancelAction(CancelActionSpecifier cancelActionSpecifier, CallHandleContext callHandleContext)
    {
        return this.actionHandler.CancelAction(cancelActionSpecifier, callHandleContext);
    }

    /// <summary>
    /// Finding a child by name and finding one by attribute keyword both go to the reference list
    /// builder and return the same result type.
    /// </summary>
    private GetChildResult GetChildByName(GetChildByNameSpecifier getChildByNameSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetChildByName(getChildByNameSpecifier, callHandleContext);
    }

    private GetChildResult GetChildByAttributeKeyword(GetChildByAttributeKeywordSpecifier getChildByAttributeKeywordSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetChildByAttributeKeyword(getChildByAttributeKeywordSpecifier, callHandleContext);
    }
    #endregion

    #region Async

    /// <summary>
    /// Starts a scaled read on the workspace director. The returned IAsyncResult must later go to
    /// EndGetScaledValue.
    /// </summary>
    private IAsyncResult BeginGetScaledValue(GetValueSpecifier getValueSpecifier, CallHandleContext callHandleContext, AsyncCallback callback, object asyncState)
    {
        return this.workspaceDirector.BeginGetScaledValue(getValueSpecifier, callHandleContext, callback, asyncState);
    }

    /// <summary>
    /// Fetches the Value from the director's End call and wraps it with a default status.
    /// Exceptions from that call are not caught here and reach the caller.
    /// </summary>
    private GetValueResult EndGetScaledValue(IAsyncResult asyncResult)
    {
        Value val = workspaceDirector.EndGetScaledValue(asyncResult);
        return new GetValueResult(new ConfigurationStatus(), val);
    }

    private IAsyncResult BeginScanDevice2(ScanDeviceSpecifier scanDeviceSpecifier, CallHandleContext callHandleContext, AsyncCallback callback, object asyncState)
    {
        return this.workspaceDirector.BeginScanDevice(scanDeviceSpecifier, callHandleContext, callback, asyncState);
    }

    /// <summary>
    /// Unlike the value End methods, this returns the director's ScanDeviceResult directly instead
    /// of building a result here.
    /// </summary>
    private ScanDeviceResult EndScanDevice2(IAsyncResult asyncResult)
    {
        return this.workspaceDirector.EndScanDevice(asyncResult);
    }

    /// <summary>
    /// Starts an unscaled read. Its IAsyncResult pairs with EndGetUnscaledValue2, not with
    /// EndGetScaledValue.
    /// </summary>
    private IAsyncResult BeginGetUnscaledValue2(GetValueSpecifier getValueSpecifier, CallHandleContext callHandleContext, AsyncCallback callback, object asyncState)
    {
        return this.workspaceDirector.BeginGetUnscaledValue(getValueSpecifier, callHandleContext, callback, asyncState);
    }

    private GetValueResult EndGetUnscaledValue2(IAsyncResult asyncResult)
    {
        // Any failure reaches the caller as an exception, because the status wrapped around the
        // value is always default.
        Value val = workspaceDirector.EndGetUnscaledValue(asyncResult);
        return new GetValueResult(new ConfigurationStatus(), val);
    }

    #endregion
    
    #region Synchronous2

    /// <summary>
    /// Writes go to the workspace director, which builds the SetValueResult itself.
    /// </summary>
    private SetValueResult SetScaledValue(SetValueSpecifier setValueSpecifier, CallHandleContext callHandleContext)
    {
        return this.workspaceDirector.SetScaledValue(setValueSpecifier, callHandleContext);
    }

    /// <summary>
    /// Same path as SetScaledValue, but through the director's unscaled setter.
    /// </summary>
    private SetValueResult SetUnscaledValue2(SetValueSpecifier setValueSpecifier, CallHandleContext callHandleContext)
    {
        return this.workspaceDirector.SetUnscaledValue(setValueSpecifier, callHandleContext);
    }

    /// <summary>
    /// The set and lookup queries from here to the end of the file all forward their specifier and
    /// context to the reference list builder.
    /// </summary>
    private GetParameterSetResult GetParameterSet(GetParameterSetSpecifier getParameterSetSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetParameterSet(getParameterSetSpecifier, callHandleContext);
    }

    private GetReferenceArraySetResult GetReferenceArraySet(GetReferenceArraySetSpecifier getReferenceArraySetSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetReferenceArraySet(getReferenceArraySetSpecifier, callHandleContext);
    }

    private GetCollectionSetResult GetCollectionSet(GetCollectionSetSpecifier getCollectionSetSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetCollectionSet(getCollectionSetSpecifier, callHandleContext);
    }

    /// <summary>
    /// Finding a child by index returns the same GetChildResult type as the name and keyword
    /// lookups.
    /// </summary>
    private GetChildResult GetChildByIndex(GetChildByIndexSpecifier getChildByIndexSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetChildByIndex(getChildByIndexSpecifier, callHandleContext);
    }

    private GetCriticalParametersResult GetCriticalParameters(GetCriticalParametersSpecifier getCriticalParametersSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetCriticalParameters(getCriticalParametersSpecifier, callHandleContext);
    }

    private GetParameterAncestorResult GetParameterAncestor(GetParameterAncestorSpecifier getParameterAncestorSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetParameterAncestor(getParameterAncestorSpecifier, callHandleContext);
    }

    private GetReferenceArrayByNameResult GetReferenceArrayByName(GetReferenceArrayByNameSpecifier getReferenceArrayByNameSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetReferenceArrayByName(getReferenceArrayByNameSpecifier, callHandleContext);
    }

    private GetParameterByNameResult GetParameterByName(GetParameterByNameSpecifier getParameterByNameSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetParameterByName(getParameterByNameSpecifier, callHandleContext);
    }

    private GetTopLevelMenuByNameResult GetTopLevelMenuByName(GetTopLevelMenuByNameSpecifier getTopLevelMenuByNameSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetTopLevelMenuByName(getTopLevelMenuByNameSpecifier, callHandleContext);
    }

    private GetWriteAsOneSetResult GetWriteAsOneSet(GetWriteAsOneSetSpecifier getWriteAsOneSetSpecifier, CallHandleContext callHandleContext)
    {
        return this.referenceListBuilder.GetWriteAsOneSet(getWriteAsOneSetSpecifier, callHandleContext);
    }

    private GetDdTemplateSetResult GetDdTemplateSet(GetDdTemplateSetSpecifier getDdTemplateSetSpecifier, CallHandleContext callHandleContext)
    {
        // Returns the builder's template set unchanged, like the other lookups.
        return this.referenceListBuilder.GetDdTemplateSet(getDdTemplateSetSpecifier, callHandleContext);
    }
    #endregion
    #endregion
}

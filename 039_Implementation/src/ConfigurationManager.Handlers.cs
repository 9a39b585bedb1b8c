using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Implementation;


/// <summary>
/// This class manages the configuration for a device by simulating FDI behavior. Parameter values are cached.
/// </summary>
/// 
public partial class ConfigurationManager : IConfigurationManager, IDisposable
{
    /// <summary>
    /// Gets a set of actions.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier to provide need information for getting the action.</param>
    /// <param name="callHandleContext">The callHandleContext for associating cancellation call handles.</param>
    ///
    /// <returns>A set of actions.</returns>
    /// 
    /// <exception cref="ArgumentNullException">If <paramref name="specifier" /> is null.</exception>
    /// 
    [SuppressMessage("Microsoft.Contracts", "Invariant-47", Justification = "This is perfectly legal, we are just telling the compiler that this object must also implement IReferenceListBuilder")]
    private GetActionSetResult HandleGetActionSet(GetActionSetSpecifier specifier, CallHandleContext callHandleContext)
    {
        // Like the other referenceListBuilder handlers, this forwards the specifier and context
        // unchanged. The null check that the documentation describes is not made here.
        return this.referenceListBuilder.GetActionSet(specifier, callHandleContext);
    }

    /// <summary>
    /// Gets a reference to an action identified by name. This method accommodates retrieval of actions across DDs.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier to provide need information for getting the value.</param>
    /// <param name="callHandleContext">The callHandleContext for associating cancellation call handles.</param>
    ///
    /// <returns>Information related to a action identified by name. This method accommodates retrieval of actions across DDs.</returns>
    /// 
    /// <exception cref="ArgumentNullException">If <paramref name="specifier" /> is null.</exception>
    /// 
    [SuppressMessage("Microsoft.Contracts", "Invariant-47", Justification = "This is perfectly legal, we are just telling the compiler that this object must also implement IReferenceListBuilder")]
    private GetActionByNameResult HandleGetActionByName(GetActionByNameSpecifier specifier, CallHandleContext callHandleContext)
    {
        // Lookups across DDs are done by the reference list builder. This method only forwards the
        // request.
        return this.referenceListBuilder.GetActionByName(specifier, callHandleContext);
    }

    /// <summary>
    /// Gets the DD Template By Name the specified specifier.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The callHandleContext for associating cancellation call handles.</param>
    /// 
    /// <returns>The DD template identified by name.</returns>
    /// 
    /// <exception cref="System.ArgumentNullException">If <paramref name="specifier" /> is null.</exception>
    /// 
    [SuppressMessage("Microsoft.Contracts", "Invariant-47", Justification = "This is perfectly legal, we are just telling the compiler that this object must also implement IReferenceListBuilder")]
    private GetDdTemplateByNameResult HandleGetDdTemplateByName(GetDdTemplateByNameSpecifier specifier, CallHandleContext callHandleContext)
    {
        // The template lookup by name is forwarded unchanged to the reference list builder.
        return this.referenceListBuilder.GetDdTemplateByName(specifier, callHandleContext);
    }

    /// <summary>
    /// Gets the attributes of a given value.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier to provide need information for getting the value attributes.</param>
    /// <param name="callHandleContext">The callHandleContext for associating cancellation call handles.</param>
    ///
    /// <returns>The attributes of a given value.</returns>
    /// 
    /// <exception cref="ArgumentNullException">If <paramref name="specifier" /> is null.</exception>
    /// 
    private GetValueAttributesResult HandleGetValueAttributes(GetValueAttributesSpecifier specifier, CallHandleContext callHandleContext)
    {
        // Value attributes come from the workspace director rather than the reference list
        // builder. This follows the same split as the other value and cache requests.
        return this.workspaceDirector.GetValueAttributes(specifier, callHandleContext);
    }

    /// <summary>
    /// Gets the list of modified variables.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier to provide need information for getting the list of modified variables.</param>
    /// <param name="callHandleContext">The callHandleContext for associating cancellation call handles.</param>
    ///
    /// <returns>The list of modified variables.</returns>
    /// 
    private GetModifiedVarListResult HandleGetModifiedVarList(GetModifiedVarListSpecifier specifier, CallHandleContext callHandleContext)
    {
        // The specifier is not passed on, so the list comes only from the workspace director's own
        // state for this call handle context.
        return this.workspaceDirector.GetModifiedVarList(callHandleContext);
    }

    /// <summary>
    /// Gets the scan device progress.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// 
    /// <returns>scan progress and percentage</returns>
    /// 
    private GetScanDeviceProgressResult HandleGetScanDeviceProgress(GetScanDeviceProgressSpecifier specifier, CallHandleContext callHandleContext)
    {
        // The specifier is ignored, so progress is reported for whatever scan the workspace
        // director is tracking.
        return this.workspaceDirector.GetScanDeviceProgress(callHandleContext);
    }

    /// <summary>
    /// Begins the asynchronous write of a command to a device.
    /// </summary>
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// <param name="asyncCallback">The asynchronous callback.</param>
    /// 
    /// <param name="userToken">The user token.</param>
    /// <returns>A IAsyncResult</returns>
    /// 
    private IAsyncResult BeginSendCommRequest(SendCommRequestSpecifier specifier, CallHandleContext callHandleContext, AsyncCallback asyncCallback, object userToken)
    {
        // The specifier must not be null, because its SendRequestPayload is read here before the
        // call is handed on. Only the payload is passed on, so any other data on the specifier has
        // no effect on the write.
        return this.workspaceDirector.BeginSendRequest(specifier.SendRequestPayload, callHandleContext, asyncCallback, userToken);
    }

    /// <summary>
    /// Ends the asynchronous the write of a command to a device.
    /// </summary>
    /// <param name="asyncResult">The asynchronous result.</param>
    /// <returns>
    /// The status of the write.
    /// </returns>
    /// 
    private SendCommRequestResult EndSendCommRequest(IAsyncResult asyncResult)
    {
        // The asyncResult must be the one returned by BeginSendCommRequest. The raw path has its
        // own end method, so the two kinds of handle should not be mixed.
        return this.workspaceDirector.EndSendRequest(asyncResult);
    }


    /// <summary>
    /// Creates a SendRequestResult object containing a status code, but no response bytes.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <returns>
    /// A SendRequestResult instance.
    /// </returns>
    /// 
    private SendRequestResult CreateSendRequestResult(Status status)
    {
        // The response bytes are always null here. A caller that reads the response must handle
        // null whenever the result came from this method, which attaches only this manager's
        // systemId and the given status.
        return new SendRequestResult(this.systemId, status, null);
    }

    /// <summary>
    /// Begins a raw asynchronous write of a command to a device.
    /// </summary>
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// <param name="asyncCallback">The asynchronous callback.</param>
    /// 
    /// <param name="userToken">The user token.</param>
    /// <returns>A IAsyncResult</returns>
    /// 
    private IAsyncResult BeginSendRawCommRequest(SendRawCommRequestSpecifier specifier, CallHandleContext callHandleContext, AsyncCallback asyncCallback, object userToken)
    {
        // Only specifier.Request is handed on, so a null specifier fails here before the workspace
        // director is called.
        return this.workspaceDirector.BeginSendRawRequest(specifier.Request, callHandleContext, asyncCallback, userToken);
    }

    /// <summary>
    /// Ends a raw asynchronous write of a command to a device.
    /// </summary>
    /// <param name="asyncResult">The asynchronous result.</param>
    /// <returns>
    /// The status of the write.
    /// </returns>
    /// 
    private SendRequestResult EndExecute(IAsyncResult asyncResult)
    {
        // This pairs with BeginSendRawCommRequest, not with BeginSendCommRequest. It returns
        // SendRequestResult rather than SendCommRequestResult, so the two asynchronous paths give
        // different result types.
        return this.workspaceDirector.EndSendRawRequest(asyncResult);
    }

    /// <summary>
    /// Gets the unit relation set for a given unit relation member.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// 
    /// <returns>A set of units</returns>
    /// 
    /// <exception cref="ArgumentNullException">If <paramref name="specifier" /> is null.</exception>
    /// 
    [SuppressMessage("Microsoft.Contracts", "Invariant-47", Justification = "This is perfectly legal, we are just telling the compiler that this object must also implement IReferenceListBuilder")]
    private GetUnitRelationSetResult HandleGetUnitRelationSet(GetUnitRelationSetSpecifier specifier, CallHandleContext callHandleContext)
    {
        // The unit relation set is resolved entirely by the reference list builder.
        return this.referenceListBuilder.GetUnitRelationSet(specifier, callHandleContext);
    }

    /// <summary>
    /// Gets the refresh relations for given parameter.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// 
    /// <returns>The members of a refresh relation.</returns>
    /// 
    /// <exception cref="System.ArgumentNullException">If <paramref name="specifier" /> is null.</exception>
    /// 
    [SuppressMessage("Microsoft.Contracts", "Invariant-47", Justification = "This is perfectly legal, we are just telling the compiler that this object must also implement IReferenceListBuilder")]
    private GetRefreshRelationSetResult HandleGetRefreshRelationSet(GetRefreshRelationSetSpecifier specifier, CallHandleContext callHandleContext)
    {
        // The refresh relation set is resolved entirely by the reference list builder.
        return this.referenceListBuilder.GetRefreshRelationSet(specifier, callHandleContext);
    }

    /// <summary>
    /// Gets a member of a specific unit relation by name.  This is used to request a unit relation member by identifier, typically in a FDI Package.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// 
    /// <returns>The member of a unit relation, or null if the unit relation or member was not found.</returns>
    /// 
    /// <exception cref="ArgumentNullException">If <paramref name="specifier" /> is null.</exception>
    /// 
    [SuppressMessage("Microsoft.Contracts", "Invariant-47", Justification = "This is perfectly legal, we are just telling the compiler that this object must also implement IReferenceListBuilder")]
    private GetItemByNameResult HandleGetUnitRelationByName(GetItemByNameSpecifier specifier, CallHandleContext callHandleContext)
    {
        // By the documented contract, a missing unit relation or member gives a null member rather
        // than an exception.
        return this.referenceListBuilder.GetUnitRelationByName(specifier, callHandleContext);
    }

    /// <summary>
    /// Gets a member of a specific refresh relation by name.  This is used to request a refresh relation member by identifier, typically in a FDI Package.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// 
    /// <returns>The member of a refresh relation, or null if the refresh relation or member was not found.</returns>
    /// 
    /// <exception cref="System.ArgumentNullException">If <paramref name="specifier" /> is null.</exception>
    /// 
    [SuppressMessage("Microsoft.Contracts", "Invariant-47", Justification = "This is perfectly legal, we are just telling the compiler that this object must also implement IReferenceListBuilder")]
    private GetItemByNameResult HandleGetRefreshRelationByName(GetItemByNameSpecifier specifier, CallHandleContext callHandleContext)
    {
        // By the documented contract, a missing refresh relation or member gives a null member
        // rather than an exception.
        return this.referenceListBuilder.GetRefreshRelationByName(specifier, callHandleContext);
    }

    /// <summary>
    /// Gets the device icon for the device or null (if no icon exists in the DD.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// 
    /// <returns>The device icon as a byte array.</returns>
    /// 
    private GetDeviceIconResult HandleGetDeviceIcon(GetDeviceIconSpecifier specifier, CallHandleContext callHandleContext)
    {
        // The specifier is not used. The icon is looked up only through the reference list
        // builder, and by the documented contract it may be absent when the DD has none.
        return this.referenceListBuilder.GetDeviceIcon(callHandleContext);
    }

    /// <summary>
    /// Pauses the polling.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// 
    /// <returns>Status success</returns>
    /// 
    private PausePollingResult HandlePausePolling(PausePollingSpecifier specifier, CallHandleContext callHandleContext)
    {
        // The specifier and callHandleContext are not used, so this pause cannot be tied to a call
        // handle or cancelled through it. Pausing is one call on the shared scheduler and affects
        // every value that the scheduler polls.
        this.dynamicVariableScheduler.PausePolling();
        // The status is built with no arguments after the pause returns, so the result does not
        // report anything from the scheduler. If PausePolling throws, the exception propagates and
        // no result is built.
        return new PausePollingResult(new ConfigurationStatus());
    }

    /// <summary>
    /// Resumes the polling.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// 
    /// <returns>Status success</returns>
    /// 
    private ResumePollingResult HandleResumePolling(ResumePollingSpecifier specifier, CallHandleContext callHandleContext)
    {
        // This mirrors HandlePausePolling. The request data is ignored and the shared scheduler is
        // resumed for all values it polls.
        this.dynamicVariableScheduler.ResumePolling();
        // As with pause, the status is built with no arguments once ResumePolling returns. It says
        // nothing about whether polling was actually paused before.
        return new ResumePollingResult(new ConfigurationStatus());
    }

    /// <summary>
    /// Invalidates the parameter cache.
    /// </summary>
    /// 
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// 
    /// <returns>the result of the operation</returns>
    /// 
    private InvalidateParameterCacheResult HandleInvalidateParameterCache(InvalidateParameterCacheSpecifier specifier, CallHandleContext callHandleContext)
    {
        // The callHandleContext is passed on, but the specifier is not, so the whole parameter
        // cache is invalidated rather than part of it.
        this.workspaceDirector.InvalidateParameterCache(callHandleContext);
        // This is reached only after InvalidateParameterCache returns normally. The status is
        // built with no arguments and carries nothing from the invalidation itself.
        return new InvalidateParameterCacheResult(new ConfigurationStatus());
    }

    /// <summary>
    /// Translates the moniker.
    /// </summary>
    /// <param name="specifier">The specifier.</param>
    /// <param name="callHandleContext">The callHandleContext for associating cancellation call handles.</param>
    /// 
    /// <returns>the results of the operation, the label of the moninkered item</returns>
    /// 
    /// <exception cref="ArgumentNullException">If <paramref name="specifier" /> is null.</exception>
    /// 
    [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = "Null check performed through Contract.Requires")]
    [SuppressMessage("Microsoft.Contracts", "Invariant-47", Justification = "This is perfectly legal, we are just telling the compiler that this object must also implement IReferenceListBuilder")]
    private TranslateMonikerResult HandleTranslateMoniker(TranslateMonikerSpecifier specifier, CallHandleContext callHandleContext)
    {
        // The moniker is translated by the parameter lookup of the reference list builder, so the
        // label in the result comes from that lookup.
        return this.referenceListBuilder.GetParameterByMoniker(specifier, callHandleContext);
    }

    /// <summary>
    /// Gets the command definition (request packet number) for the given Command number, DD TemplateIndex, and command transaction selection.
    ///             This method accommodates the cross DD Template models,...
    /// </summary>
    /// 
    /// <param name="specifier">The GetCommandDefinitionByNumberAndTransactionSpecifier</param>
    /// <param name="callHandleContext">The callHandleContext for associating cancellation call handles.</param>
    /// 
    /// <returns>A GetCommandDefinitionByNumberAndTransactionResult</returns>
    /// 
    [SuppressMessage("Microsoft.Contracts", "Invariant-47", Justification = "This is perfectly legal, we are just telling the compiler that this object must also implement IReferenceListBuilder")]
    private GetCommandDefinitionByNumberAndTransactionResult HandleGetCommandDefinitionByNumberAndTransaction(GetCommandDefinitionByNumberAndTransactionSpecifier specifier, CallHandleContext callHandleContext)
    {
        // Command number, DD template index and transaction selection all travel inside the
        // specifier. This method adds no checks of its own before handing them on.
        return this.referenceListBuilder.GetCommandDefinitionByNumberAndTransaction(specifier, callHandleContext);
    }
}

using System;
using System.Linq;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Implementation;

/// <summary>
/// This class provides all the utilities for accessing the dds and calls internal to resolve all subscriptions, function calls etc.
/// </summary>
public partial class ConfigurationManager : IConfigurationManager, IDisposable
{
    #region IConfigurationManagerAsync Members

    /// <summary>
    /// Begin a call to retrieve the dd dictionary based on the supplied dd template by name specifier specifier.
    /// </summary>
    /// <param name="templateByNameSpecifier">The template by name specifier instance to use as input to the call.</param>
    /// <param name="callback">The end asynchronous callback</param>
    /// <param name="state">The state that was supplied to the end callback</param>
    /// <returns>Async result that was registered supplied to the end callback</returns>
    public IAsyncResult BeginGetDdTemplateByName(GetDdTemplateByNameSpecifier templateByNameSpecifier,
                                                 AsyncCallback callback,
                                                 object state)
    {
        // The detail string is built eagerly, before the call is queued, so
        // ParentReferenceIdentifier must not be null or the begin call throws at once.
        return BeginExecuteWithHandle(templateByNameSpecifier,
                                      templateByNameSpecifier.WorkspaceHandle,
                                      callback,
                                      state,
                                      callbackCache.BuildGetDdTemplateByNameResult,
                                      HandleGetDdTemplateByName,
                                      "GetDdTemplateByName",
                                      string.Format("{0}, Parent [{1}]", templateByNameSpecifier.TemplateSymbolName, templateByNameSpecifier.ParentReferenceIdentifier.ToFullString()));
    }

    /// <summary>
    /// End a call to retrieve the dd dictionary based on the supplied dd template by name specifier specifier.
    /// </summary>
    /// <param name="asyncResult">The async result returned from the asynchronous call</param>
    /// <returns>The dictionary of requested identifiers and their associated dd references</returns>
    public GetDdTemplateByNameResult EndGetDdTemplateByName(IAsyncResult asyncResult)
    {
        // The result type here must match the factory passed in the begin call, or EndExecute
        // cannot return the completed result.
        return EndExecute<GetDdTemplateByNameResult>(asyncResult);
    }

    /// <summary>
    /// Begin a call to retrieve the specified value attributes.
    /// </summary>
    /// <param name="valueAttributesSpecifier">The specifier to use for execution</param>
    /// <param name="callback">The end asynchronous callback</param>
    /// <param name="state">The state that was supplied to the end callback</param>
    /// <returns>Async result that was registered supplied to the end callback</returns>
    public IAsyncResult BeginGetValueAttributes(GetValueAttributesSpecifier valueAttributesSpecifier, AsyncCallback callback, object state)
    {
        // Attributes and DdItemReferenceIdentifier are read while building the log detail, so a
        // null in either throws here rather than inside the handler.
        return BeginExecuteWithHandle(valueAttributesSpecifier,
                                      valueAttributesSpecifier.WorkspaceHandle,
                                      callback,
                                      state,
                                      callbackCache.BuildGetValueAttributesResult,
                                      HandleGetValueAttributes,
                                      "GetValueAttributes",
                                      string.Format("Attributes [{0}], RefId [{1}]", string.Join(",", valueAttributesSpecifier.Attributes.Select(x => x.AttributeName)), valueAttributesSpecifier.DdItemReferenceIdentifier.ToFullString()));
    }

    /// <summary>
    /// End a call that is currently occurring
    /// </summary>
    /// <param name="asyncResult">The async result returned from the asynchronous call</param>
    /// <returns>The value attribute result that occurred based on the supplied specifier.</returns>
    public GetValueAttributesResult EndGetValueAttributes(IAsyncResult asyncResult)
    {
        return EndExecute<GetValueAttributesResult>(asyncResult);
    }

    /// <summary>
    /// Begin a call to register for notifications when a value changes for the specified device dd item identifier.
    /// </summary>
    /// <param name="subscribeValueSpecifier">The specifier to use for execution</param>
    /// <param name="callback">The end asynchronous callback</param>
    /// <param name="state">The state that was supplied to the end callback</param>
    /// <returns>Async result that was registered supplied to the end callback</returns>
    public IAsyncResult BeginSubscribeValue(SubscribeValueSpecifier subscribeValueSpecifier, AsyncCallback callback, object state)
    {
        // The state object keeps a back reference to this manager together with the specifier, so
        // its Subscribe method can run later when the queued call executes.
        SubscribeValueState subscriptionCaller = new SubscribeValueState { Owner = this, Specifier = subscribeValueSpecifier };

        return BeginExecuteWithHandle(subscribeValueSpecifier,
                                      subscribeValueSpecifier.WorkspaceHandle,
                                      callback,
                                      state,
                                      callbackCache.BuildSubscribeResult1,
                                      subscriptionCaller.Subscribe,
                                      "SubscribeValue",
                                      string.Format("RefId [{0}]", subscribeValueSpecifier.DdItemReferenceIdentifier.ToFullString()));
    }

    /// <summary>
    /// End a call that is currently occurring
    /// </summary>
    /// <param name="asyncResult">The async result returned from the asynchronous call</param>
    /// <returns>The subscribe result that resulted from the supplied specifier.</returns>
    public SubscribeResult EndSubscribeValue(IAsyncResult asyncResult)
    {
        return EndExecute<SubscribeResult>(asyncResult);
    }

    /// <summary>
    /// Begin a call to register for notifications when an unscaled (also referred to as a 'unit' value got updated value)
    /// changes for the specified device dd item identifier.
    /// </summary>
    /// <param name="subscribeValueSpecifier">The specifier to use for execution</param>
    /// <param name="callback">The end asynchronous callback</param>
    /// <param name="state">The state that was supplied to the end callback</param>
    /// <returns>Async result that was registered supplied to the end callback</returns>
    public IAsyncResult BeginSubscribeUnscaledValue(SubscribeValueSpecifier subscribeValueSpecifier, AsyncCallback callback, object state)
    {
        // This uses the same specifier type as a plain value subscription; only the state class
        // differs, and that decides whether unscaled values are reported.
        SubscribeUnscaledValueState subscriptionCaller = new SubscribeUnscaledValueState { Owner = this, Specifier = subscribeValueSpecifier };

        return BeginExecuteWithHandle(subscribeValueSpecifier,
                                      subscribeValueSpecifier.WorkspaceHandle,
                                      callback,
                                      state,
                                      callbackCache.BuildSubscribeResult2,
                                      subscriptionCaller.Subscribe,
                                      "SubscribeUnscaledValue",
                                      string.Format("RefId [{0}]", subscribeValueSpecifier.DdItemReferenceIdentifier.ToFullString()));
    }

    /// <summary>
    /// End a call that is currently occurring
    /// </summary>
    /// <param name="asyncResult">The async result returned from the asynchronous call</param>
    /// <returns>The subscribe result that resulted from the supplied specifier.</returns>
    public SubscribeResult EndSubscribeUnscaledValue(IAsyncResult asyncResult)
    {
        return EndExecute<SubscribeResult>(asyncResult);
    }

    /// <summary>
    /// Begin a subscription for an attribute change.
    /// </summary>
    /// <param name="subscribeAttributeSpecifier">subscribe attribute specifier.</param>
    /// <param name="callback">Callback for when subscribe attribute completes.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>Async result that was registered supplied to the end callback</returns>
    public IAsyncResult BeginSubscribeAttribute(SubscribeAttributeSpecifier subscribeAttributeSpecifier, AsyncCallback callback, object state)
    {
        // The specifier is resolved through the translator first, and the resolved copy supplies
        // both the workspace handle and the subscription, while the log text below still reads the
        // caller's original specifier.
        SubscribeAttributeSpecifier subscribeSpecifier = specifierTranslator.ResolveSubscribeAttributeSpecifier(subscribeAttributeSpecifier);
        AttributeSubscriptionCaller subscriptionCaller = new AttributeSubscriptionCaller { Owner = this, Specifier = subscribeSpecifier };

        return BeginExecuteWithHandle(subscribeSpecifier,
                                      subscribeSpecifier.WorkspaceHandle,
                                      callback,
                                      state,
                                      callbackCache.BuildSubscribeResult3,
                                      subscriptionCaller.Subscribe,
                                      "Subscribe",
                                      string.Format("Attribute [{0}], RefId [{1}]", subscribeAttributeSpecifier.Attribute, subscribeAttributeSpecifier.ReferenceIdentifier.ToFullString()));
    }

    /// <summary>
    /// End a call that is currently occurring
    /// </summary>
    /// <param name="asyncResult">The async result returned from the asynchronous call</param>
    /// <returns>Result from subscribing to an attribute.</returns>
    public SubscribeResult EndSubscribeAttribute(IAsyncResult asyncResult)
    {
        return EndExecute<SubscribeResult>(asyncResult);
    }

    /// <summary>
    /// Begin a subscription to a collection change.
    /// </summary>
    /// <param name="subscribeChildrenSpecifier">Subscription children specifier.</param>
    /// <param name="callback">Callback for when subscribe attribute completes.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>Async result that was registered supplied to the end callback</returns>
    public IAsyncResult BeginSubscribeCollectionChange(SubscribeCollectionChangeSpecifier subscribeChildrenSpecifier, AsyncCallback callback, object state)
    {
        // As with attribute subscriptions, the resolved specifier drives execution and the
        // workspace handle, and the log text uses the original keyword and reference identifier.
        SubscribeCollectionChangeSpecifier subscribeSpecifier = specifierTranslator.ResolveSubscribeCollectionChangeSpecifier(subscribeChildrenSpecifier);
        ChildrenSubscriptionCaller subscriptionCaller = new ChildrenSubscriptionCaller { Owner = this, Specifier = subscribeSpecifier };

        return BeginExecuteWithHandle(subscribeSpecifier,
                                      subscribeSpecifier.WorkspaceHandle,
                                      callback,
                                      state,
                                      callbackCache.BuildSubscribeResult4,
                                      subscriptionCaller.Subscribe,
                                      "SubscribeCollection",
                                      string.Format("Keyword [{0}], RefId [{1}]", subscribeChildrenSpecifier.AttributeKeyword, subscribeChildrenSpecifier.ReferenceIdentifier.ToFullString()));
    }

    /// <summary>
    /// End a call that is currently occurring
    /// </summary>
    /// <param name="asyncResult">The async result returned from the asynchronous call</param>
    /// <returns>Result from subscribing to a collection change.</returns>
    public SubscribeResult EndSubscribeCollectionChange(IAsyncResult asyncResult)
    {
        return EndExecute<SubscribeResult>(asyncResult);
    }

    /// <summary>
    /// Begin a subscription for a value attribute change.
    /// </summary>
    /// <param name="subscribeValueAttributeSpecifier">Subscribe Value Attribute specifier.</param>
    /// <param name="callback">Callback for when subscribe attribute completes.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>Async result that was registered supplied to the end callback</returns>
    public IAsyncResult BeginSubscribeValueAttribute(SubscribeValueAttributeSpecifier subscribeValueAttributeSpecifier, AsyncCallback callback, object state)
    {
        // The operation name "SubscribeValue" is the same as for plain value subscriptions, so log
        // entries for the two are told apart only by the detail text.
        SubscribeValueAttributeState subscriptionCaller = new SubscribeValueAttributeState { Owner = this, Specifier = subscribeValueAttributeSpecifier };

        return BeginExecuteWithHandle(subscribeValueAttributeSpecifier,
                                      subscribeValueAttributeSpecifier.WorkspaceHandle,
                                      callback,
                                      state,
                                      callbackCache.BuildSubscribeResult5,
                                      subscriptionCaller.Subscribe,
                                      "SubscribeValue",
                                      string.Format("ValueAttribute [{0}], RefId [{1}]", subscribeValueAttributeSpecifier.Attribute.AttributeName, subscribeValueAttributeSpecifier.ReferenceIdentifier.ToFullString()));
    }

    /// <summary>
    /// End a call that is currently occurring
    /// </summary>
    /// <param name="asyncResult">The async result returned from the asynchronous call</param>
    /// <returns>Result from subscribing to a value attribute.</returns>
    public SubscribeResult EndSubscribeValueAttribute(IAsyncResult asyncResult)
    {
        return EndExecute<SubscribeResult>(asyncResult);
    }

    /// <summary>
    /// Subscribes to changes in the dd item which is translated from a specified moniker.
    /// </summary>
    /// <param name="subscribeSpecifier">Subscription translate string specifier.</param>
    /// <param name="callback">Callback for when subscribe attribute completes.</param>
    /// <param name="state">Asynchronous state.</param>
    /// <returns>Async result that was registered supplied to the end callback</returns>
    public IAsyncResult BeginSubscribeTranslateMoniker(SubscribeTranslateMonikerSpecifier subscribeSpecifier, AsyncCallback callback, object state)
    {
        SubscribeTranslateMonikerState subscriptionCaller = new SubscribeTranslateMonikerState { Owner = this, Specifier = subscribeSpecifier };

        return BeginExecuteWithHandle(subscribeSpecifier,
                                      subscribeSpecifier.WorkspaceHandle,
                                      callback,
                                      state,
                                      callbackCache.BuildSubscribeResult6,
                                      subscriptionCaller.Subscribe,
                                      "SubscribeTranslateMoniker",
                                      string.Format("Moniker [{0}], RefId [{1}]", subscribeSpecifier.Moniker, subscribeSpecifier.ReferenceIdentifier.ToFullString()));
    }

    /// <summary>
    /// End a call that is currently occurring
    /// </summary>
    /// <param name="asyncResult">The async result returned from the asynchronous call</param>
    /// <returns>Result from subscribing to a translate string.</returns>
    public SubscribeResult EndSubscribeTranslateMoniker(IAsyncResult asyncResult)
    {
        return EndExecute<SubscribeResult>(asyncResult);
    }

    /// <summary>
    /// Begin a call to unregister for a subscription.
    /// </summary>
    /// <param name="unsubscribeSpecifier">The specifier to use for execution</param>
    /// <param name="callback">The end asynchronous callback</param>
    /// <param name="state">The state that was supplied to the end callback</param>
    /// <returns>Async result that was registered supplied to the end callback</returns>
    public IAsyncResult BeginUnsubscribe(UnsubscribeSpecifier unsubscribeSpecifier, AsyncCallback callback, object state)
    {
        UnsubscribeCaller unsubscribeCaller = new UnsubscribeCaller { Owner = this, Specifier = unsubscribeSpecifier };

        // An unsubscribe always runs in the device workspace no matter which workspace created the
        // subscription, so a subscription is removed by its id alone.
        return BeginExecuteWithHandle(unsubscribeSpecifier,
                                      workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device),
                                      callback,
                                      state,
                                      callbackCache.BuildUnsubscribeResult,
                                      unsubscribeCaller.Unsubscribe,
                                      "Unsubscribe",
                                      string.Format("SubId [{0}]", unsubscribeSpecifier.SubscriptionId));
    }

    /// <summary>
    /// End a call that is currently occurring to indicate that an unsubscribe has occurred
    /// </summary>
    /// <param name="asyncResult">The async result returned from the asynchronous call</param>
    /// <returns>The unsubscribe result that resulted from the supplied specifier.</returns>
    public UnsubscribeResult EndUnsubscribe(IAsyncResult asyncResult)
    {
        return EndExecute<UnsubscribeResult>(asyncResult);
    }


    /// <summary>
    /// Subscribe to value collection
    /// </summary>
    /// <param name="subscribeModifiedVarListSpecifier">Subscription specifier</param>
    /// <param name="callback">Callback function to be called post this call</param>
    /// <param name="state">State object to identify this call</param>
    /// <returns>Async result that was registered supplied to the end callback</returns>
    public IAsyncResult BeginSubscribeModifiedVarList(SubscribeModifiedVarListSpecifier subscribeModifiedVarListSpecifier, AsyncCallback callback, object state)
    {
        // Modified-variable subscriptions always run in the edit workspace; the specifier carries
        // no workspace handle that is used here.
        ModifiedVarListSubscriptionCaller subscriptionCaller = new ModifiedVarListSubscriptionCaller { Owner = this, Specifier = subscribeModifiedVarListSpecifier };

        // The log detail is empty because the specifier gives no identifier worth recording.
        return BeginExecuteWithHandle(subscribeModifiedVarListSpecifier,
                                      GetWorkspaceHandle(WorkspaceId.Edit),
                                      callback,
                                      state,
                                      callbackCache.BuildSubscribeResult7,
                                      subscriptionCaller.Subscribe,
                                      "SubscribeModifiedVarList",
                                      "");
    }

    /// <summary>
    /// End a call that is currently occurring
    /// </summary>
    /// <param name="asyncResult">The async result returned from the asynchronous call</param>
    /// <returns>The subscribe result that resulted from the supplied specifier.</returns>
    public SubscribeResult EndSubscribeModifiedVarList(IAsyncResult asyncResult)
    {
        return EndExecute<SubscribeResult>(asyncResult);
    }

    /// <summary>
    /// Subscribe to scan device status changed, This scan device status changed callback function is called when
    /// the scan device status for a device is changed.
    /// </summary>
    /// <param name="spec">The specifier to use for execution</param>
    /// <param name="callback">Callback function to be called post this call</param>
    /// <param name="state">State object to identify this call</param>
    /// <returns>Async result that was registered supplied to the end callback</returns>
    public IAsyncResult BeginSubscribeScanDeviceProgress(SubscribeScanDeviceProgressSpecifier spec, AsyncCallback callback, object state)
    {
        // Scan progress subscriptions always run in the device workspace.
        ScanDeviceProgressSubscriptionCaller subscriptionCaller = new ScanDeviceProgressSubscriptionCaller { Owner = this, Specifier = spec };

        return BeginExecuteWithHandle(spec,
                                      GetWorkspaceHandle(WorkspaceId.Device),
                                      callback,
                                      state,
                                      callbackCache.BuildSubscribeResult8,
                                      subscriptionCaller.Subscribe,
                                      "SubscribeScanDeviceProgress",
                                      "");
    }

    /// <summary>
    /// End a call that is currently occurring
    /// </summary>
    /// <param name="asyncResult">The async result returned from the asynchronous call</param>
    /// <returns>The Subscribe Result for scan device progress subscription.</returns>
    public SubscribeResult EndSubscribeScanDeviceProgress(IAsyncResult asyncResult)
    {
        return EndExecute<SubscribeResult>(asyncResult);
    }

    /// <summary>
    /// Begin a call to do a transfer configuration (flush/revert) from the source view to the destination view.
    /// </summary>
    /// <param name="spec">The specifier to use for execution</param>
    /// <param name="callback">The end asynchronous callback</param>
    /// <param name="state">The state that was supplied to the end callback</param>
    /// <returns>Async result that was registered supplied to the end callback</returns>
    public IAsyncResult BeginTransferConfig(TransferConfigSpecifier spec, AsyncCallback callback, object state)
    {
        IWorkspace workspace;
        WorkspaceId workspaceId;
        TransferConfigCaller transferConfigCaller = new TransferConfigCaller();

        // ROM to RAM and RAM to ROM each get a dedicated workspace; every other pairing, including
        // a view copied onto itself, falls through to the general transfer workspace.
        if ((spec.Source.ViewEnum == ViewEnum.Offline) && (spec.Destination.ViewEnum == ViewEnum.Online))
        {
            workspaceId = WorkspaceId.Download;
        }
        else if ((spec.Source.ViewEnum == ViewEnum.Online) && (spec.Destination.ViewEnum == ViewEnum.Offline))
        {
            workspaceId = WorkspaceId.Upload;
        }
        else
        {
            // Any view pairing not matched above lands here, so adding a new ViewEnum value
            // silently routes it through the general transfer workspace.
            workspaceId = WorkspaceId.TransferConfigWorkspace;
        }

        // The operator is created before the workspace is looked up because the workspace comes
        // from the operator; the same workspaceId must be passed to both calls so the operator and
        // the workspace agree.
        transferConfigCaller.Operator = operatorFactory.Create(workspaceId,
                                                               CreateView(spec.Source),
                                                               CreateView(spec.Destination),
                                                               spec.Context);
        // The workspace is taken from the operator instead of from the specifier's workspace
        // handle, so this call does not run in the workspace the caller named.
        workspace = transferConfigCaller.Operator.GetWorkspace(workspaceId);

        // This is the only call here that supplies its own begin and end pair instead of a single
        // handler, so the transfer is driven by the caller object's BeginTransferConfig2 and
        // EndTransferConfig2.
        return BeginExecuteInWorkspace(spec,
                                       workspace,
                                       callback,
                                       state,
                                       callbackCache.BuildTransferConfigResult,
                                       transferConfigCaller.BeginTransferConfig2,
                                       transferConfigCaller.EndTransferConfig2,
                                       "TransferConfig",
                                       string.Format("Source: {0} Destination: {1}", spec.Source.ViewEnum, spec.Destination.ViewEnum));
    }
    #endregion
}

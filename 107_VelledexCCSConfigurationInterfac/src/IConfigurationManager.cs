using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces
{
    /// <summary>
    /// The configuration is an aliveness object that encapsulates an event stream containing changes to configuration data.
    /// </summary>
    public interface IConfigurationManager : IDisposable
    {
        /// <summary>
        /// Shuts down the subscription to the Configuration. 
        /// It will dispose of all references held by the subscription.
        /// </summary>
        void ShutdownSubscription();

        /// <summary>
        /// The Configuration Identifier for the configuration that the specifiers and results will be dealing with.
        /// This should match the ConfigurationReferenceIdentifier of the configuration that provided the specifiers.
        /// </summary>
        ConfigurationReferenceIdentifier Identifier { get; }

        /// <summary>
        /// Returns a WorkspaceHandle for a WorkspaceId
        /// </summary>
        /// <returns></returns>
        WorkspaceHandle GetWorkspaceHandle(WorkspaceId workspaceId);

        /// <summary>
        /// Begins an asynchronous operation to get the top level menus.
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        /// </summary>
        IAsyncResult BeginGetTopLevelMenus(GetTopLevelMenuSpecifier menuSpecifier,
            AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetTopLevelMenus
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult that was returned by BeginGetTopLevelMenus</param>
        /// <returns>The GetTopLevelMenusResult containing the information specified in the specifier.</returns>
        GetTopLevelMenusResult EndGetTopLevelMenus(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get the children of a node.
        /// </summary>
        /// <param name="childrenSpecifier">The GetChildrenSpecifier.</param>
        /// <param name="callback">The Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        IAsyncResult BeginGetChildren(GetChildrenSpecifier childrenSpecifier, AsyncCallback callback, object state);

        /// <summary>
        ///  Completes a pending asynchronous invocation of BeginChildren.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginChildren.These are the children of that parent.</param>
        /// <returns>Returns all or part of a menu structure represented in a list of ScopedReferenceIdentifier that identify the children for a particular parent.</returns>
        GetChildrenResult EndGetChildren(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to request the header information from the configuration.
        /// </summary>
        /// <param name="spec">The GetHeaderInformationSpecifier.</param>
        /// <param name="callback">The Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        IAsyncResult BeginGetHeaderInformation(GetHeaderInformationSpecifier spec, AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of BeginGetHeaderInformation information.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginGetHeaderInformation.</param>
        GetHeaderInformationResult EndGetHeaderInformation(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a parameter set.
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        /// </summary>
        IAsyncResult BeginGetParameterSet(GetParameterSetSpecifier parameterSetSpecifier, AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetParameterSet.
        /// <returns>GetParameterSetResult containing the StatusData object.</returns>
        /// </summary>
        GetParameterSetResult EndGetParameterSet(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a reference array set.
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        /// </summary>
        IAsyncResult BeginGetReferenceArraySet(GetReferenceArraySetSpecifier referenceArraySetSpecifier,
            AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetReferenceArraySet.
        /// <returns>GetReferenceArraySetResult containing the StatusData object.</returns>
        /// </summary>
        GetReferenceArraySetResult EndGetReferenceArraySet(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a collection set.
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        /// </summary>
        IAsyncResult BeginGetCollectionSet(GetCollectionSetSpecifier collectionSetSpecifier,
            AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetCollectionSet.
        /// <returns>GetCollectionSetResult containing the StatusData object.</returns>
        /// </summary>
        GetCollectionSetResult EndGetCollectionSet(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a specified value.
        /// <param name="valueSpecifier">Identifies the desired value attribute.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginGetValue(GetValueSpecifier valueSpecifier, AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetValue.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginGetValue.</param>
        GetValueResult EndGetValue(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a specified unscaled value.
        /// <param name="valueSpecifier">Identifies the desired value attribute.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginGetUnscaledValue(GetValueSpecifier valueSpecifier, AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetUnscaledValue.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginGetUnscaledValue.</param>
        GetValueResult EndGetUnscaledValue(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a child by DD Item name.
        /// <param name="nameSpecifier">Identifies the child to get.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginGetChildByName(GetChildByNameSpecifier nameSpecifier, AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetChildByName.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginGetChildByName.</param>
        GetChildResult EndGetChildByName(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a child by attribute keyword.
        /// <param name="nameSpecifier">Identifies the child to get.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginGetChildByAttributeKeyword(GetChildByAttributeKeywordSpecifier nameSpecifier,
            AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of BeginGetChildByAttributeKeyword.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginGetChildByAttributeKeyword.</param>
        GetChildResult EndGetChildByAttributeKeyword(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get an attribute of a DD Item.
        /// <param name="attributesSpecifier">Identifies the attribute of the DD item to be returned.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginGetAttributes(GetAttributesSpecifier attributesSpecifier, AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetAttributes.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by BeginGetAttributes.</param>
        /// <returns>BeginGetAttributesResult containing the attribute and the StatusData object.</returns>
        GetAttributesResult EndGetAttributes(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to return the set of the block references, both Ids and Tags.
        /// <param name="blockReferencesSpecifier">Identifies the desired DD item.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// <returns>BeginGetBlockSetResult containing the list of BlockReferencesData and StatusData object.</returns>
        /// </summary>
        IAsyncResult BeginGetBlockSet(GetBlockSetSpecifier blockReferencesSpecifier, AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetBlockSet.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by BeginGetBlockSet.</param>
        GetBlockSetResult EndGetBlockSet(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a child by its zero-based index.
        /// <param name="childByIndexSpecifier">Identifies the parameter or Reference Array zero-based index.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginGetChildByIndex(GetChildByIndexSpecifier childByIndexSpecifier, AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetChildByIndex.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by BeginGetChildByIndex.</param>
        GetChildResult EndGetChildByIndex(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to return the block data for a block reference.
        /// <param name="blockReferenceSpecifier">Contains the actual block reference to read.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginGetBlockByName(
            GetBlockByNameSpecifier blockReferenceSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of beginGetBlockByName.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by BeginGetBlockByName.</param>
        GetBlockByNameResult EndGetBlockByName(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to update a value.
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        /// </summary>
        IAsyncResult BeginSetValue(SetValueSpecifier valueSpecifier, AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of SetValue.
        /// <returns>SetValueResult containing the status.data.</returns>
        /// </summary>
        SetValueResult EndSetValue(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to update an unscaled value.
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        /// </summary>
        IAsyncResult BeginSetUnscaledValue(SetValueSpecifier valueSpecifier, AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of SetUnscaledValue.
        /// <returns>SetValueResult containing the status.data.</returns>
        /// </summary>
        SetValueResult EndSetUnscaledValue(IAsyncResult asyncResult);

        /// <summary>
        /// Begins committing all changes made to parameters in the configuration via the Set Value methods.
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        /// </summary>
        IAsyncResult BeginCommitChanges(CommitChangesSpecifier commitChangesSpecifier, AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of CommitChanges.
        /// </summary>
        CommitChangesResult EndCommitChanges(IAsyncResult asyncResult);

        /// <summary>
        /// Begins discarding all changes made to parameters in the configuration via the SetValue methods.
        /// </summary>
        IAsyncResult BeginDiscardChanges(DiscardChangesSpecifier spec, AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of DiscardChanges. 
        /// </summary>
        /// <param name="asyncResult"></param>
        /// <returns>DiscardChangesResult</returns>
        DiscardChangesResult EndDiscardChanges(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to send the specified CommRequest to the device.
        /// This function sends a request to the device. 
        /// Based on the setting of the in, in_out, out parameters 
        /// either individual or all parameter values 
        /// will be transferred between the Host and the Device.
        /// </summary>
        /// <param name="invokeActionSpecifier">Generically specifies the action that is being requested.</param>
        /// <param name="callback">The Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        IAsyncResult BeginInvokeAction(InvokeActionSpecifier invokeActionSpecifier, AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of InvokeAction
        /// <returns>InvokeActionResult containing the action status callback.</returns>
        /// </summary>
        InvokeActionResult EndInvokeAction(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to apply a device description template.
        /// </summary>
        /// <param name="invokeActionSpecifier">Indicates which template and the corresponding target parameter to use.</param>
        /// <param name="callback">The Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        IAsyncResult BeginApplyDdTemplate(ApplyDdTemplateSpecifier invokeActionSpecifier, AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of ApplyDdTemplate
        /// <returns>ApplyDdTemplateResult containing the action status callback.</returns>
        /// </summary>
        ApplyDdTemplateResult EndApplyDdTemplate(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to cancel an action that may be currently invoked.
        /// </summary>
        /// <param name="cancelActionSpecifier">The specifier that is needed to cancel the action.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        IAsyncResult BeginCancelAction(CancelActionSpecifier cancelActionSpecifier, AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of CancelAction
        /// <returns>CancelActionResult containing the action status callback.</returns>
        /// </summary>
        CancelActionResult EndCancelAction(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get an critical parameters.
        /// </summary>
        IAsyncResult BeginGetCriticalParameters(
            GetCriticalParametersSpecifier criticalParameterSpecifier, AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetCriticalParameters.
        /// </summary>
        /// <returns>GetCriticalParametersResult containing the critical parameters.</returns>
        GetCriticalParametersResult EndGetCriticalParameters(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a parameter's ancestor.
        /// </summary>
        IAsyncResult BeginGetParameterAncestor(
            GetParameterAncestorSpecifier parameterAncestorSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetParameterAncestor.
        /// </summary>
        /// <returns>GetParameterAncestorResult containing the ScopedReferenceIdentifier of the Parameters ancestor.</returns>
        GetParameterAncestorResult EndGetParameterAncestor(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a value's attributes.
        /// </summary>
        /// <param name="valueAttributesSpecifier">Identifies the Value for which the attributes are being requested.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        IAsyncResult BeginGetValueAttributes(
            GetValueAttributesSpecifier valueAttributesSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetValueAttributes.
        /// </summary>
        /// <returns>GetValueAttributesResult containing the attributes for the requested common part value.</returns>
        GetValueAttributesResult EndGetValueAttributes(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a reference array by name.
        /// </summary>
        IAsyncResult BeginGetReferenceArrayByName(
            GetReferenceArrayByNameSpecifier referenceArrayByNameSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetReferenceArrayByName.
        /// </summary>
        /// <returns>GetReferenceArrayByNameResult containing the reference array and the status.</returns>
        GetReferenceArrayByNameResult EndGetReferenceArrayByName(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a parameter by name.
        /// </summary>
        IAsyncResult BeginGetParameterByName(
            GetParameterByNameSpecifier parameterByNameSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetParameterByName.
        /// </summary>
        /// <returns>GetParameterByNameResult containing the parameter and the status.</returns>
        GetParameterByNameResult EndGetParameterByName(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a top level menu by name.
        /// </summary>
        IAsyncResult BeginGetTopLevelMenuByName(
            GetTopLevelMenuByNameSpecifier topLevelMenuByNameSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetTopLevelMenuByName.
        /// </summary>
        /// <returns>GetTopLevelMenuByNameResult containing the ScopedReferenceIdentifier and the status.</returns>
        GetTopLevelMenuByNameResult EndGetTopLevelMenuByName(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a write as one set.
        /// </summary>
        IAsyncResult BeginGetWriteAsOneSet(
            GetWriteAsOneSetSpecifier writeAsOneSetSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetWriteAsOneSet.
        /// </summary>
        /// <returns>GetWriteAsOneSetResult containing the Write As One items and the status.</returns>
        GetWriteAsOneSetResult EndGetWriteAsOneSet(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a command definition by transaction and number.
        /// </summary>
        IAsyncResult BeginGetCommandDefinitionByNumberAndTransaction(
            GetCommandDefinitionByNumberAndTransactionSpecifier getCommandSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetCommandDefinitionByNumberAndTransaction.
        /// </summary>
        /// <returns>GetCommandDefinitionByNumberAndTransactionResult containing the UniversalCommandDefinitionLibrary.CommandRow and the status.</returns>
        GetCommandDefinitionByNumberAndTransactionResult EndGetCommandDefinitionByNumberAndTransaction(
            IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get an action set.
        /// </summary>
        IAsyncResult BeginGetActionSet(
          GetActionSetSpecifier actionSetSpecifier,
          AsyncCallback callback,
          object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetActionSet.
        /// </summary>
        /// <returns>GetActionSetResult containing the collection of action definitions and the status.</returns>
        GetActionSetResult EndGetActionSet(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a device description template set.
        /// </summary>
        IAsyncResult BeginGetDdTemplateSet(
            GetDdTemplateSetSpecifier templateSetSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetDdTemplateSet.
        /// </summary>
        /// <returns>GetDdTemplateSetResult containing a collection of template definitions and the status.</returns>
        GetDdTemplateSetResult EndGetDdTemplateSet(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a device description template by name.
        /// </summary>
        IAsyncResult BeginGetDdTemplateByName(
            GetDdTemplateByNameSpecifier templateByNameSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetDdTemplateByName.
        /// </summary>
        /// <returns>GetDdTemplateByNameResult containing a device description template symbol and the status.</returns>
        GetDdTemplateByNameResult EndGetDdTemplateByName(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get an action by name.
        /// </summary>
        IAsyncResult BeginGetActionByName(GetActionByNameSpecifier actionByNameSpecifier,
          AsyncCallback callback,
          object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetActionByName.
        /// </summary>
        /// <returns>GetActionByNameResult containing the action definition and the status.</returns>
        GetActionByNameResult EndGetActionByName(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to subscribe to scaled value updates from the configuration.
        /// </summary>
        /// <param name="subscribeSpecifier">Identifies the value attribute to which the client wishes to subscribe.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        IAsyncResult BeginSubscribeValue(
            SubscribeValueSpecifier subscribeSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of SubscribeValue.
        /// </summary>
        SubscribeResult EndSubscribeValue(IAsyncResult ar);

        /// <summary>
        /// Begins an asynchronous operation to subscribe to unscaled value updates from the configuration.
        /// </summary>
        /// <param name="subscribeSpecifier">Identifies the value attribute to which the client wishes to subscribe.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        IAsyncResult BeginSubscribeUnscaledValue(
            SubscribeValueSpecifier subscribeSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of SubscribeUnscaledValue.
        /// </summary>
        SubscribeResult EndSubscribeUnscaledValue(IAsyncResult ar);

        /// <summary>
        /// Begins an asynchronous operation to subscribe to value attributes updates from the configuration.
        /// </summary>
        /// <param name="subscribeSpecifier">Identifies the value to which the client wishes to subscribe.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        IAsyncResult BeginSubscribeAttribute(
            SubscribeAttributeSpecifier subscribeSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of SubscribeAttribute.
        /// </summary>
        SubscribeResult EndSubscribeAttribute(IAsyncResult ar);

        /// <summary>
        /// Begins an asynchronous operation to subscribe to change of number of collection items for collection of a collection or a file updated from the configuration.
        /// </summary>
        /// <param name="subscribeChildrenSpecifier">Identifies the value to which the client wishes to subscribe.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        IAsyncResult BeginSubscribeCollectionChange(
            SubscribeCollectionChangeSpecifier subscribeChildrenSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of SubscribeCollectionChange.
        /// </summary>
        SubscribeResult EndSubscribeCollectionChange(IAsyncResult ar);

        /// <summary>
        /// Begins an asynchronous operation to subscribe to value attributes updates from the configuration.
        /// </summary>
        /// <param name="subscribeSpecifier">Identifies the value to which the client wishes to subscribe.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        IAsyncResult BeginSubscribeValueAttribute(
            SubscribeValueAttributeSpecifier subscribeSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of subscribeValueAttribute.
        /// </summary>
        SubscribeResult EndSubscribeValueAttribute(IAsyncResult ar);

        /// <summary>
        /// Begins a subscription for moniker translation updates, following the same Begin/End
        /// pattern as the other subscribe calls. The callback and state behave as in the other
        /// Begin methods.
        /// </summary>
        IAsyncResult BeginSubscribeTranslateMoniker(SubscribeTranslateMonikerSpecifier subscribeSpecifier, AsyncCallback callback, object state);

        /// <summary>
        /// This must be given the IAsyncResult returned by BeginSubscribeTranslateMoniker. It
        /// returns the same SubscribeResult type as the other subscriptions.
        /// </summary>
        SubscribeResult EndSubscribeTranslateMoniker(IAsyncResult ar);

        /// <summary>
        /// Begins an asynchronous operation to unsubscribe from updates.
        /// </summary>
        IAsyncResult BeginUnsubscribe(
            UnsubscribeSpecifier unsubscribeSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of Unsubscribe.
        /// </summary>
        UnsubscribeResult EndUnsubscribe(IAsyncResult ar);

        /// <summary>
        /// Begins an asynchronous operation to update an attribute of a DD item.
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        /// </summary>
        IAsyncResult BeginSetAttribute(SetAttributeSpecifier attributeSpecifier, AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of BeginSetAttribute.
        /// <returns>SetAttributeResult containing the StatusData object.</returns>
        /// </summary>
        SetAttributeResult EndSetAttribute(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to subscribe to modified variable list updates for monitoring changes to the cache. 
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        /// </summary>
        IAsyncResult BeginSubscribeModifiedVarList(
            SubscribeModifiedVarListSpecifier subscribeModifiedVarListSpecifier,
            AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of subscribeModifiedVarList.
        /// </summary>
        ///<returns>SubscribeResult.</returns>
        SubscribeResult EndSubscribeModifiedVarList(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get the modified (dirty variable's list) for whole configuration.
        /// A dirty variable is a variable that is not synchronized with the device.. 
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        /// </summary>
        IAsyncResult BeginGetModifiedVarList(GetModifiedVarListSpecifier unusedSpecifier,
            AsyncCallback callback, object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetModifiedVarList.
        /// </summary>
        ///<returns>GetModifiedVarListResult.</returns>
        GetModifiedVarListResult EndGetModifiedVarList(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to send the specified CommRequest to the device.
        /// This function sends a request to the device. 
        /// Based on the setting of the in, in_out, out parameters 
        /// either individual or all parameter values 
        /// will be transferred between the Host and the Device.
        /// </summary>
        /// <param name="commRequestSpecifier">Generically specifies the CommRequest that is being requested.</param>
        /// <param name="callback">The Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        IAsyncResult BeginSendRequest(
            SendCommRequestSpecifier commRequestSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of SendCommRequest
        /// <returns>SendCommRequestResult containing the CommStatus result.</returns>
        /// </summary>
        SendCommRequestResult EndSendRequest(IAsyncResult ar);

        /// <summary>
        /// Begins an asynchronous operation to send the specified Raw CommRequest to the device.
        /// </summary>
        /// <param name="commRequestSpecifier">Contains the CommRequest and SendOptions that is being requested.</param>
        /// <param name="callback">The Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// <returns>An IAsyncResult that references the asynchronous operation.</returns>
        IAsyncResult BeginSendRawRequest(
            SendRawCommRequestSpecifier commRequestSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of SendRawCommRequest
        /// <returns>SendRequestResult containing the CommStatus result.</returns>
        /// </summary>
        SendRequestResult EndSendRawRequest(IAsyncResult ar);

        /// <summary>
        /// Begins an asynchronous operation to get the unit relations.
        /// </summary>
        IAsyncResult BeginGetUnitRelationSet(
            GetUnitRelationSetSpecifier specifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of beginGetUnitRelationSet.
        /// <see cref="BeginGetUnitRelationSet"/>
        /// <see cref="GetUnitRelationSetResult"/>
        /// </summary>
        GetUnitRelationSetResult EndGetUnitRelationSet(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get the refresh relations.
        /// </summary>
        IAsyncResult BeginGetRefreshRelationSet(
            GetRefreshRelationSetSpecifier specifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetRefreshRelationSet.
        /// <see cref="BeginGetRefreshRelationSet"/>
        /// <see cref="GetRefreshRelationSetResult"/>
        /// </summary>
        GetRefreshRelationSetResult EndGetRefreshRelationSet(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a unit relation by name.
        /// </summary>
        IAsyncResult BeginGetUnitRelationByName(
            GetItemByNameSpecifier parameterByNameSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetUnitRelationByName.
        /// <see cref="BeginGetUnitRelationByName"/>
        /// <see cref="GetItemByNameResult"/>
        /// </summary>
        GetItemByNameResult EndGetUnitRelationByName(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to get a refresh relation by name.
        /// </summary>
        IAsyncResult BeginGetRefreshRelationByName(
            GetItemByNameSpecifier parameterByNameSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetRefreshRelationByName.
        /// <see cref="BeginGetRefreshRelationByName"/>
        /// <see cref="GetItemByNameResult"/>
        /// </summary>
        GetItemByNameResult EndGetRefreshRelationByName(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to return the device icon for the current configuration.
        /// <param name="spec">Identifies additional information needed to get the device icon data.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginGetDeviceIcon(
            GetDeviceIconSpecifier spec,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetDeviceIcon.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginGetDeviceIcon.</param>
        GetDeviceIconResult EndGetDeviceIcon(
            IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to pause HART polling on the current configuration.
        /// <param name="spec">Identifies additional information needed to pause HART polling.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginPausePolling(
            PausePollingSpecifier spec,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of PausePolling.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginPausePolling.</param>
        PausePollingResult EndPausePolling(
            IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to resume HART polling on the current configuration.
        /// <param name="spec">Identifies additional information needed to resume HART polling.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginResumePolling(
            ResumePollingSpecifier spec,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of ResumePolling.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginResumePolling.</param>
        ResumePollingResult EndResumePolling(
            IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to invalidate the parameter cache on the current configuration.
        /// <param name="spec">Identifies additional information needed to invalidate the parameter cache.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginInvalidateParameterCache(
            InvalidateParameterCacheSpecifier spec,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of InvalidateParameterCache.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginInvalidateParameterCache.</param>
        InvalidateParameterCacheResult EndInvalidateParameterCache(
            IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to translate monikers in the evaluate moniker to a string.
        /// </summary>
        /// <param name="specifer">Contains the information needed to evaluate monikers.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        IAsyncResult BeginTranslateMoniker(
            TranslateMonikerSpecifier specifer,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of TranslateMoniker.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginTranslateMoniker.</param>
        TranslateMonikerResult EndTranslateMoniker(IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to request that a scan device be performed on the current configuration.
        /// <param name="spec">Contains the information needed to perform the scan device.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginScanDevice(
            ScanDeviceSpecifier spec,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of ScanDevice.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginScanDevice.</param>
        ScanDeviceResult EndScanDevice(
            IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to request the current scan device progress for the current configuration.
        /// <param name="unusedSpecifier">Unused.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginGetScanDeviceProgress(
          GetScanDeviceProgressSpecifier unusedSpecifier,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of GetScanDeviceProgress.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginGetScanDeviceProgress.</param>
        GetScanDeviceProgressResult EndGetScanDeviceProgress(
            IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to request the scan device progress for the current configuration be published.
        /// This will cause the IConfigurationManager to publish the scan device progress once regardless of whether the scan device progress has changed or not for the given interval.
        /// This async operation shall complete once the subscription request is properly received by the IConfigurationManager or has failed.
        /// <seealso cref="UnsubscribeSpecifier"/>.
        /// <param name="spec">Specifies the interval in which to publish. The specifier will not become complete until all subscriptions are complete.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// <seealso cref="UnsubscribeSpecifier"/>
        /// <seealso cref="ConfigurationManagerResult"/>
        /// </summary>
        IAsyncResult BeginSubscribeScanDeviceProgress(
            SubscribeScanDeviceProgressSpecifier spec,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of SubscribeScanDeviceProgress.
        /// </summary>
        /// <param name="asyncResult">An IAsyncResult interface that was returned by a call to BeginSubscribeScanDeviceProgress.</param>
        SubscribeResult EndSubscribeScanDeviceProgress(
            IAsyncResult asyncResult);

        /// <summary>
        /// Begins an asynchronous operation to request that a transfer config be performed on the current configuration.
        /// <param name="spec">Contains the information needed to perform the transfer config.</param>
        /// <param name="callback">Optional AsyncCallback.</param>
        /// <param name="state">And optional state stored into the IAsyncResult.AsyncState</param>
        /// </summary>
        IAsyncResult BeginTransferConfig(
            TransferConfigSpecifier spec,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of TransferConfig.
        /// </summary>
        /// <param name="ar">An IAsyncResult interface that was returned by a call to BeginTransferConfig.</param>
        TransferConfigResult EndTransferConfig(IAsyncResult ar);
    }
}

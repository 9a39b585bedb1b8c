/*
 * Adds writing to a configuration attribute provider. A write request is turned into a
 * SetAttributeSpecifier and handed to the node's configuration manager asynchronously, and the
 * resulting status comes back through the Begin/End pattern. Subclasses such as
 * ViewMaxAttributeProvider supply the writable names by adding to the inherited name tables in
 * their constructors, and GetWritableAttributes reports the keys of that table.
 */
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Core;
using System;
using System.Collections.Generic;

/// <summary>
/// Business logic for attributes that can be written back to the configuration
/// </summary>
public class WritableAttributeProvider : ConfigurationAttributeProvider, IAttributeWriter
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="publishHandlerFactory"></param>
    /// <param name="logger"></param>
    public WritableAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger) :
        base(publishHandlerFactory, logger)
    {
    }

    #region Implementation of IAttributeReader2

    public IEnumerable<string> GetWritableAttributes()
    {
        // For ViewMaxAttributeProvider this includes "ViewMax", the one name that constructor
        // adds.
        return StringToEnumAttributeMapping.Keys;
    }

    public IAsyncResult BeginWriteAttribute(NodeRequest internalWriteSpecifier, AsyncCallback callback, object state)
    {
        var configurationReferenceNode = (IConfigurationReferenceNode) internalWriteSpecifier.GetNode();
        var result = new AsyncResult<AttributeWriteResult>(callback, state);
        var attributeName = internalWriteSpecifier.GetName();
        // This call comes before the table lookup below, and that lookup depends on attributeName
        // being one of the table's keys.
        this.ValidateAttributeName(attributeName, configurationReferenceNode);
        var setAttributeSpecifier = new SetAttributeSpecifier(
            configurationReferenceNode.ConfigurationReference.Identifier,
            configurationReferenceNode.WorkspaceHandle,
            new AttributeSpecifier(StringToEnumAttributeMapping[attributeName]),
            internalWriteSpecifier.GetPayload(),
            internalWriteSpecifier.GetCallContext());
        // The pending result and the original request travel to the completion callback as the
        // call's state object, and the callback recovers both from it.
        var writeState = new ObjectPair();
        writeState.SetPrimary(result);
        writeState.SetSecondary(internalWriteSpecifier);
        configurationReferenceNode.ConfigurationManager.BeginSetAttribute(setAttributeSpecifier, asyncResult =>
        {
            var returnedState = (ObjectPair) asyncResult.AsyncState;
            var writeSpecifier = (NodeRequest) returnedState.GetSecondary();
            var writtenNode =
                (IConfigurationReferenceNode)writeSpecifier.GetNode();
            // EndSetAttribute is called on the manager of the node read back from the request, the
            // same node whose manager began the call.
            var setAttributeResult = writtenNode.ConfigurationManager.EndSetAttribute(asyncResult);
            var attributeWriteResult = new AttributeWriteResult();
            attributeWriteResult.AttributeName = writeSpecifier.GetName();
            // Only the status of the set is copied into the result, along with the name that was
            // requested.
            attributeWriteResult.Status = setAttributeResult.Status;
            ((AsyncResult<AttributeWriteResult>) returnedState.GetPrimary()).SetAsCompleted(attributeWriteResult,
                null, false);
        }, writeState);
        return result;
    }

    public AttributeWriteResult EndWriteAttribute(IAsyncResult asyncResult)
    {
        return ((AsyncResult<AttributeWriteResult>)asyncResult).EndInvoke();
    }

    #endregion
}

/*
 * Three attribute providers for configuration-backed nodes. HandlingAttributeProvider answers
 * reads of the single Handling attribute. It returns Show at once when the node's configuration
 * reference carries the review qualifier or the node is under review; otherwise it hands the read
 * to its base class. ImageAttributeProvider only registers six attribute names with its base.
 * LinkImageAttributeProvider serves the HasLink attribute of image nodes through GetHasLinkValue,
 * which looks for a Link child of the node's configuration reference and, if one exists, reads
 * that child's Validity. Its read path returns the value directly, and its subscribe path passes
 * the collected read info on to AttributeProviderHandler.BeginReadAttribute.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.Data;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class HandlingAttributeProvider : ConfigurationAttributeProvider
{
    /// <summary>
    /// Registers Handling as the one name this provider maps, in both the name-to-enum and
    /// enum-to-name tables of the base class.
    /// </summary>
    public HandlingAttributeProvider(IPublishHandlerFactory fdiAttributePublishHandlerFactory, ILogger logger)
        : base(fdiAttributePublishHandlerFactory, logger)
    {
        StringToEnumAttributeMapping.Add(nameof(AttributeNameEnum.Handling), AttributeNameEnum.Handling);
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Handling, nameof(AttributeNameEnum.Handling));
    }

    /// <summary>
    /// Serves only Handling. When the name reference asks for review, or the node is under review,
    /// the answer is Show without consulting the configuration; otherwise the base provider reads
    /// it.
    /// </summary>
    public override IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        // if we're in compatibility mode or the node has a reference target on the name attribute,
        // be backwards compatible and always return appearance_always in handling
        AssertAllAttributeIdentifiersResolved(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node);
        // The node must be both a ConfigurationNodeHandle and an IConfigurationReferenceNode;
        // otherwise the casts throw InvalidCastException before any result is built.
        var node = (ConfigurationNodeHandle)internalReadSpecifier.Node;
        if (TargetNamePropertyHasReference(((IConfigurationReferenceNode)internalReadSpecifier.Node).ConfigurationReference, node))
        {
            var results = new List<AttributeReadResult>
            {
                new AttributeReadResult
                {
                    // A success status with no status code and no inner status.
                    Status = new Status(null, StatusType.None, true),
                    AttributeName = nameof(AttributeNameEnum.Handling),
                    AttributeValue = AttributeHandlingEnum.Show
                }
            };
            // The result is completed before it is returned, so EndReadAttributes can collect the
            // one-element list right away.
            var completedResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
            completedResult.SetAsCompleted(results, null, true);
            return completedResult;
        }
        // Neither the review qualifier nor the review flag is present, so the base provider
        // performs the real read.
        return base.BeginReadAttributes(internalReadSpecifier, callback, state);
    }

    /// <summary>
    /// True when the reference is an ItemReference with the review qualifier, or when the node is
    /// under review; any other reference kind, including null, falls through to the node's review
    /// flag.
    /// </summary>
    private static bool TargetNamePropertyHasReference(Reference reference, ConfigurationNodeHandle node)
    {
        // A null reference or any other Reference subtype fails this pattern match and drops
        // through to the node's review flag.
        if (reference is ItemReference itemReference)
        {
            // HasFlag is true whenever the ReviewItem bit is set, even when other qualifier bits
            // are set too.
            if (itemReference.Qualifier.HasFlag(ItemQualifierEnum.ReviewItem))
            {
                return true;
            }
        }
        if (node.IsUnderReview)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Requires exactly one requested name and then passes it to the base class's
    /// ValidateAttributeName. Zero names, or two names, throw ArgumentException before any
    /// validation happens.
    /// </summary>
    private void AssertAllAttributeIdentifiersResolved(IEnumerable<string> attributeNames, INode targetNode)
    {
        // Reuses the sequence when it is already a list, so it is enumerated only once for both
        // Count and Single.
        var attributes = attributeNames as IList<string> ?? attributeNames.ToList();
        if (attributes.Count != 1)
        {
            throw new ArgumentException("Invalid attributes count. This provider supports only Handling.");
        }
        // Single cannot throw here because the count was just checked to be one.
        var attribute = attributes.Single();
        ValidateAttributeName(attribute, targetNode);
    }
}

/// <summary>
/// Adds no behaviour of its own; the constructor only fills the base class's two mapping tables.
/// </summary>
public class ImageAttributeProvider : ConfigurationAttributeProvider
{
    public ImageAttributeProvider(IPublishHandlerFactory fdiAttributePublishHandlerFactory, ILogger logger)
        : base(fdiAttributePublishHandlerFactory, logger)
    {
        // Each of the six names maps to the enum member that has the same name, for example
        // "Label" maps to AttributeNameEnum.Label, and the reverse table mirrors it.
        StringToEnumAttributeMapping.Add(nameof(AttributeNameEnum.ImagePath), AttributeNameEnum.ImagePath);
        StringToEnumAttributeMapping.Add(nameof(AttributeNameEnum.ImageData), AttributeNameEnum.ImageData);
        StringToEnumAttributeMapping.Add(nameof(AttributeNameEnum.Label), AttributeNameEnum.Label);
        StringToEnumAttributeMapping.Add(nameof(AttributeNameEnum.Help), AttributeNameEnum.Help);
        StringToEnumAttributeMapping.Add(nameof(AttributeNameEnum.Validity), AttributeNameEnum.Validity);
        StringToEnumAttributeMapping.Add(nameof(AttributeNameEnum.Visibility), AttributeNameEnum.Visibility);

        EnumToStringAttributeMapping.Add(AttributeNameEnum.ImagePath, nameof(AttributeNameEnum.ImagePath));
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ImageData, nameof(AttributeNameEnum.ImageData));
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Label, nameof(AttributeNameEnum.Label));
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Help, nameof(AttributeNameEnum.Help));
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Validity, nameof(AttributeNameEnum.Validity));
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Visibility, nameof(AttributeNameEnum.Visibility));
    }
}

/// <summary>
/// Serves a single attribute for image nodes. The read path returns its result already completed,
/// and the subscribe path usually delegates to AttributeProviderHandler.
/// </summary>
public class LinkImageAttributeProvider : OutboundSubscriptionHandler, IAttributeProvider, ISubscriptionProvider
{
    private readonly IPublishHandlerFactory _publishHandlerFactory;

    /// <summary>
    /// The list passed to the base class names the one attribute this provider handles.
    /// </summary>
    public LinkImageAttributeProvider(IPublishHandlerFactory fdiAttributePublishHandlerFactory, ILogger logger, ISubscriptionManager subscriptionManager)
        : base(logger, subscriptionManager, new List<string> { "HasLink" })
    {
        // The factory is kept only for BeginSubscribe, which passes it on to
        // AttributeProviderHandler.BeginReadAttribute.
        _publishHandlerFactory = fdiAttributePublishHandlerFactory;
    }

    /// <summary>
    /// The readable set and the subscribable set are the same collection.
    /// </summary>
    public IEnumerable<string> GetReadableAttributes() { return SubscribedNames; }

    public IEnumerable<string> GetSubscribableAttributes() { return SubscribedNames; }

    /// <summary>
    /// BeginReadAttributes
    /// </summary>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        // Checks the requested names against SubscribedNames before anything is read from the
        // configuration.
        AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node, SubscribedNames);
        var results = new List<AttributeReadResult>();
        // The node must implement IImageNode, and GetHasLinkValue further casts it to
        // IConfigurationNode.
        var node = (IImageNode)internalReadSpecifier.Node;
        // Single throws unless exactly one attribute name was requested.
        var attributeResult = new AttributeReadResult { AttributeName = internalReadSpecifier.AttributeNames.Single() };
        try
        {
            var hasLink = GetHasLinkValue(internalReadSpecifier.CallContext, node);
            attributeResult.Status = new Status(null, StatusType.None, true);
            attributeResult.AttributeValue = hasLink;
        }
        catch (Exception e)
        {
            // The status stays null when the exception is not a StatusException, so the error
            // result then carries no inner status.
            Status status = null;
            if (e is StatusException statusException)
            {
                status = statusException.Status;
            }
            // The failure is reported inside the result instead of being thrown, so the call still
            // completes with one entry and a null value.
            attributeResult.Status = new Status(StatusCodes.InformationModelStatus.ConfigurationReadError, StatusType.None, status, false);
            attributeResult.AttributeValue = null;
        }
        results.Add(attributeResult);
        var completedResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        completedResult.SetAsCompleted(results, null, true);
        return completedResult;
    }

    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // The argument must be the object returned by BeginReadAttributes; any other IAsyncResult
        // makes the cast throw.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Computes HasLink by checking for a Link child and, if one exists, that child's Validity.
    /// Example: with no Link child the value is false. With a child whose Validity reads as false,
    /// the value is false. If the Validity read fails, either as a whole or for the attribute
    /// alone, the value stays true. The returned readInfo records which attributes the value came
    /// from.
    /// </summary>
    private static AttributeValueBox GetHasLinkValue(CallContext context, IConfigurationReferenceNode node)
    {
        // Asks the configuration for the children of the node's reference under the Link keyword.
        var checkStatus = ConfigurationSynchronousWrapper.TryGetChildren((IConfigurationNode)node, context, node.ConfigurationReference, AttributeKeyword.Link, out IEnumerable<Reference> links);
        bool hasLink = false;
        var readInfo = new AttributeReadInfo();
        Reference link;
        if (checkStatus.IsSuccessful)
        {
            // SingleOrDefault gives null for an empty list and throws when more than one Link
            // child exists.
            link = links.SingleOrDefault();
            hasLink = link != null;
            // Records the Link request against the image's own identifier in readInfo.
            readInfo.Add(new AttributeRequest(AttributeKeyword.Link, node.ConfigurationReference.Identifier));
        }
        else
        {
            // Raised as a StatusException so that both callers can nest the configuration status
            // in their ConfigurationReadError result.
            throw new StatusException(checkStatus, $"Unable to GetChildren for Image with Link Attribute Keyword {node.ConfigurationReference.Identifier}");
        }
        if (hasLink)
        {
            // Reads only the Validity attribute of the linked item, in the image's workspace.
            var hasLinkResult = ConfigurationSynchronousWrapper.GetAttributes(((IConfigurationNode)node).ConfigurationManager, link,
                ((IConfigurationNode)node).WorkspaceHandle, new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.Validity) }, context);
            if (hasLinkResult.Status.IsSuccessful)
            {
                // Records the link target's Validity in readInfo, and only when the outer read
                // succeeded.
                readInfo.Add(new AttributeFailure(AttributeNameEnum.Validity, link.Identifier));
                bool linkValue = true;
                var hasLinkAttr = hasLinkResult.AttributeResults.Single();
                // When the attribute-level status fails, linkValue keeps its default of true.
                if (hasLinkAttr.Status.IsSuccessful)
                {
                    // A non-bool value makes this cast throw, and the callers' catch blocks turn
                    // that into ConfigurationReadError.
                    linkValue = (bool)hasLinkAttr.Value;
                }
                hasLink = linkValue;
            }
        }
        // Packs the boolean with readInfo; BeginSubscribe uses readInfo, while BeginReadAttributes
        // uses the box as the attribute value.
        return new AttributeValueBox(hasLink, readInfo);
    }

    /// <summary>
    /// Begins reading the link of an Image with Link Attribute Type
    /// </summary>
    public IAsyncResult BeginSubscribe(INode coreNode, NodeConfiguration request, AsyncCallback callback, object state)
    {
        AsyncResult<StatusEntry> result;
        // The request carries a single attribute name, which is checked against SubscribedNames.
        AttributeProviderHandler.VisitAttributeNames(new[] { request.GetNodeAttribute() }, coreNode, SubscribedNames);
        var node = (IImageNode)coreNode;
        try
        {
            var hasLink = GetHasLinkValue(request.GetCallContext(), node);

            // On success the shared handler builds the result from readInfo, the workspace, the
            // configuration manager and the publish handler factory.
            result = AttributeProviderHandler.BeginReadAttribute(request, hasLink.ReadInfo,
                ((IConfigurationNode)node).WorkspaceHandle, ((IConfigurationNode)node).ConfigurationManager,
                _publishHandlerFactory, callback, state);
        }
        catch (Exception e)
        {
            // Either branch returns an already-completed ConfigurationReadError result. Only a
            // StatusException contributes an inner status.
            if (e is StatusException statusException)
            {
                Status status = statusException.Status;
                StatusEntry subscribeResult = AttributeProviderHandler.CreateReadResult(new Status(StatusCodes.InformationModelStatus.ConfigurationReadError, StatusType.None, status, false));
                result = new AsyncResult<StatusEntry>(callback, state);
                result.SetAsCompleted(subscribeResult, null, true);
            }
            else
            {
                StatusEntry subscribeResult = AttributeProviderHandler.CreateReadResult(new Status(StatusCodes.InformationModelStatus.ConfigurationReadError, StatusType.None, false));
                result = new AsyncResult<StatusEntry>(callback, state);
                result.SetAsCompleted(subscribeResult, null, true);
            }
        }
        return result;
    }

    /// <summary>
    /// EndSubscribe
    /// </summary>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        // The argument must be the object returned by BeginSubscribe.
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Write Image Has Link
    /// </summary>
    public IAsyncResult BeginUnsubscribe(INode coreNode, string attributeName, OperationState subscription, CallContext context,
                                            AsyncCallback callback, object state)
    {
        // Rejects any attribute name other than the ones in SubscribedNames.
        AttributeProviderHandler.CheckAttributeExists(attributeName, coreNode, SubscribedNames);
        var node = (IImageNode)coreNode;
        // Only the ids listed in the subscription are unsubscribed; no HasLink value is stored.
        var status = AttributeProviderHandler.UnsubscribeAll(((IConfigurationNode)node).ConfigurationManager, subscription.GetResponse().GetSubscriptionIds(), context);

        // Wraps the unsubscribe status so that EndUnsubscribe can return it from a result that is
        // already completed.
        StatusHolder unsubscribeResult = new StatusHolder();
        unsubscribeResult.SetStatus(status);
        var completedResult = new AsyncResult<StatusHolder>(callback, state);
        completedResult.SetAsCompleted(unsubscribeResult, null, true);
        return completedResult;
    }

    /// <summary>
    /// EndUnsubscribe
    /// </summary>
    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        // The argument must be the object returned by BeginUnsubscribe.
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }
}

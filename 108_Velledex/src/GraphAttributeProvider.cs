/*
 * Builds the "Value" attribute of a graph node and registers the same graph for subscriptions,
 * using the node's configuration item, its waveform members, their data and key points, and their
 * actions. On the read path, BeginReadAttributes calls ReadValue, which calls ReadGraphYAxis and
 * ReadWaveform and produces a GraphBinding. On the subscribe path, BeginSubscribe walks the same
 * tree with isReadAttributes set to true, so only the AttributeReadInfo entries are collected and
 * passed to AttributeProviderHandler. A single AttributeReadInfo is threaded through every helper
 * by ref, and each helper appends the requests and failure filters for the items it visits. Axis,
 * action and variable references are registered in the shared reference store before the node
 * resolves them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Data.UidModels;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using CommonStatus = Velledex.CCS.Common.Status.StatusCodes.CommonStatus;
using InformationModelStatus = Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Variable = Velledex.CCS.Configuration.Interfaces.Items.DDItem.Variable;

/// <summary>
/// Serves only the "Value" attribute, which is the same single-name list given to the base
/// subscription handler. Reads complete synchronously, and a subscription hands the collected
/// request list to AttributeProviderHandler.
/// </summary>
public class GraphAttributeProvider : OutboundSubscriptionHandler, IAttributeProvider, ISubscriptionProvider
{
    /// <summary>
    /// Removes entries from the child references of data and key points before they are turned into
    /// values.
    /// </summary>
    private readonly IReferenceFilter referenceFilter;
    /// <summary>
    /// Receives an entry for each axis, action and variable reference before the node is asked to
    /// resolve that reference by its access key string.
    /// </summary>
    private readonly IReferenceStore uidContext;
    /// <summary>
    /// Decides whether a member whose validity is false or unreadable is still included.
    /// </summary>
    private readonly IValidityRule validityRule;
    private readonly ILogger logger;
    private readonly IPublishHandlerFactory publishHandlerFactory;

    /// <summary>
    ///     Provides the value attribute of graph nodes
    /// </summary>
    public GraphAttributeProvider(IReferenceFilter referenceFilter, IReferenceStore uidContext, IValidityRule validityRule, ILogger logger, ISubscriptionManager subscriptionManager,
        IPublishHandlerFactory publishHandlerFactory)
        : base(logger, subscriptionManager, new List<string> {"Value"})
    {
        this.referenceFilter = referenceFilter;
        this.uidContext = uidContext;
        this.validityRule = validityRule;
        this.logger = logger;
        this.publishHandlerFactory = publishHandlerFactory;
    }

    /// <summary>
    /// The only attribute name accepted by read, subscribe and unsubscribe; CheckAttributeExists
    /// compares the requested name against this list.
    /// </summary>
    private readonly List<string> readableAttributes = new List<string>
    {
        "Value"
    };

    /// <summary>
    /// Returns the field list itself, so it is the same instance that GetSubscribableAttributes
    /// returns.
    /// </summary>
    public IEnumerable<string> GetReadableAttributes()
    {
        return readableAttributes;
    }

    /// <summary>
    /// These graph-level attributes are fetched in one call by ReadValue, and they match one for
    /// one the seven failure filters added by AddAttributeFilterSpecifier.
    /// </summary>
    private readonly List<AttributeSpecifier> graphReadAttributeSpecifiers = new List<AttributeSpecifier>
    {
        new AttributeSpecifier(AttributeNameEnum.Validity),
        new AttributeSpecifier(AttributeNameEnum.Label),
        new AttributeSpecifier(AttributeNameEnum.Help),
        new AttributeSpecifier(AttributeNameEnum.Height),
        new AttributeSpecifier(AttributeNameEnum.Width),
        new AttributeSpecifier(AttributeNameEnum.CycleTime),
        new AttributeSpecifier(AttributeNameEnum.Visibility)
    };

    /// <summary>
    /// Does all the work before returning, so the IAsyncResult is already complete and
    /// EndReadAttributes only unwraps it.
    /// </summary>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        // Single() requires exactly one requested attribute name; an empty or multi-name request
        // throws before any configuration access.
        AttributeProviderHandler.CheckAttributeExists(internalReadSpecifier.AttributeNames.Single(), internalReadSpecifier.Node, readableAttributes);
        var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        // A direct cast, so a node that is not an IConfigurationReferenceNode throws
        // InvalidCastException.
        var node = (IConfigurationReferenceNode) internalReadSpecifier.Node;

        // Any StatusException from ReadValue or ReadValidity is not caught here and leaves
        // BeginReadAttributes without creating a completed result.
        var value = ReadValue(node, internalReadSpecifier.CallContext);
        // The outer status is success even when parts of the graph failed; those failures are
        // carried inside the individual AttributeResult values of the binding.
        var readattributeResult = new AttributeReadResult
        {
            AttributeName = "Value",
            AttributeValue = value,
            Status = new Status(null, StatusType.Success, true)
        };
        // The list holds exactly one entry, for "Value".
        asyncResult.SetAsCompleted(new List<AttributeReadResult> {readattributeResult}, null, true);
        return asyncResult;
    }

    /// <summary>
    /// The cast fails for an IAsyncResult that was not produced by BeginReadAttributes.
    /// </summary>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        return ((AsyncResult<IEnumerable<AttributeReadResult>>) asyncResult).EndInvoke();
    }

    /// <summary>
    /// Reads the graph attributes, resolves the X axis, reads every waveform member, and pairs the
    /// resulting Graph with the AttributeReadInfo collected along the way.
    /// </summary>
    private GraphBinding ReadValue(IConfigurationReferenceNode node, CallContext context)
    {
        // If the whole attribute call fails, the read is abandoned with a StatusException.
        // Failures of individual attributes are left to ReadProperty.
        var readResponse = ConfigurationSynchronousWrapper.GetAttributes(node.ConfigurationManager, node.ConfigurationReference, node.WorkspaceHandle, graphReadAttributeSpecifiers, context);
        if (!readResponse.Status.IsSuccessful)
        {
            throw new StatusException(readResponse.Status, "Failed to fetch attributes for Graph" + node.BrowseName);
        }

        var readInfo = new AttributeReadInfo();
        // Registers the X-axis child in the reference store and returns its node id. If the graph
        // has no Axis child, it returns NotSupported instead.
        var nodeId = this.GetChildAttributeNodeId(AttributeKeyword.XAxis, node.ConfigurationReference, node, context);
        // Reading the Y axis fills readInfo with the waveform entries as a side effect, so it
        // runs before the graph-level specifiers are added.
        var yAxisValues = this.ReadGraphYAxis(node, context, ref readInfo, false);
        // The graph's own identifier keys its failure filters and its Members and XAxis requests.
        var ddItemIdentifier = node.ConfigurationReference.Identifier;
        AddAttributeFilterSpecifier(ddItemIdentifier, ref readInfo);

        // These two requests, together with the filters above, make readInfo describe the same
        // item set that BeginSubscribe builds for this graph.
        readInfo.Add(new AttributeRequest(AttributeKeyword.Members, ddItemIdentifier));
        readInfo.Add(new AttributeRequest(AttributeKeyword.XAxis, ddItemIdentifier));

        // Each ReadProperty call yields its own status, so one attribute with a bad type or a
        // failed read does not stop the others from being read.
        var validity = ReadProperty<bool>(readResponse, AttributeNameEnum.Validity);
        var label = ReadProperty<string>(readResponse, AttributeNameEnum.Label);
        var help = ReadProperty<string>(readResponse, AttributeNameEnum.Help);
        var height = ReadProperty<HeightAndWidthEnum>(readResponse, AttributeNameEnum.Height);
        var width = ReadProperty<HeightAndWidthEnum>(readResponse, AttributeNameEnum.Width);
        var cycleTime = ReadProperty<uint>(readResponse, AttributeNameEnum.CycleTime);
        var typeVariableIndexed = ReadProperty<bool>(readResponse, AttributeNameEnum.Visibility);

        // The readInfo that was built here travels with the value inside the GraphBinding.
        return new GraphBinding(new Velledex.CCS.InformationModel.Data.UidModels.Graph(nodeId, validity, label, help, height, width, cycleTime, typeVariableIndexed, yAxisValues), readInfo);
    }

    /// <summary>
    /// Resolves the single child item under keyword and returns the node id of its reference. Only
    /// the first child is used; an empty child list or a non-Axis child gives NotSupported.
    /// </summary>
    private AttributeResult<NodeId> GetChildAttributeNodeId(AttributeKeyword keyword, Reference ddItemReference, IConfigurationNode node, CallContext context)
    {
        Reference childReference = null;

        // A failed child lookup is returned as the result's status instead of being thrown.
        var result = ConfigurationSynchronousWrapper.TryGetChildren(node, context, ddItemReference, keyword, out var references);
        if (!result.IsSuccessful)
        {
            return new AttributeResult<NodeId>(result);
        }
        // FirstOrDefault gives null for an empty list, and the null-conditional switch then falls
        // to the default case.
        childReference = references.FirstOrDefault();
        switch (childReference?.DdItem)
        {
            case Axis _:
                // The identifier must implement IDdAttributeAccessIdentifier, or this cast throws.
                // The key string is used both to register the entry and to look it up again.
                var attributeAccessAsString = ((IDdAttributeAccessIdentifier) childReference.Identifier).GetAttributeAccessKeyAsString();
                var attributeAccessEntry = new AttributeAccessEntry(childReference, node.WorkspaceHandle, attributeAccessAsString);
                // The entry is added to the store first, and node.GetReference is then asked for
                // the same key string.
                uidContext.AddReference(node, attributeAccessEntry);
                var reference = node.GetReference(attributeAccessAsString, context);
                return new AttributeResult<NodeId>(reference.Target.NodeId);
            default:
                // Covers both a missing child and a child of another item type.
                return new AttributeResult<NodeId>(new Status(CommonStatus.NotSupported, StatusType.Success, false));
        }
    }

    /// <summary>
    /// Walks the graph's Members children. With isReadAttributes false, it returns one result per
    /// waveform that is read. With true, it only adds each waveform's specifiers to readInfo, and
    /// the returned list then holds only entries for unsupported children.
    /// </summary>
    private AttributeResult<IEnumerable<AttributeResult<Waveform>>> ReadGraphYAxis(IConfigurationReferenceNode node, CallContext context, ref AttributeReadInfo readInfo,
        bool isReadAttributes)
    {
        List<AttributeResult<Waveform>> members;
        // If the member lookup fails, the failure is returned and readInfo gains no member
        // entries.
        var getMembersStatus = ConfigurationSynchronousWrapper.TryGetChildren(node, context, node.ConfigurationReference, AttributeKeyword.Members, out var resultReferences);
        if (!getMembersStatus.IsSuccessful)
        {
            return new AttributeResult<IEnumerable<AttributeResult<Waveform>>>(getMembersStatus);
        }
        // The list is created only after a successful lookup; a graph with no members yields a
        // successful, empty list.
        members = new List<AttributeResult<Waveform>>();
        foreach (var memberReference in resultReferences)
        {
            switch (memberReference.DdItem)
            {
                case WaveForm _:
                    // The validity filter is added for every waveform before its validity is read,
                    // including waveforms that are then left out.
                    readInfo.Add(new AttributeFailure(AttributeNameEnum.Validity, memberReference.Identifier));
                    var waveformValidity = ReadValidity(node, memberReference, context);
                    // A waveform is included when it reads as valid, or when the validity rule
                    // allows invalid items of this type. Example: a validity read that fails with
                    // a non-successful attribute status still includes the waveform only if
                    // ShouldAddInvalidItems returns true.
                    if ((waveformValidity.Status.IsSuccessful && waveformValidity.AttributeValue) || validityRule.ShouldAddInvalidItems(memberReference.DdItem))
                    {
                        // In subscribe mode no Waveform object is built; only the attribute and
                        // child requests are collected.
                        if (isReadAttributes)
                        {
                            AddWaveformReferenceSpecifiers(memberReference, node, context, ref readInfo);
                        }
                        else
                        {
                            members.Add(ReadWaveform(waveformValidity, memberReference, node, context, ref readInfo));
                        }
                    }
                    break;
                // A child that is not a waveform still occupies a slot, as a NotSupported result,
                // and a warning naming its item type is logged with the node attached.
                default:
                    var status = new Status(InformationModelStatus.NotSupported, StatusType.Success, false);
                    members.Add(new AttributeResult<Waveform>(status));
                    var logEntry = new LogEntry($"Graph unsupported child DdItem {memberReference.DdItem.GetType()} found for Graph {node.BrowseName} ", new List<string> {"General", "Information Model"},
                        null, TraceEventType.Warning);
                    logEntry.ExtendedProperties.Add("Node", node);
                    logger.Log(logEntry);
                    break;
            }
        }
        // Members that were left out by the validity check leave no entry, so the count can be
        // smaller than the number of children.
        return new AttributeResult<IEnumerable<AttributeResult<Waveform>>>(members);
    }

    /// <summary>
    /// Builds one Waveform from its attributes, its member-reference texts, its Y axis, its data
    /// and key points, and its three action lists, and adds each part's requests to readInfo.
    /// </summary>
    private AttributeResult<Waveform> ReadWaveform(AttributeResult<bool> validity, Reference resultMemberReference, IConfigurationReferenceNode node,
        CallContext context, ref AttributeReadInfo readInfo)
    {
        // Every attribute read below must appear in waveFormAttributeSpecifiers. ItemId is
        // requested there but has no filter entry in AddWaveformAttributeFilterSpecifier.
        var response = ConfigurationSynchronousWrapper.GetAttributes(node.ConfigurationManager, resultMemberReference, node.WorkspaceHandle, waveFormAttributeSpecifiers, context);
        // A failure of the whole attribute call returns only that status, and then none of the
        // child requests are added for this waveform.
        if (!response.Status.IsSuccessful)
        {
            return new AttributeResult<Waveform>(response.Status);
        }

        // The failure filters are added only after the attribute call succeeds.
        AddWaveformAttributeFilterSpecifier(resultMemberReference, ref readInfo);
        var label = ReadProperty<string>(response, AttributeNameEnum.Label);
        var help = ReadProperty<string>(response, AttributeNameEnum.Help);
        var protectedWaveform = ReadProperty<bool>(response, AttributeNameEnum.Emphasis);
        var lineType = ReadProperty<LineTypeEnum>(response, AttributeNameEnum.LineType);
        var type = ReadProperty<WaveFormTypeEnum>(response, AttributeNameEnum.WaveFormType);
        var emphasis = ReadProperty<uint>(response, AttributeNameEnum.NumberOfPoints);
        var lineColor = ReadProperty<uint>(response, AttributeNameEnum.LineColor);
        var handling = ReadProperty<AttributeHandlingEnum>(response, AttributeNameEnum.Handling);
        var keyPt = ReadProperty<uint>(response, AttributeNameEnum.ItemId);
        var type_Var_indexed = ReadProperty<bool>(response, AttributeNameEnum.Visibility);
        var xValues = ReadProperty<object>(response, AttributeNameEnum.XIncrement);
        var yValues = ReadProperty<object>(response, AttributeNameEnum.XInitial);

        // These three texts come from the reference itself, not from the attribute call. They are
        // NotSupported when the reference is not a MemberReference.
        var enumListTag = GetEmumListMemberReferenceName(resultMemberReference);
        var enumListDescription = GetEmumListMemberReferenceDescription(resultMemberReference);
        var enumListHelp = GetEmumListMemberHelpReference(resultMemberReference);
        var waveformidentifier = resultMemberReference.Identifier;
        // The request is added before the axis lookup, so it is in readInfo even when the waveform
        // has no Axis child.
        readInfo.Add(new AttributeRequest(AttributeKeyword.YAxis, waveformidentifier));
        // The Y axis resolves like the graph's X axis, including registration in the reference
        // store.
        var yAxis = this.GetChildAttributeNodeId(AttributeKeyword.YAxis, resultMemberReference, node, context);
        // The waveform type decides which data points exist: Yt and Horizontal skip X values, and
        // Vertical skips Y values.
        var xValuePoints = this.ReadWaveformXValues(resultMemberReference, node, context, type, false, ref readInfo);
        var yValuePoints = this.ReadWaveformYValues(resultMemberReference, node, context, type, false, ref readInfo);
        // Key points are requested and read whatever the waveform type is.
        readInfo.Add(new AttributeRequest(AttributeKeyword.KeyPointsXValues, waveformidentifier));
        readInfo.Add(new AttributeRequest(AttributeKeyword.KeyPointsYValues, waveformidentifier));
        var keyPointsXValues = this.GetWaveformChildWaveformPoints(AttributeKeyword.KeyPointsXValues, resultMemberReference, node, context, ref readInfo, false);
        var keyPointsYValues = this.GetWaveformChildWaveformPoints(AttributeKeyword.KeyPointsYValues, resultMemberReference, node, context, ref readInfo, false);
        // The three action kinds follow the same pattern: a request per keyword, then one node id
        // per included action child.
        readInfo.Add(new AttributeRequest(AttributeKeyword.RefreshActions, waveformidentifier));
        readInfo.Add(new AttributeRequest(AttributeKeyword.InitActions, waveformidentifier));
        readInfo.Add(new AttributeRequest(AttributeKeyword.ExitActions, waveformidentifier));
        var refreshActions = this.GetActionReferences(AttributeKeyword.RefreshActions, ActionTypeEnum.RefreshActions, resultMemberReference, node, context, ref readInfo, false);
        var initActions = this.GetActionReferences(AttributeKeyword.InitActions, ActionTypeEnum.InitActions, resultMemberReference, node, context, ref readInfo, false);
        var exitActions = this.GetActionReferences(AttributeKeyword.ExitActions, ActionTypeEnum.ExitActions, resultMemberReference, node, context, ref readInfo, false);
        var waveForm = new Waveform(validity, label, help, handling, protectedWaveform, lineType, type, lineColor, emphasis, keyPt,
            yValues, xValues, enumListTag, enumListHelp, enumListDescription, type_Var_indexed, yAxis, xValuePoints,
            yValuePoints, keyPointsXValues, keyPointsYValues, initActions, refreshActions, exitActions);

        return new AttributeResult<Waveform>(waveForm);
    }

    /// <summary>
    /// Returns NotSupported without any lookup for Yt and Horizontal waveforms. Otherwise it adds
    /// the DataPointsXValues request and reads those children.
    /// </summary>
    private AttributeResult<IEnumerable<AttributeResult<IXyValue>>> ReadWaveformXValues(Reference waveformReference, IConfigurationReferenceNode node,
        CallContext context, AttributeResult<WaveFormTypeEnum> waveformType, bool isReadAttributes, ref AttributeReadInfo readInfo)
    {
        // When the type read failed, the condition is false and the X values are still requested.
        // Example: a WaveFormType returned as an unexpected type becomes CheckLogs in
        // ReadProperty, and X points are read anyway.
        if (waveformType.Status.IsSuccessful &&
            (waveformType.AttributeValue == WaveFormTypeEnum.Yt || waveformType.AttributeValue == WaveFormTypeEnum.Horizontal))
        {
            return new AttributeResult<IEnumerable<AttributeResult<IXyValue>>>(new Status(CommonStatus.NotSupported, StatusType.Success, false));
        }
        // The request is added only on the path that actually reads the children, so skipped types
        // leave no DataPointsXValues entry.
        readInfo.Add(new AttributeRequest(AttributeKeyword.DataPointsXValues, waveformReference.Identifier));
        return this.GetWaveformChildWaveformPoints(AttributeKeyword.DataPointsXValues, waveformReference, node, context, ref readInfo, isReadAttributes);
    }

    /// <summary>
    /// The Y-side counterpart: only a successfully read Vertical type skips the DataPointsYValues
    /// request and lookup.
    /// </summary>
    private AttributeResult<IEnumerable<AttributeResult<IXyValue>>> ReadWaveformYValues(Reference waveformReference, IConfigurationReferenceNode node,
        CallContext context, AttributeResult<WaveFormTypeEnum> waveformType, bool isReadAttributes, ref AttributeReadInfo readInfo)
    {
        // For example, a Horizontal waveform passes this check, so its Y points are read even
        // though its X points were skipped.
        if (waveformType.Status.IsSuccessful && waveformType.AttributeValue == WaveFormTypeEnum.Vertical)
        {
            return new AttributeResult<IEnumerable<AttributeResult<IXyValue>>>(new Status(CommonStatus.NotSupported, StatusType.Success, false));
        }
        readInfo.Add(new AttributeRequest(AttributeKeyword.DataPointsYValues, waveformReference.Identifier));
        return this.GetWaveformChildWaveformPoints(AttributeKeyword.DataPointsYValues, waveformReference, node, context, ref readInfo, isReadAttributes);
    }

    /// <summary>
    /// Turns the children under keyword into point values. Variables become references to variable
    /// nodes, constants are wrapped directly, and any other item becomes a NotSupported entry.
    /// </summary>
    private AttributeResult<IEnumerable<AttributeResult<IXyValue>>> GetWaveformChildWaveformPoints(AttributeKeyword keyword, Reference waveformReference,
        IConfigurationReferenceNode node, CallContext context, ref AttributeReadInfo readInfo, bool isReadAttributes)
    {
        List<AttributeResult<IXyValue>> values;
        // The result list exists before the status check, but on failure only the status is
        // returned.
        var result = ConfigurationSynchronousWrapper.TryGetChildren(node, context, waveformReference, keyword, out var resultReferences);
        values = new List<AttributeResult<IXyValue>>();
        if (!result.IsSuccessful)
        {
            return new AttributeResult<IEnumerable<AttributeResult<IXyValue>>>(result);
        }
        // The filter runs after a successful lookup and before any child is examined, so removed
        // children add nothing to readInfo.
        resultReferences = referenceFilter.FilterReferences(resultReferences, node, context);
        foreach (var resultChildReference in resultReferences)
        {
            switch (resultChildReference.DdItem)
            {
                // Only variables go through the validity check and are added as references into
                // the information model.
                case Variable _:
                    // The validity filter is added in both modes, so a subscription watches a
                    // variable's validity even though nothing is read now.
                    readInfo.Add(new AttributeFailure(AttributeNameEnum.Validity, resultChildReference.Identifier));
                    // In subscribe mode the validity read and the reference creation are both
                    // skipped.
                    if (!isReadAttributes)
                    {
                        var validity = ReadValidity(node, resultChildReference, context);
                        if ((validity.Status.IsSuccessful && validity.AttributeValue) || validityRule.ShouldAddInvalidItems(resultChildReference.DdItem))
                        {
                            values.Add(GetVariableReference(resultChildReference, node, context));
                        }
                    }
                    break;
                // A constant needs no validity check and adds nothing to readInfo. It is added in
                // both modes, although subscribe callers discard the list.
                case ConstantItem _:
                    values.Add(new AttributeResult<IXyValue>(new Constant(((ConstantItem) resultChildReference.DdItem).Value)));
                    break;
                // Unsupported children keep their place in the list as NotSupported results.
                default:
                    values.Add(new AttributeResult<IXyValue>(new Status(InformationModelStatus.NotSupported, StatusType.Success, false)));
                    break;
            }
        }
        return new AttributeResult<IEnumerable<AttributeResult<IXyValue>>>(values);
    }

    /// <summary>
    /// Resolves the action children under keyword into node ids. Each included action is registered
    /// in the reference store as an AccessKeyItem that carries actionTypeEnum, and is then looked
    /// up by its key string.
    /// </summary>
    private AttributeResult<IEnumerable<AttributeResult<NodeId>>> GetActionReferences(AttributeKeyword keyword, ActionTypeEnum actionTypeEnum,
        Reference waveformReference, IConfigurationNode node, CallContext context, ref AttributeReadInfo readInfo, bool isReadAttributes)
    {
        List<AttributeResult<NodeId>> values;
        var result = ConfigurationSynchronousWrapper.TryGetChildren(node, context, waveformReference, keyword, out var resultReferences);
        values = new List<AttributeResult<NodeId>>();
        if (!result.IsSuccessful)
        {
            return new AttributeResult<IEnumerable<AttributeResult<NodeId>>>(result);
        }

        // Unlike point children, action references are not passed through the reference filter.
        foreach (var resultChildReference in resultReferences)
        {
            // Every action child gets a validity filter, whether or not it is included afterwards.
            readInfo.Add(new AttributeFailure(AttributeNameEnum.Validity, resultChildReference.Identifier));
            if (!isReadAttributes)
            {
                var validity = ReadValidity(node, resultChildReference, context);
                if ((validity.Status.IsSuccessful && validity.AttributeValue) || validityRule.ShouldAddInvalidItems(resultChildReference.DdItem))
                {
                    // The identifier must implement IDdAttributeAccessIdentifier; the same key
                    // string is registered and then looked up.
                    var attributeAccessAsString = ((IDdAttributeAccessIdentifier) resultChildReference.Identifier).GetAttributeAccessKeyAsString();
                    var accessKeyItem = new AccessKeyItem(attributeAccessAsString, resultChildReference, actionTypeEnum);
                    // The entry is stored before node.GetReference is called with the matching key
                    // string.
                    uidContext.AddReference(node, accessKeyItem);
                    var actionReference = node.GetReference(attributeAccessAsString, context);
                    values.Add(new AttributeResult<NodeId>(actionReference.Target.NodeId));
                }
            }
        }
        return new AttributeResult<IEnumerable<AttributeResult<NodeId>>>(values);
    }

    /// <summary>
    /// Reads the variable's Type, builds the reference information for a variable node, registers a
    /// MemberReferenceItem, and inserts the reference under this node. It returns the target node
    /// id paired with the type.
    /// </summary>
    private AttributeResult<IXyValue> GetVariableReference(Reference variableReference, IConfigurationNode node, CallContext context)
    {
        var variableIdentifier = ((IDdAttributeAccessIdentifier) variableReference.Identifier).GetAttributeAccessKeyAsString();
        // Only the Type attribute is requested, because the reference builder needs the variable
        // type.
        var readAttributes = ConfigurationSynchronousWrapper.GetAttributes(node.ConfigurationManager, variableReference, node.WorkspaceHandle,
            new List<AttributeSpecifier> {new AttributeSpecifier(AttributeNameEnum.Type)}, context);
        if (!readAttributes.Status.IsSuccessful)
        {
            return new AttributeResult<IXyValue>(readAttributes.Status);
        }
        // First throws InvalidOperationException if the response has no Type entry.
        var attribute = readAttributes.AttributeResults.First(a => a.AttributeName == AttributeNameEnum.Type);
        if (!attribute.Status.IsSuccessful)
        {
            return new AttributeResult<IXyValue>(attribute.Status);
        }
        // Unboxing succeeds only if the boxed value is this enum or its underlying integral type;
        // any other type throws InvalidCastException.
        var variableType = (VariableTypeEnum) attribute.Value;
        // The three false flags and HasComponentPrivate are passed as they are, and the call's
        // success decides the result.
        var result = VariableReferenceProviderUtility.TryBuildVariableReference(variableReference,
            node.ConfigurationManager, node.AccessControlNode, node.WorkspaceHandle,
            variableIdentifier, false, false, false, typeof(HasComponentPrivate), variableType, out var referenceInfo);
        // On failure nothing is registered or inserted, and the builder's status is returned.
        switch (result.IsSuccessful)
        {
            case true:
                var physicalReference = new MemberReferenceItem(variableIdentifier, variableReference, node.WorkspaceHandle);
                uidContext.AddReference(node, physicalReference);
                // The inserted reference's target id is the value exposed for this point.
                var variableRefNodeId = node.InsertReference(referenceInfo).Target.NodeId;
                var variableResult =
                    new Velledex.CCS.InformationModel.Data.UidModels.Variable(variableRefNodeId, variableType);
                return new AttributeResult<IXyValue>(variableResult);
            default:
                return new AttributeResult<IXyValue>(result);
        }
    }

    /// <summary>
    /// Unlike most reads here, a failed validity request throws rather than returning a status.
    /// This aborts the whole graph read, or in BeginSubscribe it is turned into a CheckLogs
    /// result.
    /// </summary>
    private AttributeResult<bool> ReadValidity(IConfigurationNode node, Reference validityReference, CallContext context)
    {
        var readRequest = new List<AttributeSpecifier> {new AttributeSpecifier(AttributeNameEnum.Validity)};
        var response = ConfigurationSynchronousWrapper.GetAttributes(node.ConfigurationManager, validityReference, node.WorkspaceHandle, readRequest, context);
        if (!response.Status.IsSuccessful)
        {
            throw new StatusException(response.Status, "Failed to fetch validity for Graph" + node.BrowseName);
        }
        return ReadProperty<bool>(response, AttributeNameEnum.Validity);
    }

    /// <summary>
    /// Extracts one attribute from a GetAttributes response as an AttributeResult of T, keeping the
    /// attribute's own status on failure and leaving AttributeValue at its default.
    /// </summary>
    private AttributeResult<T> ReadProperty<T>(GetAttributesResult result, AttributeNameEnum attribute)
    {
        // Single throws if the attribute is missing from the response or listed twice, so the
        // attribute must have been in the specifier list of the call.
        var attributeResponse = result.AttributeResults.Single(a => a.AttributeName == attribute);
        var attributeResult = new AttributeResult<T> {Status = attributeResponse.Status};
        // Only a successful status is inspected further; a failed one is returned with its
        // original status.
        switch (attributeResult.Status.IsSuccessful)
        {
            case true:
                // A successful status whose value is not a T is turned into a CheckLogs failure,
                // so callers see a failed attribute rather than an invalid cast. A null value also
                // fails the type pattern and is reported the same way.
                switch (attributeResponse.Value)
                {
                    case T value:
                        // Example: a boxed bool true read as ReadProperty<bool> matches here,
                        // while a boxed int 1 falls to the default branch and becomes CheckLogs.
                        attributeResult.AttributeValue = (T) attributeResponse.Value;
                        break;
                    default:
                        attributeResult.Status = new Status(InformationModelStatus.CheckLogs, StatusType.Success, false);
                        var logEntry = new LogEntry($"Type not supported for Graph Attribute {attribute} : Type {attributeResponse.Value?.GetType()}",
                            new List<string> {"General", "Information Model"}, null,
                            TraceEventType.Warning);
                        logger.Log(logEntry);
                        break;
                }
                break;
        }
        return attributeResult;
    }

    /// <summary>
    /// Returns the member name of a MemberReference. A null or empty name, or any other reference
    /// type, gives NotSupported.
    /// </summary>
    private AttributeResult<string> GetEmumListMemberReferenceName(Reference reference)
    {
        var memberReference = reference as MemberReference;
        if (memberReference == null || string.IsNullOrEmpty(memberReference.MemberName))
        {
            return new AttributeResult<string>(new Status(CommonStatus.NotSupported, StatusType.Success, false));
        }
        return new AttributeResult<string>(memberReference.MemberName);
    }

    /// <summary>
    /// Uses the help text only when it is defined; an undefined value, or a reference that is not a
    /// MemberReference, gives NotSupported.
    /// </summary>
    private AttributeResult<string> GetEmumListMemberHelpReference(Reference reference)
    {
        var memberReference = reference as MemberReference;
        if (memberReference == null || !memberReference.MemberHelp.IsDefined)
        {
            return new AttributeResult<string>(new Status(CommonStatus.NotSupported, StatusType.Success, false));
        }
        return new AttributeResult<string>(memberReference.MemberHelp.Value);
    }

    /// <summary>
    /// Follows the same rule as the help text, applied to the member description.
    /// </summary>
    private AttributeResult<string> GetEmumListMemberReferenceDescription(Reference reference)
    {
        var memberReference = reference as MemberReference;
        if (memberReference == null || !memberReference.MemberDescription.IsDefined)
        {
            return new AttributeResult<string>(new Status(CommonStatus.NotSupported, StatusType.Success, false));
        }
        return new AttributeResult<string>(memberReference.MemberDescription.Value);
    }

    /// <summary>
    /// Adds one failure filter per graph attribute, matching graphReadAttributeSpecifiers, and keys
    /// all of them by the graph's identifier. The read and subscribe paths both call it.
    /// </summary>
    private static void AddAttributeFilterSpecifier(DdItemReferenceIdentifier ddItemIdentifier, ref AttributeReadInfo readInfo)
    {
        readInfo.Add(new AttributeFailure(AttributeNameEnum.Validity, ddItemIdentifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.Label, ddItemIdentifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.Help, ddItemIdentifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.Height, ddItemIdentifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.Width, ddItemIdentifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.CycleTime, ddItemIdentifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.Visibility, ddItemIdentifier));
    }

    /// <summary>
    /// Adds the waveform-level failure filters keyed by the waveform's identifier. ReadWaveform and
    /// AddWaveformReferenceSpecifiers both use it, so the read and subscribe paths register the
    /// same set.
    /// </summary>
    private static void AddWaveformAttributeFilterSpecifier(Reference reference, ref AttributeReadInfo readInfo)
    {
        readInfo.Add(new AttributeFailure(AttributeNameEnum.Label, reference.Identifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.Help, reference.Identifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.Emphasis, reference.Identifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.LineType, reference.Identifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.WaveFormType, reference.Identifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.NumberOfPoints, reference.Identifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.LineColor, reference.Identifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.Handling, reference.Identifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.Visibility, reference.Identifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.XIncrement, reference.Identifier));
        readInfo.Add(new AttributeFailure(AttributeNameEnum.XInitial, reference.Identifier));
    }

    /// <summary>
    /// Collects a waveform's subscription entries without building a Waveform. It follows the same
    /// steps and order as ReadWaveform, but every helper runs with isReadAttributes set to true and
    /// their results are discarded.
    /// </summary>
    private void AddWaveformReferenceSpecifiers(Reference waveformReference, IConfigurationReferenceNode node, CallContext context, ref AttributeReadInfo readInfo)
    {
        var response = ConfigurationSynchronousWrapper.GetAttributes(node.ConfigurationManager, waveformReference, node.WorkspaceHandle,
            new List<AttributeSpecifier> {new AttributeSpecifier(AttributeNameEnum.WaveFormType)}, context);
        // Here a failed type read throws, and BeginSubscribe turns this into a completed
        // CheckLogs result.
        if (!response.Status.IsSuccessful)
        {
            throw new StatusException(response.Status);
        }
        // Only the type is needed here, because it decides which data-point requests
        // ReadWaveformXValues and ReadWaveformYValues add.
        var waveformType = ReadProperty<WaveFormTypeEnum>(response, AttributeNameEnum.WaveFormType);
        // Unlike ReadWaveform, this path neither resolves nor registers the Y axis; it only adds
        // its request.
        AddWaveformAttributeFilterSpecifier(waveformReference, ref readInfo);
        var waveformidentifier = waveformReference.Identifier;
        readInfo.Add(new AttributeRequest(AttributeKeyword.YAxis, waveformidentifier));
        // These calls still perform the child lookups, so a failed lookup just leaves out that
        // request group.
        this.ReadWaveformXValues(waveformReference, node, context, waveformType, true, ref readInfo);
        this.ReadWaveformYValues(waveformReference, node, context, waveformType, true, ref readInfo);
        readInfo.Add(new AttributeRequest(AttributeKeyword.KeyPointsXValues, waveformidentifier));
        readInfo.Add(new AttributeRequest(AttributeKeyword.KeyPointsYValues, waveformidentifier));
        // With true, variable points only add validity filters; constants and unsupported children
        // are still evaluated and then discarded.
        this.GetWaveformChildWaveformPoints(AttributeKeyword.KeyPointsXValues, waveformReference, node, context, ref readInfo, true);
        this.GetWaveformChildWaveformPoints(AttributeKeyword.KeyPointsYValues, waveformReference, node, context, ref readInfo, true);
        readInfo.Add(new AttributeRequest(AttributeKeyword.RefreshActions, waveformidentifier));
        readInfo.Add(new AttributeRequest(AttributeKeyword.InitActions, waveformidentifier));
        readInfo.Add(new AttributeRequest(AttributeKeyword.ExitActions, waveformidentifier));
        // With true, action children add validity filters but are neither registered nor resolved.
        this.GetActionReferences(AttributeKeyword.RefreshActions, ActionTypeEnum.RefreshActions, waveformReference, node, context, ref readInfo, true);
        this.GetActionReferences(AttributeKeyword.InitActions, ActionTypeEnum.InitActions, waveformReference, node, context, ref readInfo, true);
        this.GetActionReferences(AttributeKeyword.ExitActions, ActionTypeEnum.ExitActions, waveformReference, node, context, ref readInfo, true);
    }

    /// <summary>
    /// Subscriptions accept the same single attribute name as reads.
    /// </summary>
    public IEnumerable<string> GetSubscribableAttributes()
    {
        return readableAttributes;
    }

    /// <summary>
    /// Builds the subscription's read info for the graph and starts the read through
    /// AttributeProviderHandler. If any step throws, it returns an already completed CheckLogs
    /// result instead of throwing.
    /// </summary>
    public IAsyncResult BeginSubscribe(INode instance, NodeConfiguration request,
        AsyncCallback callback, object state)
    {
        AsyncResult<StatusEntry> asyncResult;
        try
        {
            // An unknown attribute name is caught below and reported as CheckLogs, unlike in
            // BeginReadAttributes.
            AttributeProviderHandler.CheckAttributeExists(request.GetNodeAttribute(), instance, readableAttributes);
            var node = (IConfigurationReferenceNode) instance;
            var ddItemIdentifier = node.ConfigurationReference.Identifier;
            var readInfo = new AttributeReadInfo();

            // Waveforms contribute only their request and filter entries; the returned members are
            // ignored.
            ReadGraphYAxis(node, request.GetCallContext(), ref readInfo, true);

            // The graph's own filters and requests are added after the members, in the same order
            // as ReadValue.
            AddAttributeFilterSpecifier(ddItemIdentifier, ref readInfo);

            readInfo.Add(new AttributeRequest(AttributeKeyword.Members, ddItemIdentifier));
            readInfo.Add(new AttributeRequest(AttributeKeyword.XAxis, ddItemIdentifier));

            // The handler receives the collected readInfo together with the publish handler
            // factory; its returned result becomes this method's result.
            asyncResult = AttributeProviderHandler.BeginReadAttribute(request, readInfo, node.WorkspaceHandle, node.ConfigurationManager,
                publishHandlerFactory, callback, state);
        }
        catch (Exception error)
        {
            // A StatusException carries a status that is nested into the CheckLogs result; any
            // other exception yields a plain CheckLogs status.
            var statusException = error as StatusException;

            // Both branches report CheckLogs at the outer level, so callers always see the same
            // code and look in the nested status for the cause.
            var result = statusException == null
                ? AttributeProviderHandler.CreateReadResult(
                    new Status(InformationModelStatus.CheckLogs, StatusType.Success, false))
                : AttributeProviderHandler.CreateReadResult(
                    new Status(InformationModelStatus.CheckLogs, StatusType.Success, statusException.Status, false));

            asyncResult = new AsyncResult<StatusEntry>(callback, state);
            asyncResult.SetAsCompleted(result, null, true);
        }
        return asyncResult;
    }

    /// <summary>
    /// Expects an IAsyncResult created by BeginSubscribe, either by the handler or by the error
    /// path above.
    /// </summary>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusEntry>) asyncResult).EndInvoke();
    }

    /// <summary>
    /// Cancels every subscription id recorded in the response of the original request, and
    /// completes before returning.
    /// </summary>
    public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState request, CallContext context, AsyncCallback callback, object state)
    {
        AttributeProviderHandler.CheckAttributeExists(attributeName, node, readableAttributes);
        // The node must be an IConfigurationNode, because its configuration manager performs the
        // unsubscribe; a wrong attribute name throws before this point.
        var status = AttributeProviderHandler.UnsubscribeAll(((IConfigurationNode) node).ConfigurationManager, request.GetResponse().GetSubscriptionIds(), context);
        var unsubscribeResult = new StatusHolder();
        unsubscribeResult.SetStatus(status);
        var asyncResult = new AsyncResult<StatusHolder>(callback, state);
        asyncResult.SetAsCompleted(unsubscribeResult, null, true);
        return asyncResult;
    }

    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusHolder>) asyncResult).EndInvoke();
    }

    /// <summary>
    /// Fetched in one call for each waveform by ReadWaveform. ReadProperty's Single lookup requires
    /// every attribute read there to appear in this list.
    /// </summary>
    private readonly List<AttributeSpecifier> waveFormAttributeSpecifiers = new List<AttributeSpecifier>
    {
        new AttributeSpecifier(AttributeNameEnum.Label),
        new AttributeSpecifier(AttributeNameEnum.Help),
        new AttributeSpecifier(AttributeNameEnum.Emphasis),
        new AttributeSpecifier(AttributeNameEnum.LineType),
        new AttributeSpecifier(AttributeNameEnum.WaveFormType),
        new AttributeSpecifier(AttributeNameEnum.NumberOfPoints),
        new AttributeSpecifier(AttributeNameEnum.LineColor),
        new AttributeSpecifier(AttributeNameEnum.Handling),
        new AttributeSpecifier(AttributeNameEnum.XIncrement),
        new AttributeSpecifier(AttributeNameEnum.XInitial),
        new AttributeSpecifier(AttributeNameEnum.ItemId),
        new AttributeSpecifier(AttributeNameEnum.Visibility)
    };

}

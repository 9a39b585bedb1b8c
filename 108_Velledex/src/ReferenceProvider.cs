/*
 * Resolves the children of a configuration-backed browse node into ReferenceInfo objects, either
 * one child looked up by browse name or all children passed through a filter. Both paths first
 * choose an attribute keyword (Items, Elements or Members) from the source node's resolved item
 * type, then read that child's references. Each reference is kept only if the runtime type of its
 * dd item is a key in the node-type map. BuildReferenceInfo then builds the reference info with
 * the configuration utility that fits that kind of item. Element references are named
 * "name_index", and lookup by name uses the same rule, so both paths agree on names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Items = Velledex.CCS.Configuration.Interfaces.Items;
using ReferenceIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier;

/// <summary>
/// Contains the methods how a reference is retrieved for the Dd Configuration
/// depending on the node where the browse operation started
/// </summary>
public class ReferenceProvider : IReferenceProvider
{
    /// <summary>
    /// A dictionary, which maps the dd item type to the node type.
    /// </summary>
    private readonly IDictionary<Type, NodeType> nodeTypesByDdItemType;

    /// <summary>
    /// Keys are matched by the exact runtime type from GetType, so a subclass of a listed item type
    /// is not found. Menu, Record, Collection, ValueArray and List all map to a functional group
    /// reached via Organizes, Variable maps to a VariableNode via HasComponent, and Action maps to
    /// a UserActionNode via HasComponentPrivate.
    /// </summary>
    public ReferenceProvider()
    {
        this.nodeTypesByDdItemType = new Dictionary<Type, NodeType>
        {
            {typeof (Menu), new NodeType(typeof (FunctionalGroupType), typeof (FunctionalGroupNode), typeof (Organizes))},
            {typeof (Record), new NodeType(typeof (FunctionalGroupType), typeof (FunctionalGroupNode), typeof (Organizes))},
            {typeof (Collection), new NodeType(typeof (FunctionalGroupType), typeof (FunctionalGroupNode), typeof (Organizes))},
            {typeof (ValueArray), new NodeType(typeof (FunctionalGroupType), typeof (FunctionalGroupNode), typeof (Organizes))},
            {typeof (Items.DDItem.List), new NodeType(typeof (FunctionalGroupType), typeof (FunctionalGroupNode), typeof (Organizes))},
            {typeof (Variable), new NodeType(typeof (VariableType), typeof (VariableNode), typeof (HasComponent))},
            {typeof (Items.DDItem.Action), new NodeType(typeof (ActionType), typeof (UserActionNode), typeof (HasComponentPrivate))}
        };
    }

    /// <inheritdoc />
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        NodeType nodeType;
        validRefInfo = null;

        // The cast throws InvalidCastException if sourceNode does not implement
        // IConfigurationReferenceNode; the later cast to IConfigurationNode throws in the same
        // way.
        var configurationNode = (IConfigurationReferenceNode)sourceNode;

        // A failed lookup, such as ReferenceNotFound, is returned unchanged and validRefInfo stays
        // null.
        var status = FindReference(configurationNode, targetBrowseName, callContext, out Items.Reference.Reference reference);
        if (!status.IsSuccessful) return status;

        // A reference that was found but whose item type has no map entry is reported as
        // InterfaceNotImplemented rather than as not found.
        if (!(this.nodeTypesByDdItemType.TryGetValue(reference.DdItem.GetType(), out nodeType))) return new Status(StatusCodes.InformationModelStatus.InterfaceNotImplemented);

        // For a Variable this can throw StatusException if its VariableType attribute cannot be
        // read.
        validRefInfo = BuildReferenceInfo((IConfigurationNode)configurationNode, reference, callContext, nodeType);

        return status;
    }

    /// <inheritdoc />
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var referenceInfos = new List<ReferenceInfo>();
        var sourceIded = (IConfigurationReferenceNode) sourceNode;
        // Nodes that are not functional groups, and group item types not listed below, browse
        // their items. This choice must match the one in FindReference, so that lookup
        // by name and listing see the same children.
        var attributeKeyword = AttributeKeyword.Items;
        var functionalGroupNode = sourceNode as FunctionalGroupNode;

        // Only functional group nodes change the keyword; for any other node, or an item type not
        // listed in the switch, Items is used.
        if (functionalGroupNode != null)
        {
            switch (functionalGroupNode.ConfigurationReference.Identifier.ResolvedItemType)
            {
                case ReferenceIdentifier.ItemTypeEnum.ValueArray:
                case ReferenceIdentifier.ItemTypeEnum.ItemArray:
                case ReferenceIdentifier.ItemTypeEnum.ReferenceArray:
                case ReferenceIdentifier.ItemTypeEnum.List:
                    attributeKeyword = AttributeKeyword.Elements;
                    break;

                case ReferenceIdentifier.ItemTypeEnum.Collection:
                case ReferenceIdentifier.ItemTypeEnum.Record:
                case ReferenceIdentifier.ItemTypeEnum.ParameterList:
                case ReferenceIdentifier.ItemTypeEnum.File:
                    attributeKeyword = AttributeKeyword.Members;
                    break;
            }
        }

        // Cast throws if any child reference is not an Items.Reference.Reference.
        var references = ConfigurationReferenceProviderUtility.GetChildrenReferences(sourceIded, attributeKeyword, callContext).Cast<Items.Reference.Reference>();
        var enumerator = references.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                var reference = enumerator.Current;
                var type = reference.DdItem.GetType();
                NodeType nodeType;

                // Children whose dd item type has no map entry are skipped without an error,
                // whereas TryGetReferenceInfo reports them as InterfaceNotImplemented.
                if (!this.nodeTypesByDdItemType.TryGetValue(type, out nodeType)) continue;

                var validRefInfo = BuildReferenceInfo((IConfigurationNode) sourceIded, reference, callContext, nodeType);
                if (validRefInfo == null)
                    continue;

                // The filter sees the fully built info, so it can test browse name and node type;
                // a null filter would throw here.
                if (!filter.Validate(validRefInfo))
                    continue;

                // skip duplicates, meaning that the same target node would be referenced more than once
                bool isNotADuplicate =
                    referenceInfos
                        .TrueForAll(ri => ri.NodeInfo.BrowseName != validRefInfo.NodeInfo.BrowseName);

                // The first reference with a given browse name wins. TrueForAll on the empty list
                // is true, so the first accepted item is always added. Example: two children both
                // named "Mode" give one entry, the earlier one. Each check scans the whole list,
                // so cost grows with the square of the child count.
                if (isNotADuplicate)
                    referenceInfos.Add(validRefInfo);
            }
        }
        finally
        {
            enumerator?.Dispose();
        }

        return referenceInfos;
    }

    /// <summary>
    /// Perform the configuration call and return the retrieved reference.
    /// </summary>
    /// <param name="parent">The node where the reference should be retrieved.</param>
    /// <param name="browseName">The name of the reference that should be retrieved.</param>
    /// <param name="callContext">The context of the calling thread.</param>
    /// <param name="reference">The retrieved reference.</param>
    /// <returns>The status of the retrieving configuration reference.</returns>
    protected Status FindReference(IConfigurationReferenceNode parent, string browseName, CallContext callContext, out Items.Reference.Reference reference)
    {
        reference = null;

        var attributeKeyword = AttributeKeyword.Items;

        var functionalGroupNode = parent as FunctionalGroupNode;

        if (functionalGroupNode != null)
        {
            switch (functionalGroupNode.ConfigurationReference.Identifier.ResolvedItemType)
            {
                case ReferenceIdentifier.ItemTypeEnum.ValueArray:
                case ReferenceIdentifier.ItemTypeEnum.ItemArray:
                case ReferenceIdentifier.ItemTypeEnum.ReferenceArray:
                case ReferenceIdentifier.ItemTypeEnum.List:
                    attributeKeyword = AttributeKeyword.Elements;
                    break;

                case ReferenceIdentifier.ItemTypeEnum.Collection:
                case ReferenceIdentifier.ItemTypeEnum.Record:
                case ReferenceIdentifier.ItemTypeEnum.ParameterList:
                case ReferenceIdentifier.ItemTypeEnum.File:
                    attributeKeyword = AttributeKeyword.Members;
                    break;
            }
        }

        // Two configuration calls: first get the child named by the keyword, then that child's
        // children, which are the candidate references. Either failure status is returned as is.
        var childResult = ConfigurationSynchronousWrapper.GetChildByAttributeKeyword(parent, attributeKeyword, callContext);
        if (!childResult.Status.IsSuccessful)
            return childResult.Status;

        var child = childResult.Child;
        var childrenResult = ConfigurationSynchronousWrapper.GetChildren(parent, child, callContext);
        if (!childrenResult.Status.IsSuccessful)
            return childrenResult.Status;

        using (var childEnumerator = childrenResult.Children.GetEnumerator())
        {
            // Linear scan that stops at the first name match, so if names repeat the earliest
            // child is returned.
            while (childEnumerator.MoveNext())
            {
                var current = childEnumerator.Current;
                // Children whose dd item is not an IdedItem have no name to match and are ignored.
                var idedItem = current.DdItem as IdedItem;

                if (idedItem == null) continue;

                // Elements are matched by the same indexed name that BuildReferenceInfo gives them.
                var itemBrowseName = current is ElementReference
                    ? idedItem.Name + "_" + ((ElementReference) current).Index
                    : idedItem.Name;
                // Exact, case-sensitive comparison. Example: an ElementReference to item "Values"
                // with Index 3 matches only "Values_3", never "Values".
                if (browseName != itemBrowseName) continue;

                reference = current;
                break;
            }
        }

        // Success carries a null status code; failure is ReferenceNotFound.
        if (reference != null)
            return new Status(null, StatusType.None, true);

        return new Status(StatusCodes.InformationModelStatus.ReferenceNotFound, StatusType.None, false);
    }

    private ReferenceInfo BuildReferenceInfo(IConfigurationNode parentNode, Items.Reference.Reference retrievedRef, CallContext callContext, NodeType retrievedNodeType)
    {
        Type type;
        Status status;
        ReferenceInfo referenceInfo;
        string targetBrowseName;
        VariableTypeEnum outVariableTypeEnum;

        // Throws InvalidCastException if the dd item is not an IdedItem; callers reach here only
        // with types from the map.
        targetBrowseName = ((IdedItem) retrievedRef.DdItem).Name;

        if (retrievedRef is ElementReference)
            targetBrowseName = ((IdedItem) retrievedRef.DdItem).Name + "_" + ((ElementReference) retrievedRef).Index;

        type = retrievedRef.DdItem.GetType();

        // Pattern cases with when guards compare exact Type objects, matching the dictionary's
        // exact-type keys.
        switch (type)
        {
            case Type funcGroup when funcGroup == typeof(Menu):
            case Type funcGroup1 when funcGroup1 == typeof(Record):
            case Type funcGroup11 when funcGroup11 == typeof(Collection):
            case Type funcGroup12 when funcGroup12 == typeof(ValueArray):
            case Type funcGroup13 when funcGroup13 == typeof(Items.DDItem.List):
                // The identifier must implement IDdAttributeAccessIdentifier or this cast throws;
                // its attribute access key is passed on as a string.
                referenceInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(retrievedRef, parentNode.ConfigurationManager, parentNode.AccessControlNode, targetBrowseName, retrievedNodeType, parentNode.WorkspaceHandle, ((ReferenceIdentifier.IDdAttributeAccessIdentifier) retrievedRef.Identifier).GetAttributeAccessKeyAsString());

                break;

            case Type variable when variable == typeof(Variable):
                // Get the variable type attribute value.
                status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(parentNode.ConfigurationManager, parentNode.WorkspaceHandle, retrievedRef, callContext, out outVariableTypeEnum);
                // Unlike the lookup path, a failure here is thrown as StatusException rather than
                // returned, so it escapes both TryGetReferenceInfo and GetAllReferenceInfos.
                if (!status.IsSuccessful)
                    throw new StatusException(status, "Unable to read VariableType Attribute");

                // The boolean result is not checked, and retrievedNodeType is not used here: the
                // reference type is given as HasComponent and the node kind follows from the
                // variable type just read.
                VariableReferenceProviderUtility.TryBuildVariableReference(
                    retrievedRef,
                    parentNode.ConfigurationManager,
                    parentNode.AccessControlNode,
                    parentNode.WorkspaceHandle,
                    targetBrowseName,
                    false, false, false, typeof(HasComponent),
                    outVariableTypeEnum,
                    out referenceInfo);
                break;

            case Type action when action == typeof(Items.DDItem.Action):
                // A new NodeType is built here with the same three types as the Action entry in
                // the map, rather than using retrievedNodeType.
                referenceInfo = ConfigurationReferenceProviderUtility.BuildActionReferenceInfo(
                    retrievedRef,
                    parentNode.ConfigurationManager,
                    parentNode.AccessControlNode,
                    targetBrowseName,
                    new NodeType(typeof(ActionType), typeof(UserActionNode), typeof(HasComponentPrivate)),
                    parentNode.WorkspaceHandle,
                    ActionTypeEnum.UserActions
                    );
                break;

            default:
                // Unmapped types yield null; GetAllReferenceInfos skips a null result.
                referenceInfo = null;
                break;
        }

        return referenceInfo;
    }
}

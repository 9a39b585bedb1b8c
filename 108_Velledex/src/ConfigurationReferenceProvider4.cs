using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Provides the references of configuration items that hold elements (e.g. <see cref="ValueArray"/>), naming each
/// element target by its item name and element index.
/// </summary>
public class ConfigurationReferenceProvider4 : IReferenceProvider, IReferenceNodeTypes
{
    #region Private Fields

    /// <summary>
    /// Wrapper of some useful .NET functions.
    /// </summary>
    private readonly IDotNetWrapper dotNetWrapper;

    /// <summary>
    /// The configuration item types reported as supported by this provider.
    /// </summary>
    private IEnumerable<Type> supportedTypes;

    /// <summary>
    /// Maps the configuration item type (e.g. <see cref="List"/>) to the corresponding target node type, node and
    /// reference type.
    /// </summary>
    private readonly IDictionary<Type, NodeType> configurationTypeMap;

    #endregion Private Fields

    /// <summary>
    /// Gets the configuration item types supported by this provider.
    /// </summary>
    public IEnumerable<Type> GetSupportedTypes()
    {
        return this.supportedTypes;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="dotNetWrapper">Wrapper of some useful .NET functions.</param>
    public ConfigurationReferenceProvider4(IDotNetWrapper dotNetWrapper)

    {
        this.dotNetWrapper = dotNetWrapper;

        // Every mapped item type is reached through a HasComponent reference; the key must be the
        // exact runtime type, since lookup uses GetType and not assignability.
        this.configurationTypeMap = new Dictionary<Type, NodeType>
        {
            { typeof(Record), new NodeType(typeof(RecordType), typeof(RecordNode), typeof(HasComponent)) },
            { typeof(ValueArray), new NodeType(typeof(ValueArrayType), typeof(ValueArrayNode), typeof(HasComponent)) },
            { typeof(List), new NodeType(typeof(ListType), typeof(ListNode), typeof(HasComponent)) },
            { typeof(Collection), new NodeType(typeof(CollectionType), typeof(CollectionNode), typeof(HasComponent)) },
            { typeof(ReferenceArray), new NodeType(typeof(ReferenceArrayType), typeof(ReferenceArrayNode), typeof(HasComponent)) }
        };

        // Only value arrays and lists are reported as supported, although the map also covers
        // records, collections and reference arrays as element types.
        this.supportedTypes = new List<Type>
        {
            typeof(ValueArray),
            typeof(List)
        };
    }

    /// <summary>
    /// Looks up the reference info (including its target identity info) using the target browse name.
    /// </summary>
    /// <param name="sourceNode">The source node whose configuration browse name will be used for the search</param>
    /// <param name="targetBrowseName">The target's browse name</param>
    /// <param name="callContext">The context associated with this method call <see cref="CallContext"/>.</param>
    /// <param name="validRefInfo">uses to hold the properly constructed <see cref="ReferenceInfo"/> to be validated (via an external filter) by the caller. if no reference 
    /// could be built from this info <c>null</c>.</param>
    /// <returns>a <see cref="Status"/> indicating success / failure.</returns>
    public Status TryGetReferenceInfo(
        INode sourceNode,
        string targetBrowseName,
        CallContext callContext,
        out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        IConfigurationReferenceNode thisNode = (IConfigurationReferenceNode)sourceNode;

        uint indexBasedLookup = 0;
        // Only the text after the last underscore is parsed as the index, so "Item_3" yields 3; a
        // name with no underscore is parsed whole, and a negative or non-numeric suffix fails the
        // parse.
        var isAnIndexBasedRequest = this.dotNetWrapper.UInt32TryParse(targetBrowseName.Split("_".ToCharArray()).Last(), ref indexBasedLookup);

        if (!isAnIndexBasedRequest)
        {
            // A name without a numeric suffix is not an element of this provider, so success is
            // returned with validRefInfo left null rather than an error; callers must check the
            // out value, not just the status.
            return new Status(InformationModelStatus.Successful);
        }

        var status = ConfigurationReferenceProviderUtility.TryGetElementReferenceInfo(thisNode, indexBasedLookup, callContext, out ElementReference elementReference);

        if (!status.IsSuccessful)
        {
            return status;
        }

        var elementReferenceName = this.BuildBrowsePathFragment(elementReference);

        // Variable elements are handled apart because their reference needs the variable type
        // attribute; other items go through the type map.
        if (((Reference)elementReference).DdItem is Variable)
        {
            status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(thisNode.ConfigurationManager, thisNode.WorkspaceHandle, elementReference, callContext, out VariableTypeEnum variableType);

            if (!status.IsSuccessful)
            {
                return status;
            }

            // The parsed index alone is not enough: the whole requested name must equal "<item
            // name>_<index>", so "Other_3" resolving to element 3 of "Item" is rejected as
            // invalid.
            if (targetBrowseName != elementReferenceName)
            {
                return new Status(InformationModelStatus.ItemNameInvalid);
            }

            return VariableReferenceProviderUtility.TryBuildVariableReference(
                elementReference,
                thisNode.ConfigurationManager,
                thisNode.AccessControlNode,
                thisNode.WorkspaceHandle,
                targetBrowseName,
                false,
                false,
                false,
                typeof(HasComponent),
                variableType,
                out validRefInfo);
        }

        // Element item types absent from the map (not a record, value array, list, collection or
        // reference array) cannot be turned into a node, so the name is reported as not found.
        if (!this.configurationTypeMap.TryGetValue(
            ((Reference)elementReference).DdItem.GetType(),
            out NodeType targetNodeType))
        {
            return new Status(InformationModelStatus.ItemNameNotFound);
        }

        // The name check comes after the type lookup, so an unmapped item reports not found even
        // when the name would also mismatch.
        if (targetBrowseName != elementReferenceName)
        {
            return new Status(InformationModelStatus.ItemNameInvalid);
        }

        validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(
            (Reference)elementReference,
            thisNode.ConfigurationManager,
            thisNode.AccessControlNode,
            targetBrowseName,
            targetNodeType,
            thisNode.WorkspaceHandle);

        // status here is still the successful status from the element lookup, as the failure
        // branch has already returned.
        return status;
    }

    /// <summary>
    /// Returns all available target information (including IDs) using the source node's configuration data.
    /// 
    /// This method performs server-side filtering which will return all children accepted by the specified filter.
    /// </summary>
    /// <param name="sourceNode">The source node whose configuration data will be used to look up its target references.</param>
    /// <param name="callContext">The context associated with this method call <see cref="CallContext"/>.</param>
    /// <param name="filter">Provides a server side filter to be applied against the returned value.</param>
    /// <returns>the references accepted by the filter.</returns>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(
        INode sourceNode,
        CallContext callContext,
        IFilter filter)
    {
        var validRefInfos = new List<ReferenceInfo>();

        IConfigurationReferenceNode thisNode = (IConfigurationReferenceNode)sourceNode;

        foreach (Reference reference in ConfigurationReferenceProviderUtility.GetChildrenReferences(thisNode, AttributeKeyword.Elements, callContext))
        {
            ReferenceInfo refInfo;

            switch (reference.DdItem)
            {
                case Variable _:
                    // Determine the variable's type before building its reference.
                    var variableAttrStatus = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(thisNode.ConfigurationManager, thisNode.WorkspaceHandle, reference, callContext, out VariableTypeEnum variableType);

                    if (!variableAttrStatus.IsSuccessful)
                    {
                        // Unlike a failed build below, a failed type read aborts the whole listing
                        // rather than skipping the element.
                        throw new StatusException(variableAttrStatus, "Unable to read VariableType Attribute");
                    }

                    var variableResult = VariableReferenceProviderUtility.TryBuildVariableReference(
                        reference,
                        thisNode.ConfigurationManager, thisNode.AccessControlNode,
                        thisNode.WorkspaceHandle,
                        this.BuildBrowsePathFragment(reference),
                        false,
                        false,
                        false,
                        typeof(HasComponent),
                        variableType,
                        out refInfo);

                    if (!variableResult.IsSuccessful)
                    {
                        // An element whose variable reference cannot be built is left out, and the
                        // filter is not consulted for it.
                        continue;
                    }

                    break;

                default:
                    // Error condition checker.
                    if (!this.configurationTypeMap.TryGetValue(reference.DdItem.GetType(), out NodeType targetNodeType))
                    {
                        // Unmapped item types are skipped silently here, whereas
                        // TryGetReferenceInfo reports them as not found.
                        continue;
                    }

                    refInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(
                        reference,
                        thisNode.ConfigurationManager,
                        thisNode.AccessControlNode,
                        this.BuildBrowsePathFragment(reference),
                        targetNodeType,
                        thisNode.WorkspaceHandle);
                    break;
            }

            // Filtering happens after the reference is fully built, so the filter sees the same
            // browse name a later lookup by name would accept.
            if (!filter.Validate(refInfo))
            {
                continue;
            }

            validRefInfos.Add(refInfo);
        }

        return validRefInfos;
    }

    /// <summary>
    /// Builds the browse name of an element as its item name followed by an underscore and its element index.
    /// </summary>
    /// <param name="elementReference">The element reference whose browse name is built.</param>
    /// <returns>The element's browse name.</returns>
    public string BuildBrowsePathFragment(
        Reference elementReference)
    {
        // The reference must be an ElementReference and its item an IdedItem, or the casts throw;
        // for item "Temp" at index 2 this gives "Temp_2", which TryGetReferenceInfo parses back to
        // index 2.
        return $"{((IdedItem)elementReference.DdItem).Name}_{((ElementReference)elementReference).Index}";
    }
} // Type ConfigurationReferenceProvider4

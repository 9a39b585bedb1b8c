/*
 * Exposes the indexed elements of a configuration item as browsable child references of an
 * information-model node. The constructor fills a map from five DD item kinds to their node class,
 * type class and HasComponent reference class, and both lookup paths consult it. Variables take a
 * different route, through the variable utility and their variable type attribute.
 * TryGetReferenceInfo resolves one child from a numeric browse name, while GetAllReferenceInfos
 * enumerates the Elements children and keeps those the filter accepts. Both name a child with
 * BuildBrowsePathFragment, so a child is found only under the same decimal string it is listed
 * with.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Nodes;

public class DdItemReferenceProvider2 : IReferenceProvider, IReferenceNodeTypes
{
    /// <summary>
    /// Holds only ReferenceArray, so GetSupportedTypes reports that single item type even though
    /// _typeMap knows five.
    /// </summary>
    private IEnumerable<Type> _supportedTypes;
    /// <summary>
    /// Keyed by exact runtime type: lookups use GetType(), so a subclass of one of these item types
    /// finds no entry.
    /// </summary>
    private readonly IDictionary<Type, NodeType> _typeMap;

    public IEnumerable<Type> GetSupportedTypes()
    {
        return _supportedTypes;
    }

    public DdItemReferenceProvider2()
    {
        _typeMap = new Dictionary<Type, NodeType>()
        {
            { typeof(Velledex.CCS.Configuration.Interfaces.Items.DDItem.Record), new NodeType(typeof(RecordType), typeof(RecordNode), typeof(HasComponent)) },
            { typeof(Velledex.CCS.Configuration.Interfaces.Items.DDItem.ValueArray), new NodeType(typeof(ValueArrayType), typeof(ValueArrayNode), typeof(HasComponent)) },
            { typeof(Velledex.CCS.Configuration.Interfaces.Items.DDItem.List), new NodeType(typeof(ListType), typeof(ListNode), typeof(HasComponent)) },
            { typeof(Velledex.CCS.Configuration.Interfaces.Items.DDItem.Collection), new NodeType(typeof(CollectionType), typeof(CollectionNode), typeof(HasComponent)) },
            { typeof(Velledex.CCS.Configuration.Interfaces.Items.DDItem.ReferenceArray), new NodeType(typeof(ReferenceArrayType), typeof(ReferenceArrayNode), typeof(HasComponent)) }
        };

        _supportedTypes = new List<Type>()
        {
            typeof(Velledex.CCS.Configuration.Interfaces.Items.DDItem.ReferenceArray)
        };
    }

    /// <summary>
    /// Tries to get reference information.
    /// </summary>
    /// <param name="sourceNode">Source node.</param>
    /// <param name="targetBrowseName">Target node browse name of the node to find.</param>
    /// <param name="callContext">Call context.</param>
    /// <param name="validRefInfo">ReferenceInfo object.</param>
    /// <returns>Status of the result.</returns>
    public Velledex.CCS.Common.Status.Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        // A node that is not an IConfigurationReferenceNode throws InvalidCastException here
        // rather than returning a status.
        IConfigurationReferenceNode source = (IConfigurationReferenceNode)sourceNode;
        // Runs before the browse name is checked, so it happens even for names that later fail;
        // its return value is not used.
        ConfigurationSynchronousWrapper.GetChildren(source, source.ConfigurationReference, callContext);

        //Function to search only index
        if (!uint.TryParse(targetBrowseName, out uint index))
        {
            return new Velledex.CCS.Common.Status.Status(StatusCodes.InformationModelStatus.NodeNotFound, StatusType.Bad, false);
        }

        ElementReference reference;
        Velledex.CCS.Common.Status.Status status;

        // A non-numeric or negative name was reported as not found above, before this lookup.
        status = ConfigurationReferenceProviderUtility.TryGetElementReferenceInfo(source, index, callContext, out reference);

        // If the element lookup fails, its status is returned unchanged and validRefInfo stays
        // null.
        if (status.IsSuccessful)
        {
            string indexString = BuildBrowsePathFragment(reference);

            if (reference.DdItem is Velledex.CCS.Configuration.Interfaces.Items.DDItem.Variable)
            {
                VariableTypeEnum variableType;
                status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(source.ConfigurationManager, source.WorkspaceHandle, reference, callContext, out variableType);

                // A failed type-attribute lookup returns that failure status and no reference.
                if (status.IsSuccessful)
                {
                    // The name must equal the canonical index text exactly, not just parse to the
                    // same number: " 7" or "07" parse to 7 but differ from "7", so they end in
                    // NodeNotFound.
                    if (targetBrowseName == indexString)
                    {
                        status = VariableReferenceProviderUtility.TryBuildVariableReference(reference, source.ConfigurationManager, source.AccessControlNode, source.WorkspaceHandle, targetBrowseName, false, false, false, typeof(HasComponent), variableType, out validRefInfo);
                    }
                    else
                    {
                        status = new Velledex.CCS.Common.Status.Status(StatusCodes.InformationModelStatus.NodeNotFound, StatusType.Bad, false);
                    }
                }
            }
            else if (_typeMap.TryGetValue(reference.DdItem.GetType(), out NodeType nodeType))
            {
                if (targetBrowseName == indexString)
                {
                    // Status still holds the successful result of the element lookup, and that is
                    // what this branch returns.
                    validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(reference, source.ConfigurationManager, source.AccessControlNode, targetBrowseName, nodeType, source.WorkspaceHandle);
                }
                else
                {
                    status = new Velledex.CCS.Common.Status.Status(StatusCodes.InformationModelStatus.NodeNotFound, StatusType.Bad, false);
                }
            }
            else
            {
                // Element kinds that are neither a Variable nor an exact key of _typeMap are
                // refused with InnerTypeNotSupported.
                status = new Velledex.CCS.Common.Status.Status(StatusCodes.InformationModelStatus.InnerTypeNotSupported, StatusType.Bad, false);
            }
        }

        return status;
    }

    /// <summary>
    /// Gets all reference infos.
    /// </summary>
    /// <param name="sourceNode">Source node.</param>
    /// <param name="callContext">Call context</param>
    /// <param name="filter">Filter with information about what References to include.</param>
    /// <returns>IEnumerable of ReferenceInfo.</returns>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        // A fresh list is built on each call; children that fail any step are skipped silently
        // rather than reported.
        List<ReferenceInfo> references = new List<ReferenceInfo>();

        IConfigurationReferenceNode source = (IConfigurationReferenceNode)sourceNode;

        foreach (Reference reference in ConfigurationReferenceProviderUtility.GetChildrenReferences(source, AttributeKeyword.Elements, callContext))
        {
            // Only ReferenceArray and Collection are listed among the structured children here, so
            // Record, ValueArray and List elements do not appear in this enumeration even though
            // TryGetReferenceInfo resolves them by index.
            if (reference.DdItem is Velledex.CCS.Configuration.Interfaces.Items.DDItem.ReferenceArray
                || reference.DdItem is Velledex.CCS.Configuration.Interfaces.Items.DDItem.Collection)
            {
                // The is test above admits subclasses, but this exact-type lookup drops them.
                if (_typeMap.TryGetValue(reference.DdItem.GetType(), out NodeType nodeType))
                {
                    ReferenceInfo validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(reference, source.ConfigurationManager, source.AccessControlNode, BuildBrowsePathFragment(reference), nodeType, source.WorkspaceHandle);

                    if (filter.Validate(validRefInfo))
                    {
                        references.Add(validRefInfo);
                    }
                }
            }
            else if (reference.DdItem is Velledex.CCS.Configuration.Interfaces.Items.DDItem.Variable)
            {
                VariableTypeEnum variableType;
                // A variable is left out when its type attribute or its reference cannot be built,
                // or when the filter rejects it.
                if (VariableReferenceProviderUtility.TryGetVariableTypeAttribute(source.ConfigurationManager, source.WorkspaceHandle, reference, callContext, out variableType).IsSuccessful)
                {
                    ReferenceInfo variableRefInfo;
                    if (VariableReferenceProviderUtility.TryBuildVariableReference(reference, source.ConfigurationManager, source.AccessControlNode, source.WorkspaceHandle, BuildBrowsePathFragment(reference), false, false, false, typeof(HasComponent), variableType, out variableRefInfo).IsSuccessful
                        && filter.Validate(variableRefInfo))
                    {
                        references.Add(variableRefInfo);
                    }
                }
            }
        }

        return references;
    }

    public string BuildBrowsePathFragment(Reference reference)
    {
        // The cast assumes every reference passed in is an ElementReference; any other Reference
        // throws InvalidCastException. For example, Index 12 yields "12".
        uint index = ((ElementReference)reference).Index;

        return index.ToString();
    }
}

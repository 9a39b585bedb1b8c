using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Interfaces;
using Configuration = Velledex.CCS.Configuration;
using Status = Velledex.CCS.Common.Status;

/// <summary>
/// Implements a reference provider for the members of a configuration item.
/// </summary>
public class ConfigurationReferenceProvider2 : IReferenceProvider, IReferenceNodeTypes
{
    /// <summary>
    /// Contains the dictionary of item type to node type
    /// </summary>
    public IDictionary<Type, NodeType> NodeTypes = new Dictionary<Type, NodeType>
    {
        { typeof(Configuration.Interfaces.Items.DDItem.Record), new NodeType(typeof(RecordType), typeof(RecordNode), typeof(HasComponent)) },
        { typeof(Configuration.Interfaces.Items.DDItem.ValueArray), new NodeType(typeof(ValueArrayType), typeof(ValueArrayNode), typeof(HasComponent)) },
        { typeof(Configuration.Interfaces.Items.DDItem.List), new NodeType(typeof(ListType), typeof(ListNode), typeof(HasComponent)) },
        { typeof(Configuration.Interfaces.Items.DDItem.Collection), new NodeType(typeof(CollectionType), typeof(CollectionNode), typeof(HasComponent)) },
        { typeof(Configuration.Interfaces.Items.DDItem.ReferenceArray), new NodeType(typeof(ReferenceArrayType), typeof(ReferenceArrayNode), typeof(HasComponent)) }
    };

    /// <summary>
    /// Contains the supported item types.
    /// </summary>
    private IEnumerable<Type> supportedTypes = new List<Type>() { typeof(Configuration.Interfaces.Items.DDItem.Collection) };

    /// <summary>
    /// Gets the supported item types.
    /// </summary>
    /// <returns>The supported item types.</returns>
    public IEnumerable<Type> GetSupportedTypes()
    {
        return supportedTypes;
    }

    /// <summary>
    /// Tries to get the reference info for the reference specified.
    /// </summary>
    /// <param name="sourceNode">The source node.</param>
    /// <param name="targetBrowseName">The browse name of the target node.</param>
    /// <param name="callContext">The call context.</param>
    /// <param name="validRefInfo">The reference info that was built.</param>
    /// <returns>The status of whether the operation was successful.</returns>
    public Status.Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        Status.Status status;
        validRefInfo = null;

        // The cast throws InvalidCastException when the node does not implement
        // IConfigurationReferenceNode; callers must only route configuration reference nodes here.
        IConfigurationReferenceNode node = (IConfigurationReferenceNode)sourceNode;

        // FindMemberReference throws StatusException when the Members attribute cannot be read, so
        // that failure propagates instead of returning a bad status.
        status = FindMemberReference(node, targetBrowseName, callContext, out MemberReference memberReference);
        if (status.IsSuccessful)
        {
            // Variables are checked before the NodeTypes lookup because their reference depends on
            // the variable type read from the device, not on a fixed node type.
            if (memberReference.DdItem is Configuration.Interfaces.Items.DDItem.Variable)
            {
                status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(node.ConfigurationManager, node.WorkspaceHandle, memberReference, callContext, out VariableTypeEnum variableTypeEnum);
                if (status.IsSuccessful)
                {
                    // The member found by name must carry exactly the requested browse name; any
                    // other match is reported as BadBrowseNameInvalid rather than returned under a
                    // different name.
                    if (memberReference.MemberName == targetBrowseName)
                    {
                        status = VariableReferenceProviderUtility.TryBuildVariableReference(memberReference, node.ConfigurationManager, node.AccessControlNode, node.WorkspaceHandle, targetBrowseName, false, false, false, typeof(HasComponent), variableTypeEnum, out validRefInfo);
                    }
                    else
                    {
                        status = new Status.Status(StatusCodes.InformationModelStatus.BadBrowseNameInvalid, StatusType.Bad);
                    }
                }
            }
            else if (NodeTypes.TryGetValue(memberReference.DdItem.GetType(), out NodeType nodeType))
            {
                if (memberReference.MemberName == targetBrowseName)
                {
                    // This path leaves status at the successful result of FindMemberReference, so
                    // success is reported with the built reference.
                    validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(memberReference, node.ConfigurationManager, node.AccessControlNode, targetBrowseName, nodeType, node.WorkspaceHandle);
                }
                else
                {
                    status = new Status.Status(StatusCodes.InformationModelStatus.BadBrowseNameInvalid, StatusType.Bad);
                }
            }
            else
            {
                status = new Status.Status(StatusCodes.InformationModelStatus.BadNodeIdInvalid, StatusType.Bad);
            }
        }

        return status;
    }

    /// <summary>
    /// Gets all the reference infos.
    /// </summary>
    /// <param name="sourceNode">The source node.</param>
    /// <param name="callContext">The call context.</param>
    /// <param name="filter">The filter.</param>
    /// <returns>The reference info list.</returns>
    /// <exception cref="StatusException">Unable to read VariableType Attribute</exception>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        // The same cast rule as in TryGetReferenceInfo applies: a node of any other type throws.
        IConfigurationReferenceNode configReferenceNode = (IConfigurationReferenceNode)sourceNode;
        IEnumerable<Reference> allMemberReferences = ConfigurationReferenceProviderUtility.GetChildrenReferences(configReferenceNode, Configuration.Interfaces.Specifiers.AttributeKeyword.Members, callContext);

        List<ReferenceInfo> referenceInfos = new List<ReferenceInfo>();

        foreach (Reference memberReference in allMemberReferences)
        {
            // Variable members are tried first, mirroring TryGetReferenceInfo, so both methods
            // classify a member the same way.
            if (memberReference.DdItem is Configuration.Interfaces.Items.DDItem.Variable)
            {
                Status.Status status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(configReferenceNode.ConfigurationManager, configReferenceNode.WorkspaceHandle, memberReference, callContext, out VariableTypeEnum variableType);

                // An unreadable variable type aborts the whole enumeration, while a failed build
                // below only skips that one member.
                if (!status.IsSuccessful)
                {
                    throw new StatusException(status, "Unable to read VariableType Attribute");
                }

                status = VariableReferenceProviderUtility.TryBuildVariableReference(memberReference, configReferenceNode.ConfigurationManager, configReferenceNode.AccessControlNode, configReferenceNode.WorkspaceHandle, BuildBrowsePathFragment(memberReference), false, false, false, typeof(HasComponent), variableType, out ReferenceInfo variableReferenceInfo);
                // A member whose reference cannot be built is silently omitted, so the returned
                // list can be shorter than the member count.
                if (status.IsSuccessful)
                {
                    if (filter.Validate(variableReferenceInfo))
                    {
                        referenceInfos.Add(variableReferenceInfo);
                    }
                }
            }
            else if (NodeTypes.TryGetValue(memberReference.DdItem.GetType(), out NodeType memberNodeType))
            {
                // BuildBrowsePathFragment casts to MemberReference, so every child reference of Members is
                // expected to be one.
                string browseName = BuildBrowsePathFragment(memberReference);
                ReferenceInfo childReferenceInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(memberReference, configReferenceNode.ConfigurationManager, configReferenceNode.AccessControlNode, browseName, memberNodeType, configReferenceNode.WorkspaceHandle);

                // The filter is applied after the reference is built, so each member costs a build
                // even when it is filtered out.
                if (filter.Validate(childReferenceInfo))
                {
                    referenceInfos.Add(childReferenceInfo);
                }
            }
        }

        return referenceInfos;
    }

    /// <summary>
    /// Performs the steps to get the member child based upon target browse name
    /// </summary>
    /// <param name="sourceNode">The configuration node that is the context for the NodeID requested</param>
    /// <param name="targetBrowseName">The browse name of the target node</param>
    /// <param name="callContext">The call context to use for this operation.</param>
    /// <param name="memberReference">The returned member reference</param>
    /// <returns>The status of getting the member by name.</returns>
    /// <exception cref="StatusException">The members of the node could not be read.</exception>
    protected Status.Status FindMemberReference(IConfigurationReferenceNode sourceNode, string targetBrowseName, CallContext callContext, out MemberReference memberReference)
    {
        memberReference = null;
        // The Members attribute is resolved first because members are looked up by name beneath
        // it, not directly under the source node.
        GetChildResult getChildResult = ConfigurationSynchronousWrapper.GetChildByAttributeKeyword(sourceNode, Configuration.Interfaces.Specifiers.AttributeKeyword.Members, callContext);
        if (!getChildResult.Status.IsSuccessful)
        {
            throw new StatusException(getChildResult.Status, $"Bad status attempting to GetChildByAttributeKeyword: Members for Node {sourceNode.BrowseName}, with status {getChildResult.Status.IsSuccessful}");
        }

       Reference memberRef = getChildResult.Child;
       GetChildResult membersChild = ConfigurationSynchronousWrapper.GetChildByName(sourceNode, memberRef, targetBrowseName, callContext);
       // The cast runs even when the lookup failed; a null Child yields null, and callers must
       // check the returned status before using memberReference.
       memberReference = (MemberReference)membersChild.Child;
       return membersChild.Status;
    }

    /// <summary>
    /// Gets the member name.
    /// </summary>
    /// <param name="reference">The reference.</param>
    /// <returns>The member name.</returns>
    public string BuildBrowsePathFragment (Reference reference)
    {
        // Throws InvalidCastException for any reference that is not a MemberReference.
        return ((MemberReference)reference).MemberName;
    }
}

using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Configuration Reference Provider
/// </summary>
public class ConfigurationReferenceProvider6 : IReferenceProvider, IReferenceNodeTypes
{
    #region Properties

    /// <summary>
    /// The list of types that this reference provider deals with
    /// </summary>
    private IEnumerable<Type> supportedTypes;

    /// <summary>
    /// Dictionary of Type / NodeType, used to associate a reference with its node type
    /// </summary>
    public IDictionary<Type, NodeType> nodeTypeMap;

    /// <summary>
    /// Gets the list of types that this reference provider deals with
    /// </summary>
    /// <returns>the supported types</returns>
    public IEnumerable<Type> GetSupportedTypes()
    {
        return this.supportedTypes;
    }

    /// <summary>
    /// Sets the list of types that this reference provider deals with
    /// </summary>
    /// <param name="value">the supported types</param>
    private void SetSupportedTypes(IEnumerable<Type> value)
    {
        this.supportedTypes = value;
    }
    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationReferenceProvider6"/> class.
    /// </summary>
    public ConfigurationReferenceProvider6()
    {
        // Starts empty and the constructor adds nothing. A non-variable member is only resolved
        // when its runtime type is in this map. Otherwise TryGetReferenceInfo reports
        // UnmappedNodeType and GetAllReferenceInfos skips it.
        this.nodeTypeMap = new Dictionary<Type, NodeType>();
        // Only DD Record items are offered to this provider, so records are the only source nodes
        // expected here.
        this.SetSupportedTypes(new List<Type>() { typeof(Velledex.CCS.Configuration.Interfaces.Items.DDItem.Record) });
    }

    #endregion

    #region IReferenceProvider Members

    /// <summary>
    /// Try get the targeted reference info
    /// </summary>
    /// <param name="sourceNode">source INode</param>
    /// <param name="targetBrowseName">target ref info's browesname</param>
    /// <param name="callContext">callcontext</param>
    /// <param name="validRefInfo">out ReferenceInfo</param>
    /// <returns>Status</returns>
    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
    {
        validRefInfo = null;
        // The cast throws InvalidCastException when the node is not an
        // IConfigurationReferenceNode.
        IConfigurationReferenceNode currentNode = (IConfigurationReferenceNode)sourceNode;
        string nodeMemberName = targetBrowseName;
        Status retStatus;

        // Get Members Reference of the Source Node (Block, Transducer, Device)            
        retStatus = this.FindMemberReference(currentNode, nodeMemberName, callContext, out MemberReference member);

        // A failed by-name lookup returns its status unchanged and leaves validRefInfo null, so
        // member is never touched.
        if (retStatus.IsSuccessful)
        {
            if (member.DdItem is Variable)
            {
                // The variable type is read before the name check. If the read fails, that status
                // is returned in place of NoSuchReference.
                retStatus = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(currentNode.ConfigurationManager, currentNode.WorkspaceHandle, member, callContext, out VariableTypeEnum variableType);
                if (retStatus.IsSuccessful)
                {
                    // The lookup result is checked again with an exact, case-sensitive comparison.
                    // A member found under a name that differs from the browse name is reported as
                    // NoSuchReference.
                    if (member.MemberName != targetBrowseName)
                    {
                        retStatus = new Status(StatusCodes.InformationModelStatus.NoSuchReference, StatusType.Bad);
                    }
                    else
                    {
                        retStatus = VariableReferenceProviderUtility.TryBuildVariableReference(member, currentNode.ConfigurationManager, currentNode.AccessControlNode, currentNode.WorkspaceHandle, targetBrowseName, false, false, false, typeof(Velledex.CCS.InformationModel.BrowseFiltering.HasComponent), variableType, out validRefInfo);
                    }
                }
            }
            // Get Node Type
            else if (!this.nodeTypeMap.TryGetValue(member.DdItem.GetType(), out NodeType nodeType))
            {
                // A member that matches by name but has an unmapped type is still a Bad result,
                // never a silent null.
                retStatus = new Status(StatusCodes.InformationModelStatus.UnmappedNodeType, StatusType.Bad);
            }
            else if (member.MemberName != targetBrowseName)
            {
                retStatus = new Status(StatusCodes.InformationModelStatus.NoSuchReference, StatusType.Bad);
            }
            else
            {
                // We have an ID now and can return the valid ref Info                
                validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(member, currentNode.ConfigurationManager, currentNode.AccessControlNode, targetBrowseName, nodeType, currentNode.WorkspaceHandle);
            }
        }

        return retStatus;
    }

    /// <summary>
    /// Gets all the reference infos by calling the child result and all children
    /// </summary>
    /// <param name="sourceNode">the source node</param>
    /// <param name="callContext">the call context</param>
    /// <param name="filter">the filter</param>
    /// <returns>all the reference info</returns>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        IConfigurationReferenceNode currentNode = (IConfigurationReferenceNode)sourceNode;
        IEnumerable<Reference> references = ConfigurationReferenceProviderUtility.GetChildrenReferences(currentNode, AttributeKeyword.Members, callContext);
        List<ReferenceInfo> refs = new List<ReferenceInfo>();

        // Members are listed in the order the utility returns them. Each is checked against the
        // filter separately, so a rejected member does not stop the rest.
        foreach (Reference member in references)
        {
            ReferenceInfo validRefInfo;

            if (member.DdItem is Variable)
            {
                Status status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(currentNode.ConfigurationManager, currentNode.WorkspaceHandle, member, callContext, out VariableTypeEnum variableType);
                // A variable whose type cannot be read aborts the whole listing with an exception.
                // A failed reference build or a filter rejection only skips that member.
                if (!status.IsSuccessful)
                {
                    throw new StatusException(status, "Unable to read VariableType Attribute");
                }

                if (VariableReferenceProviderUtility.TryBuildVariableReference(member, currentNode.ConfigurationManager, currentNode.AccessControlNode, currentNode.WorkspaceHandle, this.BuildBrowsePathFragment(member), false, false, false, typeof(Velledex.CCS.InformationModel.BrowseFiltering.HasComponent), variableType, out validRefInfo).IsSuccessful
                    && filter.Validate(validRefInfo))
                {
                    refs.Add(validRefInfo);
                }
            }
            // Get Node Type
            else if (this.nodeTypeMap.TryGetValue(member.DdItem.GetType(), out NodeType nodeType))
            {
                string memberName = this.BuildBrowsePathFragment(member);

                validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(member, currentNode.ConfigurationManager, currentNode.AccessControlNode, memberName, nodeType, currentNode.WorkspaceHandle);

                if (filter.Validate(validRefInfo))
                {
                    refs.Add(validRefInfo);
                }
            }
        }

        return refs;
    }
    #endregion IReferenceProvider Members

    #region Private Methods

    /// <summary>
    /// Gets memeber name to use within this context. this is much preferred over the full description for usability.
    /// </summary>
    /// <param name="member">The member.</param>
    /// <returns>The member name</returns>
    public string BuildBrowsePathFragment(Reference member)
    {
        // Assumes every Reference here is a MemberReference. Any other kind throws
        // InvalidCastException.
        return ((MemberReference)member).MemberName;
    }

    /// <summary>
    /// Gets the reference of the member by calling the child result and all children
    /// </summary>
    /// <param name="sourceNode">the source node</param>
    /// <param name="nodeMemberName">the node member name</param>
    /// <param name="callContext">the call context</param>
    /// <param name="member">the member</param>
    /// <returns>the status</returns>
    protected Status FindMemberReference(IConfigurationReferenceNode sourceNode, string nodeMemberName, CallContext callContext, out MemberReference member)
    {
        member = null;

        // member ref is a two step process; first GetChild on the parent $BLOCK, $DEVICE, $TRANSDUCER with the member attribute keywaord
        // then get the Child given the short name
        GetChildResult getChildResult = ConfigurationSynchronousWrapper.GetChildByAttributeKeyword(sourceNode, AttributeKeyword.Members, callContext);

        // Check to see if Child Reference Result fails
        if (!getChildResult.Status.IsSuccessful)
        {
            // A failure here throws rather than returning a status, so callers of the Try method
            // must expect exceptions.
            throw new StatusException(getChildResult.Status, string.Format("Bad status attempting to GetChildByAttributeKeyword: Members for Node {0}, with status {1}", sourceNode.BrowseName, getChildResult.Status.IsSuccessful));
        }

        // Now Get Child given we have a single Children entry
        // We can access the interface directly because we are being called form within the information model
        GetChildResult childrenGetChildResult = ConfigurationSynchronousWrapper.GetChildByName(sourceNode, getChildResult.Child, nodeMemberName, callContext);

        member = (MemberReference)childrenGetChildResult.Child;
        // The caller must check this status before using member.
        return childrenGetChildResult.Status;
    }
    #endregion Private Methods
}

namespace Velledex.CCS.InformationModel.Fdi.References
{
    using System.Collections.Generic;
    using System.Linq;

    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Configuration.Interfaces;
    using Velledex.CCS.Configuration.Interfaces.Items.Reference;
    using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
    using Velledex.CCS.Configuration.Interfaces.Results;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;
    using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.CCS.InformationModel.Fdi.Interfaces;
    using Velledex.CCS.InformationModel.Framework.Common;

    /// <summary>
    /// Provides common functionality to services building reference info from the configuration layer
    /// </summary>
    public class ConfigurationReferenceProviderUtility
    {
        /// <summary>
        /// Builds reference info using the info provided 
        /// </summary>
        /// <param name="reference">The reference to build from</param>
        /// <param name="configurationManager">The configuration manager to use</param>
        /// <param name="accessControlNode">The access control node to use</param>
        /// <param name="browseName">The browse name for the reference to build</param>
        /// <param name="nodeType">The node type for the reference to build</param>
        /// <param name="workspaceHandle">The handle of the workspace the node is within</param>
        /// <returns>The reference info built</returns>
        public static ReferenceInfo BuildReferenceInfo(Reference reference, IConfigurationManager configurationManager, IAccessControlNode accessControlNode, string browseName, NodeType nodeType, WorkspaceHandle workspaceHandle)
        {
            // The browse name doubles as the reference id, so callers of this overload must pass
            // browse names that are unique among the source node's references.
            return BuildReferenceInfo(reference, configurationManager, accessControlNode, browseName, nodeType, workspaceHandle, browseName);
        }

        /// <summary>
        /// Builds reference info using the info provided 
        /// </summary>
        /// <param name="reference">The reference to build from</param>
        /// <param name="configurationManager">The configuration manager to use</param>
        /// <param name="accessControlNode">The access control node to use</param>
        /// <param name="browseName">The browse name for the reference to build</param>
        /// <param name="nodeType">The node type for the reference to build</param>
        /// <param name="workspaceHandle">The handle of the workspace the node is within</param>
        /// <param name="id">The id for the reference - should be unique amongst all source nodes</param>
        /// <returns>The reference info built</returns>
        public static ReferenceInfo BuildReferenceInfo(Reference reference, IConfigurationManager configurationManager, IAccessControlNode accessControlNode, string browseName, NodeType nodeType, WorkspaceHandle workspaceHandle, string id)
        {
            // Downstream nodes read these entries by key, so the key strings must stay exactly as
            // written here. The same keys are repeated in the other builders below.
            Dictionary<string, object> properties = new Dictionary<string, object>
            {
                { "ConfigurationManager", configurationManager },
                { "ConfigurationReference", reference },
                { "WorkspaceId", workspaceHandle },
                { "AccessControlNode", accessControlNode }
            };

            // Both the reference and the node object are created by reflection. Each type in
            // nodeType therefore needs a public parameterless constructor, and it must derive from
            // BaseReferenceType or BaseObjectType, otherwise the cast throws. A fresh instance is
            // made on every call, so no node object is shared between references.
            return new ReferenceInfo(
                                    (BaseReferenceType)System.Activator.CreateInstance(nodeType.BaseReferenceType),
                                    new NodeInfo(
                                                nodeType.ParamNodeType,
                                                browseName,
                                                (BaseObjectType)System.Activator.CreateInstance(nodeType.ParamTypeDifinitionType),
                                                properties),
                                                id);
        }

        /// <summary>
        /// Builds reference info using the info provided for an ImageLinkNode
        /// </summary>
        /// <param name="reference">The reference to build from</param>
        /// <param name="configurationManager">The configuration manager to use</param>
        /// <param name="accessControlNode">The access control node to use</param>
        /// <param name="browseName">The browse name for the reference to build</param>
        /// <param name="nodeType">The node type for the reference to build</param>
        /// <param name="workspaceHandle">The handle of the workspace the node is within</param>
        /// <param name="parentMenuStyle">The parent menu style of the menu</param>
        /// <returns>The reference info built</returns>
        public static ReferenceInfo BuildImageLinkReferenceInfo(
            Reference reference, 
            IConfigurationManager configurationManager, 
            IAccessControlNode accessControlNode, 
            string browseName, 
            NodeType nodeType,
            WorkspaceHandle workspaceHandle,
            ImsMenuStyle parentMenuStyle)
        {
            // This has the same four entries as the plain builder plus ParentMenuStyle. The node
            // reads the style of its parent menu from this entry.
            var properties = new Dictionary<string, object>
                                 {
                                     { "ConfigurationManager", configurationManager },
                                     { "ConfigurationReference", reference },
                                     { "WorkspaceId", workspaceHandle },
                                     { "AccessControlNode", accessControlNode },
                                     { "ParentMenuStyle", parentMenuStyle }
                                 };

            // No id is passed here, unlike the plain builder, so the ReferenceInfo constructor's
            // own default for the id applies.
            return new ReferenceInfo(
                (BaseReferenceType)System.Activator.CreateInstance(nodeType.BaseReferenceType),
                new NodeInfo(
                    nodeType.ParamNodeType,
                    browseName,
                    (BaseObjectType)System.Activator.CreateInstance(nodeType.ParamTypeDifinitionType),
                    properties));
        }

        /// <summary>
        /// Builds reference info using the info provided for an ActionNode
        /// </summary>
        /// <param name="reference">The reference to build from</param>
        /// <param name="configurationManager">The configuration manager to use</param>
        /// <param name="accessControlNode">The access control node to use</param>
        /// <param name="browseName">The browse name for the reference to build</param>
        /// <param name="nodeType">The node type for the reference to build</param>
        /// <param name="workspaceHandle">The handle of the workspace the node is within</param>
        /// <param name="actionType">The FDI action type for the action to be performed</param>
        /// <returns>The reference info built</returns>
        public static ReferenceInfo BuildActionReferenceInfo(
            Reference reference,
            IConfigurationManager configurationManager,
            IAccessControlNode accessControlNode,
            string browseName,
            NodeType nodeType,
            WorkspaceHandle workspaceHandle,
            ActionTypeEnum actionType)
        {
            // This has the same four entries as the plain builder plus ActionType, which selects
            // the action the node performs.
            var properties = new Dictionary<string, object>
            {
                { "ConfigurationManager", configurationManager },
                { "ConfigurationReference", reference },
                { "WorkspaceId", workspaceHandle },
                { "AccessControlNode", accessControlNode },
                { "ActionType", actionType }
            };

            // No id is passed, so the id is left to the ReferenceInfo constructor as in the
            // image-link builder.
            return new ReferenceInfo(
                (BaseReferenceType)System.Activator.CreateInstance(nodeType.BaseReferenceType),
                new NodeInfo(
                    nodeType.ParamNodeType,
                    browseName,
                    (BaseObjectType)System.Activator.CreateInstance(nodeType.ParamTypeDifinitionType),
                    properties));
        }

        /// <summary>
        /// Builds reference info using the info provided for an unsolicited variable
        /// </summary>
        /// <param name="configurationManager">The configuration manager to use</param>
        /// <param name="accessControlNode">The access control node to use</param>
        /// <param name="browseName">The browse name for the reference to build</param>
        /// <param name="nodeType">The node type for the reference to build</param>
        /// <param name="actionType">The FDI action type for the action to be performed</param>
        /// <returns>The reference info built</returns>
        public static ReferenceInfo BuildUnsolicitedUiActionReferenceInfo(
            IConfigurationManager configurationManager,
            IAccessControlNode accessControlNode,
            string browseName,
            NodeType nodeType,
            ActionTypeEnum actionType)
        {
            // There is no configuration reference or workspace handle here. Nodes built by this
            // method must not expect the ConfigurationReference or WorkspaceId entries.
            var properties = new Dictionary<string, object>
                                 {
                                     { "ConfigurationManager", configurationManager },
                                     { "AccessControlNode", accessControlNode },
                                     { "ActionType", actionType }
                                 };

            // The same reflection rules as the plain builder apply to nodeType.BaseReferenceType and
            // nodeType.ParamTypeDifinitionType.
            return new ReferenceInfo(
                (BaseReferenceType)System.Activator.CreateInstance(nodeType.BaseReferenceType),
                new NodeInfo(
                    nodeType.ParamNodeType,
                    browseName,
                    (BaseObjectType)System.Activator.CreateInstance(nodeType.ParamTypeDifinitionType),
                    properties));
        }
        
        /// <summary>
        /// Utility to retrieve all references from a node
        /// </summary>
        /// <param name="configurationNode">The configuration node to retrieve the references from.</param>
        /// <param name="attributeKeyword">The keyword that specifies a list of references to return.</param>
        /// <param name="callContext">The call context to perform the call within.</param>
        public static IEnumerable<Reference> GetChildrenReferences(
            IConfigurationReferenceNode configurationNode,
            AttributeKeyword attributeKeyword,
            CallContext callContext)
        {
            // This is a two-step lookup. First the child resource named by the keyword is
            // resolved, then its children are listed. The second call needs the resource returned
            // by the first.
            GetChildResult childResult = ConfigurationSynchronousWrapper.GetChildByAttributeKeyword(
                    configurationNode,
                    attributeKeyword,
                    callContext);
            // Failure is reported by throwing rather than by returning an empty sequence. Callers
            // cannot tell "no children" apart from "lookup failed" unless they catch
            // StatusException.
            if (!childResult.Status.IsSuccessful)
            {
                throw new StatusException(childResult.Status, $"Bad status attempting to GetChildByAttributeKeyword: {attributeKeyword} for Node {configurationNode.BrowsePath}, with status {childResult.Status}");
            }

            var childResource = childResult.Child;
            // Both calls go through the synchronous wrapper, so this method blocks the calling
            // thread until the configuration layer answers.
            GetChildrenResult childrenResult = ConfigurationSynchronousWrapper.GetChildren(
                        configurationNode,
                        childResource,
                        callContext);

            if (!childrenResult.Status.IsSuccessful)
            {
                // This message does not include the attribute keyword, only the node path and the
                // status.
                throw new StatusException(childrenResult.Status, $"Bad status attempting to GetChildren: for Node {configurationNode.BrowsePath}, with status {childrenResult.Status}");
            }

            // The children are returned exactly as the configuration layer gives them. No copy or
            // filtering is done here.
            return childrenResult.Children;
        }

        /// <summary>
        /// Utility to retrieve an element within the configuration node references.
        /// </summary>
        /// <param name="configurationNode">The container for all elements.</param>
        /// <param name="elementIndex">The index of the element to fetch within the container.</param>
        /// <param name="callContext">The call context to perform the call within.</param>
        /// <param name="elementReference">The element (if found) at the indexed position within the container.</param>
        public static Status TryGetElementReferenceInfo(
            IConfigurationReferenceNode configurationNode,
            uint elementIndex,
            CallContext callContext,
            out ElementReference elementReference)
        {
            // The out parameter is set first, so it is definitely assigned even if the Elements
            // lookup below throws.
            elementReference = null;

            // First fetch the Element resource within the ContainedBy node
            GetChildResult childResult = ConfigurationSynchronousWrapper.GetChildByAttributeKeyword(
                    configurationNode,
                    AttributeKeyword.Elements,
                    callContext);

            // A failure to find the Elements resource throws, while a failure of the index lookup
            // below is returned as a status. Callers have to handle both paths.
            if (!childResult.Status.IsSuccessful)
            {
                throw new StatusException(childResult.Status, $"Bad status attempting to GetChildByAttributeKeyword: Elements for Node {configurationNode.BrowsePath}, with status {childResult.Status}");
            }

            // Next fetch the ElementReference (index API)
            var childResource = childResult.Child;
            // childResult is reused for the index lookup, so from here on it holds only the result
            // of that lookup.
            childResult = ConfigurationSynchronousWrapper.GetChildByIndex(
                configurationNode,
                childResource,
                elementIndex,
                callContext);

            // The cast runs before the status is checked. If the index lookup fails, the child may
            // be null, and a null cast leaves elementReference null. A child of any other type
            // throws InvalidCastException.
            elementReference = (ElementReference)childResult.Child;

            // The caller has to check this status before using elementReference. For example, an
            // elementIndex past the end of the container gives whatever status GetChildByIndex
            // reports.
            return childResult.Status;
        }
    }
}

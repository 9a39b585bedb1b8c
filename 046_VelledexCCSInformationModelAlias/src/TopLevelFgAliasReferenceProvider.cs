/*
 * Supplies the children of a topology element node as three alias references named Configure,
 * ProcessVariables and Diagnostics. For each one it fetches the node's top-level menu names
 * through ConfigurationSynchronousWrapper and asks the menu mapping resolver which menu overrides
 * for that purpose. It wraps the answer as a HasComponent reference to a TopLevelFgAliasNode
 * carrying the menu path. TryGetReferenceInfo resolves one name on demand, while
 * GetAllReferenceInfos builds all three and keeps those the filter accepts.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Aliasing
{
    public class TopLevelFgAliasReferenceProvider : IReferenceProvider
    {
        private readonly IMenuMappingResolver _menuMappingResolver;

        public TopLevelFgAliasReferenceProvider(IMenuMappingResolver menuMappingResolver)
        {
            _menuMappingResolver = menuMappingResolver;
        }

        /// <summary>
        /// Collects the Name of each top-level menu of the source node in the order returned. The
        /// source node must be an ITopologyElementNode and each menu's DdItem a Menu, or the casts
        /// throw.
        /// </summary>
        private List<string> GetMenuNames(INode sourceNode, CallContext callContext)
        {
            var results = new List<string>();

            var getTopLevelMenusResult = ConfigurationSynchronousWrapper.GetTopLevelMenus((ITopologyElementNode)sourceNode, callContext);

            // A failed menu fetch surfaces as a StatusException rather than as a status return, so
            // it aborts both public methods.
            if (!getTopLevelMenusResult.Status.IsSuccessful)
            {
                throw new StatusException(getTopLevelMenusResult.Status, String.Format("Bad status attempting to GetTopLevelMenus: Node {0}, with status {1}", sourceNode.BrowseName, getTopLevelMenusResult.Status));
            }

            foreach (var menu in getTopLevelMenusResult.Menus)
            {
                results.Add(((Velledex.CCS.Configuration.Interfaces.Items.DDItem.Menu)menu.DdItem).Name);
            }

            return results;
        }

        public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo referenceInfo)
        {
            var status = default(Status);
            // The target browse name doubles as the purpose passed to the resolver, so each of
            // these three names needs a matching strategy.
            switch (targetBrowseName)
            {
                case "ProcessVariables":
                case "Configure":
                case "Diagnostics":
                    var menuNames = GetMenuNames(sourceNode, callContext);
                    var sourceNodeAsTopologyElementNode = (ITopologyElementNode)sourceNode;
                    var referenceMenuPath = _menuMappingResolver.GetOverridingMenu(sourceNodeAsTopologyElementNode.View.AccessControlNode.SystemId, sourceNodeAsTopologyElementNode.Identifier, targetBrowseName, menuNames);
                    referenceInfo = CreateReferenceInfo(referenceMenuPath, targetBrowseName);
                    status = new Status(null, StatusType.Good, true);
                    break;
                default:
                    referenceInfo = null;
                    // An unknown name is reported as not found through the returned status with a
                    // null reference, not by throwing.
                    status = new Status(StatusCodes.InformationModelStatus.BrowseNameNotFound, StatusType.Good, false);
                    break;
            }
            return status;
        }

        public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
        {
            // Menus are fetched once and shared by the three resolver calls below, and all three
            // references are built before the filter is consulted.
            var menusNames = GetMenuNames(sourceNode, callContext);
            var references = new List<ReferenceInfo>();

            var sourceNodeAsTopologyElementNode = (ITopologyElementNode)sourceNode;
            var configureReferenceMenuPath = _menuMappingResolver.GetOverridingMenu(sourceNodeAsTopologyElementNode.View.AccessControlNode.SystemId, sourceNodeAsTopologyElementNode.Identifier, "Configure", menusNames);
            var configureReferenceInfo = CreateReferenceInfo(configureReferenceMenuPath, "Configure");

            var processVariablesReferenceMenuPath = _menuMappingResolver.GetOverridingMenu(sourceNodeAsTopologyElementNode.View.AccessControlNode.SystemId, sourceNodeAsTopologyElementNode.Identifier, "ProcessVariables", menusNames);
            var processVariablesReferenceInfo = CreateReferenceInfo(processVariablesReferenceMenuPath, "ProcessVariables");

            var diagnosticsReferenceMenuPath = _menuMappingResolver.GetOverridingMenu(sourceNodeAsTopologyElementNode.View.AccessControlNode.SystemId, sourceNodeAsTopologyElementNode.Identifier, "Diagnostics", menusNames);
            var diagnosticsReferenceInfo = CreateReferenceInfo(diagnosticsReferenceMenuPath, "Diagnostics");
            // Accepted references are added in the fixed order Configure, ProcessVariables,
            // Diagnostics, so the result holds zero to three entries.
            if (filter.Validate(configureReferenceInfo))
            {
                references.Add(configureReferenceInfo);
            }

            if (filter.Validate(processVariablesReferenceInfo))
            {
                references.Add(processVariablesReferenceInfo);
            }

            if (filter.Validate(diagnosticsReferenceInfo))
            {
                references.Add(diagnosticsReferenceInfo);
            }

            return references;
        }

        private ReferenceInfo CreateReferenceInfo(string browsePath, string browseName)
        {
            // The resolved menu path is stored under RelativeBrowsePathKey, the key
            // TopLevelFgAliasNode requires to be present and non-empty. If this data becomes that
            // node's data, a null or empty path from the resolver makes the node's constructor
            // throw.
            var additionalDataInfo = new Dictionary<string, object> { { "RelativeBrowsePathKey", browsePath } };

            var referenceType = new HasComponent();
            return new ReferenceInfo(referenceType, new NodeInfo(typeof(TopLevelFgAliasNode), browseName, new TopLevelFgAliasType(), additionalDataInfo));
        }
    }
}

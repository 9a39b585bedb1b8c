/*
 * Turns the reference-array items of a device set node into information model reference infos.
 * Both public lookups read the node's reference-array set through GetDdItemReferences. They skip
 * any item whose runtime type is not in the node type map. Each remaining item goes to
 * ConfigurationReferenceProviderUtility.BuildReferenceInfo together with the view's configuration
 * manager, access control node and workspace handle. TryGetReferenceInfo stops at the first item
 * whose name equals the requested browse name, while GetAllReferenceInfos builds every item and
 * keeps the ones the filter accepts.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Fdi.Nodes;

namespace Velledex.CCS.InformationModel.Fdi.References
{
    /// <summary>
    /// Maps device node references to information model references.
    /// </summary>
    public class ReferenceArrayReferenceProvider : IReferenceProvider, IReferenceNodeTypes
    {
        /// <summary>
        /// Filled once by the constructor with the one supported item type, and handed out as it is
        /// by GetSupportedTypes.
        /// </summary>
        private IEnumerable<Type> ddItemTypes;

        public IEnumerable<Type> GetSupportedTypes()
        {
            return ddItemTypes;
        }

        /// <summary>
        /// The single entry makes ReferenceArray items into ReferenceArrayNode children typed
        /// ReferenceArrayType and linked by HasComponent; any other item type is skipped by both
        /// lookups.
        /// </summary>
        private readonly IDictionary<Type, NodeType> _ddItemToNodeTypeMap = new Dictionary<Type, NodeType>()
        {
            { typeof(ReferenceArray), new NodeType(typeof(ReferenceArrayType), typeof(ReferenceArrayNode), typeof(HasComponent)) },

        };

        public ReferenceArrayReferenceProvider()
        {
            ddItemTypes = new List<Type>() {
                typeof(ReferenceArray),
            };
        }
        
        /// <summary>
        /// The cast to ISetNode throws InvalidCastException for any other node kind, and a failed
        /// set read throws StatusException from GetDdItemReferences; when nothing matches,
        /// validRefInfo stays null and a Bad status is returned.
        /// </summary>
        public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
        {
            validRefInfo = null;

            ISetNode sourceEddNode = (ISetNode)sourceNode;
            
            // Stays Bad unless a match is found, so an empty reference set also returns Bad.
            Status returnStatus = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Warning);

            foreach (var ddItemReference in GetDdItemReferences(sourceEddNode, callContext))
            {
                NodeType nodeType;
                // The name test uses string inequality, which is ordinal and case-sensitive: a
                // target of "Items" does not match an item named "items".
                if (!(ddItemReference.DdItem is ReferenceArray) || // This check is redundant for references, but kept here for safety in case our map changes in a way that can break
                    !_ddItemToNodeTypeMap.TryGetValue(ddItemReference.DdItem.GetType(), out nodeType) || // We didn't see this DD Item as a type we know how to handle.
                    targetBrowseName != BuildBrowsePathFragment(ddItemReference))
                {
                    continue;
                }

                // The fragment passed here equals targetBrowseName, because only matching names
                // reach this point.
                validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(ddItemReference, sourceEddNode.TopologyElementNode.View.ConfigurationManager,
                                                                                                                        sourceEddNode.TopologyElementNode.View.AccessControlNode,
                                                                                                                        BuildBrowsePathFragment(ddItemReference),
                                                                                                                        nodeType, sourceEddNode.TopologyElementNode.WorkspaceHandle);

                // A null status code with the success flag set marks a good result; the break
                // means that with duplicate names the first item in set order wins.
                returnStatus = new Status(null, StatusType.Warning, true);
                break;
            }
            return returnStatus;
        }

        /// <summary>
        /// Returns an empty list when nothing passes. The filter is called on every built info, so
        /// it must not be null.
        /// </summary>
        public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
        {
            List<ReferenceInfo> references = new List<ReferenceInfo>();

            ISetNode sourceEddNode = (ISetNode)sourceNode;

            foreach (var ddItemReference in GetDdItemReferences(sourceEddNode, callContext))
            {
                NodeType nodeType;
                if (!(ddItemReference.DdItem is ReferenceArray) || // This check is redundant for references, but kept here for safety in case our map changes in a way that can break
                    !_ddItemToNodeTypeMap.TryGetValue(ddItemReference.DdItem.GetType(), out nodeType)) // We didn't see this DD Item as a type we know how to handle.
                {
                    continue;
                }

                var referenceInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(ddItemReference, sourceEddNode.TopologyElementNode.View.ConfigurationManager,
                                                                        sourceEddNode.TopologyElementNode.View.AccessControlNode,
                                                                        BuildBrowsePathFragment(ddItemReference),
                                                                        nodeType, sourceEddNode.TopologyElementNode.WorkspaceHandle);

                // The filter sees the finished ReferenceInfo, so each candidate is built even when
                // the filter then drops it.
                if (filter.Validate(referenceInfo))
                    references.Add(referenceInfo);                                                      

            }

            return references;
        }

        /// <summary>
        /// The loop body runs once: success breaks out and failure throws, so there is no retry,
        /// and only a successful result's ReferenceArrays are returned.
        /// </summary>
        private static IEnumerable<Reference> GetDdItemReferences(ISetNode setNode, CallContext callContext)
        {
            GetReferenceArraySetResult istatus;

            while (true)
            {
                istatus = ConfigurationSynchronousWrapper.GetReferenceArraySet((ISetNode)setNode, callContext);

                if (istatus.Status.IsSuccessful)
                {
                    break;
                }
                else
                {
                    // The message carries the node's browse name and the failing status for
                    // diagnosis.
                    throw new StatusException(istatus.Status, string.Format("Bad status attempting to BeginGetParameterSet: Items reference for Node {0}, with status {1}", ((INode)setNode).BrowseName, istatus.Status));
                }
            }

            return istatus.ReferenceArrays;
        }
       
        /// <summary>
        /// The cast throws InvalidCastException for any Reference that is not a
        /// ReferenceArrayReference; the name it returns is used both for matching and as the built
        /// node's browse name.
        /// </summary>
        public string BuildBrowsePathFragment(Reference reference)
        {
            return ((ReferenceArrayReference)reference).Name;
        }
    }
}

/*
 * Keeps a collection node's child references in step with the configuration item each reference
 * points to. Each reference Id is mapped in _nameMap to the name read from the
 * "ConfigurationReference" entry of its node data. GetAllReferences and GetOrCreateReference use
 * the same check while holding a lock on the inherited referenceList. If the stored name for an Id
 * matches the current one, the existing reference is kept. Otherwise references whose target
 * BrowseName equals that Id are deleted together with their nodes, and a fresh reference is added
 * and its name recorded.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class CollectionNode : ConfigurationNode
    {
        /// <summary>
        /// Maps a reference Id to the configuration item name it was created for; an Id absent here
        /// compares as an empty name.
        /// </summary>
        private Dictionary<string, string> _nameMap;

        public CollectionNode(NodeData nodeData, INodeBuilder builder, IReferenceProviderManager referenceProviderSelector, IAttributeProviderManager attributeProviderSelector)
               : base(nodeData, builder, referenceProviderSelector, attributeProviderSelector)
        {
            _nameMap = new Dictionary<string, string>();
        }

        /// <summary>
        /// Builds the result from the reference service's infos, reconciling each against
        /// referenceList and returning at most one reference per Id.
        /// </summary>
        public override IEnumerable<Reference> GetAllReferences(CallContext callContext, IFilter filter)
        {
            List<Reference> allReferences = new List<Reference>();
            string configurationReferenceName;

            foreach (ReferenceInfo item in base.ReferenceService().GetAllReferenceInfos(this, callContext, filter))
            {
                // A node is built for every returned info, even when the existing reference ends
                // up kept, and before the key check below can throw.
                var referenceNode = nodeBuilder.CreateNode(item.NodeInfo, this);

                if (!item.NodeInfo.Data.ContainsKey("ConfigurationReference"))
                {
                    throw new InvalidOperationException("Unable to find ConfigurationReferenceKey in node");
                }

                // The entry must be a Reference whose DdItem is an IdedItem; any other type throws
                // InvalidCastException.
                configurationReferenceName = ((Configuration.Interfaces.Items.DDItem.IdedItem)((Configuration.Interfaces.Items.Reference.Reference)item.NodeInfo.Data[
                    "ConfigurationReference"]).DdItem).Name;

                var localReferences = base.referenceList;

                var itemExists = false;

                // Both methods lock the same list instance, so their reconcile-and-add steps do
                // not interleave with each other.
                lock (localReferences)
                {
                    for (int referenceRunner = 0; referenceRunner < base.referenceList.Count; referenceRunner++)
                    {
                        var localReference = base.referenceList[referenceRunner];
                        if (item.Id == localReference.Id)
                        {
                            string nameInReference = "";
                            if (_nameMap.ContainsKey(localReference.Id))
                            {
                                nameInReference = _nameMap[localReference.Id];
                            }

                            // CompareTo is culture-sensitive and zero means equal. For example,
                            // stored "Pump1" against current "Pump1" keeps the reference, while
                            // "Pump2" sends it to the deletion below.
                            if (nameInReference.CompareTo(configurationReferenceName) == 0)
                            {
                                itemExists = true;
                                continue;
                            }

                            // Removal selects references by target BrowseName equal to the Id, not
                            // by reference Id.
                            var referenceToDelete = base.referenceList.Where(reference => reference.Target.BrowseName == localReference.Id).ToList();

                            foreach (Reference reference in referenceToDelete)
                            {
                                nodeBuilder.DeleteNode(reference.Target.NodeId);
                                base.referenceList.Remove(reference);
                            }

                            if (_nameMap.ContainsKey(localReference.Id))
                            {
                                _nameMap.Remove(localReference.Id);
                            }

                            // The list has just shrunk, so the index is reset to rescan it after
                            // the loop increment.
                            referenceRunner = 0;
                        }
                    }

                    if (!itemExists)
                    {
                        Reference reference = new Reference()
                        {
                            Source = NodeId,
                            Target = new Node() { BrowseName = referenceNode.BrowseName, BrowsePath = referenceNode.BrowsePath, NodeId = referenceNode.NodeId, TypeDefinition = referenceNode.TypeDefinition },
                            Type = item.ReferenceType,
                            Id = item.Id
                        };
                        AddReference(reference);
                        // Dictionary.Add throws if this Id is still mapped.
                        _nameMap.Add(item.Id, configurationReferenceName);
                    }

                    // Several infos with the same Id yield one entry. The entry is looked up in
                    // referenceList so that a reference kept from an earlier call is returned.
                    if (!allReferences.Exists(reference => reference.Id == item.Id))
                    {
                        allReferences.Add(base.referenceList.Find(reference => reference.Id == item.Id));
                    }
                }
            }

            return allReferences;
        }

        /// <summary>
        /// Performs the same name check for a single reference info. The new reference targets
        /// sourceNode instead of a freshly built node, and the method returns the list entry with
        /// the matching Id.
        /// </summary>
        protected override Reference GetOrCreateReference(INode sourceNode, ReferenceInfo currentReference, string targetBrowseName, CallContext callContext)
        {
            string configReferenceName;
            bool referenceAlreadyChecked = false;

            // The anonymous wrapper only holds currentReference; reading through it is the same as
            // reading the parameter.
            var treatReference = new
            {
                currentReference
            };

            if (!treatReference.currentReference.NodeInfo.Data.ContainsKey("ConfigurationReference"))
            {
                throw new InvalidOperationException("Unable to find ConfigurationReferenceKey in node");
            }

            configReferenceName = ((Configuration.Interfaces.Items.DDItem.IdedItem)((Configuration.Interfaces.Items.Reference.Reference)treatReference.currentReference.NodeInfo.Data["ConfigurationReference"]).DdItem).Name;

            string nameInReference;

            lock (base.referenceList)
            {
                for (int referenceRunner = 0; referenceRunner < base.referenceList.Count; referenceRunner++)
                {
                    var localReference = new
                    {
                        reference = base.referenceList[referenceRunner]
                    };

                    if (treatReference.currentReference.Id == localReference.reference.Id)
                    {
                        nameInReference = "";
                        if (_nameMap.ContainsKey(localReference.reference.Id))
                        {
                            nameInReference = _nameMap[localReference.reference.Id];
                        }

                        // An Id with no recorded name compares "" against the configuration name.
                        // It matches only an empty name, so an unmapped reference is normally
                        // replaced.
                        if (nameInReference.CompareTo(configReferenceName) == 0)
                        {
                            referenceAlreadyChecked = true;
                            continue;
                        }

                        var referenceToDelete = base.referenceList.Where(reference => reference.Target.BrowseName == localReference.reference.Id).ToList();

                        foreach (Reference reference in referenceToDelete)
                        {
                            nodeBuilder.DeleteNode(reference.Target.NodeId);
                            base.referenceList.Remove(reference);
                        }

                        if (_nameMap.ContainsKey(localReference.reference.Id))
                        {
                            _nameMap.Remove(localReference.reference.Id);
                        }

                        referenceRunner = 0;
                    }
                }

                // Reached with false when no entry had the Id or every matching entry was deleted;
                // either way a reference is added.
                if (!referenceAlreadyChecked)
                {
                    Reference localReference = new Reference()
                    {
                        Source = NodeId,
                        Target = new Node() { BrowseName = sourceNode.BrowseName, BrowsePath = sourceNode.BrowsePath, NodeId = sourceNode.NodeId, TypeDefinition = sourceNode.TypeDefinition },
                        Type = currentReference.ReferenceType,
                        Id = currentReference.Id
                    };
                    AddReference(localReference);

                    // Unlike GetAllReferences, an Id that is already mapped keeps its old name
                    // instead of throwing.
                    if (!_nameMap.ContainsKey(currentReference.Id))
                    {
                        _nameMap.Add(currentReference.Id, configReferenceName);
                    }
                }

                // Returned while the lock is still held; Find yields the first entry with this Id.
                return base.referenceList.Find(reference => reference.Id == currentReference.Id);
            }
        }

    }
}

/*
 * Builds and caches the references from an array-like configuration node to its element nodes, and
 * rebuilds an element when its configured item's name changes. GetAllReferences and
 * GetOrCreateReference both read the member name from the "ConfigurationReference" entry of each
 * reference's node data. They compare it with the name remembered for that reference Id in
 * mapNameToMemberName. On a mismatch they delete the old target nodes and drop their references
 * before adding a new one. Both run under a lock on the inherited referenceList, which they share
 * with the name map.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using ConfigurationReference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class ReferenceArrayNode : ConfigurationNode
    {
        /// <summary>
        /// Holds, per reference Id, the item name seen when the reference was created, so a later
        /// call can spot a renamed member; it is changed only under the lock on referenceList.
        /// </summary>
        private Dictionary<string, string> mapNameToMemberName;

        public ReferenceArrayNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            mapNameToMemberName = new Dictionary<string, string>();
        }

        /// <summary>
        /// Returns one reference per distinct Id from the reference service, creating or rebuilding
        /// each as needed; an element node is built for every item, even when the cached reference
        /// is reused.
        /// </summary>
        public override IEnumerable<Reference> GetAllReferences(CallContext callContext, IFilter filter)
        {
            List<Reference> newList = new List<Reference>();

            foreach (var item in base.ReferenceService().GetAllReferenceInfos(this, callContext, filter))
            {

                var elementNode = base.nodeBuilder.CreateNode(item.NodeInfo, this);

                // Missing configuration data is an error, not a skip, so one bad item aborts the
                // whole call.
                if (item.NodeInfo.Data.ContainsKey("ConfigurationReference") == false)
                {
                    throw new System.InvalidOperationException("Unable to find ConfigurationReferenceKey in node");
                }

                string memberName = ((IdedItem)((ConfigurationReference)item.NodeInfo.Data["ConfigurationReference"]).DdItem).Name;

                // The lock covers both referenceList and mapNameToMemberName, so the name check
                // and the rebuild happen together relative to GetOrCreateReference.
                lock (base.referenceList)
                {
                    bool createReference = true;

                    // Scans cached references with this Id: an unchanged name keeps the cached
                    // one, while a changed name removes stale entries and resets i to restart the
                    // scan over the shorter list.
                    for (int i = 0; i < base.referenceList.Count; i++)
                    {
                        var current = base.referenceList[i];

                        if (current.Id != item.Id)
                        {
                            continue;
                        }

                        // With no map entry the cached name is empty, so an unmapped reference
                        // counts as renamed unless the member name is empty too.
                        var cachedMemberName = "";

                        if (mapNameToMemberName.ContainsKey(current.Id))
                        {
                            cachedMemberName = mapNameToMemberName[current.Id];
                        }

                        if (cachedMemberName.CompareTo(memberName) == 0)
                        {
                            createReference = false;
                            continue;
                        }

                        // ToList takes a snapshot, so removing from referenceList inside the loop
                        // does not break the enumeration; stale entries are those whose target
                        // BrowseName equals the Id.
                        foreach (var staleReference in referenceList.Where(c => c.Target.BrowseName == current.Id).ToList())
                        {
                            base.nodeBuilder.DeleteNode(staleReference.Target.NodeId);
                            base.referenceList.Remove(staleReference);
                        }

                        if (mapNameToMemberName.ContainsKey(current.Id))
                        {
                            mapNameToMemberName.Remove(current.Id);
                        }

                        i = 0;
                    }

                    if (createReference)
                    {
                        var newReference = new Reference();
                        newReference.Source = base.NodeId;
                        newReference.Target = new Node();
                        newReference.Target.BrowseName = elementNode.BrowseName;
                        newReference.Target.BrowsePath = elementNode.BrowsePath;
                        newReference.Target.NodeId = elementNode.NodeId;
                        newReference.Target.TypeDefinition = elementNode.TypeDefinition;
                        newReference.Type = item.ReferenceType;
                        newReference.Id = item.Id;

                        AddReference(newReference);
                        // The name is recorded only after the reference is added, so the next call
                        // compares against this name.
                        mapNameToMemberName.Add(item.Id, memberName);
                    }

                    // Items sharing an Id are reported once, and the entry is taken from
                    // referenceList so callers get the cached reference.
                    if (!newList.Exists(c => c.Id == item.Id))
                    {
                        newList.Add(referenceList.Find(c => c.Id == item.Id));
                    }
                }

            }

            return newList;
        }

        /// <summary>
        /// Single-reference form of the same rename check: returns the cached reference for this Id
        /// when its member name is unchanged, otherwise builds a new one from the given node.
        /// </summary>
        protected override Reference GetOrCreateReference(INode node, ReferenceInfo referenceInfo, string key, CallContext callContext)
        {
            if (referenceInfo.NodeInfo.Data.ContainsKey("ConfigurationReference") == false)
            {
                throw new System.InvalidOperationException("Unable to find ConfigurationReferenceKey in node");
            }

            // Cache the refreshed names
            string memberName = ((IdedItem)((ConfigurationReference)referenceInfo.NodeInfo.Data["ConfigurationReference"]).DdItem).Name;
            bool createReference = true;

            lock (base.referenceList)
            {
                // Check to see if name has changed
                for (int i = 0; i < referenceList.Count; i++)
                {
                    var current = referenceList[i];

                    if (referenceInfo.Id != current.Id)
                    {
                        continue;
                    }

                    var cachedMemberName = "";

                    if (mapNameToMemberName.ContainsKey(current.Id))
                    {
                        cachedMemberName = mapNameToMemberName[current.Id];
                    }

                    // If the name is unchanged, createReference is set to false, which makes the
                    // method return the existing reference instead of building a new one.
                    if (cachedMemberName.CompareTo(memberName) == 0)
                    {
                        createReference = false;
                        continue;
                    }

                    // Name change detected: Remove the node from our caches, delete the node, and restart the enumeration
                    foreach (var staleReference in referenceList.Where(c => c.Target.BrowseName == current.Id).ToList())
                    {
                        base.nodeBuilder.DeleteNode(staleReference.Target.NodeId);
                        base.referenceList.Remove(staleReference);
                    }

                    if (mapNameToMemberName.ContainsKey(current.Id))
                    {
                        mapNameToMemberName.Remove(current.Id);
                    }

                    i = 0;
                }

                if (!createReference)
                {
                    return referenceList.Find(reference => reference.Id == referenceInfo.Id);
                }

                var newReference = new Reference();
                newReference.Source = base.NodeId;
                newReference.Target = new Node();
                newReference.Target.BrowseName = node.BrowseName;
                newReference.Target.BrowsePath = node.BrowsePath;
                newReference.Target.NodeId = node.NodeId;
                newReference.Target.TypeDefinition = node.TypeDefinition;
                newReference.Type = referenceInfo.ReferenceType;
                newReference.Id = referenceInfo.Id;

                AddReference(newReference);

                // The ContainsKey guard keeps a leftover map entry for this Id instead of letting
                // Add throw.
                if (!mapNameToMemberName.ContainsKey(referenceInfo.Id))
                {
                    mapNameToMemberName.Add(referenceInfo.Id, memberName);
                }

                // The reference is looked up by Id rather than returning newReference, so the
                // result is the first entry in referenceList with this Id.
                return referenceList.Find(reference => reference.Id == referenceInfo.Id);
            }
        }
    }
}

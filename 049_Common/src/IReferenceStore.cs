/*
 * Contract for storing named references per node. A reference is added for a node, looked up by
 * browse name in the Try pattern, listed with the others for a node id, or removed by name.
 */
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using System.Collections.Generic;

public interface IReferenceStore
{
    void AddReference(INode node, NamedItem reference);

    bool TryGetReference(NodeId nodeId, string browseName, out NamedItem reference);

    IEnumerable<NamedItem> GetReferencesById(NodeId nodeId);

    void RemoveReferenceByName(NodeId nodeId, string browseName);
}

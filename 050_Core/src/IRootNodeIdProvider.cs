/*
 * Single-call contract that returns a root NodeId.
 */
using Velledex.CCS.InformationModel.Data;

public interface IRootNodeIdProvider
{
    NodeId GetRootNodeId();
}

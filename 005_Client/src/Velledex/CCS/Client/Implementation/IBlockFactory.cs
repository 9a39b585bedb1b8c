/*
 * Creates a block from an information model node within a context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.Client.Implementation
{
    public interface IBlockFactory
    {
        IBlock CreateBlock(Node node, IModelContext modelContext, SystemId systemId);
    }
}

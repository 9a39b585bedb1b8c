/*
 * Creates an image from an information model node within a context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.Client.Implementation
{
    public interface IImageFactory
    {
        IImage CreateImage(Node node, IModelContext modelContext, SystemId systemId);
    }
}

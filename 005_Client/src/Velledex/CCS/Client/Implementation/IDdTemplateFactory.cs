/*
 * Creates a DD template from an information model node, scoped to a context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.Client.Implementation
{
    public interface IDdTemplateFactory
    {
        IDdTemplate CreateDdTemplate(Node node, IModelContext modelContext, SystemId systemId);
    }
}

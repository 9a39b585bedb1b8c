/*
 * Checks provider type packages and records node-type-to-provider mappings in two injected
 * registries. Reference providers must implement IReferenceProvider, attribute providers
 * IAttributeProvider, and each listed node type must derive from BaseNode. A failed check throws
 * partway through the loop, so node types mapped earlier from the same package stay registered.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.InformationModel.Bootstrapping;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;

public class ProviderTypeRegistrar : IAddressSpaceRegistration
{
    private readonly ITypeLookup m_referenceProviderTypes;
    private readonly ITypeMapper m_attributeProviderTypes;


    public ProviderTypeRegistrar(ITypeLookup referenceProviderTypes, ITypeMapper attributeProviderTypes)
    {
        m_referenceProviderTypes = referenceProviderTypes;
        m_attributeProviderTypes = attributeProviderTypes;
    }

    public void RegisterReferenceProvider(ReferenceProviderTypePackage providerTypePackage)
    {
        // IsAssignableFrom also accepts the IReferenceProvider interface type itself, not only
        // classes implementing it.
        if (!typeof(IReferenceProvider).IsAssignableFrom(providerTypePackage.ProviderType))
            throw new Exception(string.Format("Provider type not derived from IReferenceProvider: {0}", providerTypePackage.ProviderType.FullName));

        foreach (var nodeType in providerTypePackage.NodeTypes)
        {
            // IsSubclassOf returns false for BaseNode itself, so a reference provider cannot be
            // mapped to BaseNode directly.
            if (!nodeType.IsSubclassOf(typeof(BaseNode)))
                throw new Exception(string.Format("Node type not derived from BaseNode: {0}", nodeType.FullName));

            m_referenceProviderTypes.RegisterMapping(nodeType, providerTypePackage.ProviderType);
        }
    }

    public void RegisterNodeAttributeProvider(NodeAttributeProviderTypePackage attributeProviderTypePackage)
    {
        if (!typeof(IAttributeProvider).IsAssignableFrom(attributeProviderTypePackage.ProviderType))
            throw new Exception(string.Format("Attribute Provider type not derived from IAttributeProvider: {0}", attributeProviderTypePackage.ProviderType.FullName));

        var baseNodeType = typeof(BaseNode);

        foreach (var nodeType in attributeProviderTypePackage.NodeTypes)
        {
            // BaseNode itself is allowed here because IsSubclassOf would reject it, which lets an
            // attribute provider be mapped to the base node type.
            if (nodeType != baseNodeType)
            {
                if (!nodeType.IsSubclassOf(baseNodeType))
                    throw new Exception(string.Format("Node type not derived from BaseNode: {0}", nodeType.FullName));
            }

            m_attributeProviderTypes.AddMapping(nodeType, attributeProviderTypePackage.ProviderType);
        }
    }
}

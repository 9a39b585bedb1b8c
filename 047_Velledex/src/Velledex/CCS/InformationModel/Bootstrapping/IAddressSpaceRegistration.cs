/*
 * Registers provider types for references and for node attributes, each packaged with its node
 * types.
 */
namespace Velledex.CCS.InformationModel.Bootstrapping
{
    public interface IAddressSpaceRegistration
    {
        void RegisterReferenceProvider(ReferenceProviderTypePackage providerTypePackage);
        void RegisterNodeAttributeProvider(NodeAttributeProviderTypePackage attributeProviderTypePackage);
    }
}

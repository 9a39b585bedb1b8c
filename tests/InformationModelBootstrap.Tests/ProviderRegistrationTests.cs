/*
 * Checks ProviderTypeRegistrar against a fresh TypeRelationCache, with null as its second
 * constructor argument. A reference provider package registers its provider type for each node
 * type it lists. A package is refused with an exception when its provider type is the wrong kind
 * of provider for the call, or when it lists BaseNode as a node type. What was registered is read
 * back through GetRegisteredTypes.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.InformationModel.Aliasing;
using Velledex.CCS.InformationModel.Bootstrapping;
using Velledex.CCS.InformationModel.Framework.Common;
using Xunit;

namespace InformationModelBootstrap.Tests
{
    public class ProviderRegistrationTests
    {
        [Fact]
        public void AddressSpaceRegistration_RegistersAnExtraReferenceProviderForANodeType()
        {
            var referenceProviders = new TypeRelationCache();
            var registration = new ProviderTypeRegistrar(referenceProviders, null);

            registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(TopLevelFgAliasNode), typeof(VariableAliasNode) },
                ProviderType = typeof(VariableAliasReferenceProvider)
            });

            // Registration happens per node type, so each of the two listed types gets the
            // provider.
            Assert.Contains(typeof(VariableAliasReferenceProvider), referenceProviders.GetRegisteredTypes(typeof(TopLevelFgAliasNode)));
            Assert.Contains(typeof(VariableAliasReferenceProvider), referenceProviders.GetRegisteredTypes(typeof(VariableAliasNode)));
        }

        [Fact]
        public void AddressSpaceRegistration_RefusesATypeThatIsNoProvider_AndBaseNodeAsReferenceSource()
        {
            var referenceProviders = new TypeRelationCache();
            var registration = new ProviderTypeRegistrar(referenceProviders, null);

            // xUnit's Assert.Throws<Exception> matches the exact type, so these pass only if
            // System.Exception itself is thrown, not a subclass.
            Assert.Throws<Exception>(() => registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableAliasNode) },
                ProviderType = typeof(AliasAttributeProvider)
            }));
            Assert.Throws<Exception>(() => registration.RegisterNodeAttributeProvider(new NodeAttributeProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(VariableAliasNode) },
                ProviderType = typeof(VariableAliasReferenceProvider)
            }));
            Assert.Throws<Exception>(() => registration.RegisterReferenceProvider(new ReferenceProviderTypePackage
            {
                NodeTypes = new List<Type> { typeof(BaseNode) },
                ProviderType = typeof(VariableAliasReferenceProvider)
            }));
            // VariableAliasNode was listed in a refused package, yet the cache holds nothing for
            // it, so a refusal leaves no partial registration.
            Assert.Empty(referenceProviders.GetRegisteredTypes(typeof(VariableAliasNode)));
        }
    }
}

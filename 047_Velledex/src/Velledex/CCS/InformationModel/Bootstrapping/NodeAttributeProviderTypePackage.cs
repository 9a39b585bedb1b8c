/*
 * Mutable holder pairing a provider type with its node types; both are null until set.
 */
using System;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Bootstrapping
{
    public class NodeAttributeProviderTypePackage
    {
        public IEnumerable<Type> NodeTypes { get; set; }
        public Type ProviderType { get; set; }
    }
}

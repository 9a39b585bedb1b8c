/*
 * A provider type paired with its node types, shaped like the attribute package; both are null
 * until set.
 */
using System;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Bootstrapping
{
    public class ReferenceProviderTypePackage
    {
        public IEnumerable<Type> NodeTypes { get; set; }
        public Type ProviderType { get; set; }
    }
}

/*
 * Maps one attribute request to the resolver containers that can serve it.
 */
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using System.Collections.Generic;

namespace Velledex.CCS.Fdi.Core
{
    public interface IAttributeResolverLocator
    {
        /// <summary>
        /// Returns an enumerable, so one specifier can yield several containers or none.
        /// </summary>
        IEnumerable<AttributeResolverContainer> GetAttributeResolvers(EddAttributesSpecifier attributesSpecifier);
    }
}

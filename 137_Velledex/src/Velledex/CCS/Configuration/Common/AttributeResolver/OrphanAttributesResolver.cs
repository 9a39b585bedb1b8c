/*
 * Acts as a fallback resolver that answers every requested attribute with an AttributeNotSupported
 * status and a null value. It never claims an attribute through CanResolve. It reports itself only
 * through CanResolveOrphanAttribute.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class OrphanAttributesResolver : IAttributeResolver
    {
        public IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            // A null specifier or an empty attribute list is rejected, so a call always returns at
            // least one result.
            if (attributesSpecifier == null)
            {
                throw new System.ArgumentNullException(nameof(attributesSpecifier));
            }
            if (!attributesSpecifier.Attributes.Any())
            {
                throw new System.ArgumentException("attributesSpecifier contains no attributes");
            }

            var orphanAttributeResults = new List<AttributeResult>();
            // One result per requested attribute, in request order; a name requested twice yields
            // two identical results.
            foreach (var attributeSpecifier in attributesSpecifier.Attributes)
            {
                var orphanResult = new AttributeResult(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.AttributeNotSupported),null,attributeSpecifier.AttributeName);
                orphanAttributeResults.Add(orphanResult);
            }
            return orphanAttributeResults;
        }

        public bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // Always false, so no attribute name and identifier combination selects this resolver.
            return false;
        }

        public bool CanResolveOrphanAttribute()
        {
            return true;
        }
    }
}

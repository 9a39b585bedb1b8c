/*
 * Splits a request's attributes among resolvers and returns one task per resolver. Each attribute
 * goes to the first resolver, in list order, whose CanResolve accepts it for the given access
 * identifier. A resolver's attributes are wrapped in a new EddAttributesSpecifier that keeps the
 * request's item reference identifier and context. Attributes that no resolver claims are sent
 * together to the first resolver reporting CanResolveOrphanAttribute. If no such resolver exists,
 * an error is logged and those attributes get no task.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class AttributeRetrievalTaskDistributer : IAttributeRetrievalTaskDistributer
    {
        private readonly ILogger _logger;

        public AttributeRetrievalTaskDistributer(ILogger logger)
        {
            _logger = logger;
        }

        public List<AttributeResolverContainer> AssignTask(IDdAttributeAccessIdentifier attributeAccessIdentifier,
            EddAttributesSpecifier attributesSpecifier, IEnumerable<IAttributeResolver> attributeResolvers)
        {
            if (attributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(attributeAccessIdentifier));
            }

            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            if (attributeResolvers == null)
            {
                throw new ArgumentNullException(nameof(attributeResolvers));
            }

            Dictionary<IAttributeResolver, List<AttributeSpecifier>> resolverAttributeSpecifiersPairs = new Dictionary<IAttributeResolver, List<AttributeSpecifier>>();
            List<AttributeSpecifier> unassignedAttributes = new List<AttributeSpecifier>();
            // The resolvers are walked once per attribute and again in the orphan search, so a
            // lazy sequence is turned into a list once; an argument that is already a list is used
            // as it is.
            var attributeResolverList = (attributeResolvers as IList<IAttributeResolver> ?? attributeResolvers.ToList());

            foreach (AttributeSpecifier attribute in attributesSpecifier.Attributes)
            {
                // A false result means no resolver claimed the attribute, so it is collected for
                // the orphan resolver.
                if (!TryAddToResolverAttributeSpecifiersPairs(resolverAttributeSpecifiersPairs, attributeAccessIdentifier, attribute, attributeResolverList))
                {
                    unassignedAttributes.Add(attribute);
                }
            }

            List<AttributeResolverContainer> tasks = new List<AttributeResolverContainer>();
            // Each resolver gets exactly one container, holding its attributes in the order they
            // appeared in the request.
            foreach (KeyValuePair<IAttributeResolver, List<AttributeSpecifier>> resolverAttributeSpecifiersPair in resolverAttributeSpecifiersPairs.ToList())
            {
                EddAttributesSpecifier attributesSpecifierForThisResolver = new EddAttributesSpecifier(attributesSpecifier.DdItemReferenceIdentifier, resolverAttributeSpecifiersPair.Value, attributesSpecifier.Context);
                tasks.Add(new AttributeResolverContainer(resolverAttributeSpecifiersPair.Key, attributesSpecifierForThisResolver));
            }

            // For example, with attributes A, B and C, where resolver R1 claims A and C and nobody
            // claims B, the result is R1 with [A, C] plus the orphan resolver with [B].
            if (unassignedAttributes.Any())
            {
                bool resolverLocated = false;
                // Only the first orphan-capable resolver is used. It may be a resolver that
                // already has a task, in which case it receives a second container.
                foreach (IAttributeResolver supplier in attributeResolverList)
                {
                    if (supplier.CanResolveOrphanAttribute())
                    {
                        EddAttributesSpecifier attributesSpecifierForThisResolver = new EddAttributesSpecifier(attributesSpecifier.DdItemReferenceIdentifier, unassignedAttributes, attributesSpecifier.Context);
                        tasks.Add(new AttributeResolverContainer(supplier, attributesSpecifierForThisResolver));
                        resolverLocated = true;
                        break;
                    }
                }

                // Nothing is thrown here. The NotImplementedException is only attached to the log
                // entry, and the unassigned attributes are missing from the returned tasks.
                if (resolverLocated == false)
                {
                    var logEntry = new LogEntry("Unable to locate a orphant attribute resolver", TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", new NotImplementedException("Orphan attribute resolver not implemented"));
                    if (_logger.ShouldLog(logEntry))
                    {
                        _logger.Log(logEntry);
                    }
                }
            }

            return tasks;
        }

        /// <summary>
        /// Returns true when the attribute was assigned. The first resolver that accepts it wins,
        /// even if later resolvers could also resolve it.
        /// </summary>
        private bool TryAddToResolverAttributeSpecifiersPairs(Dictionary<IAttributeResolver, List<AttributeSpecifier>> resolverAttributeSpecifiersPairs, IDdAttributeAccessIdentifier attributeAccessIdentifier, AttributeSpecifier attribute, IEnumerable<IAttributeResolver> attributeResolvers)
        {
            if (resolverAttributeSpecifiersPairs == null)
            {
                throw new ArgumentNullException(nameof(resolverAttributeSpecifiersPairs));
            }

            if(attributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(attributeAccessIdentifier));
            }

            bool retVal = false;
            foreach (var supplier in attributeResolvers)
            {
                if (supplier.CanResolve(attributeAccessIdentifier, attribute.AttributeName))
                {
                    // The first attribute claimed by a resolver creates its list, and later ones
                    // are appended to that list.
                    if (!resolverAttributeSpecifiersPairs.TryGetValue(supplier, out List<AttributeSpecifier> attributesToRetrieve))
                    {
                        var newAttributeSpecifierList = new List<AttributeSpecifier> {attribute};
                        resolverAttributeSpecifiersPairs.Add(supplier, newAttributeSpecifierList);
                    }
                    else
                    {
                        attributesToRetrieve.Add(attribute);
                    }
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }
    }
}

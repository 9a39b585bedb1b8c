/*
 * Resolves the EnumeratedItemSet attribute by asking the EDD service for the child items stored
 * under a key derived from the requested attribute, and turning each child into an EnumeratedItem.
 * GetAttributes builds that key from the identifier's attribute access key plus a trailing
 * Enumerations element, and passes it to EddService.GetChildren. It then reads each child's Index,
 * Value and Help features, wraps the list with a status, and hands it to CreateMultipleResults. If
 * the identifier is not an attribute access identifier, it throws; an ObjectDisposedException
 * instead produces a single ObjectDisposed result.
 */
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// EnumeratedItemSetResolver
    /// </summary>
    public class EnumeratedItemSetResolver : AttributeResolver
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumeratedItemSetResolver"/> class.
        /// </summary>
        /// <param name="eddService">The edd service</param>
        /// <param name="errorHandlerLocator">The attribute error handler locator.</param>
        /// <param name="logger">The logger</param>
        public EnumeratedItemSetResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger) : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        /// Determines whether this resolver can resolve the specified attribute
        /// considering information from the provided reference identifier
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">The dd attribute access identifier</param>
        /// <param name="attributeName">Name of the attribute</param>
        /// <returns>
        ///   <c>true</c> if this instance can resolve the specified attribute; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // Only the attribute name decides the answer. The identifier is never inspected, so a
            // null identifier is accepted here, unlike the sibling resolvers.
            return attributeName == AttributeNameEnum.EnumeratedItemSet;
        }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <param name="attributesSpecifier">The attributes specifier</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">attributesSpecifier.DdItemReferenceIdentifier is not an IDdAttributeAccessIdentifier</exception>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            // A null identifier, or one of another type, fails this test and falls through to the
            // ArgumentException at the end.
            if (attributesSpecifier.DdItemReferenceIdentifier is IDdAttributeAccessIdentifier identifier)
            {
                ConfigurationStatus status;
                // Declared outside the try blocks so the inner finally can dispose it even when
                // converting a child throws.
                IEnumerator<EddServiceReference> enumerator = null;
                try
                {
                    // Order matters here: the existing key elements come first and the
                    // Enumerations element with index 0 is appended last. For example, key
                    // elements [A, B] become [A, B, Enumerations/0].
                    var keyElements = new List<ReferenceIdentifierElement>();
                    var enumeratedItemSetElement = new ReferenceIdentifierElement(ItemTypeEnum.Enumerations, 0);

                    keyElements.AddRange(identifier.AttributeAccessKey.KeyElements);
                    keyElements.Add(enumeratedItemSetElement);

                    var compoundKey = new CompoundKey(keyElements);

                    var specifier = new EddChildrenSpecifier(new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Enumerations, compoundKey), context);

                    List<EnumeratedItem> enumeratedItemSet = null;
                    IEnumerable<EddServiceReference> enumeratedReference = EddService.GetChildren(specifier);

                    status = new ConfigurationStatus();

                    if (status.IsSuccessful)
                    {
                        // If no children come back, the status is set to EnumeratedItemSetNotFound
                        // and the list stays null. An empty sequence instead gives an empty list
                        // with the successful default status.
                        if (null == enumeratedReference)
                        {
                            status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.EnumeratedItemSetNotFound);
                        }
                        else
                        {
                            try
                            {
                                enumeratedItemSet = new List<EnumeratedItem>();
                                enumerator = enumeratedReference.GetEnumerator();
                                while (enumerator.MoveNext())
                                {
                                    var current = enumerator.Current;
                                    var index = current.LookUpFeature(FeatureType.Index);
                                    var value = current.LookUpFeature(FeatureType.Value);
                                    var helpFeature = current.LookUpFeature(FeatureType.Help);

                                    Help helpValue;
                                    // A missing Help feature becomes empty text flagged false. A
                                    // defined one is cast to string and flagged true.
                                    if (!helpFeature.IsDefined)
                                    {
                                        helpValue = new Help("", false);
                                    }
                                    else
                                    {
                                        helpValue = new Help((string)helpFeature.Value, true);
                                    }

                                    // Convert.ToUInt32 throws OverflowException for a negative
                                    // index or one above uint.MaxValue; for example, an index of 3
                                    // becomes 3u. Any such exception propagates after the
                                    // enumerator is disposed, because only ObjectDisposedException
                                    // is caught.
                                    EnumeratedItem newEnumItem = new EnumeratedItem(Convert.ToUInt32(index.Value), value.Value.ToString(), helpValue);
                                    enumeratedItemSet.Add(newEnumItem);
                                }
                            }
                            finally
                            {
                                enumerator?.Dispose();
                            }
                        }
                    }
                    // The status and the list travel together, so a not-found result carries a
                    // null value.
                    var returnValue = new AttributeResult(status, enumeratedItemSet, AttributeNameEnum.EnumeratedItemSet);
                    return CreateMultipleResults(attributesSpecifier, returnValue);
                }
                catch (ObjectDisposedException)
                {
                    // This catch covers the key building, the GetChildren call and the enumeration
                    // alike. Unlike the normal path, the result skips CreateMultipleResults and
                    // holds exactly one entry with a null value.
                    var attrResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed), null, AttributeNameEnum.EnumeratedItemSet);
                    return new List<AttributeResult> { attrResult };
                }
            }

            throw new ArgumentException("attributesSpecifier.DdItemReferenceIdentifier is not an IDdAttributeAccessIdentifier");
        }
    }
}

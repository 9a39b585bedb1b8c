/*
 * Turns the bit enumeration children of a device description item into a list of BitEnumeratedItem
 * values for the BitEnumeratedItemSet attribute. CanResolve accepts a request only when the access
 * key ends in a BitEnumerations element and that attribute is asked for. GetAttributes first calls
 * GetEddServiceReferences to fetch the child references from the EDD service, then reads each
 * child's features into one item. The finished list, or null on failure, goes with the lookup
 * status into a single AttributeResult, which CreateMultipleResults expands for the specifier.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.BitEnumeration;
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// This AttributeResolver resolves the bit enumerated items of a BitEnumeratedItemSet DD item
    /// </summary>
    public class BitEnumeratedItemSetResolver : AttributeResolver
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eddService">IEddService interface used to lookup part of the device description tree</param>
        /// <param name="errorHandlerLocator"> IAttributeValueErrorHandlerLocator  to handle errors</param>
        /// <param name="logger">ILogger interface used to log message</param>
        public BitEnumeratedItemSetResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        /// Method to determine if an attribute can be resolved from this resolver
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">The attribute identified DDI used to find the item</param>
        /// <param name="attributeName">The requested attribute</param>
        /// <returns>True if can be resolved, false if cannot be resolved</returns>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // Last() throws InvalidOperationException if KeyElements is empty, so a key with at
            // least one element is a precondition.
            if (ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements.Last().ItemType == ItemTypeEnum.BitEnumerations)
            {
                return attributeName == AttributeNameEnum.BitEnumeratedItemSet;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the bit enumerated items attribute
        /// </summary>
        /// <param name="attributesSpecifier">The specifier used to determine what attributes are wanted</param>
        /// <param name="context">An invocation context used to track relationships between client and server</param>
        /// <returns>An attribute result collection</returns>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            Status status = GetEddServiceReferences(attributesSpecifier, out IEnumerable<EddServiceReference> eddServiceReferences, context);
            // Stays null when the lookup fails, so the result then carries a null value next to
            // the failing status instead of an empty list.
            List<BitEnumeratedItem> bitEnumeratedItems = null;

            // An empty but successful set of children yields an empty list rather than null.
            if (status.IsSuccessful)
            {
                bitEnumeratedItems = new List<BitEnumeratedItem>();

                foreach (EddServiceReference eddServiceReference in eddServiceReferences)
                {
                    IFeature itemKeyFeature = eddServiceReference.LookUpFeature(FeatureType.Value);

                    // Children without a Value feature are dropped without any log or status
                    // change, so the returned list can be shorter than the child count.
                    if (!itemKeyFeature.IsDefined)
                    {
                        continue;
                    }

                    IFeature labelFeature = eddServiceReference.LookUpFeature(FeatureType.Description);

                    // Children without a Description feature are dropped the same way, because the
                    // item cannot be built without a label.
                    if (!labelFeature.IsDefined)
                    {
                        continue;
                    }

                    IFeature helpFeature = eddServiceReference.LookUpFeature(FeatureType.Help);

                    Help help;

                    if (helpFeature.IsDefined)
                    {
                        // The second Help argument records whether the feature was defined. The
                        // undefined case gets an empty string with false, so consumers can tell it
                        // apart from a defined empty help text.
                        help = new Help((string)helpFeature.Value, true);
                    }
                    else
                    {
                        help = new Help(string.Empty, false);
                    }

                    IFeature functionalClassFeature = eddServiceReference.LookUpFeature(FeatureType.BitFunctionalClass);

                    FunctionalClass functionalClass;

                    if (functionalClassFeature.IsDefined)
                    {
                        functionalClass = new FunctionalClass((ClassEnum)functionalClassFeature.Value, true);
                    }
                    else
                    {
                        // When the feature is missing, default(ClassEnum) is only a filler value,
                        // and the false flag marks it as not defined.
                        functionalClass = new FunctionalClass(default(ClassEnum), false);
                    }

                    IFeature valueStatusClassFeature = eddServiceReference.LookUpFeature(FeatureType.BitStatusClass);

                    BitStatusClass bitStatusClass;

                    if (valueStatusClassFeature.IsDefined)
                    {
                        bitStatusClass = new BitStatusClass((BitStatusClassEnum)valueStatusClassFeature.Value, true);
                    }
                    else
                    {
                        bitStatusClass = new BitStatusClass(default(BitStatusClassEnum), false);
                    }

                    IFeature bitDefinitionsFeature = eddServiceReference.LookUpFeature(FeatureType.BitOutputClass);

                    List<BitOutputClass> bitOutputClasss = new List<BitOutputClass>();

                    if (bitDefinitionsFeature.IsDefined)
                    {
                        // A defined value that is not an IList gives an empty list that is still
                        // flagged as defined at the BitOutputClassList step.
                        IList bitDefinitionsFeatureValue = bitDefinitionsFeature.Value as IList;

                        if (bitDefinitionsFeatureValue != null)
                        {
                            foreach (var bitDefinition in bitDefinitionsFeatureValue)
                            {
                                // Entries that are not int[] are skipped. Each int[] must hold at
                                // least three values, or the indexing below throws
                                // IndexOutOfRangeException.
                                int[] bitDefinitionsValues = bitDefinition as int[];

                                if (bitDefinitionsValues != null)
                                {
                                    BitOutputClassEnum bitOutputsClassEnum = (BitOutputClassEnum)bitDefinitionsValues[0];
                                    ModeAndReliabilityEnum modeAndReliabilityEnum = (ModeAndReliabilityEnum)bitDefinitionsValues[1];
                                    // Convert.ToUInt16 throws OverflowException for a negative
                                    // value or one above 65535. For example, the entry {2, 1, 5}
                                    // gives output class 2, mode and reliability 1, and bit 5.
                                    ushort bit = Convert.ToUInt16(bitDefinitionsValues[2]);

                                    BitOutputClass bitOutputClass = new BitOutputClass(bitOutputsClassEnum, modeAndReliabilityEnum, bit);
                                    bitOutputClasss.Add(bitOutputClass);
                                }
                            }
                        }
                    }

                    // The defined flag comes from the feature itself and not from how many entries
                    // were parsed, so defined-but-empty is a possible state.
                    BitOutputClassList bitOutputClassList = new BitOutputClassList(bitOutputClasss, bitDefinitionsFeature.IsDefined);
                    StatusClass statusClass = new StatusClass(bitStatusClass, bitOutputClassList);

                    // Convert.ToUInt32 throws if the Value feature is negative or not numeric, and
                    // such an exception leaves GetAttributes uncaught.
                    BitEnumeratedItem bitEnumeratedItem = new BitEnumeratedItem(Convert.ToUInt32(itemKeyFeature.Value), labelFeature.Value.ToString(), help, functionalClass, statusClass);
                    bitEnumeratedItems.Add(bitEnumeratedItem);
                }
            }

            // The attribute name is fixed and not taken from the specifier, because CanResolve
            // admits only this one name.
            AttributeResult attributeResult = new AttributeResult(status, bitEnumeratedItems, AttributeNameEnum.BitEnumeratedItemSet);

            return CreateMultipleResults(attributesSpecifier, attributeResult);
        }

        /// <summary>
        /// Returns the lookup status and sets eddServiceReferences on every path, null on failure.
        /// Callers should read the references only when the status is successful.
        /// </summary>
        private Status GetEddServiceReferences(EddAttributesSpecifier attributesSpecifier, out IEnumerable<EddServiceReference> eddServiceReferences, CallHandleContext context)
        {
            // This ArgumentException is thrown outside the try block, so it reaches the caller of
            // GetAttributes.
            if (!(attributesSpecifier.DdItemReferenceIdentifier is IDdAttributeAccessIdentifier ddAttributeAccessIdentifier))
            {
                throw new ArgumentException("attributesSpecifier.DdItemReferenceIdentifier is not an IDdAttributeAccessIdentifier");
            }

            Status status;

            try
            {
                List<ReferenceIdentifierElement> keyParts = new List<ReferenceIdentifierElement>();
                // The children are addressed by appending a BitEnumerations element with id 0 to
                // the caller's key. For example, a key [A, B] becomes [A, B, (BitEnumerations,
                // 0)].
                ReferenceIdentifierElement keyPart = new ReferenceIdentifierElement(ItemTypeEnum.BitEnumerations, 0);

                keyParts.AddRange(ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements);
                keyParts.Add(keyPart);
                CompoundKey compoundKey = new CompoundKey(keyParts);

                EddChildrenSpecifier eddChildrenSpecifier = new EddChildrenSpecifier(new AttributeKeywordReferenceIdentifier(ItemTypeEnum.BitEnumerations, compoundKey), context);

                // A null return is treated as a lookup failure below; a non-null empty sequence
                // counts as success.
                eddServiceReferences = EddService.GetChildren(eddChildrenSpecifier);
                status = new ConfigurationStatus();

                if (eddServiceReferences == null)
                {
                    status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnableToLookupHelp);
                }
            }
            catch (ObjectDisposedException)
            {
                // Only ObjectDisposedException is turned into a status; any other exception from
                // GetChildren propagates to the caller.
                status = new ConfigurationStatus(StatusCodes.CommonStatus.EcomInvalidPackage);
                eddServiceReferences = null;
            }

            return status;
        }
    }
}

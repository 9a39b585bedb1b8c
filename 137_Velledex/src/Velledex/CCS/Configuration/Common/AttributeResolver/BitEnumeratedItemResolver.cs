/*
 * Resolves the BitEnumeratedItem attribute of one entry in a bit enumeration. CanResolve accepts
 * only keys whose last element is an outer item array loop element. GetAttributes fetches every
 * bit-sequence child through the inherited GetBitEnumeratedItems and picks the first child whose
 * value equals that last element's item id. It then assembles the child's label, help, functional
 * class, status class and output classes into one BitEnumeratedItem. When the fetch fails or no
 * child matches, the item stays null and the fetch status or AssertionFailed is reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.BitEnumeration;
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class BitEnumeratedItemResolver : BitAttrbuteResolver
    {
        public BitEnumeratedItemResolver(
            IEddService eddService,
            IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        /// The can resolve for BitEnumeratedItem.
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">
        /// The DDAttributeAccessIdentifier for attributes.
        /// </param>
        /// <param name="attributeName">
        /// The attributes name.
        /// </param>
        /// <returns>
        /// The can resolve for BitEnumeratedItem.
        /// </returns>
        public override bool CanResolve(
            IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
            AttributeNameEnum attributeName)
        {
            // Last() throws InvalidOperationException on a key with no elements; the attribute
            // name is checked only after the key shape matches.
            if (ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements.Last().ItemType
                == ItemTypeEnum.OuterItemArrayLoopElement)
            {
                return attributeName == AttributeNameEnum.BitEnumeratedItem;
            }

            return false;
        }

        /// <summary>
        /// The get attributes.
        /// </summary>
        /// <param name="attributesSpecifier">
        /// The attributes specifier.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        /// <returns>
        /// IEnumerable of GetAttributes.
        /// </returns>
        public override IEnumerable<AttributeResult> GetAttributes(
            EddAttributesSpecifier attributesSpecifier,
            CallHandleContext context)
        {
            // The identifier must carry an attribute access key, since both the child lookup and
            // the match below read its last element.
            IDdAttributeAccessIdentifier ddAttributeAccessIdentifier =
                attributesSpecifier.DdItemReferenceIdentifier as IDdAttributeAccessIdentifier;
            Status status;
            IEnumerable<EddServiceReference> eddServiceReferences;
            BitEnumeratedItem bitEnumeratedItem = null;

            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentException(
                    "attributesSpecifier.DdItemReferenceIdentifier is not an IDdAttributeAccessIdentifier");
            }

            status = GetBitEnumeratedItems(
                attributesSpecifier,
                ddAttributeAccessIdentifier,
                out eddServiceReferences,
                context);

            // On a failed fetch the loop is skipped and that status is reported with a null item;
            // the loop relies on the helper giving a non-success status whenever it returns no
            // references.
            if (status.IsSuccessful)
            {
                foreach (var eddServiceReference in eddServiceReferences)
                {
                    Help help;
                    FunctionalClass functionalClass;
                    BitStatusClass bitStatusClass;
                    var outputClassList = new List<BitOutputClass>();
                    // All six features are looked up for every child, but only Value and
                    // Description decide whether the child matches.
                    IFeature itemInfo = eddServiceReference.LookUpFeature(FeatureType.Value);
                    IFeature labelFeature =
                        eddServiceReference.LookUpFeature(FeatureType.Description);
                    IFeature helpFeature =
                        eddServiceReference.LookUpFeature(FeatureType.Help);
                    IFeature classFeature = eddServiceReference.LookUpFeature(FeatureType.BitFunctionalClass);
                    IFeature observabilityRangeFeature =
                        eddServiceReference.LookUpFeature(FeatureType.BitStatusClass);
                    IFeature modesAffectedFeature =
                        eddServiceReference.LookUpFeature(FeatureType.BitOutputClass);
                    IList indicators = null;
                    // A child matches when its value, converted to uint, equals the item id of the
                    // last key element; for a key ending in a loop element with id 4, the first
                    // child with a description and Value 4 is chosen.
                    if (itemInfo.IsDefined && labelFeature.IsDefined
                                           && Convert.ToUInt32(itemInfo.Value)
                                           == ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements.Last()
                                               .ItemId)
                    {
                        // Each optional feature becomes an object with a defined flag, so an
                        // absent help, class or status class gives an empty or not-defined value
                        // instead of null.
                        if (helpFeature.IsDefined)
                        {
                            help = new Help((string)helpFeature.Value, true);
                        }
                        else
                        {
                            help = new Help("", false);
                        }

                        if (classFeature.IsDefined)
                        {
                            // These are unboxing casts, so the feature value must be boxed as the
                            // enum or its underlying type, otherwise InvalidCastException is
                            // thrown.
                            functionalClass = new FunctionalClass((ClassEnum)classFeature.Value, true);
                        }
                        else
                        {
                            functionalClass = new FunctionalClass(ClassEnum.NotDefined, false);
                        }

                        if (observabilityRangeFeature.IsDefined)
                        {
                            bitStatusClass = new BitStatusClass(
                                (BitStatusClassEnum)observabilityRangeFeature.Value,
                                true);
                        }
                        else
                        {
                            bitStatusClass = new BitStatusClass(BitStatusClassEnum.UNDEFINED, false);
                        }

                        if (modesAffectedFeature.IsDefined)
                        {
                            // A value that is not an IList leaves indicators null, so no output
                            // classes are read.
                            indicators = modesAffectedFeature.Value as IList;
                        }

                        if (indicators != null)
                        {
                            foreach (var element in indicators)
                            {
                                // Only int[] entries are used, each read as output class, mode and
                                // reliability, then priority; {2, 1, 5} gives priority 5, other
                                // entry types are skipped, and an array shorter than three throws
                                // IndexOutOfRangeException.
                                if (element is int[])
                                {
                                    int[] tripleton = element as int[];
                                    BitOutputClassEnum bitOutputClass =
                                        (BitOutputClassEnum)tripleton[0];
                                    ModeAndReliabilityEnum modeAndReliability =
                                        (ModeAndReliabilityEnum)tripleton[1];
                                    // Convert.ToUInt16 throws OverflowException for a negative
                                    // priority or one above 65535.
                                    ushort Priority = Convert.ToUInt16(tripleton[2]);
                                    BitOutputClass newBitOutputClass = new BitOutputClass(
                                        bitOutputClass,
                                        modeAndReliability,
                                        Priority);
                                    outputClassList.Add(newBitOutputClass);
                                }
                            }
                        }

                        // The defined flag comes from the feature itself, so a defined feature
                        // whose entries were all skipped still yields an empty list marked as
                        // defined.
                        BitOutputClassList outputClasses = new BitOutputClassList(
                            outputClassList,
                            modesAffectedFeature.IsDefined);
                        StatusClass statusClassObject = new StatusClass(bitStatusClass, outputClasses);
                        bitEnumeratedItem = new BitEnumeratedItem(
                            Convert.ToUInt32(itemInfo.Value),
                            labelFeature.Value.ToString(),
                            help,
                            functionalClass,
                            statusClassObject);
                        // Stops at the first match, so later children with the same value are
                        // ignored.
                        break;
                    }
                }

                // Reached only after a successful fetch, so an empty child list or no matching
                // value gives AssertionFailed.
                if (bitEnumeratedItem == null)
                {
                    status = new ConfigurationStatus(ConfigurationStatusCode.AssertionFailed);
                }
            }

            // The result is named after the first requested attribute; an empty attribute list
            // makes First() throw InvalidOperationException.
            AttributeResult attributeResult = new AttributeResult(
                status,
                bitEnumeratedItem,
                attributesSpecifier.Attributes.First().AttributeName);

            return CreateMultipleResults(attributesSpecifier, attributeResult);
        }
    }
}

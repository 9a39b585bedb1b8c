/*
 * Builds an aggregate label for a variable reference one term at a time, appending labels,
 * descriptions and bracketed indices to the shared AggregateStateInformation. SetAttributeForTerm
 * picks what to append from two things: the kind of reference (list or value array, file,
 * collection, reference array, record) and the term's current ActionKind. UpdateTermState then
 * moves that ActionKind from Read to Write, Execute, Reset or Unknown, depending on whether a
 * prefix was found and whether the term is the final one. Subclasses supply the index text, the
 * parameter descriptions and the per-language fallback text. ConvertFinalResult leaves the
 * accumulated result as it is.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// Abstract so that subclasses decide how indices, parameter descriptions and the fallback text
    /// are formatted; this class decides where and when they are appended.
    /// </summary>
    public abstract class LabelResolver : AggregateAttributeResolver
    {
        protected LabelResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        /// Calls Last() on the key elements, so an empty KeyElements sequence throws
        /// InvalidOperationException instead of returning false.
        /// </summary>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            switch (attributeName)
            {
                case AttributeNameEnum.Label:
                    // Only Label is resolved here, and not when the last key element has item type
                    // Bit; that value is left as it stands.
                    return ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements.Last().ItemType != ItemTypeEnum.Bit;
                // Every attribute name other than Label is declined.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Supplies the bracketed index text that follows a list or value array label, and that is
        /// added for a reference array in the Write state.
        /// </summary>
        protected abstract AttributeResult GetIndexInBrackets(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements);
        /// <summary>
        /// Tried before GetLabel wherever an element is named; a true result wins, and the label is
        /// then never looked up.
        /// </summary>
        protected abstract bool GetParameterDescription(ReferenceIdentifierElement referenceIdentifierElement,
                                                        EddAttributesSpecifier originalAttributesSpecifier,
                                                        out AttributeResult attributeResult);
        /// <summary>
        /// Used only in the list or value array branch, when the first element has neither a
        /// parameter description nor a label.
        /// </summary>
        protected abstract string GetNoLabelAvailableString(string languageName);

        protected override void SetAttributeForTerm(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements,
                                                    EddAttributesSpecifier originalAttributesSpecifier,
                                                    AggregateStateInformation aggregateInfo)
        {
            // A term whose prefix already came from a collection shown as a menu contributes
            // nothing to the label.
            if (aggregateInfo.PrefixIsFromCollectionAsMenu)
            {
                return;
            }

            // The name part is skipped in the Write and Execute states, but the index is always
            // appended; for example Read gives "name" followed by "[index]", while Write gives
            // only "[index]".
            if (IsListOrValueArray(referenceIdentifierElements))
            {
                if (aggregateInfo.TermState != ActionKind.Write && aggregateInfo.TermState != ActionKind.Execute)
                {
                    // First() throws if the sequence is empty.
                    ReferenceIdentifierElement firstIdentifierElement = referenceIdentifierElements.First();
                    if (GetParameterDescription(firstIdentifierElement, originalAttributesSpecifier, out var description))
                    {
                        aggregateInfo.AppendString(description);
                    }
                    else if (GetLabel(firstIdentifierElement, originalAttributesSpecifier, out var label))
                    {
                        aggregateInfo.AppendString(label);
                    }
                    else
                    {
                        // The fallback is wrapped as a Label result with a freshly constructed
                        // ConfigurationStatus, so it is appended like a real label.
                        aggregateInfo.AppendString(new AttributeResult(new ConfigurationStatus(),
                                                                        GetNoLabelAvailableString(originalAttributesSpecifier.Context.Context.LanguageName),
                                                                        AttributeNameEnum.Label));
                    }
                }

                aggregateInfo.AppendString(GetIndexInBrackets(referenceIdentifierElements));
                // Returning here keeps lists and value arrays out of the reference-kind check
                // below, which would otherwise reject them.
                return;
            }

            // Beyond this point the reference can only be a file or collection, a reference array,
            // or a record.
            if (!IsFileOrCollection(referenceIdentifierElements) && !IsReferenceArray(referenceIdentifierElements) && !IsRecord(referenceIdentifierElements))
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnexpectedVariableReferenceType),
                                          "The variable reference is not one of the known types, unable to create the aggregate label");
            }

            switch (aggregateInfo.TermState)
            {
                case ActionKind.Write:
                    {
                        // The index is appended only when the prefix did not already come from a
                        // file, collection or reference array, so it is not added twice.
                        if (IsReferenceArray(referenceIdentifierElements) && !aggregateInfo.PrefixIsFromFileCollectionOrReferenceArray)
                        {
                            aggregateInfo.AppendStringFromFileCollectionOrReferenceArray(GetIndexInBrackets(referenceIdentifierElements));
                        }
                        break;
                    }
                case ActionKind.Reset:
                    {
                        // Reset uses the description of the whole reference; failing that, it
                        // falls back to the direct reference attribute, which goes through plain
                        // AppendString.
                        if (GetDescription(referenceIdentifierElements, originalAttributesSpecifier, out var descriptionAttribute))
                        {
                            aggregateInfo.AppendStringFromFileCollectionOrReferenceArray(descriptionAttribute);
                        }
                        else
                        {
                            AttributeResult directReferenceAttribute = GetDirectReferenceAttribute(originalAttributesSpecifier);
                            aggregateInfo.AppendString(directReferenceAttribute);
                        }
                        break;
                    }
                // This constant pattern matches only the enum's zero value and is distinct from
                // the catch-all default label further down.
                case default(ActionKind):
                    {
                        ReferenceIdentifierElement firstIdentifierElement = referenceIdentifierElements.First();
                        // Because of short-circuiting, GetLabel runs only when there is no
                        // parameter description, and either result ends up in firstLabel.
                        if (GetParameterDescription(firstIdentifierElement, originalAttributesSpecifier, out var firstLabel)
                            || GetLabel(firstIdentifierElement, originalAttributesSpecifier, out firstLabel))
                        {
                            // When a description exists, a record shown as a menu appends only the
                            // description, while the other kinds append the first label followed
                            // by the description.
                            if (GetDescription(referenceIdentifierElements, originalAttributesSpecifier, out var description))
                            {
                                if (IsRecordAsMenu(referenceIdentifierElements))
                                {
                                    aggregateInfo.AppendStringFromCollectionOrRecordAsMenu(description);
                                }
                                else
                                {
                                    aggregateInfo.AppendStringFromFileCollectionOrReferenceArray(firstLabel);
                                    aggregateInfo.AppendStringFromFileCollectionOrReferenceArray(description);
                                }
                            }
                            else if (!IsRecord(referenceIdentifierElements))
                            {
                                aggregateInfo.AppendStringFromFileCollectionOrReferenceArray(firstLabel);
                            }
                            else
                            {
                                // A record with no description pairs the first label with the last
                                // element's name; if the last element has neither a parameter
                                // description nor a label, nothing is appended.
                                ReferenceIdentifierElement lastIdentifierElement = referenceIdentifierElements.Last();
                                if (GetParameterDescription(lastIdentifierElement, originalAttributesSpecifier, out var lastLabel)
                                    || GetLabel(lastIdentifierElement, originalAttributesSpecifier, out lastLabel))
                                {
                                    if (IsRecordAsMenu(referenceIdentifierElements))
                                    {
                                        aggregateInfo.AppendStringFromCollectionOrRecordAsMenu(lastLabel);
                                    }
                                    else
                                    {
                                        aggregateInfo.AppendStringFromFileCollectionOrReferenceArray(firstLabel);
                                        aggregateInfo.AppendStringFromFileCollectionOrReferenceArray(lastLabel);
                                    }
                                }
                            }
                        }
                        else if (GetDescription(referenceIdentifierElements, originalAttributesSpecifier, out var directDescription))
                        {
                            aggregateInfo.AppendStringFromFileCollectionOrReferenceArray(directDescription);
                        }
                        else
                        {
                            AttributeResult directReferenceAttribute = GetDirectReferenceAttribute(originalAttributesSpecifier);
                            aggregateInfo.AppendString(directReferenceAttribute);
                        }
                        break;
                    }
                // All remaining states append only the description, if there is one, using the
                // menu variant for collections or records shown as menus.
                default:
                    {
                        if (GetDescription(referenceIdentifierElements, originalAttributesSpecifier, out var descriptionAttribute))
                        {
                            if (IsCollectionAsMenu(referenceIdentifierElements) || IsRecordAsMenu(referenceIdentifierElements))
                            {
                                aggregateInfo.AppendStringFromCollectionOrRecordAsMenu(descriptionAttribute);
                            }
                            else
                            {
                                aggregateInfo.AppendStringFromFileCollectionOrReferenceArray(descriptionAttribute);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Left empty, so the aggregated strings are returned without any conversion.
        /// </summary>
        protected override void ConvertFinalResult(AggregateStateInformation aggregateInfo, EddAttributesSpecifier originalAttributesSpecifier)
        {
        }

        /// <summary>
        /// State transitions: Read on the final term becomes Execute if a prefix was found;
        /// otherwise it becomes Reset for a complex file, collection or reference-array term, and
        /// Unknown in every other case. Read before the final term becomes Write once a prefix is
        /// found. Write becomes Execute on the final term. Every other state stays unchanged.
        /// </summary>
        protected override void UpdateTermState(AggregateStateInformation aggregateInfo)
        {
            switch (aggregateInfo.TermState)
            {
                case ActionKind.Read:
                    if (aggregateInfo.OnFinalTerm)
                    {
                        if (aggregateInfo.PrefixFound)
                        {
                            aggregateInfo.TermState = ActionKind.Execute;
                        }
                        else if (aggregateInfo.IsFileCollectionOrReferenceArrayTerm && aggregateInfo.IsComplexVariableReference)
                        {
                            aggregateInfo.TermState = ActionKind.Reset;
                        }
                        else
                        {
                            aggregateInfo.TermState = ActionKind.Unknown;
                        }
                    }
                    else if (aggregateInfo.PrefixFound)
                    {
                        aggregateInfo.TermState = ActionKind.Write;
                    }
                    break;
                case ActionKind.Write:
                    if (aggregateInfo.OnFinalTerm)
                    {
                        aggregateInfo.TermState = ActionKind.Execute;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Looks up the Description feature for the whole element sequence, not for a single
        /// element.
        /// </summary>
        private bool GetDescription(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements, EddAttributesSpecifier originalAttributesSpecifier, out AttributeResult attributeResult) => GetAttributeIfAvailable(referenceIdentifierElements, originalAttributesSpecifier, FeatureType.Description, out attributeResult);

        /// <summary>
        /// Looks up the Label attribute for a single element; the result is meaningful only when
        /// this returns true.
        /// </summary>
        private bool GetLabel(ReferenceIdentifierElement referenceIdentifierElement, EddAttributesSpecifier originalAttributesSpecifier, out AttributeResult attributeResult) => GetAttributeIfAvailable(referenceIdentifierElement, originalAttributesSpecifier, new AttributeSpecifier(AttributeNameEnum.Label), out attributeResult);
    }
}

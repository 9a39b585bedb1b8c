/*
 * Resolves the Help attribute for references made of one or more terms, deciding for each term
 * which help strings to append to a shared aggregate. UpdateTermState, SetAttributeForTerm and
 * ConvertFinalResult all read and write one AggregateStateInformation object. UpdateTermState
 * moves the term state from Read to Execute, Reset or Write. SetAttributeForTerm uses that state
 * and the kind of reference to pick help lookups and append their results. ConvertFinalResult then
 * adjusts the combined value of a successful complex reference. Subclasses supply
 * GetParameterHelp, which is always tried before the item's own help lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public abstract class HelpResolver : AggregateAttributeResolver
    {
        protected HelpResolver(IEddService eddService,
                               IAttributeValueErrorHandlerLocator errorHandlerLocator,
                               ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {}

        /// <summary>
        /// Subclasses look up parameter help for one element here. A false return makes every
        /// caller fall back to GetDdItemHelp on the same element.
        /// </summary>
        protected abstract bool GetParameterHelp(ReferenceIdentifierElement referenceIdentifierElement,
                                                 EddAttributesSpecifier originalAttributesSpecifier,
                                                 out AttributeResult attributeResult);

        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
                                        AttributeNameEnum attributeName)
        {
            // Help is accepted unless the last key element is a parameter list. Last() throws if
            // KeyElements is empty.
            if (attributeName == AttributeNameEnum.Help &&
                ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements.Last().ItemType !=
                ItemTypeEnum.IT_PARAMETER_LIST)
            {
                return true;
            }
            return false;
        }

        protected override void SetAttributeForTerm(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements,
                                                    EddAttributesSpecifier originalAttributesSpecifier,
                                                    AggregateStateInformation aggregateInfo)
        {
            // Terms that follow a prefix from a collection shown as a menu add nothing.
            if (aggregateInfo.PrefixIsFromCollectionAsMenu)
            {
                return;
            }

            // Reset is set by UpdateTermState on the final term of a complex file, collection or
            // reference-array reference. Member help over the whole chain is used, and the
            // specifier's direct help is the fallback.
            if (aggregateInfo.TermState == ActionKind.Reset)
            {
                if (!GetMemberItemHelp(referenceIdentifierElements, originalAttributesSpecifier, out AttributeResult memberItemResult))
                {
                    memberItemResult = GetDirectReferenceAttribute(originalAttributesSpecifier);
                }

                aggregateInfo.AppendString(memberItemResult);

                return;
            }

            // The default state is the first pass. Help for the first element is tried through the
            // subclass lookup, then through the item lookup. First() throws on an empty sequence.
            if (aggregateInfo.TermState == default(ActionKind))
            {
                if (!GetParameterHelp(referenceIdentifierElements.First(), originalAttributesSpecifier, out AttributeResult ddItemResult) &&
                    !GetDdItemHelp(referenceIdentifierElements.First(), originalAttributesSpecifier, out ddItemResult))
                {
                    // When the first element has no help, lists and value arrays get the no-help
                    // string. Other references fall back to member help and then to direct help.
                    if (IsListOrValueArray(referenceIdentifierElements))
                    {
                        var noHelpResult = new AttributeResult(new ConfigurationStatus(),
                                                               GetNoHelpAvailableString(originalAttributesSpecifier.Context.Context.LanguageName),
                                                               AttributeNameEnum.Help);

                        aggregateInfo.AppendString(noHelpResult);

                        return;
                    }

                    if (!GetMemberItemHelp(referenceIdentifierElements, originalAttributesSpecifier, out AttributeResult memberHelpResult))
                    {
                        memberHelpResult = GetDirectReferenceAttribute(originalAttributesSpecifier);
                    }

                    aggregateInfo.AppendString(memberHelpResult);

                    return;
                }

                // Lists and value arrays carry only the first element's help.
                if (IsListOrValueArray(referenceIdentifierElements))
                {
                    aggregateInfo.AppendString(ddItemResult);

                    return;
                }

                // When member help exists, two entries are appended in order: the first element's
                // help, then the member help.
                if (GetMemberItemHelp(referenceIdentifierElements, originalAttributesSpecifier, out AttributeResult memberItemResult))
                {
                    aggregateInfo.AppendString(ddItemResult);
                    aggregateInfo.AppendString(memberItemResult);

                    return;
                }

                // References that are not records stop with the first element's help.
                if (!IsRecord(referenceIdentifierElements))
                {
                    aggregateInfo.AppendString(ddItemResult);

                    return;
                }

                // Records also look up help for the last element. If neither lookup succeeds,
                // nothing is appended for this term, not even the first element's help already
                // found.
                if (!GetParameterHelp(referenceIdentifierElements.Last(), originalAttributesSpecifier, out AttributeResult getParameterResult) &&
                    !GetDdItemHelp(referenceIdentifierElements.Last(), originalAttributesSpecifier, out getParameterResult))
                {
                    return;
                }

                // A record shown as a menu leaves out the first element's help, so only the last
                // element's help is appended.
                if (!IsRecordAsMenu(referenceIdentifierElements))
                {
                    aggregateInfo.AppendString(ddItemResult);
                }

                aggregateInfo.AppendString(getParameterResult);

                return;
            }

            // Execute is set once a prefix is found. Such terms add nothing until the final term.
            if (!aggregateInfo.OnFinalTerm && aggregateInfo.TermState == ActionKind.Execute)
            {
                return;
            }

            // For lists and value arrays in the remaining states, anything but Read appends direct
            // help. Read retries the first element and appends an empty value if nothing is found,
            // so exactly one entry is appended either way.
            if (IsListOrValueArray(referenceIdentifierElements))
            {
                if (aggregateInfo.TermState != ActionKind.Read)
                {
                    var directHelpResult = GetDirectReferenceAttribute(originalAttributesSpecifier);

                    aggregateInfo.AppendString(directHelpResult);
                    return;
                }

                if (!GetParameterHelp(referenceIdentifierElements.First(), originalAttributesSpecifier, out AttributeResult helpResult) &&
                    !GetDdItemHelp(referenceIdentifierElements.First(), originalAttributesSpecifier, out helpResult))
                {
                    helpResult = new AttributeResult(new ConfigurationStatus(),
                                                     string.Empty,
                                                     AttributeNameEnum.Help);
                }

                aggregateInfo.AppendString(helpResult);

                return;
            }

            // The remaining references need member help, and without it the term adds nothing.
            if (!GetMemberItemHelp(referenceIdentifierElements, originalAttributesSpecifier, out AttributeResult memberHelp))
            {
                return;
            }

            // Collections and records shown as menus append through the menu-specific method
            // instead of AppendString.
            if (IsCollectionAsMenu(referenceIdentifierElements))
            {
                aggregateInfo.AppendStringFromCollectionOrRecordAsMenu(memberHelp);

                return;
            }

            if (IsRecordAsMenu(referenceIdentifierElements))
            {
                aggregateInfo.AppendStringFromCollectionOrRecordAsMenu(memberHelp);

                return;
            }

            aggregateInfo.AppendString(memberHelp);
        }

        protected override void ConvertFinalResult(AggregateStateInformation aggregateInfo,
                                                   EddAttributesSpecifier originalAttributesSpecifier)
        {
            // Only successful complex references are adjusted. Failed or simple results pass
            // through unchanged.
            if (!aggregateInfo.IsComplexVariableReference ||
                !aggregateInfo.AttributeResult.Status.IsSuccessful)
            {
                return;
            }

            string helpString = aggregateInfo.AttributeResult.Value.ToString();
            // If help doesn't exists for the requested variable, FDI passes "" as the value, but status is success.
            // It may also exist as " " because of a bug in the DD.
            // We want to send back a message that help is unavailable in this case.
            if (helpString == string.Empty ||
                (aggregateInfo.PrefixFound && helpString == " " && aggregateInfo.SuffixFound))
            {
                // Status and attribute name are kept, and only the value is replaced.
                aggregateInfo.AttributeResult =
                    new AttributeResult(aggregateInfo.AttributeResult.Status,
                                        GetNoHelpAvailableString(originalAttributesSpecifier.Context.Context.LanguageName),
                                        aggregateInfo.AttributeResult.AttributeName);
            }
        }

        protected override void UpdateTermState(AggregateStateInformation aggregateInfo)
        {
            // Only Read is advanced here, and other states are left unchanged. The order of checks
            // matters: a found prefix wins over the final-term rules, so a final term after a
            // prefix becomes Execute, not Reset or Write.
            if (aggregateInfo.TermState != ActionKind.Read)
            {
                return;
            }

            if (aggregateInfo.PrefixFound)
            {
                aggregateInfo.TermState = ActionKind.Execute;

                return;
            }

            if (aggregateInfo.OnFinalTerm &&
                aggregateInfo.IsFileCollectionOrReferenceArrayTerm &&
                aggregateInfo.IsComplexVariableReference)
            {
                aggregateInfo.TermState = ActionKind.Reset;

                return;
            }

            if (aggregateInfo.OnFinalTerm)
            {
                aggregateInfo.TermState = ActionKind.Write;
            }
        }

        private string GetNoHelpAvailableString(string languageName)
        {
            // Every language name, including en-US, reaches the same branch, which returns an
            // empty string.
            switch (languageName)
            {
                case "en-US":
                default:
                    return string.Empty;
            }
        }

        private bool GetDdItemHelp(ReferenceIdentifierElement referenceIdentifierElement,
                                   EddAttributesSpecifier originalAttributesSpecifier,
                                   out AttributeResult attributeResult)
        {
            // Asks the base lookup for the Help attribute of a single element.
            // GetAttributeIfAvailable supplies both the result and whether it was available.
            var attributesSpecifier = new AttributeSpecifier(AttributeNameEnum.Help);

            return GetAttributeIfAvailable(referenceIdentifierElement, originalAttributesSpecifier, attributesSpecifier, out attributeResult);
        }

        private bool GetMemberItemHelp(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements,
                                       EddAttributesSpecifier originalAttributesSpecifier,
                                       out AttributeResult attributeResult)
        {
            // Member help is looked up across the whole element chain by feature type, rather than
            // on one element.
            return GetAttributeIfAvailable(referenceIdentifierElements,
                                           originalAttributesSpecifier,
                                           FeatureType.Help,
                                           out attributeResult);
        }
    }
}

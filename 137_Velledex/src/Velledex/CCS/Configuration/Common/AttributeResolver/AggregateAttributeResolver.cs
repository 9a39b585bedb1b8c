/*
 * Resolves one attribute for a DD item reference, either by asking the EDD service directly or by
 * walking the reference's access key in groups of terms. GetAttributes rejects specifiers whose
 * reference is not an IDdAttributeAccessIdentifier. It then picks the direct path or splits the
 * trimmed key elements into groups, each starting at an aggregatable item type, and hands each
 * group to the abstract SetAttributeForTerm. One AggregateStateInformation object carries the
 * state between steps. SetInitialTermState seeds it, GetNextTermGroup sets the final-term and
 * file/collection flags before UpdateTermState and SetAttributeForTerm run, and ConvertFinalResult
 * runs once when the groups run out or a group fails. ObjectDisposedException is turned into
 * results with ObjectDisposed status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// Base for resolvers that build an attribute over a chain of aggregate terms; subclasses
    /// supply the per-term lookup, the state transition between terms and the final conversion.
    /// </summary>
    public abstract class AggregateAttributeResolver : AttributeResolver
    {
        protected AggregateAttributeResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger) : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        /// Obtains the attribute for the specified attributes specifier.
        /// </summary>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            IEnumerable<AttributeResult> results;

            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            var ddAttributeAccessIdentifier = attributesSpecifier.DdItemReferenceIdentifier as IDdAttributeAccessIdentifier;
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentException($"{nameof(attributesSpecifier)}.{nameof(attributesSpecifier.DdItemReferenceIdentifier)} is not an {nameof(IDdAttributeAccessIdentifier)}");
            }

            try
            {
                // Only the first requested attribute name drives the resolution; First throws
                // InvalidOperationException if the specifier lists no attributes.
                var aggregateInfo = new AggregateStateInformation(attributesSpecifier.Attributes.First().AttributeName);
                if (IsDirectReference(ddAttributeAccessIdentifier))
                {
                    aggregateInfo.AttributeResult = GetDirectReferenceAttribute(attributesSpecifier);
                }
                else
                {
                    var referenceIdentifierElements = ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements;
                    var nextTerms = TrimUnimportantTerms(referenceIdentifierElements);

                    // Must run before the loop, because it sets TermState and throws a
                    // StatusException when the key has no member or element terms at all.
                    SetInitialTermState(ddAttributeAccessIdentifier, aggregateInfo);
                    // The loop ends when fewer than two key elements remain or a group fails. When
                    // exactly one element remains, GetNextTermGroup returns false, so that element
                    // is never passed to SetAttributeForTerm.
                    while (true)
                    {
                        if (!GetNextTermGroup(ref nextTerms, out var referenceTermGroup, aggregateInfo))
                        {
                            ConvertFinalResult(aggregateInfo, attributesSpecifier);
                            break;
                        }

                        // The state is advanced before the term is resolved, so
                        // SetAttributeForTerm sees the kind for this group, not the previous one.
                        UpdateTermState(aggregateInfo);
                        SetAttributeForTerm(referenceTermGroup, attributesSpecifier, aggregateInfo);

                        // SetAttributeForTerm must leave a non-null AttributeResult here,
                        // otherwise reading its Status throws. A failed status stops the walk
                        // early but still goes through ConvertFinalResult.
                        if (!aggregateInfo.AttributeResult.Status.IsSuccessful)
                        {
                            ConvertFinalResult(aggregateInfo, attributesSpecifier);
                            break;
                        }
                    }
                }

                // The single resolved result, after error handling, is looked up by the first
                // attribute name and passed with the whole specifier to CreateMultipleResults.
                var attributeResult = FetchAttribute(new List<AttributeResult>() { HandleAttributeResultError(aggregateInfo.AttributeResult) }, attributesSpecifier.Attributes.First().AttributeName, true);
                results = CreateMultipleResults(attributesSpecifier, attributeResult);
            }
            catch (ObjectDisposedException)
            {
                var disposedResults = new List<AttributeResult>();
                // Builds one ObjectDisposed result with a null value for every requested
                // attribute, not just the first.
                foreach (var attributeSpecifier in attributesSpecifier.Attributes)
                {
                    disposedResults.Add(new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed), null, attributeSpecifier.AttributeName));
                }

                results = disposedResults;
            }

            return results;
        }

        /// <summary>
        /// Resolves one term group and stores its result in aggregateInfo.AttributeResult; the
        /// group's first element is its aggregatable root.
        /// </summary>
        protected abstract void SetAttributeForTerm(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements, EddAttributesSpecifier originalAttributesSpecifier, AggregateStateInformation aggregateInfo);

        /// <summary>
        /// Called exactly once per non-direct resolution, whether the walk finished or stopped on a
        /// failed status.
        /// </summary>
        protected abstract void ConvertFinalResult(AggregateStateInformation aggregateInfo, EddAttributesSpecifier originalAttributesSpecifier);

        /// <summary>
        /// Called once per term group, before SetAttributeForTerm, to move aggregateInfo.TermState
        /// forward.
        /// </summary>
        protected abstract void UpdateTermState(AggregateStateInformation aggregateInfo);

        private bool IsDirectReference(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier)
        {
            // Keys of three or fewer elements are always direct. Otherwise the fourth element from
            // the end decides: for [A,B,C,D,E] the reversed list is [E,D,C,B,A] and ElementAt(3)
            // is B. The reference is direct unless B's item type is in ItemTypesToAggregate.
            var individualElement = ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements.Count() <= 3 ? null : ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements.Reverse().ToList().ElementAt(3);
            return individualElement == null
                || !AttributeResolver.ItemTypesToAggregate.Contains(individualElement.ItemType);
        }

        /// <summary>
        /// True if the first item in the list is a list or a value array
        /// </summary>
        protected bool IsListOrValueArray(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements)
        {
            // Reuses the sequence when it is already a list, so it is not enumerated again. Like
            // the sibling checks, First throws on an empty sequence.
            var list = referenceIdentifierElements as IList<ReferenceIdentifierElement> ?? referenceIdentifierElements.ToList();
            return list.First().ItemType == ItemTypeEnum.List || list.First().ItemType == ItemTypeEnum.ValueArray || list.First().ItemType == ItemTypeEnum.ListAsMenu || list.First().ItemType == ItemTypeEnum.ValueArrayAsMenu;
        }

        /// <summary>
        /// True if the first item in the list is a record
        /// </summary>
        protected bool IsRecord(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements)
        {
            var list = referenceIdentifierElements as IList<ReferenceIdentifierElement> ?? referenceIdentifierElements.ToList();
            return list.First().ItemType == ItemTypeEnum.Record || list.First().ItemType == ItemTypeEnum.RecordAsMenu;
        }

        /// <summary>
        /// True if the first item in the list is a file or a collection
        /// </summary>
        protected bool IsFileOrCollection(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements)
        {
            var list = referenceIdentifierElements as IList<ReferenceIdentifierElement> ?? referenceIdentifierElements.ToList();
            return list.First().ItemType == ItemTypeEnum.File || list.First().ItemType == ItemTypeEnum.Collection || list.First().ItemType == ItemTypeEnum.CollectionAsMenu;
        }

        /// <summary>
        /// True if the first item in the list is a collection being treated as a menu
        /// </summary>
        protected bool IsCollectionAsMenu(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements)
        {
            var list = referenceIdentifierElements as IList<ReferenceIdentifierElement> ?? referenceIdentifierElements.ToList();
            return list.First().ItemType == ItemTypeEnum.CollectionAsMenu;
        }

        /// <summary>
        /// True if the first item in the list is a record being treated as a menu
        /// </summary>
        protected bool IsRecordAsMenu(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements)
        {
            var list = referenceIdentifierElements as IList<ReferenceIdentifierElement> ?? referenceIdentifierElements.ToList();
            return list.First().ItemType == ItemTypeEnum.RecordAsMenu;
        }

        /// <summary>
        /// True if the first item in the list is a reference array
        /// </summary>
        protected bool IsReferenceArray(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements)
        {
            // Unlike the sibling checks, this one enumerates the sequence directly without
            // materialising it.
            return referenceIdentifierElements.First().ItemType == ItemTypeEnum.ReferenceArray;
        }

        private void SetInitialTermState(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AggregateStateInformation aggregateInfo)
        {
            // Exactly one MemberByName or ElementByIndex term gives Simple; two or more give Read
            // plus the complex flag; zero reaches the throw below.
            if (IsSimpleReferenceClassification(ddAttributeAccessIdentifier))
            {
                aggregateInfo.TermState = ActionKind.Simple;
            }
            else if (IsComplexReferenceClassification(ddAttributeAccessIdentifier))
            {
                aggregateInfo.TermState = ActionKind.Read;
                aggregateInfo.IsComplexVariableReference = true;
            }
            else
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.AttributeNameInvalidForFeature), "The variable reference can not be classified, unable to create the aggregate attribute");
            }
        }

        private bool IsSimpleReferenceClassification(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier)
        {
            return GetCountOfMembersElementsAndBits(ddAttributeAccessIdentifier) == 1;
        }

        private bool IsComplexReferenceClassification(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier)
        {
            return GetCountOfMembersElementsAndBits(ddAttributeAccessIdentifier) > 1;
        }

        private int GetCountOfMembersElementsAndBits(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier)
        {
            // The count is taken after trimming, so it matches the elements the main loop walks.
            return TrimUnimportantTerms(ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements).Count(
                    individualElement => individualElement.ItemType == ItemTypeEnum.MemberByName || individualElement.ItemType == ItemTypeEnum.ElementByIndex);
        }

        /// <summary>
        /// Obtains the direct reference attribute.
        /// </summary>
        protected virtual AttributeResult GetDirectReferenceAttribute(EddAttributesSpecifier eddAttributesSpecifier)
        {
            if (eddAttributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(eddAttributesSpecifier));
            }

            AttributeResult result;
            try
            {
                // Only the first result from the service is used. A successful result with a null
                // value is rewritten below so callers see a failure status instead.
                result = EddService.GetAttributes(eddAttributesSpecifier).First();
                if (result.Status.IsSuccessful && result.Value == null)
                {
                    // Keeps the attribute name but reports FailedToRetrieveLimitsData with a null
                    // value.
                    result = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.FailedToRetrieveLimitsData), null, result.AttributeName);
                }
            }
            catch (ObjectDisposedException)
            {
                // Named after the first requested attribute, matching the single-attribute use in
                // GetAttributes.
                var attributeSpecifier = eddAttributesSpecifier.Attributes.First();
                result = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed), null, attributeSpecifier.AttributeName);
            }

            return result;
        }

        /// <summary>
        /// Splits off the next group. The first element is always taken, whatever its type, and the
        /// group extends up to the next aggregatable type. With [R1,x,y,R2,z] (R1 and R2
        /// aggregatable) the first call yields [R1,x,y] and leaves [R2,z]. The next call yields
        /// [R2,z] and leaves nothing, setting OnFinalTerm. A third call returns false.
        /// </summary>
        private bool GetNextTermGroup(ref IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements, out IEnumerable<ReferenceIdentifierElement> nextTerms, AggregateStateInformation aggregateStateInformation)
        {
            var success = false;

            var results = referenceIdentifierElements as IList<ReferenceIdentifierElement> ?? referenceIdentifierElements.ToList();
            if (results.Count <= 1)
            {
                // With one or zero elements the remaining sequence is left unchanged, so
                // OnFinalTerm below is true only when nothing remains.
                nextTerms = new List<ReferenceIdentifierElement>();
            }
            else
            {
                success = true;
                var index = 1;
                while (index < results.Count && !AttributeResolver.ItemTypesToAggregate.Contains(results.ElementAt(index).ItemType))
                {
                    index++;
                }

                // Take and Skip are deferred, but they read from the materialised list, which is
                // not changed afterwards.
                nextTerms = results.Take(index);
                referenceIdentifierElements = results.Skip(index);
            }

            aggregateStateInformation.OnFinalTerm = !referenceIdentifierElements.Any();

            // On the failing call the group is empty, so the file/collection flag keeps its value
            // from the previous group.
            if (nextTerms.Any())
            {
                aggregateStateInformation.IsFileCollectionOrReferenceArrayTerm = nextTerms.First().ItemType == ItemTypeEnum.File
                    || nextTerms.First().ItemType == ItemTypeEnum.Collection
                    || nextTerms.First().ItemType == ItemTypeEnum.ReferenceArray;
            }

            return success;
        }

        /// <summary>
        /// Gets attribute if available.
        /// </summary>
        protected bool GetAttributeIfAvailable(ReferenceIdentifierElement referenceIdentifierElement, EddAttributesSpecifier originalAttributesSpecifier, AttributeSpecifier attributeSpecifier, out AttributeResult attributeResult)
        {
            // Resolves one attribute for the original reference extended by one element. It
            // returns true only for a successful, non-null value that, if it is a string, is not
            // empty.
            bool found = false;

            try
            {
                var builder = new ReferenceIdentifierBuilder();
                DdItemReferenceIdentifier newAttributeAccessIdentifier;
                switch (referenceIdentifierElement.ItemType)
                {
                    case ItemTypeEnum.Variable:
                        // Variables get a value-appended identifier; every other type except
                        // CollectionAsMenu gets a non-value-appended one, which needs the original
                        // identifier to be a ReferenceIdentifier.
                        newAttributeAccessIdentifier = builder.CreateValueAppendedReferenceIdentifier(originalAttributesSpecifier.DdItemReferenceIdentifier, referenceIdentifierElement.ItemType, referenceIdentifierElement.ItemId);
                        break;
                    case ItemTypeEnum.CollectionAsMenu:
                        // Collections shown as menus are never looked up: no service call, null
                        // result, false.
                        attributeResult = null;
                        return false;
                    default:
                        newAttributeAccessIdentifier = builder.CreateNonValueAppendedReferenceIdentifier((ReferenceIdentifier)originalAttributesSpecifier.DdItemReferenceIdentifier, referenceIdentifierElement.ItemType, referenceIdentifierElement.ItemId);
                        break;
                }

                var attributeSpecifiers = new List<AttributeSpecifier> { attributeSpecifier };
                var updatedSpecifier = new EddAttributesSpecifier(newAttributeAccessIdentifier, attributeSpecifiers, originalAttributesSpecifier.Context);
                var results = EddService.GetAttributes(updatedSpecifier);

                var rtn = results as IList<AttributeResult> ?? results.ToList();
                // Exactly one result is required; any other count yields a null result and false.
                if (results != null && rtn.Count() == 1)
                {
                    // The result is returned even when it does not count as found, so callers can
                    // inspect a failed status.
                    attributeResult = rtn.First();
                    if (attributeResult != null && attributeResult.Status.IsSuccessful && attributeResult.Value != null)
                    {
                        var stringValue = attributeResult.Value as string;
                        found = stringValue == null || !string.IsNullOrEmpty(stringValue);
                    }

                    return found;
                }

                attributeResult = null;
                return found;
            }
            catch (ObjectDisposedException)
            {
                found = false;
                // Unlike the empty-count case, disposal returns a result carrying ObjectDisposed
                // status.
                attributeResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed), null, attributeSpecifier.AttributeName);
            }

            return found;
        }

        /// <summary>
        /// Gets attribute if available.
        /// </summary>
        protected bool GetAttributeIfAvailable(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements, EddAttributesSpecifier originalAttributesSpecifier, FeatureType featureType, out AttributeResult attributeResult)
        {
            var found = false;
            attributeResult = null;
            IList<ReferenceIdentifierElement> referenceIdentifierElementsList;
            try
            {
                referenceIdentifierElementsList = referenceIdentifierElements as IList<ReferenceIdentifierElement> ?? referenceIdentifierElements.ToList();
                // Each First with a predicate throws InvalidOperationException when no term
                // matches, and only ObjectDisposedException is caught here.
                var rootElement = referenceIdentifierElementsList.First(term => AttributeResolver.ItemTypesToAggregate.Contains(term.ItemType));
                var variableTerms = referenceIdentifierElementsList.First(term => term.ItemType == ItemTypeEnum.ElementByIndex || term.ItemType == ItemTypeEnum.MemberByName);
                var newKeyElements = new CompoundKey(new List<ReferenceIdentifierElement> { rootElement, variableTerms });

                var builder = new ReferenceIdentifierBuilder();
                // The keyword reference takes the item type of the member/element term, so
                // element-by-index and member-by-name keys produce different child queries.
                var documentItemReference = new AttributeKeywordReferenceIdentifier(variableTerms.ItemType, builder.MakeFullAttributeAccessKey((ReferenceIdentifier)originalAttributesSpecifier.DdItemReferenceIdentifier, newKeyElements));

                var variableElement = referenceIdentifierElementsList.First(term => term.ItemType == ItemTypeEnum.BlockReference || term.ItemType == ItemTypeEnum.IndividualElement);

                var newSpecifier = new EddChildrenSpecifier(documentItemReference, originalAttributesSpecifier.Context);
                var results = EddService.GetChildren(newSpecifier);

                IFeature fileFeature = null;
                var childMatched = false;
                foreach (var fileResult in results)
                {
                    IFeature idFeature;
                    if (variableElement.ItemType == ItemTypeEnum.IndividualElement)
                    {
                        idFeature = fileResult.LookUpFeature(FeatureType.MemberId);
                    }
                    else
                    {
                        idFeature = fileResult.LookUpFeature(FeatureType.MemberId);
                    }

                    // MemberId is converted to UInt32 for the comparison, and the first matching
                    // child wins.
                    if (Convert.ToUInt32(idFeature.Value) == variableElement.ItemId)
                    {
                        fileFeature = fileResult.LookUpFeature(featureType);
                        childMatched = true;
                        break;
                    }
                }

                // fileFeature is only read when a child matched, so it is not null at this point.
                if (childMatched && fileFeature.IsDefined)
                {
                    if (fileFeature.Value != null)
                    {
                        var variableName = fileFeature.Value as string;
                        if (variableName == null || !string.IsNullOrEmpty(variableName))
                        {
                            // The result always carries the VariableName attribute name and a
                            // default status, whatever feature type was requested.
                            attributeResult = new AttributeResult(new ConfigurationStatus(), fileFeature.Value, AttributeNameEnum.VariableName);
                            found = true;
                        }
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // Disposal here yields a null result, unlike the single-element overload.
                found = false;
                attributeResult = null;
            }

            return found;
        }
    }
}

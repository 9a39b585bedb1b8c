/*
 * Serves as the abstract base for resolvers that read EDD attributes. The constructor rejects null
 * dependencies, stores the EDD service, error-handler locator and logger, and logs that the
 * concrete type was created. Subclasses supply GetAttributes and CanResolve. The protected helpers
 * pass a failed result to the handler registered for its attribute name, and test whether an
 * access key is a plain direct variable reference by first trimming the key down to the part that
 * starts at an aggregate item. FetchAttribute picks one result out of a batch and turns failures
 * into a StatusException, while CreateMultipleResults repeats one result once per requested
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;
using System.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public abstract class AttributeResolver : IAttributeResolver
    {
        /// <summary>
        /// Item types that mark where TrimUnimportantTerms starts keeping key elements; everything
        /// before the first element of one of these types is dropped.
        /// </summary>
        protected static readonly List<ItemTypeEnum> ItemTypesToAggregate = new List<ItemTypeEnum>() {
                                                                                                         ItemTypeEnum.Variable,
                                                                                                         ItemTypeEnum.Array,
                                                                                                         ItemTypeEnum.Group,
                                                                                                         ItemTypeEnum.Blob,
                                                                                                         ItemTypeEnum.Record,
                                                                                                         ItemTypeEnum.Menu,
                                                                                                         ItemTypeEnum.VariableList,
                                                                                                         ItemTypeEnum.VarGridLayout,
                                                                                                         ItemTypeEnum.ItemArray,
                                                                                                         ItemTypeEnum.Collection
                                                                                                     };

        protected AttributeResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator,
                                    ILogger logger)
        {
            if(eddService == null)
                throw new ArgumentNullException("eddService");
            if(errorHandlerLocator == null)
                throw new ArgumentNullException("errorHandlerLocator");
            if(logger == null)
                throw new ArgumentNullException("logger");

            EddService = eddService;
            AttributeValueErrorHandlerLocator = errorHandlerLocator;
            Logger = logger;

            // GetType() gives the concrete subclass name, so each derived resolver is logged under
            // its own name in the General and LifetimeManagement categories.
            LogEntry logEntry = new LogEntry(string.Format("{0} created", GetType().Name), new List<string>() { "General", "LifetimeManagement" }, null, TraceEventType.Information);
            Logger.Log(logEntry);
        }

        protected IEddService EddService { get; set; }
        protected IAttributeValueErrorHandlerLocator AttributeValueErrorHandlerLocator { get; set; }
        protected ILogger Logger { get; set; }

        /// <summary>
        /// Looks up the handler by attribute name and returns what it produces. If the lookup or
        /// the handler throws, the exception is logged and the input result is returned unchanged,
        /// so callers always get a result back.
        /// </summary>
        protected AttributeResult HandleAttributeResultError(AttributeResult attributeResult)
        {
            AttributeResult handledAttributeResult = attributeResult;

            try
            {
                handledAttributeResult  = this.AttributeValueErrorHandlerLocator.GetAttributeValueErrorHandler(attributeResult.AttributeName).ErrorHandleAttributeResult(attributeResult);
            }
                // If there is no found error handler just, log it and return the original result
            catch (Exception ex)
            {
                LogEntry le = new LogEntry(string.Format("Unable to find an error handler after reading {0}", attributeResult.AttributeName),
                                            TraceEventType.Error);
                le.ExtendedProperties.Add("Exception", ex);
                Logger.Log(le);
            }
            return handledAttributeResult;
        }

        public abstract IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context);
        
        public abstract bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
                                                    AttributeNameEnum attributeName);

        /// <summary>
        /// Not virtual, and returns false for every instance of this class.
        /// </summary>
        public bool CanResolveOrphanAttribute()
        {
            return false;
        }
        /// <summary>
        /// Returns true unless the key's last element is a DirectVariableRef and the trimmed key
        /// still contains an ItemArrayElement or Member. For example, the key [Variable, Member,
        /// DirectVariableRef] trims to itself and contains a Member, so the result is false. Last()
        /// throws when KeyElements is empty.
        /// </summary>
        protected bool IsDirectVariableReferenceId(IDdAttributeAccessIdentifier attributeAccessIdentifier)
        {
            if(attributeAccessIdentifier == null)
                throw new ArgumentNullException("attributeAccessIdentifier");

            var isDirectVariableReference = true;


            if(attributeAccessIdentifier.AttributeAccessKey.KeyElements.Last().ItemType == ItemTypeEnum.DirectVariableRef)
            {
                if(TrimUnimportantTerms(attributeAccessIdentifier.AttributeAccessKey.KeyElements).Any(keyElement => (keyElement.ItemType == ItemTypeEnum.ItemArrayElement || keyElement.ItemType == ItemTypeEnum.Member)))
                {
                    isDirectVariableReference = false;
                }
            }
            return isDirectVariableReference;
        }

        /// <summary>
        /// Drops the elements before the first aggregate type; if no aggregate is found, it returns
        /// a copy of every element. Of the remaining elements, it keeps the span after the last
        /// RefOp, or from the last Record or VariableList. Example: [DirectVariableRef, Group,
        /// Member, Record, Member] keeps [Group, Member, Record, Member], then the Record at index
        /// 2 leaves [Record, Member].
        /// </summary>
        protected IEnumerable<ReferenceIdentifierElement> TrimUnimportantTerms(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements)
        {
            // Materialises the input once, so a lazy sequence is not enumerated again by the index
            // loop below.
            IList<ReferenceIdentifierElement> elementAttributes = referenceIdentifierElements as IList<ReferenceIdentifierElement> ?? referenceIdentifierElements.ToList();

            var index = 0;
            var aggregateFound = false;
            for (; index < elementAttributes.Count(); index++)
            {
                if (ItemTypesToAggregate.Contains(elementAttributes.ElementAt(index).ItemType))
                {
                    aggregateFound = true;
                    break;
                }
            }

            if (!aggregateFound)
            {
                return elementAttributes.ToList();
            }

            List<ReferenceIdentifierElement> remainingTrimmedAttributes = elementAttributes.Skip(index).ToList();
            // A single remaining element is returned as is; it has nothing to trim after it.
            if (remainingTrimmedAttributes.Count > 1)
            {
                int lastindex = remainingTrimmedAttributes.FindLastIndex(x => x.ItemType == ItemTypeEnum.RefOp || x.ItemType == ItemTypeEnum.Record || x.ItemType == ItemTypeEnum.VariableList);
                // An index of -1 (no match) or 0 (the leading aggregate itself) and a match on the
                // final element all leave the list unchanged.
                if (lastindex > 0 && lastindex != remainingTrimmedAttributes.Count - 1)
                {
                    if (remainingTrimmedAttributes[lastindex].ItemType == ItemTypeEnum.RefOp)
                    {
                        // Skips the RefOp and the two elements after it, then trims the tail
                        // again. For example, [Variable, RefOp, a, b, Array, Member] becomes
                        // [Array, Member].
                        remainingTrimmedAttributes = TrimUnimportantTerms(remainingTrimmedAttributes.Skip(lastindex + 3)).ToList();
                    }
                    else
                    {
                        remainingTrimmedAttributes = remainingTrimmedAttributes.Skip(lastindex).ToList();
                    }
                }
            }
            return remainingTrimmedAttributes;
        }

        /// <summary>
        /// Picks the result for attributeName and returns it when its status succeeded. First
        /// throws InvalidOperationException if the batch has no result for that name.
        /// </summary>
        public AttributeResult FetchAttribute(IEnumerable<AttributeResult> errorHandledResults,
                                      AttributeNameEnum attributeName, bool bNotDefinedIsAcceptable = false)
        {
            var result = errorHandledResults.First(rslt => rslt.AttributeName == attributeName);

            if(!result.Status.IsSuccessful)
            {
                if(result.Status.StatusData is CommonStatus)
                {
                    CommonStatus commonStatus = (CommonStatus) result.Status.StatusData;
                    // A NotDefined status passes only when bNotDefinedIsAcceptable is true. Any
                    // other CommonStatus is wrapped in an UnableToGetIDProvidedAttribute
                    // configuration status.
                    if(commonStatus != CommonStatus.NotDefined || bNotDefinedIsAcceptable == false)
                    {
                        throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.UnableToGetIDProvidedAttribute, result.Status), string.Format("Failed to get {0} type - {1}", attributeName, commonStatus));
                    }
                }
                else
                {
                    // A failure whose status data is not a CommonStatus is raised with its
                    // original status, without wrapping.
                    throw new StatusException(result.Status, string.Format("Failed to get attribute {0}", attributeName));
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the same AttributeResult instance once per entry in attributesSpecifier.Attributes.
        /// An empty Attributes gives an empty list.
        /// </summary>
        public IEnumerable<AttributeResult> CreateMultipleResults(EddAttributesSpecifier attributesSpecifier, AttributeResult attributeResult)
        {
            List<AttributeResult> results = new List<AttributeResult>();
            for(int i = 0;i < attributesSpecifier.Attributes.Count();i++)
            {
                results.Add(attributeResult);
            }
            return results;
        }
    }
}

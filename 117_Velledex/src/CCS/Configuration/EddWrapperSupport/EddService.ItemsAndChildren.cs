/*
 * Answers item queries by calling the native EDD wrapper: parameter type and size, whether items
 * exist, symbol name and item id lookups, string translation, grid vectors, and child enumeration.
 * Every public method first throws ObjectDisposedException once _bDisposed is set. Most then call
 * _eddWrapper with out parameters and turn a nonzero return code into a StatusException, using
 * _wrapperInforResolver to map the returned error type. GetParameterTypeAndSize keeps results in
 * _typeAndSizeCache, which all callers share and which is guarded by locking on the dictionary
 * itself. GetChildren does not call the wrapper directly; it hands the work to a list-element,
 * value-array-element or general child builder.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.ReferenceBuilder;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

#endregion

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public partial class EddService : IEddService, IDisposable
    {
        #region ParameterTypeAndSize

        /// <summary>
        /// Returns the cached result if there is one; otherwise it asks the wrapper for the raw
        /// ParamType and size, maps ParamType to a VariableTypeEnum through the VariableType
        /// attribute resolver, and caches the pair under the same reference identifier.
        /// </summary>
        public ParameterTypeAndSize GetParameterTypeAndSize(
            IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
        {
            ParameterTypeAndSize typeAndSize;

            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            // The lock covers only the lookup, so the slow wrapper call runs unlocked. Two threads
            // that miss at the same time may both query the wrapper; the ContainsKey check below
            // keeps the second Add from throwing on a duplicate key.
            lock (_typeAndSizeCache)
            {
                if (_typeAndSizeCache.TryGetValue(referenceIdentifier, out var cachedTypeAndSize))
                    return cachedTypeAndSize;
            }

            ushort parameterSize = 0;
            ParamType paramType = default(ParamType);
            EddWrapperErrorStruct eddWrapperError = default(EddWrapperErrorStruct);
            // The reference is converted to its full form and cast to DdItemReferenceIdentifier
            // before the replicator is built; if the full form is some other type, the cast throws
            // InvalidCastException.
            var result = _eddWrapper.GetParamTypeAndSize(
                GetBlockInstanceFromRefId(referenceIdentifier),
                _eddServiceWrapperReferenceFactory
                    .GetWrapperReferenceReplicator(
                        (DdItemReferenceIdentifier)referenceIdentifier.ToFullReferenceIdentifier()),
                out paramType,
                out parameterSize,
                out eddWrapperError);

            // Here the wrapper's return value becomes the error code, and ercode appears only in
            // the message text.
            if (result != 0)
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(result,
                        _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                    $"Error code {eddWrapperError.ercode} and type {eddWrapperError.erType} returned from Edd Wrapper");

            // The resolver returns an object, and only a VariableTypeEnum is accepted; any other
            // result type raises DdPropertyOfWrongType.
            var variableType = _attributeValueResolverLocator.GetAttributeValueResolver(AttributeNameEnum.VariableType)
                .ResolveAttributeValue(paramType);
            if (!(variableType is VariableTypeEnum vType))
                throw new StatusException(new ConfigurationStatus(
                        StatusCodes.ConfigurationStatusCode.DdPropertyOfWrongType),
                    $"Type {variableType.GetType()} returned for {paramType}");
            typeAndSize = new ParameterTypeAndSize(vType, parameterSize);

            lock (_typeAndSizeCache)
            {
                // Another thread may have stored this key after our first lookup; the first stored
                // value is kept.
                if (!_typeAndSizeCache.ContainsKey(referenceIdentifier))
                    _typeAndSizeCache.Add(referenceIdentifier, typeAndSize);
            }

            return typeAndSize;
        }

        #endregion

        #region DoesItemExist

        /// <summary>
        /// The item ids are flattened once into a uint array for the wrapper, which fills one
        /// status value per entry. Only a status of exactly 1 counts as existing, so statuses [1,
        /// 0, 2] yield [true, false, false].
        /// </summary>
        public IEnumerable<bool> DoItemsExist(
            IEnumerable<ItemId> itemIds, CallHandleContext context)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            if (itemIds == null) throw new ArgumentNullException("itemIds");

            int[] statusValues = null;
            EddWrapperErrorStruct eddWrapperError = default(EddWrapperErrorStruct);

            int result = _eddWrapper.DoItemsExist(
                itemIds.Select(itemId => itemId.Id).ToArray(),
                out statusValues,
                out eddWrapperError);

            if (result != 0)
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(result,
                        _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                    $"Error code {eddWrapperError.ercode} and type {eddWrapperError.erType} returned from Edd Wrapper");

            // ToList materialises the result, so the caller gets a fixed list rather than a query
            // that runs again on each enumeration.
            return statusValues.Select(status => status == 1).ToList();
        }

        #endregion

        #region IEddService Members

        /// <summary>
        /// Return code 0 gives a normal ItemId. Return code -932 is not treated as an error: it
        /// gives an ItemId built with a second argument of false, holding whatever id the wrapper
        /// wrote. Any other code throws.
        /// </summary>
        public ItemId GetItemIdFromSymbolName(string symbolName, CallHandleContext context)
        {
            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            // An empty string is rejected the same way as null.
            if (string.IsNullOrEmpty(symbolName)) throw new ArgumentNullException("symbolName");

            uint itemId = 0;
            ItemId itemid;
            EddWrapperErrorStruct eddWrapperError = default(EddWrapperErrorStruct);

            int result = _eddWrapper.GetItemIdFromSymbolName(symbolName, out itemId, out eddWrapperError);

            if (result == 0)
            {
                itemid = new ItemId(itemId);
            }
            else if (result == -932)
            {
                itemid = new ItemId(itemId, false);
            }
            else
            {
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(eddWrapperError.ercode,
                        _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                    $"Error code {eddWrapperError.ercode} and type {eddWrapperError.erType} returned from Edd Wrapper");
            }

            return itemid;
        }

        /// <summary>
        /// As in the reverse lookup, -932 is accepted along with 0, and the symbol name the wrapper
        /// produced is returned, which may be null.
        /// </summary>
        public string GetSymbolNameFromItemId(ItemId itemid, CallHandleContext context)
        {
            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");
            string symbolName = null;
            EddWrapperErrorStruct eddWrapperError = default(EddWrapperErrorStruct);

            int result = _eddWrapper.GetSymbolNameFromItemId(itemid.Id, out symbolName, out eddWrapperError);

            if (result == 0 || result == -932)
                return symbolName;

            throw new StatusException(new EddWrapperStatus(new EddWrapperError(eddWrapperError.ercode,
                    _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                $"Error code {eddWrapperError.ercode} and type {eddWrapperError.erType} returned from Edd Wrapper");
        }

        /// <summary>
        /// A null input returns null without calling the wrapper. The language code goes through
        /// ResolveLanguageName first, and any nonzero wrapper result throws.
        /// </summary>
        public string GetStringTranslation(string inputString, string languageCode)
        {
            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            if (inputString == null) return null;

            string translationString = null;
            EddWrapperErrorStruct eddWrapperError = default(EddWrapperErrorStruct);
            if (_eddWrapper.GetStringTranslation(inputString, ResolveLanguageName(languageCode),
                    out translationString,
                    out eddWrapperError) == 0)
                return translationString;

            throw new StatusException(new EddWrapperStatus(new EddWrapperError(eddWrapperError.ercode,
                    _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                $"Error code {eddWrapperError.ercode} and type {eddWrapperError.erType} returned from Edd Wrapper");
        }

        /// <summary>
        /// Resolves the item spec, block instance and language from the specifier, then asks the
        /// wrapper for all vectors of the grid. Each vector's items become EddServiceReferences,
        /// and the vector is wrapped in a ServiceReferenceList that carries Description and
        /// ViewStyle features.
        /// </summary>
        public IEnumerable<EddServiceReference> GetGridVectors(EddChildrenSpecifier childrenSpecifier)
        {
            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            ItemSpec itemSpec =
                _itemSpecResolver.GetEddWrapperItemSpec(childrenSpecifier.DdItemReferenceIdentifier);

            CallHandleContext context = childrenSpecifier.Context;

            string languageCode = ResolveLanguageName(context.Context.LanguageName);

            int blockInst = GetBlockInstanceFromRefId(childrenSpecifier.DdItemReferenceIdentifier);

            EddWrapperErrorStruct eddWrapperError = default(EddWrapperErrorStruct);
            WrapperVectors gridVectors = default(WrapperVectors);

            // itemSpec is passed by ref, so the wrapper may change the local copy.
            if (_eddWrapper.GetGridVectors(ref itemSpec, blockInst, context.CallHandle, languageCode,
                    out gridVectors, out eddWrapperError)
                != 0)
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(eddWrapperError.ercode,
                        _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                    $"Error code and type returned from Edd Wrapper: {eddWrapperError.ercode}, {eddWrapperError.erType}");

            List<EddServiceReference> gridVectorsReferenceList = new List<EddServiceReference>();

            uint vectorCounter = 0;
            
            while (vectorCounter < ((IWrapperVectors) gridVectors).VectorCount)
            {
                IWrapperVector gridVector = ((IWrapperVectors) gridVectors).GetVector(vectorCounter);

                List<EddServiceReference> vectorList = new List<EddServiceReference>();

                uint vectorItemCount = 0;

                while (vectorItemCount < ((IWrapperVector) gridVector).ItemCount)
                {
                    var partsAndFeatures = ((IWrapperVector) gridVector).GetVectorItem(vectorItemCount);
                    vectorList.Add(BuildEddServiceReference(partsAndFeatures));
                    vectorItemCount++;
                }

                //build vector
                var features = new Dictionary<FeatureType, IFeature>
                {
                    {
                        FeatureType.Description,
                        new Feature(FeatureType.Description,
                            ((IWrapperVector) gridVector).Description, true)
                    },
                    {
                        FeatureType.ViewStyle,
                        new Feature(FeatureType.ViewStyle, vectorCounter, true)
                    }
                };

                // Every vector gets the same identifier, a GridVectorItemType key with element 0.
                // Vectors are therefore told apart only by their features and their position in
                // the returned list.
                var vector =
                    new ServiceReferenceList(
                        new EddServiceReferenceIdentifier(ItemTypeEnum.GridVectorItemType,
                            new CompoundKey(new List<ReferenceIdentifierElement>
                            {
                                new ReferenceIdentifierElement(ItemTypeEnum.GridVectorItemType, 0)
                            })), features, vectorList);

                gridVectorsReferenceList.Add(vector);
                vectorCounter++;
            }

            return gridVectorsReferenceList;
        }


        /// <summary>
        /// The disposal check runs before the null check, so a disposed service throws
        /// ObjectDisposedException even when the argument is null.
        /// </summary>
        public IEnumerable<EddServiceReference> GetChildren(EddChildrenSpecifier childrenSpecifier)
        {
            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            if (childrenSpecifier == null) throw new ArgumentNullException("childrenSpecifier");

            // The resolver is cast to the concrete EddWrapperItemTypeResolver, so any other
            // implementation of the field throws InvalidCastException here. The list-element test
            // runs before the value-array test, and items that match neither go to
            // BuildOtherReferences.
            if (((EddWrapperItemTypeResolver)_eddWrapperItemTypeResolver).IsListElements(childrenSpecifier.DdItemReferenceIdentifier))
                return GetListElements(childrenSpecifier);

            if (((EddWrapperItemTypeResolver)_eddWrapperItemTypeResolver).IsValueArrayElements(childrenSpecifier.DdItemReferenceIdentifier))
                return GetValueArrayElements(childrenSpecifier);

            return BuildOtherReferences(childrenSpecifier);
        }

        #endregion
    }
}

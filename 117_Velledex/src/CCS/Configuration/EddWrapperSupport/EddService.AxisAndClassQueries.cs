using System;
using System.Collections.Generic;
using System.Linq;
using EddWrapper;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.Values;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;


namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService
    {
        #region IEddService Members

        /// <summary>
        /// Get the value of the specified attribute from a ReferenceIdentifier 
        /// </summary>
        /// <param name="attributesSpecifier"> Specifies the ReferenceIdentifier to query and the selected Attributes</param>
        /// <param name="resultList"> A list of attribute values along with their references to additional information if available based on the attribute name</param>
        /// <returns>The operational status of the method call itself</returns>
        public Status GetAxisMinMaxValue(
            EddAttributesSpecifier attributesSpecifier,
            out List<Tuple<AttributeNameEnum, object, EddServiceReferenceIdentifier>> resultList)
        {
            #region ArgumentChecks
            // Each public entry rejects use after disposal before touching the wrapper or the
            // cache.
            if (_bDisposed)
            {
                    throw new ObjectDisposedException("EddService has been disposed");
            }

            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException("attributesSpecifier");                
            }

            // A null attribute list is rejected here, separately from a null specifier.
            if (attributesSpecifier.Attributes == null)
            {
                throw new ArgumentException();                                                
            }
            #endregion

            // The list is assigned before the loop, so an empty Attributes collection returns an
            // empty list with a successful status. If an exception is thrown later, the caller
            // receives none of the partial results.
            resultList = new List<Tuple<AttributeNameEnum, object, EddServiceReferenceIdentifier>>();
            foreach (var attr in attributesSpecifier.Attributes)
            {
                WrapperAttributeEnum wrapperAttributeEnum;
                // Only minimum and maximum can be mapped to the axis query. Any other attribute
                // name aborts the whole call, including attributes already processed.
                switch (attr.AttributeName)
                {
                        case AttributeNameEnum.MinValue:
                            wrapperAttributeEnum = WrapperAttributeEnum.MinimumValue;
                            break;
                        case AttributeNameEnum.MaxValue:
                            wrapperAttributeEnum = WrapperAttributeEnum.MaximumValue;
                            break;
                    default:                                                        
                            throw new ArgumentException();
                 }

                // The block, item spec and language are resolved again for every attribute,
                // although they depend only on the specifier.
                var blockInstace = GetBlockInstanceFromRefId(attributesSpecifier.DdItemReferenceIdentifier);
                var itemspec = _itemSpecResolver.GetEddWrapperItemSpec(attributesSpecifier.DdItemReferenceIdentifier);

                var languageName = ResolveLanguageName(attributesSpecifier.Context.Context.LanguageName);
                WrapperValueArgument value = null;
                EddWrapper.Interop.WrapperReference valueReference = null;
                EddWrapperErrorStruct errorStruct = default(EddWrapperErrorStruct);

                var wrapperStatus = _eddWrapper.GetAxisMinMax(blockInstace,
                        itemspec._itemId,
                        wrapperAttributeEnum,
                        attributesSpecifier.Context.CallHandle,
                        languageName,
                        out value,
                        out valueReference,
                        out errorStruct);

                // The value is converted before the status is checked. A converter exception on a
                // failed call therefore surfaces instead of the wrapper error.
                object outValue = null;
                if (value != null)
                {
                    _converter.ConvertToObject(value, out outValue);
                }

                if (wrapperStatus != 0)
                {
                    // The wrapper status and error type go into the exception status, while the
                    // raw code and type appear only in the message text.
                    throw new StatusException(new EddWrapperStatus(new EddWrapperError(wrapperStatus, _wrapperInforResolver.GetErrorType(errorStruct.erType))), string.Format("Error code {0} and type {1} returned from Edd Wrapper", errorStruct.ercode, errorStruct.erType));
                }

                EddServiceReferenceIdentifier refId = null;
                if (valueReference != null)
                {
                    // A returned reference that cannot be turned into an identifier is an error,
                    // not a missing reference.
                    var rid = BuildReferenceIdentifier(valueReference);
                    if (rid == null)
                    {
                        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnReferencedComplexValue), "Building ReferenceIdentifier failed.");
                    }

                    // The reference's attribute access key is appended to the queried item's full
                    // key. This keeps the result addressable relative to that item.
                    refId = new EddServiceReferenceIdentifier(rid.ResolvedItemType,
                        _refIdBuilder.MakeFullValueAccessKey(attributesSpecifier.DdItemReferenceIdentifier, rid.AttributeAccessKey));
                }
                // Results keep the order of the requested attributes, one entry per request.
                // Duplicate requests produce duplicate entries.
                resultList.Add(Tuple.Create(attr.AttributeName, outValue, refId));
            }                
            
            return new ConfigurationStatus();
        }

        /// <summary>
        /// Get parameter member names by ParamId.
        /// </summary>
        /// <param name="parameterRid">An identifier unique to the parameter we are querying</param>
        /// <param name="context">Context </param>
        /// <returns>The member name of the parameter</returns>
        public string GetParameterMemberName(
                IdedValueItemReferenceIdentifier parameterRid,
                CallHandleContext context)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            string memberName = null;
            EddWrapperErrorStruct errorStruct = default(EddWrapperErrorStruct);
            var blockInstance = GetBlockInstanceFromRefId(parameterRid);
            // The key elements are copied to an array so they can be indexed by position.
            var keyElements = parameterRid.ValueAccessKey.KeyElements.ToArray();
            var languageName = ResolveLanguageName(context.Context.LanguageName);
            // The parameter id sits at a different position in the key depending on the block.
            // With block instance 0 it is the first key element. Otherwise it is the third, so the
            // key must then have at least three elements or the indexing throws.
            var paramId = blockInstance == 0 ? keyElements[0].ItemId : keyElements[2].ItemId;
            var wrapperStatus = _eddWrapper.GetParameterMemberNameByParamId(blockInstance,
                                               paramId, 
                                               languageName, 
                                               out memberName, 
                                               out errorStruct);

            if (wrapperStatus != 0)
            {
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(wrapperStatus, _wrapperInforResolver.GetErrorType(errorStruct.erType))), string.Format("Error code {0} and type {1} returned from Edd Wrapper", errorStruct.ercode, errorStruct.erType));
            }
            return memberName;
        }

        /// <summary>
        /// Retrieving the Characteristic Item ID of a given collection.
        /// </summary>
        /// <param name="blockIndex">The Index (or Handle) of the Wrapper Block to get the Characteristics Item ID from.</param>
        /// <param name="context">Context </param>
        /// <returns>The Characteristic Item ID of the Wrapper Block of a given Block Index</returns>
        /// <remarks>It is currently the responsibility of the caller to clean up child block references.</remarks>
        public uint GetCharacteristicsItemId(
            uint blockIndex,
            CallHandleContext context)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            EddWrapperErrorStruct errorStruct = default(EddWrapperErrorStruct);
            uint memberItemID = 0;
            // The block index is mapped to a wrapper block instance before the call. The wrapper
            // expects an instance, not an index.
            var blockInstance = _blockHandleResolver.GetBlockInstanceByIndex(blockIndex);
            var languageName = ResolveLanguageName(context.Context.LanguageName);
            var wrapperStatus = _eddWrapper.GetCharacteristicsItemIdByBlock(blockInstance, languageName, out memberItemID, out errorStruct);

            // NOTE: since we don't need a GetParameter, any call to this service
            // that returns E_NOT_FOUND is an error for us
            if (wrapperStatus != 0)
            {
                // Every nonzero status raises here, so no unset memberItemID is returned.
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(wrapperStatus, _wrapperInforResolver.GetErrorType(errorStruct.erType))), string.Format("Error code {0} and type {1} returned from Edd Wrapper", errorStruct.ercode, errorStruct.erType));
            }
            return memberItemID;
        }

        /// <summary>
        /// Determines if the class attribute defined in EDD for an item contains the tested class value.
        /// The class attribute of each item is cached after it has been read once.
        /// </summary>
        /// <param name="idedValueItemReferenceIdentifier"></param>
        /// <param name="context"></param>
        /// <param name="testedClassValue"></param>
        /// <returns></returns>
        public bool IsThisClassDefined(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context, ClassEnum testedClassValue)
        {
            #region ArgumentChecks
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            if (idedValueItemReferenceIdentifier == null)
            {
                throw new ArgumentNullException("idedValueItemReferenceIdentifier");
            }
            #endregion

            // The cache is checked under the lock, but the lock is released during the interpreter
            // query. Two threads can therefore both miss and both query the same item.
            lock (_classMappingsLock)
            {
                // See if we've already cached this parameter's value.
                if (_classMappings.ContainsKey(idedValueItemReferenceIdentifier))
                {
                    // All bits of the tested value must be set in the cached class flags. For
                    // example, cached 0b0110 with tested 0b0100 gives true, but tested 0b0101
                    // gives false. A tested value of zero always gives true.
                    return ((_classMappings[idedValueItemReferenceIdentifier] & testedClassValue) == testedClassValue);
                }
            }

            //retrieve the class attribute and interpret the results. 
            //if the query succeeded, then a class attribute existed on the item
            var attributeSpecifierList = new List<AttributeSpecifier>();
            var classAttribute = new AttributeSpecifier(AttributeNameEnum.Class);
            attributeSpecifierList.Add(classAttribute);

            var classAttrResult = GetAttributes(new EddAttributesSpecifier(idedValueItemReferenceIdentifier, attributeSpecifierList, context)).FirstOrDefault(rslt => rslt.AttributeName == AttributeNameEnum.Class);
            if (classAttrResult == null)
            {
                // Missing the class entry altogether is treated differently from a failed query.
                // Only an entry with a failed status reads as "no class attribute".
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnReferencedComplexValue), "Unexpected null return.");
            }

            // A failed class query returns false without caching. The next call for the same item
            // queries the interpreter again.
            if (!classAttrResult.Status.IsSuccessful)
            {
                return false;
            }

            // This cast assumes the returned value is a boxed ClassEnum or its underlying type.
            // Any other type throws InvalidCastException.
            var foundClass = (ClassEnum)(classAttrResult.Value);

            lock (_classMappingsLock)
            {
                // The second ContainsKey check is needed because another thread may have stored
                // the item while this one was querying. Without it, Dictionary.Add would throw on
                // the duplicate key.
                if (!_classMappings.ContainsKey(idedValueItemReferenceIdentifier))
                {
                    // Add this parameter mapping.
                    _classMappings.Add(idedValueItemReferenceIdentifier, foundClass);
                }
            }

            return ((foundClass & testedClassValue) == testedClassValue);
        }
        #endregion
    }
}

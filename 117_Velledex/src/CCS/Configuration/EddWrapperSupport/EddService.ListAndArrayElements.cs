/*
 * Resolves the elements of EDD lists, value arrays and referenced collections into
 * EddServiceReference objects by querying the EDD wrapper through _eddWrapper. A list's element
 * count comes from its ELEMENT_COUNT attribute via GetUintAttribute, with the workspace director
 * as a fallback when that count is zero. An indexed reference is found either by scanning the
 * item's children for a matching Index feature, or by bounds-checking a value array and looking up
 * its element type by id. Every entry point first checks _bDisposed and throws
 * ObjectDisposedException, and wrapper failures are turned into StatusException carrying an
 * EddWrapperStatus or ConfigurationStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.ReferenceBuilder;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.Values;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService, IDisposable
    {
        private IEnumerable<EddServiceReference> GetListElements(EddChildrenSpecifier childByIndexSpecifier)
        {
            // The direct cast throws InvalidCastException unless the specifier's identifier is an
            // AttributeKeywordReferenceIdentifier.
            var listRid = (AttributeKeywordReferenceIdentifier) childByIndexSpecifier.DdItemReferenceIdentifier;

            var elements = listRid.AttributeAccessKey.KeyElements.ToList();
            // Drops the last key element, so the new last element names the containing list. For
            // keys [A, B, C] this leaves [A, B] and the container is built from B. There must be
            // at least two key elements: with one, the list becomes empty and the index below
            // throws; with none, GetRange throws.
            elements = elements.GetRange(0, elements.Count - 1);

            var containerIdentifier = _refIdBuilder.CreateNonValueAppendedReferenceIdentifier(
                listRid, elements[elements.Count - 1].ItemType, elements[elements.Count - 1].ItemId);
            var listCount = GetListCountAttribute(containerIdentifier, childByIndexSpecifier.Context);

            // A zero attribute count falls back to the count actually held in the workspace for
            // the same container and context.
            if (listCount == 0)
            {
                listCount = _workspaceDirector.GetActualListCount(containerIdentifier, childByIndexSpecifier.Context);
            }

            // The original element identifier is passed on, not the container identifier; only the
            // count comes from the container.
            return GetListElements(childByIndexSpecifier.DdItemReferenceIdentifier, listCount, childByIndexSpecifier.Context);
        }
        
        public uint GetListCountAttribute(DdItemReferenceIdentifier listRid, CallHandleContext context)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            // Public entry point, so it repeats the disposal check before delegating to the shared
            // unsigned-attribute reader.
            return GetUintAttribute(listRid, WrapperAttributeEnum.ELEMENT_COUNT, context);
        }
        
        /// <summary>
        /// Requests exactly one attribute and returns it as uint. It throws StatusException when
        /// the call fails, when the response does not hold exactly one row, or when that row
        /// reports an error.
        /// </summary>
        private uint GetUintAttribute(DdItemReferenceIdentifier rid, WrapperAttributeEnum wrapperAttributeEnum, CallHandleContext context)
        {
            WrapperAttributeResponse responseVar = default(WrapperAttributeResponse);
            EddWrapperErrorStruct error = default(EddWrapperErrorStruct);
            int status;

            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            // The workspace pairs the identifier's block instance, cast to uint, with the call
            // context; the resolved workspace info and item spec are both passed by ref to
            // GetAttributes.
            var workspace = new WrapperWorkspace((uint) GetBlockInstanceFromRefId(rid), context);
            var workspaceInfo = _wrapperInforResolver.ResolveEddWrapperItemType(workspace);
            var itemSpec = _itemSpecResolver.GetEddWrapperItemSpec(rid);
            // A single-element request, which is why exactly one response row is expected below.
            var attributeEnum = new[] {wrapperAttributeEnum};

            var langName = ResolveLanguageName(context.Context.LanguageName);
            status = _eddWrapper.GetAttributes(ref itemSpec, ref workspaceInfo, attributeEnum, langName, out responseVar);
            IWrapperAttributeResponse response = responseVar;

            if (status == 0)
            {
                if (response.GetAttributeCount() == 1)
                {
                    var attribute = default(WrapperAttributeEnum);
                    var value = default(WrapperValueArgument);
                    response.GetAttributeRow(0, out attribute, out value, out error);
                    object valueVar;
                    _converter.ConvertToObject(value, out valueVar);

                    // A default error type on the row means success. Convert.ToUInt32 returns 0
                    // for a null value and throws OverflowException for negative or oversized
                    // numbers.
                    if (error.erType == default(ErrorType))
                    {
                        return Convert.ToUInt32(valueVar);
                    }

                    // The row's own error code is carried in the status object, and its type is
                    // reported as a wrapper error.
                    throw new StatusException(
                        new EddWrapperStatus(new EddWrapperError(error.ercode, _wrapperInforResolver.GetErrorType(ErrorType.WrapperError))),
                        string.Format("EddWrapper:GetAttributeRow failed. Error code: {0}",
                            status));
                }

                // Reached when the call succeeded but the row count is not one; the status code
                // and the default error type are reported.
                throw new StatusException(
                    new EddWrapperStatus(new EddWrapperError(status, _wrapperInforResolver.GetErrorType(default(ErrorType)))),
                    string.Format("EddWrapper:GetAttributes failed. Error code: {0}",
                        status));
            }

            // On a non-zero status, the response's own error code and type are preferred when a
            // response object exists; otherwise the raw status is reported.
            if (response != null)
            {
                error = response.GetAttributeResponseStatus();
                throw new StatusException(
                    new EddWrapperStatus(new EddWrapperError(error.ercode, _wrapperInforResolver.GetErrorType(error.erType))),
                    string.Format("EddWrapper:GetAttributes failed. Error code: {0}",
                        status));
            }

            throw new StatusException(
                new EddWrapperStatus(new EddWrapperError(status, _wrapperInforResolver.GetErrorType(default(ErrorType)))),
                string.Format("EddWrapper:GetAttributes failed. Error code: {0}",
                    status));
        }
        
        private IEnumerable<EddServiceReference> BuildOtherReferences(
            EddChildrenSpecifier childrenSpecifier)
        {
            CallHandleContext context;
            EddWrapperErrorStruct error = default(EddWrapperErrorStruct);
            WrapperReferenceList referenceList = default(WrapperReferenceList);
            ItemSpec itemSpec;
            ItemTypeEnum itemType;
            int blockInstance;
            WrapperAttributeEnum childrenName;
            string languageName;

            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            var rid = childrenSpecifier.DdItemReferenceIdentifier;
            context = childrenSpecifier.Context;

            itemSpec = _itemSpecResolver.GetEddWrapperItemSpec(rid);
            itemType = rid.ResolvedItemType;
            // A Variable is treated as an Array, so its children attribute name is resolved as an
            // array's would be.
            if (itemType == ItemTypeEnum.Variable)
            {
                itemType = ItemTypeEnum.Array;
            }

            blockInstance = GetBlockInstanceFromRefId(childrenSpecifier.DdItemReferenceIdentifier);

            childrenName =
                    _attributeNameResolver.ResolveEddWrapperGetChildrenAttributeName(itemType);
            
            languageName = ResolveLanguageName(context.Context.LanguageName);

            // Unlike the attribute queries, children are fetched with the block instance and the
            // context's call handle directly rather than with resolved workspace info.
            var status = _eddWrapper.GetChildren(blockInstance, ref itemSpec, context.CallHandle,
                    childrenName, languageName, out referenceList, out error);
            {
                if (status != 0)
                {
                    // The exception carries the error code and type from the error struct returned
                    // alongside the status, not the status itself.
                    throw new StatusException(
                        new EddWrapperStatus(new EddWrapperError(error.ercode, _wrapperInforResolver.GetErrorType(error.erType))),
                        string.Format("Error code and type returned from Edd Wrapper: {0}, {1}", error.ercode,
                            error.erType));
                }
                
                return BuildEddServiceReferences(referenceList);
            }
        }
        
        #region GetReferencedElement
        
        private EddServiceReference GetReferencedElement(
            EddChildByIndexSpecifier childByIndexSpecifier)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            // Status 1 marks "no match yet"; it becomes 0 only when a child with the requested
            // index is found.
            int status = 1;
            EddServiceReference result = null;

            var childrenSpecifier = new EddChildrenSpecifier(childByIndexSpecifier.DdItemReferenceIdentifier, childByIndexSpecifier.Context);

            // The enumerator is driven by hand so that the finally block disposes it even when a
            // match breaks the loop or a conversion throws.
            var recordInstanceChildrenElements = GetChildren(childrenSpecifier).GetEnumerator();
            try
            {
                while (recordInstanceChildrenElements.MoveNext())
                {
                    var elemValue = recordInstanceChildrenElements.Current;

                    try
                    {
                        // The first child whose Index feature equals the requested index wins, so
                        // for duplicate indexes the earlier child is returned. For example, a
                        // request for index 3 stops at the first child whose Index value converts
                        // to 3.
                        if (Convert.ToUInt32(elemValue.LookUpFeature(FeatureType.Index).Value) == childByIndexSpecifier.Index)
                        {
                            result = elemValue;
                            status = 0;
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or converting a child's Index feature, such as
                        // a missing feature or a non-numeric value, is reported as InvalidFeature
                        // and the original exception is dropped.
                        throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.InvalidFeature),
                            "GetReferencedElement");
                    }
                }
            }
            finally
            {
                if (recordInstanceChildrenElements != null)
                {
                    recordInstanceChildrenElements.Dispose();
                }
            }

            // Covers both an empty children sequence and one with no matching index.
            if (status != 0)
            {
                throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.ItemNotFound),
                    "GetReferencedElement");
            }

            return result;
        }
        #endregion // GetReferencedElement
        #region GetValueArrayElement
        
        private EddServiceReference GetValueArrayElement(
            EddChildByIndexSpecifier childByIndexSpecifier)
        {
            uint actualArrayPhysicalCount;

            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            var blockInstance = GetBlockInstanceFromRefId(childByIndexSpecifier.DdItemReferenceIdentifier);

            var rid = childByIndexSpecifier.DdItemReferenceIdentifier;

            var workspace = new WrapperWorkspace((uint) blockInstance, childByIndexSpecifier.Context);
            var workspaceInfo = _wrapperInforResolver.ResolveEddWrapperItemType(workspace);

            var itemSpec = _itemSpecResolver.GetEddWrapperItemSpec(rid);

            // The results are read back by AttributeNameEnum keys: ValueArray supplies the element
            // count and TypeDefinitionName supplies the item id later passed to GetItemById.
            var queryAttributes = new[]
                                      {
                                          WrapperAttributeEnum.MASTER_RID,
                                          WrapperAttributeEnum.ID
                                      };

            //Get the features for the value element from the vector
            IDictionary<AttributeNameEnum, object> features;
            GetAttributeByName(itemSpec, workspaceInfo, queryAttributes, childByIndexSpecifier.Context, out features);

            //Get the number of actual elements supported by the value array element.
            object propertyValue;
            // Without an element count no bounds check is possible, so the lookup fails as
            // OutOfRange.
            if (!features.TryGetValue(AttributeNameEnum.ValueArray, out propertyValue))
            {
                throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.OutOfRange),
                                          string.Format("Number of elements not found for {0}",
                                                        childByIndexSpecifier.Index));
            }

            actualArrayPhysicalCount = Convert.ToUInt32(propertyValue);

            {
                // Valid indexes run from 0 to count minus 1. With a count of 4, index 3 passes and
                // index 4 throws with a limit of 3; with a count of 0, every index throws.
                if (childByIndexSpecifier.Index >= actualArrayPhysicalCount)
                {
                    throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.OutOfRange),
                                              string.Format("index {0} is out of range. Limit is {1}",
                                                            childByIndexSpecifier.Index, actualArrayPhysicalCount - 1));
                }
            }

            object typeDefAttributeValue;
            if (!features.TryGetValue(AttributeNameEnum.TypeDefinitionName, out typeDefAttributeValue))
            {
                throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.ReferenceId),
                                          string.Format("TypeDefinitionName not found for {0}",
                                                        childByIndexSpecifier.Index));
            }

            EddWrapperErrorStruct error = default(EddWrapperErrorStruct);
            EddWrapper.Interop.WrapperReference ret = default(EddWrapper.Interop.WrapperReference);

            // The type definition value is converted to uint and used as the item id within the
            // same block instance.
            var status =
                _eddWrapper.GetItemById(blockInstance, Convert.ToUInt32(typeDefAttributeValue), out ret,
                                        out error);
            if (status != 0)
            {
                throw new StatusException(
                    new EddWrapperStatus(new EddWrapperError(error.ercode,
                        _wrapperInforResolver.GetErrorType(error.erType))),
                    string.Format("Error code and type returned from Edd Wrapper: {0}, {1}", error.ercode,
                                  error.erType));
            }

            // The requested index is attached as an Index feature so the returned reference
            // records which element it stands for; the element's type comes from the item fetched
            // by id.
            var index = new Feature(FeatureType.Index, childByIndexSpecifier.Index, true);
            return BuildEddServiceReference(ret, index);
        }
        #endregion // GetValueArrayElement
    }
}

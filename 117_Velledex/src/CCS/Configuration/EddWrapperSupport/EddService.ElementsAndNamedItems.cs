/*
 * Resolves child and named items of device description data: record members by index, actions and
 * templates by symbol name, and elements of value arrays and lists through the EDD wrapper. Every
 * method here first checks the shared _bDisposed flag and throws ObjectDisposedException once the
 * service is disposed. Named lookups turn a symbol name into an item id, fetch that item with
 * GetItemById and then check its resolved item type. Array and list lookups resolve the block
 * instance, read the element count and accessor attributes through GetAttributeByName, then ask
 * the wrapper for the item and tag each result with an Index feature.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Common.ReferenceBuilder;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService, IDisposable
    {
        #region Nonsupported interface implementation

        /// <summary>
        /// Gets all children of the record through GetChildren and scans them for the member whose
        /// Index feature equals the requested index. Returns null when no member matches. Only an
        /// index greater than the child count is rejected, so an index equal to the count passes
        /// the check and then yields null unless some member carries that index.
        /// </summary>
        private EddServiceReference GetRecordMemberByIndex(EddChildByIndexSpecifier childByIndexSpecifier)
        {
            // Guard shared by every lookup in this class; the rest of the method never runs on a
            // disposed service.
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            var childrenSpecifier = new EddChildrenSpecifier
            (
                childByIndexSpecifier.DdItemReferenceIdentifier,
                childByIndexSpecifier.Context
            );

            var returnValue = GetChildren(childrenSpecifier);

            // GetChildren may return any sequence, so it is copied into an array here so that the
            // cast below succeeds and Count() and the loop both work on the same materialized
            // elements.
            if (returnValue as EddServiceReference[] == null)
                returnValue = returnValue.ToArray();

            var arReturnValue = (EddServiceReference[])returnValue;

            if (childByIndexSpecifier.Index > arReturnValue.Count())
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OutOfBoundValue),
                    string.Format("Index {0} is out of range. Limit is {1}",
                        childByIndexSpecifier.Index,
                        arReturnValue.Count())
                );

            EddServiceReference refResult = null;

            foreach (var member in arReturnValue)
            {
                // The first match wins because of the break. For example, with members indexed 0,
                // 1 and 2 and a requested index of 1, the second member is returned and the third
                // is never read.
                if (Convert.ToUInt32(member.LookUpFeature(FeatureType.Index).Value) == childByIndexSpecifier.Index)
                {
                    refResult = member;
                    break;
                }
            }

            return refResult;
        }

        /// <summary>
        /// Resolves the symbol name to an item id in the given context, loads that item under the
        /// specifier's parent reference, and accepts it only if it resolves to an Action. A name
        /// that is not defined raises ItemNotDefined; a defined name of any other item type raises
        /// InvalidItemType.
        /// </summary>
        public EddServiceReference GetActionByName(EddActionByNameSpecifier actionByNameSpecifier)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            var itemId = GetItemIdFromSymbolName(
                                actionByNameSpecifier.ActionSymbolName,
                                actionByNameSpecifier.Context
                            );

            if (!itemId.IsDefined)
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ItemNotDefined),
                    string.Format(
                        "GetActionByName failed: item with symbol name {0} is not defined.",
                        actionByNameSpecifier.ActionSymbolName
                    )
                );

            var refResult = GetItemById(
                                actionByNameSpecifier.ParentReferenceIdentifier,
                                itemId.Id,
                                actionByNameSpecifier.Context
                            );

            if (refResult.EddServiceReferenceIdentifier.ResolvedItemType != ItemTypeEnum.Action)
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidItemType),
                    string.Format(
                        "GetActionByName failed: invalid item type for item {0}.",
                        itemId.Id
                    )
                );

            return refResult;
        }

        /// <summary>
        /// Same three steps as GetActionByName, but the item is loaded under a newly constructed
        /// ConfigurationReferenceIdentifier rather than a parent taken from the specifier, and the
        /// resolved type must be Template.
        /// </summary>
        public EddServiceReference GetDdTemplateByName(EddTemplateByNameSpecifier templateByNameSpecifier)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            var itemId = GetItemIdFromSymbolName(
                                templateByNameSpecifier.TemplateSymbolName,
                                templateByNameSpecifier.Context
                            );

            if (!itemId.IsDefined)
                throw new StatusException(
                    new ConfigurationStatus(
                       StatusCodes.ConfigurationStatusCode.ItemNotDefined),
                       string.Format("GetDdTemplateByName failed: item with symbol name {0} is not defined.",
                            templateByNameSpecifier.TemplateSymbolName
                       )
                    );

            EddServiceReference refResult = GetItemById(
                    new ConfigurationReferenceIdentifier(),
                    itemId.Id,
                    templateByNameSpecifier.Context
                );

            if (refResult.EddServiceReferenceIdentifier.ResolvedItemType != ItemTypeEnum.Template)
                throw new StatusException(
                    new ConfigurationStatus(
                       StatusCodes.ConfigurationStatusCode.InvalidItemType),
                       string.Format("GetDdTemplateByName failed: invalid item type for item {0}.",
                            itemId.Id
                       )
                    );

            return refResult;
        }

        /// <summary>
        /// Needs a reference identifier that implements IDdAttributeAccessIdentifier; any other
        /// runtime type raises InvalidOperationException naming that type. The result is the ItemId
        /// of the last key element of the attribute access key, so for a chain of key elements only
        /// the innermost one counts. LINQ Last() throws if the key has no elements.
        /// </summary>
        private uint GetItemIdByRefId(ReferenceIdentifier ddItemReferenceIdentifier)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            var refId = ddItemReferenceIdentifier as IDdAttributeAccessIdentifier;
            if (null == refId)
                throw new InvalidOperationException(
                    string.Format(
                        "Unable to access ItemId from type [{0}]",
                        ddItemReferenceIdentifier.GetType()
                    )
                );

            return refId.AttributeAccessKey.KeyElements.Last().ItemId;
        }

        /// <summary>
        /// Builds one reference for every element of a value array. The element count and the
        /// accessor item id are both required: a missing count raises OutOfBoundValue and a missing
        /// accessor raises NotBlockInstance, and the accessor check happens before the loop, so it
        /// applies even when the count is zero. With a count of zero the result is an empty list.
        /// </summary>
        private IEnumerable<EddServiceReference> GetValueArrayElements(EddChildrenSpecifier childrenSpecifier)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            var iArrItemID = GetBlockInstanceFromRefId(childrenSpecifier.DdItemReferenceIdentifier);
            // The block instance is cast to uint for the workspace, while the wrapper call in the
            // loop takes the uncast value.
            var wWorkspace = new WrapperWorkspace((uint)iArrItemID, childrenSpecifier.Context);

            WrapperWorkspaceInformation wwi = _wrapperInforResolver.ResolveEddWrapperItemType(wWorkspace);
            ItemSpec iswItem = _itemSpecResolver.GetEddWrapperItemSpec(childrenSpecifier.DdItemReferenceIdentifier);

            // Both attributes are fetched in one GetAttributeByName call; the results are then
            // read under the ElementCount and AccessorInformation keys.
            WrapperAttributeEnum[] arAttrs = { WrapperAttributeEnum.DIM_ELEMENT_COUNT, WrapperAttributeEnum.VAR_ATTR_NUMBER_MEM };

            IDictionary<AttributeNameEnum, object> dictResolvedAttrs;
            GetAttributeByName(iswItem, wwi, arAttrs, childrenSpecifier.Context, out dictResolvedAttrs);

            object oAttribValue;
            if (!dictResolvedAttrs.TryGetValue(AttributeNameEnum.ElementCount, out oAttribValue))
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OutOfBoundValue),
                    string.Format("Number of elements not found for {0}", childrenSpecifier.DdItemReferenceIdentifier)
                );

            var totalArrayElements = Convert.ToUInt32(oAttribValue);

            uint iItemId;
            List<EddServiceReference> lstEddRsrefs = new List<EddServiceReference>();

            if (!dictResolvedAttrs.TryGetValue(AttributeNameEnum.AccessorInformation, out oAttribValue))
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NotBlockInstance),
                    string.Format("TypeDefinition not found for {0}", childrenSpecifier.DdItemReferenceIdentifier)
                );

            iItemId = Convert.ToUInt32(oAttribValue);

            var lArrayElementCount = 0u;

            // Every iteration calls the wrapper with the same block instance and accessor id, so
            // elements differ only by the Index feature attached to them. For a count of 3 the
            // list holds three references with indexes 0, 1 and 2, each built from its own wrapper
            // call.
            while (lArrayElementCount < totalArrayElements)
            {
                EddWrapper.Interop.WrapperReference wrapperReference = default(EddWrapper.Interop.WrapperReference);
                EddWrapperErrorStruct eddWrapperErrorStruct = default(EddWrapperErrorStruct);

                var iSpecifier = _eddWrapper.GetItemById(iArrItemID, iItemId, out wrapperReference, out eddWrapperErrorStruct);

                // A non-zero return from the wrapper aborts the whole call with an
                // EddWrapperStatus carrying the wrapper's error code and mapped error type; no
                // partial list is returned.
                if (0 != iSpecifier)
                    throw new StatusException(
                        new EddWrapperStatus(
                            new EddWrapperError(
                                eddWrapperErrorStruct.ercode,
                                _wrapperInforResolver.GetErrorType(eddWrapperErrorStruct.erType)
                            )
                        ),
                        string.Format(
                            "Error code and type returned from Edd Wrapper: {0}, {1}",
                            eddWrapperErrorStruct.ercode,
                            eddWrapperErrorStruct.erType
                        )
                    );

                var featureInst = new Feature(FeatureType.Index, lArrayElementCount, true);
                var item = BuildEddServiceReference(wrapperReference, featureInst);
                lstEddRsrefs.Add(item);

                ++lArrayElementCount;
            }

            return lstEddRsrefs;
        }

        /// <summary>
        /// Returns a single list element by index, using the same attribute and wrapper steps as
        /// GetValueArrayElements but without building the other elements.
        /// </summary>
        private EddServiceReference GetListElement(EddChildByIndexSpecifier childByIndexSpecifier)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            var iArrItemID = GetBlockInstanceFromRefId(childByIndexSpecifier.DdItemReferenceIdentifier);
            var wWorkspace = new WrapperWorkspace((uint)iArrItemID, childByIndexSpecifier.Context);

            WrapperWorkspaceInformation wwi = _wrapperInforResolver.ResolveEddWrapperItemType(wWorkspace);

            ItemSpec iswItem = _itemSpecResolver.GetEddWrapperItemSpec(childByIndexSpecifier.DdItemReferenceIdentifier);

            // Differs from the array case in asking for VAR_ATTR_LIST_LIMIT instead of
            // VAR_ATTR_NUMBER_MEM; the results are still read under ElementCount and
            // AccessorInformation.
            WrapperAttributeEnum[] arAttrs = { WrapperAttributeEnum.DIM_ELEMENT_COUNT, WrapperAttributeEnum.VAR_ATTR_LIST_LIMIT };

            IDictionary<AttributeNameEnum, object> dictResolvedAttrs;
            GetAttributeByName(iswItem, wwi, arAttrs, childByIndexSpecifier.Context, out dictResolvedAttrs);

            object oAttribValue;
            if (!dictResolvedAttrs.TryGetValue(AttributeNameEnum.ElementCount, out oAttribValue))
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OutOfBoundValue),
                    string.Format("Number of elements not found for {0}", childByIndexSpecifier.Index)
                );

            var totalElements = Convert.ToUInt32(oAttribValue);

            // Indexes are zero-based and must stay below the element count: with 4 elements,
            // indexes 0 to 3 are accepted and index 4 raises OutOfBoundValue with a reported limit
            // of 3. A count of zero rejects every index.
            if (childByIndexSpecifier.Index >= totalElements)
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OutOfBoundValue),
                    string.Format("index {0} is out of range. Limit is {1}",
                        childByIndexSpecifier.Index,
                        (totalElements - 1))
                );

            uint iItemId;

            if (!dictResolvedAttrs.TryGetValue(AttributeNameEnum.AccessorInformation, out oAttribValue))
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NotBlockInstance),
                    string.Format("TypeDefinitionName not found for {0}", childByIndexSpecifier.Index)
                );

            iItemId = Convert.ToUInt32(oAttribValue);

            EddWrapper.Interop.WrapperReference wrapperReference = default(EddWrapper.Interop.WrapperReference);
            EddWrapperErrorStruct eddWrapperErrorStruct = default(EddWrapperErrorStruct);

            // The wrapper signals success with 0; the reference it returns is only used after that
            // check.
            var iSpecifier = _eddWrapper.GetItemById(iArrItemID, iItemId, out wrapperReference, out eddWrapperErrorStruct);

            if (0 != iSpecifier)
                throw new StatusException(
                    new EddWrapperStatus(
                        new EddWrapperError(
                            eddWrapperErrorStruct.ercode,
                            _wrapperInforResolver.GetErrorType(eddWrapperErrorStruct.erType)
                        )
                    ),
                    string.Format(
                        "Error code and type returned from Edd Wrapper: {0}, {1}",
                        eddWrapperErrorStruct.ercode,
                        eddWrapperErrorStruct.erType
                    )
                );

            // The requested index, already checked against the element count, is attached to the
            // reference so callers can tell which list element it stands for.
            var featureInst = new Feature(FeatureType.Index, childByIndexSpecifier.Index, true);
            return BuildEddServiceReference(wrapperReference, featureInst);
        }
        #endregion
    }
}

/*
 * Collects the file elements reachable from a block or item reference and answers collection-set
 * and block queries against the EDD wrapper. GetFileElements takes each file reference from
 * GetFileSet and reads its Handling attribute. When that handling allows the requested direction,
 * it fetches the file's members and maps an identifier for each one to its file-reference feature
 * in a dictionary owned by the caller. GetCollectionSet turns a parent identifier into a block
 * instance, queries the wrapper and converts the result with BuildEddServiceReferences. The block
 * queries hand off to the block handle resolver. All four methods throw ObjectDisposedException
 * once _bDisposed is set.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.Values;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    /// <summary>
    /// EddService provides full implementation for IEddService and IDisposable
    /// EddService depends on EddWrapper and IBlockHandleResolver
    /// </summary>
    public partial class EddService : IEddService, IDisposable
    {
        #region Private Methods
        /// <summary>
        /// Fills fileElementDict for the caller instead of returning a result, so repeated calls
        /// can add to the same dictionary. bWrite picks which handling flag a file needs before its
        /// members are listed: the write flag when true, the read flag when false.
        /// </summary>
        void GetFileElements(Dictionary<IdedItemReferenceIdentifier, string> fileElementDict, ReferenceIdentifier refId, CallHandleContext context, bool bWrite)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");
            // GetFileSet receives the same refId and context, so only files of the item that refId
            // names are visited.
            foreach (EddServiceReference item in GetFileSet(refId, context))
            {
                // The last key element of the file's reference names the file item itself. Its
                // item type is mapped to the wrapper's enumeration so the wrapper can address it.
                ItemSpec fileSpec = new ItemSpec
                {
                    _itemId = System.Linq.Enumerable.Last(item.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements).ItemId,
                    _itemType = _eddWrapperItemTypeResolver.ResolveEddWrapperItemType(
                        System.Linq.Enumerable.Last(item.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements).ItemType)
                };
                // The block instance depends on refId alone, not on the file being visited, so
                // every file in the set is queried in the same block instance.
                int blockInstance = GetBlockInstanceFromRefId(refId);
                WrapperWorkspaceInformation workspaceInfo = new WrapperWorkspaceInformation
                {
                    BlockInstance = blockInstance
                };
                // The call handle and maximum age come from the caller's context, so attribute
                // reads honour the same session and caching limits as the rest of the call.
                workspaceInfo.callHandle = context.CallHandle;
                workspaceInfo.wsMaxAge = context.Context.MaxAge;
                // Only the handling attribute is requested, so row 0 of the response holds the
                // handling value when the count is nonzero.
                WrapperAttributeEnum[] requestedAttributes = new WrapperAttributeEnum[1] { WrapperAttributeEnum.Handling };
                WrapperAttributeResponse handlingResponse = default(WrapperAttributeResponse);
                _eddWrapper.GetAttributes(ref fileSpec, ref workspaceInfo, requestedAttributes, context.Context.LanguageName, out handlingResponse);
                // Stays zero when the wrapper returns no attribute rows. The check below treats
                // zero as unrestricted, so files without a Handling attribute are always
                // processed.
                WrapperHandlingEnumerations handling = 0;
                if (((IWrapperAttributeResponse)handlingResponse).GetAttributeCount() > 0)
                {
                    WrapperAttributeEnum attrName = default(WrapperAttributeEnum);
                    WrapperValueArgument attrValue = default(WrapperValueArgument);
                    EddWrapperErrorStruct err = default(EddWrapperErrorStruct);
                    ((IWrapperAttributeResponse)handlingResponse).GetAttributeRow(0, out attrName, out attrValue, out err);
                    // The wrapper value is converted to a boxed object first and then to an
                    // unsigned integer, which is cast straight to the flags enumeration.
                    _converter.ConvertToObject(attrValue, out object handlingValue);
                    handling = (WrapperHandlingEnumerations)Convert.ToUInt32(handlingValue);
                }
                // Example: with handling set only to wrhRead, a read call (bWrite false) passes
                // and a write call is skipped. With both flags set, or with handling zero, both
                // kinds of call pass.
                if ((handling == 0) ||
                    (((handling & WrapperHandlingEnumerations.wrhRead) == WrapperHandlingEnumerations.wrhRead) && (!bWrite)) ||
                    (((handling & WrapperHandlingEnumerations.wrhWrite) == WrapperHandlingEnumerations.wrhWrite) && (bWrite))
                    )
                {
                    WrapperReferenceList referenceList = default(WrapperReferenceList);
                    EddWrapperErrorStruct childrenError = default(EddWrapperErrorStruct);
                    // A nonzero return is an interpreter error code, reported as a StatusException
                    // together with the error type from childrenError.
                    int wrapperStatus = _eddWrapper.GetChildren(blockInstance, ref fileSpec, context.CallHandle, WrapperAttributeEnum.members, context.Context.LanguageName, out referenceList, out childrenError);
                    if (wrapperStatus != 0)
                        throw new StatusException(
                            new EddWrapperStatus(
                                new EddWrapperError(wrapperStatus,
                                    _wrapperInforResolver.GetErrorType(childrenError.erType))),
                            "GetFileSet: (" + wrapperStatus.ToString() + childrenError.erType.ToString() + ")");
                    // The member list is turned into service references so that each child exposes
                    // a resolved item type, an access key and its features.
                    var childReferences = BuildEddServiceReferences(referenceList);
                    // Assigned by one branch of the switch on every pass, so it always holds the
                    // current child's identifier when the dictionary is checked.
                    IdedItemReferenceIdentifier elementRid = null;
                    foreach (var serv in childReferences)
                    {
                        EddServiceReferenceIdentifier childRid = serv.EddServiceReferenceIdentifier;
                        // Commands, collections, lists, menus and records become non-value
                        // identifiers. Every other item type becomes a value identifier with a
                        // full value access key.
                        switch (childRid.ResolvedItemType)
                        {
                            case ItemTypeEnum.ItemTypeCommand:
                            case ItemTypeEnum.Collection:
                            case ItemTypeEnum.List:
                            case ItemTypeEnum.Menu:
                            case ItemTypeEnum.Record:
                                {
                                    // The key starts with the qualifier and variable-list elements
                                    // of the parent refId, followed by all of the child's own
                                    // elements. Example: parent [Qualifier q, VariableList v,
                                    // Record r] and child [Menu m] give [q, v, m].
                                    List<ReferenceIdentifierElement> keyElements = new List<ReferenceIdentifierElement>();
                                    // The test uses the exact runtime type, so a refId of any
                                    // other type, derived types included, adds no parent elements
                                    // and the key holds only the child's elements.
                                    if (refId.GetType() == typeof(IDdAttributeAccessIdentifier))
                                    {
                                        foreach (var keyElement in ((IDdAttributeAccessIdentifier)refId).AttributeAccessKey.KeyElements.ToList())
                                        {
                                            switch (keyElement.ItemType)
                                            {
                                                case ItemTypeEnum.ItemTypeQualifier:
                                                case ItemTypeEnum.VariableList:
                                                    keyElements.Add(keyElement);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                    else if (refId.GetType() == typeof(Velledex.CCS.Common.Data.ReferenceIdentifier.IdedNonValueItemReferenceIdentifier))
                                    {
                                        // Reads the key through the IdedItemReferenceIdentifier
                                        // type, because that type is where AttributeAccessKey is
                                        // reached for this branch.
                                        foreach (var keyElement in ((IdedItemReferenceIdentifier)refId).AttributeAccessKey.KeyElements.ToList())
                                        {
                                            switch (keyElement.ItemType)
                                            {
                                                case ItemTypeEnum.ItemTypeQualifier:
                                                case ItemTypeEnum.VariableList:
                                                    keyElements.Add(keyElement);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                    foreach (var keyElement in childRid.AttributeAccessKey.KeyElements.ToList())
                                    {
                                        keyElements.Add(keyElement);
                                    }
                                    // The combined key is wrapped in a CompoundKey, and the
                                    // child's resolved type is kept so the identifier still
                                    // records which kind of item it names.
                                    elementRid = new IdedNonValueItemReferenceIdentifier(childRid.ResolvedItemType, new CompoundKey(keyElements));
                                }
                                break;
                            default:
                                {
                                    // _refIdBuilder joins the parent refId with the child's
                                    // attribute key. The same full key is passed as both key
                                    // arguments of the value identifier.
                                    var valueAccessKey = _refIdBuilder.MakeFullValueAccessKey(refId, childRid.AttributeAccessKey);
                                    elementRid = new IdedValueItemReferenceIdentifier(childRid.ResolvedItemType, valueAccessKey, valueAccessKey);
                                }
                                break;
                        }
                        // A child already present, from an earlier file or an earlier call, keeps
                        // its first file reference instead of making Add throw on a duplicate key.
                        if (!fileElementDict.ContainsKey(elementRid))
                        {
                            // The file-reference feature's value is cast to string, so the
                            // dictionary maps each element to the name of the file that contains
                            // it.
                            string fileReference = (string)serv.LookUpFeature(FeatureType.FeatureTypeFileReference).Value;
                            fileElementDict.Add(elementRid, fileReference);
                        }
                    }
                }
            }
        }
        #endregion
        #region IEddService Implementation
        /// <summary>
        /// Generates a collection of references to first-level descendants of a specified Parent object
        /// </summary>
        /// <param name="collectionSetSpecifier">(EddCollectionSetSpecifier) -- All-encapsulating input object for function</param>
        /// <returns>(IEnumerable) -- service references encapsulation</returns>
        /// <exception cref="StatusException"></exception>
        public IEnumerable<EddServiceReference> GetCollectionSet(EddCollectionSetSpecifier collectionSetSpecifier)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");
            EddWrapperErrorStruct errorStruct = default(EddWrapperErrorStruct);
            WrapperReferenceList referenceList = default(WrapperReferenceList);
            // Unlike GetFileElements, this method passes the language name through
            // ResolveLanguageName before handing it to the wrapper.
            string strLang = ResolveLanguageName(collectionSetSpecifier.Context.Context.LanguageName);
            // The wrapper is addressed only by the block instance derived from the parent
            // identifier, so the collection set covers that whole block.
            int wrapperStatus = _eddWrapper.GetCollectionSet(
                GetBlockInstanceFromRefId(collectionSetSpecifier.ParentReferenceIdentifier),
                strLang,
                out referenceList,
                out errorStruct);
            // Zero means success; any other value is an interpreter error code and is raised with
            // its resolved error type.
            if (wrapperStatus != 0)
            {
                throw new StatusException(
                    new EddWrapperStatus(
                        new EddWrapperError(wrapperStatus,
                            _wrapperInforResolver.GetErrorType(errorStruct.erType))),
                    "GetCollectionSet: (" + wrapperStatus.ToString() + errorStruct.erType.ToString() + ")");
            }
            // The wrapper's reference list is converted with the same helper GetFileElements uses
            // for file members.
            return BuildEddServiceReferences(referenceList);
        }
        /// <summary>
        /// Generates a collection of references to all Blocks available
        /// </summary>
        /// <param name="context">(CallHandleContext) -- specifically opaque for Block</param>
        /// <returns>(IEnumerable) -- service references encapsulation</returns> 
        public IEnumerable<EddServiceReference> GetBlockSet(CallHandleContext context)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");
            // The context argument is not used here. The block set comes entirely from the
            // resolver this service depends on.
            return _blockHandleResolver.GetBlockSet();
        }
        /// <summary>
        /// Gets by name the service reference to the specified block
        /// </summary>
        /// <param name="blockName">(string) -- name of block</param>
        /// <param name="context">(CallHandleContext) -- specifically opaque for block</param>
        /// <returns>(EddServiceReference) -- service resolved reference, or null</returns>
        public EddServiceReference GetBlockByName(string blockName, CallHandleContext context)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");
            // The name is passed unchanged, so matching rules and the result when no block matches
            // are decided by the resolver.
            return _blockHandleResolver.GetBlockReferenceByName(blockName);
        }
        #endregion
    }
}

/*
 * Answers relation, update, parameter-set and characteristic-record queries for a device
 * description by turning reference identifiers into a block instance and passing the request to
 * the EDD wrapper, which signals failure through a nonzero return code plus an error struct. Every
 * public method first rejects calls after disposal, then resolves the block instance through
 * GetBlockInstanceFromRefId, then turns any nonzero wrapper code into a StatusException carrying
 * an EddWrapperStatus. Reference-array sets, parameter sets and characteristics record item ids
 * are cached per block instance in dictionaries shared across calls, and each dictionary has its
 * own lock object. Unit and refresh relation sets and the watch and update id lists are fetched
 * from the wrapper on every call. Wrapper reference lists become service objects through
 * BuildReferenceIdentifiers or BuildEddServiceReferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService, IDisposable
    {
        /// <summary>
        /// Returns the parameter ids that the wrapper's GetRelationWatchParameterIds reports for
        /// the given parameter within its block instance, mapped to EddServiceReferenceIdentifier
        /// values.
        /// </summary>
        public IEnumerable<EddServiceReferenceIdentifier> GetRelationWatchRefIds(CallHandleContext context, IdedValueItemReferenceIdentifier relationUpdateRefId)
        {
            // The check runs before any wrapper call, so a disposed service never reaches the
            // wrapper.
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            var eddWrapperError = default(EddWrapperErrorStruct);
            var wrapperRefs = default(WrapperReferenceList);

            var blockInstance = GetBlockInstanceFromRefId(relationUpdateRefId);
            // The identifier is expanded to its full form and cast to DdItemReferenceIdentifier
            // before a replicator is built from it; the cast throws InvalidCastException if the
            // full form is another ReferenceIdentifier type.
            var paramReference = _eddServiceWrapperReferenceFactory.GetWrapperReferenceReplicator((DdItemReferenceIdentifier) relationUpdateRefId.ToFullReferenceIdentifier());
            // Unlike the set queries below, this call passes the call handle and hands the context
            // language name to the wrapper without ResolveLanguageName.
            var errorCode = _eddWrapper.GetRelationWatchParameterIds(paramReference, blockInstance, context.CallHandle, context.Context.LanguageName, out wrapperRefs, out eddWrapperError);

            if (errorCode != 0)
            {
                // The message joins the numeric code and the error type text with no separator, so
                // code 5 is followed directly by the type's text inside the parentheses.
                throw new StatusException(
                    new EddWrapperStatus(
                        new EddWrapperError((int) errorCode, _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                    ($"GetRelationWatchRefIds: (" + ((int) errorCode) + eddWrapperError.erType + ")"));
            }

            // GetValueOrDefault(-1) maps a missing association class member id to -1, and ToList
            // runs the projection once so callers get a fixed list.
            return BuildReferenceIdentifiers(wrapperRefs).Select(refId =>
                new EddServiceReferenceIdentifier(refId.ElementIdentifier,
                    refId.AssociationClassMemberIdentifier.GetValueOrDefault(-1)
                )).ToList();
        }

        /// <summary>
        /// Same flow as GetRelationWatchRefIds, but it asks the wrapper for the update parameter
        /// ids of the given unitsRefId.
        /// </summary>
        public IEnumerable<EddServiceReferenceIdentifier> GetUpdateRefIds(CallHandleContext context, IdedValueItemReferenceIdentifier unitsRefId)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            var eddWrapperError = default(EddWrapperErrorStruct);
            var wrapperRefs = default(WrapperReferenceList);

            var blockInstance = GetBlockInstanceFromRefId(unitsRefId);
            var paramReference = _eddServiceWrapperReferenceFactory.GetWrapperReferenceReplicator((DdItemReferenceIdentifier) unitsRefId.ToFullReferenceIdentifier());
            var errorCode = _eddWrapper.GetUpdateParameterIds(paramReference, blockInstance, context.CallHandle, context.Context.LanguageName, out wrapperRefs, out eddWrapperError);

            if (errorCode != 0)
            {
                throw new StatusException(
                    new EddWrapperStatus(
                        new EddWrapperError((int) errorCode, _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                    ($"GetUpdateRefIds: (" + ((int) errorCode) + eddWrapperError.erType + ")"));
            }

            return BuildReferenceIdentifiers(wrapperRefs).Select(refId =>
                new EddServiceReferenceIdentifier(refId.ElementIdentifier,
                    refId.AssociationClassMemberIdentifier.GetValueOrDefault(-1)
                )).ToList();
        }

        /// <summary>
        /// Returns the reference-array set of the block that holds the specifier's parent
        /// reference. The first request for a block fetches the set from the wrapper, and later
        /// requests for that block are served from _referenceArraySetDictionary.
        /// </summary>
        public IEnumerable<EddServiceReference> GetReferenceArraySet(GetReferenceArraySetSpecifier refSpecifier, CallHandleContext context)
        {
            List<EddServiceReference> references;
            int blockInstance;

            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            blockInstance = GetBlockInstanceFromRefId(refSpecifier.ParentReferenceIdentifier);

            // The cache lookup runs without the lock, and only the store below is locked. If two
            // calls miss for the same block at once, both query the wrapper and the later indexer
            // assignment replaces the earlier list, with no duplicate-key exception.
            if (_referenceArraySetDictionary.ContainsKey(blockInstance))
            {
                references = _referenceArraySetDictionary[blockInstance];
            }
            else
            {
                var eddWrapperError = default(EddWrapperErrorStruct);
                var wrapperRefs = default(WrapperReferenceList);

                var languageName = ResolveLanguageName(context.Context.LanguageName);
                var errorCode = _eddWrapper.GetReferenceArraySet(blockInstance, languageName, out wrapperRefs, out eddWrapperError);

                if (errorCode != 0)
                {
                    throw new StatusException(
                        new EddWrapperStatus(
                            new EddWrapperError((int) errorCode, _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                        ($"GetReferenceArraySet: (" + ((int) errorCode) + eddWrapperError.erType + ")"));
                }

                // The list itself is cached and returned to every later caller for this block, so
                // all callers share the same instance.
                references = BuildEddServiceReferences(wrapperRefs).ToList();

                // A failing wrapper call has already thrown before this point, so errors are never
                // cached and the next call for the block asks the wrapper again.
                lock (_referenceArraySetDictionaryLock)
                {
                    _referenceArraySetDictionary[blockInstance] = references;
                }
            }

            return references;
        }

        /// <summary>
        /// Uses the same per-block caching as GetReferenceArraySet, with _parameterSetDictionary
        /// and its own lock, but fetches the block's parameter set and takes a plain
        /// ReferenceIdentifier.
        /// </summary>
        public IEnumerable<EddServiceReference> GetParameterSet(ReferenceIdentifier identifier, CallHandleContext context)
        {
            List<EddServiceReference> references;
            int blockInstance;

            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            blockInstance = GetBlockInstanceFromRefId(identifier);

            if (_parameterSetDictionary.ContainsKey(blockInstance))
            {
                references = _parameterSetDictionary[blockInstance];
            }
            else
            {
                var eddWrapperError = default(EddWrapperErrorStruct);
                var wrapperRefs = default(WrapperReferenceList);

                var languageName = ResolveLanguageName(context.Context.LanguageName);
                var errorCode = _eddWrapper.GetParameterSet(blockInstance, languageName, out wrapperRefs, out eddWrapperError);

                if (errorCode != 0)
                {
                    throw new StatusException(
                        new EddWrapperStatus(
                            new EddWrapperError((int) errorCode, _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                        ($"GetParameterSet: (" + ((int) errorCode) + eddWrapperError.erType + ")"));
                }

                references = BuildEddServiceReferences(wrapperRefs).ToList();

                lock (_parameterSetDictionaryLock)
                {
                    _parameterSetDictionary[blockInstance] = references;
                }
            }

            return references;
        }

        /// <summary>
        /// Decides whether an identifier addresses its block's characteristics record by comparing
        /// the item id of the first Record element in its access key with the block's
        /// characteristics item id. That id is fetched from the wrapper once per block and then
        /// cached. Example: key elements Block then Record with item id 42 give true when the
        /// block's characteristics item id is 42, and false when it is 17.
        /// </summary>
        public bool IsMemberOfCharacteristicRecord(IdedValueItemReferenceIdentifier identifier, CallHandleContext context)
        {
            var isRecordMember = false;
            uint characteristicsItemId = 0;
            uint recordMemberItemId = 0;
            var hasBlockRef = false;
            var hasMemberRecordRef = false;

            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            // The walk stops at the first Record and ignores any elements after it. If a Record
            // comes before any Block, the walk still ends with hasBlockRef false, so the result is
            // false; for example Record, Block gives false without a wrapper call.
            foreach (var elem in identifier.ValueAccessKey.KeyElements.ToList())
            {
                if (elem.ItemType == ItemTypeEnum.Block)
                {
                    hasBlockRef = true;
                }
                else if (elem.ItemType == ItemTypeEnum.Record)
                {
                    hasMemberRecordRef = true;
                    recordMemberItemId = elem.ItemId;
                    break;
                }
            }

            // only a RECORD reference preceded by a block reference can be
            // a member of the block's characteristics record.
            if (hasBlockRef && hasMemberRecordRef)
            {
                var blockInstance = GetBlockInstanceFromRefId(identifier);

                // Unlike the set caches, both the check and the insert happen inside the lock, so
                // Add cannot meet an existing key for this block.
                lock (_charParamsDictionaryLock)
                {
                    // if the characteristic record reference is not known for 
                    // this block, determine it then store it in the characteristic dictionary
                    if (!_characteristicsParamsDictionary.ContainsKey(blockInstance))
                    {
                        var eddWrapperError = default(EddWrapperErrorStruct);
                        var languageName = ResolveLanguageName(context.Context.LanguageName);
                        var eddWrapperResult = _eddWrapper.GetCharacteristicsItemIdByBlock(blockInstance, languageName, out characteristicsItemId, out eddWrapperError);
                        if (eddWrapperResult != 0)
                        {
                            // The message reports the error struct's own ercode field, while the
                            // status carries the wrapper's return value.
                            throw new StatusException(
                                new EddWrapperStatus(
                                    new EddWrapperError(eddWrapperResult, _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                                $"Error code {eddWrapperError.ercode} and type {eddWrapperError.erType} returned from Edd Wrapper"
                            );
                        }

                        _characteristicsParamsDictionary.Add(blockInstance, characteristicsItemId);
                    }
                }

                // the record reference is a member when its item id is the
                // characteristics record item id of the block.
                isRecordMember = _characteristicsParamsDictionary.TryGetValue(blockInstance, out characteristicsItemId)
                                 && recordMemberItemId == characteristicsItemId;
            }

            // The result stays false when the key lacks either a Block or a Record element, and in
            // that case the wrapper is never called.
            return isRecordMember;
        }

        /// <summary>
        /// Fetches the unit relation set of the parent reference's block from the wrapper on every
        /// call and caches nothing.
        /// </summary>
        public IEnumerable<EddServiceReference> GetUnitRelationSet(GetUnitRelationSetSpecifier unitSpecifier, CallHandleContext context)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            var eddWrapperError = default(EddWrapperErrorStruct);
            var wrapperRefs = default(WrapperReferenceList);

            var blockInstance = GetBlockInstanceFromRefId(unitSpecifier.ParentReferenceIdentifier);
            var languageName = ResolveLanguageName(context.Context.LanguageName);
            var errorCode = _eddWrapper.GetUnitRelationSet(blockInstance, languageName, out wrapperRefs, out eddWrapperError);
            if (errorCode != 0)
            {
                throw new StatusException(
                    new EddWrapperStatus(
                        new EddWrapperError((int) errorCode, _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                    ($"GetUnitRelationSet: (" + ((int) errorCode) + eddWrapperError.erType + ")"));
            }

            // The result of BuildEddServiceReferences is returned as it is, without the ToList
            // copy that the cached set queries make.
            return BuildEddServiceReferences(wrapperRefs);
        }

        /// <summary>
        /// Same flow as GetUnitRelationSet, but it asks the wrapper for the block's refresh
        /// relation set.
        /// </summary>
        public IEnumerable<EddServiceReference> GetRefreshRelationSet(GetRefreshRelationSetSpecifier refreshSpecifier, CallHandleContext context)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            var eddWrapperError = default(EddWrapperErrorStruct);
            var wrapperRefs = default(WrapperReferenceList);

            var blockInstance = GetBlockInstanceFromRefId(refreshSpecifier.ParentReferenceIdentifier);
            var languageName = ResolveLanguageName(context.Context.LanguageName);
            var errorCode = _eddWrapper.GetRefreshRelationSet(blockInstance, languageName, out wrapperRefs, out eddWrapperError);

            if (errorCode != 0)
            {
                throw new StatusException(
                    new EddWrapperStatus(
                        new EddWrapperError((int) errorCode, _wrapperInforResolver.GetErrorType(eddWrapperError.erType))),
                    ($"GetRefreshRelationSet: (" + ((int) errorCode) + eddWrapperError.erType + ")"));
            }

            return BuildEddServiceReferences(wrapperRefs);
        }
    }
}

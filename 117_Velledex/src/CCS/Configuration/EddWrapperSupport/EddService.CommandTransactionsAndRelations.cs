/*
 * Looks up command transaction definitions, parameter offsets and several block-level reference
 * sets through the EDD wrapper, and turns the results into service-level objects. Each public
 * method first refuses to run once the service is disposed. It then calls one wrapper function and
 * turns any nonzero return code into a StatusException built from that code and the wrapper's
 * error struct. Wrapper reference lists are converted through BuildEddServiceReference or
 * BuildEddServiceReferences. The three by-name lookups fetch a whole set for the parent block
 * instance and filter it locally on the SymbolName feature. The command-number lookup resolves an
 * item id first and then delegates to the item-id lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.ReferenceBuilder;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.CommRequest;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService
    {
        /// <summary>
        /// Builds a definition from one wrapper command transaction. The reply and request data
        /// item references each become a CommandDataItem list, the operation and name become
        /// required features, and one protocol-specific feature is added according to the
        /// transaction's runtime type. The result pairs those features with the context that the
        /// command transaction factory creates.
        /// </summary>
        public EddServiceCommandTransactionDefinition GetCommandTransactionDefinitionByItemId(CallHandleContext context, uint commandItemId, uint transactionNumber)
        {
            // The disposal check comes before any wrapper call, so a disposed service throws
            // ObjectDisposedException without reaching the wrapper.
            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            var commandTransaction = default(IWrapperCommandTransaction);
            var status = default(EddWrapperErrorStruct);
            // Both fields are assigned because the struct is passed by ref below and must be
            // definitely assigned first. The item type marks the id as a command item.
            ItemSpec itemSpec;
            itemSpec._itemId = commandItemId;
            itemSpec._itemType = ItemType.E_IT_Command;

            // invoke wrapper.
            var resultCode = _eddWrapper.GetCommandTransaction(ref itemSpec, transactionNumber, context.CallHandle, out commandTransaction, out status);

            // Any nonzero result is a failure. The error type is mapped through the resolver for
            // the status, while the raw error code and type go only into the message text.
            if (resultCode != 0)
            {
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(resultCode, _wrapperInforResolver.GetErrorType(status.erType))), $"Error code {status.ercode} and type {status.erType} returned from Edd Wrapper");
            }

            var operation = commandTransaction.Operation;
            var name = commandTransaction.Name;
            // The wrapper's raw operation value is translated into the request operation that is
            // stored as the CmdOperation feature.
            var requestOperation = _requestDefinitionEnumerableResolver.GetRequestOperation(operation);

            var replyCommandDataList = new List<CommandDataItem>();
            var replyItemCount = commandTransaction.ReplyItemCount;
            // A zero count skips the loop and leaves an empty list, which is still passed to the
            // factory.
            if (replyItemCount > 0)
            {
                // Indexes run from 0 to count minus 1, which keeps the wrapper's reply item order.
                // For example, a count of 3 fetches references 0, 1 and 2.
                for (uint replyItemIndex = 0; replyItemIndex < replyItemCount; replyItemIndex++)
                {
                    var eddWrapperReference = commandTransaction.GetReplyDataItemReference(replyItemIndex);
                    var eddServiceReference = BuildEddServiceReference(eddWrapperReference);

                    // Each wrapper reference is first rebuilt as an EddServiceReference, because
                    // the data item resolver works on service references.
                    var commandDataItem = _commandDataItemResolver.BuildCommandDataItem(eddServiceReference);

                    replyCommandDataList.Add(commandDataItem);
                }
            }

            var requestCommandDataList = new List<CommandDataItem>();
            var requestItemCount = commandTransaction.RequestItemCount;
            if (requestItemCount > 0)
            {

                // Request items are gathered the same way as reply items, in wrapper index order.
                for (uint requestItemIndex = 0; requestItemIndex < requestItemCount; requestItemIndex++)
                {
                    var eddWrapperReference = commandTransaction.GetRequestDataItemReference(requestItemIndex);
                    var eddServiceReference = BuildEddServiceReference(eddWrapperReference);

                    var commandDataItem = _commandDataItemResolver.BuildCommandDataItem(eddServiceReference);

                    requestCommandDataList.Add(commandDataItem);
                }
            }

            // Dictionary.Add throws on a duplicate key, so each feature type may be added only
            // once in this method.
            var features = new Dictionary<FeatureType, IFeature>();

            features.Add(FeatureType.CmdOperation, new Feature(FeatureType.CmdOperation, requestOperation, true));
            features.Add(FeatureType.SymbolName, new Feature(FeatureType.SymbolName, name, true));

            // Two transaction types are handled. A HART transaction adds its command number, read
            // through the IHartCommandTransaction interface. A GPE transaction adds its header.
            // Any other type throws NotSupportedException before the factory is called.
            if (commandTransaction is WrapperHartCommandTransaction commandTransactionHart)
            {
                features.Add(FeatureType.CmdNumber, new Feature(FeatureType.CmdNumber, ((IHartCommandTransaction)commandTransactionHart).CommandNumber, true));
            }
            else if (commandTransaction is WrapperGpeCommandTransaction commandTransactionGpe)
            {
                features.Add(FeatureType.Header, new Feature(FeatureType.Header, commandTransactionGpe.Header, true));
            }
            else
            {
                throw new NotSupportedException($"Unsupported {nameof(WrapperHartCommandTransaction)}.");
            }

            // The factory takes the request list before the reply list, which is the reverse of
            // the order in which they were built above.
            var commandTransactionContext =
                _commandTransactionFactory.CreateCommandTransaction(commandItemId, transactionNumber, requestCommandDataList, replyCommandDataList);

            var commandTransactionDefinitionByItemId = new EddServiceCommandTransactionDefinition(features, commandTransactionContext);

            return commandTransactionDefinitionByItemId;
        }

        /// <summary>
        /// Maps a command number to its command item id with a single wrapper call.
        /// </summary>
        public virtual uint GetCommandItemIdByCommandNumber(CallHandleContext context, uint commandNumber, uint transactionNumber)
        {

            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            // The out parameter overwrites this value, and it is returned only when the wrapper
            // reports success.
            uint commandItemId = 0;

            var status = default(EddWrapperErrorStruct);

            // The lookup is by command number alone, so the result depends only on commandNumber.
            var result = _eddWrapper.GetCommandItemIdByNumber(commandNumber, out commandItemId, out status);

            if (result != 0)
            {
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(result, _wrapperInforResolver.GetErrorType(status.erType))),
                        $"Error code {status.ercode} and type {status.erType} returned from Edd Wrapper");
            }

            return commandItemId;
        }

        /// <summary>
        /// Does the same number-to-item-id lookup as GetCommandItemIdByCommandNumber, but inline,
        /// and then hands the id to GetCommandTransactionDefinitionByItemId. That method checks
        /// disposal again and builds the definition.
        /// </summary>
        public virtual EddServiceCommandTransactionDefinition GetCommandTransactionDefinitionByCommandNumber(CallHandleContext context, uint commandNumber, uint transactionNumber)
        {
            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            uint commandItemId = 0;

            var status = default(EddWrapperErrorStruct);

            var result = _eddWrapper.GetCommandItemIdByNumber(commandNumber, out commandItemId, out status);

            // A failed id lookup throws here, so no transaction lookup is attempted with the
            // default id of 0.
            if (result != 0)
            {
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(result, _wrapperInforResolver.GetErrorType(status.erType))), $"Error code {status.ercode} and type {status.erType} returned from Edd Wrapper");
            }

            return this.GetCommandTransactionDefinitionByItemId(context, commandItemId, transactionNumber);
        }

        /// <summary>
        /// The command id is passed through unchanged as the command item id, so this method and
        /// GetCommandTransactionDefinitionByItemId return the same definition for equal arguments.
        /// </summary>
        public virtual EddServiceCommandTransactionDefinition GetCommandTransactionDefinitionByCommandId(CallHandleContext context, uint commandId, uint transactionNumber)
        {
            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            return this.GetCommandTransactionDefinitionByItemId(context, commandId, transactionNumber);
        }

        /// <summary>
        /// Gets the parameter offset by parameterItemId.
        /// </summary>
        public ushort GetParamOffset(CallHandleContext context, IdedItemReferenceIdentifier parameterRefId, uint parameterItemId)
        {
            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");
            ushort paramOffset = 0;
            var eddWrapperErrorStruct = default(EddWrapperErrorStruct);

            // The block instance taken from the reference identifier is used twice: in the
            // workspace that decides the wrapper item type, and as the block the wrapper queries
            // for the offset.
            var blockInstance = GetBlockInstanceFromRefId(parameterRefId);
            var wrapperWorkspace = new WrapperWorkspace((uint)blockInstance, context);
            var eddWrapperItemType = _wrapperInforResolver.ResolveEddWrapperItemType(wrapperWorkspace);
            // The context's language name is resolved before the wrapper sees it, as in most calls
            // in this file.
            string language = ResolveLanguageName(context.Context.LanguageName);
            var ret = _eddWrapper.GetParamOffset(blockInstance, parameterItemId, eddWrapperItemType, language, out paramOffset, out eddWrapperErrorStruct);

            if (ret != 0)
            {
                // On failure the offset is never returned, so callers never receive the initial 0
                // as an error result.
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(ret, _wrapperInforResolver.GetErrorType(eddWrapperErrorStruct.erType))), $"Error code {eddWrapperErrorStruct.ercode} and type {eddWrapperErrorStruct.erType} returned from Edd Wrapper");
            }

            return paramOffset;
        }

        /// <summary>
        /// Fetches the template set for the block that the reference identifier belongs to. Unlike
        /// the relation lookups, this call also passes the context's call handle to the wrapper.
        /// </summary>
        public IEnumerable<EddServiceReference> GetTemplateSet(ReferenceIdentifier referenceIdentifier, CallHandleContext context)
        {
            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");
            var ppEddWrapperReferenceList = default(WrapperReferenceList);
            var eddWrapperErrorStruct = default(EddWrapperErrorStruct);

            var result = _eddWrapper.GetTemplateSet(GetBlockInstanceFromRefId(referenceIdentifier), ResolveLanguageName(context.Context.LanguageName), context.CallHandle, out ppEddWrapperReferenceList,
                out eddWrapperErrorStruct);

            if (result != 0)
            {
                // The message joins the return code and error type directly, with no separator
                // between them.
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(result, _wrapperInforResolver.GetErrorType(eddWrapperErrorStruct.erType))),
                    "GetTemplateSet: (" + result + eddWrapperErrorStruct.erType + ")");

            }

            // The whole wrapper list is converted in one step, and its contents are returned
            // unfiltered.
            return BuildEddServiceReferences(ppEddWrapperReferenceList);
        }

        /// <summary>
        /// Fetches the whole reference array set for the parent block and then filters it locally
        /// by symbol name.
        /// </summary>
        public EddServiceReference GetReferenceArrayByName(EddReferenceArrayByNameSpecifier referenceArrayByNameSpecifier)
        {
            if (this._bDisposed) { throw new ObjectDisposedException("EddService has been disposed");}

            var eddWrapperErrorStruct = default(EddWrapperErrorStruct);
            var referenceList = default(WrapperReferenceList);

                // Only the parent reference identifier matters for the wrapper call, because the
                // set is fetched per block instance and the name is applied afterwards.
                int instance = GetBlockInstanceFromRefId(referenceArrayByNameSpecifier.ParentReferenceIdentifier);
                string language = ResolveLanguageName(referenceArrayByNameSpecifier.Context.Context.LanguageName);
                int ret = this._eddWrapper.GetReferenceArraySet(instance, language, out referenceList, out eddWrapperErrorStruct);
                if (ret != 0)
                {
                    throw new StatusException(new EddWrapperStatus(new EddWrapperError(ret, _wrapperInforResolver.GetErrorType(eddWrapperErrorStruct.erType))), "GetReferenceArrayByName: (" + ret + eddWrapperErrorStruct.erType + ")");
                }

                // Every reference in the set is converted before filtering, so the cost grows with
                // the size of the set, not with the position of the match.
                var eddServiceReferences = this.BuildEddServiceReferences(referenceList);

                // Only the first reference whose symbol name matches is returned. If the set is
                // empty or nothing matches, the result is null and no exception is thrown.
                return eddServiceReferences.FirstOrDefault(x => x.LookUpFeature(FeatureType.SymbolName).Value.Equals(referenceArrayByNameSpecifier.ReferenceArrayName));
        }

        public EddServiceReference GetUnitRelationByName(EddUnitRelationByNameSpecifier unitRelationByNameSpecifier)
        {
            if (this._bDisposed) { throw new ObjectDisposedException("EddService has been disposed");}

            var eddWrapperErrorStruct = default(EddWrapperErrorStruct);
            var referenceList = default(WrapperReferenceList);

                // The unit relation set is fetched for the parent block, in the same way as the
                // reference array set.
                int instance = GetBlockInstanceFromRefId(unitRelationByNameSpecifier.ParentReferenceIdentifier);
                // The language name goes to the wrapper as given and does not pass through
                // ResolveLanguageName.
                string language = unitRelationByNameSpecifier.Context.Context.LanguageName;
                int ret = this._eddWrapper.GetUnitRelationSet(instance, language, out referenceList, out eddWrapperErrorStruct);
                if (ret != 0)
                {
                    throw new StatusException(new EddWrapperStatus(new EddWrapperError(ret, _wrapperInforResolver.GetErrorType(eddWrapperErrorStruct.erType))), "GetUnitRelationByName: (" + ret + eddWrapperErrorStruct.erType + ")");
                }

                var eddServiceReferences = this.BuildEddServiceReferences(referenceList);

                // The first reference with the requested symbol name is returned, or null when the
                // unit relation set has none.
                return eddServiceReferences.FirstOrDefault(x => x.LookUpFeature(FeatureType.SymbolName).Value.Equals(unitRelationByNameSpecifier.ItemName));
        }

        public EddServiceReference GetRefreshRelationByName(EddRefreshRelationByNameSpecifier refreshRelationByNameSpecifier)
        {
            if (this._bDisposed) { throw new ObjectDisposedException("EddService has been disposed");}

            var eddWrapperErrorStruct = default(EddWrapperErrorStruct);
            var referenceList = default(WrapperReferenceList);

                // The refresh relation set is fetched for the parent block instance and then
                // filtered by ItemName below.
                int instance = GetBlockInstanceFromRefId(refreshRelationByNameSpecifier.ParentReferenceIdentifier);
                string language = ResolveLanguageName(refreshRelationByNameSpecifier.Context.Context.LanguageName);
                int ret = this._eddWrapper.GetRefreshRelationSet(instance, language, out referenceList, out eddWrapperErrorStruct);
                if (ret != 0)
                {
                    throw new StatusException(new EddWrapperStatus(new EddWrapperError(ret, _wrapperInforResolver.GetErrorType(eddWrapperErrorStruct.erType))), "GetRefreshRelationByName: (" + ret + eddWrapperErrorStruct.erType + ")");
                }

                // Conversion happens before the name filter, as in the other by-name lookups.
                var eddServiceReferences = this.BuildEddServiceReferences(referenceList);

                // The first reference with the requested symbol name is returned, or null when the
                // refresh relation set has none.
                return eddServiceReferences.FirstOrDefault(x => x.LookUpFeature(FeatureType.SymbolName).Value.Equals(refreshRelationByNameSpecifier.ItemName));
        }

        /// <summary>
        /// Returns the whole write-as-one set for the block of the given reference, with no name
        /// filtering.
        /// </summary>
        public IEnumerable<EddServiceReference> GetWriteAsOneSet(ReferenceIdentifier referenceIdentifier, CallHandleContext context)
        {
            if (this._bDisposed) { throw new ObjectDisposedException("EddService has been disposed");}
            var ppEddWrapperReferenceList = default(WrapperReferenceList);
            var eddWrapperErrorStruct = default(EddWrapperErrorStruct);

            // This wrapper call takes only the block instance and the resolved language name,
            // without the call handle.
            var result = this._eddWrapper.GetWriteAsOneSet(GetBlockInstanceFromRefId(referenceIdentifier), ResolveLanguageName(context.Context.LanguageName), out ppEddWrapperReferenceList, out eddWrapperErrorStruct);
            if (result != 0)
            {
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(result, _wrapperInforResolver.GetErrorType(eddWrapperErrorStruct.erType))), "GetWriteAsOneSet: (" + result + eddWrapperErrorStruct.erType + ")");
            }
            // A nonzero result has already thrown, so conversion runs only on a list the wrapper
            // reported as successful.
            return this.BuildEddServiceReferences(ppEddWrapperReferenceList);
        }
    }
}

/*
 * Registers fieldbus blocks with the EDD wrapper engine and queries block menus and list counts
 * through it. AddBlocks converts each BlockInfo into a wrapper block reference and sends the whole
 * batch in one AddFFBlocks call. It then pairs each returned handle with its BlockInfo and gives
 * the pairs, with generated block names, to the block handle resolver. The query methods turn a
 * reference identifier into a block instance and a resolved language, call the engine, and wrap
 * any nonzero return code in a StatusException. Every public method throws ObjectDisposedException
 * once the service is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Fdi.Core;
using EddWrapper;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService
    {
        /// <summary>
        /// Nothing reaches the handle resolver unless the engine call succeeds and every returned
        /// handle is nonzero, so a failed batch leaves the resolver untouched.
        /// </summary>
        public void AddBlocks(IEnumerable<BlockInfo> blockList, CallHandleContext context)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            // One reference is built per BlockInfo, in enumeration order, so that index i in
            // blocks, blockHandles and blocksInfo all describe the same block.
            var blocks = new List<BlockReference>();

            foreach (var blockInfo in blockList)
            {
                blocks.Add((BlockReference)_eddServiceWrapperBlockReferenceFactory.GetBlockWrapperReferenceReplicator(blockInfo));
            }

            var blockReferenceList = (BlockReferenceList)_eddServiceWrapperBlockReferenceListFactory.GetWrapperBlockReferenceListReplicator(blocks);

            // A nonzero return means the call itself failed, and blockHandles and err are left unchecked
            // for per-block results.
            var ret = _eddWrapper.AddFFBlocks(blockReferenceList, out int[] blockHandles, out EddWrapperErrorStruct err);
            if (ret != 0)
            {
                // not successful add handle result and error code to exception and throw
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(ret, _wrapperInforResolver.GetErrorType(err.erType))), "AddBlocks: (" + ret + err.erType + ")");
            }

            var blockInstances = new List<uint>();

            // The instance numbers read back from the references are used only to label failed
            // blocks in the error text.
            for (int i = 0; i < blocks.Count; i++)
            {
                ((IBlockReference)blocks.ElementAt(i)).GetBlockReferenceKeys(out uint blockInstance, out BlockEnumType type);
                blockInstances.Add(blockInstance);
            }

            //save off the handle
            var listOfBlocks = new List<Tuple<int, BlockInfo>>();

            // The list is reused when it already is one; otherwise it is copied so the pairing
            // loop can index it.
            var blocksInfo = blockList as IList<BlockInfo> ?? blockList.ToList();

            var bErrorFound = false;
            var sbErrors = new StringBuilder();
            int listBlockIndex;
            // blockHandles holds the engine's instance of each block; a zero entry marks a failed block; all
            // failures are gathered first so a single exception lists every bad block.
            for (listBlockIndex = 0; listBlockIndex < blockHandles.Count(); listBlockIndex++)
            {
                if (blockHandles[listBlockIndex] == 0)
                {
                    bErrorFound = true;
                    // A zero handle at position 2 for block instance 17 produces the line
                    // "[2]:Block [17] - Instance is zero".
                    sbErrors.AppendLine(string.Format("[{1}]:Block [{0}] - Instance is zero ", blockInstances[listBlockIndex], listBlockIndex));
                }
            }

            if (bErrorFound)
            {
                // display all the blocks that had errors
                throw new StatusException(new Status(StatusCodes.ConfigurationStatusCode.FailedToAddBlock, StatusType.Error), string.Format("The following blocks were invalid - {0}{1}", Environment.NewLine, sbErrors));
            }

            // the blocks and handle results should be in the same order
            for (listBlockIndex = 0; listBlockIndex < blockInstances.Count; listBlockIndex++)
            {
                // blockHandles, blockInstances and blocksInfo are matched by position, so the engine must
                // return one result per block in input order.
                listOfBlocks.Add(new Tuple<Int32, BlockInfo>(blockHandles[listBlockIndex], blocksInfo[listBlockIndex]));
            }

            // The names are built from the same handle and BlockInfo pairs, so the resolver
            // receives handles and names that describe the same set of blocks.
            var blockIdNameMappings = MakeBlockIdNameMappings(listOfBlocks, context);
            _blockHandleResolver.CreateBlockInstanceDictionary(listOfBlocks, blockIdNameMappings);
        }

        /// <summary>
        /// Keys each block by (DD item id, block index) and names it after its item's symbol name
        /// plus its position among the blocks that share that item id. For three blocks with item
        /// id A and symbol name X at block indexes 4, 7 and 9, the first outer pass adds (A,4)→X_0,
        /// (A,7)→X_1 and (A,9)→X_2. The later passes regenerate only X_0 and X_1, which are already
        /// present and so are skipped.
        /// </summary>
        private IDictionary<Tuple<uint, uint>, String> MakeBlockIdNameMappings(IEnumerable<Tuple<Int32, BlockInfo>> listOfBlocks, CallHandleContext context)
        {
            var blockListToMakeNameMapping = listOfBlocks as IList<Tuple<Int32, BlockInfo>> ?? listOfBlocks.ToList();
            var blockCount = blockListToMakeNameMapping.Count;
            var blockIdNameMappings = new Dictionary<Tuple<uint, uint>, String>();
            for (var outerLoopCounter = 0; outerLoopCounter < blockCount; outerLoopCounter++)
            {
                // The symbol name is looked up once per block, including repeats of an item id
                // that has already been named.
                var ddname = GetSymbolNameFromItemId(new ItemId(blockListToMakeNameMapping[outerLoopCounter].Item2.CharRecord.DDItemId), context);
                var nameIndex = -1;
                String name;
                // The inner scan starts at the outer block, so the outer block itself always
                // receives suffix 0 in its own pass.
                for (var innerLoopCounter = outerLoopCounter; innerLoopCounter < blockCount; innerLoopCounter++)
                {
                    if (blockListToMakeNameMapping[outerLoopCounter].Item2.CharRecord.DDItemId != blockListToMakeNameMapping[innerLoopCounter].Item2.CharRecord.DDItemId)
                    {
                        continue;
                    }
                    nameIndex = nameIndex + 1;
                    name = String.Format("{0}_{1}", ddname, nameIndex);
                    // This check makes later outer passes over an already named item id add
                    // nothing.
                    if (blockIdNameMappings.ContainsValue(name))
                    {
                        continue;
                    }
                    blockIdNameMappings.Add(
                        new Tuple<uint, uint>(
                            blockListToMakeNameMapping[outerLoopCounter].Item2.CharRecord.DDItemId,
                            blockListToMakeNameMapping[innerLoopCounter].Item2.BlockIndex),
                        name);
                }
            }
            return blockIdNameMappings;
        }

        /// <summary>
        /// Returns the top-level menus of the block that the identifier resolves to, in the
        /// language from the call context.
        /// </summary>
        public IEnumerable<EddServiceReference> GetFfBlockTopLevelMenus(ReferenceIdentifier referenceIdentifier,
            CallHandleContext context)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            var blockReference = GetBlockInstanceFromRefId(referenceIdentifier);

            var lang = ResolveLanguageName(context.Context.LanguageName);

            var ret = _eddWrapper.GetFFTopLevelMenus(blockReference, lang, out var wrapperRefList, out var err);
            if (ret != 0)
            {
                // not successful add handle result and error code to exception and throw
                throw new StatusException(
                    new EddWrapperStatus(new EddWrapperError(ret, _wrapperInforResolver.GetErrorType(err.erType))),
                    "GetFFBlockTopLevelMenus: (" + ret + err.erType + ")");
            }
            // On success the wrapper's reference list is converted into service references.
            return BuildEddServiceReferences(wrapperRefList);
        }

        /// <summary>
        /// Gets the element count of a list item in a block instance through the out parameter, and
        /// may also return a reference identifier that the engine reports for the list.
        /// </summary>
        public EddServiceReferenceIdentifier GetListCount(DdItemReferenceIdentifier referenceIdentifier, CallHandleContext context, out uint count)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            var instance = GetBlockInstanceFromRefId(referenceIdentifier);
            var itemSpec = _itemSpecResolver.GetEddWrapperItemSpec(referenceIdentifier);
            var lang = ResolveLanguageName(context.Context.LanguageName);

            // Unlike the menu query, this call also passes the context's call handle to the
            // engine.
            var ret = _eddWrapper.GetListCount(instance, itemSpec._itemId, context.CallHandle, lang, out count, out var wrapperRef, out var err);

            if (ret != 0)
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(ret, _wrapperInforResolver.GetErrorType(err.erType))), $"Error code {err.ercode} and type {err.erType} returned from Edd Wrapper");

            // When the engine returns no reference, the method returns null but count still holds
            // the engine's value.
            if (wrapperRef == null)
                return null;

            var returnValue = BuildReferenceIdentifier(wrapperRef);
            // The returned access key is joined to the caller's identifier, so the result
            // addresses the list relative to the original item.
            return new EddServiceReferenceIdentifier(returnValue.ResolvedItemType,
                                                     _refIdBuilder.MakeFullValueAccessKey(referenceIdentifier, returnValue.AttributeAccessKey));
        }

    }
}

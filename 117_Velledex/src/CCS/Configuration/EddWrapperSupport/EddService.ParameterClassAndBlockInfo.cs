using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Fdi.Core;
using EddWrapper;
using System.Runtime.InteropServices;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.WrapperResolvers;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Constants;
using System.Collections.Concurrent;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService, IDisposable
    {
        #region Public Methods


        /// <summary>
        /// Gets the class of the referenced parameter, caching the result.
        /// </summary>
        /// <param name="idedValueItemReferenceIdentifier">Reference to the parameter.</param>
        /// <param name="context">Semantic metadata for logging and connection context information.</param>
        /// <returns>The class of the parameter.</returns>
        public ClassEnum GetParameterClass(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context)
        {
            if (_bDisposed) // ThrowIfDisposed 
                throw new ObjectDisposedException("EddService has been disposed");

            if (idedValueItemReferenceIdentifier == null)
                throw new ArgumentNullException(nameof(idedValueItemReferenceIdentifier));

            // The cache is checked under the lock but the engine call below runs outside it, so
            // two callers may both query the same identifier; the second insert is skipped rather
            // than failing on a duplicate key.
            lock (_classMappingsLock)
            {
                if (_classMappings.ContainsKey(idedValueItemReferenceIdentifier))
                    return _classMappings[idedValueItemReferenceIdentifier];
            }

            // Only the Class attribute is requested, so the result list is searched for that
            // single entry.
            var attributeSpecifiers = new List<AttributeSpecifier>();
            var attributeSpecifier = new AttributeSpecifier(AttributeNameEnum.Class);
            attributeSpecifiers.Add(attributeSpecifier);

            var getAttributesSpecifier =
                new EddAttributesSpecifier(idedValueItemReferenceIdentifier, attributeSpecifiers, context);
            var attributeResults = GetAttributes(getAttributesSpecifier);
            AttributeResult classAttributeResult = attributeResults.FirstOrDefault(rslt => rslt.AttributeName == AttributeNameEnum.Class);

            // A missing Class entry is reported as an unknown EDD id rather than returning a
            // default class.
            if (classAttributeResult == null)
                throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.EddIdNotFound), "Unexpected null return.");

            // A failed status is rethrown as is and nothing is cached, so a later call queries the
            // engine again.
            if (!classAttributeResult.Status.IsSuccessful)
                throw new StatusException(classAttributeResult.Status, "Unexpected status return.");

            // The attribute value is cast directly; a value that is not a boxed ClassEnum throws
            // InvalidCastException here.
            var classSpecifier = (ClassEnum)classAttributeResult.Value;

            lock (_classMappingsLock)
            {
                // Another thread may have added the same identifier since the first check, and
                // Dictionary.Add would throw on a duplicate, hence the recheck.
                if (!_classMappings.ContainsKey(idedValueItemReferenceIdentifier))
                    _classMappings.Add(idedValueItemReferenceIdentifier, classSpecifier);
            }

            return classSpecifier;
        }




        /// <summary>
        /// Returns one pair per variable-table entry that has a list count, holding the count's
        /// value reference and the list reference; entries without a count are dropped, so the
        /// result can be empty.
        /// </summary>
        public IEnumerable<ListAndCountParameter> GetListCountVariableTable(ReferenceIdentifier referenceIdentifier, CallHandleContext context)
        {
            if (_bDisposed) // ThrowIfDisposed 
                throw new ObjectDisposedException("EddService has been disposed");

            // The block instance comes from the reference identifier and selects which block's
            // variable table the engine reads.
            int blockInstance = GetBlockInstanceFromRefId(referenceIdentifier);

            WrapperReferenceList referenceList = new WrapperReferenceList();
            var errorStruct = new EddWrapperErrorStruct();

            // get the referencelist for the variable table
            int nStatus = _eddWrapper.GetListSet(blockInstance, out referenceList, out errorStruct);

            // A nonzero native status aborts the whole call; the message joins the status and the
            // error type with no separator.
            if (nStatus != 0)
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(nStatus, _wrapperInforResolver.GetErrorType(errorStruct.erType))), "GetListSet: (" + nStatus.ToString() + errorStruct.erType.ToString() + ")");

            var eddServiceReferences = BuildEddServiceReferences(referenceList).ToList();
            var giveListAndCountParameteres = new List<ListAndCountParameter>();

            foreach (var reference in eddServiceReferences)
            {
                var eddServiceIdentifier = reference.EddServiceReferenceIdentifier;

                // Each table entry is made absolute by combining its access key with the caller's
                // block reference before the count is looked up.
                var listCountIdentifier = _refIdBuilder.MakeFullNonValueReferenceIdentifier(eddServiceIdentifier.ResolvedItemType, 
                                    _refIdBuilder.MakeFullAttributeAccessKey(
                                    referenceIdentifier, 
                                    eddServiceIdentifier.AttributeAccessKey
                                    ));

                var listCount = GetListCount(listCountIdentifier, context, out _);

                // Some configurations don't have a list count variable table, these should be ignored.
                if (listCount != null)
                {
                    // craft refId to find actual list count.
                    var listCountRefId = _refIdBuilder.MakeFullValueReferenceIdentifier(listCount.ResolvedItemType, listCount.AttributeAccessKey, listCount.AttributeAccessKey);

                    giveListAndCountParameteres.Add(new ListAndCountParameter(listCountRefId, listCountIdentifier));
                }
            }

            return giveListAndCountParameteres;

        }

        /// <summary>
        /// Repeated calls return early; afterwards the public methods throw
        /// ObjectDisposedException, except GetCharacteristics, which does not check.
        /// </summary>
        public void Dispose()
        {
            if (_bDisposed)
                return;

            _bDisposed = true;

            // Only the reference to the wrapper is dropped here; nothing else is released.
            _eddWrapper = null;
        }


        /// <summary>
        /// Gets block identification information about a provided block instance.
        /// </summary>
        /// <param name="blockInstance"><see cref="int"/> A block instance as provided by the
        /// context (<see cref="CallHandleContext"/>) semantic object.</param>
        /// <param name="context"><see cref="CallHandleContext"/> Semantic metadata for logging and connection
        /// context information.</param>
        /// <returns><see cref="Tuple{UInt32,UInt32}"/> A structure containing a resolved blockID as the first -
        /// Item1 - parameter and the block index as the second - Item2 - parameter.</returns>
        /// <exception cref="ObjectDisposedException"></exception>
        public Tuple<UInt32, UInt32> GetBlockInfo(int blockInstance, CallHandleContext context)
        {
            if (_bDisposed) // ThrowIfDisposed 
                throw new ObjectDisposedException("EddService has been disposed");

            // Item1 is the block item id and Item2 the block index; the index is what
            // GetCharacteristics expects.
            return new Tuple<UInt32, UInt32>(_blockHandleResolver.GetBlockItemIdByInstance(blockInstance),
                _blockHandleResolver.GetBlockIndexByInstance(blockInstance));
        }


        /// <summary>
        /// Gets Block Characteristics given a blockId value.
        /// </summary>
        /// <param name="blockIndex"><see cref="UInt32"/> The block index as provided from the 
        /// <see cref="GetBlockInfo(int,CallHandleContext)"/>.</param>
        /// <param name="context"><see cref="CallHandleContext"/> Semantic metadata for connection
        /// and logging purposes.</param>
        /// <returns><see cref="CharacteristicsRecord"/> The resolved block and device characteristics
        /// associatives with a block.</returns>
        public CharacteristicsRecord GetCharacteristics(UInt32 blockIndex, CallHandleContext context)
        {
            // No disposed check is made before delegating to the resolver.
            return _blockHandleResolver.GetCharacteristics(blockIndex);
        }

        #endregion
    }
}

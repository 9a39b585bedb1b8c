/*
 * Translates results from the EDD wrapper's interop layer into service-level objects: command
 * lists for an item reference, response code definitions, reference identifiers and feature maps.
 * Every method first checks _bDisposed and throws ObjectDisposedException once the service is
 * disposed. The public methods call _eddWrapper, turn its result and error struct into
 * StatusException or a fallback value, and then copy the wrapper's row-indexed data into managed
 * lists. The two private builders read a WrapperReference row by row. Item types, feature types
 * and feature values are mapped through injected resolvers rather than converted directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.CommRequest;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Values;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.ReferenceBuilder;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService, IDisposable
    {
        #region Methods


        #region Public Methods


        public IEnumerable<CommandListElement> GetCommandList(IdedValueItemReferenceIdentifier referenceIdentifier, RequestOperation operation, CallHandleContext context)
        {
            EddWrapperErrorStruct errorStruct = new EddWrapperErrorStruct();
            WrapperCommandList wrid = null;
            IList<CommandListElement> returnValue;
            uint commandListIndex;
            EddWrapperStatus status;

            int result = 0;

            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            if (referenceIdentifier == null)
                throw new ArgumentNullException("referenceIdentifier");

            // The identifier is expanded to its full form and cast to DdItemReferenceIdentifier
            // before the factory wraps it. If the expanded identifier is not that type, the cast
            // throws InvalidCastException. The operation is mapped to the wrapper's command type,
            // and the wrapper fills wrid and errorStruct through out parameters.
            result = _eddWrapper.GetCommandList(_eddServiceWrapperReferenceFactory.GetWrapperReferenceReplicator((DdItemReferenceIdentifier)referenceIdentifier.ToFullReferenceIdentifier()),
                                                _requestDefinitionEnumerableResolver.GetWrapperCommandType(operation), out wrid, out errorStruct);

            // These two result values are checked before errorStruct is looked at, so they always
            // surface as COMMAND_OPERATION_INVALID, whatever ercode says.
            if (result == -1743 || result == -1742)
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.COMMAND_OPERATION_INVALID));
            else switch (errorStruct.ercode)
                {
                    // The NODE and BLOCK error codes are reported as an ArgumentNullException on
                    // referenceIdentifier, not as a StatusException.
                    case (int)(EddWrapperConstants.WrapperErrcode.NODE):
                        throw new ArgumentNullException("referenceIdentifier");
                    case (int)(EddWrapperConstants.WrapperErrcode.BLOCK):
                        throw new ArgumentNullException("referenceIdentifier");
                    default:
                        // The else binds to the inner if. A failed result with a specific ercode
                        // rethrows the wrapper status with code and type in the message. A failed
                        // result with ercode NONE is wrapped as COMMAND_OPERATION_INVALID. The
                        // break is reached only when result is SUCCESS.
                        status = new EddWrapperStatus(new EddWrapperError(result, _wrapperInforResolver.GetErrorType(errorStruct.erType)));
                        if (result != (int)(EddWrapperConstants.WrapperFunctionalResults.SUCCESS))
                            if (errorStruct.ercode != (int)(EddWrapperConstants.WrapperErrcode.NONE))
                                throw new StatusException(status, string.Format("Error code {0} and type {1} returned from Edd Wrapper", errorStruct.ercode, errorStruct.erType));
                            else
                            {
                                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.COMMAND_OPERATION_INVALID, status));
                            }
                        break;
                }

            returnValue = new List<CommandListElement>();

            // Each element is read by a zero-based row index up to this count. A count of 0 gives
            // an empty list, not null.
            commandListIndex = wrid.CommandListElementCount;
            for (uint row = 0; row < commandListIndex; row++)
            {
                WrapperCommandListElement wcl;
                uint commandId;
                uint commandNumber;
                uint transactionNumber;
                ushort weight;
                List<CommandIndex> commandIndices;
                uint commandCount;


                wcl = wrid.GetCommandListElement(row);
                commandId = wcl.CommandId;
                commandNumber = wcl.CommandNumber;
                transactionNumber = wcl.TransactionNumber;
                weight = wcl.Weight;
                commandIndices = new List<CommandIndex>();
                commandCount = wcl.CommandIndexRowCount;
                for (uint commandrow = 0; commandrow < commandCount; commandrow++)
                {
                    uint commandItemId = 0;
                    uint referenceValue = 0;


                    // Each index row supplies a command item id and its reference value. The id
                    // becomes a single SimpleItem key element. For example, row (42, 5) yields a
                    // CommandIndex whose identifier has key [SimpleItem 42] and whose value is 5.
                    wcl.GetCommandIndexRow(commandrow, out commandItemId, out referenceValue);
                    CompoundKey referenceArguments =
                        new CompoundKey(new List<ReferenceIdentifierElement>
                            {
                                new ReferenceIdentifierElement(ItemTypeEnum.SimpleItem, commandItemId)});

                    // The same CompoundKey instance is passed as both key arguments of the
                    // identifier.
                    var idValueItemReferenceIdentifier = new IdedValueItemReferenceIdentifier(ItemTypeEnum.SimpleItem, referenceArguments, referenceArguments);

                    commandIndices.Add(new CommandIndex(idValueItemReferenceIdentifier, referenceValue));

                }
                // Index order within an element, and element order within the list, follow the
                // wrapper's row order.
                returnValue.Add(new CommandListElement(commandId, commandNumber, transactionNumber, weight, commandIndices));
            }

            return returnValue;
        }



        public CommandResponseCode GetCommandResponseCodeByCommandItemId(CallHandleContext context, UInt32 commandItemId, UInt32 transactionNumber, byte responseCodeValue)
        {
            WrapperResponseCode responseCode = default(WrapperResponseCode);
            string helpString = null;
            string description = null;
            int result;
            EddWrapperErrorStruct errorStruct = new EddWrapperErrorStruct();
            EddWrapperStatus status;
            CommandResponseCode returnValue;

            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            try
            {
                ItemSpec commandSpecification = new ItemSpec();
                commandSpecification._itemId = commandItemId;
                commandSpecification._itemType = ItemType.Command;

                // The command is described by its item id with type Command. The byte response
                // code is widened to ushort for the wrapper, and the call handle comes from the
                // supplied context.
                result = _eddWrapper.GetCmdTransactionResponseCodeDefinition(ref commandSpecification, transactionNumber,
                                                            (ushort)responseCodeValue, context.CallHandle,
                                                            out responseCode, out description, out helpString, out errorStruct);

                status = new EddWrapperStatus(new EddWrapperError((int)result, _wrapperInforResolver.GetErrorType(errorStruct.erType)));
                // Without braces, the else pairs with the inner if. A failure with ercode NONE
                // means the wrapper has no definition, and is reported as
                // NOT_DEFINED_RESPONSE_CODE.
                if (result != (int)(EddWrapperConstants.WrapperFunctionalResults.SUCCESS))
                    if (errorStruct.ercode != (int)(EddWrapperConstants.WrapperErrcode.NONE))
                        throw new StatusException(status, string.Format("Error code {0} and type {1} returned from Edd Wrapper", errorStruct.ercode, errorStruct.erType));
                    else
                        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NOT_DEFINED_RESPONSE_CODE, status));

                var responseCodeType = _requestDefinitionEnumerableResolver.GetResponseCodeType(responseCode.type);
                // On success the returned value comes from the wrapper's responseCode.value, not
                // from the requested responseCodeValue.
                returnValue = new CommandResponseCode((ushort)responseCode.value, responseCodeType, description, helpString);
            }
            catch (Exception)
            {
                // The catch also receives the StatusExceptions thrown inside the try. No failure
                // propagates to the caller; every one is logged as a warning under the General and
                // ConfigurationManager categories.
                var warningEntry = new LogEntry(string.Format("Unable to get definition for response code {0} of command with item id = {1} and transaction number = {2} from Edd Wrapper",
                   responseCodeValue, commandItemId, transactionNumber), new List<string> { "General", "ConfigurationManager" }, null, TraceEventType.Warning);
                _logger.Log(warningEntry);
                // The fallback keeps the requested code, marks it CommunicationError and uses
                // empty description and help strings.
                returnValue = new CommandResponseCode((ushort)responseCodeValue, ResponseCodeType.CommunicationError, "", "");
            }
            return returnValue;
        }

        #region IEddService methods

        private EddServiceReferenceIdentifier BuildReferenceIdentifier(EddWrapper.Interop.WrapperReference wrapperReference)
        {
            EddServiceReferenceIdentifier returnValue;

            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            CompoundKey referenceArguments = null;
            uint argumentCount;
            ItemTypeEnum referenceType;
            IList<ReferenceIdentifierElement> arguments;
            uint element;

            {
                EddWrapper.Interop.ItemType argumentType;
                // The key count and the resolved item type are read first. The item type becomes
                // the identifier's type, whether or not there are keys.
                argumentCount = wrapperReference.GetReferenceKeyCount();
                argumentType = wrapperReference.GetResolvedItemType();
                referenceType = _eddWrapperItemTypeResolver.ResolveItemType(argumentType);
            }

            // argumentCount is unsigned, so this branch is taken only when it is 0. The result
            // then carries an empty compound key.
            if (argumentCount <= 0)
            {
                returnValue = new EddServiceReferenceIdentifier(referenceType, new CompoundKey(new List<ReferenceIdentifierElement>()));
            }
            else
            {
                arguments = new List<ReferenceIdentifierElement>();
                for (element = 0; element < argumentCount; element++)
                {
                    uint argValue;
                    EddWrapper.Interop.ItemType argumentType;
                    ReferenceIdentifierElement referenceElement;

                    // Each key row gives a value and the item type of that value. Block rows are
                    // treated specially; every other type is resolved and copied as a single
                    // element.
                    wrapperReference.GetReferenceKeyRow(element, out argValue, out argumentType);
                    switch (argumentType)
                    {
                        case (EddWrapper.Interop.ItemType.Block):
                            {
                                // For a Block row the value is a block instance, looked up through
                                // _blockHandleResolver. Convert.ToInt32 throws OverflowException
                                // if the value exceeds int.MaxValue.
                                uint blockKey = _blockHandleResolver.GetBlockItemIdByInstance(Convert.ToInt32(argValue));
                                uint blockIndex = _blockHandleResolver.GetBlockIndexByInstance(Convert.ToInt32(argValue));
                                // One block row expands into two elements, BlockKey then
                                // BlockIndex. For example, rows [(Block, 3), (Other, 7)] produce
                                // three elements: the item id of instance 3, the index of instance
                                // 3, and then 7 with its resolved type.
                                referenceElement = new ReferenceIdentifierElement(ItemTypeEnum.BlockKey, blockKey);
                                arguments.Add(referenceElement);
                                referenceElement = new ReferenceIdentifierElement(ItemTypeEnum.BlockIndex, blockIndex);
                                arguments.Add(referenceElement);
                                break;
                            }
                        default:
                            {
                                ReferenceIdentifierElement element1 = new ReferenceIdentifierElement(_eddWrapperItemTypeResolver.ResolveItemType(argumentType), argValue);
                                arguments.Add(element1); 
                                break;
                            }
                    }
                }
                referenceArguments = new CompoundKey(arguments);
                returnValue = new EddServiceReferenceIdentifier(referenceType, referenceArguments);
            }
            return returnValue;
        }

        private IDictionary<FeatureType, IFeature> BuildFeatures(EddWrapper.Interop.IWrapperReference wrapperReference)
        {
            IDictionary<FeatureType, IFeature> returnValue;
            uint featureRowCount;
            IList<Object> compoundFeatureValue;
            uint featureRow;
            int resolvedIndex = 0;
            EddWrapper.Interop.WrapperFeatureTypeEnum featureType;
            WrapperValueArgument featureValueId;
            object featureValue;
            FeatureType resolvedFeatureType;
            Object resolvedFeatureValue;

            if (_bDisposed) throw new ObjectDisposedException("EddService has been disposed");

            returnValue = new Dictionary<FeatureType, IFeature>();

            // Each feature row gives a wrapper feature type, a value argument and an index flag.
            // The value is converted to an object, and then resolved by a resolver chosen for the
            // resolved feature type.
            featureRowCount = wrapperReference.GetFeatureRowCount();
            compoundFeatureValue = new List<object>();
            for (featureRow = 0; featureRow < featureRowCount; featureRow++)
            {
                wrapperReference.GetFeatureRow(featureRow, out featureType, out featureValueId, out resolvedIndex);
                _converter.ConvertToObject(featureValueId, out featureValue);
                resolvedFeatureType = _featureTypeResolver.ResolveEddWrapperFeatureType(featureType);
                resolvedFeatureValue = _featureValueResolverLocator.GetFeatureValueResolver(resolvedFeatureType).ResolveFeatureValue(featureValue);

                // CompoundResolution rows are accumulated rather than keyed, so several of them
                // can contribute. For any other type only the first row is kept, and later
                // duplicates are silently skipped.
                if (resolvedFeatureType == FeatureType.CompoundResolution)
                {
                    compoundFeatureValue.Add(resolvedFeatureValue);
                }
                else if (!returnValue.ContainsKey(resolvedFeatureType))
                {
                    // The flag is true for any nonzero resolvedIndex; for example, 2 gives true
                    // and 0 gives false.
                    returnValue.Add(resolvedFeatureType, new Feature(resolvedFeatureType, resolvedFeatureValue, Convert.ToBoolean(resolvedIndex)));
                }
            }

            if (compoundFeatureValue.Any())
            {
                // Collected compound values become one entry holding the list in row order, always
                // flagged true. No entry is added when no CompoundResolution row was seen.
                returnValue.Add(FeatureType.CompoundResolution, new Feature(FeatureType.CompoundResolution, compoundFeatureValue, true));
            }
            return returnValue;
        }




        #endregion






        #endregion


        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Configuration.Constants;
using FdiConstants = Velledex.CCS.Fdi.Core.Constants;

namespace Velledex.CCS.Configuration.EddWrapperSupport.CommRequest
{
    /// <summary>
    ///     Command transaction.
    /// </summary>
    public class CommandTransaction : ICommandTransaction
    {
        #region Fields

        private uint commandItemId;
        private uint transactionNumber;
        private IEnumerable<CommandDataItem> requestItems;
        private IEnumerable<CommandDataItem> replyItems;

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets the command transaction number.
        /// </summary>
        public uint TransactionNumber
        {
            get => transactionNumber;
            set => transactionNumber = value;
        }

        /// <summary>
        ///     Gets or sets the command item identifier.
        /// </summary>
        public uint CommandItemId
        {
            get => commandItemId;
            set => commandItemId = value;
        }

        /// <summary>
        ///     Gets or sets the request items.
        /// </summary>
        public IEnumerable<CommandDataItem> RequestItems
        {
            get => requestItems;
            set => requestItems = value;
        }

        /// <summary>
        ///     Gets or sets the reply items.
        /// </summary>
        public IEnumerable<CommandDataItem> ReplyItems
        {
            get => replyItems;
            set => replyItems = value;
        }

        #endregion

        /// <summary>
        ///     Initializes a new instance of the <see cref="CommandTransaction" /> class.
        /// </summary>
        /// <param name="commandItemId">Command item identifier.</param>
        /// <param name="transactionNumber">Transaction number.</param>
        /// <param name="requestItems">Request items.</param>
        /// <param name="replyItems">Reply items.</param>
        /// <exception cref="ArgumentNullException"><paramref name="requestItems" /> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="replyItems" /> is <see langword="null" />.</exception>
        public CommandTransaction(uint commandItemId, uint transactionNumber, IEnumerable<CommandDataItem> requestItems,
            IEnumerable<CommandDataItem> replyItems)
        {
            // Both lists are checked here so a transaction never holds a null list; the property
            // setters do no such check, so null can still be assigned later.
            if (requestItems == null)
            {
                throw new ArgumentNullException(nameof(requestItems));
            }

            if (replyItems == null)
            {
                throw new ArgumentNullException(nameof(replyItems));
            }

            CommandItemId = commandItemId;
            TransactionNumber = transactionNumber;
            RequestItems = requestItems;
            ReplyItems = replyItems;
        }

        /// <summary>
        ///     Determines whether the command item transaction contains item with specified parameters.
        /// </summary>
        /// <param name="protocol">Protocol.</param>
        /// <param name="referenceIdentifier">Reference identifier.</param>
        /// <param name="requestOperation">Request operation.</param>
        /// <returns><see langword="true" /> if contains; otherwise <see langword="false" />.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="referenceIdentifier" /> is <see langword="null" />.</exception>
        public bool IsContainingItem(IProtocol protocol, IdedValueItemReferenceIdentifier referenceIdentifier,
            RequestOperation requestOperation)
        {
            if (referenceIdentifier == null)
            {
                throw new ArgumentNullException(nameof(referenceIdentifier));
            }

            IEnumerable<CommandDataItem> commandDataItems;
            // Read requests are matched against the reply items and write requests against the
            // request items, since a read takes its values from the reply and a write sends them
            // in the request.
            if (requestOperation == RequestOperation.Read)
            {
                // For HART, the device status, response code, device specific command code and
                // burst mode select items count as part of every read transaction, whatever the
                // reply items list.
                if (protocol is HartProtocol)
                {
                    // Only the last key element's item id is compared, so a nested access path is
                    // judged by its innermost item. Last throws if KeyElements is empty.
                    var itemId = referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId;
                    if (itemId == FdiConstants.HartDeviceStatusId ||
                        itemId == FdiConstants.HartResponseCodeId ||
                        itemId == ConfigConstants.DeviceSpecificCommandCode ||
                        itemId == FdiConstants.BurstModeSelectId)
                    {
                        return true;
                    }
                }

                commandDataItems = ReplyItems;
            }
            else if (requestOperation == RequestOperation.Write)
            {
                commandDataItems = RequestItems;
            }
            else
            {
                // Operations other than Read and Write, such as Info or ReadModifyWrite, never
                // match any item.
                return false;
            }

            foreach (var d in commandDataItems)
            {
                // Only reference items can name a device variable; other data item kinds are
                // skipped.
                if (!(d is ReferenceItem referenceItem))
                {
                    continue;
                }

                // Items marked Ignore are left out of the match even when their reference
                // identifier is equal.
                if ((referenceItem.Flag & ReferenceFlag.Ignore) == ReferenceFlag.Ignore)
                {
                    continue;
                }

                // Both identifiers are cast to DdItemReferenceIdentifier, so an item or argument
                // of another identifier type throws InvalidCastException rather than returning
                // false.
                if (((DdItemReferenceIdentifier) referenceItem.ReferenceIdentifier).ValueAccessKeyEquals(
                        (DdItemReferenceIdentifier) referenceIdentifier))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

/*
 * Describes a send request by its unsigned command and transaction numbers and formats both into
 * one line of text.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Common.Data.SendRequest
{
    public class HartSendRequestPayload : SendRequestPayload
    {
        public HartSendRequestPayload() { }

        public uint CommandNumber { get; set; }
        public uint TransactionNumber { get; set; }

        public HartSendRequestPayload(uint commandNumber, uint transactionNumber)
        {
            CommandNumber = commandNumber;
            TransactionNumber = transactionNumber;
        }

        /// <summary>
        /// For example, command 3 with transaction 12 gives "Cmd [3], Transaction [12]".
        /// </summary>
        public override string ToFullString() =>
            $"Cmd [{CommandNumber}], Transaction [{TransactionNumber}]";
    }
}

/*
 * Pairs a request Status with an ICommandTransaction, and its public setters let callers build it
 * empty and fill both values later.
 */
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class GetCommandDefinitionByNumberAndTransactionResult
    {
        /// <summary>
        /// Both properties start null here, so readers should check Status for null.
        /// </summary>
        public GetCommandDefinitionByNumberAndTransactionResult()
        {
            CommandTransaction = null;
            Status = null;
        }

        /// <summary>
        /// Neither argument is checked for null.
        /// </summary>
        public GetCommandDefinitionByNumberAndTransactionResult(Status status, ICommandTransaction commandTransaction)
        {
            CommandTransaction = commandTransaction;
            Status = status;
        }

        public ICommandTransaction CommandTransaction { get; set; }
        public Status Status { get; set; }
    }
}

/*
 * Holds a command number and a transaction number, together with the call context, as the
 * read-only input of a command definition lookup.
 */
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetCommandDefinitionByNumberAndTransactionSpecifier : ISpecifier
    {
        public uint CommandNumber { get; private set; }
        public uint TransactionNumber { get; private set; }
        public CallContext Context { get; private set; }

        /// <summary>
        /// This context-only overload calls the full constructor with both numbers set to 0.
        /// Neither constructor validates its arguments.
        /// </summary>
        public GetCommandDefinitionByNumberAndTransactionSpecifier(CallContext context)
            : this(0, 0, context)
        { }

        public GetCommandDefinitionByNumberAndTransactionSpecifier(uint commandNumber, uint transactionNumber, CallContext context)
        {
            CommandNumber = commandNumber;
            TransactionNumber = transactionNumber;
            Context = context;
        }
    }
}

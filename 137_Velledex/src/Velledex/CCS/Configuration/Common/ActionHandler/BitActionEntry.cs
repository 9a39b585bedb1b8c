using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    /// <summary>
    /// A lightweight class to track the relevant information on bit actions (shallow, reference, and not local)
    /// </summary>
    public class BitActionEntry
    {
        /// <summary>
        /// Gets the identifier which could be a object reference or item reference
        /// </summary>
        public IdedItemReferenceIdentifier Identifier { get; private set; }

        /// <summary>
        /// Wraps only the identifier. No other state is tracked for bit actions.
        /// </summary>
        public BitActionEntry(IdedItemReferenceIdentifier identifier)
        {
            Identifier = identifier;
        }
    }
}

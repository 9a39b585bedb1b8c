using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage
{
    /// <summary>
    /// Stores the key and the value of the variable
    /// </summary>
    public class KeyedValue
    {
        /// <summary>
        /// The compound key of the variable
        /// </summary>
        public CompoundKey Key { get; private set; }

        /// <summary>
        /// The value of a variable
        /// </summary>
        public IVariable Parameter { get; private set; }

        /// <summary>
        /// initilaize the keyedvalue instance 
        /// </summary>
        /// <param name="key">the compund key of a variable</param>
        /// <param name="parameter">the value of a variable</param>
        public KeyedValue(CompoundKey key, IVariable parameter)
        {
            // Both values are stored as given, with no null checks.
            Key = key;
            // Key and Parameter are read-only from outside, so a pair stays fixed after
            // construction.
            Parameter = parameter;
        }
    }
}

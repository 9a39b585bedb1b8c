namespace Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage
{
    using Velledex.CCS.Common.Data.ReferenceIdentifier;

    /// <summary>
    /// Pairs a reference identifier with its value. Both are set once in the constructor and
    /// neither is checked, so either may be null.
    /// </summary>
    public class IdentifiedValue
    {
        /// <value>
        /// The reference identifier.
        /// </value>
        public IdedValueItemReferenceIdentifier ReferenceIdentifier { get; private set; }

        /// <value>
        /// The value.
        /// </value>
        public object Value { get; private set; }

        /// <summary>
        /// Constructors the specified rid.
        /// </summary>
        /// <param name="rid">The rid.</param>
        /// <param name="value">The value.</param>
        public IdentifiedValue(IdedValueItemReferenceIdentifier rid, object value)
        {
            this.ReferenceIdentifier = rid;
            this.Value = value;
        }
    }
}

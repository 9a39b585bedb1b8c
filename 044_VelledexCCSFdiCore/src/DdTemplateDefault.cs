/*
 * Pairs an IdedValueItemReferenceIdentifier with an untyped object value, both set once by the
 * constructor and read-only to callers afterwards.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Default setting in a ddTemplate
    /// </summary>
    public class DdTemplateDefault
    {
        public IdedValueItemReferenceIdentifier ReferenceIdentifier { get; private set; }
        
        public object Value { get; private set; }
        
        /// <summary>
        /// Neither argument is checked, so null is stored as given.
        /// </summary>
        public DdTemplateDefault(IdedValueItemReferenceIdentifier identifier, object value)
        {
            ReferenceIdentifier = identifier;
            Value = value;
        }
    }
}
